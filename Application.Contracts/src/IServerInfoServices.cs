namespace Application.Contracts;

/// <summary>
/// 服务配置
/// </summary>
public interface IServerInfoServices
{
    List<string> GetAllIP();

    string GetFirstIp();

    int GetPort();

    List<int> GetPorts();

    string GetEntryUrl();

    List<string> GetEntryUrls();

    string GetVersionNo();
}
