/*
 * Reads and updates the system configuration row through the shared database context. Every query
 * takes the first SysConfig row only. The ThirdCloudCommunity overload of UpdateAsync writes or
 * clears the remote intercom fields. The SysConfigEdit overload checks the start IP against the
 * gateway and mask, copies the edited values, renames the root structure to the community name,
 * saves, and then reloads the IP manager.
 */
using Application.IpHelpers;
using Application.LocalNetworks;
using Application.ThirdClouds;
using Core;
using Domain;
using Domain.Models;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Options;
using QMapper;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;

namespace Application.SysConfigs
{
    /// <summary>
    /// 系统配置服务
    /// </summary>
    public class SysConfigService : SqlDbContextService<SysConfig>
    {
        /// <summary>
        /// IOptionsMonitor is read through CurrentValue at each call, so a changed
        /// CommunityValidateUri is picked up without building a new service.
        /// </summary>
        private readonly IOptionsMonitor<ThirdCloudOptions> thirdCloudOptions;
        private readonly IpManager ipManager;

        /// <summary>
        /// 实例化
        /// </summary>
        /// <param name="db"></param>
        /// <param name="thirdCloudOptions"></param>
        /// <param name="ipManager"></param>
        public SysConfigService(
            SqlDbContext db,
            IOptionsMonitor<ThirdCloudOptions> thirdCloudOptions,
            IpManager ipManager) : base(db)
        {
            this.thirdCloudOptions = thirdCloudOptions;
            this.ipManager = ipManager;
        }

        /// <summary>
        /// 获取系统配置
        /// </summary>
        /// <returns></returns>
        public Task<SysConfig?> GetAsync()
        {
            return Db.SysConfig.FirstOrDefaultAsync();
        }

        /// <summary>
        /// 获取当前配置的本地IP地址网段
        /// </summary>
        /// <returns></returns>
        public async Task<LocalNetwork?> GetLocalNetworkAsync()
        {
            // Projects only the gateway, mask and DNS columns, and returns null when no
            // configuration row exists.
            return await Db.SysConfig.Select(item => new LocalNetwork
            {
                Gateway = item.Gateway,
                SubnetMask = item.SubnetMask,
                Dns = item.Dns,
            }).FirstOrDefaultAsync();
        }

        /// <summary>
        /// 获取远程云平台Dto
        /// </summary>
        /// <returns></returns>
        public async Task<RemoteCommunityDto> GetRemoteCommunityAsync()
        {
            var model = await Db.SysConfig.Select(item => new RemoteCommunityDto
            {
                RemoteCommunityId = item.RemoteCommunityId,
                RemoteCommunityName = item.RemoteCommunityName,
                UseRemoteIntercom = item.UseRemoteIntercom
            }).FirstOrDefaultAsync();

            var uri = new Uri(this.thirdCloudOptions.CurrentValue.CommunityValidateUri);
            model.RemotePlatformUrl = new Uri(uri, "/").ToString();
            return model;
        }

        /// <summary>
        /// 更新
        /// </summary>
        /// <param name="thirdCommunity"></param>
        /// <returns></returns>
        public async Task<bool> UpdateAsync([AllowNull] ThirdCloudCommunity thirdCommunity)
        {
            var model = await Db.SysConfig.FirstOrDefaultAsync();

            // A null community turns remote intercom off and sets every remote field to null.
            // Otherwise the community's values are copied in.
            model.UseRemoteIntercom = thirdCommunity != null;
            model.RemoteCommunityId = thirdCommunity?.Id;
            model.RemoteCommunityName = thirdCommunity?.Name;
            model.RemoteIntercomUserIdFormat = thirdCommunity?.IntercomUserIdFormat;
            model.RemoteIotAuthorization = thirdCommunity?.IotAuthorization;

            // The result is true only when EF Core reports at least one changed row, so saving
            // unchanged values returns false.
            return await Db.SaveChangesAsync() > 0;
        }

        /// <summary>
        /// 更新
        /// </summary>
        /// <param name="config"></param>
        /// <returns></returns>
        public async Task<bool> UpdateAsync(SysConfigEdit config)
        {
            // The start IP must lie in the network given by the gateway and mask, and this check
            // runs before anything is written. The regex on SysConfigEdit only ensures four
            // dot-separated number groups.
            var isIpInRange = IpUtil.IsInNetwork(IpUtil.ToIPAddress(config.StartIP),
                IpUtil.ToIPAddress(config.Gateway),
                IpUtil.ToIPAddress(config.SubnetMask));

            if (!isIpInRange)
            {
                throw new ArgumentException(Resx.invalid_ip.Format(config.StartIP));
            }

            var model = await Db.SysConfig.FirstOrDefaultAsync();
            Map.AsMap(config).To(model!);
            model!.LastModifyTime = DateTime.Now;
            // The stored skip-IP-ranges text is passed through SkipIPRanges, and its ToString form
            // is stored back.
            model.SkipIPRanges = new SkipIPRanges(model.SkipIPRanges).ToString();

            // The root structure's Name and FullName take the community name and are saved in the
            // same SaveChangesAsync call as the configuration.
            var root = await Db.RoomStruct.FindAsync(RoomStruct.RootId);
            root.Name = model.Name;
            root.FullName = model.Name;

            var count = await Db.SaveChangesAsync();
            // Reload runs only after the changes have been saved.
            ipManager.Reload();
            return count > 0;
        }
    }
}
