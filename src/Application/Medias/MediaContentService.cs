/*
 * Stores media contents (image slideshows or videos) for advertising positions and tells the
 * devices bound to a position about changes over local MQTT. Adding content maps the input both to
 * a MediaContent row and to a player config object, then builds a per-content zip from the
 * Image.zip or Video.zip template with that config written inside, and saves the row with the
 * zip's URL. Publishing stamps PublishTime and pushes the whole record, and deleting pushes a
 * delete key. Device ids always come from positionService for the content's position, and only
 * published, unexpired contents are returned per position.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;
using Core;
using Domain;
using Domain.Dtos;
using Domain.Models;
using Domain.Views;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Options;
using QMapper;
using LocalMqttMessage = Application.LocalMqtts.LocalMqttMessage;
using Application.LocalMqtts;
using Application.WwwFiles;

namespace Application.Medias
{
    public class MediaContentService : SqlDbContextService<MediaContent>
    {
        private readonly MediasOptions options;
        private readonly MediaPositionService positionService;
        private readonly LocalMqttService mqttService;
        private readonly WwwRootFileService fileService;

        public MediaContentService(SqlDbContext db, IOptions<MediasOptions> options, MediaPositionService positionService, LocalMqttService mqttService, WwwRootFileService fileService) : base(db)
        {
            // Only the bound options value is kept; ResourceDir, ZipSuffix and ConfigFile are read
            // from it when zips are built.
            this.options = options?.Value;
            this.positionService = positionService;
            this.mqttService = mqttService;
            this.fileService = fileService;
        }

        public async Task<Page<MediaContentView>> GetPageViewAsync(string orderBy, int pageIndex, int pageSize, System.Linq.Expressions.Expression<Func<MediaContentView, bool>> where)
        {
            // An inner join, so contents whose PositionId matches no MediaPosition never appear.
            // The filter runs after the projection, so callers can filter on position fields such
            // as PositionName or Width.
            return await Db.MediaContent.Join(Db.MediaPosition, mc => mc.PositionId, mp => mp.Id, (mc, mp) => new MediaContentView
            {
                Id = mc.Id,
                PositionId = mc.PositionId,
                CreateTime = mc.CreateTime,
                ExpirationTime = mc.ExpirationTime,
                FitDegree = mc.FitDegree,
                Height = mp.Height,
                LastModifyTime = mc.LastModifyTime,
                MediaType = mc.MediaType,
                PositionName = mp.Name,
                ResourceMd5 = mc.ResourceMd5,
                ResourceUrl = mc.ResourceUrl,
                Width = mp.Width,
                Name = mc.Name,
                PositionRemarks = mp.Remarks,
                Remarks = mc.Remarks,
                PublishTime = mc.PublishTime
            }).Where(where).ToPageAsync(orderBy, pageIndex, pageSize);
        }

        public async Task<MediaContent[]> GetByPositionIdAsync(string positionId)
        {
            // Local time, the same clock PublishAsync uses to set PublishTime; a null
            // ExpirationTime means the content never expires.
            var now = DateTime.Now;
            return await Db.MediaContent.Where(item => item.PositionId == positionId
                                                       && item.PublishTime != null
                                                       && (item.ExpirationTime > now || item.ExpirationTime == null))
                .ToArrayAsync();
        }

        private async Task<MediaContent> AddAsync(MediaContent model)
        {
            // The id goes through NullThen with a freshly generated ObjectId string as the
            // alternative, before the row is added and saved.
            model.Id = model.Id.NullThen(ObjectId.NewStringId());
            Db.MediaContent.Add(model);
            await Db.SaveChangesAsync();
            return model;
        }

        public async Task<MediaContent> AddImageAsync([Required] string id, MediaContentImagesInput input, System.Collections.Generic.IEnumerable<string> resourcePaths)
        {
            var model = input.AsMap().To<MediaContent>();
            // The id is set before the zip is built because the zip file name and its temporary
            // folder are both derived from it.
            model.Id = id.NullThen(ObjectId.NewStringId());
            model.MediaType = Domain.Enums.MediaType.Image;
            var dto = input.AsMap().To<MediaContentImage>();
            // Only the file name of each upload is kept, under the configured resource dir. For
            // example, with ResourceDir "res", "C:/up/a.jpg" becomes "./res/a.jpg".
            dto.content = resourcePaths.Select(item => $"./{options.ResourceDir}/{Path.GetFileName(item)}").ToArray();
            // The zip is written before the row is inserted. If building it throws, for example on
            // an invalid id, nothing is saved.
            model.ResourceUrl = await CreateZipFileAsync(dto, model);
            model = await AddAsync(model);
            return model;
        }

        public async Task<bool> DeleteAsync(string id)
        {
            // The result only reports whether the save changed rows. The devices are notified
            // after the commit, using the removed entity's PositionId.
            var model = await Db.MediaContent.RemoveAsync(item => item.Id == id);
            var result = await Db.SaveChangesAsync() > 0;
            var eqIds = await positionService.GetEqIdsById(model.PositionId);
            var mqttMessage = new LocalMqttMessage
            {
                Data = new DeleteKey(id),
                Type = LocalMessageType.MC_Delete
            };
            await mqttService.PushAsync(mqttMessage, eqIds);
            return result;
        }

        public async Task<MediaContent> AddVideoAsync([Required] string id, MediaContentVideoInput input, string resourcePath)
        {
            var model = input.AsMap().To<MediaContent>();
            model.Id = id.NullThen(ObjectId.NewStringId());
            model.MediaType = Domain.Enums.MediaType.Video;
            var dto = input.AsMap().To<MediaContentVideo>();
            // The single video path is reduced the same way as image paths, e.g. "./res/v.mp4".
            dto.content = "./" + options.ResourceDir + "/" + Path.GetFileName(resourcePath);
            model.ResourceUrl = await CreateZipFileAsync(dto, model);
            await AddAsync(model);
            return model;
        }

        private static void EnsureFileNameId(string id)
        {
            // The id becomes a file name and a folder name under the media directory. Empty ids,
            // "." and "..", anything with a directory part (for "a/b", GetFileName gives "b",
            // which differs from the id) and invalid file-name characters are rejected.
            if (string.IsNullOrEmpty(id) || id == "." || id == ".." || id != Path.GetFileName(id) || id.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
            {
                throw new ArgumentException($"无效的媒体内容id：{id}");
            }
        }

        private async Task<string> CreateZipFileAsync(object config, MediaContent model)
        {
            EnsureFileNameId(model.Id);
            string fileName = model.Id + options.ZipSuffix;
            // The template is copied to {id}{ZipSuffix}, unpacked into a folder named by the id,
            // and the copy is deleted. The config is then added, the folder is zipped back to the
            // same name and the folder is removed. If a file from the template already exists in
            // that folder, ExtractToDirectory throws.
            string zipFile = fileService.CombinePath(WwwFileService.MediaDirectory, fileName);
            // 先将发布目录下的Image.zip或Video.zip复制到资源目录下
            File.Copy(model.MediaType == Domain.Enums.MediaType.Image ? fileService.CombinePath(WwwFileService.MediaDirectory, "Image.zip") : fileService.CombinePath(WwwFileService.MediaDirectory, "Video.zip"), zipFile, true);
            // 解压
            string zipPath = Path.Combine(WwwFileService.MediaDirectory, model.Id);
            ZipFile.ExtractToDirectory(zipFile, zipPath); // 解压目录
            File.Delete(zipFile);

            // Serialized with the runtime type, so every property of MediaContentImage or
            // MediaContentVideo is written, not only those of object.
            await File.WriteAllBytesAsync(Path.Combine(zipPath, options.ConfigFile), JsonTextSerializer.SerializeToUtf8Bytes(config, config.GetType())); // 写入配置文件
            // Passing false for includeBaseDirectory puts the template files and the config at the
            // zip root instead of under an id folder.
            ZipFile.CreateFromDirectory(zipPath, zipFile, CompressionLevel.Fastest, false); // 导出
            Directory.Delete(zipPath, true);
            return new Uri("/" + WwwFileService.MediaDirectory + "/" + fileName, UriKind.Relative).ToString(); // 更新zipurl
        }

        /// <summary>
        /// 发布
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public async Task PublishAsync(string id)
        {
            // Setting PublishTime is what makes the content visible to GetByPositionIdAsync.
            // Publishing again only moves the timestamp and re-sends the full record as an
            // add-or-update.
            var model = await Db.MediaContent.FindAsync(id);
            model.PublishTime = DateTime.Now;
            await Db.SaveChangesAsync();
            var eqIds = await positionService.GetEqIdsById(model.PositionId);
            var message = new LocalMqttMessage
            {
                Data = model,
                Type = LocalMessageType.MC_AddOrUpdate
            };
            await mqttService.PushAsync(message, eqIds);
        }
    }
}
