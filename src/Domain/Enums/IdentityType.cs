using System.ComponentModel.DataAnnotations;

namespace Domain.Enums
{
    /// <summary>
    /// 证件类型
    /// </summary>
    public enum IdentityType
    {
        /// <summary>
        /// 一体机读取
        /// </summary>
        [Display(Name = "一体机")]
        一体机 = 0,
        /// <summary>
        /// 身份证
        /// </summary>
        [Display(Name = "身份证")]
        IdCard = 10,//居民身份证
        /// <summary>
        /// 普通护照
        /// </summary>
        [Display(Name = "普通护照")]
        Passport = 14,
        /// <summary>
        /// 中华人民共和国入出境通行证
        /// </summary>
        [Display(Name = "中华人民共和国入出境通行证")]
        EntryExitPass = 20,

        /// <summary>
        /// 暂住证
        /// </summary>
        [Display(Name = "暂住证")]
        Temporary = 38,

        /// <summary>
        /// 其它
        /// </summary>
        [Display(Name = "其它证件")]
        Other = 99,
    }
}
