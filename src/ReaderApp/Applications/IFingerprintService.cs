using System;

namespace ReaderApp.Applications
{
    /// <summary>
    /// 表示指纹采集服务
    /// </summary>
    public interface IFingerprintService
    {
        /// <summary>
        /// 获取或设置功能开关
        /// </summary>
        bool Enable { get; set; }

        /// <summary>
        /// 获取或设置指纹读取完成事件处理
        /// </summary>
        Action<string> OnRead { get; set; }


        /// <summary>
        /// 从指纹采集器读取指纹并引发事件
        /// 如果未开启事件处理，不会采集
        /// </summary>
        /// <exception cref="Exception"></exception>
        /// <returns>如果函数的返回值为true是相对安全的</returns>
        bool ReadFpAndRaise();
    }
}
