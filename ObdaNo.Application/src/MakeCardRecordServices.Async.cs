/*
 * Returns one page of card-making records from the base QueryPage, passing no filter and the field
 * name "Id", and wraps the page in a success result.
 */
#region

using Application.Contracts.Dtos;
using Domain.Model;
using ObdaNo.Domain.Model.Entities;

#endregion

namespace ObdaNo.Application;

public partial class MakeCardRecordServices
{
    /// <summary>
    ///     同步方法
    /// </summary>
    /// <returns></returns>
    public async Task<ResultDto<PageModel<MakeCardRecord>>> SyncData(int pageIndex, int pageSize)
    {
        var result = await QueryPage(null, pageIndex, pageSize, "Id");
        return Success(result);
    }
}
