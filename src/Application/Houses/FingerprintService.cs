/*
 * Adds and deletes the fingerprint records of a house in the database; unlike faces, there is no
 * per-house limit, no validation and no message to devices.
 */
using Domain;
using Domain.Models;
using System.Threading.Tasks;

namespace Application.Houses
{
    /// <summary>
    /// 指纹服务
    /// </summary>
    public class FingerprintService : SqlDbContextService<Fingerprint>
    {

        public FingerprintService(SqlDbContext db) : base(db)
        {
        }
        /// <summary>
        /// 添加指纹
        /// </summary>
        private async Task<Fingerprint> AddAsync(Fingerprint model)
        {
            // A caller-given id is kept; otherwise a new Guid16 string becomes the key.
            model.Id = model.Id.NullThen(Guid16.NewGuid16().ToString());
            this.Db.Fingerprint.Add(model);
            await this.Db.SaveChangesAsync();
            return model;
        }

        /// <summary>
        /// 添加指纹
        /// </summary>
        /// <returns></returns>
        public async Task<Fingerprint> AddAsync(string houseId, string data)
        {
            var model = new Fingerprint
            {
                Data = data,
                HouseId = houseId
            };
            return await this.AddAsync(model);
        }
        /// <summary>
        /// 删除指纹
        /// </summary>
        public async Task<int> DeleteAsync(string id)
        {
            // The removal is written only by the following SaveChangesAsync, whose count of
            // affected rows is returned.
            await this.Db.Fingerprint.RemoveAsync(id);
            return await this.Db.SaveChangesAsync();
        }
    }
}
