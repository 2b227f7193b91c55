using System;
using System.ComponentModel.DataAnnotations;

namespace Application.Logs
{
    /// <summary>
    /// 呼叫日志模型
    /// </summary>
    public class IntercomLogInput
    {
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
        /// 呼叫开始时间
        /// </summary>
        public DateTime BeginTime { get; set; }

        /// <summary>
        /// 呼叫结束时间
        /// </summary>
        public DateTime EndTime { get; set; }

        /// <summary>
        /// 门锁开启时间
        /// </summary>
        public DateTime? UnlockTime { get; set; }
    }
}
