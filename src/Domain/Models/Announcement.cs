/*
 * Announcement entity whose title (up to 50 characters) and text (up to 250) are both required and
 * flagged for trimming. It is sent to devices through AnnouncementPublish and
 * AnnouncementIndoorPublish rows.
 */
namespace Domain.Models
{
    using System;
    using System.ComponentModel.DataAnnotations;
    using System.Runtime.CompilerServices;

    public class Announcement : IEntity, IStringIdable
    {
        [StringLength(50)]
        public string Id { get; set; }

        [Required(ErrorMessage = "公告标题不能为空")]
        [StringLength(50)]
        [StringTrimFlag]
        public string Title { get; set; }

        [Required(ErrorMessage = "公告内容不能为空")]
        [StringLength(250)]
        [StringTrimFlag]
        public string TextContent { get; set; }

        /// <summary>
        /// Both timestamps default to the local construction time; the code that updates a row must
        /// set LastModifyTime itself.
        /// </summary>
        public DateTime CreateTime { get; set; } = DateTime.Now;

        public DateTime LastModifyTime { get; set; } = DateTime.Now;
    }
}
