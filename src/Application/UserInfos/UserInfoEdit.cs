using Domain;
using Domain.Models;
using QMapper;
using System.ComponentModel.DataAnnotations;
using System.Linq.Expressions;
using System.Net.Http.Json;

namespace Application.UserInfos
{
    /// <summary>
    /// 管理员编辑
    /// </summary>
    public class UserInfoEdit
    {

        /// <summary>
        /// 允许登录系统
        /// 存储记录为1表示允许登录,
        /// 存储记录为0表示暂时停止登录,
        /// 当你有多个管理员角色时才有可用，
        /// 最后一个管理员不允许取消
        /// </summary>
        public bool Enable { get; set; }

        /// <summary>
        /// 姓名
        /// </summary>
        [StringLength(20), StringTrimFlag]
        public string? Name { get; set; }

        /// <summary>
        /// 邮件
        /// </summary>
        [StringLength(50), EmailAddress, StringTrimFlag]
        public string? EMail { get; set; }

        /// <summary>
        /// 手机
        /// </summary>
        [StringLength(15), StringTrimFlag]
        public string? Mobile { get; set; }
    }
}
