namespace ObdaNo.Application.Contracts.Dtos.Employees
{
    /// <summary>
    /// 员工更新
    /// </summary>
    public class UpdateEmployeesDto
    {
        /// <summary>
        /// Record key used to find the employee row being updated, separate from the EmpID code.
        /// </summary>
        public int Id { get; set; }
        /// <summary>
        /// 员工ID
        /// </summary>
        public string EmpID { get; set; }
        /// <summary>
        /// 员工名
        /// </summary>
        public string EmpName { get; set; }
        /// <summary>
        /// 操作密码
        /// </summary>
        public string OptPSW { get; set; }

        /// <summary>
        /// 是否离职
        /// </summary>
        public bool IsLeave { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string? Remark { get; set; }


        /// <summary>
        /// 复制权限
        /// </summary>
        public string? CopyAccessFromEmpID { get; set; }
    }
}
