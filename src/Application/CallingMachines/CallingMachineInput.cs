using Domain;
using System.ComponentModel.DataAnnotations;

namespace Application.CallingMachines
{
    /// <summary>
    /// 表示添加呼叫机请求
    /// </summary>
    public class CallingMachineInput
    {
        /// <summary>
        /// 名称
        /// </summary>
        [System.ComponentModel.DataAnnotations.Required(ErrorMessage = "名称不能为空"), StringTrimFlag, StringLength(50)]
        public string? Name { get; set; }

        /// <summary>
        /// 登录账号
        /// </summary>
        [System.ComponentModel.DataAnnotations.Required(ErrorMessage = "登录账号不能为空"), StringTrimFlag, StringLength(50)]
        public string? LoginAccount { get; set; }

        /// <summary>
        /// 登录密码 
        /// </summary>
        [System.ComponentModel.DataAnnotations.Required(ErrorMessage = "登录密码不能为空"), StringTrimFlag, StringLength(50)]
        public string? LoginPassword { get; set; }

        /// <summary>
        /// 本地ip
        /// </summary>
        [StringTrimFlag, StringLength(50)]
        [RegularExpression(@"^\d+\.\d+\.\d+\.\d+$")]
        public string? LocalIp { get; set; }

        /// <summary>
        /// 所属结构
        /// </summary>
        [System.ComponentModel.DataAnnotations.Required(ErrorMessage = "所属结构不能为空"), StringLength(50)]
        public string? RoomStructId { get; set; }
    }
}
