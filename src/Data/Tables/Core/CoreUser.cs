/*
 * Login account with a stored password hash, profile fields, admin, active and must-change flags,
 * and creation, update and deletion stamps.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace zaldeTia.Data.Tables.Core
{
    public class CoreUser
    {
        public int UserId { get; set; }
        public string? UserName { get; set; }
        public string? DisplayName { get; set; }
        public string? PasswordHash { get; set; }
        /// <summary>
        /// NotMapped keeps the plain Password out of every table and query. Only PasswordHash is
        /// persisted, so Password is null on any user loaded from the database.
        /// </summary>
        [NotMapped]
        public string? Password { get; set; }
        public string? EmailId { get; set; }
        public string? MobileNo { get; set; }
        public bool IsAdmin { get; set; }
        public bool IsActive { get; set; } = true;
        public bool MustChangePassword { get; set; }
        public bool IsDeleted { get; set; }
        public DateTime CreatedAt { get; set; }
        public int? CreatedBy { get; set; }
        public DateTime? UpdatedAt { get; set; }
        public int? UpdatedBy { get; set; }
        public DateTime? DeletedOn { get; set; }
        public int? DeletedBy { get; set; }
    }
}
