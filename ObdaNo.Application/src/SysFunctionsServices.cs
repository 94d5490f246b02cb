/*
 * Wraps the SysFunctions repository in the shared base service; SyncData returns one page drawn
 * from all rows, 500 by default, wrapped in a success result.
 */
using Application;
using Application.Contracts.Dtos;
using ObdaNo.Application.Contracts;
using ObdaNo.Domain.IRepository;
using ObdaNo.Domain.Model.Entities;

namespace ObdaNo.Application;

public class SysFunctionsServices : BaseServices<SysFunctions>, ISysFunctionsServices
{
    public SysFunctionsServices(ISysFunctionsRepository sysFunctionsRepository)
            : base(sysFunctionsRepository)
    {
    }

    public async Task<ResultDto<global::Domain.Model.PageModel<SysFunctions>>> SyncData(int pageIndex, int pageSize = 500)
    {
        var model = await QueryPage(null, pageIndex, pageSize, "Id");
        return Success(model);
    }
}
