using System.Net.Http.Json;
using System.Text.Json;
using Xunit;

namespace HostApp.Tests
{
    /// <summary>
    /// Calls of the admin API as the web page makes them, read as ApiResult {code, message, data}, and of the device API ({code, msg, data}).
    /// </summary>
    public static class Api
    {
        public static async Task<JsonElement> CallAsync(this HttpClient client, HttpMethod method, string uri, object? body = null)
        {
            using var request = new HttpRequestMessage(method, uri) { Content = body as HttpContent ?? (body == null ? null : JsonContent.Create(body)) };
            return await client.SendAsync(request).ReadAsync();
        }

        /// <summary>
        /// The result a response carries (admin and device results alike).
        /// </summary>
        public static async Task<JsonElement> ReadAsync(this Task<HttpResponseMessage> response)
        {
            using var message = await response;
            return await message.Content.ReadFromJsonAsync<JsonElement>();
        }

        /// <summary>
        /// The data of a call that must succeed.
        /// </summary>
        public static async Task<JsonElement> OkAsync(this HttpClient client, HttpMethod method, string uri, object? body = null)
        {
            var result = await client.CallAsync(method, uri, body);
            Assert.True(result.GetProperty("code").GetInt32() == 0, result.ToString());
            return result.GetProperty("data");
        }

        public static Task<JsonElement> GetOkAsync(this HttpClient client, string uri) => client.OkAsync(HttpMethod.Get, uri);

        /// <summary>
        /// The message of a call that must fail with the given code.
        /// </summary>
        public static async Task<string?> FailAsync(this HttpClient client, HttpMethod method, string uri, object? body = null, int code = 10)
        {
            var result = await client.CallAsync(method, uri, body);
            Assert.Equal(code, result.GetProperty("code").GetInt32());
            return result.GetProperty("message").GetString();
        }

        public static string Str(this JsonElement element, string name) => element.GetProperty(name).GetString()!;

        public static JsonElement[] Items(this JsonElement page) => page.GetProperty("dataArray").EnumerateArray().ToArray();

        public static string[] Ids(this JsonElement array, string name = "id") => array.EnumerateArray().Select(item => item.Str(name)).ToArray();

        /// <summary>
        /// A form post as the devices send it.
        /// </summary>
        public static FormUrlEncodedContent Form(params (string Key, string Value)[] values)
        {
            return new FormUrlEncodedContent(values.Select(item => new KeyValuePair<string, string>(item.Key, item.Value)));
        }

        /// <summary>
        /// Polls every 100 ms until the condition holds, for up to <paramref name="seconds"/>.
        /// </summary>
        public static async Task<bool> EventuallyAsync(Func<Task<bool>> condition, int seconds = 5)
        {
            for (var i = 0; i < seconds * 10; i++)
            {
                if (await condition())
                    return true;
                await Task.Delay(100);
            }
            return false;
        }

        /// <summary>
        /// A name no other test has used.
        /// </summary>
        public static string Unique() => Random.Shared.Next(100000, 999999).ToString();

        private static int building = Random.Shared.Next(100, 500);

        /// <summary>
        /// A new building under the root: b栋 - 1单元 - rooms 101室 and 102室; full name without the number b to id.
        /// </summary>
        public static async Task<Building> CreateBuildingAsync(this HttpClient admin)
        {
            var number = Interlocked.Increment(ref building);
            var ranges = new[] { new { name = "栋", start = number, end = number }, new { name = "单元", start = 1, end = 1 }, new { name = "层", start = 1, end = 1 }, new { name = "室", start = 1, end = 2 } };
            await admin.OkAsync(HttpMethod.Post, "adminapi/roomstructs/Batch", ranges);
            var nodes = new Building { Number = number };
            void Walk(JsonElement node)
            {
                if (node.Str("fullName").StartsWith($"{number}栋"))
                    nodes[node.Str("fullName")[$"{number}".Length..]] = node.Str("id");
                foreach (var child in node.GetProperty("children").EnumerateArray())
                    Walk(child);
            }
            foreach (var root in (await admin.GetOkAsync("adminapi/roomstructs/Trees?isIncludeRoom=true")).EnumerateArray())
                Walk(root);
            Assert.Equal(4, nodes.Count);
            return nodes;
        }
    }

    public sealed class Building : Dictionary<string, string>
    {
        /// <summary>
        /// The b of b栋, unique among the buildings the tests make.
        /// </summary>
        public int Number { get; init; }
    }
}
