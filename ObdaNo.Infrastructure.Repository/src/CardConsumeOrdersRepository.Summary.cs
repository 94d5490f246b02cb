using ObdaNo.Domain.Model.Dtos.ConsumeServices;

namespace ObdaNo.Infrastructure.Repository;

public partial class CardConsumeOrdersRepository
{
    /// <summary>
    /// 获取在住卡片(State 1, CardTypeCode 1)某消费类型的次数汇总:预买次数、已消费次数、剩余次数
    /// </summary>
    /// <param name="cardConsumeType">消费类型</param>
    /// <returns></returns>
    public async Task<ConsumeOrderDetailSummaryDto> GetCheckedInConsumeOrderDetailSummary(CardConsumeType cardConsumeType)
    {
        var orders = await Db.Queryable<CardState>()
            .InnerJoin<MakeCardRecord>((CardState, MakeCardRecord) => CardState.LastMakeCardAutoCode == MakeCardRecord.AutoCode)
            .InnerJoin<CardConsumeOrders>((CardState, MakeCardRecord, CardConsumeOrders) => MakeCardRecord.AutoCode == CardConsumeOrders.AutoCode)
            .Where((CardState, MakeCardRecord, CardConsumeOrders) => CardState.State == 1 && MakeCardRecord.CardTypeCode == 1 && CardConsumeOrders.TypeCode == cardConsumeType.TypeCode)
            .Select((CardState, MakeCardRecord, CardConsumeOrders) => CardConsumeOrders)
            .ToListAsync();

        // Each use takes one from LeftTimes, so what was used is ordered minus left.
        var orderTimes = orders.Sum(o => o.OrderTimes ?? 0);
        var leftTimes = orders.Sum(o => o.LeftTimes ?? 0);
        return new ConsumeOrderDetailSummaryDto
        {
            TypeCode = cardConsumeType.TypeCode,
            OrderTimes = orderTimes,
            ConsumeTimes = orderTimes - leftTimes,
            LeftTimes = leftTimes
        };
    }
}
