// Stand-in for Furion.FriendlyException: hook called with every exception an action throws.
using Microsoft.AspNetCore.Mvc.Filters;

namespace Furion.FriendlyException;

public interface IGlobalExceptionHandler
{
    Task OnExceptionAsync(ExceptionContext context);
}
