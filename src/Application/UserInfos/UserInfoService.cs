/*
 * Manages administrator accounts in the SqlDbContext. It creates accounts with a duplicate-account
 * check and a hashed password, and it also handles password changes, profile edits and deletion.
 * An edit that disables an account is refused unless at least one other enabled account remains,
 * and every deletion faces the same check, so the system always keeps someone able to log in. Each
 * public method ends with its own SaveChangesAsync call, so each one commits on its own.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Domain;
using Domain.Models;
using System.Runtime;
using System.Security;
using QMapper;
using Microsoft.Extensions.Logging;
using Microsoft.EntityFrameworkCore;

namespace Application.UserInfos
{
    /// <summary>
    /// 管理员服务
    /// </summary>
    public class UserInfoService : SqlDbContextService<UserInfo>
    {
        /// <summary>
        /// 管理员
        /// </summary>
        /// <param name="db"></param>
        public UserInfoService(SqlDbContext db) : base(db)
        {
        }

        /// <summary>
        /// 私有的添加
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        private async Task<UserInfo> AddAsync(UserInfo model)
        {
            // The Id comes from the public overload's id argument, and NullThen with a new Guid16
            // string covers the case where none was given.
            model.Id = model.Id.NullThen(Guid16.NewGuid16().ToString());
            // Only the hash is stored. Callers pass the plaintext, and a value that is already
            // hashed would be hashed again here.
            model.Password = MD5.ComputeHashString(model.Password, false);
            model.CreateTime = DateTime.Now;
            model.LastModifyTime = DateTime.Now;
            Db.UserInfo.Add(model);
            await Db.SaveChangesAsync();
            return model;
        }

        /// <summary>
        /// 添加新管理员
        /// </summary>
        /// <param name="input"></param>
        /// <param name="id">指定Id</param>
        /// <returns></returns>
        /// <exception cref="AggregateException"></exception>
        public async Task<UserInfo> AddAsync(UserInfoInput input, string? id = null)
        {
            // Account names must be unique. This check runs before mapping, so no entity is
            // tracked when a duplicate is rejected.
            if (await Db.UserInfo.AnyAsync((UserInfo item) => item.Account == input.Account))
            {
                throw new AggregateException(Resx.account_repeat.Format(input.Account));
            }

            var model = input.AsMap().To<UserInfo>();
            // This overwrites whatever Id the mapping produced, so a null id here leads to the
            // generated one in the private AddAsync.
            model.Id = id;
            return await AddAsync(model);
        }

        /// <summary>
        /// 修改密码
        /// </summary>
        /// <param name="id"></param>
        /// <param name="newPassword"></param>
        /// <returns></returns>
        public async Task<bool> UpdatePasswordAsync(string id, string newPassword)
        {
            var user = await FindAsync(id);
            user.LastModifyTime = DateTime.Now;
            user.Password = MD5.ComputeHashString(newPassword, false);

            // Returns true only when the save wrote at least one row.
            return await Db.SaveChangesAsync() > 0;
        }

        /// <summary>
        /// 更新数据
        /// </summary>
        /// <param name="id"></param>
        /// <param name="input"></param>
        /// <returns></returns>
        /// <exception cref="ArgumentException"></exception>
        public async Task<bool> UpdateAsync(string id, UserInfoEdit input)
        {
            if (input.Enable == false)
            {
                // Only enabled accounts other than this one are counted. For example, if the
                // account being disabled is the only enabled one, this throws.
                if (!await Db.UserInfo.Where(item => item.Id != id && item.Enable).AnyAsync())
                {
                    throw new ArgumentException(Resx.not_allow_disable_all_admin);
                }
            }

            // LastModifyTime is set on the returned entity and saved in the same call as the
            // edited fields.
            var model = await Db.UserInfo.UpdateFromAsync(input, id);
            model.LastModifyTime = DateTime.Now;
            return await Db.SaveChangesAsync() > 0;
        }

        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        /// <exception cref="ArgumentException"></exception>
        public async Task<int> DeleteAsync(string id)
        {
            // This is the same check as in UpdateAsync, but it runs on every delete, whatever the
            // target's own Enable state.
            if (!await Db.UserInfo.Where(item => item.Id != id && item.Enable).AnyAsync())
            {
                throw new ArgumentException(Resx.not_allow_del_all_admin);
            }

            await Db.UserInfo.RemoveAsync(id);
            // Returns the number of rows written by the save.
            return await Db.SaveChangesAsync();
        }
    }
}
