using Domain.IRepository;
using ObdaNo.Domain.Model.Entities;

namespace ObdaNo.Domain.IRepository;

public interface ISysOperatorPowerRepository : IBaseRepository<SysOperatorPower>
{
    /// <summary>
    /// 操作员对某功能的权限;没有时返回空对象
    /// </summary>
    Task<SysOperatorPower> GetPower(string operatorId, int funcId);
}
