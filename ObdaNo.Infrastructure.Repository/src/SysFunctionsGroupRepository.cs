/*
 * Repository for SysFunctionsGroup records with no members of its own; all data access comes from
 * the generic base repository through the unit-of-work manager.
 */
using Domain.IRepository.UnitOfWorks;
using Infrastructure.Repository;
using ObdaNo.Domain.IRepository;
using ObdaNo.Domain.Model.Entities;

namespace ObdaNo.Infrastructure.Repository
{
    public class SysFunctionsGroupRepository : BaseRepository<SysFunctionsGroup>, ISysFunctionsGroupRepository
    {
        public SysFunctionsGroupRepository(IUnitOfWorkManage unitOfWorkManage) : base(unitOfWorkManage)
        {
        }
    }
}
