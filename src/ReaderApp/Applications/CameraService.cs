/*
 * Keeps one Emgu.CV capture open while Enable is true and turns each queried frame into a JPEG
 * Base64 string handed to OnRead. Setting Enable runs OnSwitch under syncRoot, which releases any
 * existing capture and opens a new one only when the value is true. ReadImageAndRaise takes the
 * same lock, so a frame is never read while the capture is being replaced. A background loop calls
 * ReadImageAndRaise repeatedly, and errors while opening the camera are logged rather than thrown.
 */
using System;
using System.IO;
using Emgu.CV;
using Emgu.CV.CvEnum;
using Emgu.CV.Structure;
using Microsoft.Extensions.Logging;
using static Emgu.CV.CvEnum.CAP_PROP;

namespace ReaderApp.Applications
{
    /// <summary>
    /// 提供摄像头读取服务
    /// </summary>
    public class CameraService
    {
        private readonly ILogger logger;
        private bool enbale;
        private Emgu.CV.Capture capture;
        /// <summary>
        /// Guards both capture and enbale, so the switch and the frame read never overlap.
        /// </summary>
        private readonly object syncRoot = new object();
        public Action<string> OnRead;

        /// <summary>
        /// 获取或设置摄像头的开关
        /// </summary>
        public bool Enable
        {
            get => this.enbale;
            set
            {
                lock (this.syncRoot)
                {
                    // OnSwitch runs even when the value is unchanged, so setting true while
                    // already on closes the camera and reopens it.
                    this.OnSwitch(value);
                    this.enbale = value;
                }
            }
        }

        public CameraService(ILogger<CameraService> logger)
        {
            this.logger = logger;
        }

        /// <summary>
        /// 开始拍照
        /// </summary>
        /// <exception cref="Exception"></exception>
        public void ReadImageAndRaise()
        {
            lock (this.syncRoot)
            {
                if (this.Enable == false)
                {
                    return;
                }
                if (this.capture == null)
                {
                    return;
                }

                using var image = this.capture.QueryFrame();
                using var ms = new MemoryStream();
                image.Bitmap.Save(ms, System.Drawing.Imaging.ImageFormat.Jpeg);

                var base64 = Convert.ToBase64String(ms.ToArray());
                // The handler runs inside the lock, so a change to Enable waits until the handler
                // returns.
                this.OnRead?.Invoke(base64);
            }
        }

        /// <summary>
        /// 开关操作
        /// </summary>
        /// <param name="value"></param>
        /// <exception cref="Exception"></exception>
        private void OnSwitch(bool value)
        {
            try
            {
                if (this.capture != null)
                {
                    // The old device is released before a new one is opened; nulling the field
                    // makes ReadImageAndRaise return early if reopening then fails.
                    this.capture.Dispose();
                    this.capture = null;
                }

                if (value == true)
                {
                    this.capture = new Emgu.CV.Capture
                    {
                        FlipType = FLIP.VERTICAL
                    };

                    // Asks for 640x360 frames, which sets the size of the JPEG sent to clients.
                    this.capture.SetCaptureProperty(CV_CAP_PROP_FRAME_WIDTH, 640);
                    this.capture.SetCaptureProperty(CV_CAP_PROP_FRAME_HEIGHT, 360);
                }
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "打开摄像头异常");
            }
        }
    }
}
