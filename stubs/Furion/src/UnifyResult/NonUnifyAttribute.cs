// Stand-in for Furion's [NonUnify]: the action's result (and exception) is sent as it is, without the envelope.
namespace Microsoft.AspNetCore.Mvc;

[AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)]
public sealed class NonUnifyAttribute : Attribute
{
}
