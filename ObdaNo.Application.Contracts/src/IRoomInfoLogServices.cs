using Application.Contracts;
using ObdaNo.Domain.Model.Entities;

namespace ObdaNo.Application.Contracts
{
    /// <summary>
    /// 房间日志服务
    /// </summary>
    public interface IRoomInfoLogServices : IBaseServices<RoomInfoLog>
    {
    }
}
