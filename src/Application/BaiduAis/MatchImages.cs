/*
 * Acts as a WebApiClientCore parameter that writes the two faces as the JSON request body while
 * the request is being built.
 */
using Core;
using System.Net.Http;
using System.Threading.Tasks;
using WebApiClientCore;
using WebApiClientCore.HttpContents;

namespace Application.BaiduAis
{
    /// <summary>
    /// 匹配的图片组
    /// </summary>
    public class MatchImages : IApiParameter
    {
        /// <summary>
        /// 获取或设置目标人脸
        /// </summary>
        public MatchImageItem FaceImage1 { get; set; }

        /// <summary>
        /// 获取或设置原始人脸
        /// </summary>
        public MatchImageItem FaceImage2 { get; set; }


        public Task OnRequestAsync(ApiParameterContext context)
        {
            // The order is FaceImage1 then FaceImage2. Each item converts through MatchImage's
            // implicit operator, so a null item throws at this point.
            var imgs = new MatchImage[]
            {
                this.FaceImage1,
                this.FaceImage2
            };

            var options = context.HttpContext.HttpApiOptions.JsonSerializeOptions;
            // Uses the client's configured JSON options, so naming rules match other requests, and
            // replaces any request content already set.
            context.HttpContext.RequestMessage.Content = new JsonContent(imgs, options);
            return Task.CompletedTask;
        }
    }
}
