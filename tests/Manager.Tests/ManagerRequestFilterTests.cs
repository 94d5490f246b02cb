using Microsoft.AspNetCore.Http;
using ObdaNo.Web.Components.Manage.Shared;

namespace Manager.Tests;

/// <summary>
/// ManageHelper.FilterManagerRequestAsync, the middleware RunAsManager puts first in the pipeline.
/// </summary>
public class ManagerRequestFilterTests
{
    private static async Task<(HttpContext Context, bool NextCalled)> RunAsync(string path)
    {
        var context = new DefaultHttpContext();
        context.Request.Path = path;
        var nextCalled = false;
        await ManageHelper.FilterManagerRequestAsync(context, () =>
        {
            nextCalled = true;
            return Task.CompletedTask;
        });
        return (context, nextCalled);
    }

    [Fact]
    public async Task Root_redirects_to_the_dashboard()
    {
        var (context, nextCalled) = await RunAsync("/");

        Assert.False(nextCalled);
        Assert.Equal(StatusCodes.Status302Found, context.Response.StatusCode);
        Assert.Equal("/manage", context.Response.Headers.Location.ToString());
    }

    [Theory]
    [InlineData("/MANAGE/migrate-old-data")]
    [InlineData("/_blazor/negotiate")]
    [InlineData("/Temps/obdaNo.zip")]
    public async Task Manager_pages_and_files_pass(string path)
    {
        var (context, nextCalled) = await RunAsync(path);

        Assert.True(nextCalled);
        Assert.Equal(StatusCodes.Status200OK, context.Response.StatusCode);
    }

    [Theory]
    [InlineData("/Api/Employees/Login")]
    [InlineData("/managex")]
    public async Task Service_paths_are_not_found(string path)
    {
        var (context, nextCalled) = await RunAsync(path);

        Assert.False(nextCalled);
        Assert.Equal(StatusCodes.Status404NotFound, context.Response.StatusCode);
    }
}
