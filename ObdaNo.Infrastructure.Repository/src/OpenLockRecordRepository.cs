/*
 * Reads door-unlock records for reporting. Each record is left-joined to the room with the same
 * lock number and can be filtered to one lock. Rows come newest first, either paged or all at
 * once. Each row is then labelled with a type name from the injected OpenLockType list. The
 * summary method calls the detail query, so both return the same rows.
 */
using Domain.IRepository.UnitOfWorks;
using Domain.Model;
using ObdaNo.Domain.IRepository;
using ObdaNo.Domain.Model;
using ObdaNo.Domain.Model.Dtos;
using ObdaNo.Domain.Model.Dtos.QueryReports;
using ObdaNo.Domain.Model.Entities;
using ObdaNo.Domain.Model.QueryModels.QueryReports;
using ObdaNo.Domain.Shared;
using Furion.DependencyInjection;
using Infrastructure.Repository;
using Infrastructure.Shared.Extensions;
using SqlSugar;

namespace ObdaNo.Infrastructure.Repository
{
    public class OpenLockRecordRepository : BaseRepository<OpenLockRecord>,
        IOpenLockRecordRepository
    {
        /// <summary>
        /// Type codes paired with display names; it is read only in memory, after the database
        /// query has run.
        /// </summary>
        private readonly OpenLockType openLockTypes;

        public OpenLockRecordRepository(IUnitOfWorkManage unitOfWorkManage, OpenLockType openTypes)
            : base(unitOfWorkManage)
        {
            openLockTypes = openTypes;
        }

        public async Task<PagerDto<OpenRecordDto>> GetOpenRecordDetail(OpenRecordQueryModel queryModel, PaginationModel paginationModel)
        {
            // Null arguments become default models, so a call with no query returns every record
            // under the default paging.
            queryModel ??= new OpenRecordQueryModel();
            paginationModel ??= new PaginationModel();
            // The left join keeps records whose lock matches no room, leaving their room fields
            // empty; BuildingCode uses the room's value only when the record has none.
            var res = Db.Queryable<OpenLockRecord, RoomInfo>((OpenLockRecord, RoomInfo) =>
                    new JoinQueryInfos(JoinType.Left, OpenLockRecord.LockNo == RoomInfo.LockNo));
            // Blank or missing text keeps all locks; otherwise the lock number must equal the text
            // exactly.
            if (queryModel.SearchText?.IsNotEmptyOrNull() == true)
            {
                res = res.Where((OpenLockRecord, RoomInfo) => OpenLockRecord.LockNo == queryModel.SearchText);
            }

            var query = res
                .OrderByDescending((OpenLockRecord, RoomInfo) => new
                {
                    Id = OpenLockRecord.Id
                })
                .Select((OpenLockRecord, RoomInfo) => new OpenRecordDto
                {
                    BuildingCode = OpenLockRecord.BuildingNo ?? RoomInfo.BuildingCode,
                    LayerCode = RoomInfo.LayerCode,
                    RoomName = RoomInfo.RoomName,
                    LockNo = OpenLockRecord.LockNo,
                    CardCode = OpenLockRecord.CardCode,
                    UserName = OpenLockRecord.UserName,
                    OpenTypeCode = int.Parse(OpenLockRecord.OpenLockType ?? "-1"),
                    OpenTime = OpenLockRecord.OpenLockTime
                });

            // RefAsync lets the paged call write the total row count back into this variable.
            RefAsync<int> total = 0;
            List<OpenRecordDto> data;
            if (paginationModel.DisablePager)
            {
                data = await query.ToListAsync();
                // When paging is off, the total is the list's own count: 37 rows gives Rows = 37.
                total = data.Count;
            }
            else
            {
                data = await query.ToPageListAsync(paginationModel.PageNumber, paginationModel.PageSize, total);
            }

            var opts = openLockTypes.Items;
            foreach (var openRecordDto in data)
            {
                // A record with no stored type gets code -1 from the query, so it is named Unknown
                // unless the list has an entry for -1; any unlisted code is also Unknown.
                openRecordDto.OpenTypeName = opts.FirstOrDefault(o => o.TypeCode == openRecordDto.OpenTypeCode)?.TypeName ?? "Unknown";
            }

            return new PagerDto<OpenRecordDto>()
            {
                Rows = total.Value,
                Datas = data
            };
        }

        /// <summary>
        /// 开锁记录统计。OpenRecordDto has no count field, so the summary route returns the same
        /// rows as the detail.
        /// </summary>
        public Task<PagerDto<OpenRecordDto>> GetOpenRecord(OpenRecordQueryModel queryModel, PaginationModel paginationModel)
        {
            return GetOpenRecordDetail(queryModel, paginationModel);
        }

    }
}
