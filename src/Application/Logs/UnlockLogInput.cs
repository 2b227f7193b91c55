using Domain.Enums;
using System;
using System.ComponentModel.DataAnnotations;

namespace Application.Logs
{
    /// <summary>
    /// 开门日志输入模型
    /// </summary>
    public class UnlockLogInput
    {
        /// <summary>
        /// 房号Id
        /// </summary>
        [StringLength(50)]
        public string HouseId { get; set; }

        /// <summary>
        /// 乙方姓名
        /// </summary>
        [StringLength(30)]
        public string HouseName { get; set; }

        /// <summary>
        /// 房屋地址
        /// </summary>
        [StringLength(150)]
        public string HouseAddress { get; set; }

        /// <summary>
        /// 开门类型
        /// </summary>
        [EnumDataType(typeof(UnlockType))]
        public UnlockType UnlockType { get; set; }

        /// <summary>
        /// 是否进入
        /// </summary>
        public bool? IsIn { get; set; }

        /// <summary>
        /// 开门时间
        /// </summary>
        public DateTime UnlockTime { get; set; }

        /// <summary>
        /// 人脸解锁时的体温
        /// </summary>
        public double? Temperature { get; set; }
        /// <summary>
        /// 人脸解锁时的人脸相似度
        /// </summary>
        public double? Similarity { get; set; }

        /// <summary>
        /// 当解锁类型为 卡片解锁时 记录卡号
        /// </summary>
        public string CardNo { get; set; }
    }
}
