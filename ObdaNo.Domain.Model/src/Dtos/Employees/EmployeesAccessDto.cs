/*
 * Groups one employee's access by EmpID into three lists: system functions, buildings and card
 * consume types.
 */
namespace ObdaNo.Domain.Model.Dtos.Employees;

public class EmployeesAccessDto
{
    public string EmpID { get; set; }

    public List<SysFunctionsAccessDto> SysFunctionsAccess { get; set; }

    public List<BuildingAccessDto> BuildingAccess { get; set; }

    public List<CardConsumeTypeAccessDto> CardConsumeTypeAccess { get; set; }
}
