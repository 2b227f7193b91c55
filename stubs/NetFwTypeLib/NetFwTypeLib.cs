// Stand-in for the NetFwTypeLib COM interop types (Windows Firewall). Types only: the firewall objects come from
// the COM ProgIDs "HNetCfg.FwPolicy2" / "HNetCfg.FWRule", which do not exist here (Type.GetTypeFromProgID gives null),
// so the firewall is not available; the start code registers FirewallBackgroundService on Windows only.
namespace NetFwTypeLib
{
    /// <summary>
    /// 防火墙规则的协议，成员名末段即协议名
    /// </summary>
    public enum NET_FW_IP_PROTOCOL_
    {
        NET_FW_IP_PROTOCOL_TCP = 6,
        NET_FW_IP_PROTOCOL_UDP = 17
    }

    /// <summary>
    /// 防火墙规则的动作
    /// </summary>
    public enum NET_FW_ACTION_
    {
        NET_FW_ACTION_ALLOW = 1
    }

    /// <summary>
    /// 防火墙规则的方向
    /// </summary>
    public enum NET_FW_RULE_DIRECTION_
    {
        NET_FW_RULE_DIR_IN = 1
    }

    /// <summary>
    /// 防火墙策略
    /// </summary>
    public interface INetFwPolicy2
    {
        /// <summary>
        /// 规则集
        /// </summary>
        INetFwRules Rules { get; }
    }

    /// <summary>
    /// 防火墙规则集
    /// </summary>
    public interface INetFwRules
    {
        /// <summary>
        /// 添加规则
        /// </summary>
        void Add(INetFwRule rule);

        /// <summary>
        /// 按名称删除规则
        /// </summary>
        void Remove(string name);
    }

    /// <summary>
    /// 防火墙规则
    /// </summary>
    public interface INetFwRule
    {
        string Name { get; set; }
        int Protocol { get; set; }
        NET_FW_ACTION_ Action { get; set; }
        NET_FW_RULE_DIRECTION_ Direction { get; set; }
        string LocalPorts { get; set; }
        bool Enabled { get; set; }
    }
}
