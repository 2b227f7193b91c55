/*
 * Contract for records that hold an image id of at most 256 characters.
 */
using System.ComponentModel.DataAnnotations;

namespace Domain.Logs
{
    public interface IImageable
    {
        /// <summary>
        /// 图片Id
        /// </summary>
        [StringLength(256)]
        public string ImageSrc { get; set; }
    }
}
