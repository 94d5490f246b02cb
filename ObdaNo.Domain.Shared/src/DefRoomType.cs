/*
 * Defines three room-type entries, codes 0 to 2, as shared, lazily created SysType objects
 * relabeled from the localizer on every read.
 */
using System.Diagnostics.CodeAnalysis;
using Furion.DependencyInjection;
using Domain.Shared;
using Furion.Localization;

namespace ObdaNo.Domain.Shared;

/// <summary>
/// 房型房警设置
/// </summary>
public class DefRoomType : ISingleton
{
    #region Field

    [AllowNull]
    [MaybeNull]
    private SysType _defRoomType1;

    [AllowNull]
    [MaybeNull]
    private SysType _defRoomType2;

    [AllowNull]
    [MaybeNull]
    private SysType _defRoomType3;
    #endregion

    #region Property
    public SysType DefRoomType1
    {
        get
        {
            _defRoomType1 ??= new SysType { TypeCode = 0 };
            _defRoomType1.TypeName = L.Text[nameof(DefRoomType1)];
            return _defRoomType1;
        }
    }

    public SysType DefRoomType2
    {
        get
        {
            _defRoomType2 ??= new SysType { TypeCode = 1 };
            _defRoomType2.TypeName = L.Text[nameof(DefRoomType2)];
            return _defRoomType2;
        }
    }

    public SysType DefRoomType3
    {
        get
        {
            _defRoomType3 ??= new SysType { TypeCode = 2 };
            _defRoomType3.TypeName = L.Text[nameof(DefRoomType3)];
            return _defRoomType3;
        }
    }

    /// <summary>
    /// Lists all three in declaration order without checking Enabled. Because each getter runs
    /// here, reading Items also creates and relabels any entry not yet created.
    /// </summary>
    public List<SysType> Items =>
    [
        DefRoomType1,
        DefRoomType2,
        DefRoomType3
    ];
    #endregion
}
