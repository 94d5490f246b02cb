using Domain.IRepository;
using Domain.IRepository.UnitOfWorks;
using ObdaNo.Domain.IRepository;
using ObdaNo.Domain.Model.Entities;
using Infrastructure.Repository;

namespace ObdaNo.Infrastructure.Repository
{
    /// <summary>
    /// 区域访问仓储
    /// </summary>
    public class AreaInfoRepository : BaseRepository<AreaInfo>, IAreaInfoRepository
    {
        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="unitOfWorkManage"></param>
        public AreaInfoRepository(IUnitOfWorkManage unitOfWorkManage) : base(unitOfWorkManage)
        {
        }
    }
}
