namespace ObdaNo.Domain.Shared;

/// <summary>
///     用户类型
/// </summary>
public enum UserType
{
    /// <summary>
    ///     普通用户
    /// </summary>
    Generic = 344,

    /// <summary>
    ///     公司用户
    /// </summary>
    FactoryUser = 5752
}
