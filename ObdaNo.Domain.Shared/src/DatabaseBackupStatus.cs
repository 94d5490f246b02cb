/*
 * Describes four backup states (in progress, success, failed, cancelled; codes 0 to 3) as a shared
 * singleton of lazily created SysType entries, each relabeled from the localizer on every read.
 * Items reflects over the public properties to list the enabled entries sorted by TypeCode.
 */
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using Domain.Shared;
using Furion.DependencyInjection;
using Furion.Localization;

namespace ObdaNo.Domain.Shared;

public class DatabaseBackupStatus : ISingleton
{
    #region Field

    [AllowNull]
    [MaybeNull]
    private SysType _inProgress;

    [AllowNull]
    [MaybeNull]
    private SysType _success;

    [AllowNull]
    [MaybeNull]
    private SysType _failed;

    [AllowNull]
    [MaybeNull]
    private SysType _cancelled;

    #endregion

    #region Property


    /// <summary>
    /// None of these entries sets Enabled when created, so whether any appear here depends on
    /// SysType's default for Enabled. If that default is not true, the list is empty.
    /// </summary>
    public List<SysType> Items
    {
        get
        {
            List<SysType> list = [];

            // Skips Items itself so that the reflective GetValue does not re-enter this getter.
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
    /// 进行中
    /// </summary>
    public SysType InProgress
    {
        get
        {
            _inProgress ??= new SysType { TypeCode = 0 };
            _inProgress.TypeName = L.Text[nameof(InProgress)];
            return _inProgress;
        }
    }

    /// <summary>
    /// 成功
    /// </summary>
    public SysType Success
    {
        get
        {
            _success ??= new SysType { TypeCode = 1 };
            _success.TypeName = L.Text[nameof(Success)];
            return _success;
        }
    }

    /// <summary>
    /// 失败
    /// </summary>
    public SysType Failed
    {
        get
        {
            _failed ??= new SysType { TypeCode = 2 };
            _failed.TypeName = L.Text[nameof(Failed)];
            return _failed;
        }
    }

    /// <summary>
    /// 已取消
    /// </summary>
    public SysType Cancelled
    {
        get
        {
            _cancelled ??= new SysType { TypeCode = 3 };
            _cancelled.TypeName = L.Text[nameof(Cancelled)];
            return _cancelled;
        }
    }

    #endregion
}
