namespace FaceUploadApp.Models
{
    /// <summary>
    /// 分页数据
    /// </summary>
    public class Page<T>
    {
        /// <summary>
        /// 页码，0开始
        /// </summary>
        public int PageIndex { get; set; }

        public int PageSize { get; set; }

        /// <summary>
        /// 总记录数
        /// </summary>
        public int TotalCount { get; set; }

        /// <summary>
        /// 本页数据
        /// </summary>
        public T[] DataArray { get; set; }
    }
}
