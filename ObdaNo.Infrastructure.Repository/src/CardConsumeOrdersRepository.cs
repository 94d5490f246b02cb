/*
 * Declares the consume-order repository on top of BaseRepository, exposes it as
 * ICardConsumeOrdersRepository and marks it for Furion's transient dependency registration; its
 * query methods sit in the other partial parts.
 */
using Domain.IRepository.UnitOfWorks;
using ObdaNo.Domain.IRepository;
using ObdaNo.Domain.Model.Dtos;
using ObdaNo.Domain.Model.Dtos.ConsumeServices;
using ObdaNo.Domain.Model.Entities;
using ObdaNo.Domain.Model.Models.QueryReports;
using ObdaNo.Domain.Model.QueryModels.ConsumeServices;
using ObdaNo.Domain.Shared.Extensions;
using ObdaNo.Infrastructure.Repository;
using Furion.DependencyInjection;
using Infrastructure.Repository;
using Infrastructure.Shared.Extensions;

namespace ObdaNo.Infrastructure.Repository;

/// <summary>
/// 卡船工单(显示住房登记单) 仓储实现类
/// </summary>
public partial class CardConsumeOrdersRepository : BaseRepository<CardConsumeOrders>, ICardConsumeOrdersRepository, ITransient, IPrivateDependency
{
    /// <summary>
    /// Hands the unit-of-work manager to BaseRepository; the class itself keeps no further state.
    /// </summary>
    public CardConsumeOrdersRepository(IUnitOfWorkManage unitOfWorkManage) : base(unitOfWorkManage)
    {
    }
}
