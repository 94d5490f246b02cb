/*
 * Hands out sequential bill numbers with header "B", keeping one counter row per business day,
 * keyed by IDDate in yyMMdd form. Times before System_IDDateSepTime count toward the previous day.
 * The read, increment and write of the counter run under a semaphore shared by every instance in
 * the process.
 */
using Application;
using Application.Contracts.Dtos;
using ObdaNo.Application.Contracts;
using ObdaNo.Domain.IRepository;
using ObdaNo.Domain.Model.Entities;
using ObdaNo.Domain.Shared;
using Furion.DependencyInjection;
using Infrastructure.Shared.Extensions;

namespace ObdaNo.Application
{
    public class LastBillNoServices : BaseServices<LastBillNo>, ILastBillNoServices
    {
        private readonly SystemConfig _systemConfig;
        /// <summary>
        /// Static with a count of 1, so only one GetBillNo call at a time in this process touches
        /// the counter, whichever instance runs it.
        /// </summary>
        private static readonly SemaphoreSlim _billNoLock = new SemaphoreSlim(1, 1);

        public LastBillNoServices(ILastBillNoRepository paperTypeRepository, SystemConfig systemConfig) : base(paperTypeRepository)
        {
            _systemConfig = systemConfig;
        }

        /// <summary>
        /// 同步数据
        /// </summary>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <returns></returns>
        public async Task<ResultDto<global::Domain.Model.PageModel<LastBillNo>>> SyncData(int pageIndex, int pageSize = 500)
        {
            var result = await QueryPage(null, pageIndex, pageSize);
            return Success(result);
        }

        /// <summary>
        /// 获取一个新的流水账单号
        /// </summary>
        /// <returns></returns>
        public async Task<LastBillNo> GetBillNo()
        {
            int idDate;
            // With a 06:00 cut-off, a call at 02:00 is numbered under the previous calendar day,
            // and a call at 07:00 under the current day.
            if (DateTime.Now.Time() < _systemConfig.System_IDDateSepTime)
            {
                idDate = DateTime.Now.AddDays(-1).ToString("yyMMdd").ToInt(0);
            }
            else
            {
                idDate = DateTime.Now.ToString("yyMMdd").ToInt(0);
            }
            await _billNoLock.WaitAsync();
            try
            {
                var dbLastBillNo = await Single(b => b.Header == "B" && b.IDDate == idDate);
                // The first bill of a business day creates the row with 1 and returns it without
                // an Update.
                if (dbLastBillNo == null)
                {
                    dbLastBillNo = new LastBillNo
                    {
                        Header = "B",
                        IDDate = idDate,
                        LastBillno = 1,
                    };
                    await Add(dbLastBillNo);
                    return dbLastBillNo;
                }
                // The read, increment and update are separate steps, so they run under a
                // lock to keep simultaneous calls from handing out the same number.
                dbLastBillNo.LastBillno += 1;
                // Update's result is not checked, so the caller receives the incremented object
                // either way.
                await Update(dbLastBillNo);
                return dbLastBillNo;
            }
            finally
            {
                // Releasing in finally keeps an exception from Single, Add or Update from leaving
                // the semaphore held and blocking every later call.
                _billNoLock.Release();
            }
        }
    }
}
