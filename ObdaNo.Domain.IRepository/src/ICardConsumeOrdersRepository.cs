using Domain.IRepository;
using Domain.Model;
using ObdaNo.Domain.Model.Dtos;
using ObdaNo.Domain.Model.Dtos.ConsumeServices;
using ObdaNo.Domain.Model.Entities;
using ObdaNo.Domain.Model.Models.QueryReports;
using ObdaNo.Domain.Model.QueryModels.ConsumeServices;

namespace ObdaNo.Domain.IRepository;

/// <summary>
/// 计次消费单仓储接口
/// </summary>
public interface ICardConsumeOrdersRepository : IBaseRepository<CardConsumeOrders>
{
    Task<PagerDto<ConsumeRecordDto>> GetConsumeRecord(ConsumeRecordQueryModel queryModel, PaginationModel paginationModel);

    Task<List<MakeCardRecord>> GetCheckedInConsumeOrder(MakeCardRecordQueryModel queryModel);

    Task<List<ConsumeRecordDto>> GetCheckedInConsumeRecord(CardConsumeType cardConsumeType);

    /// <summary>
    /// 在住卡片某消费类型的次数汇总
    /// </summary>
    Task<ConsumeOrderDetailSummaryDto> GetCheckedInConsumeOrderDetailSummary(CardConsumeType cardConsumeType);

    Task<List<ConsumeOrderDetailDto>> GetConsumeOrderDetailByCard(CardState cardState);

    Task<List<CardConsumeOrders>> GetConsumeOrderDetailByOrderNo(int orderNo);

    Task<List<CardConsumeRecords>> GetTodayConsumeRecord(ConsumeOrderDetailDto consumeOrderDetail);
}
