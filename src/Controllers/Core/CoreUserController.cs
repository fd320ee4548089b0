/*
 * Manages CoreUser rows: listing users not flagged deleted, creating or editing one, changing or
 * resetting passwords, and soft deletion. Every action works through the injected ErpDbContext and
 * passes result text to the next page through TempData["Success"] or TempData["Error"]. Posted
 * passwords are turned into BCrypt hashes stored in PasswordHash. ResetPassword sets
 * MustChangePassword, which ChangePassword and MyPassword clear once the old password is verified.
 */
using zaldeTia.Data;                        // ✅ REQUIRED
using zaldeTia.Data.Tables.Core;
using zaldeTia.ViewModels.Core;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using System.Linq;

namespace zaldeTia.Controllers.Core
{

    public class CoreUserController : Controller
    {
        private readonly ErpDbContext _context;

        public CoreUserController(ErpDbContext context)
        {
            _context = context;
        }

        #region =================================  CoreUserController / INDEX   =============================================
        public async Task<IActionResult> Index()
        {
            // Soft-deleted rows are hidden only here; FindAsync in the other actions still loads
            // them by id.
            var users = await _context.CoreUsers
                .Where(x => !x.IsDeleted)
                .OrderBy(x => x.DisplayName)
                .ToListAsync();

            return View(users);
        }
        #endregion

        #region ================================  CoreUserController / CREATE EDIT  ==========================================
        public async Task<IActionResult> CreateEdit(int id = 0)
        {
            // Id 0 is the create case; the same view posts back to CreateEdit, where UserId 0
            // selects add mode.
            if (id == 0)
                return View(new CoreUser());

            var model = await _context.CoreUsers.FindAsync(id);
            if (model == null) return NotFound();

            return View(model);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> CreateEdit(CoreUser model)
        {
            if (!ModelState.IsValid)
                return View(model);

            // 🔥 ADD MODE
            if (model.UserId == 0)
            {
                // This check does not filter IsDeleted, so a soft-deleted user's name stays taken.
                // On a duplicate the form is shown again with the error and nothing is saved.
                var exists = await _context.CoreUsers
                    .AnyAsync(x => x.UserName == model.UserName);

                if (exists)
                {
                    TempData["Error"] = "UserName already exists.";
                    return View(model);
                }

                // CreatedBy here, and UpdatedBy and DeletedBy in the admin actions below, are set
                // to the fixed id 1.
                model.CreatedAt = DateTime.Now;
                model.CreatedBy = 1;

                // A blank password means this path sets no hash. The old-password checks below
                // then fail for that user, because they require a non-empty hash.
                if (!string.IsNullOrWhiteSpace(model.Password))
                {
                    model.PasswordHash = BCrypt.Net.BCrypt.HashPassword(model.Password);
                }
                _context.CoreUsers.Add(model);

                TempData["Success"] = "User created successfully.";
            }

            // 🔥 EDIT MODE
            else
            {
                var user = await _context.CoreUsers.FindAsync(model.UserId);
                if (user == null) return NotFound();

                // Excluding the row's own UserId lets a user keep an unchanged name, while any
                // other row with that name, deleted or not, blocks the rename.
                if (await _context.CoreUsers.AnyAsync(x => x.UserName == model.UserName && x.UserId != model.UserId))
                {
                    TempData["Error"] = "UserName already exists.";
                    return View(model);
                }

                // UPDATE ONLY EDITABLE FIELDS
                user.UserName = model.UserName;
                user.DisplayName = model.DisplayName;
                user.EmailId = model.EmailId;
                user.MobileNo = model.MobileNo;
                user.IsAdmin = model.IsAdmin;

                // Password update optional
                if (!string.IsNullOrWhiteSpace(model.Password))
                {
                    user.PasswordHash = BCrypt.Net.BCrypt.HashPassword(model.Password);
                }

                user.UpdatedAt = DateTime.Now;
                user.UpdatedBy = 1;

                // The entity is already tracked from FindAsync, so Update marks all its columns
                // modified rather than only the changed ones.
                _context.CoreUsers.Update(user);

                TempData["Success"] = "User updated successfully.";
            }

            await _context.SaveChangesAsync();

            return RedirectToAction("Index");
        }



        #endregion

        #region ================================     CoreUserController  /   Change Password --  MySetting  =============
        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> ChangePassword(CoreChangePasswordVM model)
        {
            // The mismatch check runs before any database read; the ChangePassword view is
            // rendered again with the posted model.
            if (model.NewPassword != model.ConfirmPassword)
            {
                TempData["Error"] = "Passwords do not match.";
                return View(model);
            }

            var user = await _context.CoreUsers.FindAsync(model.UserId);
            if (user == null) return NotFound();

            // Verify hashes the typed old password with the salt held in PasswordHash and compares
            // the two. A null or empty hash short-circuits to false, for example for a user
            // created with a blank password.
            bool isValid = !string.IsNullOrEmpty(user.PasswordHash) && BCrypt.Net.BCrypt.Verify(
                model.OldPassword,
                user.PasswordHash
            );

            if (!isValid)
            {
                TempData["Error"] = "Old password incorrect.";
                return View(model);
            }

            user.PasswordHash = BCrypt.Net.BCrypt.HashPassword(model.NewPassword);
            user.UpdatedAt = DateTime.Now;
            // The user is recorded as updating their own row, and clearing MustChangePassword ends
            // a reset begun by ResetPassword.
            user.UpdatedBy = user.UserId;
            user.MustChangePassword = false;

            _context.CoreUsers.Update(user);
            await _context.SaveChangesAsync();

            TempData["Success"] = "Password changed successfully.";
            return RedirectToAction("Index");
        }
        #endregion

        #region ================================     CoreUserController  /   My  Password  ==================================
        public IActionResult MyPassword()
        {
            return View(new CoreChangePasswordVM());
        }
        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> MyPassword(CoreChangePasswordVM model)
        {
            if (model.NewPassword != model.ConfirmPassword)
            {
                TempData["Error"] = "Passwords do not match.";
                return View(model);
            }

            // The target user comes from the session's UserName rather than the posted model, so
            // the posted UserId plays no part here. An unmatched name gives 404.
            var userName = HttpContext.Session.GetString("UserName");

            var user = await _context.CoreUsers
                .FirstOrDefaultAsync(x => x.UserName == userName);

            if (user == null)
                return NotFound();

            bool isValid = !string.IsNullOrEmpty(user.PasswordHash) && BCrypt.Net.BCrypt.Verify(
                model.OldPassword,
                user.PasswordHash
            );

            if (!isValid)
            {
                TempData["Error"] = "Old password incorrect.";
                return View(model);
            }

            user.PasswordHash = BCrypt.Net.BCrypt.HashPassword(model.NewPassword);
            user.UpdatedAt = DateTime.Now;
            user.UpdatedBy = user.UserId;
            user.MustChangePassword = false;

            // No Update call is needed because the user was loaded by a tracked query.
            await _context.SaveChangesAsync();

            TempData["Success"] = "Password changed successfully.";
            // Unlike ChangePassword, success returns to the Dashboard Index rather than to the
            // user list.
            return RedirectToAction("Index", "Dashboard");
        }

        #endregion

        #region ================================     CoreUserController  /   Change Password --  Action Link  ===========
        [HttpGet]
        public async Task<IActionResult> ChangePassword(int id)
        {
            // Id 0 is treated as no user chosen and sends the browser back to the list.
            if (id == 0)
                return RedirectToAction("Index");

            var user = await _context.CoreUsers.FindAsync(id);
            if (user == null)
                return NotFound();

            // Only UserId is prefilled; the password fields arrive in the form posted to
            // ChangePassword.
            var model = new CoreChangePasswordVM
            {
                UserId = user.UserId
            };

            return View(model);
        }
        #endregion

        #region ================================     CoreUserController /   DELETE  =====================================
        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Delete(int id)
        {
            var user = await _context.CoreUsers.FindAsync(id);
            if (user == null) return NotFound();

            // Soft delete: the row stays, and Index filters it out by IsDeleted.
            user.IsDeleted = true;
            user.DeletedOn = DateTime.Now;
            user.DeletedBy = 1;

            _context.CoreUsers.Update(user);
            await _context.SaveChangesAsync();

            TempData["Success"] = "User deleted successfully.";
            return RedirectToAction("Index");
        }
        #endregion

        #region ================================     CoreUserController /   RESET PASSWORD  ============================
        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> ResetPassword(int id)
        {
            // The session holds IsAdmin as text, so it is compared with bool.TrueString, "True".
            // Any other value, including a missing entry, yields 403.
            if (HttpContext.Session.GetString("IsAdmin") != bool.TrueString)
                return StatusCode(StatusCodes.Status403Forbidden);

            var user = await _context.CoreUsers.FindAsync(id);
            if (user == null) return NotFound();

            // Four random bytes become eight uppercase hex characters; for example, bytes 0x1A
            // 0x2B 0x3C 0x4D give "1A2B3C4D".
            string temporaryPassword = Convert.ToHexString(System.Security.Cryptography.RandomNumberGenerator.GetBytes(4));

            user.PasswordHash = BCrypt.Net.BCrypt.HashPassword(temporaryPassword);
            // MustChangePassword flags the account until the user sets a new password through
            // ChangePassword or MyPassword.
            user.MustChangePassword = true;
            user.UpdatedAt = DateTime.Now;
            user.UpdatedBy = 1;

            await _context.SaveChangesAsync();

            // The plain temporary password appears once, through TempData, to whoever performed
            // the reset; only its hash is stored.
            TempData["Success"] = $"Password reset to '{temporaryPassword}'";
            return RedirectToAction("Index");
        }
        #endregion
    }
}
