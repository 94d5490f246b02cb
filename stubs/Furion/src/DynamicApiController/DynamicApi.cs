// Stand-in for Furion's dynamic API controllers: controller discovery, routes and parameter binding.
// Route: POST Api/{ClassName minus "Services"/"Service"}/{MethodName}/{p1}/{p2?}... : primitive parameters are route
// segments in declaration order (optional when they have a default or are nullable and all after them are too),
// complex parameters come from the JSON body. Only public methods declared by the class itself are actions
// ([NonAction] ones excepted); inherited base members are not.
using System.Reflection;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.ActionConstraints;
using Microsoft.AspNetCore.Mvc.ApplicationModels;
using Microsoft.AspNetCore.Mvc.Controllers;
using Microsoft.AspNetCore.Mvc.ModelBinding;
using Microsoft.AspNetCore.Routing;

namespace Furion.DynamicApiController;

internal sealed class DynamicApiControllerFeatureProvider : ControllerFeatureProvider
{
    protected override bool IsController(TypeInfo typeInfo) =>
        base.IsController(typeInfo) || IsDynamic(typeInfo);

    internal static bool IsDynamic(Type type) =>
        typeof(IDynamicApiController).IsAssignableFrom(type)
        && type is { IsClass: true, IsAbstract: false, ContainsGenericParameters: false }
        && (type.IsPublic || type.IsNestedPublic);
}

internal sealed class DynamicApiConvention : IApplicationModelConvention
{
    private static readonly NullabilityInfoContext Nullability = new();

    public void Apply(ApplicationModel application)
    {
        foreach (var controller in application.Controllers.Where(c => DynamicApiControllerFeatureProvider.IsDynamic(c.ControllerType)))
        {
            var name = controller.ControllerType.Name;
            if (name.EndsWith("Services", StringComparison.Ordinal) && name.Length > 8) name = name[..^8];
            else if (name.EndsWith("Service", StringComparison.Ordinal) && name.Length > 7) name = name[..^7];
            controller.ControllerName = name;

            foreach (var action in controller.Actions.ToList())
            {
                if (action.ActionMethod.DeclaringType != controller.ControllerType.AsType())
                {
                    controller.Actions.Remove(action);
                    continue;
                }
                action.ActionName = action.ActionMethod.Name;
                var template = $"Api/{name}/{action.ActionName}";
                var routeParameters = action.Parameters.Where(p => p.BindingInfo?.BindingSource == null && IsPrimitive(p.ParameterType)).ToList();
                for (var i = 0; i < routeParameters.Count; i++)
                {
                    var optional = routeParameters.Skip(i).All(p => IsOptional(p.ParameterInfo));
                    template += "/{" + routeParameters[i].ParameterName + (optional ? "?" : "") + "}";
                    routeParameters[i].BindingInfo = new BindingInfo { BindingSource = BindingSource.Path };
                }
                foreach (var parameter in action.Parameters.Where(p => p.BindingInfo?.BindingSource == null))
                {
                    if (parameter.ParameterType == typeof(CancellationToken))
                    {
                        continue;
                    }
                    parameter.BindingInfo = new BindingInfo
                    {
                        BindingSource = BindingSource.Body,
                        EmptyBodyBehavior = Microsoft.AspNetCore.Mvc.ModelBinding.EmptyBodyBehavior.Allow,
                    };
                }

                action.Selectors.Clear();
                var selector = new SelectorModel { AttributeRouteModel = new AttributeRouteModel(new RouteAttribute(template)) };
                selector.ActionConstraints.Add(new HttpMethodActionConstraint(["POST"]));
                selector.EndpointMetadata.Add(new HttpMethodMetadata(["POST"]));
                action.Selectors.Add(selector);
            }
        }
    }

    private static bool IsPrimitive(Type type)
    {
        type = Nullable.GetUnderlyingType(type) ?? type;
        return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal) || type == typeof(DateTime)
            || type == typeof(DateTimeOffset) || type == typeof(TimeSpan) || type == typeof(Guid) || type == typeof(DateOnly) || type == typeof(TimeOnly);
    }

    private static bool IsOptional(ParameterInfo parameter) =>
        parameter.HasDefaultValue || parameter.IsOptional || Nullable.GetUnderlyingType(parameter.ParameterType) != null
        || (!parameter.ParameterType.IsValueType && Nullability.Create(parameter).ReadState == NullabilityState.Nullable);
}
