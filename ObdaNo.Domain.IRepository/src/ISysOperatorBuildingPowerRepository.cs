using Domain.IRepository;
using ObdaNo.Domain.Model.Entities;

namespace ObdaNo.Domain.IRepository;

public interface ISysOperatorBuildingPowerRepository : IBaseRepository<SysOperatorBuildingPower>
{
    Task<SysOperatorBuildingPower> GetPower(string operatorId, string buildingCode);
}
