/*
 * Checks that the host runs rtsp/mediaServer.exe from its own folder and passes it the web root
 * path as its first argument. A first host run creates the folder and is stopped, a shell script
 * under that name is written to record its argument, and a second host started in the same folder
 * must make that record appear.
 */
using Xunit;

namespace HostApp.Tests
{
    /// <summary>
    /// B11: the host starts the RTSP media server when rtsp/mediaServer.exe is beside it
    /// </summary>
    public class RtspTests
    {
        [Fact]
        public async Task B11_MediaServerStartsWithTheWebRoot()
        {
            using var first = HostFixture.StartWith("");
            first.Stop();
            var folder = first.Folder;
            var mediaServer = Path.Combine(folder, "rtsp", "mediaServer.exe");
            Directory.CreateDirectory(Path.GetDirectoryName(mediaServer)!);
            await File.WriteAllTextAsync(mediaServer, "#!/bin/sh\necho \"$1\" > started.txt\n");
            File.SetUnixFileMode(mediaServer, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);

            using var host = HostFixture.StartIn(folder);
            var started = Path.Combine(folder, "rtsp", "started.txt");
            Assert.True(await Api.EventuallyAsync(() => Task.FromResult(File.Exists(started))));
            // started.txt is a relative path in the script, so finding it under rtsp shows the
            // host runs the program with that directory as its working directory.
            Assert.Equal(Path.Combine(folder, "wwwroot"), (await File.ReadAllTextAsync(started)).Trim());
        }
    }
}
