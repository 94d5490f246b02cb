using Domain.Model.Entities;

namespace ObdaNo.Domain.Model.Entities;

/// <summary>
/// 系统日志 (audit of entity changes and operations)
/// </summary>
public class SysLog : EntityBase
{
    public string LogType { get; set; }

    public string EntityName { get; set; }

    public int? EntityId { get; set; }

    public string OriginalValues { get; set; }

    public string CurrentValues { get; set; }

    public string Changes { get; set; }

    public string Description { get; set; }

    public string IPAddress { get; set; }

    public string ComputerName { get; set; }
}
