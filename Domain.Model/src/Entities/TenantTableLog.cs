using Domain.Shared;

namespace Domain.Model.Entities;

/// <summary>
/// 租户表日志服务端推送客户端
/// </summary>
public class TenantTableLog : EntityBase
{
    /// <summary>
    /// One row records one change to one record. TableName, TableKeyName and TableKeyValue together
    /// identify the affected record on the client.
    /// </summary>
    public string TableName { get; set; }

    public string TableKeyName { get; set; }

    /// <summary>
    /// 中心服务器的record key转成string类型的
    /// </summary>
    public string TableKeyValue { get; set; }

    /// <summary>
    /// Action records which kind of change happened.
    /// </summary>
    public TableLogType Action { get; set; }

    /// <summary>
    /// 中心服务器的数据产生时间
    /// </summary>
    public DateTime? CreatedAt { get; set; }
}
