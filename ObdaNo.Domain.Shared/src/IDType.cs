using Domain.Shared;
using Furion.DependencyInjection;
using Furion.Localization;

namespace ObdaNo.Domain.Shared;

/// <summary>
///     默认证件类型 (PaperType 为空时的初始数据)
/// </summary>
public class IDType : ISingleton, IPrivateDependency
{
    /// <summary>
    ///     制卡记录中"其他"证件类型的名称 (MakeCardRecord.IDType)
    /// </summary>
    public const string Others = nameof(Others);

    private static readonly string[] Names = ["身份证", "护照", "军官证", "驾驶证", "港澳通行证", "台胞证", "其他"];

    private readonly SysType[] _types = Names.Select((name, i) => new SysType { TypeCode = i }).ToArray();

    public List<SysType> Items
    {
        get
        {
            foreach (var type in _types)
                type.TypeName = L.Text[Names[type.TypeCode]];
            return [.. _types];
        }
    }
}
