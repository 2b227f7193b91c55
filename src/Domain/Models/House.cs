/*
 * Household (owner) entity holding identity details, audit state, elevator scope and credentials
 * for cloud and remote intercom. Most text fields that people type are trimmed through
 * StringTrimFlag and have a length limit, but CitizenshipImageBase64 has no StringLength and can
 * grow as large as the encoded image. The initializers give a new instance AuditState.Pass,
 * IdentityType.IdCard, Gender.Male, a default nation and the current time as BirthDay. As a
 * result, a fresh object already passes every Required check placed on these non-nullable
 * properties. OtherIntercomsJson stores other users' intercom Ids as one JSON string of at most
 * 1000 characters.
 */
using Domain.Enums;
using System;
using System.ComponentModel.DataAnnotations;

namespace Domain.Models
{
    ///<summary>业主</summary>
    public class House : IEntity, IStringIdable, IThirdCloudable, IRemoteIntercomable, IRealcertificatable
    {
        /// <summary>
        /// Constant for the placeholder display name. It is 6 characters long, so it fits the
        /// 10-character limit on Name.
        /// </summary>
        public const string DefaultName = "[系统预设]";

        /// <summary>
        /// The string key of up to 50 characters has no Required attribute and no default, so the
        /// caller supplies it.
        /// </summary>
        [StringLength(50)]
        public string Id { get; set; }

        /// <summary>
        /// 户主类型
        /// </summary>
        [EnumDataType(typeof(HouseType))]
        [Required(ErrorMessage = "户主类型不能为空")]
        public HouseType HouseType { get; set; }

        /// <summary>
        /// 梯控权限
        /// </summary>
        public ElevatorScope ElevatorScope { get; set; }


        /// <summary>
        /// 面客接待的物业人员Id
        /// </summary>
        [StringLength(50)]
        public string Interviewed { get; set; }


        /// <summary>
        /// Cloud use is off by default, since a bool starts as false.
        /// </summary>
        public bool CloudEnable { get; set; }
        /// <summary>
        /// The cloud Id is optional and capped at 50 characters, and it is not trimmed.
        /// </summary>
        [StringLength(50)]
        public string CloudId { get; set; }

        /// <summary>
        /// The cloud account is optional and capped at 50 characters. Like CloudId, it has no
        /// StringTrimFlag.
        /// </summary>
        [StringLength(50)]
        public string CloudAccount { get; set; }

        /// <summary>
        /// 远程对讲的用户Id
        /// </summary>
        [StringLength(50)]
        public string IntercomUserId { get; set; }

        /// <summary>
        /// 远程对讲的LoginToken
        /// </summary>
        [StringLength(500)]
        public string IntercomLoginToken { get; set; }

        /// <summary>
        /// 其他户户的对讲用户Id的Json串
        /// </summary>
        [StringLength(1000)]
        public string OtherIntercomsJson { get; set; }

        #region --Property--
        /// <summary>
        /// 姓名
        /// </summary>
        [StringLength(10)]
        [Required]
        [StringTrimFlag]
        public string Name { get; set; }


        /// <summary>
        /// 房屋地址
        /// </summary>
        [StringLength(50)]
        [StringTrimFlag]
        public string HouseAdress { get; set; }

        /// <summary>
        /// 身份证
        /// </summary>
        [StringLength(50)]
        [StringTrimFlag]
        public string CitizenshipNumber { get; set; }


        ///<summary>身份证照</summary>
        public string CitizenshipImageBase64 { get; set; }

        /// <summary>
        /// 电话
        /// </summary>
        [StringLength(50)]
        [StringTrimFlag]
        public string Telephone { get; set; }

        /// <summary>
        /// 审核状态
        /// </summary>
        [EnumDataType(typeof(AuditState))]
        [Required(ErrorMessage = "审核状态不能为空")]
        public AuditState AuditState { get; set; } = AuditState.Pass;


        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime CreateTime { get; set; } = DateTime.Now;

        /// <summary>
        /// 最后编辑时间
        /// </summary>
        public DateTime LastModifyTime { get; set; } = DateTime.Now;


        /// <summary>
        /// 证件类型
        /// </summary>
        [EnumDataType(typeof(IdentityType))]
        [Required(ErrorMessage = "证件类型不能为空")]
        public IdentityType IdentityType { get; set; } = IdentityType.IdCard;

        /// <summary>
        /// 性别
        /// </summary>
        [EnumDataType(typeof(Gender))]
        [Required(ErrorMessage = "性别不能为空")]
        public Gender Gender { get; set; } = Gender.Male;

        /// <summary>
        /// 民族
        /// </summary>
        [StringLength(10)]
        [StringTrimFlag]
        public string Nation { get; set; } = "汉";

        /// <summary>
        /// 出生日期
        /// </summary>
        [Required(ErrorMessage = "出生日期不能为空")]
        public DateTime BirthDay { get; set; } = DateTime.Now;


        #endregion

    }
}
