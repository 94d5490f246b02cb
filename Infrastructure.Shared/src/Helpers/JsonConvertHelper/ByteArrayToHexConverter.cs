/*
 * Serializes a byte array as a JSON hex string via ToHexString and parses it back with the string
 * ToBytes extension.
 */
using Infrastructure.Shared.Extensions;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Infrastructure.Shared.Helpers.JsonConvertHelper;

public class ByteArrayToHexConverter : JsonConverter<byte[]>
{
    public override byte[] Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options) =>
        reader.GetString().ToBytes();

    public override void Write(Utf8JsonWriter writer, byte[] value, JsonSerializerOptions options)
    {
        // Uppercase with no separator; all-zero or empty arrays write "".
        var dataStr = value.ToHexString();
        writer.WriteStringValue(dataStr);
    }
}
