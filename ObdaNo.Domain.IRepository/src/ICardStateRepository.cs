using Domain.IRepository;
using Domain.Model;
using ObdaNo.Domain.Model.Dtos;
using ObdaNo.Domain.Model.Dtos.CardStates;
using ObdaNo.Domain.Model.Entities;
using ObdaNo.Domain.Model.Models.CardStates;

namespace ObdaNo.Domain.IRepository;

public interface ICardStateRepository : IBaseRepository<CardState>
{
    Task<PagerDto<CardInfoDto>> GetCardInfo(CardInfoQueryModel queryModel, PaginationModel paginationModel);

    Task<CardInfoDto> GetCardInfoByCardCode(string cardCode);

    Task<List<LostCardInfoDto>> GetLostCard(LostCardInfoQueryModel queryModel, PaginationModel paginationModel);
}
