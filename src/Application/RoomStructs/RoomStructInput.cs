using Domain;
using System.ComponentModel.DataAnnotations;

namespace Application.RoomStructs
{
    /// <summary>
    /// 用于新增Room、制造虚拟入户机新增制造虚拟Room
    /// </summary>
    public class RoomStructInput
    {
        /// <summary>
        /// 父级ID
        /// </summary>
        [StringLength(50)]
        public string ParentID { get; set; } = Domain.Models.RoomStruct.RootId;

        /// <summary>
        /// 是否房间,是房间则为住户，改字段决定住户是否可以拥有设备
        /// </summary>
        public bool IsRoom { get; set; }

        /// <summary>
        /// 名称（单位）
        /// 数字加单位组成
        /// </summary>
        [StringLength(100)]
        [Required(ErrorMessage = "结构名称不能为空")]
        [RegularExpression(@"^\d+\D+$", ErrorMessage = "结构名称为数字加单位组成")]
        [StringTrimFlag]
        public string? Name { get; set; }

        /// <summary>
        /// 别名(用于显示名称、广场机索引等)
        /// </summary>
        [StringLength(20)]
        [StringTrimFlag]
        public string? NickName { get; set; }

        /// <summary>
        /// 门禁IC卡开锁密码
        /// </summary>
        [StringLength(40)]
        [StringTrimFlag]
        public string? UnlockPassword { get; set; }
    }
}
