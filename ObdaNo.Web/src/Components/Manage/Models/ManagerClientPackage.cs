namespace ObdaNo.Web.Components.Manage.Models;

/// <summary>
/// 客户端安装包清单。
/// </summary>
public sealed record ManagerClientPackage(string FileName, string Url);
