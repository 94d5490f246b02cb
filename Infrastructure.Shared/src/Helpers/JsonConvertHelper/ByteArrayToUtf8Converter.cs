/*
 * Serializes a byte array as JSON UTF-8 text and encodes it back to bytes.
 */
using Infrastructure.Shared.Extensions;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Infrastructure.Shared.Helpers.JsonConvertHelper;

public class ByteArrayToUtf8Converter : JsonConverter<byte[]>
{
    public override byte[] Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        var dataStr = reader.GetString();
        // A null JSON string gives an empty array.
        return System.Text.Encoding.UTF8.GetBytes(dataStr ?? "");
    }

    public override void Write(Utf8JsonWriter writer, byte[] value, JsonSerializerOptions options)
    {
        // All-zero arrays write "" and trailing NULs are trimmed, so the array length does not
        // survive a round trip.
        var dataStr = value.ToUtf8String();
        writer.WriteStringValue(dataStr);
    }
}
