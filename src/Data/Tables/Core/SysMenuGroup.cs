/*
 * Groups menu entries under one module through ModuleId, with its own icon, DisplayOrder and
 * independent IsActive and IsDeleted flags.
 */
namespace zaldeTia.Data.Tables.Core
{
    public class SysMenuGroup
    {
        public int MenuGroupId { get; set; }
        public int ModuleId { get; set; }
        public string GroupName { get; set; } = string.Empty;
        public string? Icon { get; set; }
        public int DisplayOrder { get; set; }
        public bool IsActive { get; set; }
        public bool IsDeleted { get; set; }
        public SysModule? SysModule { get; set; }
    }
}
