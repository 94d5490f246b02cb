namespace Infrastructure.Shared.Models
{
    /// <summary>
    /// 语言（区域代码和本地名称）
    /// </summary>
    public record LanguageModel(string Name, string NativeName);
}
