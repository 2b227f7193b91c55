/*
 * Command line tool that logs in to a host, looks up an owner by phone number, checks a face image
 * and uploads it to that owner's house. Steps run in order, and the first one that fails ends the
 * run with exit code 1; 0 means the upload returned data, and 2 means the arguments were wrong.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading.Tasks;
using FaceUploadApp.Models;
using WebApiClient;

namespace FaceUploadApp
{
    /// <summary>
    /// 登录主机，按手机号找到业主，检测并上传人脸图片
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Camel-case names, default values left out, and relaxed escaping so that non-ASCII text
        /// in results prints as is.
        /// </summary>
        private static readonly JsonSerializerOptions jsonOptions = new JsonSerializerOptions
        {
            PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
            DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingDefault,
            Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping
        };

        /// <summary>
        /// 参数：主机地址 账号 密码 手机号 人脸图片文件
        /// </summary>
        /// <returns>0表示上传成功</returns>
        public static async Task<int> Main(string[] args)
        {
            if (args.Length != 5)
            {
                Console.WriteLine("用法: FaceUploadApp <主机地址> <账号> <密码> <手机号> <人脸图片>");
                return 2;
            }

            // Read before the try, so a missing file throws out of Main instead of returning 1;
            // the one Base64 string is reused for both detection and upload.
            var base64 = Convert.ToBase64String(await File.ReadAllBytesAsync(args[4]));
            using var api = HttpApi.Create<I5KApi>(new Uri(args[0]));
            try
            {
                var login = await api.LoginAsync(new LoginInfo { Account = args[1], Password = args[2] });
                Print("登录", login);
                if (login.Data == null)
                {
                    return 1;
                }

                var page = await api.GetPageAsync(args[3]);
                Print("查找业主", page);
                // Only the first match is used; null Data, a null array or an empty array all mean
                // not found.
                var house = page.Data?.DataArray?.FirstOrDefault();
                if (house == null)
                {
                    Console.WriteLine($"未找到手机号为{args[3]}的业主");
                    return 1;
                }

                var detect = await api.DetectFaceAsync(new Base64Face { Base64 = base64 });
                Print("人脸检测", detect);
                if (detect.Data == false)
                {
                    return 1;
                }

                // The house id comes from that first match.
                var upload = await api.UploadFaceAsync(new FaceInput { Data = base64 }, house.HouseId);
                Print("上传人脸", upload);
                return upload.Data == null ? 1 : 0;
            }
            catch (HttpRequestException ex)
            {
                // Only HttpRequestException is turned into exit code 1; other errors propagate.
                Console.WriteLine(ex.Message);
                return 1;
            }
        }

        /// <summary>
        /// 输出接口结果
        /// </summary>
        private static void Print<T>(string title, ApiResult<T> result)
        {
            Console.WriteLine($"{title}: code={result.Code} message={result.Message} data={JsonSerializer.Serialize(result.Data, jsonOptions)}");
        }
    }
}
