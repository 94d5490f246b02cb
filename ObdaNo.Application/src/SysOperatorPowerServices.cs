using Application;
using Application.Contracts;
using Application.Contracts.Dtos;
using ObdaNo.Application.Contracts;
using ObdaNo.Application.Contracts.Dtos.SysOperatorPower;
using ObdaNo.Domain.IRepository;
using ObdaNo.Domain.Model.Entities;
using ObdaNo.Domain.Shared;
using Furion.Localization;
using Z.ExtensionMethods.VB;

namespace ObdaNo.Application;

public class SysOperatorPowerServices(ISysOperatorPowerRepository repository,
ICommonServices commonServices) : BaseServices<SysOperatorPower>, ISysOperatorPowerServices
{
    public async Task<ResultDto<global::Domain.Model.PageModel<SysOperatorPower>>> SyncData(int pageIndex,
       int pageSize = 500)
    {
        var datas = await QueryPage(pageIndex: pageIndex, pageSize: pageSize);
        return Success(datas);
    }

    public async Task<ResultDto> CheckPower(OperatorPowerDto? sysOperatorPower)
    {
        if (sysOperatorPower != null && sysOperatorPower.OperatorID.IsNullOrEmpty())
        {
            sysOperatorPower.OperatorID = commonServices.GetUserId();
        }
        if (sysOperatorPower == null || sysOperatorPower.OperatorID.IsNullOrEmpty()
            || sysOperatorPower.FuncID <= 0)
        {
            return Fail(L.Text["对不起，你无此操作权限！"]);
        }
        if (sysOperatorPower.OperatorID.Equals("Admin", StringComparison.OrdinalIgnoreCase))
        {
            return Success();
        }
        var power = await repository.GetPower(sysOperatorPower.OperatorID,
            sysOperatorPower.FuncID);
        // The repository answers a missing or disabled right with an empty row, not null.
        if (power == null || power.Id <= 0)
        {
            return Fail(L.Text["对不起，你无此操作权限！"]);
        }
        return Success();
    }

    public Task<ResultDto> CheckPower(int funcId, string operatorId = "")
    {
        return CheckPower(new OperatorPowerDto(operatorId, funcId));
    }
}
