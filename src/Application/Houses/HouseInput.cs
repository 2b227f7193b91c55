/*
 * Carries the fields submitted to create or edit a house owner record, checked by data
 * annotations: required enums, enum range checks, string length limits and trim flags, with
 * defaults for audit state, identity type, gender, nation and birth date.
 */
using Domain.Enums;
using System;
using System.ComponentModel.DataAnnotations;

namespace Application.Houses
{
    /// <summary>
    /// Required on an enum or DateTime property cannot fail, because a value type always holds a
    /// value; EnumDataType is what rejects numbers outside an enum's members. BirthDay starts as
    /// the current time and AuditState as Pass, so both have values even when the client sends
    /// nothing.
    /// </summary>
    public class HouseInput
    {
        /// <summary>
        /// 类型
        /// </summary>
        [Required(ErrorMessage = "户主类型不能为空")]
        [EnumDataType(typeof(HouseType))]
        public HouseType HouseType { get; set; }
        /// <summary>
        /// 楼宇责任
        /// </summary>
        [EnumDataType(typeof(ElevatorScope))]
        public ElevatorScope ElevatorScope { get; set; }
        /// <summary>
        /// 户主名
        /// </summary>
        [Required, StringLength(10), Domain.StringTrimFlag]
        public string Name { get; set; }
        /// <summary>
        /// 家庭住址
        /// </summary>
        [StringLength(50), Domain.StringTrimFlag]
        public string HouseAdress { get; set; }
        /// <summary>
        /// 审核状态
        /// </summary>
        [Required(ErrorMessage = "审核状态不能为空")]
        [EnumDataType(typeof(AuditState))]
        public AuditState AuditState { get; set; } = AuditState.Pass;



        /// <summary>
        /// 证件类型
        /// </summary>
        [Required(ErrorMessage = "证件类型不能为空"), EnumDataType(typeof(IdentityType))]
        public IdentityType IdentityType { get; set; } = IdentityType.一体机;
        /// <summary>
        /// 证件号
        /// </summary>
        [StringLength(50)]
        public string CitizenshipNumber { get; set; }
        /// <summary>
        /// 证件图片
        /// </summary>
        public string CitizenshipImageBase64 { get; set; }
        /// <summary>
        /// 性别
        /// </summary>
        [Required(ErrorMessage = "性别不能为空"), EnumDataType(typeof(Gender))]
        public Gender Gender { get; set; } = Gender.Male;

        /// <summary>
        /// 民族
        /// </summary>
        [StringLength(10), Domain.StringTrimFlag]
        public string Nation { get; set; } = "汉";

        /// <summary>
        /// 出生日期
        /// </summary>
        [Required(ErrorMessage = "出生日期不能为空")]
        public DateTime BirthDay { get; set; } = DateTime.Now;

        /// <summary>
        /// 座机号
        /// </summary>
        [StringLength(50), Domain.StringTrimFlag]
        public string Telephone { get; set; }
        /// <summary>
        /// 被采访
        /// </summary>
        [StringLength(50)]
        public string Interviewed { get; set; }
    }
}
