/*
 * Searches make-card records with optional filters on card type, room name, card code, operator or
 * user, and in-use state, plus a make-card date range, newest AutoCode first, and returns them
 * with an overall count. Each record is left-joined to the CardState row that points back at it as
 * its last record. The join serves only the in-use filter and adds no columns to the result.
 * Paging works the same way as the other list queries: the full list counted in memory when paging
 * is disabled, otherwise one page plus the total.
 */
using ObdaNo.Domain.Model.Dtos;
using ObdaNo.Domain.Model.Models.QueryReports;

namespace ObdaNo.Infrastructure.Repository;

/// <summary>
///     表示开卡记录实体类的仓储实现类。
/// </summary>
public class MakeCardRecordRepository(IUnitOfWorkManage unitOfWorkManage)
    : BaseRepository<MakeCardRecord>(unitOfWorkManage), IMakeCardRecordRepository
{
    /// <summary>
    ///     获取开卡记录
    /// </summary>
    /// <param name="queryModel">查询模型</param>
    /// <param name="paginationModel">分页模型</param>
    public async Task<PagerDto<MakeCardRecord>> GetMakeCardRecord(MakeCardRecordQueryModel queryModel,
        PaginationModel paginationModel)
    {
        // DEFAULT
        queryModel ??= new MakeCardRecordQueryModel();
        paginationModel ??= new PaginationModel();

        // QUERY
        var query = Db.Queryable<MakeCardRecord>()
            .LeftJoin<CardState>((makeCardRecord, cardState) => makeCardRecord.AutoCode == cardState.LastMakeCardAutoCode);

        // WHERE
        if (queryModel is not null)
        {
            if (queryModel.CardTypeCode is > -1)
                query = query.Where((makeCardRecord, cardState) => makeCardRecord.CardTypeCode == queryModel.CardTypeCode);
                
            if(queryModel.RoomName.IsNotEmptyOrNull())
                query = query.Where((makeCardRecord, cardState) => makeCardRecord.RoomName != null && makeCardRecord.RoomName.Contains(queryModel.RoomName));
                
            if(queryModel.CardCode.IsNotEmptyOrNull())
                query = query.Where((makeCardRecord, cardState) => makeCardRecord.CardCode != null && makeCardRecord.CardCode.Contains(queryModel.CardCode));

            // An EmpID of "-1" is treated like an empty value and skips the filter. Otherwise a
            // record passes when Operator or UserID contains the value, and both fields must be
            // non-null.
            if (queryModel.EmpID.IsNotEmptyOrNull() && queryModel.EmpID != "-1")
                query = query.Where((makeCardRecord, cardState) =>
                    makeCardRecord.UserID != null && makeCardRecord.Operator != null &&
                    (makeCardRecord.Operator.Contains(queryModel.EmpID) || makeCardRecord.UserID.Contains(queryModel.EmpID)));

            // StateInUse keeps only records that are the current record of a card whose State is
            // 1. Records with no matching card state have a null State and drop out.
            if(queryModel.StateInUse)
                query = query.Where((makeCardRecord, cardState) => cardState.State == 1);

            // Unlike the optional filters, the date range always applies. EndDate is widened by
            // one day so that the whole end day is included.
            query = query.Where((makeCardRecord, cardState) =>
                queryModel.StartDate <= makeCardRecord.MakeCardDate &&
                makeCardRecord.MakeCardDate < queryModel.EndDate.AddDays(1));
        }

        var queryDto = query.OrderByDescending(makeCardRecord => new { makeCardRecord.AutoCode })
            .Select((makeCardRecord, cardState) => makeCardRecord);


        RefAsync<int> total = 0;

        List<MakeCardRecord> data;
        if (paginationModel.DisablePager)
        {
            data = await queryDto.ToListAsync();
            total = data.Count;
        }
        else
        {
            data = await queryDto.ToPageListAsync(paginationModel.PageNumber, paginationModel.PageSize, total);
        }

        return new PagerDto<MakeCardRecord>
        {
            Rows = total.Value,
            Datas = data
        };
    }
}
