using Infrastructure.Shared.Extensions;
using Infrastructure.Shared.Helpers;
using System.Net;
using System.Net.Sockets;

namespace Infrastructure.Tests;

public class HelperTests
{
    [Fact]
    public void A_listening_port_is_in_use_and_only_1_to_65535_are_ports()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        try
        {
            Assert.True(IPHelper.IsPortInUse(((IPEndPoint)listener.LocalEndpoint).Port));
        }
        finally
        {
            listener.Stop();
        }
        Assert.True(IPHelper.IsIPPort("65535"));
        Assert.False(IPHelper.IsIPPort("0"));
        Assert.False(IPHelper.IsIPPort("65536"));
        Assert.False(IPHelper.IsIPPort("port"));
    }

    [Fact]
    public void The_sql_filter_also_strips_a_keyword_that_a_removal_joins()
    {
        Assert.Equal("", "seselectlect".ReplaceSqlChar());
    }
}
