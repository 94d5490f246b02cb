/*
 * Lists the manual and automatic backup types (codes 0 and 1) as shared, lazily created SysType
 * entries whose TypeName is re-localized on each read.
 */
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using Domain.Shared;
using Furion.DependencyInjection;
using Furion.Localization;

namespace ObdaNo.Domain.Shared;

/// <summary>
/// 数据库备份类型
/// </summary>
public class DatabaseBackupType : ISingleton
{
    #region Field

    [AllowNull]
    [MaybeNull]
    private SysType _manu;

    [AllowNull]
    [MaybeNull]
    private SysType _auto;

    #endregion

    #region Property


    /// <summary>
    /// Uses the same reflective scan as DatabaseBackupStatus.Items: every public property except
    /// Items is read, entries with Enabled true are kept, and the result is ordered by TypeCode,
    /// e.g. Manu (0) before Auto (1).
    /// </summary>
    public List<SysType> Items
    {
        get
        {
            List<SysType> list = [];

            IEnumerable<PropertyInfo> props = GetType().GetProperties()
                .Where(p => p.Name != nameof(Items));

            foreach (PropertyInfo item in props)
            {
                if (item.GetValue(this) is SysType type && type.Enabled == true)
                {
                    list.Add(type);
                }
            }

            return list.OrderBy(s => s.TypeCode).ToList();
        }
    }

    /// <summary>
    /// 手动
    /// </summary>
    public SysType Manu
    {
        get
        {
            _manu ??= new SysType { TypeCode = 0 };
            _manu.TypeName = L.Text[nameof(Manu)];
            return _manu;
        }
    }

    /// <summary>
    /// 自动
    /// </summary>
    public SysType Auto
    {
        get
        {
            _auto ??= new SysType { TypeCode = 1 };
            _auto.TypeName = L.Text[nameof(Auto)];
            return _auto;
        }
    }

    #endregion
}
