using Infrastructure.Shared.Configs;

namespace ObdaNo.Shared.Extensions;

/// <summary>
/// 发卡器信息扩展
/// </summary>
public static class ReaderInfoExtension
{
    /// <summary>
    /// 发卡器是否使用新注册方式：固件主版本 8 及以上 (V8 发卡器) 按安装配置的注册方式，未配置时为新方式；更早的发卡器为旧方式。
    /// 固件版本形如 "X9.1abc"：首字符之后是版本号。
    /// </summary>
    public static bool IsNewRegisterX(this READER_INFO readerInfo)
    {
        var major = new string((readerInfo.appFwVersion ?? "").Skip(1).TakeWhile(char.IsDigit).ToArray());
        if (!int.TryParse(major, out var version) || version < 8)
        {
            return false;
        }
        return SetupConfig.Instance.NewReaderRegisterMode != NewReaderRegisterMode.OldRegisterMode;
    }
}
