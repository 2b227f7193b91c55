using Domain;
using Domain.Enums;
using System.ComponentModel.DataAnnotations;

namespace Application.MultiChannelAlarms
{
    /// <summary>
    /// 多路报警器输入
    /// </summary>
    public class MultiChannelAlarmInput
    {
        /// <summary>
        /// 名称
        /// </summary>
        [Required]
        [StringLength(50)]
        public string? Name { get; set; }


        /// <summary>
        /// 编号
        /// </summary>
        [Required]
        [StringLength(50)]
        public string? Num { get; set; }


        /// <summary>
        /// 多路报警器局域网对讲ip
        /// </summary>
        [Required(ErrorMessage = "局域网对讲ip不能为空")]
        [StringTrimFlag]
        [StringLength(50)]
        public string? LocalIp { get; set; }
    }

    /// <summary>
    /// 批量创建
    /// </summary>
    public class BatchCreateInput
    {
        /// <summary>
        /// 房间Id
        /// </summary>
        [Required]
        public string? RoomStructId { get; set; }
        /// <summary>
        /// 通道房间设置
        /// </summary>
        public ChannelRoom[]? ChannelRooms { get; set; }
        /// <summary>
        /// 多路报警器数量
        /// </summary>
        public int MultiChannelAlarmCount { get; set; }
        /// <summary>
        /// 通道数
        /// </summary>
        public int ChannelsPerAlarm { get; set; }
    }

    /// <summary>
    /// 通道房间设置
    /// </summary>
    public class ChannelRoom
    {
        /// <summary>
        /// 报警器索引
        /// </summary>
        public int AlarmIndex { get; set; }
        /// <summary>
        /// 通道索引
        /// </summary>
        public int ChannelIndex { get; set; }
        /// <summary>
        /// 房间号
        /// </summary>
        public int Room { get; set; }
        /// <summary>
        /// 报警类型
        /// </summary>
        public IndoorAlarmType AlarmType { get; set; }
    }
}
