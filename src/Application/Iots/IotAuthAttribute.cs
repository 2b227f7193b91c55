/*
 * Request attribute for the IoT client that reads the remote authorization value from the first
 * system configuration row and puts it on each outgoing request's Authorization header. When that
 * value is null or empty, the request goes out without the header.
 */
using Domain;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Linq;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using WebApiClientCore;
using WebApiClientCore.Attributes;

namespace Application.Iots
{
    /// <summary>
    /// 物联网认证信息特性
    /// 从本地存储中读取
    /// </summary>
    class IotAuthAttribute : ApiActionAttribute
    {
        /// <summary>
        /// 物联网认证信息特性
        /// </summary>
        public IotAuthAttribute()
        {
            // The lowest possible order index makes this attribute run before the other request
            // attributes, so the header is in place early.
            OrderIndex = int.MinValue;
        }

        /// <summary>
        /// 设置认证授权信息
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        public async override Task OnRequestAsync(ApiRequestContext context)
        {
            var db = context.HttpContext.ServiceProvider.GetService<SqlDbContext>();
            // Only the first configuration row is read, and the result is null when the table is
            // empty.
            var token = await db.SysConfig.Select(item => item.RemoteIotAuthorization).FirstOrDefaultAsync();
            if (token.IsNullOrEmpty() == false)
            {
                // Parse expects a "scheme parameter" string such as "Bearer xyz" and throws
                // FormatException if the stored value has the wrong form.
                context.HttpContext.RequestMessage.Headers.Authorization = AuthenticationHeaderValue.Parse(token);
            }
        }
    }
}
