/*
 * Declares the building floor service: paged sync, full reads, per-building floor lists, lookup by
 * ID or highest ID, create, update, delete, and a separate update of the install-card flag. The
 * two list methods differ by argument: GetAllLayerList takes a Building entity, while GetLayerList
 * takes a BuildingDto. Writes report an int payload and Delete reports a bool. Route constants at
 * the end map each method to a path under /Api/BuildingLayer.
 */
using Application.Contracts;
using Application.Contracts.Dtos;
using Domain.Model;
using ObdaNo.Domain.Model.Dtos.BuildingLayers;
using ObdaNo.Domain.Model.Dtos.Buildings;
using ObdaNo.Domain.Model.Entities;

namespace ObdaNo.Application.Contracts
{
    /// <summary>
    /// Adds floor members to the generic IBaseServices&lt;BuildingLayer&gt; contract, and every
    /// method declared here wraps its payload in a ResultDto.
    /// </summary>
    public interface IBuildingLayerServices : IBaseServices<BuildingLayer>
    {
        /// <summary>
        /// 同步数据
        /// </summary>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <returns></returns>
        Task<ResultDto<PageModel<BuildingLayer>>> SyncData(int pageIndex, int pageSize);

        /// <summary>
        /// 获取全部
        /// </summary>
        /// <returns></returns>
        Task<ResultDto<List<BuildingLayer>>> ReadAll();

        /// <summary>
        /// 根据楼宇获取该所有楼层信息（不包括固定房）
        /// </summary>
        /// <param name="building"></param>
        /// <returns></returns>
        Task<ResultDto<List<BuildingLayer>>> GetAllLayerList(Building building);

        /// <summary>
        /// 获取楼宇楼层列表
        /// </summary>
        /// <param name="building">楼宇代码</param>
        Task<ResultDto<List<BuildingLayer>>> GetLayerList(BuildingDto building);

        /// <summary>
        /// 获取楼层
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        Task<ResultDto<BuildingLayer>> Read(int id);

        /// <summary>
        /// 获取最大Id的楼宇记录
        /// </summary>
        /// <returns></returns>
        Task<ResultDto<BuildingLayer>> ReadMax();

        /// <summary>
        /// 新增
        /// </summary>
        /// <param name="buildingLayer"></param>
        /// <returns></returns>
        Task<ResultDto<int>> Create(BuildingLayer buildingLayer);

        /// <summary>
        /// 更新
        /// </summary>
        /// <param name="buildingLayer"></param>
        /// <returns></returns>
        Task<ResultDto<int>> Update(BuildingLayer buildingLayer);

        /// <summary>
        /// 更新楼层可制卡标识
        /// </summary>
        /// <param name="buildingLayerDto"></param>
        /// <returns></returns>
        Task<ResultDto<int>> UpdateIsMakeInstallCard(BuildingLayerDto buildingLayerDto);

        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        Task<ResultDto<bool>> Delete(int id);

        #region Url路径
        /// <summary>
        /// Each path is a literal, /Api/BuildingLayer/ followed by the method name, so renaming a
        /// method leaves its route unchanged.
        /// </summary>
        public const string SyncDataUrl = "/Api/BuildingLayer/SyncData";

        public const string ReadAllUrl = "/Api/BuildingLayer/ReadAll";

        /// <summary>
        /// Serves the list method that takes a Building entity, while the next path serves the one
        /// that takes a BuildingDto.
        /// </summary>
        public const string GetAllLayerListUrl = "/Api/BuildingLayer/GetAllLayerList";

        public const string GetLayerListUrl = "/Api/BuildingLayer/GetLayerList";

        public const string ReadUrl = "/Api/BuildingLayer/Read";

        public const string ReadMaxUrl = "/Api/BuildingLayer/ReadMax";

        public const string CreateUrl = "/Api/BuildingLayer/Create";

        public const string UpdateUrl = "/Api/BuildingLayer/Update";

        /// <summary>
        /// Belongs to the only write that takes a BuildingLayerDto instead of the BuildingLayer
        /// entity.
        /// </summary>
        public const string UpdateIsMakeInstallCardUrl = "/Api/BuildingLayer/UpdateIsMakeInstallCard";

        public const string DeleteUrl = "/Api/BuildingLayer/Delete";

        #endregion
    }
}
