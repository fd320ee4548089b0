/*
 * Defines the Entity Framework Core session for the application: one DbSet per table across the
 * core, inventory, school, library and system-menu areas, plus one set typed by a view-model
 * class. Column, key and relationship mappings are not written here. OnModelCreating pulls them
 * from configuration classes compiled into the same assembly. A new table therefore needs a DbSet
 * here and, where the defaults don't fit, a configuration class.
 */
using zaldeTia.Data.Tables.Core;
using Microsoft.EntityFrameworkCore;
using zaldeTia.Data.Tables.Inventory;
using zaldeTia.Data.Tables.School;
using zaldeTia.Data.Tables.Library;
using zaldeTia.ViewModels.School;
namespace zaldeTia.Data
{
    public class ErpDbContext : DbContext
    {
        /// <summary>
        /// The options carry the database provider and connection settings and are passed unchanged
        /// to the base class.
        /// </summary>
        public ErpDbContext(DbContextOptions<ErpDbContext> options)
            : base(options)
        {
        }
        public DbSet<CoreUser> CoreUsers { get; set; }
        public DbSet<CoreRole> CoreRoles { get; set; }
        public DbSet<CoreUserRole> CoreUserRoles { get; set; }
        public DbSet<CoreCompany> CoreCompanies { get; set; }
        public DbSet<CoreBranch> CoreBranches { get; set; }

        public DbSet<InvStockUnit> InvStockUnits { get; set; }
        public DbSet<InvStockCategory> InvStockCategories { get; set; }
        public DbSet<InvStockItem> InvStockItems { get; set; }

        public DbSet<SchClass> SchClasses { get; set; }
        public DbSet<SchSection> SchSections { get; set; }
        public DbSet<SchClassSection> SchClassSections { get; set; }
        public DbSet<SchStudent> SchStudents { get; set; }
        public DbSet<SchTeacher> SchTeachers { get; set; }
        public DbSet<SchClassTeacher> SchClassTeachers { get; set; }
        public DbSet<SchSubjectTeacher> SchSubjectTeachers { get; set; }
        public DbSet<SchSubject> SchSubjects { get; set; }
        public DbSet<SchStudentImportTemp> SchStudentImportTemps { get; set; }
        public DbSet<SchItem> SchItems { get; set; }
        public DbSet<SchStkInward> SchStkInwards { get; set; }
        public DbSet<SchStkInwardIt> SchStkInwardIts { get; set; }
        public DbSet<SchStudentClass> SchStudentClasses { get; set; }
        public DbSet<SchAcademicYear> SchAcademicYears { get; set; }
        public DbSet<SchFeeTemplate> SchFeeTemplates { get; set; }
        public DbSet<SchStudentLedger> SchStudentLedgers { get; set; }
        public DbSet<SchReceipt> SchReceipt { get; set; }
        public DbSet<SchFeeHead> SchFeeHeads { get; set; }
        public DbSet<SchFeeStructure> SchFeeStructures { get; set; }
        public DbSet<SchStockTemplate> SchStockTemplates { get; set; }
        public DbSet<SchStockTemplateItem> SchStockTemplateItems { get; set; }
        public DbSet<SchStockDistribution> SchStockDistributions { get; set; }
        public DbSet<SchStockDistributionItem> SchStockDistributionItems { get; set; }
        /// <summary>
        /// The module, menu-group and menu sets are the rows the seeders fill and then look up by
        /// code and name.
        /// </summary>
        public DbSet<SysModule> SysModules { get; set; }
        public DbSet<SysMenuGroup> SysMenuGroups { get; set; }
        public DbSet<SysMenu> SysMenus { get; set; }
        public DbSet<LibConfig> LibConfigs { get; set; }
        public DbSet<LibAuthor> LibAuthors { get; set; }
        public DbSet<LibPublisher> LibPublishers { get; set; }
        public DbSet<LibCategory> LibCategories { get; set; }
        public DbSet<LibLocation> LibLocations { get; set; }
        public DbSet<LibBookTitle> LibBookTitles { get; set; }
        public DbSet<LibBookAuthor> LibBookAuthors { get; set; }
        public DbSet<LibBookAccession> LibBookAccessions { get; set; }
        public DbSet<LibMember> LibMembers { get; set; }
        public DbSet<LibBookIssue> LibBookIssues { get; set; }
        public DbSet<LibBookReturn> LibBookReturns { get; set; }
        /// <summary>
        /// Typed by a class from the view-model namespace rather than a table class, but exposed
        /// and queried like any other set; its mapping is left to the assembly's configuration
        /// classes.
        /// </summary>
        public DbSet<StudentOutstandingVm> StudentOutstandingVm { get; set; }
        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            // Keeps the base model setup in place before the assembly's configurations are applied
            // on top of it.
            base.OnModelCreating(modelBuilder);
            // Scans this context's assembly for every IEntityTypeConfiguration implementation and
            // applies each one, so mappings live beside the table classes.
            modelBuilder.ApplyConfigurationsFromAssembly(
                typeof(ErpDbContext).Assembly);
        }
    }
}
