using Application.Contracts;
using ObdaNo.Domain.Model.Entities;

namespace ObdaNo.Application.Contracts
{
    /// <summary>
    /// 证卡状态日志服务
    /// </summary>
    public interface ICardStateLogServices : IBaseServices<CardStateLog>
    {
    }
}
