namespace FaceUploadApp.Models
{
    /// <summary>
    /// 接口返回结果
    /// </summary>
    public class ApiResult<T>
    {
        /// <summary>
        /// 返回码
        /// </summary>
        public int Code { get; set; }

        /// <summary>
        /// 提示信息
        /// </summary>
        public string Message { get; set; }

        /// <summary>
        /// 数据
        /// </summary>
        public T Data { get; set; }
    }
}
