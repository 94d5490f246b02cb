// Stand-in for Furion's start-up scanning: which assemblies are scanned, the marker-based registration
// and the AppStartup classes.
using System.Reflection;
using Furion.DependencyInjection;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;

namespace Furion;

internal static class Scanner
{
    private static Assembly[]? _assemblies;

    /// <summary>The assembly that called Inject() (the program, also when a test host runs it); else the entry assembly.</summary>
    public static Assembly? Root { get; set; }

    /// <summary>
    /// The program's assembly plus the assemblies its ISingleFilePublish names (names that don't load are skipped);
    /// without an ISingleFilePublish, the program's assembly and every assembly it references (transitively) that references Furion.
    /// </summary>
    public static Assembly[] Assemblies => _assemblies ??= Find();

    public static IEnumerable<Type> Types => Assemblies.SelectMany(TypesOf);

    private static Assembly[] Find()
    {
        var entry = Root ?? Assembly.GetEntryAssembly();
        var result = new List<Assembly>();
        if (entry == null)
        {
            return [];
        }
        result.Add(entry);
        var publish = TypesOf(entry).FirstOrDefault(t => typeof(ISingleFilePublish).IsAssignableFrom(t) && t is { IsClass: true, IsAbstract: false });
        if (publish != null && Activator.CreateInstance(publish) is ISingleFilePublish p)
        {
            result.AddRange(p.IncludeAssemblies());
            foreach (var name in p.IncludeAssemblyNames())
            {
                var assembly = TryLoad(new AssemblyName(name));
                if (assembly != null)
                {
                    result.Add(assembly);
                }
            }
            return result.Distinct().ToArray();
        }
        var furion = typeof(App).Assembly.GetName().Name;
        var seen = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { entry.GetName().Name! };
        var queue = new Queue<Assembly>([entry]);
        while (queue.Count > 0)
        {
            foreach (var reference in queue.Dequeue().GetReferencedAssemblies())
            {
                if (!seen.Add(reference.Name!) || reference.Name == furion || IsFramework(reference.Name!))
                {
                    continue;
                }
                var assembly = TryLoad(reference);
                if (assembly == null)
                {
                    continue;
                }
                queue.Enqueue(assembly);
                if (assembly.GetReferencedAssemblies().Any(a => a.Name == furion))
                {
                    result.Add(assembly);
                }
            }
        }
        return result.ToArray();
    }

    private static bool IsFramework(string name) =>
        name.StartsWith("System", StringComparison.Ordinal) || name.StartsWith("Microsoft.", StringComparison.Ordinal)
        || name is "mscorlib" or "netstandard" or "WindowsBase" or "PresentationCore" or "PresentationFramework";

    private static Assembly? TryLoad(AssemblyName name)
    {
        try
        {
            return Assembly.Load(name);
        }
        catch (Exception)
        {
            return null;
        }
    }

    private static IEnumerable<Type> TypesOf(Assembly assembly)
    {
        try
        {
            return assembly.GetTypes();
        }
        catch (ReflectionTypeLoadException e)
        {
            return e.Types.Where(t => t != null)!;
        }
    }

    /// <summary>Runs every AppStartup subclass's ConfigureServices(IServiceCollection), higher order first.</summary>
    public static void RunStartups(IServiceCollection services)
    {
        var startups = Types
            .Where(t => typeof(AppStartup).IsAssignableFrom(t) && t is { IsClass: true, IsAbstract: false })
            .OrderByDescending(t => t.GetCustomAttribute<AppStartupAttribute>()?.Order ?? 0);
        foreach (var type in startups)
        {
            var startup = Activator.CreateInstance(type);
            var method = type.GetMethod("ConfigureServices", BindingFlags.Public | BindingFlags.Instance, [typeof(IServiceCollection)]);
            method?.Invoke(startup, [services]);
        }
    }

    /// <summary>
    /// Registers every class that carries ITransient/IScoped/ISingleton (directly, by a base class or by an interface):
    /// as itself and, unless [Injection(Pattern = Self)], as each of its interfaces other than the markers and the
    /// framework's own (System.*, Microsoft.*). Singletons and scoped services share one instance across those registrations.
    /// </summary>
    public static void RegisterMarked(IServiceCollection services, bool hostedServices)
    {
        foreach (var type in Types.Where(t => t is { IsClass: true, IsAbstract: false } && !t.Name.Contains('<')))
        {
            if (hostedServices && typeof(IHostedService).IsAssignableFrom(type) && !type.ContainsGenericParameters)
            {
                services.AddSingleton(typeof(IHostedService), type);
            }
            if (!typeof(IPrivateDependency).IsAssignableFrom(type))
            {
                continue;
            }
            ServiceLifetime lifetime;
            if (typeof(ISingleton).IsAssignableFrom(type)) lifetime = ServiceLifetime.Singleton;
            else if (typeof(IScoped).IsAssignableFrom(type)) lifetime = ServiceLifetime.Scoped;
            else if (typeof(ITransient).IsAssignableFrom(type)) lifetime = ServiceLifetime.Transient;
            else continue;

            var open = type.IsGenericTypeDefinition;
            services.Add(new ServiceDescriptor(type, type, lifetime));
            if (type.GetCustomAttribute<InjectionAttribute>(true)?.Pattern == InjectionPatterns.Self)
            {
                continue;
            }
            foreach (var face in type.GetInterfaces())
            {
                if (face == typeof(IPrivateDependency) || face == typeof(ITransient) || face == typeof(IScoped) || face == typeof(ISingleton)
                    || face.Namespace == null || face.Namespace == "System" || face.Namespace.StartsWith("System.", StringComparison.Ordinal)
                    || face.Namespace.StartsWith("Microsoft.", StringComparison.Ordinal)
                    || face.Namespace == "Furion.DynamicApiController")
                {
                    continue;
                }
                if (open)
                {
                    // BaseRepository<T> : IBaseRepository<T> is registered as IBaseRepository<> -> BaseRepository<>.
                    if (face.IsGenericType && face.GetGenericArguments().SequenceEqual(type.GetGenericArguments()))
                    {
                        services.Add(new ServiceDescriptor(face.GetGenericTypeDefinition(), type, lifetime));
                    }
                    continue;
                }
                if (face.ContainsGenericParameters)
                {
                    continue;
                }
                var impl = type;
                services.Add(lifetime == ServiceLifetime.Transient
                    ? new ServiceDescriptor(face, type, lifetime)
                    : new ServiceDescriptor(face, sp => sp.GetRequiredService(impl), lifetime));
            }
        }
    }
}
