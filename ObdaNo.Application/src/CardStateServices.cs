/*
 * Maintains per-card state rows keyed by CardCode and the return date on make-card records, and
 * hands card-info and lost-card queries to the card-state repository. Writes stamp the acting user
 * from commonServices.GetUserId() and the local time, and query results are wrapped in a success
 * ResultDto. UpdateCardInfo inserts or updates depending on whether a row with the same CardCode
 * already exists. DeleteByCardCode removes a row only when its State is 2 or 4.
 */
using ObdaNo.Application.Contracts;
using ObdaNo.Domain.IRepository;
using ObdaNo.Domain.Model.Dtos.CardStates;
using ObdaNo.Domain.Model.Entities;
using ObdaNo.Domain.Model.Models.CardStates;
using Furion.DependencyInjection;
using Furion.DynamicApiController;
using Furion.Localization;
using System.Linq.Expressions;
using Z.ExtensionMethods.VB;

namespace ObdaNo.Application;

public class CardStateServices : BaseServices<CardState>, ICardStateServices
{
    /// <summary>
    /// Used directly for the card-info and lost-card queries; basic CRUD goes through the base
    /// class, which receives the same instance.
    /// </summary>
    private readonly ICardStateRepository cardStateRepository;
    private readonly IMakeCardRecordRepository makeCardRecordRepository;
    private readonly ICommonServices commonServices;

    public CardStateServices(ICardStateRepository cardStateRepository, IMakeCardRecordRepository makeCardRecordRepository, ICommonServices commonServices)
        : base(cardStateRepository)
    {
        this.cardStateRepository = cardStateRepository;
        this.makeCardRecordRepository = makeCardRecordRepository;
        this.commonServices = commonServices;
    }

    /// <summary>
    /// Returns one page of all card states (null filter) ordered by Id, 500 rows per page unless
    /// pageSize says otherwise.
    /// </summary>
    public async Task<ResultDto<PageModel<CardState>>> SyncData(int pageIndex, int pageSize = 500)
    {
        var pageModel = await QueryPage(null, pageIndex, pageSize, "Id");
        return Success(pageModel);
    }
    public async Task<bool> UpdateCardInfo(CardState cardState)
    {
        // Null input or a missing CardCode is rejected before any lookup, because CardCode is the
        // match key.
        if (cardState.IsNull() || cardState.CardCode.IsNullOrEmpty())
            return false;

        var card = await Single(c => c.CardCode == cardState.CardCode);

        if (card == null)
        {
            card = new CardState()
            {
                CardCode = cardState.CardCode,
                State = cardState.State
            };

            // On insert, LastMakeCardAutoCode is taken from the input only when State is 1;
            // otherwise it stays unset and the next line makes it 0, so State 2 with code 57
            // stores 0.
            if (cardState.State == 1)
                card.LastMakeCardAutoCode = cardState.LastMakeCardAutoCode;

            card.LastMakeCardAutoCode ??= 0;

            card.CreateUser = commonServices.GetUserId();
            card.CreateTime = DateTime.Now;

            // Add reports success as a value greater than zero.
            return await Add(card) > 0;
        }

        // On an existing row State is always overwritten, but LastMakeCardAutoCode is replaced
        // only for State 1, so other states keep the previously stored code.
        card.State = cardState.State;
        if (cardState.State == 1)
            card.LastMakeCardAutoCode = cardState.LastMakeCardAutoCode;

        card.UpdateUser = commonServices.GetUserId();
        card.UpdateTime = DateTime.Now;

        return await Update(card);
    }

    public async Task<bool> UpdateReturnCardDate(int? autoCode)
    {
        // Null and 0 are both treated as no record.
        if (!autoCode.HasValue || autoCode == 0)
            return false;

        var record = await makeCardRecordRepository.Single(m => m.AutoCode == autoCode);
        // A record whose ReturnCardDate is already set is left alone, so the date is written once
        // and later calls return false.
        if (record == null || record.ReturnCardDate.HasValue)
            return false;

        // The record is passed to Tracking before its fields change and is then saved through the
        // same repository.
        makeCardRecordRepository.Tracking(record);

        record.ReturnCardDate = DateTime.Now;
        record.UpdateUser = commonServices.GetUserId();
        record.UpdateTime = DateTime.Now;

        return await makeCardRecordRepository.Update(record);
    }

    public async Task<ResultDto<bool>> DeleteByCardCode(string cardCode)
    {
        var cs = await Single(c => c.CardCode == cardCode);
        if (cs == null)
            return Fail<bool>(L.Text["未找到删除的卡号"]);

        // Any state other than 2 or 4 blocks deletion with a failure result.
        if (cs.State != 2 && cs.State != 4)
            return Fail<bool>(L.Text["只能删除已经挂失的卡"]);

        if (await Delete(cs))
            return Success(true, L.Text["删除成功"]);
        else
            return Fail<bool>(L.Text["删除失败"]);
    }

    public async Task<ResultDto<PagerDto<CardInfoDto>>> GetCardInfo(QueryDto<CardInfoQueryModel> queryDto)
    {
        var result = await cardStateRepository.GetCardInfo(queryDto.QueryModel, queryDto.PaginationModel);
        return Success(result);
    }

    public async Task<ResultDto<CardInfoDto>> GetCardInfoByCardCode(string cardCode)
    {
        var result = await cardStateRepository.GetCardInfoByCardCode(cardCode);
        return Success(result);
    }

    public async Task<ResultDto<List<LostCardInfoDto>>> GetLostCard(QueryDto<LostCardInfoQueryModel> queryDto)
    {
        // Overwrites whatever State the caller supplied, so this method always queries State 1,
        // while GetUnLostCard runs the same repository query with State 2; the caller's query
        // model is changed in place.
        queryDto.QueryModel.State = 1;
        var result = await cardStateRepository.GetLostCard(queryDto.QueryModel, queryDto.PaginationModel);
        return Success(result);
    }

    public async Task<ResultDto<List<LostCardInfoDto>>> GetUnLostCard(QueryDto<LostCardInfoQueryModel> queryDto)
    {
        queryDto.QueryModel.State = 2;
        var result = await cardStateRepository.GetLostCard(queryDto.QueryModel, queryDto.PaginationModel);
        return Success(result);
    }
}
