/*
 * Pairs one operator code with one function ID, so each instance stands for a single permission
 * entry.
 */
namespace ObdaNo.Application.Contracts.Dtos.SysOperatorPower
{
    /// <summary>
    /// 操作员权限Dto
    /// </summary>
    public class OperatorPowerDto
    {
        public OperatorPowerDto(string operatorId, int funcId)
        {
            OperatorID = operatorId;
            FuncID = funcId;
        }

        /// <summary>
        /// Leaves OperatorID null and FuncID 0 until the properties are set.
        /// </summary>
        public OperatorPowerDto()
        {
        }

        /// <summary>
        /// 操作员编码
        /// </summary>
        public string OperatorID { get; set; }

        /// <summary>
        /// 功能ID
        /// </summary>
        public int FuncID { get; set; }
    }
}
