// Stand-in for the author's utility library "Core": composable EF-translatable predicates.
using System.Linq.Expressions;

namespace System
{
    /// <summary>
    /// 比较运算符
    /// </summary>
    public enum Operator
    {
        Equal,
        NotEqual,
    }

    /// <summary>
    /// 谓词表达式创建
    /// </summary>
    public static class Predicate
    {
        /// <summary>
        /// 恒为true的谓词
        /// </summary>
        public static Expression<Func<T, bool>> True<T>() => item => true;

        /// <summary>
        /// 创建成员与值比较的谓词
        /// </summary>
        public static Expression<Func<T, bool>> Create<T, TKey>(Expression<Func<T, TKey>> keySelector, TKey value, Operator op)
        {
            var left = keySelector.Body;
            Expression right = Expression.Constant(value, typeof(TKey));
            Expression body = op switch
            {
                Operator.Equal => Expression.Equal(left, right),
                Operator.NotEqual => Expression.NotEqual(left, right),
                _ => throw new ArgumentOutOfRangeException(nameof(op)),
            };
            return Expression.Lambda<Func<T, bool>>(body, keySelector.Parameters);
        }

        /// <summary>
        /// 创建成员等于任意一个值的谓词
        /// </summary>
        public static Expression<Func<T, bool>> CreateOrEqual<T, TKey>(Expression<Func<T, TKey>> keySelector, IEnumerable<TKey> values)
        {
            var list = values.ToList();
            Expression<Func<List<TKey>>> constant = () => list;
            var body = Expression.Call(constant.Body, typeof(List<TKey>).GetMethod(nameof(List<TKey>.Contains))!, keySelector.Body);
            return Expression.Lambda<Func<T, bool>>(body, keySelector.Parameters);
        }
    }

    /// <summary>
    /// 谓词表达式拓展
    /// </summary>
    public static class PredicateExtensions
    {
        /// <summary>
        /// 与运算
        /// </summary>
        public static Expression<Func<T, bool>> And<T>(this Expression<Func<T, bool>> left, Expression<Func<T, bool>> right)
        {
            var body = new ParameterReplacer(right.Parameters[0], left.Parameters[0]).Visit(right.Body);
            return Expression.Lambda<Func<T, bool>>(Expression.AndAlso(left.Body, body), left.Parameters);
        }

        /// <summary>
        /// 与成员在值集合内
        /// </summary>
        public static Expression<Func<T, bool>> AndIn<T, TKey>(this Expression<Func<T, bool>> left, Expression<Func<T, TKey>> keySelector, IEnumerable<TKey> values)
        {
            return left.And(Predicate.CreateOrEqual(keySelector, values));
        }

        sealed class ParameterReplacer : ExpressionVisitor
        {
            private readonly ParameterExpression source;
            private readonly ParameterExpression target;

            public ParameterReplacer(ParameterExpression source, ParameterExpression target)
            {
                this.source = source;
                this.target = target;
            }

            protected override Expression VisitParameter(ParameterExpression node) => node == this.source ? this.target : node;
        }
    }
}
