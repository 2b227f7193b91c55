/*
 * Base controllers for device APIs. Each subclass gets API behavior, JSON output and the exception
 * filter that turns exceptions into API results. The entrance, entrance-file and calling bases
 * each add an authorization filter for their machine type, while the indoor base adds none. The
 * shared helper wraps any object as a channel event whose channel and name come from the object's
 * runtime type name.
 */
using Application.ApiEvents;
using Core;
using Domain.Models;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;
using Principal;

namespace MachineApi
{
    /// <summary>
    /// 设备api控制器
    /// </summary>
    [ApiController, ApiExceptionFilter, Produces("application/json")]
    public abstract class ApiController : ControllerBase
    {
        /// <summary>
        /// 当前设备
        /// </summary>
        protected IUserAccessor UserAccessor => this.HttpContext.RequestServices.GetRequiredService<IUserAccessor>();

        /// <summary>
        /// 创建频道事件，频道为数据的类型名
        /// </summary>
        /// <param name="data">事件数据</param>
        protected ChannelApiEvent CreateChannelApiEvent(object data)
        {
            // Uses the runtime type, so an object of class Foo gives channel "apievent/Foo" and
            // event name "Foo". A null data argument throws here.
            var name = data.GetType().Name;
            return new ChannelApiEvent
            {
                Channel = $"apievent/{name}",
                ApiEvent = new ApiEvent { Name = name, Data = data }
            };
        }
    }

    /// <summary>
    /// 门口机api控制器
    /// </summary>
    [AuthorizeFilter(typeof(EntranceMachine))]
    public abstract class EntranceApiController : ApiController
    {
    }

    /// <summary>
    /// 门口机文件上传api控制器，请求体为文件内容
    /// </summary>
    [AuthorizeFilter(typeof(EntranceMachine)), DisableRequestSizeLimit]
    public abstract class EntranceApiFileController : ApiController
    {
    }

    /// <summary>
    /// 管理机api控制器
    /// </summary>
    [AuthorizeFilter(typeof(CallingMachine))]
    public abstract class CallingApiController : ApiController
    {
    }

    /// <summary>
    /// 室内机api控制器，室内机没有登录
    /// </summary>
    public abstract class IndoorApiController : ApiController
    {
    }
}
