namespace Domain.Model.Entities;

public class WorkStation : EntityBase
{
    /// <summary>
    /// StationIp is declared non-null, but null! only silences the warning. Nothing sets a value
    /// here.
    /// </summary>
    public string StationIp { get; set; } = null!;

    public WorkStationType StationType { get; set; }

    public string? StationName { get; set; }

    /// <summary>
    /// 客户端可以访问中心服务器,true 客户端可以直连中心,false,客户端通过中心代码端口转发508到该客户端来访问中心
    /// </summary>
    public bool? CanAccessCloudServer { get; set; }

    public bool? IsOnline { get; set; }

    public int? LastLoginEmployeeId { get; set; }

    public DateTime? LastLoginTime { get; set; }
}

/// <summary>
/// The values start at 1, so an unset default of 0 matches neither member.
/// </summary>
public enum WorkStationType
{
    Client = 1,

    Server = 2,

    /// <summary>
    /// 协议端(天车系统)添加的工作站: any station that is not a client (EmployeesServices.OfflineUser)
    /// </summary>
    WorkStation = 3,
    天车系统 = WorkStation,
}
