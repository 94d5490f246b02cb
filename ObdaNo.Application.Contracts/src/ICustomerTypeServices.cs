namespace ObdaNo.Application.Contracts
{
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using global::Application.Contracts;
    using global::Application.Contracts.Dtos;
    using global::Domain.Model;
    using ObdaNo.Domain.Model.Dtos;
    using ObdaNo.Domain.Model.Entities;
    using Furion.DependencyInjection;
    using Furion.DynamicApiController;

    /// <summary>
    /// 客人类型信息表服务
    /// </summary>
    public interface ICustomerTypeServices : IBaseServices<CustomerType>, ITransient, IPrivateDependency, IDynamicApiController
    {
        /// <summary>
        /// 同步数据的url
        /// </summary>
        public const string SyncDataUrl = "/Api/CustomerType/SyncData";

        /// <summary>
        /// 读取所有数据的Url
        /// </summary>
        public const string ReadAllUrl = "/Api/CustomerType/ReadAll";

        /// <summary>
        /// 读取一条数据的Url
        /// </summary>
        public const string ReadUrl = "/Api/CustomerType/Read";

        /// <summary>
        /// 创建数据的Url
        /// </summary>
        public const string CreateUrl = "/Api/CustomerType/Create";

        /// <summary>
        /// 修改数据的Url
        /// </summary>
        public const string UpdateUrl = "/Api/CustomerType/UpdateX";


        /// <summary>
        /// 删除数据的Url
        /// </summary>
        public const string DeleteUrl = "/Api/CustomerType/Delete";



        /// <summary>
        ///     同步状态表
        /// </summary>
        /// <returns></returns>
        Task<ResultDto<PageModel<CustomerType>>> SyncData(int pageIndex, int pageSize);


        /// <summary>
        /// 读取所有数据
        /// </summary>
        /// <returns></returns>
        Task<ResultDto<List<CustomerType>>> ReadAll();

        /// <summary>
        /// 读一条客人类型的数据
        /// </summary>
        /// <returns></returns>
        Task<ResultDto<CustomerType>> Read(int id);


        /// <summary>
        /// 创建客人类型
        /// </summary>
        /// <param name="inputCustomerType"></param>
        /// <returns></returns>
        Task<ResultDto<int>> Create(CustomerType inputCustomerType);

        /// <summary>
        /// 修改客人类型
        /// </summary>
        /// <param name="inputCustomerType"></param>
        /// <returns></returns>
        Task<ResultDto<int>> UpdateX(CustomerType inputCustomerType);

        /// <summary>
        /// 删除客人类型
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        Task<ResultDto<bool>> Delete(int id);
    }
}
