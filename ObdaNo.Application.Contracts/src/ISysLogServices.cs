using ObdaNo.Domain.Model.Dtos;
using ObdaNo.Domain.Model.Models.SysLogs;
using Furion.DynamicApiController;
using Application.Contracts;
using Application.Contracts.Dtos;
using Domain.Model;
using Domain.Model.Entities;
using ObdaNo.Domain.Model.Entities;
using Furion.DependencyInjection;
using System.Runtime.CompilerServices;

namespace ObdaNo.Application.Contracts
{
    /// <summary>
    /// 系统日志服务接口
    /// </summary>
    public interface ISysLogServices : IBaseServices<SysLog>, ITransient, IPrivateDependency, IDynamicApiController
    {
        /// <summary>
        /// These three are the only log routes. The Audit methods below have no path constants.
        /// </summary>
        public const string GetByPagerUrl = "/Api/SysLog/GetByPager";
        /// <summary>
        /// DeleteSelect takes plain log ids and returns one string result for the whole batch.
        /// </summary>
        public const string DeleteSelectUrl = "/Api/SysLog/DeleteSelect";
        /// <summary>
        /// AddSysLog returns a bare Task with no result. A caller cannot tell from the return value
        /// whether the log row was written.
        /// </summary>
        public const string AddSysLogUrl = "/Api/SysLog/AddSysLog";

        /// <summary>
        /// 分页获取
        /// </summary>
        /// <param name="queryDto"></param>
        /// <returns></returns>
        Task<ResultDto<PagerDto<SysLog>>> GetByPager(QueryDto<SysLogQueryModel> queryDto);

        /// <summary>
        /// 批量删除
        /// </summary>
        /// <param name="delList"></param>
        /// <returns></returns>
        Task<ResultDto<string>> DeleteSelect(List<int> delList);

        /// <summary>
        /// 增加系统日志
        /// </summary>
        /// <param name="sysLog"></param>
        /// <returns></returns>
        Task AddSysLog(SysLog sysLog);

        /// <summary>
        /// 审计新增操作（自动获取方法名和参数）
        /// </summary>
        /// <typeparam name="T">实体类型</typeparam>
        /// <param name="serviceName">服务名称</param>
        /// <param name="currentValues">新增的数据对象</param>
        /// <param name="methodName">方法名（可选，自动获取）</param>
        Task AuditAdd<T>(string serviceName, T currentValues, [CallerMemberName] string methodName = "") where T : EntityBase;

        /// <summary>
        /// 审计修改操作（自动获取方法名和参数）
        /// </summary>
        /// <typeparam name="T">实体类型</typeparam>
        /// <param name="serviceName">服务名称</param>
        /// <param name="originalValues">原始数据对象</param>
        /// <param name="currentValues">修改后的数据对象</param>
        /// <param name="methodName">方法名（可选，自动获取）</param>
        Task AuditUpdate<T>(string serviceName, T originalValues, T currentValues, [CallerMemberName] string methodName = "") where T : EntityBase;

        /// <summary>
        /// 审计删除操作（自动获取方法名和参数）
        /// </summary>
        /// <typeparam name="T">实体类型</typeparam>
        /// <param name="serviceName">服务名称</param>
        /// <param name="originalValues">删除的数据对象</param>
        /// <param name="methodName">方法名（可选，自动获取）</param>
        Task AuditDelete<T>(string serviceName, T originalValues, [CallerMemberName] string methodName = "") where T : EntityBase;

        /// <summary>
        /// 审计异常操作（自动获取方法名和参数）
        /// </summary>
        /// <typeparam name="T">实体类型</typeparam>
        /// <param name="serviceName">服务名称</param>
        /// <param name="currentValues">操作的数据对象</param>
        /// <param name="exception">异常对象</param>
        /// <param name="methodName">方法名（可选，自动获取）</param>
        Task AuditException<T>(string serviceName, T currentValues, Exception exception, [CallerMemberName] string methodName = "") where T : EntityBase;

        /// <summary>
        /// 审计失败操作（自动获取方法名和参数）
        /// </summary>
        /// <typeparam name="T">实体类型</typeparam>
        /// <param name="serviceName">服务名称</param>
        /// <param name="currentValues">操作的数据对象</param>
        /// <param name="failMsg">失败原因</param>
        /// <param name="methodName">方法名（可选，自动获取）</param>
        Task AuditFail<T>(string serviceName, T currentValues, string failMsg, [CallerMemberName] string methodName = "") where T : EntityBase;

        /// <summary>
        /// 其他操作审计
        /// </summary>
        /// <param name="serviceName">服务名称</param>
        /// <param name="changes">变动内容</param>
        /// <param name="description">描述</param>
        /// <param name="methodName">方法名（可选，自动获取）</param>
        Task AuditOther(string serviceName, string changes, string? description = null, [CallerMemberName] string methodName = "");
    }
}
