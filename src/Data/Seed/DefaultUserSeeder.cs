/*
 * Creates the first administrator only while the user table is completely empty, taking the name
 * and password from configuration. The password is hashed with BCrypt. The new user is linked to
 * the Admin role, reused if present or created if not, through one user-role row written in a
 * single SaveChanges.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.EntityFrameworkCore;
using System;
using System.Linq;
using zaldeTia.Data.Tables.Core;

namespace zaldeTia.Data.Seed
{
    public static class DefaultUserSeeder
    {
        public static void Seed(
            ErpDbContext db,
            IConfiguration configuration)
        {
            // exit if any user exists
            var anyUser = db.CoreUsers
                .IgnoreQueryFilters()
                .Any();
            if (anyUser)
                return;
            var username = configuration["DefaultUserName"]
                ?.Trim();
            var password = configuration["DefaultPassword"];
            // A blank user name falls back to "admin"; the password comes from configuration only
            // (appsettings.json), and the account is flagged to change it at first sign-in.
            if (string.IsNullOrWhiteSpace(username))
                username = "admin";

            if (string.IsNullOrWhiteSpace(password))
                throw new InvalidOperationException("DefaultPassword is not configured.");

            // The name limit and the six-character minimum count characters, but the upper bound
            // counts UTF-8 bytes, because BCrypt reads at most 72 bytes. For example, a
            // 40-character password made of two-byte characters is 80 bytes and is rejected.
            if (username.Length > 100 ||
     password.Length < 6 ||
     System.Text.Encoding.UTF8.GetByteCount(password) > 72)
            {
                throw new InvalidOperationException(
                    "Invalid default user configuration. Check username and password requirements.");
            }

            // role

            var role =
                db.CoreRoles.IgnoreQueryFilters()
                .FirstOrDefault(x => x.RoleName == "Admin");
            if (role == null)
            {
                role = new CoreRole
                {
                    RoleName = "Admin",
                    IsActive = true,
                    CreatedAt = DateTime.UtcNow
                };
            }
            // The user is never added to CoreUsers directly. Adding the link row makes EF insert
            // the new user along with it, and the role too when it is new.
            var user = new CoreUser
            {
                UserName = username,
                DisplayName = "Administrator",
                PasswordHash =
                    BCrypt.Net.BCrypt.HashPassword(password),
                IsAdmin = true,
                IsActive = true,
                MustChangePassword = true,
                CreatedAt = DateTime.UtcNow
            };

            db.CoreUserRoles.Add(
                new CoreUserRole
                {
                    CoreUser = user,
                    CoreRole = role
                });

            db.SaveChanges();

        }
        
    }
}
