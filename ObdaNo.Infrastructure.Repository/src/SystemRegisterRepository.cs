/*
 * Repository for SystemRegister records with no members of its own; the constructor only hands the
 * unit-of-work manager to the generic base repository.
 */
using Domain.IRepository.UnitOfWorks;
using Infrastructure.Repository;
using ObdaNo.Domain.IRepository;
using ObdaNo.Domain.Model.Dtos;
using ObdaNo.Domain.Model.Entities;

namespace ObdaNo.Infrastructure.Repository
{
    public class SystemRegisterRepository : BaseRepository<SystemRegister>, ISystemRegisterRepository
    {
        public SystemRegisterRepository(IUnitOfWorkManage unitOfWorkManage) : base(unitOfWorkManage)
        {
        }
    }
}
