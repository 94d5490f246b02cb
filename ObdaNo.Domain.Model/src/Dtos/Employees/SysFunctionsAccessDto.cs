/*
 * One system function, its id and name, plus its optional group's id and name.
 */
namespace ObdaNo.Domain.Model.Dtos.Employees;

public class SysFunctionsAccessDto : DataGridDto
{
    public byte? GroupID { get; set; }
    public string GroupName { get; set; }
    public int FuncID { get; set; }
    public string FuncName { get; set; }
}
