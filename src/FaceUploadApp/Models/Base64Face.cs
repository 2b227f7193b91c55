namespace FaceUploadApp.Models
{
    /// <summary>
    /// 人脸Base64信息
    /// </summary>
    public class Base64Face
    {
        /// <summary>
        /// base64数据
        /// </summary>
        public string Base64 { get; set; }
    }
}
