using System.ComponentModel.DataAnnotations;

namespace Domain.Enums
{
    /// <summary>
    /// 房间用途类型
    /// </summary>
    public enum HouseType
    {
        /// <summary>
        /// 住户
        /// </summary>
        [Display(Name = "住户")]
        House = 0,

        /// <summary>
        /// 保安
        /// </summary>
        [Display(Name = "保安")]
        Guard = 1,

        /// <summary>
        /// 保洁员
        /// </summary>
        [Display(Name = "保洁员")]
        Cleaner = 2,

        /// <summary>
        /// 其它
        /// </summary>
        [Display(Name = "其它")]
        Other = 3,

        /// <summary>
        /// 访客
        /// </summary>
        [Display(Name = "访客")]
        Visitors = 4,

        /// <summary>
        /// 外卖人员
        /// </summary>
        [Display(Name = "外卖人员")]
        TakeawayStaff = 5,

        /// <summary>
        /// 快递人员
        /// </summary>
        [Display(Name = "快递人员")]
        Courier = 6,

        /// <summary>
        /// 小区服（收）务人员
        /// </summary>
        [Display(Name = "小区服务人员")]
        CommunityServiceStaff = 7,

        /// <summary>
        /// 住户（收）服务人员
        /// </summary>
        [Display(Name = "住户服务人员")]
        HouseServiceStaff = 8
    }
}
