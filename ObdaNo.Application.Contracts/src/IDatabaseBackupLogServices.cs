namespace ObdaNo.Application.Contracts
{
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using global::Application.Contracts;
    using global::Application.Contracts.Dtos;
    using Application.Contracts.Dtos.DataManagers;
    using Application.Contracts.Dtos.Others;
    using global::Domain.Model;
    using ObdaNo.Domain.Model.Dtos;
    using ObdaNo.Domain.Model.Entities;
    using ObdaNo.Domain.Model.QueryModels.DataManagers;
    using Furion.DependencyInjection;
    using Furion.DynamicApiController;

    /// <summary>
    /// Backup, restore and data-clear operations over the DatabaseBackupLog table. Each Url
    /// constant is "/Api/DatabaseBackupLog/" plus the method name, so renaming a method means
    /// changing its constant too, or clients calling that path stop reaching it. AutoBackup has no
    /// Url constant, unlike ManuBackup, so clients have no declared path for it. RestoreDatabase
    /// restores a new-format backup chosen from the DatabaseBackupFileDto entries GetBackupFiles
    /// returns. RestoreOldDatabase takes a MigrateOldDataDto and returns a plain ResultDto with no
    /// payload, so callers can only check success or failure. GetRestoreLogs returns a single
    /// DatabaseRestoreLogDto, the most recent log, not a list. DataClear and
    /// UpdateBackupDatabaseJob take no input, so what they act on is decided inside the service.
    /// </summary>
    public interface IDatabaseBackupLogServices : IBaseServices<DatabaseBackupLog>, ITransient, IPrivateDependency
        , IDynamicApiController
    {
        /// <summary>
        /// 查询备份日志
        /// </summary>
        public const string GetBackupLogsUrl = "/Api/DatabaseBackupLog/GetBackupLogs";

        /// <summary>
        /// 手动备份
        /// </summary>
        public const string ManuBackupUrl = "/Api/DatabaseBackupLog/ManuBackup";

        /// <summary>
        /// 任务计划备份
        /// </summary>
        public const string UpdateBackupDatabaseJobUrl = "/Api/DatabaseBackupLog/UpdateBackupDatabaseJob";

        /// <summary>
        /// 获取还原文件
        /// </summary>
        public const string GetBackupFilesUrl = "/Api/DatabaseBackupLog/GetBackupFiles";

        /// <summary>
        /// 还原新版数据库
        /// </summary>
        public const string RestoreDatabaseUrl = "/Api/DatabaseBackupLog/RestoreDatabase";

        /// <summary>
        /// 获取还原日志
        /// </summary>
        public const string GetRestoreLogsUrl = "/Api/DatabaseBackupLog/GetRestoreLogs";

        /// <summary>
        /// 还原旧版数据库
        /// </summary>
        public const string RestoreOldDatabaseUrl = "/Api/DatabaseBackupLog/RestoreOldDatabase";


        /// <summary>
        /// 清除数据
        /// </summary>
        public const string DataClearUrl = "/Api/DatabaseBackupLog/DataClear";


        /// <summary>
        /// 查询备份日志
        /// </summary>
        /// <param name="queryDto"></param>
        /// <returns></returns>
        Task<ResultDto<PagerDto<DatabaseBackupLog>>> GetBackupLogs(QueryDto<DatabaseBackupLogQueryModel> queryDto);


        /// <summary>
        /// 手动备份新版
        /// </summary>
        /// <returns></returns>
        Task<ResultDto<bool>> ManuBackup();


        /// <summary>
        /// 自动备份
        /// </summary>
        /// <returns></returns>
        Task<ResultDto<bool>> AutoBackup();

        /// <summary>
        /// 新建备份计划
        /// </summary>
        /// <returns></returns>
        Task<ResultDto<bool>> UpdateBackupDatabaseJob();

        /// <summary>
        /// 获取备份文件
        /// </summary>
        /// <returns></returns>
        Task<ResultDto<List<DatabaseBackupFileDto>>> GetBackupFiles();

        /// <summary>
        /// 还原新库
        /// </summary>
        /// <param name="backupFile"></param>
        /// <returns></returns>
        Task<ResultDto<bool>> RestoreDatabase(DatabaseBackupFileDto backupFile);


        /// <summary>
        /// 查询最近一次的日志
        /// </summary>
        /// <returns></returns>
        Task<ResultDto<DatabaseRestoreLogDto>> GetRestoreLogs();

        /// <summary>
        /// 还原旧库并迁移数据
        /// </summary>
        /// <param name="migrateOldDataDto"></param>
        /// <returns></returns>
        Task<ResultDto> RestoreOldDatabase(MigrateOldDataDto migrateOldDataDto);


        /// <summary>
        /// 数据清除
        /// </summary>
        /// <returns></returns>
        Task<ResultDto<bool>> DataClear();
    }
}
