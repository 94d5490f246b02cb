using System.Threading.Tasks;
using Application.Contracts;
using Application.Contracts.Dtos;
using ObdaNo.Domain.Model.Entities;
using Furion.DependencyInjection;
using Furion.DynamicApiController;

namespace ObdaNo.Application.Contracts
{
    /// <summary>
    ///     操作卡客人信息的服务
    /// </summary>
    public interface ICardUsersInfoServices : IBaseServices<CardUsersInfo>, ITransient, IPrivateDependency,
        IDynamicApiController
    {
        /// <summary>
        /// 读取数据
        /// </summary>
        public const string ReadUrl = "/Api/CardUsersInfo/Read";


        /// <summary>
        /// 查询一条数据
        /// </summary>
        /// <param name="id">主键</param>
        /// <returns></returns>
        Task<ResultDto<CardUsersInfo>> Read(int id);
    }
}
