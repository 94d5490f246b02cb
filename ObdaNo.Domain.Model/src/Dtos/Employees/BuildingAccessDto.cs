/*
 * Reuses every BuildingDto member unchanged as a building entry in an employee's access lists.
 */
using ObdaNo.Domain.Model.Dtos.Buildings;

namespace ObdaNo.Domain.Model.Dtos.Employees;

public class BuildingAccessDto : BuildingDto
{
}
