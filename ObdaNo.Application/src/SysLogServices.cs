/*
 * Stores and pages SysLog rows and serves as the audit trail. Each Audit method builds a SysLog
 * whose LogType is "service.method". It fills in the entity name, id and JSON snapshots as the
 * action requires and tags Description with the action name. It then hands the row to AddSysLog.
 * AddSysLog stamps the caller's IP, computer name, user id and local time, then inserts the row.
 * Any exception thrown while stamping or inserting is written to Serilog and not passed on, so a
 * failed audit insert does not fail the calling operation.
 */
using Application;
using Application.Contracts.Dtos;
using Domain.Model;
using ObdaNo.Application.Contracts;
using ObdaNo.Domain.IRepository;
using ObdaNo.Domain.Model.Dtos;
using ObdaNo.Domain.Model.Entities;
using ObdaNo.Domain.Model.Models.SysLogs;
using Furion.Localization;
using Infrastructure.Shared.Helpers;
using Serilog;

namespace ObdaNo.Application;

public class SysLogServices : BaseServices<SysLog>, ISysLogServices
{
    private ISysLogRepository _iRepository;
    private ICommonServices _commonServices;

    public SysLogServices(ISysLogRepository repository, ICommonServices commonServices) : base(repository)
    {
        _iRepository = repository;
        _commonServices = commonServices;
    }

    /// <summary>
    /// 分页获取列表记录
    /// </summary>
    /// <param name="queryDto"></param>
    /// <returns></returns>
    public async Task<ResultDto<PagerDto<SysLog>>> GetByPager(QueryDto<SysLogQueryModel> queryDto)
    {
        // queryDto must not be null; its QueryModel and PaginationModel are passed to the
        // repository unchanged, and the repository does both filtering and paging.
        var result = await _iRepository.GetByPager(queryDto.QueryModel, queryDto.PaginationModel);

        return Success(result);
    }

    /// <summary>
    /// 删除选择的系统日志记录
    /// </summary>
    /// <param name="delList"></param>
    /// <returns></returns>
    public async Task<ResultDto<string>> DeleteSelect(List<int> delList)
    {
        // Ids are deleted one at a time, each awaited. A throw partway leaves the earlier ids
        // deleted and skips the later ones. An empty list still returns success.
        foreach (var id in delList)
        {
            await DeleteById(id);
        }
        return Success("", L.Text["删除成功"].ToString());
    }

    /// <summary>
    /// 插入系统日志表
    /// </summary>
    /// <param name="sysLog"></param>
    public async Task AddSysLog(SysLog sysLog)
    {
        try
        {
            // These fields are overwritten here, so any IP, computer name, creator or time set by
            // the caller is discarded.
            sysLog.IPAddress = _commonServices.GetRemoteIpAddress();
            sysLog.ComputerName = _commonServices.GetUserComputerName();
            sysLog.CreateUser = _commonServices.GetUserId();
            // Local server time, not UTC.
            sysLog.CreateTime = DateTime.Now;

            await Add(sysLog);

        }
        catch (Exception ex)
        {
            // The exception text and the log entry as JSON go to Serilog instead of to the caller.
            Log.Error("AddSysLog:" + ex + Environment.NewLine + sysLog.ToJson());
        }
    }

    /// <summary>
    /// 记录添加实体的审计日志
    /// 调用此方法时，需要传入实体对象 eg. AuditService.AuditAdd("UserServices", currentValues);
    /// </summary>
    /// <param name="serviceName"></param> 记录发起操作的服务或控制器名称
    /// <param name="methodName"></param> 记录操作发起的方法名
    /// <param name="currentValues"></param> 被操作的实体对象
    /// <returns></returns>
    public async Task AuditAdd<T>(string serviceName, T currentValues, [System.Runtime.CompilerServices.CallerMemberName] string methodName = "")
        where T : global::Domain.Model.Entities.EntityBase
    {
        // The compiler fills methodName with the caller's member name, so a call from Create with
        // "UserServices" gives LogType "UserServices.Create".
        var sysLog = new SysLog()
        {
            LogType = $"{serviceName}.{methodName}",
            EntityName = currentValues?.ToString(),
            EntityId = currentValues?.Id,
            CurrentValues = currentValues?.ToJson(),
            Description = "AuditAdd",
        };

        await AddSysLog(sysLog);

    }

    /// <summary>
    /// 记录更新实体的审计日志
    /// 调用此方法时，需要传入原实体对象 和 现实体对象 eg. AuditService.AuditUpdate("UserServices", originalValues, currentValues);
    /// </summary>
    /// <param name="serviceName"></param>
    /// <param name="originalValues"></param>
    /// <param name="currentValues"></param>
    /// <returns></returns>
    public async Task AuditUpdate<T>(string serviceName, T originalValues, T currentValues, [System.Runtime.CompilerServices.CallerMemberName] string methodName = "")
        where T : global::Domain.Model.Entities.EntityBase
    {
        // Name and id come from the new values; both snapshots are stored so the before and after
        // states can be compared.
        var sysLog = new SysLog()
        {
            LogType = $"{serviceName}.{methodName}",
            EntityName = currentValues?.ToString(),
            EntityId = currentValues?.Id,
            OriginalValues = originalValues?.ToJson(),
            CurrentValues = currentValues?.ToJson(),
            Description = "AuditUpdate",
        };

        await AddSysLog(sysLog);

    }

    /// <summary>
    /// 记录删除实体的审计日志
    /// 调用此方法时，需要传入原实体对象 eg. AuditService.AuditDelete("UserServices", originalValues);
    /// </summary>
    /// <param name="serviceName"></param>
    /// <param name="originalValues"></param>
    /// <returns></returns>
    public async Task AuditDelete<T>(string serviceName, T originalValues, [System.Runtime.CompilerServices.CallerMemberName] string methodName = "")
        where T : global::Domain.Model.Entities.EntityBase
    {
        // Only OriginalValues is filled; CurrentValues stays unset.
        var sysLog = new SysLog()
        {
            LogType = $"{serviceName}.{methodName}",
            EntityName = originalValues?.ToString(),
            EntityId = originalValues?.Id,
            OriginalValues = originalValues?.ToJson(),
            Description = "AuditDelete",
        };

        await AddSysLog(sysLog);

    }

    /// <summary>
    /// 记录操作异常的日志
    /// </summary>
    /// <param name="serviceName"></param>
    /// <param name="currentValues"></param>
    /// <param name="exception"></param>
    /// <returns></returns>
    public async Task AuditException<T>(string serviceName, T currentValues, Exception exception, string methodName = "")
        where T : global::Domain.Model.Entities.EntityBase
    {
        // methodName has no CallerMemberName here, so unless it is passed, LogType ends in a dot,
        // e.g. "UserServices.".
        var sysLog = new SysLog()
        {
            LogType = $"{serviceName}.{methodName}",
            EntityName = currentValues?.ToString(),
            EntityId = currentValues?.Id,
            CurrentValues = currentValues?.ToJson(),
            Changes = exception?.ToString(),
            Description = "AuditException",
        };

        await AddSysLog(sysLog);

    }

    /// <summary>
    /// 记录操作失败的日志
    /// </summary>
    /// <param name="serviceName"></param>
    /// <param name="currentValues"></param>
    /// <param name="failMsg"></param>
    /// <returns></returns>
    public async Task AuditFail<T>(string serviceName, T currentValues, string failMsg, string methodName = "")
        where T : global::Domain.Model.Entities.EntityBase
    {
        // As in AuditException, methodName must be passed explicitly; the failure message is
        // stored in Changes.
        var sysLog = new SysLog()
        {
            LogType = $"{serviceName}.{methodName}",
            EntityName = currentValues?.ToString(),
            EntityId = currentValues?.Id,
            CurrentValues = currentValues?.ToJson(),
            Changes = failMsg,
            Description = "AuditFail",
        };

        await AddSysLog(sysLog);

    }

    /// <summary>
    /// 记录其他的审计日志
    /// </summary>
    /// <param name="serviceName"></param>
    /// <param name="changes"></param>
    /// <returns></returns>
    public async Task AuditOther(string serviceName, string changes, string description = null,
        [System.Runtime.CompilerServices.CallerMemberName] string methodName = "")
    {
        // No entity fields are set. When description is null, the method name is used, so a call
        // from Sync with no description stores "Sync".
        var sysLog = new SysLog()
        {
            LogType = $"{serviceName}.{methodName}",
            Changes = changes,
            Description = description ?? methodName,
        };

        await AddSysLog(sysLog);
    }
}
