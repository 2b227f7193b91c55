/*
 * Login credentials: both account and password are required and carry the StringTrimFlag mark.
 */
using System.ComponentModel.DataAnnotations;

namespace Domain.Dtos
{
    public class LoginInfo
    {
        [Required]
        [StringTrimFlag]
        public string Account { get; set; }

        /// <summary>
        /// 密码
        /// </summary>
        [StringTrimFlag]
        [Required]
        public string Password { get; set; }
    }
}
