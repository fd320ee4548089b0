/*
 * Models a menu as a three-level tree: a module holds named groups, and each group holds items
 * that give text, controller, action, URL and icon. Every list starts empty, so a view can loop
 * over it without a null check.
 */
namespace zaldeTia.ViewModels.Core
{
    public class MenuVM
    {
        public string ModuleName { get; set; } = string.Empty;
        public List<MenuGroupVM> Groups { get; set; } = new();
    }

    public class MenuGroupVM
    {
        public string GroupName { get; set; } = string.Empty;
        public List<MenuItemVM> Items { get; set; } = new();
    }

    public class MenuItemVM
    {
        public string MenuText { get; set; } = string.Empty;
        public string Controller { get; set; } = string.Empty;
        public string Action { get; set; } = string.Empty;
        public string MenuUrl { get; set; } = string.Empty;
        public string Icon { get; set; } = string.Empty;
    }
}
