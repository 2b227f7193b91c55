// Stand-in for the author's utility library "Core": an awaitable SocketAsyncEventArgs.
using System.Net.Sockets;
using System.Runtime.CompilerServices;

namespace Core
{
    /// <summary>
    /// 可等待的Socket异步事件参数，await得到传输的字节数
    /// </summary>
    public class SocketAwaitableEventArgs : SocketAsyncEventArgs, ICriticalNotifyCompletion
    {
        private static readonly Action completedSentinel = () => { };
        private Action? callback;

        public SocketAwaitableEventArgs()
            : base(unsafeSuppressExecutionContextFlow: true)
        {
        }

        public SocketAwaitableEventArgs GetAwaiter() => this;

        public bool IsCompleted => ReferenceEquals(this.callback, completedSentinel);

        /// <summary>
        /// 获取结果，重置等待状态
        /// </summary>
        public int GetResult()
        {
            this.callback = null;
            if (this.SocketError != SocketError.Success)
            {
                throw new SocketException((int)this.SocketError);
            }
            return this.BytesTransferred;
        }

        /// <summary>
        /// 标记操作已完成
        /// </summary>
        public void Complete()
        {
            this.OnCompleted(this);
        }

        protected override void OnCompleted(SocketAsyncEventArgs e)
        {
            var continuation = Interlocked.Exchange(ref this.callback, completedSentinel);
            if (continuation != null && !ReferenceEquals(continuation, completedSentinel))
            {
                ThreadPool.UnsafeQueueUserWorkItem(state => ((Action)state!)(), continuation);
            }
        }

        public void OnCompleted(Action continuation) => this.UnsafeOnCompleted(continuation);

        public void UnsafeOnCompleted(Action continuation)
        {
            if (ReferenceEquals(this.callback, completedSentinel) || ReferenceEquals(Interlocked.CompareExchange(ref this.callback, continuation, null), completedSentinel))
            {
                Task.Run(continuation);
            }
        }
    }

    /// <summary>
    /// 基于数组池的缓冲区写入器
    /// </summary>
    public class BufferWriter<T> : System.Buffers.IBufferWriter<T>, IDisposable
    {
        private T[] buffer;
        private int index;

        public BufferWriter(int initialCapacity)
        {
            this.buffer = System.Buffers.ArrayPool<T>.Shared.Rent(Math.Max(1, initialCapacity));
        }

        public void Advance(int count) => this.index += count;

        public Memory<T> GetMemory(int sizeHint = 0)
        {
            this.Ensure(sizeHint);
            return this.buffer.AsMemory(this.index);
        }

        public Span<T> GetSpan(int sizeHint = 0)
        {
            this.Ensure(sizeHint);
            return this.buffer.AsSpan(this.index);
        }

        /// <summary>
        /// 获取已写入的数据
        /// </summary>
        public ReadOnlyMemory<T> GetWrittenMemory() => this.buffer.AsMemory(0, this.index);

        private void Ensure(int sizeHint)
        {
            sizeHint = Math.Max(1, sizeHint);
            if (this.buffer.Length - this.index < sizeHint)
            {
                var newBuffer = System.Buffers.ArrayPool<T>.Shared.Rent(Math.Max(this.buffer.Length * 2, this.index + sizeHint));
                this.buffer.AsSpan(0, this.index).CopyTo(newBuffer);
                System.Buffers.ArrayPool<T>.Shared.Return(this.buffer);
                this.buffer = newBuffer;
            }
        }

        public void Dispose()
        {
            System.Buffers.ArrayPool<T>.Shared.Return(this.buffer);
            this.buffer = Array.Empty<T>();
            this.index = 0;
        }
    }
}
