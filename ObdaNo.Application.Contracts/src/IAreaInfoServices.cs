using Application.Contracts;
using Application.Contracts.Dtos;
using Domain.Model;
using ObdaNo.Domain.Model.Entities;

namespace ObdaNo.Application.Contracts
{
    /// <summary>
    /// Each method is paired with a route constant in the region below; renaming a route means
    /// changing both sides.
    /// </summary>
    public interface IAreaInfoServices : IBaseServices<AreaInfo>
    {
        /// <summary>
        /// 同步数据
        /// </summary>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <returns></returns>
        Task<ResultDto<PageModel<AreaInfo>>> SyncData(int pageIndex, int pageSize);

        /// <summary>
        /// 获取所有数据
        /// </summary>
        /// <returns></returns>
        Task<ResultDto<List<AreaInfo>>> ReadAll();

        /// <summary>
        /// 获取单个
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        Task<ResultDto<AreaInfo>> Read(int id);

        /// <summary>
        /// 根据编号查询
        /// </summary>
        /// <param name="areaCode"></param>
        /// <returns></returns>
        Task<ResultDto<AreaInfo>> ReadByAreaCode(int areaCode);

        /// <summary>
        /// 获取最大Id的区域记录
        /// </summary>
        /// <returns></returns>
        Task<ResultDto<AreaInfo>> ReadMax();

        /// <summary>
        /// 新增
        /// </summary>
        /// <param name="areaInfo"></param>
        /// <returns></returns>
        Task<ResultDto<int>> Create(AreaInfo areaInfo);

        /// <summary>
        /// 更新
        /// </summary>
        /// <param name="areaInfo"></param>
        /// <returns></returns>
        Task<ResultDto<int>> Update(AreaInfo areaInfo);

        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        Task<ResultDto<bool>> Delete(int id);

        #region Url路径
        /// <summary>
        /// Routes follow /Api/AreaInfo/{MethodName}, and clients post to these exact strings.
        /// </summary>
        public const string SyncDataUrl = "/Api/AreaInfo/SyncData";

        public const string ReadAllUrl = "/Api/AreaInfo/ReadAll";

        public const string ReadUrl = "/Api/AreaInfo/Read";

        /// <summary>
        /// The area code is an int here, not the string codes used by building and floor keys.
        /// </summary>
        public const string ReadByAreaCodeUrl = "/Api/AreaInfo/ReadByAreaCode";

        public const string ReadMaxUrl = "/Api/AreaInfo/ReadMax";

        public const string CreateUrl = "/Api/AreaInfo/Create";

        public const string UpdateUrl = "/Api/AreaInfo/Update";

        public const string DeleteUrl = "/Api/AreaInfo/Delete";

        #endregion
    }
}
