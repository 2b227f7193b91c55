/*
 * Tracks each client's current topic subscriptions by listening to MQTT server events after Attach
 * wires them up. Subscribe events add or replace filters. Unsubscribe events remove them. Session
 * deletion, or a clean-session connect, drops the client's whole entry. GetSubscriptions turns
 * that live state into an array for callers.
 */
using Core;
using MQTTnet.Packets;
using MQTTnet.Server;
using QMapper;
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading.Tasks;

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
    /// 跟踪mqtt服务的订阅事件，记录每个客户端的订阅
    /// </summary>
    public class MqttSubscriptionProvider : ISingletonDependency
    {
        /// <summary>
        /// Maps client id to a map of topic to filter. A client appears only after its first
        /// subscription.
        /// </summary>
        private readonly ConcurrentDictionary<string, ConcurrentDictionary<string, MqttTopicFilter>> sessions = new();

        /// <summary>
        /// 关联mqtt服务，需在服务启动前调用
        /// </summary>
        /// <param name="mqttServer"></param>
        public void Attach(MqttServer mqttServer)
        {
            mqttServer.ClientSubscribedTopicAsync += e =>
            {
                // Keying by topic means subscribing again to the same topic replaces the stored
                // filter, for example with a new QoS, rather than adding a second one.
                this.sessions.GetOrAdd(e.ClientId, _ => new())[e.TopicFilter.Topic] = e.TopicFilter;
                return Task.CompletedTask;
            };
            mqttServer.ClientUnsubscribedTopicAsync += e =>
            {
                if (this.sessions.TryGetValue(e.ClientId, out var dict))
                {
                    dict.TryRemove(e.TopicFilter, out _);
                }
                return Task.CompletedTask;
            };
            mqttServer.SessionDeletedAsync += e =>
            {
                // Deleting a session removes every filter recorded for that client id.
                this.sessions.TryRemove(e.Id, out _);
                return Task.CompletedTask;
            };
            // 清除会话的连接会替换旧会话，而不触发会话删除事件
            mqttServer.ValidatingConnectionAsync += e =>
            {
                // A connect with CleanSession set starts from an empty subscription set, even
                // before any new subscribe arrives.
                if (e.CleanSession == true)
                {
                    this.sessions.TryRemove(e.ClientId, out _);
                }
                return Task.CompletedTask;
            };
        }

        /// <summary>
        /// 获取订阅项
        /// </summary>
        /// <returns></returns>
        public MqttSubscription[] GetSubscriptions()
        {
            // Enumerating the concurrent dictionaries tolerates concurrent changes, so the result
            // may mix states from before and after an event that happens during the call.
            return this.sessions.Select(item =>
            {
                var dict = item.Value;
                return new MqttSubscription
                {
                    ClientId = item.Key,
                    TopicFilters = dict.Select(i => i.Value.AsMap().To<MqttTopicFilter>()).ToArray()
                };
            }).ToArray();
        }
    }
}
