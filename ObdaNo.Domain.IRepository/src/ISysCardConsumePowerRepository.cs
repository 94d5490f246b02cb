using Domain.IRepository;
using ObdaNo.Domain.Model.Entities;

namespace ObdaNo.Domain.IRepository;

public interface ISysCardConsumePowerRepository : IBaseRepository<SysCardConsumePower>
{
    Task<SysCardConsumePower> GetPower(string operatorId, int typeCode);
}
