using System.Collections.Generic;

namespace MachineApi
{
    /// <summary>
    /// 设备接口v1版本的分页
    /// </summary>
    public class Page<T>
    {
        /// <summary>
        /// 页索引
        /// </summary>
        public int PageIndex { get; set; }

        /// <summary>
        /// 页大小
        /// </summary>
        public int PageSize { get; set; }

        /// <summary>
        /// 总条数
        /// </summary>
        public int TotalCount { get; set; }

        /// <summary>
        /// 本页数据
        /// </summary>
        public IList<T> DataArray { get; set; } = new List<T>();
    }

    /// <summary>
    /// 分页拓展
    /// </summary>
    public static class PageExtensions
    {
        /// <summary>
        /// 转换为v1版本的分页
        /// </summary>
        public static Page<T> AsV1Page<T>(this Core.Page<T> page)
        {
            return new Page<T>
            {
                PageIndex = page.PageIndex,
                PageSize = page.PageSize,
                TotalCount = page.TotalCount,
                DataArray = page.DataArray,
            };
        }
    }
}
