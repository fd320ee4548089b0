/*
 * One menu entry within a menu group. It carries optional controller, action, route-value and URL
 * targets plus an icon. DisplayOrder sorts it, and IsActive and IsDeleted are separate flags.
 */
namespace zaldeTia.Data.Tables.Core
{
    public class SysMenu
    {
        public int MenuId { get; set; }
        public int MenuGroupId { get; set; }
        public string MenuText { get; set; } = string.Empty;
        public string? Controller { get; set; }
        public string? Action { get; set; }
        public string? RouteValues { get; set; }
        public string? MenuUrl { get; set; }
        public string? Icon { get; set; }
        public int DisplayOrder { get; set; }
        public bool IsActive { get; set; }
        public bool IsDeleted { get; set; }
        public SysMenuGroup? SysMenuGroup { get; set; }
    }
}
