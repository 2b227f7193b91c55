// Stand-in for the author's utility library "Core": the disposable base.
namespace System
{
    /// <summary>
    /// 可释放对象的基类
    /// </summary>
    public abstract class Disposable : IDisposable
    {
        /// <summary>
        /// 是否已释放
        /// </summary>
        public bool IsDisposed { get; private set; }

        /// <summary>
        /// 释放资源
        /// </summary>
        public void Dispose()
        {
            if (this.IsDisposed == false)
            {
                this.IsDisposed = true;
                this.Dispose(true);
                GC.SuppressFinalize(this);
            }
        }

        /// <summary>
        /// 释放资源
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
        }
    }
}
