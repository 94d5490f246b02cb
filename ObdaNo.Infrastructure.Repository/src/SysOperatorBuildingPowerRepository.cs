/*
 * Looks up one operator's permission row for a building, and otherwise relies on the generic base
 * repository built on the shared unit-of-work manager.
 */
using Domain.IRepository.UnitOfWorks;
using Infrastructure.Repository;
using ObdaNo.Domain.IRepository;
using ObdaNo.Domain.Model.Entities;
using System.Linq;
using System.Threading.Tasks;

namespace ObdaNo.Infrastructure.Repository
{
    public class SysOperatorBuildingPowerRepository : BaseRepository<SysOperatorBuildingPower>, ISysOperatorBuildingPowerRepository
    {
        public SysOperatorBuildingPowerRepository(IUnitOfWorkManage unitOfWorkManage) : base(unitOfWorkManage)
        {
        }

        /// <summary>
        /// The inner join on BuildingCode returns a permission only if its building exists, with no
        /// enabled check. The first match is returned, or null when none exist, despite the
        /// null-forgiving mark.
        /// </summary>
        public async Task<SysOperatorBuildingPower> GetPower(string operatorId, string buildingCode)
        {
            return (await Db.Queryable<SysOperatorBuildingPower>()
                .InnerJoin<Building>((power, building) => power.BuildingCode == building.BuildingCode)
                .Where((power, building) => power.OperatorID == operatorId && power.BuildingCode == buildingCode)
                .ToListAsync()).FirstOrDefault()!;
        }
    }
}
