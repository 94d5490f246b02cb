namespace ObdaNo.Application.Contracts
{
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using global::Application.Contracts;
    using global::Application.Contracts.Dtos;
    using global::Domain.Model;
    using ObdaNo.Domain.Model.Dtos;
    using ObdaNo.Domain.Model.Dtos.CardStates;
    using ObdaNo.Domain.Model.Entities;
    using ObdaNo.Domain.Model.Models.CardStates;
    using Furion.DependencyInjection;
    using Furion.DynamicApiController;

    /// <summary>
    ///     CardState的服务
    /// </summary>
    public interface ICardStateServices : IBaseServices<CardState>, ITransient, IPrivateDependency, 
        IDynamicApiController
    {
        /// <summary>
        ///     同步数据的url
        /// </summary>
        public const string SyncDataUrl = "/Api/CardState/SyncData";


        /// <summary>
        /// 根据卡号删除数据
        /// </summary>
        public const string DeleteByCardCodeUrl = "/Api/CardState/DeleteByCardCode";


        /// <summary>
        /// 查询读取状态的Url
        /// </summary>
        public const string GetCardInfoUrl = "/Api/CardState/GetCardInfo";

        /// <summary>
        /// 查询读取状态的Url
        /// </summary>
        public const string GetCardInfoByCardCodeUrl = "/Api/CardState/GetCardInfoByCardCode";


        /// <summary>
        /// 查询挂失卡信息的Url
        /// </summary>
        public const string GetLostCardUrl = "/Api/CardState/GetLostCard";

        /// <summary>
        /// 查询解挂卡信息的Url
        /// </summary>
        public const string GetUnLostCardUrl = "/Api/CardState/GetUnLostCard";



        /// <summary>
        ///     同步状态表
        /// </summary>
        /// <returns></returns>
        Task<ResultDto<PageModel<CardState>>> SyncData(int pageIndex, int pageSize);


        /// <summary>
        /// 更新卡状态数据
        /// </summary>
        /// <param name="cardState"></param>
        /// <returns></returns>
        Task<bool> UpdateCardInfo(CardState cardState);

        /// <summary>
        /// 更新还卡时间
        /// </summary>
        /// <param name="autoCode"></param>
        /// <returns></returns>
        Task<bool> UpdateReturnCardDate(int? autoCode);

        /// <summary>
        /// 根据卡号删除数据
        /// </summary>
        /// <param name="cardCode"></param>
        /// <returns></returns>
        Task<ResultDto<bool>> DeleteByCardCode(string cardCode);

        /// <summary>
        /// 查询读卡状态信息
        /// </summary>
        /// <param name="queryDto"></param>
        /// <returns></returns>
        Task<ResultDto<PagerDto<CardInfoDto>>> GetCardInfo(QueryDto<CardInfoQueryModel> queryDto);

        /// <summary>
        /// 根据卡号获取卡信息
        /// </summary>
        /// <param name="cardCode"></param>
        /// <returns></returns>
        Task<ResultDto<CardInfoDto>> GetCardInfoByCardCode(string cardCode);


        /// <summary>
        /// 查询挂失卡信息
        /// </summary>
        /// <param name="queryDto"></param>
        /// <returns></returns>
        Task<ResultDto<List<LostCardInfoDto>>> GetLostCard(QueryDto<LostCardInfoQueryModel> queryDto);

        /// <summary>
        /// 查询解挂卡信息
        /// </summary>
        /// <param name="queryDto"></param>
        /// <returns></returns>
        Task<ResultDto<List<LostCardInfoDto>>> GetUnLostCard(QueryDto<LostCardInfoQueryModel> queryDto);
    }
}
