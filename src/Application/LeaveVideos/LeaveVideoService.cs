/*
 * Manages leave-video records that an entrance machine creates for a room. Each record is stored
 * in the database first, and then a local MQTT message about the add or delete is pushed to every
 * indoor machine in that room. Uploaded video files are saved under the web root. They can
 * optionally be run through ffmpeg to raise the audio volume, and the converted copy replaces the
 * original file before its URI is returned.
 */
using Domain;
using Domain.Models;
using Microsoft.EntityFrameworkCore;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Application.LocalMqtts;
using Application.WwwFiles;
using Microsoft.Extensions.Logging;
using Principal;

namespace Application.LeaveVideos
{
    /// <summary>
    /// 离开视频服务
    /// </summary>
    public class LeaveVideoService : SqlDbContextService<LeaveVideo>
    {
        /// <summary>
        /// A relative path, so it resolves against the process's working directory.
        /// </summary>
        private const string ffmpegFile = "rtsp/ffmpeg.exe";
        private readonly ILogger<LeaveVideoService> logger;
        private readonly LocalMqttService mqttService;
        private readonly WwwRootFileService fileService;
        private readonly IUserAccessor userAccessor;

        /// <summary>
        /// 离开视频服务
        /// </summary>
        /// <param name="db"></param>
        /// <param name="logger"></param>
        /// <param name="mqttService"></param>
        /// <param name="fileService"></param>
        /// <param name="userAccessor"></param>
        public LeaveVideoService(
           SqlDbContext db,
           ILogger<LeaveVideoService> logger,
           LocalMqttService mqttService,
           WwwRootFileService fileService,
            IUserAccessor userAccessor)
            : base(db)
        {
            this.logger = logger;
            this.mqttService = mqttService;
            this.fileService = fileService;
            this.userAccessor = userAccessor;
        }

        /// <summary>
        /// 添加
        /// </summary>
        /// <param name="videoUri"></param>
        /// <param name="roomStructId"></param>
        /// <param name="leaveTime"></param>
        /// <returns></returns>
        public async Task<LeaveVideo> AddAsync(Uri videoUri, string roomStructId, DateTime leaveTime)
        {
            var model = new LeaveVideo
            {
                Id = Guid16.NewGuid16().ToString(),
                CreateTime = DateTime.Now,
                LeaveTime = leaveTime,
                EntranceMachineId = this.userAccessor.User.Id,
                RoomStructId = roomStructId,
                VideoUrl = videoUri.ToString()
            };
            this.Db.LeaveVideo.Add(model);
            // The record is saved before the push, so indoor machines are only told about a record
            // that already exists.
            await this.Db.SaveChangesAsync();

            // Every indoor machine registered to the same room receives the message.
            var indoorIds = await Db.IndoorMachine
                .Where(item => item.RoomStructId == roomStructId)
                .Select(item => item.Id)
                .ToArrayAsync();

            var message = new LocalMqttMessage
            {
                Data = model,
                Type = LocalMessageType.LeaveVideo_AddOrUpdate,
            };
            await this.mqttService.PushAsync(message, indoorIds);
            return model;
        }


        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public async Task<bool> DeleteAsync(string id)
        {
            // RemoveAsync yields the removed entity, or null when the id was not found.
            var model = await this.Db.LeaveVideo.RemoveAsync(id);
            await this.Db.SaveChangesAsync();
            // Indoor machines are notified only when a record was actually removed. The method
            // still returns true for an unknown id.
            if (model != null)
            {
                var indoorIds = await Db.IndoorMachine
                    .Where(item => item.RoomStructId == model.RoomStructId)
                    .Select(item => item.Id)
                    .ToArrayAsync();
                // Only the id is sent in the delete message, wrapped in DeleteKey.
                var message = new LocalMqttMessage<DeleteKey>
                {
                    Data = new DeleteKey(model.Id),
                    Type = LocalMessageType.LeaveVideo_Delete,
                };
                await this.mqttService.PushAsync(message, indoorIds);
            }

            return true;
        }

        /// <summary>
        /// 保存文件
        /// </summary>
        /// <param name="videoStream"></param>
        /// <param name="increaseVol"></param>
        /// <returns></returns>
        public async Task<Uri> SaveAsFileAsync(Stream videoStream, bool increaseVol)
        {
            // The stream is stored as an .mp4 in the leave-video directory.
            var saveFile = await fileService.SaveAsFileAsync(WwwFileService.LeavevideoDirectory, videoStream, ".mp4");
            if (increaseVol == true)
            {
                // The volume boost rewrites the saved file in place, so the returned URI points to
                // the boosted version when the conversion succeeds.
                await IncreaseVideoVolAsync(saveFile.FilePath);
            }
            return saveFile.FileUri;
        }

        /// <summary>
        /// 提升视频音量
        /// </summary>
        /// <param name="videoFile"></param>
        /// <returns></returns>
        private async Task IncreaseVideoVolAsync(string videoFile)
        {
            this.logger.LogInformation($"正在提升{videoFile}的音量");

            var videoDir = Path.GetDirectoryName(videoFile);
            // The temporary output sits next to the source, for example "a/b.mp4" becomes
            // "a/b_vol.mp4".
            var volFile = Path.Combine(videoDir, Path.GetFileNameWithoutExtension(videoFile) + "_vol.mp4");
            var manualTask = new ManualTask<object>();
            // This is a two-minute fallback completion, so the final await ends even if ffmpeg
            // never exits.
            manualTask.SetResultAfter(default, TimeSpan.FromMinutes(2d));

            // The ffmpeg arguments re-encode to H.264 video with 64k, 8000 Hz, two-channel audio.
            // A -vol of 1000 raises the volume well above ffmpeg's normal value of 256.
            var process = new Process
            {
                EnableRaisingEvents = true,
                StartInfo = new ProcessStartInfo
                {
                    FileName = ffmpegFile,
                    ArgumentList = { "-i", videoFile, "-vcodec", "libx264", "-acodec", "libfaac", "-ab", "64k", "-ar", "8000", "-ac", "2", "-vol", "1000", volFile },
                    UseShellExecute = false,
                    CreateNoWindow = true,
                },
            };

            // Exited fires only because EnableRaisingEvents is set. Cleanup and completion happen
            // here instead of after Start.
            process.Exited += (s, e) =>
            {
                try
                {
                    // The original is overwritten only when ffmpeg exits with code 0 and the
                    // output file exists, so a failed run leaves the upload untouched.
                    if (process.ExitCode == 0)
                    {
                        if (File.Exists(volFile))
                        {
                            File.Copy(volFile, videoFile, true);
                        }
                        this.logger.LogInformation($"提升{videoFile}音量ok");
                    }
                }
                catch (Exception ex)
                {
                    this.logger.LogError(ex, "提升单量异常");
                }
                finally
                {
                    try
                    {
                        // The temporary file is always removed, and File.Delete does not throw
                        // when the file was never created.
                        File.Delete(volFile);
                    }
                    catch (Exception ex)
                    {
                        this.logger.LogError(ex, "删除临时视频文件异常");
                    }
                    // Completing the task here releases the await below as soon as the conversion
                    // finishes.
                    manualTask.SetResult(null);
                    process.Dispose();
                }
            };

            try
            {
                // If the executable is missing or cannot start, the catch completes the task at
                // once so the caller does not hang.
                process.Start();
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "启动音频提升单量转换进程异常");
                process.Dispose();
                manualTask.SetResult(null);
            }
            // Waits until ffmpeg exits, fails to start, or the two-minute fallback fires,
            // whichever comes first.
            await manualTask;
        }
    }
}
