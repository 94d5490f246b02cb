// Stand-in for Furion.UnifyResult: the unified result envelope.
namespace Furion.UnifyResult;

public class RESTfulResult<T>
{
    public int? StatusCode { get; set; }

    public T? Data { get; set; }

    public bool Succeeded { get; set; }

    /// <summary>The error text the client shows.</summary>
    public string? Errors { get; set; }

    public object? Extras { get; set; }

    public long Timestamp { get; set; }
}
