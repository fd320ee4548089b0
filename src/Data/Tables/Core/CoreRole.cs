/*
 * A named role with an active flag and creation time, linked to users through CoreUserRole.
 */
namespace zaldeTia.Data.Tables.Core
{
    public class CoreRole
    {
        public int RoleId { get; set; }
        public string RoleName { get; set; } = string.Empty;
        public bool IsActive { get; set; }
        public DateTime CreatedAt { get; set; }
    }
}
