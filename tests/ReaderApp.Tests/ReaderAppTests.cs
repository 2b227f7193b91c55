/*
 * Exercises a running ReaderApp over its WebSocket: each test connects Client instances to the
 * shared process and either calls an api or waits for a push. Device input is produced by dropping
 * files into the device folders. The tests check which subscribers receive the resulting pushes
 * and how the payloads are encoded.
 */
using System.Reflection;

namespace ReaderApp.Tests
{
    /// <summary>
    /// 通过运行中的ReaderApp的WebSocket测试R1-R5与Api调度规则
    /// </summary>
    public class ReaderAppTests(ReaderAppProcess app) : IClassFixture<ReaderAppProcess>
    {
        /// <summary>
        /// 先写临时文件再改名，设备替身不会读到写了一半的文件
        /// </summary>
        private string Drop(string device, string name, byte[] content)
        {
            var path = Path.Combine(app.Devices, device, name);
            File.WriteAllBytes(path + ".tmp", content);
            // File.Move without overwrite throws if a file of that name is already there.
            File.Move(path + ".tmp", path);
            return path;
        }

        [Fact]
        public async Task R1_GetVersion_returns_major_minor_of_the_program()
        {
            await using var client = await Client.ConnectAsync(app.Port);
            var reply = await client.CallAsync("GetVersion", "[]");

            // The expected version is read from the built ReaderApp.dll, so it follows whatever
            // version was compiled.
            var version = AssemblyName.GetAssemblyName(Path.Combine(app.Directory, "ReaderApp.dll")).Version;
            Assert.True(reply.GetProperty("state").GetBoolean());
            Assert.Equal($"{version.Major}.{version.Minor}", reply.GetProperty("body").GetString());
        }

        [Fact]
        public async Task R2_R4_a_device_runs_while_a_connected_client_subscribes_to_it_and_a_finger_is_pushed_as_base64()
        {
            await using (var first = await Client.ConnectAsync(app.Port))
            {
                // Subscribe takes a device number; in these tests 2 is the fingerprint reader and
                // 3 the ID card reader.
                Assert.True((await first.CallAsync("Subscribe", "[2]")).GetProperty("body").GetBoolean());
            }
            // Gives the app time to see the disconnect and stop the collector before the file is
            // dropped.
            await Task.Delay(300);

            // 订阅者断开后指纹采集器关闭，文件不会被读取
            var finger = this.Drop("fingerprint", "r2", [1, 2, 3]);
            await Task.Delay(1000);
            Assert.True(File.Exists(finger));

            await using var second = await Client.ConnectAsync(app.Port);
            // Subscribing again starts the collector, which then reads the waiting r2 file.
            await second.CallAsync("Subscribe", "[2]");
            // The bytes 1, 2, 3 encode in base64 as AQID.
            Assert.Equal("AQID", (await second.PushAsync("OnReadFingerPrint")).GetString());
        }

        [Fact]
        public async Task R3_a_card_is_pushed_to_the_id_reader_subscribers_only()
        {
            await using var reader = await Client.ConnectAsync(app.Port);
            await using var other = await Client.ConnectAsync(app.Port);
            await reader.CallAsync("Subscribe", "[3]");
            await other.CallAsync("Subscribe", "[2]");

            byte[] photo = [0x42, 0x4D, 1, 2, 3];
            this.Drop("idcard", "card.bmp", photo);
            this.Drop("idcard", "card.txt", "Name=张三\nSex=女\nNation=汉\nBirthday=1990-02-03\nAddress=北京市\nIDCode=110101199002030021\nDepartment=公安局\nStartDate=20200101\nEndDate=20400101\n"u8.ToArray());

            var card = await reader.PushAsync("OnReadIdCard");
            Assert.Equal("张三", card.GetProperty("name").GetString());
            // Sex=女 in the card text is expected back as the code "1".
            Assert.Equal("1", card.GetProperty("sex").GetString());
            Assert.Equal("1990-02-03", card.GetProperty("birthDay").GetString());
            Assert.Equal("110101199002030021", card.GetProperty("idCode").GetString());
            Assert.Equal("北京市", card.GetProperty("address").GetString());
            Assert.Equal("20400101", card.GetProperty("endDate").GetString());
            Assert.Equal(Convert.ToBase64String(photo), card.GetProperty("imageBase64").GetString());

            // Waits so that a push sent to the wrong client would have time to reach its queue
            // before the check.
            await Task.Delay(200);
            Assert.False(other.HasReceived("OnReadIdCard"));
        }

        [Fact]
        public async Task R5_camera_frames_are_pushed_as_base64_jpeg()
        {
            // The frame is dropped before anyone subscribes, so the camera must pick it up once
            // the subscription starts.
            this.Drop("camera", "frame.png", Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mP8z8DwHwAFBQIAX8jx0gAAAABJRU5ErkJggg=="));
            await using var client = await Client.ConnectAsync(app.Port);
            // This test subscribes the camera by name rather than by number and expects Subscribe
            // to accept it.
            await client.CallAsync("Subscribe", "[\"CameraReader\"]");

            var jpeg = Convert.FromBase64String((await client.PushAsync("OnReadCameraImage")).GetString());
            // 0xFF 0xD8 is the JPEG start-of-image marker, which shows the pushed bytes are a
            // JPEG.
            Assert.Equal([0xFF, 0xD8], jpeg[..2]);
        }
    }
}
