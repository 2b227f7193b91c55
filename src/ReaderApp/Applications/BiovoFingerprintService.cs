using System;
using System.Runtime.InteropServices;

namespace ReaderApp.Applications
{
    /// <summary>
    /// 表示指纹采集服务
    /// </summary>
    public unsafe partial class BiovoFingerprintService : IFingerprintService
    {
        /// <summary>
        /// 设备自动枚举
        /// </summary>
        /// <param name="pDeviceName">设备名称</param>
        /// <returns></returns>
        [DllImport("BiovoScanner.dll")]
        private static extern ushort BioEnumDevice(char* pDeviceName);

        /// <summary>
        /// 打开设备
        /// </summary>
        /// <param name="uDeviceID">设备类型+设备序号</param>
        /// <returns></returns>
        [DllImport("BiovoScanner.dll")]
        private static extern int BioOpenDevice(ushort uDeviceID);

        /// <summary>
        /// 关闭设备
        /// </summary>
        /// <param name="uDeviceID">设备类型+设备序号</param>
        /// <returns></returns>
        [DllImport("BiovoScanner.dll")]
        private static extern int BioCloseDevice(ushort uDeviceID);

        /// <summary>
        /// 设备蜂鸣
        /// </summary>
        /// <param name="uDeviceID">设备类型+设备序号</param>
        /// <param name="uMS">蜂鸣时间</param>
        /// <returns></returns>
        [DllImport("BiovoScanner.dll")]
        private static extern int BioBeep(ushort uDeviceID, int uMS);

        /// <summary>
        /// 单次指纹采集
        /// </summary>
        /// <param name="uDeviceID">设备类型+设备序号</param>
        /// <param name="pImage">指纹图像buffer。大小为：粗采集图像 256*300=76800；细采集图像 288*320=92160；超细采集图像 320*356=113920</param>
        /// <param name="uScale">粗采集图像，*uScale = 0，表示单次采集成功，*uScale = 0x17，表示采集失败；细采集、细采集图像，*uScale = 有效区域百分比（最大值100）</param>
        /// <returns></returns>
        [DllImport("BiovoScanner.dll")]
        private static extern int BioGetImage(ushort uDeviceID, byte* pImage, ushort* uScale);

        /// <summary>
        /// 判断是否是指纹图像
        /// </summary>
        /// <param name="pImage">图像数据大小320*356字节</param>
        /// <returns></returns>
        [DllImport("BiovoScanner.dll")]
        private static extern bool BioCheckFP(byte* pImage);

        /// <summary>
        /// 特征提取处理
        /// </summary>
        /// <param name="pImage">指纹图像，大小为320*356字节</param>
        /// <param name="pFeature">指纹特征码，大小为256字节</param>
        /// <param name="uScale">指纹采集区域百分比(0--100)</param>
        /// <returns></returns>
        [DllImport("BiovoScanner.dll")]
        private static extern int BioProcess(byte* pImage, byte* pFeature, ushort uScale);


        private readonly byte[] image = new byte[75776];
        private readonly byte[] feature = new byte[256];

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
    }
}
