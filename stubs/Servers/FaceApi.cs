// Stand-in for the Baidu AI face API v3 as IBaidubceFaceApi calls it (HttpHost http://127.0.0.1:5090/):
//   POST /oauth/2.0/token           form grant_type=client_credentials&client_id&client_secret -> {access_token, expires_in}
//                                   (client id and secret must equal Face:ClientId / Face:ClientSecret, default "local")
//   POST /rest/2.0/face/v3/detect   ?access_token, JSON {image, image_type, max_face_num}
//   POST /rest/2.0/face/v3/match    ?access_token, JSON [{image, image_type, face_type, ...}, {...}]
// Answers are {error_code, error_msg, log_id, timestamp, cached, result}. Rules:
// - the access_token must be one this program issued and not expired, else HTTP 401 with error_code 110/111
//   (Baidu itself answers 200; 401 lets the client's OAuth filter drop its stale token and ask again);
// - an image is the BASE64 of a PNG, JPEG, GIF or BMP file; its width and height are read from the file header.
//   Every such image holds exactly one face filling the picture; anything else holds no face (error_code 222202);
// - match: score 100 when both decoded files are identical, otherwise the share (in %) of byte positions at which
//   the two files hold the same byte, over the longer file's length.
using System.Buffers.Binary;
using System.Collections.Concurrent;
using System.Security.Cryptography;
using System.Text.Json;

namespace Servers
{
    /// <summary>
    /// 百度ai人脸接口的替身
    /// </summary>
    public class FaceApi
    {
        /// <summary>
        /// token有效秒数
        /// </summary>
        private const int TokenSeconds = 30 * 24 * 3600;

        private readonly ConcurrentDictionary<string, DateTime> tokens = new();
        private readonly string clientId;
        private readonly string clientSecret;

        /// <summary>
        /// 百度ai人脸接口的替身
        /// </summary>
        public FaceApi(IConfiguration configuration)
        {
            this.clientId = configuration["Face:ClientId"] ?? "local";
            this.clientSecret = configuration["Face:ClientSecret"] ?? "local";
        }

        /// <summary>
        /// 注册路由
        /// </summary>
        public void Map(IEndpointRouteBuilder endpoints)
        {
            endpoints.MapPost("/oauth/2.0/token", this.TokenAsync);
            endpoints.MapPost("/rest/2.0/face/v3/detect", this.DetectAsync);
            endpoints.MapPost("/rest/2.0/face/v3/match", this.MatchAsync);
        }

        /// <summary>
        /// 客户端凭证模式申请token
        /// </summary>
        private async Task<IResult> TokenAsync(HttpRequest request)
        {
            var form = request.HasFormContentType ? await request.ReadFormAsync() : FormCollection.Empty;
            if (form["grant_type"] != "client_credentials")
            {
                return Results.Json(new { error = "unsupported_grant_type", error_description = "grant_type must be client_credentials" }, statusCode: 400);
            }
            if (form["client_id"] != this.clientId || form["client_secret"] != this.clientSecret)
            {
                return Results.Json(new { error = "invalid_client", error_description = "unknown client id or credential" }, statusCode: 401);
            }

            var token = Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant();
            this.tokens[token] = DateTime.UtcNow.AddSeconds(TokenSeconds);
            return Results.Json(new { access_token = token, expires_in = TokenSeconds });
        }

        /// <summary>
        /// 人脸检测
        /// </summary>
        private async Task<IResult> DetectAsync(HttpRequest request)
        {
            var image = await ReadBodyAsync<ImageItem>(request);
            var error = this.CheckToken(request) ?? (image == null ? Answer(100, "Invalid parameter") : null);
            if (error != null)
            {
                return error;
            }

            var bytes = DecodeBase64(image!.Image);
            if (ReadSize(bytes) is not { } size)
            {
                return Answer(222202, "pic not has face");
            }

            var face = new
            {
                face_token = Convert.ToHexString(MD5.HashData(bytes)).ToLowerInvariant(),
                location = new { left = 0, top = 0, width = size.Width, height = size.Height, rotation = 0 },
                face_probability = 1,
                angle = new { yaw = 0, pitch = 0, roll = 0 }
            };
            return Answer(0, "SUCCESS", new { face_num = 1, face_list = new[] { face } });
        }

        /// <summary>
        /// 人脸对比
        /// </summary>
        private async Task<IResult> MatchAsync(HttpRequest request)
        {
            var images = await ReadBodyAsync<ImageItem[]>(request);
            var error = this.CheckToken(request) ?? (images?.Length != 2 ? Answer(100, "Invalid parameter") : null);
            if (error != null)
            {
                return error;
            }

            var image1 = DecodeBase64(images![0].Image);
            var image2 = DecodeBase64(images[1].Image);
            if (ReadSize(image1) == null || ReadSize(image2) == null)
            {
                return Answer(222202, "pic not has face");
            }

            var same = 0;
            for (var i = 0; i < Math.Min(image1.Length, image2.Length); i++)
            {
                same += image1[i] == image2[i] ? 1 : 0;
            }
            var score = Math.Round(100d * same / Math.Max(image1.Length, image2.Length), 2);
            var faceList = new[] { image1, image2 }.Select(item => new { face_token = Convert.ToHexString(MD5.HashData(item)).ToLowerInvariant() });
            return Answer(0, "SUCCESS", new { score, face_list = faceList });
        }

        /// <summary>
        /// 验证access_token参数
        /// </summary>
        private IResult? CheckToken(HttpRequest request)
        {
            if (this.tokens.TryGetValue(request.Query["access_token"].ToString(), out var expires) == false)
            {
                return Answer(110, "Access token invalid or no longer valid", statusCode: 401);
            }
            return expires < DateTime.UtcNow ? Answer(111, "Access token expired", statusCode: 401) : null;
        }

        /// <summary>
        /// 百度ai格式的响应
        /// </summary>
        private static IResult Answer(int code, string message, object? result = null, int statusCode = 200)
        {
            var body = new { error_code = code, error_msg = message, log_id = Random.Shared.NextInt64(), timestamp = DateTimeOffset.UtcNow.ToUnixTimeSeconds(), cached = 0, result };
            return Results.Json(body, statusCode: statusCode);
        }

        /// <summary>
        /// 读取json请求体，无效时返回null
        /// </summary>
        private static async Task<T?> ReadBodyAsync<T>(HttpRequest request)
        {
            try
            {
                return await request.ReadFromJsonAsync<T>();
            }
            catch (Exception ex) when (ex is JsonException or InvalidOperationException)
            {
                return default;
            }
        }

        /// <summary>
        /// 解码base64，无效时返回空数组
        /// </summary>
        private static byte[] DecodeBase64(string? base64)
        {
            try
            {
                return Convert.FromBase64String(base64 ?? string.Empty);
            }
            catch (FormatException)
            {
                return Array.Empty<byte>();
            }
        }

        /// <summary>
        /// 从png、jpeg、gif或bmp文件头读取图片宽高，不是这些图片时返回null
        /// </summary>
        internal static (int Width, int Height)? ReadSize(byte[] b)
        {
            (int, int)? size = null;
            if (b.Length >= 24 && b.AsSpan(0, 8).SequenceEqual(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }))
            {
                size = (BinaryPrimitives.ReadInt32BigEndian(b.AsSpan(16)), BinaryPrimitives.ReadInt32BigEndian(b.AsSpan(20)));
            }
            else if (b.Length >= 10 && b[0] == 'G' && b[1] == 'I' && b[2] == 'F')
            {
                size = (BinaryPrimitives.ReadUInt16LittleEndian(b.AsSpan(6)), BinaryPrimitives.ReadUInt16LittleEndian(b.AsSpan(8)));
            }
            else if (b.Length >= 26 && b[0] == 'B' && b[1] == 'M')
            {
                size = (BinaryPrimitives.ReadInt32LittleEndian(b.AsSpan(18)), Math.Abs(BinaryPrimitives.ReadInt32LittleEndian(b.AsSpan(22))));
            }
            else if (b.Length >= 4 && b[0] == 0xFF && b[1] == 0xD8)
            {
                // 逐段查找SOF段：FF Cn 长度(2) 精度(1) 高(2) 宽(2)
                var i = 2;
                while (size == null && i + 9 <= b.Length && b[i] == 0xFF)
                {
                    var marker = b[i + 1];
                    if (marker is 0xFF or 0x01 or (>= 0xD0 and <= 0xD8))
                    {
                        i += marker == 0xFF ? 1 : 2;
                    }
                    else if (marker is >= 0xC0 and <= 0xCF and not (0xC4 or 0xC8 or 0xCC))
                    {
                        size = (BinaryPrimitives.ReadUInt16BigEndian(b.AsSpan(i + 7)), BinaryPrimitives.ReadUInt16BigEndian(b.AsSpan(i + 5)));
                    }
                    else
                    {
                        i += 2 + BinaryPrimitives.ReadUInt16BigEndian(b.AsSpan(i + 2));
                    }
                }
            }
            return size is (> 0, > 0) ? size : null;
        }

        /// <summary>
        /// 请求里的一张图片
        /// </summary>
        private record ImageItem(string? Image);
    }
}
