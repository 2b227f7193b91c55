/*
 * Request body for face detection: the image is sent as base64 text and, by default, up to 2 faces
 * are requested.
 */
namespace Application.BaiduAis
{
    /// <summary>
    /// 检测图片
    /// </summary>
    public class DetectImage
    {
        public string image { get; set; }

        public string image_type { get; set; } = "BASE64";
        public int max_face_num { get; set; } = 2;

        public DetectImage(string base64)
        {
            image = base64;
        }
    }
}
