/*
 * Extension methods that send POST requests with HttpClient and turn each outcome into a value
 * instead of a thrown exception. Five of the six methods return a ResultDto. Each of those posts
 * the request and maps a non-success HTTP status to a failed result carrying the reason phrase. It
 * then reads the body as a server-built ResultDto envelope, as a bare TOut wrapped locally, or as
 * raw bytes. Socket failures of kind NetworkUnreachable or ConnectionRefused get a localized
 * troubleshooting message, and other exceptions become failed results with code 9999. PostAsyncV2
 * instead logs through Serilog and returns default.
 */
using Application.Contracts.Dtos;
using Furion.Localization;
using System.Net.Http.Json;
using System.Net.Sockets;
using System.Text.Json;
using Z.ExtensionMethods.VB;

namespace WinWpf.Shared.Extensions;

/// <summary>
/// About HttpClientExtension
/// </summary>
public static class HttpClientExtension
{
    /// <summary>
    /// 发送EMPTY请求
    /// </summary>
    public static async Task<ResultDto<TOut>> PostAsync<TOut>(this HttpClient httpClient, string requestUri, HttpContent content = default)
    {
        try
        {
            // The response is disposed when the method returns. The content parameter defaults to
            // null, so the POST can go out with no body.
            using var response = await httpClient.PostAsync(requestUri, content);
            if (!response.IsSuccessStatusCode)
            {
                // ReasonPhrase is used when the server sent one, otherwise a localized fallback.
                // StatusCode holds the numeric HTTP code, e.g. NotFound becomes 404 through
                // ToInt32.
                return new ResultDto<TOut>() { Succeeded = false, Errors = response.ReasonPhrase ?? L.Text["服务器响应异常"], StatusCode = response.StatusCode.ToInt32() };
            }

            // The body must already be a ResultDto envelope, so Succeeded, Errors and Data come
            // from the server unchanged. A JSON null body gives null here and takes the fallback
            // below.
            var datas = await response.Content.ReadFromJsonAsync<ResultDto<TOut>>();

            return datas ?? new ResultDto<TOut>() { Succeeded = false, Errors = L.Text["解析响应异常"], StatusCode = response.StatusCode.ToInt32() };

        }
        catch (HttpRequestException httpRequestException)
        {
            // This branch is taken only when the inner exception is a SocketException whose
            // ErrorCode equals NetworkUnreachable or ConnectionRefused. Any other inner exception
            // or socket error falls through to the generic result.
            if (httpRequestException.InnerException is SocketException socketException && socketException.ErrorCode is ((int)SocketError.NetworkUnreachable) or ((int)SocketError.ConnectionRefused))
            {
                // StatusCode here is a socket error code, not an HTTP status. Callers must not
                // assume it lies in the HTTP range.
                return new ResultDto<TOut>() { StatusCode = socketException.ErrorCode, Succeeded = false, Errors = L.Text["连接服务失败\r\n1.请检查服务是否已运行\r\n2.请检查服务器防火墙是否已放行\r\n3.请检查客户端配置是否正确\r\n4.请检查本地网络连接状态是否正常"] + "\r\n" + httpRequestException.Message };
            }
            return new ResultDto<TOut>() { StatusCode = 9999, Succeeded = false, Errors = httpRequestException.Message };
        }
        catch (Exception ex)
        {
            // This catch-all also receives JsonException from a malformed body and the
            // TaskCanceledException HttpClient raises on timeout. Both are reported with the same
            // code 9999.
            return new ResultDto<TOut>() { StatusCode = 9999, Succeeded = false, Errors = ex.Message };
        }
    }

    /// <summary>
    /// PostAsyncV2
    /// </summary>
    public static async Task<TOut> PostAsyncV2<TOut>(this HttpClient httpClient, string requestUri, HttpContent content = default)
    {
        try
        {
            using var response = await httpClient.PostAsync(requestUri, content);
            if (!response.IsSuccessStatusCode)
            {
                // Any non-success status yields default(TOut) without logging, so for reference
                // types the caller sees only null.
                return default;
            }
            // TOut is deserialized directly from the body with no ResultDto envelope around it.
            var datas = await response.Content.ReadFromJsonAsync<TOut>();

            return datas ?? default;
        }
        catch (HttpRequestException httpRequestException)
        {
            // ToString includes the stack trace. The exception is swallowed and the caller gets
            // default(TOut).
            Serilog.Log.Error(httpRequestException.ToString());
            return default;
        }
        catch (Exception ex)
        {
            Serilog.Log.Error(ex.ToString());
            return default;
        }
    }


    /// <summary>
    /// 发送Byte[]请求
    /// </summary>
    public static async Task<ResultDto<byte[]>> GetByteArray<TIn>(this HttpClient httpClient, string requestUri, TIn value, JsonSerializerOptions options = default, CancellationToken cancellationToken = default)
    {
        try
        {
            // The value is serialized as JSON using options; passing null makes
            // System.Net.Http.Json use its web defaults. The token also cancels the send.
            using var response = await httpClient.PostAsJsonAsync(requestUri, value, options, cancellationToken);
            if (!response.IsSuccessStatusCode)
            {
                return new ResultDto<byte[]>() { Succeeded = false, Errors = response.ReasonPhrase ?? L.Text["服务器响应异常"], StatusCode = response.StatusCode.ToInt32() };
            }
            // The whole body is buffered as bytes without JSON parsing, so any content type is
            // accepted.
            var datas = await response.Content.ReadAsByteArrayAsync(cancellationToken);

            // On success StatusCode is set to a fixed 200 regardless of the server's code. For
            // example, a 204 reply also yields 200 with an empty array.
            return new ResultDto<byte[]>() { Succeeded = true, Data = datas, StatusCode = 200 };
        }
        catch (HttpRequestException httpRequestException)
        {
            if (httpRequestException.InnerException is SocketException socketException && socketException.ErrorCode is ((int)SocketError.NetworkUnreachable) or ((int)SocketError.ConnectionRefused))
            {
                return new ResultDto<byte[]>() { StatusCode = socketException.ErrorCode, Succeeded = false, Errors = L.Text["连接服务失败\r\n1.请检查服务是否已运行\r\n2.请检查服务器防火墙是否已放行\r\n3.请检查客户端配置是否正确\r\n4.请检查本地网络连接状态是否正常"] + "\r\n" + httpRequestException.Message };
            }
            return new ResultDto<byte[]>() { StatusCode = 9999, Succeeded = false, Errors = httpRequestException.Message };
        }
        catch (Exception ex)
        {
            return new ResultDto<byte[]>() { StatusCode = 9999, Succeeded = false, Errors = ex.Message };
        }
    }

    /// <summary>
    /// 发送自定义请求
    /// </summary>
    public static async Task<ResultDto<TOut>> PostJsonAsync<TIn, TOut>(this HttpClient httpClient, string requestUri, TIn value, JsonSerializerOptions options = default, CancellationToken cancellationToken = default)
    {
        try
        {
            using var response = await httpClient.PostAsJsonAsync(requestUri, value, options, cancellationToken);
            if (!response.IsSuccessStatusCode)
            {
                return new ResultDto<TOut>() { Succeeded = false, Errors = response.ReasonPhrase ?? L.Text["服务器响应异常"], StatusCode = response.StatusCode.ToInt32() };
            }
            // The same options used to serialize the request also read the ResultDto envelope. The
            // server's Succeeded flag is returned as-is even on HTTP success.
            var datas = await response.Content.ReadFromJsonAsync<ResultDto<TOut>>(options, cancellationToken);

            return datas ?? new ResultDto<TOut>() { Succeeded = false, Errors = L.Text["解析响应异常"], StatusCode = response.StatusCode.ToInt32() };
        }
        catch (HttpRequestException httpRequestException)
        {
            if (httpRequestException.InnerException is SocketException socketException && socketException.ErrorCode is ((int)SocketError.NetworkUnreachable) or ((int)SocketError.ConnectionRefused))
            {
                return new ResultDto<TOut>() { StatusCode = socketException.ErrorCode, Succeeded = false, Errors = L.Text["连接服务失败\r\n1.请检查服务是否已运行\r\n2.请检查服务器防火墙是否已放行\r\n3.请检查客户端配置是否正确\r\n4.请检查本地网络连接状态是否正常"] + "\r\n" + httpRequestException.Message };
            }
            return new ResultDto<TOut>() { StatusCode = 9999, Succeeded = false, Errors = httpRequestException.Message };
        }
        catch (Exception ex)
        {
            return new ResultDto<TOut>() { StatusCode = 9999, Succeeded = false, Errors = ex.Message };
        }
    }

    /// <summary>
    /// 发送自定义请求
    /// </summary>
    public static async Task<ResultDto<TOut>> PostJsonV2Async<TIn, TOut>(this HttpClient httpClient, string requestUri, TIn value, JsonSerializerOptions options = default, CancellationToken cancellationToken = default)
    {
        try
        {
            using var response = await httpClient.PostAsJsonAsync(requestUri, value, options, cancellationToken);
            if (!response.IsSuccessStatusCode)
            {
                return new ResultDto<TOut>() { Succeeded = false, Errors = response.ReasonPhrase ?? L.Text["服务器响应异常"], StatusCode = response.StatusCode.ToInt32() };
            }
            // A bare TOut is read and then wrapped here, unlike PostJsonAsync, which expects the
            // server to send the envelope.
            var datas = await response.Content.ReadFromJsonAsync<TOut>(cancellationToken);


            // A JSON null body turns into the parse-failure result below. For a non-nullable value
            // type TOut, this check can never be true.
            if (datas is null)
            {
                return new ResultDto<TOut>() { Succeeded = false, Errors = L.Text["解析响应异常"], StatusCode = response.StatusCode.ToInt32() };
            }

            // StatusCode is the actual response code. Errors is left at its default on success.
            return new ResultDto<TOut>() { Succeeded = true, Data = datas, Errors = default, StatusCode = response.StatusCode.ToInt32() };
        }
        catch (HttpRequestException httpRequestException)
        {
            if (httpRequestException.InnerException is SocketException socketException && socketException.ErrorCode is ((int)SocketError.NetworkUnreachable) or ((int)SocketError.ConnectionRefused))
            {
                return new ResultDto<TOut>() { StatusCode = socketException.ErrorCode, Succeeded = false, Errors = L.Text["连接服务失败\r\n1.请检查服务是否已运行\r\n2.请检查服务器防火墙是否已放行\r\n3.请检查客户端配置是否正确\r\n4.请检查本地网络连接状态是否正常"] + "\r\n" + httpRequestException.Message };
            }
            return new ResultDto<TOut>() { StatusCode = 9999, Succeeded = false, Errors = httpRequestException.Message };
        }
        catch (Exception ex)
        {
            return new ResultDto<TOut>() { StatusCode = 9999, Succeeded = false, Errors = ex.Message };
        }
    }

    /// <summary>
    /// 发送自定义请求[无返回值]
    /// </summary>
    public static async Task<ResultDto> PostJsonAsync<TIn>(this HttpClient httpClient, string requestUri, TIn value, JsonSerializerOptions options = default, CancellationToken cancellationToken = default)
    {
        try
        {
            using var response = await httpClient.PostAsJsonAsync(requestUri, value, options, cancellationToken);
            if (!response.IsSuccessStatusCode)
            {
                return new ResultDto() { Succeeded = false, Errors = response.ReasonPhrase ?? L.Text["服务器响应异常"], StatusCode = response.StatusCode.ToInt32() };
            }
            // The non-generic ResultDto envelope is read for endpoints that return no data. Its
            // Succeeded and Errors are passed through unchanged at the return below.
            var datas = await response.Content.ReadFromJsonAsync<ResultDto>(cancellationToken);

            if (datas is null)
            {
                return new ResultDto() { Succeeded = false, Errors = L.Text["解析响应异常"], StatusCode = response.StatusCode.ToInt32() };
            }

            return datas;
        }
        catch (HttpRequestException httpRequestException)
        {
            if (httpRequestException.InnerException is SocketException socketException && socketException.ErrorCode is ((int)SocketError.NetworkUnreachable) or ((int)SocketError.ConnectionRefused))
            {
                // The same connection-failure mapping as the generic overloads applies, so callers
                // see one message format whatever the return type.
                return new ResultDto() { StatusCode = socketException.ErrorCode, Succeeded = false, Errors = L.Text["连接服务失败\r\n1.请检查服务是否已运行\r\n2.请检查服务器防火墙是否已放行\r\n3.请检查客户端配置是否正确\r\n4.请检查本地网络连接状态是否正常"] + "\r\n" + httpRequestException.Message };
            }
            return new ResultDto() { StatusCode = 9999, Succeeded = false, Errors = httpRequestException.Message };
        }
        catch (Exception ex)
        {
            return new ResultDto() { StatusCode = 9999, Succeeded = false, Errors = ex.Message };
        }
    }
}
