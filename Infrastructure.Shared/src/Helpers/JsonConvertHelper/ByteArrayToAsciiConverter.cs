/*
 * Serializes a byte array as a JSON ASCII string and reads it back.
 */
using Infrastructure.Shared.Extensions;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Infrastructure.Shared.Helpers.JsonConvertHelper;

public class ByteArrayToAsciiConverter : JsonConverter<byte[]>
{
    public override byte[] Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        var dataStr = reader.GetString();
        // A null JSON string gives an empty array; non-ASCII characters become '?'.
        return System.Text.Encoding.ASCII.GetBytes(dataStr ?? "");
    }

    public override void Write(Utf8JsonWriter writer, byte[] value, JsonSerializerOptions options)
    {
        // Trailing NULs are trimmed, so [0x41,0,0] writes "A" and reads back as [0x41].
        var dataStr = value.ToAsciiString();
        writer.WriteStringValue(dataStr);
    }
}
