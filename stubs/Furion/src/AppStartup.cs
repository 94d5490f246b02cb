// Stand-in for Furion's AppStartup: subclasses' public ConfigureServices(IServiceCollection) runs during Inject(),
// higher [AppStartup(order)] first.
using System.Reflection;

namespace Furion;

public abstract class AppStartup
{
}

[AttributeUsage(AttributeTargets.Class)]
public sealed class AppStartupAttribute : Attribute
{
    public AppStartupAttribute(int order) { Order = order; }

    public int Order { get; }
}

/// <summary>Names the assemblies Inject() scans for marker services, AppStartup classes and dynamic API controllers.</summary>
public interface ISingleFilePublish
{
    Assembly[] IncludeAssemblies();

    string[] IncludeAssemblyNames();
}

public sealed class InjectOptions
{
    /// <summary>When true, every IHostedService class of the scanned assemblies is added as a hosted service.</summary>
    public bool AutoRegisterBackgroundService { get; set; } = true;
}
