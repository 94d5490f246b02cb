/*
 * Holds an employee's ID, name and optional department number, all set through its only
 * constructor.
 */
namespace ObdaNo.Application.Contracts.Dtos.Employees
{
    public class EmployeesDto
    {
        /// <summary>
        /// Takes the name before the ID, the reverse of the property order.
        /// </summary>
        public EmployeesDto(string empName, string empId, int? deptId)
        {
            EmpID = empId;
            EmpName = empName;
            DeptID = deptId;
        }

        public string EmpID { get; set; }

        public string EmpName { get; set; }

        public int? DeptID { get; set; }
    }
}
