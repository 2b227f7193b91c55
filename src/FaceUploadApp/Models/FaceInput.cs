using System;

namespace FaceUploadApp.Models
{
    /// <summary>
    /// 人脸输入信息
    /// </summary>
    public class FaceInput
    {
        /// <summary>
        /// Base64数据
        /// </summary>
        public string Data { get; set; }

        /// <summary>
        ///过期时间
        /// </summary>
        public DateTime? ExpiredData { get; set; }
    }
}
