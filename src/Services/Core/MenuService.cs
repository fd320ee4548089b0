/*
 * Builds the navigation menu for one module from the database. It finds the active module by its
 * code, then the module's active groups in display order. Each group carries its own active menu
 * items, also in display order. The results are mapped into view models for rendering.
 */
using zaldeTia.Data;
using zaldeTia.ViewModels.Core;

namespace zaldeTia.Services.Core
{
    public class MenuService
    {
        private readonly ErpDbContext _db;

        public MenuService(ErpDbContext db)
        {
            _db = db;
        }

        public MenuVM GetMenu(string moduleCode)
        {
            // First throws when no active module has this code, so an unknown or inactive code
            // fails instead of returning an empty menu.
            var module = _db.SysModules
                .First(x => x.ModuleCode == moduleCode && x.IsActive);

            // The item query runs inside each group's projection, so a group with no active items
            // gets an empty list. Null text and link fields become empty strings, and the link
            // fields are trimmed.
            var groups = _db.SysMenuGroups
                .Where(g => g.ModuleId == module.ModuleId && g.IsActive)
                .OrderBy(g => g.DisplayOrder)
                .Select(g => new MenuGroupVM
                {
                    GroupName = g.GroupName ?? string.Empty,

                    Items = _db.SysMenus
                        .Where(m => m.MenuGroupId == g.MenuGroupId && m.IsActive)
                        .OrderBy(m => m.DisplayOrder)
                        .Select(m => new MenuItemVM
                        {
                            MenuText = m.MenuText ?? string.Empty,
                            Controller = m.Controller == null ? string.Empty : m.Controller.Trim(),
                            Action = m.Action == null ? string.Empty : m.Action.Trim(),
                            MenuUrl = m.MenuUrl == null ? string.Empty : m.MenuUrl.Trim(),
                            Icon = m.Icon == null ? string.Empty : m.Icon.Trim()
                        })
                        .ToList()
                })
                .ToList();

            return new MenuVM
            {
                ModuleName = module.ModuleName ?? string.Empty,
                Groups = groups
            };
        }
    }
}
