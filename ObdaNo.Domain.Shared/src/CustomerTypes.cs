/*
 * Exposes two customer types as a shared singleton. Each property creates its SysType once (codes
 * 0 and 1) and refreshes TypeName from the localizer on every read.
 */
using System.Diagnostics.CodeAnalysis;
using Furion.DependencyInjection;
using Domain.Shared;
using Furion.Localization;

namespace ObdaNo.Domain.Shared;

/// <summary>
/// 客户类型
/// </summary>
public class CustomerTypes : ISingleton
{
    #region Field

    [AllowNull]
    [MaybeNull]
    private SysType _individualGuest;

    [AllowNull]
    [MaybeNull]
    private SysType _groupGuest;

    #endregion

    #region Property

    /// <summary>
    /// Unlike CardType.Items, this lists its entries by name, ignores Enabled, and builds a new
    /// list on each read.
    /// </summary>
    public List<SysType> Items =>
    [
        Individual_Guest,
        Group_Guest,
    ];

    public SysType Individual_Guest
    {
        get
        {
            _individualGuest ??= new SysType { TypeCode = 0 };
            _individualGuest.TypeName = L.Text[nameof(Individual_Guest)];
            return _individualGuest;
        }
    }

    public SysType Group_Guest
    {
        get
        {
            _groupGuest ??= new SysType { TypeCode = 1 };
            _groupGuest.TypeName = L.Text[nameof(Group_Guest)];
            return _groupGuest;
        }
    }

    #endregion
}
