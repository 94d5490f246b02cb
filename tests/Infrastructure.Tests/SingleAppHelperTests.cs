using Infrastructure.Shared.Helpers;

namespace Infrastructure.Tests;

public class SingleAppHelperTests
{
    [Fact]
    public void A_second_check_with_the_same_name_finds_the_app_running_until_Dispose()
    {
        var name = "Infrastructure.Tests." + Guid.NewGuid().ToString("N");
        try
        {
            Assert.False(SingleAppHelper.CheckAppIsRun(name));
            Assert.True(SingleAppHelper.CheckAppIsRun(name));
        }
        finally
        {
            SingleAppHelper.Dispose();
        }
        Assert.False(SingleAppHelper.CheckAppIsRun(name));
        SingleAppHelper.Dispose();
    }

    [Fact]
    public async Task A_message_sent_to_the_named_pipe_reaches_the_server_and_an_absent_server_gives_false()
    {
        var pipe = "it" + Guid.NewGuid().ToString("N")[..8];
        Assert.False(await SingleAppHelper.SendMessageToNamedPipe(pipe, "nobody listens"));

        var received = new TaskCompletionSource<string>();
        SingleAppHelper.StartNamedPipeServer(pipe, msg => received.TrySetResult(msg));
        try
        {
            Assert.True(await SingleAppHelper.SendMessageToNamedPipe(pipe, "OpenMainView"));
            Assert.Equal("OpenMainView", await received.Task.WaitAsync(TimeSpan.FromSeconds(10)));
        }
        finally
        {
            SingleAppHelper.Dispose();
        }
    }
}
