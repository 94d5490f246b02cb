using System.Text.Json;
using System.Text.Json.Serialization;

namespace Infrastructure.Shared.SourceGeneration
{
    /// <summary>
    /// JSON 源生成上下文的基类：派生类用 [JsonSerializable] 列出类型，由生成器实现成员
    /// </summary>
    public abstract class SourceGenerationContext : JsonSerializerContext
    {
        protected SourceGenerationContext(JsonSerializerOptions? options) : base(options)
        {
        }
    }
}
