using Microsoft.AspNetCore.Mvc;

namespace MachineApi.Controllers.MqttPushApi.v1
{
    /// <summary>
    /// API监听工作
    /// </summary>
    [Route("api/mqtt/[action]")]
    public class MqttApiController : ApiController
    {
    }
}
