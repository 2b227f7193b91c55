// Stand-in for WebApiClientCore: the lazily started request task ITask<T> and HandleAsDefaultWhenException.
using System.Runtime.CompilerServices;

namespace WebApiClientCore
{
    /// <summary>
    /// 在等待时才发出请求的任务
    /// </summary>
    /// <typeparam name="TResult">结果类型</typeparam>
    public interface ITask<TResult>
    {
        /// <summary>
        /// 发出请求并获取等待器
        /// </summary>
        TaskAwaiter<TResult> GetAwaiter();
    }

    /// <summary>
    /// 由委托执行的ITask
    /// </summary>
    internal sealed class ActionTask<TResult> : ITask<TResult>
    {
        private readonly Lazy<Task<TResult>> task;

        public ActionTask(Func<Task<TResult>> invoker)
        {
            this.task = new Lazy<Task<TResult>>(invoker);
        }

        public TaskAwaiter<TResult> GetAwaiter()
        {
            return this.task.Value.GetAwaiter();
        }
    }

    /// <summary>
    /// ITask的扩展
    /// </summary>
    public static class TaskExtensions
    {
        /// <summary>
        /// 请求异常时返回结果类型的默认值
        /// </summary>
        public static ITask<TResult> HandleAsDefaultWhenException<TResult>(this ITask<TResult> task)
        {
            return new ActionTask<TResult>(async () =>
            {
                try
                {
                    return await task;
                }
                catch (Exception)
                {
                    return default!;
                }
            });
        }
    }
}
