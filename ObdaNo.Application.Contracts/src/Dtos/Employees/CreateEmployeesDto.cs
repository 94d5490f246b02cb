namespace ObdaNo.Application.Contracts.Dtos.Employees
{
    /// <summary>
    /// 员工新增
    /// </summary>
    public class CreateEmployeesDto
    {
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
        /// 备注
        /// </summary>
        public string? Remark { get; set; }


        /// <summary>
        /// 复制权限
        /// </summary>
        public string? CopyAccessFromEmpID { get; set; }
    }
}
