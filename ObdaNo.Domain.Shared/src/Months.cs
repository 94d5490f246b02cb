using Domain.Shared;
using Furion.DependencyInjection;
using Furion.Localization;

namespace ObdaNo.Domain.Shared;

/// <summary>
///     月份 1..12 (夏令时设置)
/// </summary>
public class Months : ISingleton, IPrivateDependency
{
    private readonly SysType[] _months = Enumerable.Range(1, 12).Select(m => new SysType { TypeCode = m }).ToArray();

    /// <summary>
    ///     The cached entries, with the name read again from the localizer ("Month1".."Month12").
    /// </summary>
    public List<SysType> Items
    {
        get
        {
            foreach (var month in _months)
                month.TypeName = L.Text["Month" + month.TypeCode];
            return [.. _months];
        }
    }
}
