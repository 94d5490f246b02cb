/*
 * Declares the contract for the lock-unlock record service. Furion registers it as a transient
 * dependency and exposes it as a dynamic API controller. GetOpenRecord and GetOpenRecordDetail
 * take the same paged query over OpenRecordQueryModel and both return a pager of OpenRecordDto.
 * SaveOpenRecord accepts a batch of raw OpenLockRecord entities but returns a single OpenRecordDto
 * result. SyncData pages through stored records by index and size.
 */
using ObdaNo.Domain.Model.Dtos;
using ObdaNo.Domain.Model.Dtos.QueryReports;
using ObdaNo.Domain.Model.QueryModels.QueryReports;
using Furion.DynamicApiController;
using Application.Contracts;
using Application.Contracts.Dtos;
using Domain.Model;
using ObdaNo.Domain.Model.Entities;
using Furion.DependencyInjection;

namespace ObdaNo.Application.Contracts
{
    /// <summary>
    /// 门锁解锁记录服务接口
    /// </summary>
    public interface IOpenLockRecordServices : IBaseServices<OpenLockRecord>, ITransient, IPrivateDependency, IDynamicApiController
    {
        /// <summary>
        /// These route paths are plain string constants, and nothing in this interface binds them
        /// to the generated endpoints, so renaming a method means updating its string by hand.
        /// </summary>
        public const string SyncDataUrl = "/Api/OpenLockRecord/SyncData";
        public const string GetOpenRecordUrl = "/Api/OpenLockRecord/GetOpenRecord";
        /// <summary>
        /// The summary and detail queries share one signature, so only this path tells a caller
        /// which of the two it reaches.
        /// </summary>
        public const string GetOpenRecordDetailUrl = "/Api/OpenLockRecord/GetOpenRecordDetail";
        public const string SaveOpenRecordUrl = "/Api/OpenLockRecord/SaveOpenRecord";

        /// <summary>
        /// 获取开锁记录统计
        /// </summary>
        /// <param name="queryDto"></param>
        /// <returns></returns>
        Task<ResultDto<PagerDto<OpenRecordDto>>> GetOpenRecord(QueryDto<OpenRecordQueryModel> queryDto);

        /// <summary>
        /// 获取开锁记录明细
        /// </summary>
        /// <param name="queryDto"></param>
        /// <returns></returns>
        Task<ResultDto<PagerDto<OpenRecordDto>>> GetOpenRecordDetail(QueryDto<OpenRecordQueryModel> queryDto);

        /// <summary>
        /// 保存开锁记录
        /// </summary>
        /// <param name="openLockRecords"></param>
        /// <returns></returns>
        Task<ResultDto<OpenRecordDto>> SaveOpenRecord(List<OpenLockRecord> openLockRecords);

        /// <summary>
        /// 分页获取数据
        /// </summary>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <returns></returns>
        Task<ResultDto<PageModel<OpenLockRecord>>> SyncData(int pageIndex, int pageSize);
    }
}
