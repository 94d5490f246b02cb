namespace Domain.Shared.Const;

/// <summary>
/// 内置入住类型编码（CustomerType.TypeCode）
/// </summary>
public static class CheckInTypeCode
{
    /// <summary>
    /// 散客
    /// </summary>
    public const string Individual_Guest = "Individual_Guest";

    /// <summary>
    /// 团队
    /// </summary>
    public const string Group_Guest = "Group_Guest";
}
