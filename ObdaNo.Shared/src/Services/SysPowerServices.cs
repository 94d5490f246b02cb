/*
 * Asks the server about operator permissions: function, building and consume rights. Each Get
 * method posts a small DTO to its /Api/.../CheckPower endpoint and returns the server's ResultDto
 * unchanged. Each matching Check method awaits that call and reduces it to Succeeded, so any error
 * text is dropped. The operatorID defaults to an empty string and is sent exactly as given, so
 * what an empty id means is left to the server.
 */
using Application.Contracts.Dtos;
using ObdaNo.Application.Contracts.Dtos.SysOperatorPower;
using ObdaNo.Domain.Model.Entities;
using Furion.DependencyInjection;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using WinWpf.Shared.Extensions;

namespace ObdaNo.Shared.Services;

/// <summary>
/// 操作员权限服务
/// </summary>
public class SysPowerServices : ISingleton, IPrivateDependency
{
    private readonly HttpClient _httpClient;
    public SysPowerServices(HttpClient httpClient)
    {
        _httpClient = httpClient;
    }
    /// <summary>
    /// 检查功能权限
    /// </summary>
    /// <param name="funcID"></param>
    /// <param name="operatorID"></param>
    /// <returns></returns>
    public async Task<bool> CheckPower(int funcID,string operatorID="")
    {
        // The answer comes only from Succeeded, so a denial and an unsuccessful request both read
        // as false.
        var powerResult = await GetPower(funcID, operatorID);
        return powerResult.Succeeded;
    }
    /// <summary>
    /// 检查功能权限
    /// </summary>
    /// <returns></returns>
    public async Task<ResultDto> GetPower(int funcID, string operatorID = "")
    {
        // The function id and operator id travel in an OperatorPowerDto. Only the endpoint and the
        // DTO type differ between this and the other two checks.
        var result = await _httpClient.PostJsonAsync<OperatorPowerDto>("/Api/SysOperatorPower/CheckPower", new OperatorPowerDto { OperatorID= operatorID, FuncID = funcID });
        return result;
    }
    /// <summary>
    /// 检查区域权限
    /// </summary>
    /// <param name="buildingCode"></param>
    /// <param name="operatorID"></param>
    /// <returns></returns>
    public async Task<bool> CheckBuildingPower(string buildingCode, string operatorID = "")
    {
        var powerResult = await GetBuildingPower(buildingCode, operatorID);
        return powerResult.Succeeded;
    }
    /// <summary>
    /// 获取区域权限
    /// </summary>
    /// <param name="buildingCode"></param>
    /// <param name="operatorID"></param>
    /// <returns></returns>
    public async Task<ResultDto> GetBuildingPower(string buildingCode, string operatorID = "")
    {
        // The building code is sent inside a SysOperatorBuildingPower entity, not a dedicated DTO.
        var result = await _httpClient.PostJsonAsync("/Api/SysOperatorBuildingPower/CheckPower", new SysOperatorBuildingPower { OperatorID = operatorID, BuildingCode = buildingCode });
        return result;
    }
    /// <summary>
    /// 检查消费权限
    /// </summary>
    /// <returns></returns>
    public async Task<bool> CheckConsumePower(int typeCode, string operatorID = "")
    {
        var powerResult = await GetConsumePower(typeCode, operatorID);
        return powerResult.Succeeded;
    }
    /// <summary>
    /// 检查消费权限
    /// </summary>
    /// <returns></returns>
    public async Task<ResultDto> GetConsumePower(int typeCode, string operatorID = "")
    {
        // typeCode is narrowed to a byte. In the default unchecked context a value such as 300
        // wraps to 44 before it is sent.
        var result = await _httpClient.PostJsonAsync<SysCardConsumePower>("/Api/SysCardConsumePower/CheckPower", new SysCardConsumePower { OperatorID = operatorID, TypeCode = (byte)typeCode });
        return result;
    }
}
