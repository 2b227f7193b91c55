/*
 * Generic wrapper for Baidu AI JSON replies: an error code and message alongside the typed result
 * payload.
 */
namespace Application.BaiduAis
{
    /// <summary>
    /// 百度ai返回的json模型
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class Response<T>
    {
        public int Error_code { get; set; }
        public string Error_msg { get; set; }
        public T Result { get; set; }
    }
}
