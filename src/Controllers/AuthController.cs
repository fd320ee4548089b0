/*
 * Handles sign-in and sign-out by keeping the signed-in user's identity in session values. The
 * POST login finds an active, non-deleted user by user name, checks the typed password against the
 * stored bcrypt hash, then writes the session keys that SecureController and the school
 * controllers read as proof of login. Sign-out clears the whole session, so every key written here
 * is removed at once.
 */
using BCrypt.Net;
using zaldeTia.Data;
using zaldeTia.Data.Tables.Core;
using zaldeTia.ViewModels.Auth;
using Microsoft.AspNetCore.Mvc;

namespace zaldeTia.Controllers
{
  public class AuthController : Controller
  {
    private readonly ErpDbContext _context;

    public AuthController(ErpDbContext context)
    {
      _context = context;
    }
    // ============================================================
    // GET: Login
    // ============================================================
    [HttpGet]
    public IActionResult Login()
    {
      return View(new LoginVM());
    }

    // ============================================================
    // POST: Login
    // ============================================================
    [HttpPost]
    [ValidateAntiForgeryToken]
    public IActionResult Login([FromForm] LoginVM model)
    {
      if (!ModelState.IsValid)
        return View(model);

      // Exact match on user name; if several rows share it, the first one is taken.
      CoreUser? user = _context.CoreUsers
          .FirstOrDefault(x => x.UserName == model.Username);

      if (user == null || !user.IsActive || user.IsDeleted)
      {
        ViewBag.Error = "Invalid username or inactive user";
        return View(model);
      }

      if (string.IsNullOrEmpty(user.PasswordHash))
      {
        // No password set: an administrator must set or reset one
        ViewBag.Error = "Invalid username or password";
        return View(model);
      }

      // Verify hashes the typed password with the salt held inside the stored hash and compares
      // the results, so these flags must match the ones used when the hash was made.
      bool isValid = BCrypt.Net.BCrypt.Verify(
        model.Password,
        user.PasswordHash,
        enhancedEntropy: false,
        hashType: HashType.SHA384
      );

      if (!isValid)
      {
        ViewBag.Error = "Invalid username or password";
        return View(model);
      }

      HttpContext.Session.SetString("IsLoggedIn", "true");
      // UserId is the key the other controllers test for null to decide whether a request is
      // signed in.
      HttpContext.Session.SetString("UserId", user.UserId.ToString());
      HttpContext.Session.SetString("UserName", user.UserName ?? "");
      HttpContext.Session.SetString("DisplayName", user.DisplayName ?? "");
      // Stored as the text True or False, from bool.ToString.
      HttpContext.Session.SetString("IsAdmin", user.IsAdmin.ToString());

      // The session is already set here, so the password page is reached as a signed-in user.
      if (user.MustChangePassword)
      {
        // Redirect to Password Change Page
        return RedirectToAction("MyPassword", "CoreUser");
      }

      return RedirectToAction("Index", "Dashboard");
    }

    // ============================================================
    // LOGOUT
    // ============================================================
    public IActionResult Logout()
    {
      HttpContext.Session.Clear();
      return RedirectToAction("Login");
    }
  }
}
