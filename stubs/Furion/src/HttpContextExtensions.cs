// Stand-in for Furion's HttpContext extensions: the remote and local IP address of the connection as IPv4 text.
using Microsoft.AspNetCore.Http;

namespace Furion;

public static class HttpContextExtensions
{
    public static string? GetRemoteIpAddressToIPv4(this HttpContext context) =>
        context.Connection.RemoteIpAddress?.MapToIPv4().ToString();

    public static string? GetLocalIpAddressToIPv4(this HttpContext context) =>
        context.Connection.LocalIpAddress?.MapToIPv4().ToString();
}
