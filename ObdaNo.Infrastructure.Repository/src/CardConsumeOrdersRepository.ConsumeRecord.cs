/*
 * Builds a filtered, paged list of card consumption records for cards whose make-card record has
 * CardTypeCode 1. The query joins each make-card record to its consume orders, to the consume type
 * and to the individual consume records. Optional text and type filters are added only when
 * supplied, and a date window is always applied. The result is ordered newest record first,
 * projected to ConsumeRecordDto and returned with a total row count.
 */
using Domain.Model;
using ObdaNo.Domain.Model.Dtos;
using ObdaNo.Domain.Model.Dtos.ConsumeServices;
using ObdaNo.Domain.Model.Entities;
using ObdaNo.Domain.Model.Models.QueryReports;
using ObdaNo.Domain.Model.QueryModels.ConsumeServices;
using ObdaNo.Domain.Shared.Extensions;
using Infrastructure.Shared.Extensions;
using SqlSugar;

namespace ObdaNo.Infrastructure.Repository;

/// <summary>
/// 卡船工单(显示住房登记单) 仓储实现类
/// </summary>
public partial class CardConsumeOrdersRepository
{
    /// <summary>
    /// 获取消费记录
    /// </summary>
    public async Task<PagerDto<ConsumeRecordDto>> GetConsumeRecord(ConsumeRecordQueryModel queryModel, PaginationModel paginationModel)
    {
        // Null arguments are replaced with default models, so the optional filters below are
        // skipped while the date window still reads the default StartDate and EndDate.
        queryModel ??= new ConsumeRecordQueryModel();
        paginationModel ??= new PaginationModel();
        // All joins are inner joins, so a record appears only when its make-card record, order,
        // consume type and consume record all match; an order whose TypeCode has no
        // CardConsumeType row is dropped.
        var sugarQueryable = Db.Queryable<MakeCardRecord>()
            .InnerJoin<CardConsumeOrders>((MakeCardRecord, CardConsumeOrders) => MakeCardRecord.AutoCode == CardConsumeOrders.AutoCode)
            .InnerJoin<CardConsumeType>((MakeCardRecord, CardConsumeOrders, CardConsumeType) => CardConsumeOrders.TypeCode == CardConsumeType.TypeCode)
            .InnerJoin<CardConsumeRecords>((MakeCardRecord, CardConsumeOrders, CardConsumeType, CardConsumeRecords) => CardConsumeOrders.AutoCode == CardConsumeRecords.AutoCode && CardConsumeOrders.TypeCode == CardConsumeRecords.TypeCode)
            .Where((MakeCardRecord, CardConsumeOrders, CardConsumeType, CardConsumeRecords) => MakeCardRecord.CardTypeCode == 1);
        if (queryModel != null)
        {
            // A TypeCode of zero or less means no type filter, so every consume type is returned.
            if (queryModel.TypeCode > 0)
            {
                sugarQueryable = sugarQueryable.Where((MakeCardRecord, CardConsumeOrders, CardConsumeType, CardConsumeRecords) => (int)CardConsumeOrders.TypeCode == queryModel.TypeCode);
            }
        }
        // When UserName is null, the ?. call yields null and the == true test fails, so the filter
        // is skipped; the same pattern guards CardCode and RoomName below. Each of these filters
        // is a substring match, not an exact match.
        if (queryModel.UserName?.IsNotEmptyOrNull() == true)
        {
            sugarQueryable = sugarQueryable.Where((MakeCardRecord, CardConsumeOrders, CardConsumeType, CardConsumeRecords) => MakeCardRecord.UserName != null && MakeCardRecord.UserName.Contains(queryModel.UserName));
        }
        if (queryModel.CardCode?.IsNotEmptyOrNull() == true)
        {
            sugarQueryable = sugarQueryable.Where((MakeCardRecord, CardConsumeOrders, CardConsumeType, CardConsumeRecords) => MakeCardRecord.CardCode != null && MakeCardRecord.CardCode.Contains(queryModel.CardCode));
        }
        if (queryModel.RoomName?.IsNotEmptyOrNull() == true)
        {
            sugarQueryable = sugarQueryable.Where((MakeCardRecord, CardConsumeOrders, CardConsumeType, CardConsumeRecords) => MakeCardRecord.RoomName != null && MakeCardRecord.RoomName.Contains(queryModel.RoomName!));
        }
        // The upper bound is exclusive at EndDate plus one day, so an EndDate at midnight takes in
        // the whole of that day, while an EndDate at noon reaches noon of the next day.
        sugarQueryable = sugarQueryable.Where((MakeCardRecord, CardConsumeOrders, CardConsumeType, CardConsumeRecords) => queryModel.StartDate <= CardConsumeRecords.ConsumeDateTime && CardConsumeRecords.ConsumeDateTime < queryModel.EndDate.AddDays(1));
        // Sorting by the consume record Id, descending, puts the most recently inserted records
        // first before paging cuts the list.
        var sugarQueryable1 = sugarQueryable.OrderByDescending((MakeCardRecord, CardConsumeOrders, CardConsumeType, CardConsumeRecords) => new
        {
            CardConsumeRecords.Id
        }).Select((MakeCardRecord, CardConsumeOrders, CardConsumeType, CardConsumeRecords) => new ConsumeRecordDto
        {
            AutoCode = CardConsumeOrders.AutoCode,
            TypeCode = CardConsumeOrders.TypeCode,
            ConsumeName = CardConsumeType.ConsumeName,
            SeqNo = CardConsumeRecords.SeqNo,
            ConsumeCount = CardConsumeRecords.ConsumeCount,
            ConsumeDateTime = CardConsumeRecords.ConsumeDateTime,
            Operator = CardConsumeRecords.Operator,
            WorkStation = CardConsumeRecords.WorkStation,
            CardCode = MakeCardRecord.CardCode,
            UserName = MakeCardRecord.UserName,
            RoomName = MakeCardRecord.RoomName
        });
        // RefAsync lets ToPageListAsync write the count of all matching rows, not just the rows on
        // the page, back into total.
        RefAsync<int> total = 0;
        List<ConsumeRecordDto> consumePaginationResult;
        // With paging disabled, every matching row is loaded and the total is simply the list
        // length.
        if (paginationModel.DisablePager)
        {
            consumePaginationResult = await sugarQueryable1.ToListAsync();
            total = consumePaginationResult.Count;
        }
        else
        {
            consumePaginationResult = await sugarQueryable1.ToPageListAsync(paginationModel.PageNumber, paginationModel.PageSize, total);
        }
        return new PagerDto<ConsumeRecordDto>
        {
            Rows = total.Value,
            Datas = consumePaginationResult
        };
    }
}
