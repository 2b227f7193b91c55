using Domain;
using Domain.Models;
using QMapper;
using System.ComponentModel.DataAnnotations;
using System.Linq.Expressions;
using System.Net.Http.Json;

namespace Application.UserInfos
{
    /// <summary>
    /// 管理员输入模型
    /// </summary>
    public class UserInfoInput : UserInfoEdit
    {
        /// <summary>
        /// 登录用户名
        /// </summary>
        [StringLength(15, MinimumLength = 1), StringTrimFlag, Required(ErrorMessage = "登录账号不能为空")]
        public string Account { get; set; } = null!;

        /// <summary>
        /// 登录密码
        /// </summary>
        [StringLength(15, MinimumLength = 6), StringTrimFlag, Required(ErrorMessage = "登录密码不能为空")]
        public string Password { get; set; } = null!;
    }
}
