using Application;
using Core;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace HostApp.HostedServices
{
    class FirewallBackgroundService : HostedBackgroundService
    {
        private readonly ILogger<FirewallBackgroundService> logger;
        private readonly ListenOptions listenOptions;

        public FirewallBackgroundService(
            IServiceProvider services,
            ILogger<FirewallBackgroundService> logger,
            IOptionsMonitor<ListenOptions> listenOptions)
           : base(services)
        {
            this.logger = logger;
            this.listenOptions = listenOptions.CurrentValue;
        }

        protected override async Task ExecuteAsync(CancellationToken stoppingToken)
        {
            await Task.Yield();
            SetFirewallRule(NetFwTypeLib.NET_FW_IP_PROTOCOL_.NET_FW_IP_PROTOCOL_TCP, this.listenOptions.Tcp.GetAll());
            SetFirewallRule(NetFwTypeLib.NET_FW_IP_PROTOCOL_.NET_FW_IP_PROTOCOL_UDP, this.listenOptions.Udp.GetAll());
        }

        private void SetFirewallRule(NetFwTypeLib.NET_FW_IP_PROTOCOL_ protocol, System.Collections.Generic.IEnumerable<int> ports)
        {
            var localPorts = string.Join(',', ports);
            var protocolName = protocol.ToString().Split("_").Last().ToLower();
            this.logger.LogInformation($"设置防火墙{protocolName}端口: {localPorts}");

            Type FwType = Type.GetTypeFromProgID("HNetCfg.FwPolicy2");
            var Policy = Activator.CreateInstance(FwType) as NetFwTypeLib.INetFwPolicy2;
            var ruleName = "5k_" + protocolName;
            Policy.Rules.Remove(ruleName);

            Type RuleType = Type.GetTypeFromProgID("HNetCfg.FWRule");
            var Rule = Activator.CreateInstance(RuleType) as NetFwTypeLib.INetFwRule;
            Rule.Name = ruleName;
            Rule.Protocol = (int)protocol;
            Rule.Action = NetFwTypeLib.NET_FW_ACTION_.NET_FW_ACTION_ALLOW;
            Rule.Direction = NetFwTypeLib.NET_FW_RULE_DIRECTION_.NET_FW_RULE_DIR_IN;
            Rule.LocalPorts = localPorts;
            Rule.Enabled = true;

            Policy.Rules.Add(Rule);
        }
    }
}
