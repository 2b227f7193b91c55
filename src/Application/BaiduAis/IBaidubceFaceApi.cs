using WebApiClientCore;
using WebApiClientCore.Attributes;

namespace Application.BaiduAis
{
    /// <summary>
    /// 百度ai人脸接口
    /// </summary>
    [BaidubceToken]
    [JsonReturn]
    public interface IBaidubceFaceApi
    {
        /// <summary>
        /// 人脸对比
        /// </summary>
        /// <param name="images">两张人脸图片</param>
        /// <returns></returns>
        [HttpPost("rest/2.0/face/v3/match")]
        ITask<Response<MatchResult>> MatchAsync(MatchImages images);

        /// <summary>
        /// 人脸检测
        /// </summary>
        /// <param name="image">图片</param>
        /// <returns></returns>
        [HttpPost("rest/2.0/face/v3/detect")]
        ITask<Response<DetectResult>> DetectAsync([JsonContent] DetectImage image);
    }
}
