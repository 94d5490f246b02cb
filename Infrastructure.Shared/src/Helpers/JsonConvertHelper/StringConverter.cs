/*
 * Lets a string property accept any scalar JSON token, taking non-string tokens as their raw text,
 * and writes strings normally.
 */
using System.Buffers;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Infrastructure.Shared.Helpers.JsonConvertHelper
{
    public class StringConverter : JsonConverter<string>
    {
        public override string Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            // A number such as 12.50 becomes "12.50" and true becomes "true", keeping the exact
            // source text.
            return reader.TokenType == JsonTokenType.String ? reader.GetString() : GetRawPropertyValue(reader);
        }

        public override void Write(Utf8JsonWriter writer, string value, JsonSerializerOptions options)
        {
            writer.WriteStringValue(value);
        }

        private static string GetRawPropertyValue(Utf8JsonReader jsonReader)
        {
            // A token split across buffer segments has no single span, so its sequence is copied
            // into one array first.
            ReadOnlySpan<byte> bytes = !jsonReader.HasValueSequence
                ? jsonReader.ValueSpan
#pragma warning disable CA1850 // 將 'BuffersExtensions.ToArray<byte>(ReadOnlySequence<byte>)' 取代為 'Buffers.ReadOnlySequence<byte>.ToArray()' 以提升效能
                : jsonReader.ValueSequence.ToArray();
#pragma warning restore CA1850 // 將 'BuffersExtensions.ToArray<byte>(ReadOnlySequence<byte>)' 取代為 'Buffers.ReadOnlySequence<byte>.ToArray()' 以提升效能
            return Encoding.UTF8.GetString(bytes);
        }
    }
}
