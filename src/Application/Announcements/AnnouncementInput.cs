using Domain;
using System.ComponentModel.DataAnnotations;

namespace Application.Announcements
{
    /// <summary>
    /// 公告输入
    /// </summary>
    public class AnnouncementInput
    {
        /// <summary>
        /// 标题
        /// </summary>
        [Required(ErrorMessage = "公告标题不能为空")]
        [StringLength(50)]
        [StringTrimFlag]
        public string Title { get; set; } = default!;

        /// <summary>
        /// 内容
        /// </summary>
        [Required(ErrorMessage = "公告内容不能为空")]
        [StringLength(250)]
        [StringTrimFlag]
        public string TextContent { get; set; } = default!;
    }
}
