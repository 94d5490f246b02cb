/*
 * Holds two check-in room states as a shared singleton, each a lazily created SysType with a fixed
 * TypeCode (0 and 1) whose TypeName is read again from the localizer, keyed by the property name,
 * on every access.
 */
using System.Diagnostics.CodeAnalysis;
using Domain.Shared;
using Furion.DependencyInjection;
using Furion.Localization;

namespace ObdaNo.Domain.Shared;

public class CheckInInfoState : ISingleton
{
    #region Field

    [AllowNull]
    [MaybeNull]
    private SysType _checkedOutRoom;

    [AllowNull]
    [MaybeNull]
    private SysType _unCheckedOutRoom;

    #endregion

    #region Property

    public SysType Checked_Out_Room
    {
        get
        {
            _checkedOutRoom ??= new SysType { TypeCode = 0 };
            _checkedOutRoom.TypeName = L.Text[nameof(Checked_Out_Room)];
            return _checkedOutRoom;
        }
    }

    public SysType UnChecked_Out_Room
    {
        get
        {
            _unCheckedOutRoom ??= new SysType { TypeCode = 1 };
            _unCheckedOutRoom.TypeName = L.Text[nameof(UnChecked_Out_Room)];
            return _unCheckedOutRoom;
        }
    }

    #endregion
}
