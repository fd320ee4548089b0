/*
 * Carries a user id with old, new and confirmation passwords; all three strings start empty rather
 * than null.
 */
namespace zaldeTia.ViewModels.Core
{
    public class CoreChangePasswordVM
    {
        public int UserId { get; set; }
        public string OldPassword { get; set; } = string.Empty;
        public string NewPassword { get; set; } = string.Empty;
        public string ConfirmPassword { get; set; } = string.Empty;
    }
}
