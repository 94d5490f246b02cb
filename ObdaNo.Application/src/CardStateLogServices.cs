using Application;
using Application.Contracts;
using Domain.IRepository;
using Domain.Model;
using ObdaNo.Application.Contracts;
using ObdaNo.Domain.IRepository;
using ObdaNo.Domain.Model.Entities;
using Furion.DependencyInjection;

namespace ObdaNo.Application;

/// <summary>
/// 证卡状态日志
/// </summary>
public class CardStateLogServices : BaseServices<CardStateLog>, ICardStateLogServices
{
    /// <summary>
    ///
    /// </summary>
    /// <param name="cardStateLogRepository"></param>
    public CardStateLogServices(ICardStateLogRepository cardStateLogRepository) : base(cardStateLogRepository)
    {
    }
}
