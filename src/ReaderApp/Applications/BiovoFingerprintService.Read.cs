/*
 * Captures one fingerprint and returns its feature data as base64. It finds a device, opens it,
 * grabs an image into the image buffer, confirms the image is a fingerprint, extracts features
 * into the feature buffer and closes the device on every path. It returns null when no finger is
 * detected and throws when no device is found.
 */
using System;

namespace ReaderApp.Applications
{
    public unsafe partial class BiovoFingerprintService
    {
        /// <summary>
        /// 读取指纹特征码并返回base64
        /// </summary>
        /// <exception cref="Exception"></exception>
        /// <returns></returns>
        private string ReadAsBase64()
        {
            var deviceName = stackalloc char[256];
            // The device name buffer lives on the stack and holds 256 chars.
            var deviceId = BioEnumDevice(deviceName);

            // 0 表示没有指纹采集器
            if (deviceId == 0)
            {
                throw new Exception("指纹采集器未工作");
            }

            BioOpenDevice(deviceId);
            try
            {
                ushort scale = 0;
                // The fixed statement pins both instance arrays, so the native calls write to
                // stable addresses. Each capture reuses these same buffers.
                fixed (byte* pImage = this.image, pFeature = this.feature)
                {
                    BioGetImage(deviceId, pImage, &scale);

                    // 不是指纹图像表示没有指纹
                    if (BioCheckFP(pImage) == false)
                    {
                        return null;
                    }

                    BioProcess(pImage, pFeature, scale);
                }
                // The whole feature array is encoded, not only the bytes BioProcess wrote.
                return Convert.ToBase64String(this.feature);
            }
            finally
            {
                // This runs on every exit after the device is opened, including the null return
                // and any exception.
                BioCloseDevice(deviceId);
            }
        }
    }
}
