using System.ComponentModel.DataAnnotations;

namespace Application.SysConfigs
{
    /// <summary>
    /// 远程对接
    /// </summary>
    public class RemoteCommunityDto
    {
        /// <summary>
        /// 是否启用远程对讲
        /// </summary>
        [Required]
        public bool UseRemoteIntercom { get; set; }

        /// <summary>
        /// 远程对接唯一Id
        /// </summary>
        [StringLength(50)]
        public string? RemoteCommunityId { get; set; }

        /// <summary>
        /// 远程社区名称
        /// </summary>
        [StringLength(50)]
        public string? RemoteCommunityName { get; set; }

        /// <summary>
        /// 云平台登录URL
        /// </summary>
        public string? RemotePlatformUrl { get; set; }
    }
}
