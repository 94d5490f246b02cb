/*
 * Carries an expected business outcome as a success flag plus optional detail text; the factories
 * set the flag, and Failure takes a non-nullable detail.
 */
namespace ObdaNo.Web.Components.Manage.Models;

/// <summary>
/// 管理端操作的可预期业务结果。
/// </summary>
public sealed record ManagerOperationResult(bool Succeeded, string? Detail = null)
{
    public static ManagerOperationResult Success(string? detail = null) =>
        new(true, detail);

    public static ManagerOperationResult Failure(string detail) =>
        new(false, detail);
}
