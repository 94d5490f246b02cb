/*
 * Declares the Furion dynamic API contract for key card replace-number records: a paged SyncData
 * call, plus a get and an update call that each return the replace number as one byte wrapped in a
 * ResultDto.
 */
using System.Threading.Tasks;
using Application.Contracts;
using Application.Contracts.Dtos;
using Domain.Model;
using ObdaNo.Application.Contracts.Dtos.KeyCardReplaceNos;
using ObdaNo.Domain.Model.Entities;
using Furion.DependencyInjection;
using Furion.DynamicApiController;

namespace ObdaNo.Application.Contracts
{
    /// <summary>
    /// ITransient gives a new instance on each resolution, and IDynamicApiController exposes the
    /// methods as endpoints. Each Url constant below carries the name of the method it pairs with,
    /// so a caller can build the path without spelling it out.
    /// </summary>
    public interface IKeyCardReplaceNoServices : IBaseServices<KeyCardReplaceNo>, ITransient, IPrivateDependency,
        IDynamicApiController
    {
        /// <summary>
        /// 同步数据的url
        /// </summary>
        public const string SyncDataUrl = "/Api/KeyCardReplaceNo/SyncData";

        /// <summary>
        /// 获取补卡号的Url
        /// </summary>
        public const string GetReplaceNoUrl = "/Api/KeyCardReplaceNo/GetReplaceNo";

        /// <summary>
        /// 修改补卡号的Url
        /// </summary>
        public const string UpdateReplaceNoUrl = "/Api/KeyCardReplaceNo/UpdateReplaceNo";
        
        
        /// <summary>
        ///     同步状态表
        /// </summary>
        /// <returns></returns>
        Task<ResultDto<PageModel<KeyCardReplaceNo>>> SyncData(int pageIndex, int pageSize);

        /// <summary>
        /// 获取补卡号
        /// </summary>
        /// <param name="getReplaceNoDto"></param>
        /// <returns></returns>
        Task<ResultDto<byte>> GetReplaceNo(GetReplaceNoDto getReplaceNoDto);

        /// <summary>
        /// 修改补卡号
        /// </summary>
        /// <param name="updateReplaceNoDto"></param>
        /// <returns></returns>
        Task<ResultDto<byte>> UpdateReplaceNo(UpdateReplaceNoDto updateReplaceNoDto);
    }
}
