/*
 * Prepares each outgoing third-party cloud request from the current ThirdCloudOptions. It adds the
 * configured Authorization header when one is set, then replaces the request URI with
 * CommunityValidateUri.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using System;
using System.Net.Http;
using System.Threading.Tasks;
using WebApiClientCore;
using WebApiClientCore.Attributes;

namespace Application.ThirdClouds
{
    /// <summary>
    /// 第三方云配置特性
    /// </summary>
    class ThirdCloudOptionAttribute : ApiActionAttribute
    {
        /// <summary>
        /// 请求前修改请求内容
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        public override Task OnRequestAsync(ApiRequestContext context)
        {
            var option = context.HttpContext.ServiceProvider.GetService<IOptionsMonitor<ThirdCloudOptions>>()!.CurrentValue;
            if (!string.IsNullOrEmpty(option.Authorization))
            {
                // TryAddWithoutValidation adds the credential exactly as configured, without
                // header-format checks.
                context.HttpContext.RequestMessage.Headers.TryAddWithoutValidation("Authorization", option.Authorization);
            }

            try
            {
                // Any failure to build the URI, such as a null or relative value, is rethrown as a
                // configuration error that names the setting.
                context.HttpContext.RequestMessage.RequestUri = new Uri(option.CommunityValidateUri);
            }
            catch (Exception)
            {
                throw new Exception(Resx.invalid_configuration.Format("ThirdCloudOptions.CommunityValidateUri"));
            }
            return Task.CompletedTask;
        }
    }
}
