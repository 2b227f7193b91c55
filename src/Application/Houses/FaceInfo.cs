using System;

namespace Application.Houses
{
    /// <summary>
    /// 人脸信息
    /// </summary>
    public class FaceInfo
    {
        /// <summary>
        /// 唯一标识
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// 房屋id
        /// </summary>
        public string HouseId { get; set; }

        /// <summary>
        /// 人脸id
        /// </summary>
        public uint FaceId { get; set; }

        /// <summary>
        /// 过期时间
        /// </summary>
        public DateTime? ExpiredData { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime CreateTime { get; set; }

        /// <summary>
        /// 最后修改时间
        /// </summary>
        public DateTime LastModifyTime { get; set; }
    }
}
