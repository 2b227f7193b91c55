// Stand-in for the author's utility library "Core": small async primitives.
using System.Collections.Concurrent;
using System.Threading.Channels;

namespace System.Threading.Tasks
{
    /// <summary>
    /// 异步互斥锁
    /// </summary>
    public class AsyncRoot
    {
        private readonly SemaphoreSlim semaphore = new(1, 1);

        /// <summary>
        /// 等待并进入锁，释放返回值即退出锁
        /// </summary>
        public async Task<IDisposable> LockAsync()
        {
            await this.semaphore.WaitAsync();
            return new Releaser(this.semaphore);
        }

        sealed class Releaser : IDisposable
        {
            private SemaphoreSlim? semaphore;

            public Releaser(SemaphoreSlim semaphore) => this.semaphore = semaphore;

            public void Dispose() => Interlocked.Exchange(ref this.semaphore, null)?.Release();
        }
    }

    /// <summary>
    /// 手动设置结果的任务，结果只取第一次设置的值
    /// </summary>
    public class ManualTask<T>
    {
        private readonly TaskCompletionSource<T> source = new(TaskCreationOptions.RunContinuationsAsynchronously);

        /// <summary>
        /// 设置结果
        /// </summary>
        public bool SetResult(T value) => this.source.TrySetResult(value);

        /// <summary>
        /// 在指定时间后设置结果
        /// </summary>
        public void SetResultAfter(T value, TimeSpan delay)
        {
            Task.Delay(delay).ContinueWith(_ => this.SetResult(value));
        }

        public System.Runtime.CompilerServices.TaskAwaiter<T> GetAwaiter() => this.source.Task.GetAwaiter();
    }
}

namespace Core
{
    /// <summary>
    /// 任务管道调度器：把任务放入有限容量的管道，由后台顺序执行
    /// </summary>
    public class TaskPipeScheduler
    {
        private readonly Channel<Func<Task>> channel;

        private TaskPipeScheduler(int capacity)
        {
            this.channel = Channel.CreateBounded<Func<Task>>(capacity);
            Task.Run(this.RunAsync);
        }

        /// <summary>
        /// 创建调度器
        /// </summary>
        /// <param name="capacity">管道容量</param>
        public static TaskPipeScheduler Create(int capacity) => new(capacity);

        /// <summary>
        /// 调度执行任务
        /// </summary>
        public ValueTask Schedule(Func<Task> work) => this.channel.Writer.WriteAsync(work);

        private async Task RunAsync()
        {
            await foreach (var work in this.channel.Reader.ReadAllAsync())
            {
                try
                {
                    await work();
                }
                catch
                {
                }
            }
        }
    }
}

namespace Core.Extensions
{
    /// <summary>
    /// 并发缓存
    /// </summary>
    public class ConcurrentCache<TKey, TValue> where TKey : notnull
    {
        private readonly ConcurrentDictionary<TKey, Lazy<TValue>> dictionary = new();

        /// <summary>
        /// 获取或添加
        /// </summary>
        public TValue GetOrAdd(TKey key, Func<TKey, TValue> valueFactory)
        {
            return this.dictionary.GetOrAdd(key, k => new Lazy<TValue>(() => valueFactory(k))).Value;
        }
    }
}
