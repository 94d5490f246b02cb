namespace ObdaNo.Domain.Model.Dtos.SysLogs;

/// <summary>
/// 系统日志行 (client grid): the SysLog columns with a check box.
/// </summary>
public class SysLogDto : DataGridDto
{
    public int Id { get; set; }

    public string LogType { get; set; }

    public string EntityName { get; set; }

    public int? EntityId { get; set; }

    public string OriginalValues { get; set; }

    public string CurrentValues { get; set; }

    public string Changes { get; set; }

    public string Description { get; set; }

    public string IPAddress { get; set; }

    public string ComputerName { get; set; }

    public string CreateUser { get; set; }

    public DateTime? CreateTime { get; set; }
}
