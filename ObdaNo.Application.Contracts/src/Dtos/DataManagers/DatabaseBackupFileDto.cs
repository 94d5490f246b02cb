namespace ObdaNo.Application.Contracts.Dtos.DataManagers;

/// <summary>
/// 数据库备份文件
/// </summary>
public class DatabaseBackupFileDto
{
    /// <summary>
    /// 备份文件名
    /// </summary>
    public string? BackupFileName { get;set; }

    /// <summary>
    /// 备份文件路径
    /// </summary>
    public string? BackupFilePath { get; set; }

    /// <summary>
    /// 备份文件大小
    /// </summary>
    public long BackupFileSize { get; set; }
}
