/*
 * Serves open-lock records over the dynamic API through a paged sync of raw records, two paged
 * report queries passed straight to the open-lock repository, and a save that replaces one lock's
 * stored records. SaveOpenRecord deletes and inserts inside one transaction from UnitOfWorkManage.
 * After committing, it looks up the room for the lock and returns the room's location in an
 * OpenRecordDto.
 */
using ObdaNo.Application.Contracts;
using ObdaNo.Domain.IRepository;
using ObdaNo.Domain.Model.Dtos;
using ObdaNo.Domain.Model.Dtos.QueryReports;
using ObdaNo.Domain.Model.Entities;
using ObdaNo.Domain.Model.QueryModels.QueryReports;
using Furion.DependencyInjection;
using Furion.DynamicApiController;
using Infrastructure.Shared;

namespace ObdaNo.Application;
public class OpenLockRecordServices : BaseServices<OpenLockRecord>, IOpenLockRecordServices, ITransient, IDynamicApiController
{
    private IOpenLockRecordRepository _openLockRecordRepository;
    private IRoomInfoRepository _roomInfoRepository;

    public OpenLockRecordServices(IOpenLockRecordRepository openLockRecordRepository, IRoomInfoRepository roomInfoRepository) : base(openLockRecordRepository)
    {
        _openLockRecordRepository = openLockRecordRepository;
        _roomInfoRepository = roomInfoRepository;
    }
    /// <summary>
    /// 同步数据
    /// </summary>
    /// <param name="pageIndex">页码</param>
    /// <param name="pageSize">每页数量</param>
    /// <returns>分页结果 DTO</returns>
    public async Task<ResultDto<PageModel<OpenLockRecord>>> SyncData(int pageIndex, int pageSize = 500)
    {
        // A null filter pages over every record, ordered by Id so consecutive pages follow a fixed
        // order.
        var result = await QueryPage(null, pageIndex, pageSize, "Id");
        return Success(result);
    }

    /// <summary>
    /// 查询开锁记录
    /// </summary>
    /// <param name="queryDto"></param>
    /// <returns></returns>
    public async Task<ResultDto<PagerDto<OpenRecordDto>>> GetOpenRecord(global::Domain.Model.QueryDto<OpenRecordQueryModel> queryDto)
    {
        var result = await _openLockRecordRepository.GetOpenRecord(queryDto.QueryModel, queryDto.PaginationModel);
        return Success(result);
    }
    public async Task<ResultDto<PagerDto<OpenRecordDto>>> GetOpenRecordDetail(global::Domain.Model.QueryDto<OpenRecordQueryModel> queryDto)
    {
        var result = await _openLockRecordRepository.GetOpenRecordDetail(queryDto.QueryModel, queryDto.PaginationModel);
        return Success(result);
    }

    /// <summary>
    /// 保存开锁记录
    /// </summary>
    /// <param name="openLockRecords"></param>
    /// <returns></returns>
    public async Task<ResultDto<OpenRecordDto>> SaveOpenRecord(List<OpenLockRecord> openLockRecords)
    {
        // An empty list fails before any transaction is opened, so no stored records are touched.
        if (openLockRecords.Count == 0)
        {
            return Fail<OpenRecordDto>(L.Text["没有开锁记录"]);
        }
        using var tran = UnitOfWorkManage.BeginTran();
        try
        {
            // The lock number comes from the first record only, and the delete removes every
            // stored record with that number, so the list replaces that lock's whole stored
            // history.
            string? LockNo = openLockRecords.First().LockNo;
            await Delete(o => o.LockNo == LockNo);
            foreach (var record in openLockRecords)
            {
                // Each record gets the server's current time as CreateTime, overwriting any value
                // sent in.
                record.CreateTime = DateTime.Now;
                await Add(record);
            }
            // The room lookup runs after commit, outside the transaction; when no room has this
            // lock number, the location fields in the DTO are null.
            tran.CommitTran();
            var roomInfo = await _roomInfoRepository.Single(r => r.LockNo == LockNo);
            var dto = new OpenRecordDto()
            {
                BuildingCode = roomInfo?.BuildingCode,
                LayerCode = roomInfo?.LayerCode,
                RoomName = roomInfo?.RoomName,
                LockNo = LockNo,
            };
            return Success(dto, L.Text["保存开锁记录成功"]);
        }
        catch (Exception ex)
        {
            // Any exception thrown in the try block, including during the room lookup after
            // commit, is returned as a failure carrying its message.
            return Fail<OpenRecordDto>(ex.Message);
        }
    }
}
