// Stand-in for Furion.DependencyInjection: marker interfaces that make Inject() register a class
// (as itself and as each of its own interfaces; open generics as open generics).
namespace Furion.DependencyInjection;

public interface IPrivateDependency
{
}

public interface ITransient : IPrivateDependency
{
}

public interface IScoped : IPrivateDependency
{
}

public interface ISingleton : IPrivateDependency
{
}

public enum InjectionPatterns
{
    /// <summary>As itself and as its interfaces.</summary>
    All,

    /// <summary>As itself only.</summary>
    Self,
}

[AttributeUsage(AttributeTargets.Class, Inherited = true)]
public sealed class InjectionAttribute : Attribute
{
    public InjectionPatterns Pattern { get; set; } = InjectionPatterns.All;
}
