/*
 * Reads and writes a string-to-string dictionary as a flat JSON object.
 */
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Infrastructure.Shared.Helpers.JsonConvertHelper;

public class DictionaryStringString : JsonConverter<Dictionary<string, string>>
{
    public override Dictionary<string, string> Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        var value = new Dictionary<string, string>();
        // The reader must start on the object's opening token; anything else throws.
        if (reader.TokenType != JsonTokenType.StartObject)
            throw new JsonException("Expected StartObject token");

        while (reader.Read())
        {
            if (reader.TokenType == JsonTokenType.EndObject)
                break;

            if (reader.TokenType != JsonTokenType.PropertyName)
                throw new JsonException("Expected PropertyName token");

            var key = reader.GetString();
            // Only string values are kept; a number, boolean or null value is skipped along with
            // its key.
            if (!reader.Read() || reader.TokenType != JsonTokenType.String) continue;
            var stringValue = reader.GetString();
            // A repeated key throws from Dictionary.Add.
            value.Add(key, stringValue);
        }

        return value;
    }

    public override void Write(Utf8JsonWriter writer, Dictionary<string, string> value, JsonSerializerOptions options)
    {
        writer.WriteStartObject();
        foreach (var kv in value)
            writer.WriteString(kv.Key, kv.Value);
        writer.WriteEndObject();
    }
}
