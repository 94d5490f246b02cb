/*
 * Supplies one SysType per weekday, coded 1 for Monday through 7 for Sunday, as a singleton
 * service. Each property creates its entry on first read and keeps returning that same object, but
 * rewrites its TypeName from the localizer on every read, so names track the current culture.
 * Items gathers all seven in week order.
 */
using System.Diagnostics.CodeAnalysis;
using Domain.Shared;
using Furion.DependencyInjection;
using Furion.Localization;

namespace ObdaNo.Domain.Shared;

/// <summary>
///     星期类型
/// </summary>
public class WeekDays : ISingleton, IPrivateDependency
{
    /// <summary>
    /// Each day field stays null until its property is first read.
    /// </summary>
    [AllowNull] [MaybeNull] private SysType _friday;

    [AllowNull] [MaybeNull] private SysType _monday;

    [AllowNull] [MaybeNull] private SysType _saturday;

    [AllowNull] [MaybeNull] private SysType _sunday;

    [AllowNull] [MaybeNull] private SysType _thursday;

    [AllowNull] [MaybeNull] private SysType _tuesday;

    [AllowNull] [MaybeNull] private SysType _wednesday;

    /// <summary>
    /// Builds a new list on every read, which also re-localizes all seven names.
    /// </summary>
    public List<SysType> Items =>
    [
        Monday,
        Tuesday,
        Wednesday,
        Thursday,
        Friday,
        Saturday,
        Sunday
    ];

    /// <summary>
    ///     周一
    /// </summary>
    public SysType Monday
    {
        get
        {
            // Created only once, so TypeCode stays 1 for the life of the singleton.
            _monday ??= new SysType
            {
                TypeCode = 1
            };
            // Runs on every read, not just creation, so a caller holding the object sees its name
            // change after a later read under another culture.
            _monday.TypeName = L.Text["Monday"];

            return _monday;
        }
    }

    /// <summary>
    ///     周二
    /// </summary>
    public SysType Tuesday
    {
        get
        {
            _tuesday ??= new SysType
            {
                TypeCode = 2
            };
            _tuesday.TypeName = L.Text["Tuesday"];

            return _tuesday;
        }
    }

    /// <summary>
    ///     周三
    /// </summary>
    public SysType Wednesday
    {
        get
        {
            _wednesday ??= new SysType
            {
                TypeCode = 3
            };
            _wednesday.TypeName = L.Text["Wednesday"];

            return _wednesday;
        }
    }

    /// <summary>
    ///     周四
    /// </summary>
    public SysType Thursday
    {
        get
        {
            _thursday ??= new SysType
            {
                TypeCode = 4
            };
            _thursday.TypeName = L.Text["Thursday"];

            return _thursday;
        }
    }

    /// <summary>
    ///     周五
    /// </summary>
    public SysType Friday
    {
        get
        {
            _friday ??= new SysType
            {
                TypeCode = 5
            };
            _friday.TypeName = L.Text["Friday"];

            return _friday;
        }
    }

    /// <summary>
    ///     周六
    /// </summary>
    public SysType Saturday
    {
        get
        {
            _saturday ??= new SysType
            {
                TypeCode = 6
            };
            _saturday.TypeName = L.Text["Saturday"];

            return _saturday;
        }
    }

    /// <summary>
    ///     周日
    /// </summary>
    public SysType Sunday
    {
        get
        {
            // Sunday is 7 here, unlike DayOfWeek where it is 0.
            _sunday ??= new SysType
            {
                TypeCode = 7
            };
            _sunday.TypeName = L.Text["Sunday"];

            return _sunday;
        }
    }
}
