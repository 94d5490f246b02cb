/*
 * Gives access to PaperType entities through BaseRepository and the supplied unit-of-work manager,
 * adding no queries of its own.
 */
using Domain.IRepository.UnitOfWorks;
using ObdaNo.Domain.IRepository;
using ObdaNo.Domain.Model;
using ObdaNo.Domain.Model.Entities;
using Furion.DependencyInjection;
using Infrastructure.Repository;

namespace ObdaNo.Infrastructure.Repository
{
    public class PaperTypeRepository : BaseRepository<PaperType>,
        IPaperTypeRepository
    {
        public PaperTypeRepository(IUnitOfWorkManage unitOfWorkManage) : base(unitOfWorkManage)
        {
        }
    }
}
