using Domain.Model.Entities;

namespace ObdaNo.Domain.Model.Entities;

/// <summary>
/// A staff member. EmpID is the login key used by logs and reports.
/// </summary>
public class Employees : EntityBase
{
    public string EmpID { get; set; }

    /// <summary>
    /// 姓名
    /// </summary>
    public string EmpName { get; set; }

    /// <summary>
    /// 部门ID
    /// </summary>
    public int? DeptID { get; set; }

    /// <summary>
    /// 密码
    /// </summary>
    public string OptPSW { get; set; }

    /// <summary>
    /// 1操作人，0工程权限
    /// </summary>
    public bool? IsOperator { get; set; }

    public DateTime? AddDatetime { get; set; }

    /// <summary>
    /// 是否不在职。 0，在职(可用)；1，离职(不可用）
    /// </summary>
    public bool? IsLeave { get; set; }

    /// <summary>
    /// 备注
    /// </summary>
    public string Remark { get; set; }

    public string AccessGroupCode { get; set; }

    /// <summary>
    /// 是否在线，1在线，0不在线
    /// </summary>
    public bool? IsOnline { get; set; }

    /// <summary>
    /// 登录的站点ID
    /// </summary>
    public int LastLoginWorkStationId { get; set; }

    /// <summary>
    /// 最后登录时间
    /// </summary>
    public DateTime? LastLoginTime { get; set; }

}
