/*
 * Repository for SysVarDefine records with no members of its own; all data access comes from the
 * generic base repository.
 */
using Domain.IRepository.UnitOfWorks;
using Infrastructure.Repository;
using ObdaNo.Domain.IRepository;
using ObdaNo.Domain.Model.Entities;

namespace ObdaNo.Infrastructure.Repository
{
    public class SysVarDefineRepository : BaseRepository<SysVarDefine>, ISysVarDefineRepository
    {
        public SysVarDefineRepository(IUnitOfWorkManage unitOfWorkManage) : base(unitOfWorkManage)
        {
        }
    }
}
