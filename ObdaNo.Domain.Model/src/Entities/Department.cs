/*
 * Department row with an integer ID, a name, a remark and a nullable PDeptID.
 */
using Domain.Model.Entities;

namespace ObdaNo.Domain.Model.Entities;

public class Department : EntityBase
{
    public int DeptID { get; set; }

    public string DeptName { get; set; }

    public string Remark { get; set; }

    public int? PDeptID { get; set; }

}
