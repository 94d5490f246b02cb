// Stand-in for Furion.UnifyResult: the provider that builds the envelope for a success and for an exception.
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;

namespace Furion.UnifyResult;

public interface IUnifyResultProvider
{
    IActionResult OnSucceeded(object? data);

    IActionResult OnException(Exception exception);
}

public class RESTfulResultProvider : IUnifyResultProvider
{
    public IActionResult OnSucceeded(object? data) => new ObjectResult(new RESTfulResult<object>
    {
        StatusCode = StatusCodes.Status200OK,
        Data = data,
        Succeeded = true,
        Timestamp = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(),
    })
    { StatusCode = StatusCodes.Status200OK };

    public IActionResult OnException(Exception exception) => new ObjectResult(new RESTfulResult<object>
    {
        StatusCode = StatusCodes.Status500InternalServerError,
        Succeeded = false,
        Errors = exception.Message,
        Timestamp = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(),
    })
    { StatusCode = StatusCodes.Status500InternalServerError };
}
