using System;

namespace Application.Houses
{
    /// <summary>
    /// 卡片编辑对象
    /// </summary>
    public class CardEdit
    {
        /// <summary>
        /// 过期时间
        /// </summary>
        public DateTime? ExpiredDate { get; set; }
    }
}
