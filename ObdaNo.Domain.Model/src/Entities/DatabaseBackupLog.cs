/*
 * One database backup entry: which database, when it ran, integer status and type codes, the file
 * name and path, the file size as a long, and a remark.
 */
using Domain.Model.Entities;

namespace ObdaNo.Domain.Model.Entities;

public class DatabaseBackupLog : EntityBase
{
    public string DatabaseName { get; set; }
    public DateTime BackupTime { get; set; }
    public int BackupStatus { get; set; }
    public int BackupType { get; set; }
    public string BackupFileName { get; set; }
    public string BackupFilePath { get; set; }
    public long BackupFileSize { get; set; }
    public string Remark { get; set; }
}
