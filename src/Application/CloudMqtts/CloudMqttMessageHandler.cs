/*
 * Subclasses use CanHandle to decide which action they accept and implement the typed HandleAsync.
 * This base deserializes the payload into a typed request, runs the subclass, and stores on the
 * context a typed response that carries the request's Id and Action.
 */
using CloudModel;
using Domain;
using System;
using System.Threading.Tasks;

namespace Application.CloudMqtts
{
    /// <summary>
    /// 云端Mqtt的消息处理
    /// </summary>
    /// <typeparam name="TRequestData">请求数据的类型</typeparam>
    /// <typeparam name="TResponseData">响应数据的类型</typeparam>
    abstract class CloudMqttMessageHandler<TRequestData, TResponseData> : ICloudMqttMessageHandler
    {
        /// <summary>
        /// 处理消息
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        public async Task HandleAsync(CloudMqttContext context)
        {
            // Deserialization happens outside the try block, so a malformed payload throws to the
            // caller instead of producing an error response.
            var request = JsonTextSerializer.Deserialize<MqttRequest<TRequestData>>(context.Payload);
            context.Response = await this.HandleAsync(request);
        }

        /// <summary>
        /// 当前消息处理是否可以处理
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        public abstract bool CanHandle(CloudMqttContext context);

        /// <summary>
        /// 处理单个请求
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        private async Task<MqttResponse<TResponseData>> HandleAsync(MqttRequest<TRequestData> request)
        {
            try
            {
                // Exceptions become responses: ArgumentException becomes
                // MqttCode.ArgumentException and anything else becomes MqttCode.WarnException.
                // Both carry the exception message and no Data.
                var data = await this.HandleAsync(request.Data);
                return new MqttResponse<TResponseData>
                {
                    Id = request.Id,
                    Action = request.Action,
                    Code = MqttCode.Ok,
                    Data = data
                };
            }
            catch (ArgumentException ex)
            {
                return new MqttResponse<TResponseData>
                {
                    Id = request.Id,
                    Action = request.Action,
                    Code = MqttCode.ArgumentException,
                    Message = ex.Message
                };
            }
            catch (Exception ex)
            {
                // Id and Action are copied from the request in every branch, so the receiver can
                // match each response to its request.
                return new MqttResponse<TResponseData>
                {
                    Id = request.Id,
                    Action = request.Action,
                    Code = MqttCode.WarnException,
                    Message = ex.Message
                };
            }
        }


        /// <summary>
        /// 处理消息
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        protected abstract Task<TResponseData> HandleAsync(TRequestData data);
    }
}
