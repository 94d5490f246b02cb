namespace ObdaNo.Application.Contracts
{
    using System.Threading.Tasks;
    using global::Application.Contracts;
    using global::Application.Contracts.Dtos;
    using global::Domain.Model;
    using ObdaNo.Domain.Model.Dtos;
    using ObdaNo.Domain.Model.Entities;
    using Furion.DependencyInjection;
    using Furion.DynamicApiController;

    /// <summary>
    /// 当前账单号表服务
    /// </summary>
    public interface ILastBillNoServices : IBaseServices<LastBillNo>, ITransient, IPrivateDependency, 
        IDynamicApiController
    {
        /// <summary>
        /// 同步数据的url
        /// </summary>
        public const string SyncDataUrl = "/Api/LastBillNo/SyncData";

        /// <summary>
        ///     同步状态表
        /// </summary>
        /// <returns></returns>
        Task<ResultDto<PageModel<LastBillNo>>> SyncData(int pageIndex, int pageSize);

        /// <summary>
        /// 获取一个账单对象,更新账单号
        /// </summary>
        /// <returns></returns>
        Task<LastBillNo> GetBillNo();

    }
}
