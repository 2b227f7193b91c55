using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Xunit;

namespace FaceUploadApp.Tests
{
    /// <summary>
    /// F1：对已启动的主机运行上传程序
    /// </summary>
    public class ProgramTests
    {
        /// <summary>
        /// 人脸图片：FACE_PHOTO 指定的文件，否则为 1x1 PNG
        /// </summary>
        private const string Png = "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mP8z8BQDwAEhQGAhKmMIQAAAABJRU5ErkJggg==";

        [Fact]
        public async Task F1_UploadsFaceOfResidentFoundByTelephone()
        {
            var host = Environment.GetEnvironmentVariable("HOSTAPP_URL") ?? throw new InvalidOperationException("HOSTAPP_URL is not set");
            using var http = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() }) { BaseAddress = new Uri(host.TrimEnd('/') + "/") };
            (await http.PostAsJsonAsync("adminapi/systems", new { account = "admin", password = "123456" })).EnsureSuccessStatusCode();
            var telephone = "139" + Random.Shared.Next(10000000, 99999999);
            var house = await (await http.PostAsJsonAsync("adminapi/houses", new { name = "F1", telephone })).Content.ReadFromJsonAsync<JsonNode>();
            var houseId = (string)house["data"]["id"];
            var photo = Environment.GetEnvironmentVariable("FACE_PHOTO");
            if (photo == null)
            {
                photo = Path.GetTempFileName();
                await File.WriteAllBytesAsync(photo, Convert.FromBase64String(Png));
            }

            var code = await Program.Main(new[] { host, "admin", "123456", telephone, photo });

            Assert.Equal(0, code);
            var faces = await http.GetFromJsonAsync<JsonNode>($"adminapi/houses/{houseId}/faces");
            Assert.Equal(Convert.ToBase64String(await File.ReadAllBytesAsync(photo)), (string)faces["data"][0]["data"]);
        }
    }
}
