/*
 * Adds HttpClient helpers that replace default headers, read or write the client's base address
 * through non-public fields, and post JSON with typed deserialization of the reply. Header and
 * base-address changes apply to every later request made through that client.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Reflection;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace Infrastructure.Shared.Extensions;

public static class ExtendHttpClient
{
    public static HttpClient RemoveAddHeader(this HttpClient httpClient, string key, string value)
    {
        // Removing first leaves the header with one value; the value is URL-encoded, so null
        // becomes empty and "a b" becomes "a+b".
        httpClient.DefaultRequestHeaders.Remove(key);
        value = value ?? "";
        string encodeValue = WebUtility.UrlEncode(value);
        httpClient.DefaultRequestHeaders.Add(key, encodeValue);
        return httpClient;
    }

    public static bool IsSetBaseAddress(this HttpClient httpClient)
    {
        // Returns the non-public bool field _operationStarted, or false when that field does not
        // exist.
        var res = httpClient.GetType().GetField("_operationStarted", BindingFlags.Instance | BindingFlags.NonPublic)?.GetValue(httpClient);
        if (res == null)
            return false;
        return (bool)res;
    }

    public static void SetBaseAddress(this HttpClient httpClient, Uri uri)
    {
        // Writes the private field directly, skipping the public setter; nothing happens if the
        // field is absent.
        httpClient.GetType().GetField("_baseAddress", BindingFlags.Instance | BindingFlags.NonPublic)?.SetValue(httpClient, uri);
    }

    public static void SetBaseAddress(this HttpClient httpClient, string uri)
    {
        httpClient.SetBaseAddress(new Uri(uri));
    }

    public static async Task<TResult> PostAsJsonAsync<TValue,TResult>(this HttpClient httpClient, string requestUri, TValue value, JsonSerializerOptions options = null, CancellationToken cancellationToken = default)
    {
        using var content = JsonContent.Create(value, options: options);
        using var response = await httpClient.PostAsync(requestUri, content, cancellationToken);
        // A non-success status throws HttpRequestException before the body is read; the same
        // options serialize the request and deserialize the reply.
        response.EnsureSuccessStatusCode();

        // Read the content from the response and deserialize it
        return await response.Content.ReadFromJsonAsync<TResult>(options, cancellationToken);
    }

    public static async Task<TResult> PostFromJsonAsync<TResult>(this HttpClient httpClient, string requestUri, JsonSerializerOptions options = null, CancellationToken cancellationToken = default)
    {
        // Posts with no body.
        using var response = await httpClient.PostAsync(requestUri, null, cancellationToken);
        response.EnsureSuccessStatusCode();

        // Read the content from the response and deserialize it
        return await response.Content.ReadFromJsonAsync<TResult>(options, cancellationToken);
    }
}
