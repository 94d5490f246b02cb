/*
 * Marks a user config as admin when its UserId equals "Admin" in any letter case.
 */
using Z.ExtensionMethods.VB;

namespace ObdaNo.Domain.Shared.Extensions;

public static class UserConfigExtension
{
    public static bool IsAdmin(this UserConfig userConfig)
    {
        if (userConfig.UserId.IsNullOrEmpty()) return false;

        return userConfig.UserId.Equals("Admin", StringComparison.OrdinalIgnoreCase);
    }
}
