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
    /// 费迪欧密钥编号表服务
    /// </summary>
    public interface IFidelioKeyCodersServices : IBaseServices<FidelioKeyCoders>, ITransient, IPrivateDependency, 
        IDynamicApiController
    {
        /// <summary>
        /// 同步数据的url
        /// </summary>
        public const string SyncDataUrl = "/Api/FidelioKeyCoders/SyncData";


        /// <summary>
        ///     同步状态表
        /// </summary>
        /// <returns></returns>
       Task<ResultDto<PageModel<FidelioKeyCoders>>> SyncData(int pageIndex, int pageSize);
    }
}
