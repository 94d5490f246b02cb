using Furion.DynamicApiController;
using Application.Contracts;
using Application.Contracts.Dtos;
using Domain.Model;
using ObdaNo.Domain.Model.Entities;
using ObdaNo.Domain.Shared;
using Furion.DependencyInjection;

namespace ObdaNo.Application.Contracts
{
    /// <summary>
    /// 参数服务接口
    /// </summary>
    public interface ISysVarDefineServices : IBaseServices<SysVarDefine>, ITransient, IPrivateDependency, IDynamicApiController
    {
        /// <summary>
        /// MapToSystemConfig has no route constant. It turns the stored parameters into a
        /// SystemConfig for use inside the server.
        /// </summary>
        public const string SyncDataUrl = "/Api/SysVarDefine/SyncData";
        /// <summary>
        /// Read takes a SysVarDefine object instead of an id, so lookup goes by the fields the
        /// caller fills in.
        /// </summary>
        public const string ReadUrl = "/Api/SysVarDefine/Read";
        /// <summary>
        /// AddOrUpdate inserts when no matching parameter exists and updates otherwise. UpdateX
        /// only updates.
        /// </summary>
        public const string AddOrUpdateUrl = "/Api/SysVarDefine/AddOrUpdate";
        public const string UpdateXUrl = "/Api/SysVarDefine/UpdateX";
        /// <summary>
        /// Returns the subset of parameters that hold the LMS interface settings.
        /// </summary>
        public const string GetLMSInterfaceUrl = "/Api/SysVarDefine/GetLMSInterface";
        public const string DeleteUrl = "/Api/SysVarDefine/Delete";

        /// <summary>
        /// 分页获取数据
        /// </summary>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <returns></returns>
        Task<ResultDto<PageModel<SysVarDefine>>> SyncData(int pageIndex, int pageSize);

        /// <summary>
        /// 映射参数值到系统配置
        /// </summary>
        /// <returns></returns>
        Task<SystemConfig> MapToSystemConfig();

        /// <summary>
        /// 读取
        /// </summary>
        /// <param name="sysVarDefine"></param>
        /// <returns></returns>
        Task<ResultDto<SysVarDefine>> Read(SysVarDefine sysVarDefine);

        /// <summary>
        /// 添加或更新参数
        /// </summary>
        /// <param name="sysVarDefine"></param>
        /// <returns></returns>
        Task<ResultDto<int>> AddOrUpdate(SysVarDefine sysVarDefine);

        /// <summary>
        /// 更新参数
        /// </summary>
        /// <param name="sysVarDefine"></param>
        /// <returns></returns>
        Task<ResultDto<int>> UpdateX(SysVarDefine sysVarDefine);

        /// <summary>
        /// 获取LMS接口配置参数
        /// </summary>
        /// <returns></returns>
        Task<ResultDto<List<SysVarDefine>>> GetLMSInterface();

        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        Task<ResultDto<bool>> Delete(int id);
    }
}
