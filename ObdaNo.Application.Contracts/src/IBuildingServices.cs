using Application.Contracts;
using Application.Contracts.Dtos;
using Domain.Model;
using ObdaNo.Domain.Model.Dtos.Buildings;
using ObdaNo.Domain.Model.Entities;

namespace ObdaNo.Application.Contracts
{
    /// <summary>
    /// This interface has the same CRUD shape as the floor service, plus an update for the
    /// building's reissue number.
    /// </summary>
    public interface IBuildingServices : IBaseServices<Building>
    {
        /// <summary>
        /// 同步数据
        /// </summary>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <returns></returns>
        Task<ResultDto<PageModel<Building>>> SyncData(int pageIndex, int pageSize);

        /// <summary>
        /// 获取全部
        /// </summary>
        /// <returns></returns>
        Task<ResultDto<List<Building>>> ReadAll();

        /// <summary>
        /// 获取楼宇
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        Task<ResultDto<Building>> Read(int id);

        /// <summary>
        /// 获取最大Id的楼宇记录
        /// </summary>
        /// <returns></returns>
        Task<ResultDto<Building>> ReadMax();

        /// <summary>
        /// 新增
        /// </summary>
        /// <param name="building"></param>
        /// <returns></returns>
        Task<ResultDto<int>> Create(Building building);

        /// <summary>
        /// 更新
        /// </summary>
        /// <param name="building"></param>
        /// <returns></returns>
        Task<ResultDto<int>> Update(Building building);

        /// <summary>
        /// 更新楼栋重挂号
        /// </summary>
        /// <param name="building"></param>
        /// <returns></returns>
        Task<ResultDto<int>> UpdateBuildingReplaceNo(Building building);

        /// <summary>
        /// 更新楼宇可制卡标识
        /// </summary>
        /// <param name="buildingDto"></param>
        /// <returns></returns>
        Task<ResultDto<int>> UpdateIsMakeInstallCard(BuildingDto buildingDto);

        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        Task<ResultDto<bool>> Delete(int id);

        #region Url路径
        /// <summary>
        /// The routes follow /Api/Building/{MethodName} and must stay the same as the server
        /// routes.
        /// </summary>
        public const string SyncDataUrl = "/Api/Building/SyncData";

        public const string ReadAllUrl = "/Api/Building/ReadAll";

        public const string ReadUrl = "/Api/Building/Read";

        public const string ReadMaxUrl = "/Api/Building/ReadMax";

        public const string CreateUrl = "/Api/Building/Create";

        public const string UpdateUrl = "/Api/Building/Update";

        /// <summary>
        /// This updates only the reissue number, separate from the full Update.
        /// </summary>
        public const string UpdateBuildingReplaceNoUrl = "/Api/Building/UpdateBuildingReplaceNo";

        public const string UpdateIsMakeInstallCardUrl = "/Api/Building/UpdateIsMakeInstallCard";

        public const string DeleteUrl = "/Api/Building/Delete";

        #endregion
    }
}
