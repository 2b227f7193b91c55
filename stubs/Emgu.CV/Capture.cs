// Stand-in for Emgu CV's Capture (camera 0): the camera is the folder <devices>/camera, where <devices> is
// $READER_DEVICES or ./devices. Each QueryFrame decodes the next image file of the folder (in name order, round
// and round), scaled to the frame size that was set and flipped as FlipType says. No folder = no camera.
using Emgu.CV.CvEnum;
using Emgu.CV.Structure;
using SkiaSharp;

namespace Emgu.CV
{
    /// <summary>
    /// 表示摄像头
    /// </summary>
    public class Capture : IDisposable
    {
        private readonly string folder;
        private int width;
        private int height;
        private int index;

        /// <summary>
        /// 获取或设置帧的翻转方式
        /// </summary>
        public FLIP FlipType { get; set; }

        /// <summary>
        /// 打开摄像头
        /// </summary>
        public Capture()
        {
            var root = Environment.GetEnvironmentVariable("READER_DEVICES");
            this.folder = Path.Combine(string.IsNullOrEmpty(root) ? "devices" : root, "camera");
            if (Directory.Exists(this.folder) == false)
            {
                throw new InvalidOperationException($"没有摄像头：{Path.GetFullPath(this.folder)}");
            }
        }

        /// <summary>
        /// 设置帧的宽或高
        /// </summary>
        public void SetCaptureProperty(CAP_PROP property, double value)
        {
            if (property == CAP_PROP.CV_CAP_PROP_FRAME_WIDTH)
            {
                this.width = (int)value;
            }
            else if (property == CAP_PROP.CV_CAP_PROP_FRAME_HEIGHT)
            {
                this.height = (int)value;
            }
        }

        /// <summary>
        /// 拍摄一帧，没有图像时返回null
        /// </summary>
        public Image<Bgr, byte> QueryFrame()
        {
            var files = Directory.GetFiles(this.folder).Where(item => Path.GetFileName(item).StartsWith('.') == false).Order(StringComparer.Ordinal).ToArray();
            if (files.Length == 0)
            {
                return null;
            }

            using var source = SKImage.FromEncodedData(files[this.index++ % files.Length]);
            if (source == null)
            {
                return null;
            }

            var frame = new SKBitmap(this.width > 0 ? this.width : source.Width, this.height > 0 ? this.height : source.Height);
            using (var canvas = new SKCanvas(frame))
            {
                canvas.Scale(1, this.FlipType == FLIP.VERTICAL ? -1 : 1, frame.Width / 2f, frame.Height / 2f);
                canvas.DrawImage(source, new SKRect(0, 0, frame.Width, frame.Height), new SKSamplingOptions(SKFilterMode.Linear));
            }
            return new Image<Bgr, byte>(frame);
        }

        /// <summary>
        /// 关闭摄像头
        /// </summary>
        public void Dispose()
        {
        }
    }

    /// <summary>
    /// 表示一帧图像
    /// </summary>
    public class Image<TColor, TDepth>(SKBitmap bitmap) : IDisposable
    {
        /// <summary>
        /// 获取图像的位图
        /// </summary>
        public Bitmap Bitmap { get; } = new Bitmap(bitmap);

        public void Dispose() => bitmap.Dispose();
    }

    /// <summary>
    /// 表示位图
    /// </summary>
    public class Bitmap(SKBitmap bitmap)
    {
        /// <summary>
        /// 以指定格式保存到流，支持Jpeg
        /// </summary>
        public void Save(Stream stream, System.Drawing.Imaging.ImageFormat format)
        {
            if (format.Equals(System.Drawing.Imaging.ImageFormat.Jpeg) == false)
            {
                throw new NotSupportedException(format.ToString());
            }
            bitmap.Encode(stream, SKEncodedImageFormat.Jpeg, 90);
        }
    }
}

namespace Emgu.CV.Structure
{
    /// <summary>
    /// 表示BGR颜色
    /// </summary>
    public struct Bgr
    {
    }
}

namespace Emgu.CV.CvEnum
{
    /// <summary>
    /// 翻转方式
    /// </summary>
    public enum FLIP
    {
        VERTICAL = 2
    }

    /// <summary>
    /// 摄像头属性
    /// </summary>
    public enum CAP_PROP
    {
        CV_CAP_PROP_FRAME_WIDTH = 3,
        CV_CAP_PROP_FRAME_HEIGHT = 4
    }
}
