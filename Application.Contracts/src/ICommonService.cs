namespace Application.Contracts;

/// <summary>
/// 公共服务:当前请求的用户与地址
/// </summary>
public interface ICommonService
{
    string GetUserId();

    string GetUserComputerName();

    string GetRemoteIpAddress();

    string GetLocalIpAddress();
}
