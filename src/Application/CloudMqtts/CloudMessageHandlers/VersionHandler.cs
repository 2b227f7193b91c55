/*
 * Answers a version query with the version of the assembly that contains this handler; the request
 * data is ignored.
 */
using CloudModel;
using CloudModel.Datas;
using System;
using System.Threading.Tasks;

namespace Application.CloudMqtts.CloudMessageHandlers
{
    /// <summary>
    /// 处理消息版本号
    /// </summary>
    class VersionHandler : CloudMqttMessageHandler<object, string>
    {
        public override bool CanHandle(CloudMqttContext context)
        {
            return context.Message.Action == MqttAction.Version;
        }

        protected override Task<string> HandleAsync(object data)
        {
            return Task.FromResult(GetType().Assembly.GetName().Version.ToString());
        }
    }
}
