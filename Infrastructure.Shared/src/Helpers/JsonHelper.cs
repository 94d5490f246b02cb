/*
 * Serializes objects to JSON text and parses JSON text back into objects, using System.Text.Json.
 * Every method first gets a fresh options object from GetOptions, so no state is shared between
 * calls and a caller can change its copy safely. The overloads that take a JsonTypeInfo swap the
 * options' resolver for the one that produced that type info; the others resolve types by
 * reflection. The async variants route the text through an in-memory UTF-8 stream, and Clone
 * chains ToJson and ToObject into a copy made by round-tripping through JSON.
 */
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;
using System.Text.Unicode;
using Infrastructure.Shared.Helpers.JsonConvertHelper;

namespace Infrastructure.Shared.Helpers
{
    /// <summary>
    /// JSON序列化和反序列化（AOT必须使用静态编译JSON选项）
    /// </summary>
    /// <exception cref="ArgumentNullException"></exception>
    public static class JsonHelper
    {
        /// <summary>
        /// Resolves T by reflection through the DefaultJsonTypeInfoResolver set in GetOptions.
        /// Invalid JSON throws JsonException, and the input "null" yields null for a reference T.
        /// </summary>
        public static T ToObject<T>(this string json)
        {
            var options = GetOptions();
            T? tModel = JsonSerializer.Deserialize<T>(json, options);
            return tModel ?? default;
        }
        /// <summary>
        /// AOT环境使用序列化静态类型参数，支持动态类型请使用json.ToObject<T>(typeInfo,converter)4个参数重载方法序列化
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="json"></param>
        /// <param name="jsonTypeInfo"></param>
        /// <param name="jsonConverter"></param>
        /// <returns></returns>
        public static T ToObject<T>(this string json, JsonTypeInfo<T> jsonTypeInfo, JsonConverter? jsonConverter = null) where T : class
        {
            var options = GetOptions();
            // Replaces the reflection resolver, so only types known to the resolver behind
            // jsonTypeInfo can be handled with these options.
            options.TypeInfoResolver = jsonTypeInfo.OriginatingResolver;
            if (jsonConverter != null)
            {
                // Appended after StringConverter, and System.Text.Json uses the first converter in
                // the list that can handle a type, so for a type both can handle the earlier one
                // is used.
                options.Converters.Add(jsonConverter);
            }

            var result = JsonSerializer.Deserialize<T>(json, options);
            return result ?? default;
        }
        /// <inheritdoc cref="ToObject{T}(string)"/>
        public static async Task<T> ToObjectAsync<T>(this string json)
        {
            using MemoryStream stream = new(Encoding.UTF8.GetBytes(json));
            var options = GetOptions();
            // The string was encoded to UTF-8 bytes above because DeserializeAsync reads bytes
            // from a stream, not text.
            var result = await JsonSerializer.DeserializeAsync<T>(stream, options);
            return result ?? default;
        }
        /// <inheritdoc cref="ToObject{T}(string,JsonTypeInfo{T},JsonConverter?)"/>
        public static async Task<T> ToObjectAsync<T>(this string json, JsonTypeInfo<T> jsonTypeInfo) where T : class
        {
            var options = GetOptions();
            options.TypeInfoResolver = jsonTypeInfo.OriginatingResolver;
            using MemoryStream stream = new(Encoding.UTF8.GetBytes(json));
            var result = await JsonSerializer.DeserializeAsync<T>(stream, options);
            return result ?? default;
        }

        /// <summary>
        /// 序列化
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="obj">需要序列化的对象</param>
        /// <returns></returns>
        /// <exception cref="ArgumentNullException"></exception>
        /// <exception cref="NotSupportedException"></exception>
        public static string ToJson<T>(this T obj)
        {
            var options = GetOptions();
            return JsonSerializer.Serialize(obj, options);
        }
        /// <inheritdoc cref="ToJson{T}(T)"/>
        public static string ToJson<T>(this T obj, JsonTypeInfo<T> jsonTypeInfo)
        {
            var options = GetOptions();
            options.TypeInfoResolver = jsonTypeInfo.OriginatingResolver;
            return JsonSerializer.Serialize(obj, options);
        }
        /// <inheritdoc cref="ToJson{T}(T)"/>
        public static async Task<string> ToJsonAsync<T>(this T obj)
        {
            using MemoryStream stream = new();
            var options = GetOptions();
            await JsonSerializer.SerializeAsync(stream, obj, options);
            // SerializeAsync leaves the position at the end of the written bytes; without
            // rewinding, the reader would return an empty string.
            stream.Position = 0;
            using StreamReader reader = new(stream);
            return await reader.ReadToEndAsync().ConfigureAwait(false);
        }
        /// <inheritdoc cref="ToJson{T}(T,JsonTypeInfo{T})"/>
        public static async Task<string> ToJsonAsync<T>(this T obj, JsonTypeInfo<T> jsonTypeInfo)
        {
            var options = GetOptions();
            options.TypeInfoResolver = jsonTypeInfo.OriginatingResolver;
            using MemoryStream stream = new();
            await JsonSerializer.SerializeAsync(stream, obj, options);
            stream.Position = 0;
            using StreamReader reader = new(stream);
            return await reader.ReadToEndAsync().ConfigureAwait(false);
        }

        public static T Clone<T>(this T obj)
        {
            // Copies only what the serializer writes and reads back, which is public properties
            // and public fields, and with default options a reference cycle makes serialization
            // throw.
            return obj.ToJson().ToObject<T>();
        }

        public static JsonSerializerOptions GetOptions()
        {
            JsonSerializerOptions options = new()
            {
                Encoder = JavaScriptEncoder.Create([UnicodeRanges.All]),
                NumberHandling = JsonNumberHandling.AllowReadingFromString,
                WriteIndented = true,
                // 包含字段
                IncludeFields = true,
                TypeInfoResolver = new DefaultJsonTypeInfoResolver()
            };

            // Added first, so for any type it can handle it takes precedence over converters added
            // later.
            options.Converters.Add(new StringConverter());
            return options;
        }
    }
}
