// Stand-in for the author's utility library "Core": a middleware pipeline builder.
namespace System.Pipelines
{
    /// <summary>
    /// 管道处理委托
    /// </summary>
    public delegate Task InvokeDelegate<TContext>(TContext context);

    /// <summary>
    /// 管道创建者
    /// </summary>
    public class PipelineBuilder<TContext>
    {
        private readonly InvokeDelegate<TContext> fallbackHandler;
        private readonly List<Func<InvokeDelegate<TContext>, InvokeDelegate<TContext>>> middlewares = new();

        /// <summary>
        /// 管道创建者
        /// </summary>
        /// <param name="appServices">应用服务</param>
        /// <param name="fallbackHandler">没有处理者处理时的回退处理者</param>
        public PipelineBuilder(IServiceProvider appServices, InvokeDelegate<TContext> fallbackHandler)
        {
            this.fallbackHandler = fallbackHandler;
        }

        /// <summary>
        /// 使用中间件
        /// </summary>
        public PipelineBuilder<TContext> Use(Func<TContext, Func<Task>, Task> middleware)
        {
            this.middlewares.Add(next => context => middleware(context, () => next(context)));
            return this;
        }

        /// <summary>
        /// 条件满足时交给处理者，不再往下传递
        /// </summary>
        public PipelineBuilder<TContext> When(Func<TContext, bool> predicate, InvokeDelegate<TContext> handler)
        {
            this.middlewares.Add(next => context => predicate(context) ? handler(context) : next(context));
            return this;
        }

        /// <summary>
        /// 创建处理委托
        /// </summary>
        public InvokeDelegate<TContext> Build()
        {
            var handler = this.fallbackHandler;
            for (var i = this.middlewares.Count - 1; i >= 0; i--)
            {
                handler = this.middlewares[i](handler);
            }
            return handler;
        }
    }
}
