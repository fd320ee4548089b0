/*
 * Holds the username and password from a login form; both start as empty strings.
 */
namespace zaldeTia.ViewModels.Auth
{
    public class LoginVM
    {
        public string Username { get; set; } = string.Empty;
        public string Password { get; set; } = string.Empty;
    }
}
