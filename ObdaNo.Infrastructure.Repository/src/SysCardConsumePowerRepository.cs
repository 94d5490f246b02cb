/*
 * Looks up one operator's permission for a card consume type, and otherwise relies on the generic
 * base repository built on the shared unit-of-work manager.
 */
using Domain.IRepository.UnitOfWorks;
using Infrastructure.Repository;
using ObdaNo.Domain.IRepository;
using ObdaNo.Domain.Model.Entities;
using System.Linq;
using System.Threading.Tasks;

namespace ObdaNo.Infrastructure.Repository
{
    public class SysCardConsumePowerRepository : BaseRepository<SysCardConsumePower>, ISysCardConsumePowerRepository
    {
        public SysCardConsumePowerRepository(IUnitOfWorkManage unitOfWorkManage) : base(unitOfWorkManage)
        {
        }

        /// <summary>
        /// The inner join on TypeCode drops permissions whose consume type is missing or not
        /// enabled. All matches are loaded and the first is returned, so the result is null when
        /// nothing matches, despite the null-forgiving mark.
        /// </summary>
        public async Task<SysCardConsumePower> GetPower(string operatorId, int typeCode)
        {
            return (await Db.Queryable<SysCardConsumePower>()
                .InnerJoin<CardConsumeType>((power, cardConsumeType) => power.TypeCode == cardConsumeType.TypeCode)
                .Where((power, cardConsumeType) => power.OperatorID == operatorId && power.TypeCode == typeCode && cardConsumeType.Enabled == true)
                .ToListAsync()).FirstOrDefault()!;
        }
    }
}
