namespace ObdaNo.Domain.Shared;

/// <summary>
///     卡类型 (CardFamily)
/// </summary>
public enum EnumCardFamily
{
    CF_CPU = 0,
    CF_IC = 1,
    CF_256 = 2,
    CF_T5557 = 3,
    CF_MF1 = 4,
    CF_MF0 = 5
}
