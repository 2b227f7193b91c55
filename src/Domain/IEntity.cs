using System;

namespace Domain
{
    /// <summary>
    /// 实体类
    /// </summary>
    public interface IEntity : IStringIdable
    {
        /// <summary>
        /// 创建时间
        /// </summary>
        DateTime CreateTime { get; set; }

        /// <summary>
        /// 最近修改时间
        /// </summary>
        DateTime LastModifyTime { get; set; }
    }

}
