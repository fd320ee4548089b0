/*
 * Join row pairing one user with one role. Both navigations stay null unless they are loaded.
 */
namespace zaldeTia.Data.Tables.Core
{
    public class CoreUserRole
    {
        public int UserId { get; set; }
        public int RoleId { get; set; }
        public CoreUser? CoreUser { get; set; }
        public CoreRole? CoreRole { get; set; }
    }
}
