/*
 * User account stored in T_SYS_UserInfo, with U_-prefixed column names for every field except the
 * two timestamps. Account is the only required field; it is trimmed and limited to 15 characters.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Domain.Models
{
    ///<summary>用户</summary>
    [Serializable]
    [Table("T_SYS_UserInfo")]
    public class UserInfo : IEntity, IStringIdable
    {
        /// <summary>
        /// The key is stored in column U_ID.
        /// </summary>
        [Column("U_ID")]
        [StringLength(50)]
        public string Id { get; set; }


        /// <summary>
        /// The login account must be present and at most 15 characters after trimming.
        /// </summary>
        [Column("U_Account")]
        [Required(ErrorMessage = "登录账号不能为空")]
        [StringLength(15)]
        [StringTrimFlag]
        public string Account { get; set; }

        /// <summary>
        /// Password is not Required, so it may be null, and it is capped at 50 characters.
        /// </summary>
        [Column("U_Password")]
        [StringLength(50)]
        public string Password { get; set; }

        /// <summary>
        /// Enable defaults to false, so a new user stays disabled unless it is set.
        /// </summary>
        [Column("U_Enable")]
        public bool Enable { get; set; }

        /// <summary>
        /// The display name is optional, trimmed and at most 20 characters.
        /// </summary>
        [Column("U_Name")]
        [StringLength(20)]
        [StringTrimFlag]
        public string Name { get; set; }

        /// <summary>
        /// [EmailAddress] checks the format only when a value is present; a null EMail passes.
        /// </summary>
        [Column("U_EMail")]
        [EmailAddress]
        [StringLength(50)]
        [StringTrimFlag]
        public string EMail { get; set; }

        /// <summary>
        /// The mobile number is optional, trimmed and capped at 15 characters, with no format
        /// check.
        /// </summary>
        [Column("U_Mobile")]
        [StringLength(15)]
        [StringTrimFlag]
        public string Mobile { get; set; }

        /// <summary>
        /// CreateTime has no column prefix and no default, so it is DateTime.MinValue until set.
        /// </summary>
        public DateTime CreateTime { get; set; }

        /// <summary>
        /// LastModifyTime likewise has no default and no U_ column name.
        /// </summary>
        public DateTime LastModifyTime { get; set; }

        /// <summary>
        /// 创建者
        /// </summary>
        [Column("U_Creater")]
        [StringLength(50)]
        public string Creater { get; set; }
    }
}
