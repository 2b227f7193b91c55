using Domain;
using Microsoft.Extensions.DependencyInjection;
using System.ComponentModel.DataAnnotations;

namespace Application.CallingMachines
{
    /// <summary>
    /// 呼叫机器的修改参数
    /// </summary>
    public class CallingMachineEdit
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
        [System.ComponentModel.DataAnnotations.Required, StringTrimFlag, StringLength(50)]
        [RegularExpression(@"^\d+\.\d+\.\d+\.\d+$")]
        public string? LocalIp { get; set; }
    }
}
