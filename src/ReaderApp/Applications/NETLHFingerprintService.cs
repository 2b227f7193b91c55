/*
 * Reads a fingerprint from a native library into a 1024-byte stack buffer and, when data comes
 * back, passes its Base64 form to OnRead. ReadFpAndRaise leaves the device untouched while Enable
 * is false and returns false when no finger is present. A negative count from the native call
 * becomes an exception that escapes ReadFpAndRaise; the polling loop catches and logs it.
 */
using System;
using System.Runtime.InteropServices;

namespace ReaderApp.Applications
{
    /// <summary>
    /// 表示指纹采集服务
    /// </summary>
    public unsafe class NETLHFingerprintService : IFingerprintService
    {
        #region API
        /// <summary>
        /// 从指纹采集器读取指纹
        /// </summary>
        /// <param name="pData">输出指纹数据</param>
        /// <returns>
        /// -1:扫描失败
        /// 0:未读取到指纹
        /// n:指纹数据大小
        /// </returns>
        [DllImport("fingerprintDLL.dll", SetLastError = true)]
        private static extern int ReadFingerprint(byte* pData);

        /// <summary>
        /// 获取系统错误代码
        /// </summary>
        /// <returns></returns>
        [DllImport("kernel32")]
        private static extern int GetLastError();
        #endregion


        /// <summary>
        /// 获取或设置功能开关
        /// </summary>
        public bool Enable { get; set; }

        /// <summary>
        /// 获取或设置读取事件处理器
        /// </summary>
        public Action<string> OnRead { get; set; }

        /// <summary>
        /// 从指纹采集器读取指纹并引发事件
        /// 如果未开启事件处理，不会采集
        /// </summary>
        /// <exception cref="Exception"></exception>
        /// <returns>如果函数的返回值为true是相对安全的</returns>
        public bool ReadFpAndRaise()
        {
            if (this.Enable == false)
            {
                return false;
            }

            var fpBase64 = this.ReadAsBase64();
            if (fpBase64 == null)
            {
                return false;
            }

            this.OnRead?.Invoke(fpBase64);
            return true;
        }

        /// <summary>
        /// 读取指纹并返回base64
        /// </summary>
        /// <exception cref="Exception"></exception>
        /// <returns></returns>
        private string ReadAsBase64()
        {
            // The native call is given no size, so the count it returns is taken as the number of
            // bytes it wrote here.
            var buffer = stackalloc byte[1024];
            var result = ReadFingerprint(buffer);

            // -1 表示没有指纹采集器
            if (result < 0)
            {
                throw new Exception("指纹采集器未工作");
            }

            // 0 表示没有指纹
            if (result == 0)
            {
                return null;
            }

            // Only the returned count is encoded; for example, a result of 498 yields 498 bytes,
            // or 664 Base64 characters.
            var span = new Span<byte>(buffer, result);
            return Convert.ToBase64String(span, Base64FormattingOptions.None);
        }
    }
}
