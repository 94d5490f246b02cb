/*
 * Stores a uint as a hex string with its bytes in reversed order, converting in both directions
 * through the string ToBytes, ToReverse and ToHexString extensions.
 */
using Infrastructure.Shared.Extensions;
using System;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Infrastructure.Shared.Helpers.JsonConvertHelper;

public class UintToHexReverseConverter : JsonConverter<uint>
{
    public override uint Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        return Convert.ToUInt32(reader.
            GetString().
            ToBytes().
            ToReverse().
            ToHexString(), 16);
    }

    public override void Write(Utf8JsonWriter writer, uint value, JsonSerializerOptions options)
    {
        // Convert.ToString gives lowercase hex without leading zeros, so 0x1234 gives "1234".
        var hex = Convert.ToString(value, 16);
        hex = hex
            .ToBytes()
            .ToReverse()
            .ToHexString();
        // Keeps an even number of digits.
        if (hex.Length % 2 != 0)
            hex = "0" + hex;
        writer.WriteStringValue(hex);
    }
}
