namespace ObdaNo.Shared.Messages;

/// <summary>
/// 发卡机更改消息
/// </summary>
public class ReaderChangeMessage
{
    public static ReaderChangeMessage Default { get; } = new();
}

/// <summary>
/// 系统配置更改消息
/// </summary>
public class SystemConfigChangeMessage(SystemConfig systemConfig)
{
    public SystemConfig SystemConfig { get; } = systemConfig;
}

/// <summary>
/// 发卡机注册成功消息
/// </summary>
public class RegReaderSuccessMessage
{
    public static RegReaderSuccessMessage Default { get; } = new();
}

/// <summary>
/// 制作授权卡成功消息
/// </summary>
public class MakeAuthCardSuccessMessage
{
    public static MakeAuthCardSuccessMessage Default { get; } = new();
}
