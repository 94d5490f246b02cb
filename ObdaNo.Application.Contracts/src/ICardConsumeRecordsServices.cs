namespace ObdaNo.Application.Contracts
{
    using System.Threading.Tasks;
    using global::Application.Contracts;
    using global::Application.Contracts.Dtos;
    using global::Domain.Model;
    using ObdaNo.Domain.Model.Entities;
    using Furion.DependencyInjection;
    using Furion.DynamicApiController;

    /// <summary>
    ///     CardConsumeRecords的服务
    /// </summary>
    public interface ICardConsumeRecordsServices : IBaseServices<CardConsumeRecords>, ITransient,IPrivateDependency, 
        IDynamicApiController
    {
        /// <summary>
        ///     同步数据的url
        /// </summary>
        public const string SyncDataUrl = "/Api/CardConsumeRecords/SyncData";
        

        /// <summary>
        ///     同步状态表
        /// </summary>
        /// <returns></returns>
       Task<ResultDto<PageModel<CardConsumeRecords>>> SyncData(int pageIndex, int pageSize);
      
    }
}
