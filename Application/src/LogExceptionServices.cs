/*
 * Registers as the application's global exception handler. OnExceptionAsync completes at once
 * without reading or changing the exception context.
 */
using Furion.DependencyInjection;
using Furion.FriendlyException;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using System.Threading.Tasks;

namespace Application;

/// <summary>
/// 全局异常拦截
/// </summary>
public class LogExceptionServices : IGlobalExceptionHandler, ISingleton, IPrivateDependency
{
    /// <summary>
    /// 异常处理
    /// </summary>
    /// <param name="context"></param>
    /// <returns></returns>
    [NonAction]
    public Task OnExceptionAsync(ExceptionContext context)
    {
        return Task.CompletedTask;
    }
}
