/*
 * Looks up one operator's permission for a function and never returns null: a missing or disabled
 * function yields an empty SysOperatorPower instead.
 */
using Domain.IRepository.UnitOfWorks;
using Infrastructure.Repository;
using ObdaNo.Domain.IRepository;
using ObdaNo.Domain.Model.Entities;
using System.Linq;
using System.Threading.Tasks;

namespace ObdaNo.Infrastructure.Repository
{
    public class SysOperatorPowerRepository : BaseRepository<SysOperatorPower>, ISysOperatorPowerRepository
    {
        public SysOperatorPowerRepository(IUnitOfWorkManage unitOfWorkManage) : base(unitOfWorkManage)
        {
        }

        public async Task<SysOperatorPower> GetPower(string operatorId, int funcId)
        {
            // The inner join on FuncID drops permissions whose function is missing or not enabled,
            // and the first match is taken.
            var power = (await Db.Queryable<SysOperatorPower>()
                .InnerJoin<SysFunctions>((power, sysFunctions) => power.FuncID == sysFunctions.FuncID)
                .Where((power, sysFunctions) => power.OperatorID == operatorId && power.FuncID == funcId && sysFunctions.Enabled == true)
                .ToListAsync())?.FirstOrDefault()!;
            // Callers always get an object, so they can read its fields without a null check.
            if (power is null)
            {
                power = new SysOperatorPower();
            }
            return power;
        }
    }
}
