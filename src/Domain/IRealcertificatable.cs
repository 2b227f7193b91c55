using System;
using Domain.Enums;

namespace Domain
{
    /// <summary>
    /// 实名认证实体
    /// </summary>
    public interface IRealcertificatable
    {
        #region 身份证信息

        /// <summary>
        /// 证件类型 打印 IdentityType
        /// </summary>
        IdentityType IdentityType { get; set; }

        /// <summary>
        /// 姓名
        /// </summary>
        string Name { get; set; }

        /// <summary>
        /// 性别
        /// </summary>
        Gender Gender { get; set; }

        /// <summary>
        /// 民族
        /// </summary>
        string Nation { get; set; }

        /// <summary>
        /// 出生日期
        /// </summary>
        DateTime BirthDay { get; set; }

        /// <summary>
        /// 住址
        /// </summary>
        string HouseAdress { get; set; }

        /// <summary>
        /// 公民身份证号码
        /// </summary>
        string CitizenshipNumber { get; set; }

        #endregion

        /// <summary>
        /// 联系手机号
        /// </summary>
        string Telephone { get; set; }
    }
}
