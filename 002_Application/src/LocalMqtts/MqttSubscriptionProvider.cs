using Core;
using MQTTnet;
using MQTTnet.Server;
using QMapper;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Application.LocalMqtts
{
    /// <summary>
    /// mqtt订阅内容
    /// </summary>
    public class MqttSubscription
    {
        /// <summary>
        /// 客户端id
        /// </summary>
        public string ClientId { get; set; }

        /// <summary>
        /// 主题
        /// </summary>
        public MqttTopicFilter[] TopicFilters { get; set; }
    }

    /// <summary>
    /// mqtt订阅者提供者
    /// </summary>
    public class MqttSubscriptionProvider : ISingletonDependency
    {
        private readonly IMqttServer mqttServer;
        private readonly Func<IMqttServer, MqttClientSessionsManager> sessionsManagerFunc;
        private readonly Func<MqttClientSessionsManager, Dictionary<string, MqttClientSession>> sessionsFunc;
        private readonly Func<MqttClientSubscriptionsManager, Dictionary<string, MqttTopicFilter>> subscriptionsFunc;

        /// <summary>
        /// mqtt订阅者提供者
        /// </summary>
        /// <param name="mqttServer"></param>
        public MqttSubscriptionProvider(IMqttServer mqttServer)
        {
            this.mqttServer = mqttServer;
            this.sessionsManagerFunc = CreateGetFunc<IMqttServer, MqttClientSessionsManager>(mqttServer);
            this.sessionsFunc = CreateGetFunc<MqttClientSessionsManager, Dictionary<string, MqttClientSession>>();
            this.subscriptionsFunc = CreateGetFunc<MqttClientSubscriptionsManager, Dictionary<string, MqttTopicFilter>>();
        }

        /// <summary>
        /// 创建获取字段值的委托
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <typeparam name="TField"></typeparam>
        /// <param name="instance"></param>
        private static Func<T, TField> CreateGetFunc<T, TField>(T? instance = default)
        {
            var type = instance?.GetType() ?? typeof(T);
            var fields = type.GetFields(BindingFlags.Instance | BindingFlags.NonPublic);
            var field = fields.Where(item => item.FieldType == typeof(TField)).FirstOrDefault();
            return field.CreateGetFunc<T, TField>();
        }

        /// <summary>
        /// 获取订阅项
        /// </summary>
        /// <returns></returns>
        public MqttSubscription[] GetSubscriptions()
        {
            var sessionsManager = this.sessionsManagerFunc.Invoke(mqttServer);
            var sessions = sessionsFunc.Invoke(sessionsManager);

            return sessions.Select(item =>
            {
                var subscriptionsManager = item.Value.SubscriptionsManager;
                var dict = subscriptionsFunc.Invoke(subscriptionsManager);
                return new MqttSubscription
                {
                    ClientId = item.Key,
                    TopicFilters = dict.Select(i => i.Value.AsMap().To<MqttTopicFilter>()).ToArray()
                };
            }).ToArray();
        }
    }
}
