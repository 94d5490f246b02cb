namespace Domain.Shared;

/// <summary>
/// 租户表日志的操作类型
/// </summary>
public enum TableLogType
{
    Insert = 1,
    Update = 2,
    Delete = 3,
}
