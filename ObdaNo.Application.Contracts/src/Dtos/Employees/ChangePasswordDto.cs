/*
 * Carries a password change: user ID, current password and the new password entered twice, each
 * defaulting to an empty string.
 */
namespace ObdaNo.Application.Contracts.Dtos.Employees
{
    public class ChangePasswordDto
    {
        public string UserId { get; set; } = string.Empty;
        public string Password { get; set; } = string.Empty;
        public string NewPassword { get; set; } = string.Empty;
        public string ConfirmNewPassword { get; set; } = string.Empty;

    }

}
