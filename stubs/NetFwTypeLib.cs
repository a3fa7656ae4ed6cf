// Substituto da interop COM do Firewall do Windows (NetFwTypeLib), que esta máquina não tem: só os
// tipos e membros que Suporte.AdicionarRegraFirewall usa. Sem COM (Mono), a ativação lança exceção
// antes de chegar aqui, e a tentativa vai para o log de exceções.
namespace NetFwTypeLib
{
    public enum NET_FW_ACTION_
    {
        NET_FW_ACTION_ALLOW = 1
    }

    public enum NET_FW_RULE_DIRECTION_
    {
        NET_FW_RULE_DIR_OUT = 2
    }

    public interface INetFwRule
    {
        NET_FW_ACTION_ Action { get; set; }
        string Description { get; set; }
        NET_FW_RULE_DIRECTION_ Direction { get; set; }
        bool Enabled { get; set; }
        string InterfaceTypes { get; set; }
        string RemoteAddresses { get; set; }
        string Name { get; set; }
    }

    public interface INetFwRules
    {
        void Add(INetFwRule regra);
    }

    public interface INetFwPolicy2
    {
        INetFwRules Rules { get; }
    }
}
