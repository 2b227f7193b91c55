/*
 * Runs the face upload program's Main in process against the shared host. It checks the exit code
 * of a run with an unknown telephone, one with a wrong password and one with right inputs, then
 * checks the face stored for the resident found by telephone.
 */
using System.Net.Http.Json;
using System.Text.Json;
using Xunit;

namespace HostApp.Tests
{
    /// <summary>
    /// F1: the face upload program against the started host
    /// </summary>
    [Collection("host")]
    public class FaceUploadTests
    {
        /// <summary>
        /// a 120x120 picture
        /// </summary>
        private const string Png = "iVBORw0KGgoAAAANSUhEUgAAAHgAAAB4CAIAAAC2BqGFAAAAs0lEQVR42u3QQQ0AAAgEoItmFKMY3Rb6YSMBmS4ORIFo0YgWLdqCaNGIFi3agmjRiBYtGtGiES1aNKJFI1q0aESLRrRo0YgWjWjRohEtGtGiRSNaNKJFi0a0aESLFo1o0YgWLRrRohEtWjSiRSNatGhEi0a0aNGIFo1o0aIRLRrRokUjWjSiRYtGtGhEixaNaNGIFi0a0aIRLVo0okUjWrRoRItGtGjRiBaNaNGiES0a0f8WZUBLsv33YRAAAAAASUVORK5CYII=";

        private readonly HostFixture host;

        public FaceUploadTests(HostFixture host)
        {
            this.host = host;
        }

        [Fact]
        public async Task F1_UploadsTheFaceOfTheResidentFoundByTelephone()
        {
            using var admin = await this.host.CreateAdminClientAsync();
            // A random 139 number makes a clash with residents of other tests on the shared host
            // unlikely.
            var telephone = "139" + Random.Shared.Next(10000000, 99999999);
            var houseId = (await admin.OkAsync(HttpMethod.Post, "adminapi/houses", new { name = "F1", telephone })).Str("id");
            // The program takes a file path as its last argument, so the picture is written to a
            // temporary file.
            var photo = Path.GetTempFileName();
            await File.WriteAllBytesAsync(photo, Convert.FromBase64String(Png));
            var url = this.host.BaseAddress.ToString();

            // An unknown telephone and a wrong password each end with exit code 1; only the right
            // login with the resident's telephone returns 0.
            Assert.Equal(1, await FaceUploadApp.Program.Main(new[] { url, "admin", "123456", "13000000000", photo }));
            Assert.Equal(1, await FaceUploadApp.Program.Main(new[] { url, "admin", "wrong", telephone, photo }));
            Assert.Equal(0, await FaceUploadApp.Program.Main(new[] { url, "admin", "123456", telephone, photo }));

            // The stored face comes back as the same base64 text that was uploaded.
            Assert.Equal(Png, (await admin.GetOkAsync($"adminapi/houses/{houseId}/faces"))[0].Str("data"));
        }
    }
}
