using Application;
using Application.Contracts;
using Application.Contracts.Dtos;
using ObdaNo.Application.Contracts;
using ObdaNo.Domain.IRepository;
using ObdaNo.Domain.Model.Entities;
using ObdaNo.Domain.Shared;
using Furion.Localization;
using Z.ExtensionMethods.VB;
namespace ObdaNo.Application;

public class SysOperatorBuildingPowerServices(ISysOperatorBuildingPowerRepository repository,
    SystemConfig systemConfig,
        ICommonServices commonServices)
    : BaseServices<SysOperatorBuildingPower>, ISysOperatorBuildingPowerServices
{
    public async Task<ResultDto<global::Domain.Model.PageModel<SysOperatorBuildingPower>>> SyncData(int pageIndex,
           int pageSize = 500)
    {
        var datas = await QueryPage(pageIndex: pageIndex, pageSize: pageSize);
        return Success(datas);
    }


    public async Task<ResultDto> CheckPower(SysOperatorBuildingPower? sysOperatorBuildingPower)
    {
        if (!systemConfig.EnableBuildingPowerOnGuestCard.GetValueOrDefault())
        {
            return Success();
        }
        if (sysOperatorBuildingPower != null && sysOperatorBuildingPower.OperatorID.IsNullOrEmpty())
        {
            sysOperatorBuildingPower.OperatorID = commonServices.GetUserId();
        }
        if (sysOperatorBuildingPower == null || sysOperatorBuildingPower.OperatorID.IsNullOrEmpty()
            || sysOperatorBuildingPower.BuildingCode.IsNullOrEmpty())
        {
            return Fail(L.Text["对不起，你无此楼栋的操作权限！"]);
        }
        if (sysOperatorBuildingPower.OperatorID.Equals("Admin", StringComparison.OrdinalIgnoreCase))
        {
            return Success();
        }
        var power = await repository.GetPower(sysOperatorBuildingPower.OperatorID,
            sysOperatorBuildingPower.BuildingCode);
        if (power == null)
        {
            return Fail(L.Text["对不起，你无此楼栋的操作权限！"]);
        }
        return Success();
    }

    public async Task<ResultDto> CheckPower(string buildingCode, string operatorId = "")
    {
        return await CheckPower(new SysOperatorBuildingPower() { OperatorID = operatorId, BuildingCode = buildingCode });
    }

}
