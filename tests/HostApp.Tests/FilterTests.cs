using System.Net.Http.Json;
using System.Text.Json;
using Xunit;

namespace HostApp.Tests
{
    /// <summary>
    /// errors reach the caller as results with a code and a message
    /// </summary>
    [Collection("host")]
    public class FilterTests
    {
        private readonly HostFixture host;

        public FilterTests(HostFixture host)
        {
            this.host = host;
        }

        [Fact]
        public async Task AdminErrorsAnswerApiResults()
        {
            using var admin = await this.host.CreateAdminClientAsync();
            var house = await (await admin.PostAsJsonAsync("adminapi/houses", new { name = "过滤", telephone = "13700000001" })).Content.ReadFromJsonAsync<JsonElement>();
            var houseId = house.GetProperty("data").GetProperty("id").GetString();

            var missingKey = await PostAsync(admin, "adminapi/houses/nohouse/HouseRooms", new[] { "RS0" });
            Assert.Equal((10, Resx.foreign_ke__does_not_exist), (missingKey.GetProperty("code").GetInt32(), missingKey.GetProperty("message").GetString()));
            Assert.Equal(0, missingKey.GetProperty("data").GetInt32());

            Assert.Equal(0, (await PostAsync(admin, $"adminapi/houses/{houseId}/HouseRooms", new[] { "RS0" })).GetProperty("code").GetInt32());
            var duplicate = await PostAsync(admin, $"adminapi/houses/{houseId}/HouseRooms", new[] { "RS0" });
            Assert.StartsWith(Resx.duplicate_value + ":", duplicate.GetProperty("message").GetString());

            var parameter = await PostAsync(admin, "adminapi/houses", new { telephone = "13700000002" });
            Assert.Equal(10, parameter.GetProperty("code").GetInt32());
            Assert.Contains("Name", parameter.GetProperty("message").GetString());
        }

        [Fact]
        public async Task DeviceErrorsAnswerMachineApiResults()
        {
            using var client = this.host.CreateClient();
            var login = await PostAsync(client, "api/entrance/system/login", new { account = "nobody", password = "x" });
            Assert.Equal((10, Resx.user_or_pwd_error), (login.GetProperty("code").GetInt32(), login.GetProperty("msg").GetString()));
        }

        private static async Task<JsonElement> PostAsync(HttpClient client, string uri, object body)
        {
            return await (await client.PostAsJsonAsync(uri, body)).Content.ReadFromJsonAsync<JsonElement>();
        }
    }
}
