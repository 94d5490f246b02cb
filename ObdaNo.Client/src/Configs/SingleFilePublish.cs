/*
 * Supplies Furion's single-file publish hook with no Assembly objects and a fixed list of assembly
 * names to include.
 */
using Furion;
using System.Reflection;

namespace ObdaNo.Client.Configs;

public class SingleFilePublish : ISingleFilePublish
{
    public Assembly[] IncludeAssemblies()
    {
        return Array.Empty<Assembly>();
    }

    public string[] IncludeAssemblyNames()
    {
        return ["Application.Contracts", "Domain.Model", "Domain.Shared", "ObdaNo.Application.Contracts", "obdaNo", "ObdaNo.Domain.Model", "ObdaNo.Domain.Shared", "ObdaNo.Infrastructure.Shared", "obdaNo.Shared", "Infrastructure.Shared", "LockSDK.Api", "LockSDK.Service", "WinWpf.Base.Shared", "WinWpf.Shared"];
    }
}
