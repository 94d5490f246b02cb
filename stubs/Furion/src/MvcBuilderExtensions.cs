// Stand-in for Furion's AddInjectWithUnifyResult<T>(): dynamic API controllers from the scanned assemblies
// (DynamicApi.cs), the unified result (UnifyFilters.cs), and controllers taken from the container when registered there.
using Furion;
using Furion.DynamicApiController;
using Furion.UnifyResult;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.ApplicationParts;
using Microsoft.AspNetCore.Mvc.Controllers;
using Microsoft.Extensions.DependencyInjection.Extensions;

namespace Microsoft.Extensions.DependencyInjection;

public static class FurionMvcBuilderExtensions
{
    public static IMvcBuilder AddInjectWithUnifyResult<TUnifyResultProvider>(this IMvcBuilder builder)
        where TUnifyResultProvider : class, IUnifyResultProvider
    {
        var parts = builder.PartManager.ApplicationParts;
        foreach (var assembly in Scanner.Assemblies)
        {
            if (!parts.OfType<AssemblyPart>().Any(p => p.Assembly == assembly))
            {
                parts.Add(new AssemblyPart(assembly));
            }
        }
        builder.PartManager.FeatureProviders.Add(new DynamicApiControllerFeatureProvider());

        builder.Services.AddHttpContextAccessor();
        builder.Services.TryAddSingleton<IUnifyResultProvider, TUnifyResultProvider>();
        builder.Services.Replace(ServiceDescriptor.Transient<IControllerActivator, ContainerControllerActivator>());
        builder.Services.Configure<MvcOptions>(options =>
        {
            options.Conventions.Add(new DynamicApiConvention());
            options.Filters.Add<UnifyResultFilter>();
            options.Filters.Add<UnifyExceptionFilter>();
            options.SuppressAsyncSuffixInActionNames = false;
            options.SuppressImplicitRequiredAttributeForNonNullableReferenceTypes = true;
        });
        return builder;
    }

    /// <summary>A controller registered in the container (marker services) comes from there, any other is built from its constructor.</summary>
    private sealed class ContainerControllerActivator : IControllerActivator
    {
        public object Create(ControllerContext context)
        {
            var type = context.ActionDescriptor.ControllerTypeInfo.AsType();
            var services = context.HttpContext.RequestServices;
            return services.GetService(type) ?? ActivatorUtilities.CreateInstance(services, type);
        }

        public void Release(ControllerContext context, object controller)
        {
            // A controller from the container is the container's to dispose; one built here is disposed here.
            if (context.HttpContext.RequestServices.GetService<IServiceProviderIsService>()?.IsService(controller.GetType()) != true
                && controller is IDisposable disposable)
            {
                disposable.Dispose();
            }
        }
    }
}
