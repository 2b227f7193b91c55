using Domain;
using System.ComponentModel.DataAnnotations;

namespace Application.Houses
{

    /// <summary>
    /// 卡片创建对象
    /// </summary>
    public class CardInput : CardEdit
    {
        /// <summary>
        /// 卡数据
        /// </summary>
        [StringLength(50)]
        [Required(ErrorMessage = "卡号不能为空")]
        [StringTrimFlag]
        public string Data { get; set; }
    }
}
