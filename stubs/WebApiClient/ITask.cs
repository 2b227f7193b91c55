// Stand-in for WebApiClient (v1): the lazy, awaitable request task.
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace WebApiClient
{
    /// <summary>
    /// 表示await时才发送的http请求任务
    /// </summary>
    public interface ITask<TResult>
    {
        /// <summary>
        /// 发送请求并获取结果
        /// </summary>
        Task<TResult> InvokeAsync();

        /// <summary>
        /// 获取awaiter
        /// </summary>
        TaskAwaiter<TResult> GetAwaiter();
    }

    /// <summary>
    /// 由委托发送请求的任务
    /// </summary>
    sealed class ApiTask<TResult> : ITask<TResult>
    {
        private readonly Func<Task<object>> invoker;

        public ApiTask(Func<Task<object>> invoker)
        {
            this.invoker = invoker;
        }

        public async Task<TResult> InvokeAsync()
        {
            return (TResult)await this.invoker();
        }

        public TaskAwaiter<TResult> GetAwaiter()
        {
            return this.InvokeAsync().GetAwaiter();
        }
    }
}
