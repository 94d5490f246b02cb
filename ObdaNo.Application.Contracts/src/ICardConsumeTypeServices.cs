using System.Collections.Generic;
using System.Threading.Tasks;
using Application.Contracts;
using Application.Contracts.Dtos;
using Domain.Model;
using ObdaNo.Domain.Model.Entities;
using Furion.DependencyInjection;
using Furion.DynamicApiController;

namespace ObdaNo.Application.Contracts
{
    /// <summary>
    /// 卡消费类型服务
    /// </summary>
    public interface ICardConsumeTypeServices : IBaseServices<CardConsumeType>, ITransient, IPrivateDependency, IDynamicApiController
    {
        /// <summary>
        /// 同步数据的url
        /// </summary>
        public const string SyncDataUrl = "/Api/CardConsumeType/SyncData";

        /// <summary>
        /// 读取所有数据的Url
        /// </summary>
        public const string ReadAllUrl = "/Api/CardConsumeType/ReadAll";
        /// <summary>
        /// 读取所有数据的Url
        /// </summary>
        public const string ReadAllEnableUrl = "/Api/CardConsumeType/ReadAllEnable";
        /// <summary>
        /// 读取所有数据的Url
        /// </summary>
        public const string ReadAllAuthUrl = "/Api/CardConsumeType/ReadAllAuth";

        /// <summary>
        /// 读取一条数据的Url
        /// </summary>
        public const string ReadUrl = "/Api/CardConsumeType/Read";

        /// <summary>
        /// 读取消费类型最大值的Url
        /// </summary>
        public const string ReadMaxUrl = "/Api/CardConsumeType/ReadMax";

        /// <summary>
        /// 创建数据的Url
        /// </summary>
        public const string CreateUrl = "/Api/CardConsumeType/Create";

        /// <summary>
        /// 修改数据的Url
        /// </summary>
        public const string UpdateXUrl = "/Api/CardConsumeType/UpdateX";


        /// <summary>
        /// 删除数据的Url
        /// </summary>
        public const string DeleteUrl = "/Api/CardConsumeType/Delete";


        /// <summary>
        ///     同步状态表
        /// </summary>
        /// <returns></returns>
       Task<ResultDto<PageModel<CardConsumeType>>> SyncData(int pageIndex, int pageSize);


        /// <summary>
        /// 读取所有数据
        /// </summary>
        /// <returns></returns>
        Task<ResultDto<List<CardConsumeType>>> ReadAll();

        /// <summary>
        /// 读取所有流程类型
        /// </summary>
        /// <returns></returns>
        Task<ResultDto<List<CardConsumeType>>> ReadAllEnable();

        /// <summary>
        /// 读取所有当前用户权限流程类型
        /// </summary>
        /// <returns></returns>
        Task<ResultDto<List<CardConsumeType>>> ReadAllAuth();


        /// <summary>
        /// 创建消费类型
        /// </summary>
        /// <param name="consumeType"></param>
        /// <returns></returns>
        Task<ResultDto<int>> Create(CardConsumeType consumeType);


        /// <summary>
        /// 修改消费类型
        /// </summary>
        /// <param name="inputValue"></param>
        /// <returns></returns>
        Task<ResultDto<int>> UpdateX(CardConsumeType inputValue);

        /// <summary>
        /// 读一条消费类型的数据
        /// </summary>
        /// <returns></returns>
        Task<ResultDto<CardConsumeType>> Read(int id);

        /// <summary>
        /// 读取消费类型中流程号最大值
        /// </summary>
        /// <returns></returns>
        Task<ResultDto<CardConsumeType>> ReadMax();


        /// <summary>
        /// 删除消费类型
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        Task<ResultDto<bool>> Delete(int id);
    }
}
