/*
 * Wraps HttpClient POST calls so that every outcome comes back as a ResultDto instead of an
 * exception. Each method sends the request and turns a non-success status into a failed result
 * carrying the reason phrase (or a fixed message) and the numeric status. A null JSON body becomes
 * a parse failure, and exceptions become failed results with status 9999 (9998 for network errors
 * in PostJsonV2Async). Most overloads expect the server to reply with a ResultDto envelope and
 * return it as parsed; PostJsonV2Async instead reads a bare TOut and builds the envelope itself.
 */
using System.Net.Http.Json;
using Infrastructure.Shared.Helpers;
using Serilog;
using Winform.Base.Shared.SourceGeneration;
using Z.ExtensionMethods.VB;

namespace Winform.Base.Shared.Extensions;

public static class HttpClientExtension
{
    /// <summary>
    /// Posts content as given, so null sends no body. The reply is read into ResultDto&lt;TOut&gt;
    /// with the default web JSON options, so property names match case-insensitively.
    /// </summary>
    public static async Task<ResultDto<TOut>> PostAsync<TOut>(this HttpClient httpClient, string requestUri, HttpContent? content = null)
    {
        try
        {
            using var response = await httpClient.PostAsync(requestUri, content);
            // Example: a 404 reply with reason phrase "Not Found" yields Succeeded false, Errors
            // "Not Found", StatusCode 404. The fallback text is used only when the server sent no
            // reason phrase.
            if (!response.IsSuccessStatusCode)
            {
                return new ResultDto<TOut>
                {
                    Succeeded = false,
                    Errors = response.ReasonPhrase ?? "服务器响应异常",
                    StatusCode = response.StatusCode.ToInt32()
                };
            }

            var m = await response.Content.ReadFromJsonAsync<ResultDto<TOut>>();
            // Reached when the body is the JSON literal null; malformed JSON throws instead and
            // ends in the catch below.
            if (m == null)
            {
                return new ResultDto<TOut>
                {
                    Succeeded = false,
                    Errors = "解析响应异常",
                    StatusCode = response.StatusCode.ToInt32()
                };
            }

            // The server's envelope is returned unchanged, so its Succeeded, Errors and StatusCode
            // are whatever the server put there.
            return m;
        }
        catch (Exception ex)
        {
            // Any failure, including cancellation or a timeout, lands here. It is logged with its
            // stack trace and reported with the fixed status 9999, which lies outside the HTTP
            // status range.
            Log.Error(ex.ToString());
            return new ResultDto<TOut>
            {
                Succeeded = false,
                Errors = ex.Message,
                StatusCode = 9999
            };
        }
    }

    public static async Task<ResultDto> PostAsync(this HttpClient httpClient, string requestUri, string? content = null)
    {
        try
        {
            // StringContent without an explicit media type is sent as UTF-8 text/plain, so the
            // string goes out as-is and is not re-encoded as JSON.
            HttpContent? httpContent = content == null ? null : new StringContent(content);
            using var response = await httpClient.PostAsync(requestUri, httpContent);
            if (!response.IsSuccessStatusCode)
            {
                return new ResultDto
                {
                    Succeeded = false,
                    Errors = response.ReasonPhrase ?? "服务器响应异常",
                    StatusCode = response.StatusCode.ToInt32()
                };
            }

            // Uses the source-generated ResultDto metadata rather than reflection-based options.
            var m = await response.Content.ReadFromJsonAsync<ResultDto>(SourceGenerationContext.Default.ResultDto);
            if (m == null)
            {
                return new ResultDto
                {
                    Succeeded = false,
                    Errors = "解析响应异常",
                    StatusCode = response.StatusCode.ToInt32()
                };
            }

            return m;
        }
        catch (Exception ex)
        {
            // Unlike the generic overloads, this failure path does not log the exception.
            return new ResultDto
            {
                Succeeded = false,
                Errors = ex.Message,
                StatusCode = 9999
            };
        }
    }

    /// <summary>
    /// The class constraint is what lets obj default to null.
    /// </summary>
    public static async Task<ResultDto> PostAsync<T>(this HttpClient httpClient, string requestUri,T? obj=null) where T:class
    {
        try
        {
            // A null object posts no body; otherwise the object is serialized with the shared
            // options from JsonHelper.
            HttpContent? httpContent = obj == null ? null :JsonContent.Create(obj, options: JsonHelper.GetOptions());
            using var response = await httpClient.PostAsync(requestUri, httpContent);
            if (!response.IsSuccessStatusCode)
            {
                return new ResultDto
                {
                    Succeeded = false,
                    Errors = response.ReasonPhrase ?? "服务器响应异常",
                    StatusCode = response.StatusCode.ToInt32()
                };
            }

            var m = await response.Content.ReadFromJsonAsync<ResultDto>(SourceGenerationContext.Default.ResultDto);
            if (m == null)
            {
                return new ResultDto
                {
                    Succeeded = false,
                    Errors = "解析响应异常",
                    StatusCode = response.StatusCode.ToInt32()
                };
            }

            return m;
        }
        catch (Exception ex)
        {
            return new ResultDto
            {
                Succeeded = false,
                Errors = ex.Message,
                StatusCode = 9999
            };
        }
    }

    public static async Task<ResultDto<TOut>> PostJsonAsync<TIn, TOut>(this HttpClient httpClient, string requestUri, TIn value, System.Text.Json.JsonSerializerOptions? options = null, CancellationToken cancellationToken = default)
    {
        try
        {
            // Serializes value with the given options, or with the defaults when options is null.
            // The token is passed to both the send and the read.
            using var response = await httpClient.PostAsJsonAsync(requestUri, value, options, cancellationToken);
            if (!response.IsSuccessStatusCode)
            {
                return new ResultDto<TOut>
                {
                    Succeeded = false,
                    Errors = response.ReasonPhrase ?? "服务器响应异常",
                    StatusCode = response.StatusCode.ToInt32()
                };
            }

            var m = await response.Content.ReadFromJsonAsync<ResultDto<TOut>>(cancellationToken);
            if (m == null)
            {
                return new ResultDto<TOut>
                {
                    Succeeded = false,
                    Errors = "解析响应异常",
                    StatusCode = response.StatusCode.ToInt32()
                };
            }

            return m;
        }
        catch (Exception ex)
        {
            Log.Error(ex.ToString());
            return new ResultDto<TOut>
            {
                Succeeded = false,
                Errors = ex.Message,
                StatusCode = 9999
            };
        }
    }

    public static async Task<ResultDto<TOut>> PostJsonV2Async<TIn, TOut>(this HttpClient httpClient, string requestUri, TIn value,System.Text.Json.Serialization.Metadata.JsonTypeInfo<TIn> InJsonTypeInfo, System.Text.Json.Serialization.Metadata.JsonTypeInfo<TOut> outJsonTypeInfo, CancellationToken cancellationToken = default)
    {
        try
        {
            // Both directions use source-generated type metadata, so no serializer options are
            // involved.
            using var response = await httpClient.PostAsJsonAsync(requestUri, value, InJsonTypeInfo, cancellationToken);
            if (!response.IsSuccessStatusCode)
            {
                return new ResultDto<TOut>
                {
                    Succeeded = false,
                    Errors = response.ReasonPhrase ?? "服务器响应异常",
                    StatusCode = response.StatusCode.ToInt32()
                };
            }

            // Here the body is the payload itself, not an envelope. A successful parse is wrapped
            // with Succeeded true and the HTTP status, for example 200.
            TOut? m = await response.Content.ReadFromJsonAsync<TOut>(outJsonTypeInfo, cancellationToken);
            if (m == null)
            {
                return new ResultDto<TOut>
                {
                    Succeeded = false,
                    Errors = "解析响应异常",
                    StatusCode = response.StatusCode.ToInt32()
                };
            }

            return new ResultDto<TOut>
            {
                Succeeded = true,
                Data = m,
                Errors = null,
                StatusCode = response.StatusCode.ToInt32()
            };
        }
        catch (HttpRequestException ex)
        {
            // Network-level failures get a fixed message and status 9998, so callers can tell them
            // apart from other errors. C# requires this more specific catch to precede the general
            // one.
            Log.Error(ex.ToString());
            return new ResultDto<TOut>
            {
                Succeeded = false,
                Errors = "网络异常,请检查网络连接情况",
                StatusCode = 9998
            };
        }
        catch (Exception ex)
        {
            Log.Error(ex.ToString());
            return new ResultDto<TOut>
            {
                Succeeded = false,
                Errors = ex.Message,
                StatusCode = 9999
            };
        }
    }

    /// <summary>
    /// Same flow as PostJsonAsync&lt;TIn, TOut&gt;, but reads a plain ResultDto whose Data is a
    /// string.
    /// </summary>
    public static async Task<ResultDto> PostJsonAsync<TIn>(this HttpClient httpClient, string requestUri, TIn value, System.Text.Json.JsonSerializerOptions? options = null, CancellationToken cancellationToken = default)
    {
        try
        {
            using var response = await httpClient.PostAsJsonAsync(requestUri, value, options, cancellationToken);
            if (!response.IsSuccessStatusCode)
            {
                return new ResultDto
                {
                    Succeeded = false,
                    Errors = response.ReasonPhrase ?? "服务器响应异常",
                    StatusCode = response.StatusCode.ToInt32()
                };
            }

            var m = await response.Content.ReadFromJsonAsync<ResultDto>(cancellationToken);
            if (m == null)
            {
                return new ResultDto
                {
                    Succeeded = false,
                    Errors = "解析响应异常",
                    StatusCode = response.StatusCode.ToInt32()
                };
            }

            return m;
        }
        catch (Exception ex)
        {
            Log.Error(ex.ToString());
            return new ResultDto
            {
                Succeeded = false,
                Errors = ex.Message,
                StatusCode = 9999
            };
        }
    }
}

/// <summary>
/// Response envelope shared with the server, with every property settable so the JSON reader can
/// fill it. Locally built failures set only Succeeded, Errors and StatusCode (plus Data on a V2
/// success), leaving Timestamp 0 and the other properties null.
/// </summary>
public class ResultDto<T>
{
    /// <summary>
    /// 返回状态码
    /// </summary>
    public int? StatusCode { get; set; }

    /// <summary>
    /// 数据
    /// </summary>
    public T? Data { get; set; }


    /// <summary>
    /// 是否成功状态
    /// </summary>
    public bool Succeeded { get; set; }

    /// <summary>
    /// 响应时间
    /// </summary>
    public long Timestamp { get; set; }

    public object? Extras { get; set; }

    /// <summary>
    /// 错误提示信息
    /// </summary>
    public string? Errors { get; set; }

    /// <summary>
    /// 消息
    /// </summary>
    public string? Message { get; set; }


    /// <summary>
    /// 错误代码
    /// </summary>
    public int? ErrorCode { get; set; }
}

/// <summary>
/// Non-generic form whose Data is a string, returned by the overloads that carry no typed payload.
/// </summary>
public class ResultDto:ResultDto<string>
{
    
}
