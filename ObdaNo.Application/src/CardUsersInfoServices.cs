/*
 * Reads CardUsersInfo rows: Read fetches one row by id through the base service and wraps the
 * result in a success result without checking it.
 */
using ObdaNo.Application.Contracts;
using ObdaNo.Domain.IRepository;
using ObdaNo.Domain.Model.Entities;
using Furion.DependencyInjection;

namespace ObdaNo.Application;

public class CardUsersInfoServices : BaseServices<CardUsersInfo>, ICardUsersInfoServices
{
    public CardUsersInfoServices(ICardUsersInfoRepository cardUsersInfoRepository) : base(cardUsersInfoRepository)
    {
    }
    public async Task<ResultDto<CardUsersInfo>> Read(int id)
    {
        var generalsCard = await QueryById(id);

        return Success(generalsCard);
    }

}
