/*
 * Declares a WebApiClient HTTP contract whose generated proxy logs in, pages house records
 * filtered by telephone, posts a Base64 face to adminapi/faces, and uploads a face to the house
 * whose id fills the route; each call returns its payload inside an ApiResult.
 */
using System;
using FaceUploadApp.Models;
using WebApiClient;
using WebApiClient.Attributes;

namespace FaceUploadApp
{
    /// <summary>
    /// Writes each request and response trace to the console, and the Header attribute below adds
    /// X-Culture zh-CN to every call.
    /// </summary>
    [TraceFilter(OutputTarget = OutputTarget.Console)]
    [Header("X-Culture", "zh-CN")]
    public interface I5KApi : IHttpApi, IDisposable
    {
        /// <summary>
        /// 登录
        /// </summary>
        [HttpPost("adminapi/systems")]
        ITask<ApiResult<UserInfo>> LoginAsync([JsonContent]LoginInfo loginInfo);

        /// <summary>
        /// 根据手机号筛选关键字并分页查找业主
        /// </summary>
        /// <param name="pageIndex">0开始</param>
        [HttpGet("adminapi/houses?pageIndex={pageIndex}&pageSize={pageSize}&telephone={telephone}")]
        ITask<ApiResult<Page<HouseView>>> GetPageAsync(string telephone, int pageIndex = 0, int pageSize = 1);

        /// <summary>
        /// 抬头检测
        /// </summary>
        [HttpPost("adminapi/faces")]
        ITask<ApiResult<bool>> DetectFaceAsync([JsonContent]Base64Face base64Face);
        /// <summary>
        /// 上传人脸图片
        /// </summary>
        [HttpPost("adminapi/houses/{id}/faces")]
        ITask<ApiResult<UserInfo>> UploadFaceAsync([JsonContent]FaceInput faceInput, string id);
    }
}
