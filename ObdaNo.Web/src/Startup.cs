/*
 * Registers a Furion startup at order 800 that adds no services.
 */
using Furion;
using Microsoft.Extensions.DependencyInjection;

namespace ObdaNo.Web;

[AppStartup(800)]
public sealed class Startup : AppStartup
{
    public void ConfigureServices(IServiceCollection services)
    {
    }
}
