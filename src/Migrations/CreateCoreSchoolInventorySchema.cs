/*
 * Builds the initial PostgreSQL schema for ErpDbContext through Entity Framework Core migrations.
 * It covers company, branch, user and role tables, stock item lookups, and school records for
 * years, classes, sections, students, fee heads, templates, fee structures and a per-student
 * ledger, plus module, menu group and menu tables. Up creates the tables in dependency order, so
 * each principal table exists before any foreign key points to it, and adds all indexes only after
 * every table is in place. Down drops tables that nothing references first, then works back toward
 * the tables they referenced.
 */
using System;
using zaldeTia.Data;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Npgsql.EntityFrameworkCore.PostgreSQL.Metadata;

#nullable disable

namespace zaldeTia.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(ErpDbContext))]
    [Migration("20260210000000_CreateCoreSchoolInventorySchema")]
    public partial class CreateCoreSchoolInventorySchema : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The tables created up to sys_module have no foreign keys, so their order among
            // themselves is free, but all of them must come before the tables from Core_Branch
            // onward that point to them. Each integer key uses IdentityByDefaultColumn. PostgreSQL
            // then generates the value when an insert leaves it out, but still accepts an explicit
            // one. An explicitly inserted id doesn't advance the identity sequence, so a later
            // generated id can collide with it.
            migrationBuilder.CreateTable(
                name: "Core_Company",
                columns: table => new
                {
                    CompanyId = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    CompanyName = table.Column<string>(type: "character varying(200)", maxLength: 200, nullable: true),
                    Address01 = table.Column<string>(type: "text", nullable: true),
                    Address02 = table.Column<string>(type: "text", nullable: true),
                    Address03 = table.Column<string>(type: "text", nullable: true),
                    City = table.Column<string>(type: "text", nullable: true),
                    State = table.Column<string>(type: "text", nullable: true),
                    Pincode = table.Column<string>(type: "text", nullable: true),
                    MobileNo = table.Column<string>(type: "text", nullable: true),
                    LandLineNo = table.Column<string>(type: "text", nullable: true),
                    CompRegnNo = table.Column<string>(type: "text", nullable: true),
                    EmailId = table.Column<string>(type: "text", nullable: true),
                    Website = table.Column<string>(type: "text", nullable: true),
                    PanNo = table.Column<string>(type: "text", nullable: true),
                    GSTNo = table.Column<string>(type: "text", nullable: true)
                },
                constraints: table =>
                {
                    // The constraint name is fixed here, so a later migration that alters or drops
                    // this key must use this exact name. CompanyName is limited to 200 characters,
                    // and a 201-character value is rejected with an error rather than cut short.
                    table.PrimaryKey("PK_Core_Company", x => x.CompanyId);
                });

            // RoleName is required and bounded at 100 characters. CreatedAt is non-null with no
            // database default, so an insert that leaves it out fails the NOT NULL check.
            migrationBuilder.CreateTable(
                name: "Core_Role",
                columns: table => new
                {
                    RoleId = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    RoleName = table.Column<string>(type: "character varying(100)", maxLength: 100, nullable: false),
                    IsActive = table.Column<bool>(type: "boolean", nullable: false),
                    CreatedAt = table.Column<DateTime>(type: "timestamp without time zone", nullable: false)
                },
                constraints: table =>
                {
                    // Roles are referenced only from Core_UserRole, and that foreign key cascades.
                    // Deleting a role here therefore also removes every user assignment to it,
                    // with no error.
                    table.PrimaryKey("PK_Core_Role", x => x.RoleId);
                });

            // UserName is nullable, yet the unique index IX_Core_User_UserName created below
            // covers it. CreatedBy, UpdatedBy and DeletedBy are plain integers with no foreign
            // key, so the database doesn't check them against UserId. Setting IsDeleted leaves the
            // row in place, so unlike a real DELETE it doesn't fire the cascade that removes the
            // user's Core_UserRole rows.
            migrationBuilder.CreateTable(
                name: "Core_User",
                columns: table => new
                {
                    UserId = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    UserName = table.Column<string>(type: "character varying(100)", maxLength: 100, nullable: true),
                    DisplayName = table.Column<string>(type: "character varying(150)", maxLength: 150, nullable: true),
                    PasswordHash = table.Column<string>(type: "text", nullable: true),
                    EmailId = table.Column<string>(type: "text", nullable: true),
                    MobileNo = table.Column<string>(type: "text", nullable: true),
                    IsAdmin = table.Column<bool>(type: "boolean", nullable: false),
                    IsActive = table.Column<bool>(type: "boolean", nullable: false),
                    MustChangePassword = table.Column<bool>(type: "boolean", nullable: false),
                    IsDeleted = table.Column<bool>(type: "boolean", nullable: false),
                    CreatedAt = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    CreatedBy = table.Column<int>(type: "integer", nullable: true),
                    UpdatedAt = table.Column<DateTime>(type: "timestamp without time zone", nullable: true),
                    UpdatedBy = table.Column<int>(type: "integer", nullable: true),
                    DeletedOn = table.Column<DateTime>(type: "timestamp without time zone", nullable: true),
                    DeletedBy = table.Column<int>(type: "integer", nullable: true)
                },
                constraints: table =>
                {
                    // Core_User is a principal only for Core_UserRole, where UserId is the leading
                    // column of the composite key.
                    table.PrimaryKey("PK_Core_User", x => x.UserId);
                });

            // Category and unit are lookup tables for InvStockItems, and both name columns are
            // required. Neither table has a unique index on its name, so the database accepts two
            // categories or two units with the same name.
            migrationBuilder.CreateTable(
                name: "Inv_StockCategory",
                columns: table => new
                {
                    CategoryId = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    CategoryName = table.Column<string>(type: "character varying(100)", maxLength: 100, nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Inv_StockCategory", x => x.CategoryId);
                });

            // InvStockItems references units with Restrict. A unit still used by any stock item
            // can't be deleted until those items are moved to another unit or removed.
            migrationBuilder.CreateTable(
                name: "Inv_StockUnits",
                columns: table => new
                {
                    UnitId = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    UnitName = table.Column<string>(type: "character varying(50)", maxLength: 50, nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Inv_StockUnits", x => x.UnitId);
                });

            // Three tables reference this one, all with Restrict: sch_feetemplate,
            // sch_student_class and sch_studentledger. A year that has templates, placements or
            // ledger entries can't be deleted. StartDate and EndDate are required timestamps
            // without time zone, so PostgreSQL stores no offset and returns them as written.
            migrationBuilder.CreateTable(
                name: "Sch_AcademicYear",
                columns: table => new
                {
                    AcademicYearId = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    AcademicYearName = table.Column<string>(type: "character varying(50)", maxLength: 50, nullable: true),
                    StartDate = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    EndDate = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    IsActive = table.Column<bool>(type: "boolean", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Sch_AcademicYear", x => x.AcademicYearId);
                });

            // ClassName is nullable here, while section names are required. DisplayOrder has no
            // database default, unlike the sys_ tables, so inserts must supply it.
            // sch_classsection references classes, and so does sch_feetemplate through an optional
            // ClassId.
            migrationBuilder.CreateTable(
                name: "Sch_Class",
                columns: table => new
                {
                    ClassId = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    ClassName = table.Column<string>(type: "character varying(100)", maxLength: 100, nullable: true),
                    DisplayOrder = table.Column<int>(type: "integer", nullable: false),
                    IsActive = table.Column<bool>(type: "boolean", nullable: false),
                    IsDeleted = table.Column<bool>(type: "boolean", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Sch_Class", x => x.ClassId);
                });

            // Table names mix capitalised and lower-case forms. Npgsql quotes identifiers, so the
            // exact casing is kept, and raw SQL must spell "sch_feehead" and "Sch_Class" just as
            // they are written here. RecurringType is free text of up to 20 characters with no
            // check constraint, so any such string is accepted.
            migrationBuilder.CreateTable(
                name: "sch_feehead",
                columns: table => new
                {
                    FeeHeadId = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    FeeHeadName = table.Column<string>(type: "character varying(100)", maxLength: 100, nullable: false),
                    Description = table.Column<string>(type: "character varying(250)", maxLength: 250, nullable: true),
                    IsRefundable = table.Column<bool>(type: "boolean", nullable: false),
                    RecurringType = table.Column<string>(type: "character varying(20)", maxLength: 20, nullable: true),
                    DisplayOrder = table.Column<int>(type: "integer", nullable: false),
                    IsActive = table.Column<bool>(type: "boolean", nullable: false),
                    IsDeleted = table.Column<bool>(type: "boolean", nullable: false)
                },
                constraints: table =>
                {
                    // Fee heads are reached only through sch_feestructure, with Restrict. A head
                    // used in any structure line can't be deleted.
                    table.PrimaryKey("PK_sch_feehead", x => x.FeeHeadId);
                });

            // A section holds no ClassId. It is paired with classes through sch_classsection, so
            // one section row can serve many classes.
            migrationBuilder.CreateTable(
                name: "sch_section",
                columns: table => new
                {
                    SectionId = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    SectionName = table.Column<string>(type: "character varying(50)", maxLength: 50, nullable: false),
                    DisplayOrder = table.Column<int>(type: "integer", nullable: false),
                    IsActive = table.Column<bool>(type: "boolean", nullable: false),
                    IsDeleted = table.Column<bool>(type: "boolean", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_sch_section", x => x.SectionId);
                });

            // Every text column is bounded; for example, a 21-character AadhaarNo or an
            // 11-character Pincode is rejected with an error. The four money columns are
            // numeric(18,2), which allows up to 16 digits before the point and 2 after. A value
            // with more decimals is rounded, so 12.345 is stored as 12.35. These columns are
            // non-null with no default, so an insert must give each one, even if only as 0.
            migrationBuilder.CreateTable(
                name: "sch_student",
                columns: table => new
                {
                    StudentId = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    RegnNo = table.Column<string>(type: "character varying(50)", maxLength: 50, nullable: true),
                    StudentName = table.Column<string>(type: "character varying(200)", maxLength: 200, nullable: true),
                    DateOfBirth = table.Column<DateTime>(type: "timestamp without time zone", nullable: true),
                    Gender = table.Column<string>(type: "character varying(20)", maxLength: 20, nullable: true),
                    BloodGroup = table.Column<string>(type: "character varying(10)", maxLength: 10, nullable: true),
                    FatherName = table.Column<string>(type: "character varying(200)", maxLength: 200, nullable: true),
                    FatherContact = table.Column<string>(type: "character varying(20)", maxLength: 20, nullable: true),
                    FatherOccupation = table.Column<string>(type: "character varying(100)", maxLength: 100, nullable: true),
                    MotherName = table.Column<string>(type: "character varying(200)", maxLength: 200, nullable: true),
                    MotherContact = table.Column<string>(type: "character varying(20)", maxLength: 20, nullable: true),
                    MotherOccupation = table.Column<string>(type: "character varying(100)", maxLength: 100, nullable: true),
                    GuardianName = table.Column<string>(type: "character varying(200)", maxLength: 200, nullable: true),
                    GuardianContact = table.Column<string>(type: "character varying(20)", maxLength: 20, nullable: true),
                    Address01 = table.Column<string>(type: "character varying(250)", maxLength: 250, nullable: true),
                    Address02 = table.Column<string>(type: "character varying(250)", maxLength: 250, nullable: true),
                    City = table.Column<string>(type: "character varying(100)", maxLength: 100, nullable: true),
                    Pincode = table.Column<string>(type: "character varying(10)", maxLength: 10, nullable: true),
                    EmailId = table.Column<string>(type: "character varying(150)", maxLength: 150, nullable: true),
                    AadhaarNo = table.Column<string>(type: "character varying(20)", maxLength: 20, nullable: true),
                    Religion = table.Column<string>(type: "character varying(50)", maxLength: 50, nullable: true),
                    Caste = table.Column<string>(type: "character varying(50)", maxLength: 50, nullable: true),
                    Category = table.Column<string>(type: "character varying(50)", maxLength: 50, nullable: true),
                    SiblingDetails = table.Column<string>(type: "character varying(500)", maxLength: 500, nullable: true),
                    OpDr = table.Column<decimal>(type: "numeric(18,2)", precision: 18, scale: 2, nullable: false),
                    OpCr = table.Column<decimal>(type: "numeric(18,2)", precision: 18, scale: 2, nullable: false),
                    Debits = table.Column<decimal>(type: "numeric(18,2)", precision: 18, scale: 2, nullable: false),
                    Credits = table.Column<decimal>(type: "numeric(18,2)", precision: 18, scale: 2, nullable: false),
                    IsActive = table.Column<bool>(type: "boolean", nullable: false),
                    IsDeleted = table.Column<bool>(type: "boolean", nullable: false),
                    CreatedAt = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    UpdatedAt = table.Column<DateTime>(type: "timestamp without time zone", nullable: true)
                },
                constraints: table =>
                {
                    // Students are referenced by sch_student_class and sch_studentledger, both
                    // with Restrict, so a student with placements or ledger rows can't be deleted.
                    // Setting IsDeleted keeps the row and everything that points to it.
                    table.PrimaryKey("PK_sch_student", x => x.StudentId);
                });

            // ModuleCode is required, and IX_sys_module_ModuleCode below makes it unique.
            // DisplayOrder has a database default of 0 that applies only when an INSERT leaves the
            // column out. A statement that sends a value, including 0, uses that value.
            migrationBuilder.CreateTable(
                name: "sys_module",
                columns: table => new
                {
                    ModuleId = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    ModuleCode = table.Column<string>(type: "character varying(50)", maxLength: 50, nullable: false),
                    ModuleName = table.Column<string>(type: "character varying(100)", maxLength: 100, nullable: false),
                    DisplayOrder = table.Column<int>(type: "integer", nullable: false, defaultValue: 0),
                    IsActive = table.Column<bool>(type: "boolean", nullable: false)
                },
                constraints: table =>
                {
                    // Deleting a module cascades to sys_menugroup and from there to sys_menu, so a
                    // single DELETE here removes a whole menu tree.
                    table.PrimaryKey("PK_sys_module", x => x.ModuleId);
                });

            // From here on, each table has at least one foreign key and is created after every
            // table it points to. Moving one of these calls above its principal would make the
            // migration fail, because the referenced table wouldn't exist yet.
            migrationBuilder.CreateTable(
                name: "Core_Branch",
                columns: table => new
                {
                    BranchId = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    CompanyId = table.Column<int>(type: "integer", nullable: false),
                    BranchName = table.Column<string>(type: "character varying(200)", maxLength: 200, nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Core_Branch", x => x.BranchId);
                    // With Restrict, a company can't be deleted while any branch still points to
                    // it. CompanyId is non-null, so every branch must name an existing company.
                    table.ForeignKey(
                        name: "FK_Core_Branch_Core_Company_CompanyId",
                        column: x => x.CompanyId,
                        principalTable: "Core_Company",
                        principalColumn: "CompanyId",
                        onDelete: ReferentialAction.Restrict);
                });

            // This is a link table with no identity column: each row pairs one user with one role.
            migrationBuilder.CreateTable(
                name: "Core_UserRole",
                columns: table => new
                {
                    UserId = table.Column<int>(type: "integer", nullable: false),
                    RoleId = table.Column<int>(type: "integer", nullable: false)
                },
                constraints: table =>
                {
                    // The composite key makes each user-role pair unique, so assigning the same
                    // role to a user twice fails. The key's index leads with UserId, which is why
                    // only RoleId gets a separate index below.
                    table.PrimaryKey("PK_Core_UserRole", x => new { x.UserId, x.RoleId });
                    // Both foreign keys of this table cascade. Deleting either a role or a user
                    // removes the matching link rows instead of blocking the delete, as Restrict
                    // does elsewhere.
                    table.ForeignKey(
                        name: "FK_Core_UserRole_Core_Role_RoleId",
                        column: x => x.RoleId,
                        principalTable: "Core_Role",
                        principalColumn: "RoleId",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_Core_UserRole_Core_User_UserId",
                        column: x => x.UserId,
                        principalTable: "Core_User",
                        principalColumn: "UserId",
                        onDelete: ReferentialAction.Cascade);
                });

            // Each stock item must name exactly one unit and one category, since both columns are
            // non-null. ItemName is required and limited to 200 characters.
            migrationBuilder.CreateTable(
                name: "InvStockItems",
                columns: table => new
                {
                    ItemId = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    ItemName = table.Column<string>(type: "character varying(200)", maxLength: 200, nullable: false),
                    UnitId = table.Column<int>(type: "integer", nullable: false),
                    CategoryId = table.Column<int>(type: "integer", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_InvStockItems", x => x.ItemId);
                    // Category and unit both use Restrict. Deleting a category that an item still
                    // uses raises a foreign key error, and the item must be reassigned or deleted
                    // first.
                    table.ForeignKey(
                        name: "FK_InvStockItems_Inv_StockCategory_CategoryId",
                        column: x => x.CategoryId,
                        principalTable: "Inv_StockCategory",
                        principalColumn: "CategoryId",
                        onDelete: ReferentialAction.Restrict);
                    table.ForeignKey(
                        name: "FK_InvStockItems_Inv_StockUnits_UnitId",
                        column: x => x.UnitId,
                        principalTable: "Inv_StockUnits",
                        principalColumn: "UnitId",
                        onDelete: ReferentialAction.Restrict);
                });

            // A template is tied to one academic year and, optionally, one class. No unique rule
            // covers IsDefault or IsGlobal, so the database allows several rows flagged IsDefault
            // for the same year and class. CreatedAt is required without a default, and UpdatedAt
            // may stay null.
            migrationBuilder.CreateTable(
                name: "sch_feetemplate",
                columns: table => new
                {
                    FeeTemplateId = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    AcademicYearId = table.Column<int>(type: "integer", nullable: false),
                    ClassId = table.Column<int>(type: "integer", nullable: true),
                    TemplateName = table.Column<string>(type: "character varying(150)", maxLength: 150, nullable: false),
                    Description = table.Column<string>(type: "character varying(250)", maxLength: 250, nullable: true),
                    IsDefault = table.Column<bool>(type: "boolean", nullable: false),
                    IsGlobal = table.Column<bool>(type: "boolean", nullable: false),
                    IsActive = table.Column<bool>(type: "boolean", nullable: false),
                    CreatedAt = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    UpdatedAt = table.Column<DateTime>(type: "timestamp without time zone", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_sch_feetemplate", x => x.FeeTemplateId);
                    table.ForeignKey(
                        name: "FK_sch_feetemplate_Sch_AcademicYear_AcademicYearId",
                        column: x => x.AcademicYearId,
                        principalTable: "Sch_AcademicYear",
                        principalColumn: "AcademicYearId",
                        onDelete: ReferentialAction.Restrict);
                    // ClassId is nullable, and a null value is exempt from this check. A non-null
                    // value must match a Sch_Class row, and that class then can't be deleted while
                    // the template exists.
                    table.ForeignKey(
                        name: "FK_sch_feetemplate_Sch_Class_ClassId",
                        column: x => x.ClassId,
                        principalTable: "Sch_Class",
                        principalColumn: "ClassId",
                        onDelete: ReferentialAction.Restrict);
                });

            // This table pairs a class with a section under its own identity key, so it is created
            // after both Sch_Class and sch_section. No unique index covers (ClassId, SectionId),
            // so the same pair may appear in more than one row.
            migrationBuilder.CreateTable(
                name: "sch_classsection",
                columns: table => new
                {
                    ClassSectionId = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    ClassId = table.Column<int>(type: "integer", nullable: false),
                    SectionId = table.Column<int>(type: "integer", nullable: false),
                    DisplayOrder = table.Column<int>(type: "integer", nullable: false),
                    IsActive = table.Column<bool>(type: "boolean", nullable: false),
                    IsDeleted = table.Column<bool>(type: "boolean", nullable: false)
                },
                constraints: table =>
                {
                    // Placements in sch_student_class point at this surrogate key, not at the
                    // class and section directly. Deleting a row here is blocked while any
                    // placement uses it.
                    table.PrimaryKey("PK_sch_classsection", x => x.ClassSectionId);
                    table.ForeignKey(
                        name: "FK_sch_classsection_Sch_Class_ClassId",
                        column: x => x.ClassId,
                        principalTable: "Sch_Class",
                        principalColumn: "ClassId",
                        onDelete: ReferentialAction.Restrict);
                    table.ForeignKey(
                        name: "FK_sch_classsection_sch_section_SectionId",
                        column: x => x.SectionId,
                        principalTable: "sch_section",
                        principalColumn: "SectionId",
                        onDelete: ReferentialAction.Restrict);
                });

            // Each group belongs to one module. Icon is optional text of up to 50 characters, and
            // DisplayOrder defaults to 0 in the database, as in sys_module.
            migrationBuilder.CreateTable(
                name: "sys_menugroup",
                columns: table => new
                {
                    MenuGroupId = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    ModuleId = table.Column<int>(type: "integer", nullable: false),
                    GroupName = table.Column<string>(type: "character varying(100)", maxLength: 100, nullable: false),
                    Icon = table.Column<string>(type: "character varying(50)", maxLength: 50, nullable: true),
                    DisplayOrder = table.Column<int>(type: "integer", nullable: false, defaultValue: 0),
                    IsActive = table.Column<bool>(type: "boolean", nullable: false),
                    IsDeleted = table.Column<bool>(type: "boolean", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_sys_menugroup", x => x.MenuGroupId);
                    // Cascade ties a group's lifetime to its module. Deleting module 5 deletes
                    // every group with ModuleId 5 and, through the next cascade, all their menus.
                    table.ForeignKey(
                        name: "FK_sys_menugroup_sys_module_ModuleId",
                        column: x => x.ModuleId,
                        principalTable: "sys_module",
                        principalColumn: "ModuleId",
                        onDelete: ReferentialAction.Cascade);
                });

            // Each row is one fee line: an amount for a fee head within a template. The table
            // therefore follows both sch_feehead and sch_feetemplate. Amount is a required
            // numeric(18,2). No unique index covers (TemplateId, FeeHeadId), so one head may
            // appear twice in a template.
            migrationBuilder.CreateTable(
                name: "sch_feestructure",
                columns: table => new
                {
                    FeeStructureId = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    TemplateId = table.Column<int>(type: "integer", nullable: false),
                    FeeHeadId = table.Column<int>(type: "integer", nullable: false),
                    Amount = table.Column<decimal>(type: "numeric(18,2)", precision: 18, scale: 2, nullable: false),
                    IsMandatory = table.Column<bool>(type: "boolean", nullable: false),
                    DisplayOrder = table.Column<int>(type: "integer", nullable: false),
                    IsActive = table.Column<bool>(type: "boolean", nullable: false),
                    CreatedAt = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    UpdatedAt = table.Column<DateTime>(type: "timestamp without time zone", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_sch_feestructure", x => x.FeeStructureId);
                    table.ForeignKey(
                        name: "FK_sch_feestructure_sch_feehead_FeeHeadId",
                        column: x => x.FeeHeadId,
                        principalTable: "sch_feehead",
                        principalColumn: "FeeHeadId",
                        onDelete: ReferentialAction.Restrict);
                    // The column here is TemplateId, but the principal column is FeeTemplateId.
                    // Because the names differ, SQL joins must pair them explicitly.
                    table.ForeignKey(
                        name: "FK_sch_feestructure_sch_feetemplate_TemplateId",
                        column: x => x.TemplateId,
                        principalTable: "sch_feetemplate",
                        principalColumn: "FeeTemplateId",
                        onDelete: ReferentialAction.Restrict);
                });

            // Records a student's placement in a class section for an academic year, so it is
            // created after sch_student, sch_classsection and Sch_AcademicYear. IsActive defaults
            // to true in the database, while IsCurrent has no default and must be given. The
            // database doesn't limit how many rows per student or year are marked IsCurrent.
            migrationBuilder.CreateTable(
                name: "sch_student_class",
                columns: table => new
                {
                    StudentClassId = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    StudentId = table.Column<int>(type: "integer", nullable: false),
                    ClassSectionId = table.Column<int>(type: "integer", nullable: false),
                    AcademicYearId = table.Column<int>(type: "integer", nullable: false),
                    IsCurrent = table.Column<bool>(type: "boolean", nullable: false),
                    IsActive = table.Column<bool>(type: "boolean", nullable: false, defaultValue: true),
                    CreatedAt = table.Column<DateTime>(type: "timestamp without time zone", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_sch_student_class", x => x.StudentClassId);
                    // All three references of this table use Restrict. A placement blocks deletion
                    // of its year, its class section and its student.
                    table.ForeignKey(
                        name: "FK_sch_student_class_Sch_AcademicYear_AcademicYearId",
                        column: x => x.AcademicYearId,
                        principalTable: "Sch_AcademicYear",
                        principalColumn: "AcademicYearId",
                        onDelete: ReferentialAction.Restrict);
                    table.ForeignKey(
                        name: "FK_sch_student_class_sch_classsection_ClassSectionId",
                        column: x => x.ClassSectionId,
                        principalTable: "sch_classsection",
                        principalColumn: "ClassSectionId",
                        onDelete: ReferentialAction.Restrict);
                    table.ForeignKey(
                        name: "FK_sch_student_class_sch_student_StudentId",
                        column: x => x.StudentId,
                        principalTable: "sch_student",
                        principalColumn: "StudentId",
                        onDelete: ReferentialAction.Restrict);
                });

            // The key is bigint rather than integer, so the identity can go past 2,147,483,647
            // without overflowing. RefStudentLedgerId is also bigint, so it can hold any key of
            // this table. It and ReceiptId carry no foreign key, so the database doesn't check
            // that they match existing rows. IsActive defaults to true, while IsDeleted has no
            // default.
            migrationBuilder.CreateTable(
                name: "sch_studentledger",
                columns: table => new
                {
                    StudentLedgerId = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    StudentId = table.Column<int>(type: "integer", nullable: false),
                    AcademicYearId = table.Column<int>(type: "integer", nullable: false),
                    TemplateId = table.Column<int>(type: "integer", nullable: true),
                    TransactionDate = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    DebitAmount = table.Column<decimal>(type: "numeric(18,2)", precision: 18, scale: 2, nullable: false),
                    CreditAmount = table.Column<decimal>(type: "numeric(18,2)", precision: 18, scale: 2, nullable: false),
                    ReferenceNo = table.Column<string>(type: "character varying(100)", maxLength: 100, nullable: true),
                    Description = table.Column<string>(type: "character varying(250)", maxLength: 250, nullable: true),
                    RefStudentLedgerId = table.Column<long>(type: "bigint", nullable: true),
                    ReceiptId = table.Column<int>(type: "integer", nullable: true),
                    IsActive = table.Column<bool>(type: "boolean", nullable: false, defaultValue: true),
                    IsDeleted = table.Column<bool>(type: "boolean", nullable: false),
                    CreatedBy = table.Column<int>(type: "integer", nullable: true),
                    CreatedAt = table.Column<DateTime>(type: "timestamp without time zone", nullable: true),
                    UpdatedBy = table.Column<int>(type: "integer", nullable: true),
                    UpdatedAt = table.Column<DateTime>(type: "timestamp without time zone", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_sch_studentledger", x => x.StudentLedgerId);
                    // Ledger rows lock their academic year and student against deletion through
                    // Restrict, the same as placements in sch_student_class.
                    table.ForeignKey(
                        name: "FK_sch_studentledger_Sch_AcademicYear_AcademicYearId",
                        column: x => x.AcademicYearId,
                        principalTable: "Sch_AcademicYear",
                        principalColumn: "AcademicYearId",
                        onDelete: ReferentialAction.Restrict);
                    // TemplateId is nullable, so ledger rows without a template skip this check. A
                    // non-null value keeps that template from being deleted.
                    table.ForeignKey(
                        name: "FK_sch_studentledger_sch_feetemplate_TemplateId",
                        column: x => x.TemplateId,
                        principalTable: "sch_feetemplate",
                        principalColumn: "FeeTemplateId",
                        onDelete: ReferentialAction.Restrict);
                    table.ForeignKey(
                        name: "FK_sch_studentledger_sch_student_StudentId",
                        column: x => x.StudentId,
                        principalTable: "sch_student",
                        principalColumn: "StudentId",
                        onDelete: ReferentialAction.Restrict);
                });

            // Each menu item belongs to one menu group. Controller, Action and RouteValues are
            // optional bounded strings, while MenuUrl is unbounded text. DisplayOrder defaults to
            // 0 in the database.
            migrationBuilder.CreateTable(
                name: "sys_menu",
                columns: table => new
                {
                    MenuId = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    MenuGroupId = table.Column<int>(type: "integer", nullable: false),
                    MenuText = table.Column<string>(type: "character varying(100)", maxLength: 100, nullable: false),
                    Controller = table.Column<string>(type: "character varying(100)", maxLength: 100, nullable: true),
                    Action = table.Column<string>(type: "character varying(100)", maxLength: 100, nullable: true),
                    RouteValues = table.Column<string>(type: "character varying(250)", maxLength: 250, nullable: true),
                    MenuUrl = table.Column<string>(type: "text", nullable: true),
                    Icon = table.Column<string>(type: "character varying(50)", maxLength: 50, nullable: true),
                    DisplayOrder = table.Column<int>(type: "integer", nullable: false, defaultValue: 0),
                    IsActive = table.Column<bool>(type: "boolean", nullable: false),
                    IsDeleted = table.Column<bool>(type: "boolean", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_sys_menu", x => x.MenuId);
                    // This is the last link in the cascade chain. Deleting a menu group removes
                    // its menus, and deleting a module reaches here through sys_menugroup.
                    table.ForeignKey(
                        name: "FK_sys_menu_sys_menugroup_MenuGroupId",
                        column: x => x.MenuGroupId,
                        principalTable: "sys_menugroup",
                        principalColumn: "MenuGroupId",
                        onDelete: ReferentialAction.Cascade);
                });

            // Indexes come after all tables, so each one's table already exists. Most are
            // single-column indexes on foreign key columns. PostgreSQL doesn't index referencing
            // columns on its own, and these let it find dependent rows quickly, including during
            // the checks it runs when a Restrict or Cascade principal is deleted.
            migrationBuilder.CreateIndex(
                name: "IX_Core_Branch_CompanyId",
                table: "Core_Branch",
                column: "CompanyId");

            // A PostgreSQL unique index treats NULLs as distinct by default. Many users may
            // therefore have no UserName, while any non-null name such as 'admin' can appear only
            // once. The comparison is case-sensitive, so 'Admin' and 'admin' count as different
            // names.
            migrationBuilder.CreateIndex(
                name: "IX_Core_User_UserName",
                table: "Core_User",
                column: "UserName",
                unique: true);

            // UserId needs no index of its own because it leads the composite primary key. RoleId
            // is second in that key, so lookups by role alone use this index instead.
            migrationBuilder.CreateIndex(
                name: "IX_Core_UserRole_RoleId",
                table: "Core_UserRole",
                column: "RoleId");

            // The two InvStockItems indexes back the Restrict checks that run when a category or
            // unit is deleted.
            migrationBuilder.CreateIndex(
                name: "IX_InvStockItems_CategoryId",
                table: "InvStockItems",
                column: "CategoryId");

            migrationBuilder.CreateIndex(
                name: "IX_InvStockItems_UnitId",
                table: "InvStockItems",
                column: "UnitId");

            // The two indexes on sch_classsection serve the Restrict checks on Sch_Class and
            // sch_section, as well as lookups of sections by class.
            migrationBuilder.CreateIndex(
                name: "IX_sch_classsection_ClassId",
                table: "sch_classsection",
                column: "ClassId");

            migrationBuilder.CreateIndex(
                name: "IX_sch_classsection_SectionId",
                table: "sch_classsection",
                column: "SectionId");

            // These two back the fee structure foreign keys: one finds the lines that use a head,
            // and the other finds all lines of a template.
            migrationBuilder.CreateIndex(
                name: "IX_sch_feestructure_FeeHeadId",
                table: "sch_feestructure",
                column: "FeeHeadId");

            migrationBuilder.CreateIndex(
                name: "IX_sch_feestructure_TemplateId",
                table: "sch_feestructure",
                column: "TemplateId");

            migrationBuilder.CreateIndex(
                name: "IX_sch_feetemplate_AcademicYearId",
                table: "sch_feetemplate",
                column: "AcademicYearId");

            // ClassId is nullable. PostgreSQL B-tree indexes still store NULL entries, so this
            // index can also serve searches for templates with no class.
            migrationBuilder.CreateIndex(
                name: "IX_sch_feetemplate_ClassId",
                table: "sch_feetemplate",
                column: "ClassId");

            // The three placement indexes each cover one foreign key, so lookups by year, class
            // section or student don't scan the table.
            migrationBuilder.CreateIndex(
                name: "IX_sch_student_class_AcademicYearId",
                table: "sch_student_class",
                column: "AcademicYearId");

            migrationBuilder.CreateIndex(
                name: "IX_sch_student_class_ClassSectionId",
                table: "sch_student_class",
                column: "ClassSectionId");

            migrationBuilder.CreateIndex(
                name: "IX_sch_student_class_StudentId",
                table: "sch_student_class",
                column: "StudentId");

            // The ledger indexes cover its three foreign keys. The unconstrained columns
            // RefStudentLedgerId and ReceiptId get no index.
            migrationBuilder.CreateIndex(
                name: "IX_sch_studentledger_AcademicYearId",
                table: "sch_studentledger",
                column: "AcademicYearId");

            migrationBuilder.CreateIndex(
                name: "IX_sch_studentledger_StudentId",
                table: "sch_studentledger",
                column: "StudentId");

            migrationBuilder.CreateIndex(
                name: "IX_sch_studentledger_TemplateId",
                table: "sch_studentledger",
                column: "TemplateId");

            // The index is unique across three columns, but Controller and Action are nullable and
            // NULLs count as distinct. In group 3, two rows with Controller 'Fees' and Action
            // 'Index' are rejected, while two rows with Controller 'Fees' and a null Action are
            // both accepted. Because the index leads with MenuGroupId, it also serves the foreign
            // key, so that column gets no separate index.
            migrationBuilder.CreateIndex(
                name: "IX_sys_menu_MenuGroupId_Controller_Action",
                table: "sys_menu",
                columns: new[] { "MenuGroupId", "Controller", "Action" },
                unique: true);

            // GroupName is non-null, so each group name is unique within a module, while the same
            // name may appear under different modules. Leading with ModuleId lets this index also
            // cover the foreign key.
            migrationBuilder.CreateIndex(
                name: "IX_sys_menugroup_ModuleId_GroupName",
                table: "sys_menugroup",
                columns: new[] { "ModuleId", "GroupName" },
                unique: true);

            // ModuleCode is required, so every module has exactly one code, and no two modules can
            // share it. The comparison is case-sensitive.
            migrationBuilder.CreateIndex(
                name: "IX_sys_module_ModuleCode",
                table: "sys_module",
                column: "ModuleCode",
                unique: true);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // These first seven tables are referenced by no other table, so each can be dropped
            // without breaking a foreign key. Dropping a table also drops its own constraints and
            // indexes, which is why no DropIndex or DropForeignKey calls are needed.
            migrationBuilder.DropTable(
                name: "Core_Branch");

            migrationBuilder.DropTable(
                name: "Core_UserRole");

            migrationBuilder.DropTable(
                name: "InvStockItems");

            migrationBuilder.DropTable(
                name: "sch_feestructure");

            migrationBuilder.DropTable(
                name: "sch_student_class");

            migrationBuilder.DropTable(
                name: "sch_studentledger");

            migrationBuilder.DropTable(
                name: "sys_menu");

            // Core_Company can go now that Core_Branch, its only dependent, is gone. Core_Role and
            // Core_User likewise follow Core_UserRole.
            migrationBuilder.DropTable(
                name: "Core_Company");

            migrationBuilder.DropTable(
                name: "Core_Role");

            migrationBuilder.DropTable(
                name: "Core_User");

            // Category and unit follow InvStockItems, which was dropped above.
            migrationBuilder.DropTable(
                name: "Inv_StockCategory");

            migrationBuilder.DropTable(
                name: "Inv_StockUnits");

            // sch_classsection comes after sch_student_class, which referenced it. It must come
            // before sch_section and Sch_Class, which it references itself.
            migrationBuilder.DropTable(
                name: "sch_classsection");

            // sch_feehead follows sch_feestructure, its only dependent.
            migrationBuilder.DropTable(
                name: "sch_feehead");

            // sch_feetemplate waits for both sch_feestructure and sch_studentledger, since both
            // referenced it. It precedes Sch_AcademicYear and Sch_Class, which it points to.
            migrationBuilder.DropTable(
                name: "sch_feetemplate");

            // sch_student follows sch_student_class and sch_studentledger.
            migrationBuilder.DropTable(
                name: "sch_student");

            // sys_menugroup follows sys_menu and must precede sys_module.
            migrationBuilder.DropTable(
                name: "sys_menugroup");

            // sch_section is dropped only after sch_classsection, the one table that pointed to
            // it.
            migrationBuilder.DropTable(
                name: "sch_section");

            // Three tables referenced Sch_AcademicYear, and all of them are gone by now, so it can
            // be dropped near the end.
            migrationBuilder.DropTable(
                name: "Sch_AcademicYear");

            // Sch_Class follows both sch_feetemplate and sch_classsection.
            migrationBuilder.DropTable(
                name: "Sch_Class");

            // sys_module comes last because sys_menugroup pointed at it. Putting this drop before
            // the sys_menugroup drop would fail, because PostgreSQL refuses to drop a table that a
            // foreign key still depends on.
            migrationBuilder.DropTable(
                name: "sys_module");
        }
    }
}
