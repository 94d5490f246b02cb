using System;

namespace Application.Contracts.Dtos;

/// <summary>
/// 数据库恢复日志数据传输对象
/// </summary>
public class DatabaseRestoreLogDto
{
    /// <summary>
    /// 数据库名称
    /// </summary>
    public string DatabaseName { get; set; }

    /// <summary>
    /// 恢复时间
    /// </summary>
    public DateTime RestoreTime { get; set; }

    /// <summary>
    /// 恢复状态；0新建；1导出成功；2导出失败；3恢复成功；4恢复失败
    /// </summary>
    public int? RestoreStatus { get; set; }

    /// <summary>
    /// 恢复类型；1备份；2恢复
    /// </summary>
    public int RestoreType { get; set; }

    /// <summary>
    /// 恢复文件名
    /// </summary>
    public string RestoreFileName { get; set; }

    /// <summary>
    /// 恢复文件路径
    /// </summary>
    public string RestoreFilePath { get; set; }

    /// <summary>
    /// 恢复文件大小
    /// </summary>
    public long RestoreFileSize { get; set; }

    /// <summary>
    /// 备注
    /// </summary>
    public string Remark { get; set; }
}
