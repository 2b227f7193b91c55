/*
 * Stores theme template files and their records. AddAsync saves the uploaded stream under the
 * template directory. It then creates a record for a new name, or points an existing record with
 * the same name at the new file. DeleteAsync removes a record by Id and returns it.
 */
using Application.WwwFiles;
using Domain;
using Domain.Models;
using Microsoft.EntityFrameworkCore;
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Application.Templates
{
    /// <summary>
    /// 模板
    /// </summary>
    public class TemplateService : SqlDbContextService<Template>
    {
        private readonly WwwSecureFileService fileService;

        public TemplateService(SqlDbContext db, WwwSecureFileService fileService) : base(db)
        {
            this.fileService = fileService;
        }

        /// <summary>
        /// 添加主题模板
        /// </summary>
        /// <param name="name"></param>
        /// <param name="fileStrem">文件流</param>
        /// <param name="ext">包含.的扩展名</param>
        /// <returns></returns>
        public async Task<bool> AddAsync(string name, Stream fileStrem, string ext)
        {
            // The file is written before the database is queried, so it stays on disk even if the
            // record step fails.
            var file = await fileService.SaveAsFileAsync(WwwFileService.TemplateDirectory, fileStrem, ext);

            // The name works as the key: uploading again under an existing name only replaces that
            // record's FileUri, and the Id and CreateTime stay the same.
            var model = await Db.Template.Where(item => item.Name == name).FirstOrDefaultAsync();
            if (model == null)
            {
                model = new Template()
                {
                    CreateTime = DateTime.Now,
                    Id = Guid16.NewGuid16().ToString(),
                    Name = name,
                    FileUri = file.FileUri.ToString()
                };
                Db.Template.Add(model);
            }
            else
            {
                model.FileUri = file.FileUri.ToString();
            }

            // Returns true when at least one row was inserted or changed.
            return await Db.SaveChangesAsync() > 0;
        }

        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public async Task<Template?> DeleteAsync(string id)
        {
            // Returns whatever RemoveAsync produced, after the save has run.
            var model = await Db.Template.RemoveAsync(id);
            await Db.SaveChangesAsync();
            return model;
        }
    }
}
