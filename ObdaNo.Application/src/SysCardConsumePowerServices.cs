/*
 * Serves SysCardConsumePower rows, which pair an operator id with a type code. SyncData returns
 * one unfiltered page for synchronisation. CheckPower decides whether an operator may use a type
 * code, and GetPowers lists an operator's rows. Both fall back to the current user from
 * ICommonServices when no operator id is given. The check passes for "Admin" in any letter case
 * without a repository lookup; any other operator passes only when the repository returns a row
 * for that operator and type code.
 */
using Application;
using Application.Contracts.Dtos;
using ObdaNo.Application.Contracts;
using ObdaNo.Domain.IRepository;
using ObdaNo.Domain.Model.Entities;
using Furion.Localization;
using Z.ExtensionMethods.VB;

namespace ObdaNo.Application;

public class SysCardConsumePowerServices : BaseServices<SysCardConsumePower>, ISysCardConsumePowerServices
{
    private ISysCardConsumePowerRepository _iRepository;
    private ICommonServices _common;

    public SysCardConsumePowerServices(ISysCardConsumePowerRepository repository, ICommonServices common) : base(repository)
    {
        _iRepository = repository;
        _common = common;
    }

    public async Task<ResultDto<global::Domain.Model.PageModel<SysCardConsumePower>>> SyncData(int pageIndex, int pageSize = 500)
    {
        // No filter is passed, so the page is drawn from all rows; pageSize defaults to 500.
        var model = await QueryPage(null, pageIndex, pageSize, "Id");
        return Success(model);
    }

    /// <summary>
    /// Check用户是否有Power操作的权限
    /// </summary>
    /// <param name="sysCardConsumePower"></param>
    /// <returns></returns>
    public async Task<ResultDto> CheckPower(SysCardConsumePower sysCardConsumePower)
    {
        // Fills a missing operator id from the current user before validation, so callers may omit
        // it.
        if (sysCardConsumePower is not null && sysCardConsumePower.OperatorID.IsNullOrEmpty())
        {
            sysCardConsumePower.OperatorID = _common.GetUserId();
        }

        // A null argument, an operator id still empty after the fallback, or a type code not above
        // zero all fail with the same message.
        if (sysCardConsumePower is null || sysCardConsumePower.OperatorID.IsNullOrEmpty() || sysCardConsumePower.TypeCode <= 0)
        {
            return Fail(L.Text["对不起，你无此计次消费的操作权限！"]);
        }

        if (sysCardConsumePower.OperatorID.Equals("Admin", StringComparison.OrdinalIgnoreCase))
        {
            return Success("");
        }

        // A null result from GetPower means no matching permission row exists.
        if (await _iRepository.GetPower(sysCardConsumePower.OperatorID, sysCardConsumePower.TypeCode) is null)
        {
            return Fail(L.Text["对不起，你无此计次消费的操作权限！"]);
        }

        return Success("");
    }

    /// <summary>
    /// Check用户是否有Power操作的权限
    /// </summary>
    /// <param name="typeCode"></param>
    /// <param name="operatorId"></param>
    /// <returns></returns>
    public async Task<ResultDto> CheckPower(int typeCode, string operatorId = "")
    {
        // The byte cast keeps only the low 8 bits, so 256 becomes 0 and is rejected, while 300
        // becomes 44 and is checked as type 44.
        return await CheckPower(new SysCardConsumePower() { OperatorID = operatorId, TypeCode = (byte)typeCode });
    }

    /// <summary>
    /// 获取用户的所有Power权限
    /// </summary>
    /// <param name="operatorId"></param>
    /// <returns></returns>
    public async Task<ResultDto<List<SysCardConsumePower>>> GetPowers(string operatorId = "")
    {
        // A null or empty id means the current user's own rows are returned.
        if (operatorId.IsNullOrEmpty())
        {
            operatorId = _common.GetUserId();
        }

        var powers = await _iRepository.Query(p => p.OperatorID == operatorId);
        return Success(powers);
    }
}
