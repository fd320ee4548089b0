/*
 * Sets up the Library module's navigation and starting settings: the LIBRARY module row, nine menu
 * groups, menu entries with icon names and a default set of configuration values. The module and
 * new groups are saved at once so their ids can be looked up. Menus and settings are then written
 * in one final SaveChanges. Unlike the School seed, it also reorders and reactivates existing
 * groups, clears their deleted flag, and keeps a menu's stored icon when none is passed.
 */
using System.Linq;
using zaldeTia.Data.Tables.Core;
using zaldeTia.Data.Tables.Library;

namespace zaldeTia.Data.Seed;

public static class LibrarySeed
{
    public static void Seed(ErpDbContext db)
    {
        if (!db.SysModules.Any(x => x.ModuleCode == "LIBRARY"))
        {
            db.SysModules.Add(new SysModule
            {
                ModuleCode = "LIBRARY",
                ModuleName = "Library",
                DisplayOrder = 2,
                IsActive = true
            });
            // Saved now so the First query below finds the module and its generated id.
            db.SaveChanges();
        }

        var module = db.SysModules.First(x => x.ModuleCode == "LIBRARY");
        // New groups are saved inside AddMenuGroup; changes to existing groups wait for the final
        // SaveChanges.
        AddMenuGroup(db, module.ModuleId, "Dashboard", 1);
        AddMenuGroup(db, module.ModuleId, "Masters", 2);
        AddMenuGroup(db, module.ModuleId, "Acquisition", 3);
        AddMenuGroup(db, module.ModuleId, "Membership", 4);
        AddMenuGroup(db, module.ModuleId, "Circulation", 5);
        AddMenuGroup(db, module.ModuleId, "Finance", 6);
        AddMenuGroup(db, module.ModuleId, "Search", 7);
        AddMenuGroup(db, module.ModuleId, "Reports", 8);
        AddMenuGroup(db, module.ModuleId, "Settings", 9);

        // Group throws if a name is missing, so these names must match the ones passed to
        // AddMenuGroup above.
        var dash = Group(db, module.ModuleId, "Dashboard");
        var masters = Group(db, module.ModuleId, "Masters");
        var acq = Group(db, module.ModuleId, "Acquisition");
        var membership = Group(db, module.ModuleId, "Membership");
        var circ = Group(db, module.ModuleId, "Circulation");
        var fin = Group(db, module.ModuleId, "Finance");
        var search = Group(db, module.ModuleId, "Search");
        var reports = Group(db, module.ModuleId, "Reports");
        var settings = Group(db, module.ModuleId, "Settings");

        AddMenu(db, dash, "Library Dashboard", "LibraryHome", "Index", 1, "layout-dashboard");
        AddMenu(db, masters, "Book Titles", "LibBookTitle", "Index", 1, "book-marked");
        AddMenu(db, masters, "Authors", "LibAuthor", "Index", 2, "user-pen");
        AddMenu(db, masters, "Publishers", "LibPublisher", "Index", 3, "building-2");
        AddMenu(db, masters, "Categories", "LibCategory", "Index", 4, "tags");
        AddMenu(db, masters, "Locations / Racks", "LibLocation", "Index", 5, "map-pin");
        AddMenu(db, acq, "Purchase", "LibPurchase", "Index", 1, "shopping-cart");
        AddMenu(db, acq, "Purchase Receipt", "LibPurchaseReceipt", "Index", 2, "package-check");
        AddMenu(db, acq, "Book Accession", "LibBookAccession", "Index", 3, "barcode");
        AddMenu(db, membership, "Library Members", "LibMember", "Index", 1, "id-card");
        // Three entries share the LibCirculation controller and differ only by action; each is its
        // own row because the key is group plus text.
        AddMenu(db, circ, "Book Issue", "LibCirculation", "Issue", 1, "book-up");
        AddMenu(db, circ, "Book Return", "LibCirculation", "Return", 2, "book-down");
        AddMenu(db, circ, "Book Renewal", "LibCirculation", "Renewal", 3, "refresh-cw");
        AddMenu(db, circ, "Overdue Books", "LibOverdue", "Index", 4, "clock-alert");
        AddMenu(db, fin, "Fine Register", "LibFine", "Index", 1, "receipt-text");
        AddMenu(db, search, "Book Search", "LibSearch", "Index", 1, "search");
        AddMenu(db, reports, "Accession Register", "LibReport", "AccessionRegister", 1, "list");
        AddMenu(db, reports, "Issue Register", "LibReport", "IssueRegister", 2, "clipboard-list");
        AddMenu(db, reports, "Overdue Report", "LibReport", "Overdue", 3, "file-warning");
        AddMenu(db, reports, "Member History", "LibReport", "MemberHistory", 4, "history");
        AddMenu(db, reports, "Fine Report", "LibReport", "Fine", 5, "file-bar-chart");
        AddMenu(db, reports, "Purchase Report", "LibReport", "Purchase", 6, "file-spreadsheet");
        AddMenu(db, settings, "Library Configuration", "LibConfig", "Index", 1, "settings-2");

        // This call only queues config rows. The SaveChanges below writes them together with the
        // menu changes, and it still runs for the menus if the config step gave up.
        SeedDefaultConfigs(db);
        db.SaveChanges();
    }

    private static SysMenuGroup Group(ErpDbContext db, int moduleId, string name) =>
        db.SysMenuGroups.First(x => x.ModuleId == moduleId && x.GroupName == name);

    /// <summary>
    /// Existing groups take the passed order, are reactivated and have IsDeleted cleared, so a
    /// group removed in the database comes back on the next run.
    /// </summary>
    private static void AddMenuGroup(ErpDbContext db, int moduleId, string groupName, int order)
    {
        var g = db.SysMenuGroups.FirstOrDefault(x => x.ModuleId == moduleId && x.GroupName == groupName);
        if (g == null)
        {
            db.SysMenuGroups.Add(new SysMenuGroup { ModuleId = moduleId, GroupName = groupName, DisplayOrder = order, IsActive = true });
            db.SaveChanges();
        }
        else
        {
            g.DisplayOrder = order;
            g.IsActive = true;
            g.IsDeleted = false;
        }
    }

    /// <summary>
    /// Keyed by group id and exact menu text. Unlike the School version, no MenuUrl is set, and a
    /// null icon leaves the stored icon in place.
    /// </summary>
    private static void AddMenu(
        ErpDbContext db,
        SysMenuGroup group,
        string menuText,
        string controller,
        string action,
        int displayOrder,
        string? icon = null)
    {
        var existing = db.SysMenus.FirstOrDefault(x => x.MenuGroupId == group.MenuGroupId && x.MenuText == menuText);
        if (existing == null)
        {
            db.SysMenus.Add(new SysMenu
            {
                MenuGroupId = group.MenuGroupId,
                MenuText = menuText,
                Controller = controller,
                Action = action,
                DisplayOrder = displayOrder,
                Icon = icon,
                IsActive = true
            });
        }
        else
        {
            existing.Controller = controller;
            existing.Action = action;
            existing.DisplayOrder = displayOrder;
            existing.Icon = icon ?? existing.Icon;
            existing.IsActive = true;
            // Clearing the flag restores a menu marked as deleted, so that mark lasts only until
            // the next run.
            existing.IsDeleted = false;
        }
    }

    /// <summary>
    /// Inserts the four default settings only when the database is reachable and the config table
    /// has no rows at all. Any exception, such as one from a table that does not exist yet, is
    /// swallowed.
    /// </summary>
    private static void SeedDefaultConfigs(ErpDbContext db)
    {
        try
        {
            if (!db.Database.CanConnect()) return;
            // This check is all or nothing: a single existing row with any key stops all four
            // defaults, so a missing key is not filled in later.
            if (db.LibConfigs.Any()) return;

            // Numbers are stored as text, such as a 14-day loan period and a limit of three active
            // issues, and Accession.Seq starts at 0 as the last used sequence.
            db.LibConfigs.AddRange(
                new LibConfig { ConfigKey = "Accession.Prefix", ConfigValue = "ACC", ConfigGroup = "Accession", Description = "Accession number prefix" },
                new LibConfig { ConfigKey = "Accession.Seq", ConfigValue = "0", ConfigGroup = "Accession", Description = "Last accession sequence" },
                new LibConfig { ConfigKey = "Issue.DefaultLoanDays", ConfigValue = "14", ConfigGroup = "Issue", Description = "Default loan period in days" },
                new LibConfig { ConfigKey = "Issue.MaxBooksPerMember", ConfigValue = "3", ConfigGroup = "Issue", Description = "Maximum active issues per member" });
        }
        catch
        {
            // Library tables may not exist yet if migration hasn't been applied.
        }
    }
}
