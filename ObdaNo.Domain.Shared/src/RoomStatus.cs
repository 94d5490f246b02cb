/*
 * Provides the room states as shared SysType objects. Each is created once with its code taken
 * from the matching RoomStatusEnum member, and renamed from the localizer on every read using the
 * property name as the key.
 */
using Furion.DependencyInjection;
using Furion.Localization;
using Infrastructure.Shared.Extensions;
using System.Diagnostics.CodeAnalysis;
using Domain.Shared;
namespace ObdaNo.Domain.Shared
{
    /// <summary>
    /// Registered as a singleton through ISingleton, so readers resolving it from the container
    /// share the same seven objects.
    /// </summary>
    public class RoomStatus: ISingleton
    {
        [AllowNull]
        public SysType VacantClean
        {
            get
            {
                // Only the code is fixed at creation. The name set below is overwritten on each
                // read, so after a culture change the shared object carries the new text.
                field ??= new() { TypeCode = RoomStatusEnum.VacantClean.ToInt() };
                field.TypeName = L.Text[nameof(VacantClean)];
                return field;
            }
        }
        [AllowNull]
        public SysType Occupy
        {
            get
            {
                field ??= new() { TypeCode = RoomStatusEnum.Occupy.ToInt() };
                field.TypeName = L.Text[nameof(Occupy)];
                return field;
            }
        }

        [AllowNull]
        public SysType Maintaining
        {
            get
            {
                field ??= new() { TypeCode = RoomStatusEnum.Maintaining.ToInt() };
                field.TypeName = L.Text[nameof(Maintaining)];
                return field;
            }
        }
        [AllowNull]
        public SysType VacantDirty
        {
            get
            {
                field ??= new() { TypeCode = RoomStatusEnum.VacantDirty.ToInt() };
                field.TypeName = L.Text[nameof(VacantDirty)];
                return field;
            }
        }
        [AllowNull]
        public SysType Reserved
        {
            get
            {
                field ??= new() { TypeCode = RoomStatusEnum.Reserved.ToInt() };
                field.TypeName = L.Text[nameof(Reserved)];
                return field;
            }
        }
        [AllowNull]
        public SysType Undefined
        {
            get
            {
                field ??= new() { TypeCode = RoomStatusEnum.Undefined.ToInt() };
                field.TypeName = L.Text[nameof(Undefined)];
                return field;
            }
        }
        [AllowNull]
        public SysType Other
        {
            get
            {
                // Other follows the same pattern; nameof keeps the localization key in step with
                // the property name.
                field ??= new() { TypeCode = RoomStatusEnum.Other.ToInt() };
                field.TypeName = L.Text[nameof(Other)];
                return field;
            }
        }
    }
}
