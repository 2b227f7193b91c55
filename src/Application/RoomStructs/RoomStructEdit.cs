using Domain;
using QMapper;
using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;

namespace Application.RoomStructs
{
    /// <summary>
    /// 编辑结构
    /// </summary>
    public class RoomStructEdit
    {
        /// <summary>
        /// 门禁IC卡开锁密码
        /// </summary>
        [StringLength(40)]
        [StringTrimFlag]
        public string? UnlockPassword { get; set; }

        /// <summary>
        /// 别名(用于显示名称、广场机索引等)
        /// </summary>
        [StringLength(20)]
        [StringTrimFlag]
        public string? NickName { get; set; }


        /// <summary>
        /// 名称（单位）
        /// 若作为门口机机号使用，允许字母+数字组合，其它情况只能是“数字+字母”，用于之后的字符串拼接
        /// </summary>
        [StringLength(100)]
        [Required(ErrorMessage = "结构名称不能为空")]
        [RegularExpression(@"^\d+\D+$", ErrorMessage = "结构名称为数字加单位组成")]
        [StringTrimFlag]
        public string? Name { get; set; }
    }
}
