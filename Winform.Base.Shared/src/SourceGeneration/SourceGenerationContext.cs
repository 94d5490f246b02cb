using System.Text.Json.Serialization;

namespace Winform.Base.Shared.SourceGeneration;
[JsonSerializable(typeof(Winform.Base.Shared.Config.UserConfig))]
[JsonSerializable(typeof(Infrastructure.Shared.Models.OpenApplicationReg))]
[JsonSerializable(typeof(AutoUpdaterDotNET.ParseUpdateInfoEventArgs))]
[JsonSerializable(typeof(System.Collections.Generic.Dictionary<string, string>))]
[JsonSerializable(typeof(Winform.Base.Shared.Extensions.ResultDto))]
public partial class SourceGenerationContext : Infrastructure.Shared.SourceGeneration.SourceGenerationContext
{
}
