/*
 * Has the same four fields as the password change request, each starting as an empty string.
 */
namespace ObdaNo.Application.Contracts.Dtos.Employees
{
    public class GetPasswordDto
    {
        public string UserId { get; set; } = string.Empty;
        public string Password { get; set; } = string.Empty;
        public string NewPassword { get; set; } = string.Empty;
        public string ConfirmNewPassword { get; set; } = string.Empty;
    }
}
