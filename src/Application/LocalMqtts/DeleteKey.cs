using System.ComponentModel.DataAnnotations;

namespace Application.LocalMqtts
{
    /// <summary>
    /// 删除key
    /// </summary>
    public class DeleteKey
    {
        /// <summary>
        /// 主键
        /// </summary>
        [Required]
        public string Id { get; set; }

        /// <summary>
        /// 删除key
        /// </summary>
        public DeleteKey()
        {
        }

        /// <summary>
        /// 删除key
        /// </summary>
        /// <param name="id"></param>
        public DeleteKey(string id)
        {
            Id = id;
        }
    }
}
