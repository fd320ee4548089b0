/*
 * Builds the School module's navigation data: the SCHOOL module row, seven menu groups and the
 * menu entries under each. Running it again adds only what is missing. The module and each new
 * group are saved at once, because later steps look them up in the database by code and name to
 * get their generated ids. Menus are queued and written by the single SaveChanges at the end. The
 * order matters: module, then groups, then menus, since each step needs the ids of the one before.
 */
using System.Linq;
using zaldeTia.Data.Tables.Core;

namespace zaldeTia.Data.Seed
{
    public static class CoreSeed
    {
        public static void Seed(ErpDbContext db)
        {
            if (!db.SysModules.Any(x => x.ModuleCode == "SCHOOL"))
            {
                db.SysModules.Add(new SysModule { ModuleCode = "SCHOOL", ModuleName = "School", DisplayOrder = 1, IsActive = true });
                // Saving here gives the module its generated id. The First query below reads the
                // database rather than pending additions, so it would throw without this save.
                db.SaveChanges();
            }
            var schoolModule = db.SysModules.First(x => x.ModuleCode == "SCHOOL");

            // Groups that already exist are left as they are, so changing an order number here
            // does not reorder an existing group.
            AddMenuGroup(db, schoolModule.ModuleId, "Masters", 1);
            AddMenuGroup(db, schoolModule.ModuleId, "Teachers", 2);
            AddMenuGroup(db, schoolModule.ModuleId, "Students", 3);
            AddMenuGroup(db, schoolModule.ModuleId, "Fees", 4);
            AddMenuGroup(db, schoolModule.ModuleId, "Stocks", 5);
            AddMenuGroup(db, schoolModule.ModuleId, "Reports", 6);
            AddMenuGroup(db, schoolModule.ModuleId, "System", 7);

            // First throws if a group is missing, which can only happen here if a name differs
            // from the one passed to AddMenuGroup above.
            var mastersGroup = db.SysMenuGroups.First(x => x.ModuleId == schoolModule.ModuleId && x.GroupName == "Masters");
            var teachersGroup = db.SysMenuGroups.First(x => x.ModuleId == schoolModule.ModuleId && x.GroupName == "Teachers");
            var studentsGroup = db.SysMenuGroups.First(x => x.ModuleId == schoolModule.ModuleId && x.GroupName == "Students");
            var feesGroup = db.SysMenuGroups.First(x => x.ModuleId == schoolModule.ModuleId && x.GroupName == "Fees");
            var stocksGroup = db.SysMenuGroups.First(x => x.ModuleId == schoolModule.ModuleId && x.GroupName == "Stocks");
            var reportsGroup = db.SysMenuGroups.First(x => x.ModuleId == schoolModule.ModuleId && x.GroupName == "Reports");
            var systemGroup = db.SysMenuGroups.First(x => x.ModuleId == schoolModule.ModuleId && x.GroupName == "System");

            AddMenu(db, mastersGroup, "Academic Year", "SchAcademicYear", "Index", 1);
            AddMenu(db, mastersGroup, "Class", "SchClass", "Index", 2);
            AddMenu(db, mastersGroup, "Section", "SchSection", "Index", 3);
            AddMenu(db, mastersGroup, "Subjects", "SchSubject", "Index", 4);
            AddMenu(db, mastersGroup, "Class Section", "SchClassSection", "Index", 5);
            AddMenu(db, mastersGroup, "Fee Head", "SchFeeHead", "Index", 6);
            AddMenu(db, mastersGroup, "Fee Template", "SchFeeTemplate", "Index", 7);
            AddMenu(db, mastersGroup, "Stock Items", "SchItem", "Index", 8);
            // A Users entry with the same route also appears under System; because the lookup key
            // is group plus text, the two stay separate rows.
            AddMenu(db, mastersGroup, "Users", "CoreUser", "Index", 9);

            AddMenu(db, teachersGroup, "Teacher Master", "SchTeacher", "Index", 1);
            AddMenu(db, teachersGroup, "Class Teacher Mapping", "SchClassTeacherMapping", "Index", 2);
            AddMenu(db, teachersGroup, "Subject Teacher Mapping", "SchSubjectTeacherMapping", "Index", 3);

            AddMenu(db, studentsGroup, "Students", "SchStudent", "Index", 1);
            AddMenu(db, studentsGroup, "Students List", "SchStudentList", "Index", 2);
            // Uses the same controller as the Students entry but points at its Create action
            // instead of Index.
            AddMenu(db, studentsGroup, "Admission", "SchStudent", "Create", 3);

            AddMenu(db, feesGroup, "Apply Fee Template", "SchFeeTemplateApply", "Index", 1);
            AddMenu(db, feesGroup, "Student Fee Debit", "StudentDebit", "Index", 2);
            AddMenu(db, feesGroup, "Fee Structure", "SchFeeStructure", "Index", 3);
            AddMenu(db, feesGroup, "Fee Collection", "SchFeeCollection", "Index", 4);

            AddMenu(db, reportsGroup, "Student Ledger", "SchStudentLedger", "Index", 1);
            AddMenu(db, reportsGroup, "Collection Summary", "SchCollectionSummary", "Index", 2);
            AddMenu(db, reportsGroup, "Student Outstanding", "StudentOutstandingClassWithSection", "Index", 3);

            AddMenu(db, stocksGroup, "Stock Inward", "SchStkInward", "Index", 1);
            AddMenu(db, stocksGroup, "Stock Distribution", "SchStockDistribution", "Index", 2);
            AddMenu(db, stocksGroup, "Stock Templates", "SchStockTemplate", "Index", 3);
            AddMenu(db, stocksGroup, "Stock Summary", "SchStkSummary", "Index", 4);

            AddMenu(db, systemGroup, "Profile", "CoreCompany", "Index", 1);
            AddMenu(db, systemGroup, "Users", "CoreUser", "Index", 2);
            AddMenu(db, systemGroup, "Roles", "CoreRole", "Index", 3);
            AddMenu(db, systemGroup, "Menu Permissions", "CoreMenuPermission", "Index", 4);
            AddMenu(db, systemGroup, "Change Password", "CoreUser", "MyPassword", 5);

            // Commits every menu insert, and every change made to existing menus, in one call.
            db.SaveChanges();
        }

        /// <summary>
        /// Matches on module id and group name; a new group is saved straight away so its
        /// MenuGroupId exists before Seed looks it up.
        /// </summary>
        private static void AddMenuGroup(ErpDbContext db, int moduleId, string groupName, int order)
        {
            if (!db.SysMenuGroups.Any(x => x.ModuleId == moduleId && x.GroupName == groupName))
            {
                db.SysMenuGroups.Add(new SysMenuGroup
                {
                    ModuleId = moduleId,
                    GroupName = groupName,
                    DisplayOrder = order,
                    IsActive = true
                });
                db.SaveChanges();
            }
        }

        /// <summary>
        /// Inserts or updates one menu keyed by group id and menu text. On a match, the route,
        /// order and URL are rewritten and the row is reactivated, so the values in Seed replace
        /// edits made in the database.
        /// </summary>
        private static void AddMenu(
            ErpDbContext db,
            SysMenuGroup group,
            string menuText,
            string controller,
            string action,
            int displayOrder,
            string? menuUrl = null)
        {
            // A null MenuText compares as an empty string, so a row with no text matches only an
            // empty menuText.
            var existing = db.SysMenus.FirstOrDefault(x =>
                       x.MenuGroupId == group.MenuGroupId &&
                       (x.MenuText ?? "") == menuText);

            if (existing == null)
            {
                db.SysMenus.Add(new SysMenu
                {
                    MenuGroupId = group.MenuGroupId,
                    MenuText = menuText,
                    Controller = controller,
                    Action = action,
                    MenuUrl = menuUrl,
                    DisplayOrder = displayOrder,
                    IsActive = true
                });
            }
            else
            {
                existing.Controller = controller;
                existing.Action = action;
                // Overwritten even when null; every call in Seed omits menuUrl, so an existing
                // row's MenuUrl ends up null.
                existing.MenuUrl = menuUrl;
                existing.DisplayOrder = displayOrder;
                existing.IsActive = true;
            }
        }
    }
}
