using ObdaNo.Application.Contracts;
using ObdaNo.Domain.IRepository;
using ObdaNo.Domain.Model.Entities;
using Furion.DependencyInjection;
using Furion.DynamicApiController;

namespace ObdaNo.Application
{
    /// <summary>
    /// 房间日志服务类。
    /// </summary>
    /// <remarks>
    /// 构造函数，初始化房间日志服务类。
    /// </remarks>
    /// <param name="roomInfoLogRepository">房间日志仓库接口。</param>
    public class RoomInfoLogServices(IRoomInfoLogRepository roomInfoLogRepository) : BaseServices<RoomInfoLog>(roomInfoLogRepository),
        IRoomInfoLogServices
    {
    }
}
