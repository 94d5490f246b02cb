// Stand-in for Furion's unified result: wraps what an action returns in the provider's envelope, except
// [NonUnify] actions, actions returning IActionResult, and values that already are an envelope (a type with
// Succeeded, Errors and Data properties, e.g. ResultDto<T>), which go out as they are. An exception is handed
// to every IGlobalExceptionHandler and answered with the failed envelope.
using System.Reflection;
using Furion.FriendlyException;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Abstractions;
using Microsoft.AspNetCore.Mvc.Infrastructure;
using Microsoft.AspNetCore.Mvc.Controllers;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.Extensions.DependencyInjection;

namespace Furion.UnifyResult;

internal static class Unify
{
    public static bool Skips(ActionDescriptor descriptor, out Type? returnType)
    {
        returnType = null;
        if (descriptor is not ControllerActionDescriptor action)
        {
            return true;
        }
        if (action.MethodInfo.IsDefined(typeof(NonUnifyAttribute), true) || action.ControllerTypeInfo.IsDefined(typeof(NonUnifyAttribute), true))
        {
            return true;
        }
        var type = action.MethodInfo.ReturnType;
        if (type.IsGenericType && (type.GetGenericTypeDefinition() == typeof(Task<>) || type.GetGenericTypeDefinition() == typeof(ValueTask<>)))
        {
            type = type.GetGenericArguments()[0];
        }
        returnType = type;
        return typeof(IActionResult).IsAssignableFrom(type) || typeof(IConvertToActionResult).IsAssignableFrom(type);
    }

    public static bool IsEnvelope(object? value) => value != null && IsEnvelopeType(value.GetType());

    private static bool IsEnvelopeType(Type type) =>
        type.GetProperty("Succeeded", BindingFlags.Public | BindingFlags.Instance) != null
        && type.GetProperty("Errors", BindingFlags.Public | BindingFlags.Instance) != null
        && type.GetProperty("Data", BindingFlags.Public | BindingFlags.Instance) != null;
}

internal sealed class UnifyResultFilter(IUnifyResultProvider provider) : IAsyncResultFilter
{
    public Task OnResultExecutionAsync(ResultExecutingContext context, ResultExecutionDelegate next)
    {
        if (!Unify.Skips(context.ActionDescriptor, out _))
        {
            switch (context.Result)
            {
                case ObjectResult { StatusCode: null or >= 200 and < 300 } result when !Unify.IsEnvelope(result.Value):
                    context.Result = provider.OnSucceeded(result.Value);
                    break;
                case EmptyResult:
                    context.Result = provider.OnSucceeded(null);
                    break;
            }
        }
        return next();
    }
}

internal sealed class UnifyExceptionFilter(IUnifyResultProvider provider) : IAsyncExceptionFilter
{
    public async Task OnExceptionAsync(ExceptionContext context)
    {
        foreach (var handler in context.HttpContext.RequestServices.GetServices<IGlobalExceptionHandler>())
        {
            await handler.OnExceptionAsync(context);
        }
        if (context.ExceptionHandled || Unify.Skips(context.ActionDescriptor, out _))
        {
            return;
        }
        context.Result = provider.OnException(context.Exception);
        context.ExceptionHandled = true;
    }
}
