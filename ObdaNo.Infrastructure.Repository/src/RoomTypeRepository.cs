/*
 * Repository for RoomType records that adds nothing to the generic base repository; the
 * constructor only hands the unit-of-work manager to the base.
 */
using Domain.IRepository.UnitOfWorks;
using Infrastructure.Repository;
using ObdaNo.Domain.IRepository;
using ObdaNo.Domain.Model.Entities;

namespace ObdaNo.Infrastructure.Repository
{
    public class RoomTypeRepository : BaseRepository<RoomType>, IRoomTypeRepository
    {
        public RoomTypeRepository(IUnitOfWorkManage unitOfWorkManage) : base(unitOfWorkManage)
        {
        }
    }
}
