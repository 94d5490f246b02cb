/*
 * Gives callers the stored FidelioKeyCoders records one page at a time, reading through the
 * repository handed to BaseServices and wrapping the page with Success.
 */
using Application;
using Application.Contracts.Dtos;
using ObdaNo.Application.Contracts;
using ObdaNo.Domain.IRepository;
using ObdaNo.Domain.Model.Entities;
using Furion.DependencyInjection;

namespace ObdaNo.Application
{
    public class FidelioKeyCodersServices : BaseServices<FidelioKeyCoders>, IFidelioKeyCodersServices
    {
        public FidelioKeyCodersServices(IFidelioKeyCodersRepository fidelioKeyCodersRepository) : base(fidelioKeyCodersRepository) { }

        /// <summary>
        /// 同步数据
        /// </summary>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <returns></returns>
        public async Task<ResultDto<global::Domain.Model.PageModel<FidelioKeyCoders>>> SyncData(int pageIndex, int pageSize = 500)
        {
            // Null goes in the first argument, and pageSize defaults to 500 rows, so callers fetch
            // later batches by raising pageIndex.
            var result = await QueryPage(null, pageIndex, pageSize);
            return Success(result);
        }
    }
}
