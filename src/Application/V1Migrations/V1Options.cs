using Core;
using Domain;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using Principal;
using System.Net.Http;

namespace Application.V1Migrations
{
    /// <summary>
    /// v1配置
    /// </summary>
    public class V1Options : IConfigureOptions
    {
        /// <summary>
        /// 数据库连接字符
        /// </summary>
        public string? ConnectionString { get; set; }

        /// <summary>
        /// 网站目录
        /// </summary>
        public string WebSiteName { get; set; } = "5kWebSite";

        /// <summary>
        /// 服务目录
        /// </summary>
        public string ServiceName { get; set; } = "5KService";
    }
}
