using System;
using System.ComponentModel.DataAnnotations;

namespace Application.Houses
{
    /// <summary>
    /// 给韩旺设置人脸
    /// </summary>
    public class FaceInputForHanwang
    {
        /// <summary>
        /// 房主Id
        /// </summary>
        [Required, StringLength(50)]
        public string HouseId { get; set; }

        /// <summary>
        /// 韩旺的人脸唯一ID
        /// </summary>
        [Required]
        public uint FaceId { get; set; }

        /// <summary>
        /// 头像Base64
        /// </summary>
        [Required]
        public string Data { get; set; }

        /// <summary>
        /// 过期时间
        /// </summary>
        public DateTime? ExpiredData { get; set; }

    }
}
