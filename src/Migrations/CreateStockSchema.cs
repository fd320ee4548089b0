/*
 * Builds the database schema for stock keeping: an item master, inward receipts with their lines,
 * per-class templates of item quantities, and distributions with their own lines. Up creates the
 * tables parents first, so every foreign key's principal table already exists, and then indexes
 * each foreign-key column. Down drops the tables children first. Header tables own their line
 * tables through cascading deletes. References to items, templates, academic years and classes are
 * restricted, so a referenced row cannot be deleted. Sch_AcademicYear and Sch_Class must already
 * exist when Up runs.
 */
using System;
using Microsoft.EntityFrameworkCore.Migrations;
using Npgsql.EntityFrameworkCore.PostgreSQL.Metadata;

#nullable disable

namespace zaldeTia.Migrations
{
    /// <inheritdoc />
    public partial class CreateStockSchema : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The item master is created first because all three line tables point at it.
            // Identity-by-default generates ItemId when none is supplied but still accepts an
            // explicit value on insert. OpStock is numeric(18,2), so it holds at most 16 digits
            // before the point and two after; PostgreSQL rounds 12.345 to 12.35 on store.
            migrationBuilder.CreateTable(
                name: "sch_item",
                columns: table => new
                {
                    ItemId = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    ItemName = table.Column<string>(type: "character varying(200)", maxLength: 200, nullable: true),
                    Category = table.Column<string>(type: "character varying(100)", maxLength: 100, nullable: true),
                    UnitName = table.Column<string>(type: "character varying(50)", maxLength: 50, nullable: true),
                    OpStock = table.Column<decimal>(type: "numeric(18,2)", precision: 18, scale: 2, nullable: false),
                    IsActive = table.Column<bool>(type: "boolean", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_sch_item", x => x.ItemId);
                });

            // The inward header has no foreign keys, so its position only matters relative to
            // sch_stkinward_it, which must come after it. InvDt is nullable while InwardDate is
            // not, so a receipt can be recorded without an invoice date. Both are timestamp
            // without time zone, so no offset is stored and values are read back exactly as
            // written.
            migrationBuilder.CreateTable(
                name: "sch_stkinward",
                columns: table => new
                {
                    InwardId = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    InwardDate = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    InvNo = table.Column<string>(type: "character varying(50)", maxLength: 50, nullable: true),
                    SupplierName = table.Column<string>(type: "character varying(200)", maxLength: 200, nullable: true),
                    InvDt = table.Column<DateTime>(type: "timestamp without time zone", nullable: true),
                    Remarks = table.Column<string>(type: "character varying(500)", maxLength: 500, nullable: true),
                    CreatedBy = table.Column<int>(type: "integer", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_sch_stkinward", x => x.InwardId);
                });

            // TemplateName is the only required text column among these tables; inserting a
            // template without it fails.
            migrationBuilder.CreateTable(
                name: "sch_stocktemplate",
                columns: table => new
                {
                    StockTemplateId = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    TemplateName = table.Column<string>(type: "character varying(150)", maxLength: 150, nullable: false),
                    AcademicYearId = table.Column<int>(type: "integer", nullable: false),
                    ClassId = table.Column<int>(type: "integer", nullable: false),
                    Remarks = table.Column<string>(type: "character varying(500)", maxLength: 500, nullable: true),
                    IsActive = table.Column<bool>(type: "boolean", nullable: false),
                    CreatedOn = table.Column<DateTime>(type: "timestamp without time zone", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_sch_stocktemplate", x => x.StockTemplateId);
                    // Identifiers are quoted, so PostgreSQL treats them as case-sensitive. The
                    // principal table name must match Sch_AcademicYear exactly, capital S
                    // included, and is not the same identifier as the lower-case sch_ tables.
                    table.ForeignKey(
                        name: "FK_sch_stocktemplate_Sch_AcademicYear_AcademicYearId",
                        column: x => x.AcademicYearId,
                        principalTable: "Sch_AcademicYear",
                        principalColumn: "AcademicYearId",
                        onDelete: ReferentialAction.Restrict);
                    table.ForeignKey(
                        name: "FK_sch_stocktemplate_Sch_Class_ClassId",
                        column: x => x.ClassId,
                        principalTable: "Sch_Class",
                        principalColumn: "ClassId",
                        onDelete: ReferentialAction.Restrict);
                });

            // Each inward line records one item's quantity and rate against one receipt. No unique
            // constraint is declared, so the same ItemId may appear on several lines of one
            // receipt.
            migrationBuilder.CreateTable(
                name: "sch_stkinward_it",
                columns: table => new
                {
                    InwardItId = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    InwardId = table.Column<long>(type: "bigint", nullable: false),
                    ItemId = table.Column<long>(type: "bigint", nullable: false),
                    Qty = table.Column<decimal>(type: "numeric(18,2)", precision: 18, scale: 2, nullable: false),
                    Rate = table.Column<decimal>(type: "numeric(18,2)", precision: 18, scale: 2, nullable: false),
                    Remarks = table.Column<string>(type: "character varying(250)", maxLength: 250, nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_sch_stkinward_it", x => x.InwardItId);
                    // Restrict means deleting an item fails while any inward line still references
                    // it.
                    table.ForeignKey(
                        name: "FK_sch_stkinward_it_sch_item_ItemId",
                        column: x => x.ItemId,
                        principalTable: "sch_item",
                        principalColumn: "ItemId",
                        onDelete: ReferentialAction.Restrict);
                    // Cascade removes all lines of a receipt when the receipt row is deleted, so
                    // lines never outlive their header.
                    table.ForeignKey(
                        name: "FK_sch_stkinward_it_sch_stkinward_InwardId",
                        column: x => x.InwardId,
                        principalTable: "sch_stkinward",
                        principalColumn: "InwardId",
                        onDelete: ReferentialAction.Cascade);
                });

            // A distribution is tied to a year and a class, and optionally to a template. It
            // depends on sch_stocktemplate, so it is created after that table.
            migrationBuilder.CreateTable(
                name: "sch_stkdistribution",
                columns: table => new
                {
                    StockDistributionId = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    AcademicYearId = table.Column<int>(type: "integer", nullable: false),
                    ClassId = table.Column<int>(type: "integer", nullable: false),
                    StockTemplateId = table.Column<long>(type: "bigint", nullable: true),
                    DistributionDate = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    Remarks = table.Column<string>(type: "character varying(500)", maxLength: 500, nullable: true),
                    IsActive = table.Column<bool>(type: "boolean", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_sch_stkdistribution", x => x.StockDistributionId);
                    table.ForeignKey(
                        name: "FK_sch_stkdistribution_Sch_AcademicYear_AcademicYearId",
                        column: x => x.AcademicYearId,
                        principalTable: "Sch_AcademicYear",
                        principalColumn: "AcademicYearId",
                        onDelete: ReferentialAction.Restrict);
                    table.ForeignKey(
                        name: "FK_sch_stkdistribution_Sch_Class_ClassId",
                        column: x => x.ClassId,
                        principalTable: "Sch_Class",
                        principalColumn: "ClassId",
                        onDelete: ReferentialAction.Restrict);
                    // StockTemplateId is nullable, so a distribution may have no template; the key
                    // is only checked for non-null values. Restrict blocks deleting a template
                    // that any distribution still uses. Because of this, the template cannot be
                    // removed just by cascading from its own items.
                    table.ForeignKey(
                        name: "FK_sch_stkdistribution_sch_stocktemplate_StockTemplateId",
                        column: x => x.StockTemplateId,
                        principalTable: "sch_stocktemplate",
                        principalColumn: "StockTemplateId",
                        onDelete: ReferentialAction.Restrict);
                });

            // A template line gives the quantity of one item for one template. As with the other
            // line tables, nothing here stops an item from being listed twice in the same
            // template.
            migrationBuilder.CreateTable(
                name: "sch_stocktemplate_it",
                columns: table => new
                {
                    StockTemplateItemId = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    StockTemplateId = table.Column<long>(type: "bigint", nullable: false),
                    ItemId = table.Column<long>(type: "bigint", nullable: false),
                    Quantity = table.Column<decimal>(type: "numeric(18,2)", precision: 18, scale: 2, nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_sch_stocktemplate_it", x => x.StockTemplateItemId);
                    table.ForeignKey(
                        name: "FK_sch_stocktemplate_it_sch_item_ItemId",
                        column: x => x.ItemId,
                        principalTable: "sch_item",
                        principalColumn: "ItemId",
                        onDelete: ReferentialAction.Restrict);
                    // Deleting a template cascades to its item lines. However, it is still refused
                    // while a distribution references the template, because of the restricted key
                    // on sch_stkdistribution.
                    table.ForeignKey(
                        name: "FK_sch_stocktemplate_it_sch_stocktemplate_StockTemplateId",
                        column: x => x.StockTemplateId,
                        principalTable: "sch_stocktemplate",
                        principalColumn: "StockTemplateId",
                        onDelete: ReferentialAction.Cascade);
                });

            // Distribution lines mirror template lines but belong to one distribution; the two
            // line tables have no key between them.
            migrationBuilder.CreateTable(
                name: "sch_stkdistribution_it",
                columns: table => new
                {
                    StockDistributionItemId = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    StockDistributionId = table.Column<long>(type: "bigint", nullable: false),
                    ItemId = table.Column<long>(type: "bigint", nullable: false),
                    Quantity = table.Column<decimal>(type: "numeric(18,2)", precision: 18, scale: 2, nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_sch_stkdistribution_it", x => x.StockDistributionItemId);
                    table.ForeignKey(
                        name: "FK_sch_stkdistribution_it_sch_item_ItemId",
                        column: x => x.ItemId,
                        principalTable: "sch_item",
                        principalColumn: "ItemId",
                        onDelete: ReferentialAction.Restrict);
                    // This name is cut to 63 characters and ends in a tilde, because PostgreSQL
                    // truncates longer identifiers. Any rename must keep within that limit or the
                    // actual constraint name will not match.
                    table.ForeignKey(
                        name: "FK_sch_stkdistribution_it_sch_stkdistribution_StockDistributio~",
                        column: x => x.StockDistributionId,
                        principalTable: "sch_stkdistribution",
                        principalColumn: "StockDistributionId",
                        onDelete: ReferentialAction.Cascade);
                });

            // PostgreSQL does not index foreign-key columns on its own. The indexes from here on
            // cover every foreign-key column declared above, which speeds up joins and the checks
            // run when a parent row is deleted. None of them is unique.
            migrationBuilder.CreateIndex(
                name: "IX_sch_stkdistribution_AcademicYearId",
                table: "sch_stkdistribution",
                column: "AcademicYearId");

            migrationBuilder.CreateIndex(
                name: "IX_sch_stkdistribution_ClassId",
                table: "sch_stkdistribution",
                column: "ClassId");

            migrationBuilder.CreateIndex(
                name: "IX_sch_stkdistribution_StockTemplateId",
                table: "sch_stkdistribution",
                column: "StockTemplateId");

            // Indexing ItemId on the line tables keeps the restrict check fast when an item is
            // deleted, since it must search each line table for references.
            migrationBuilder.CreateIndex(
                name: "IX_sch_stkdistribution_it_ItemId",
                table: "sch_stkdistribution_it",
                column: "ItemId");

            migrationBuilder.CreateIndex(
                name: "IX_sch_stkdistribution_it_StockDistributionId",
                table: "sch_stkdistribution_it",
                column: "StockDistributionId");

            migrationBuilder.CreateIndex(
                name: "IX_sch_stkinward_it_InwardId",
                table: "sch_stkinward_it",
                column: "InwardId");

            migrationBuilder.CreateIndex(
                name: "IX_sch_stkinward_it_ItemId",
                table: "sch_stkinward_it",
                column: "ItemId");

            migrationBuilder.CreateIndex(
                name: "IX_sch_stocktemplate_AcademicYearId",
                table: "sch_stocktemplate",
                column: "AcademicYearId");

            migrationBuilder.CreateIndex(
                name: "IX_sch_stocktemplate_ClassId",
                table: "sch_stocktemplate",
                column: "ClassId");

            migrationBuilder.CreateIndex(
                name: "IX_sch_stocktemplate_it_ItemId",
                table: "sch_stocktemplate_it",
                column: "ItemId");

            migrationBuilder.CreateIndex(
                name: "IX_sch_stocktemplate_it_StockTemplateId",
                table: "sch_stocktemplate_it",
                column: "StockTemplateId");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Line tables are dropped first; otherwise their foreign keys would make dropping
            // sch_item, sch_stkdistribution, sch_stkinward or sch_stocktemplate fail. Dropping a
            // table also drops its indexes and constraints, so no separate index drops are needed.
            migrationBuilder.DropTable(
                name: "sch_stkdistribution_it");

            migrationBuilder.DropTable(
                name: "sch_stkinward_it");

            migrationBuilder.DropTable(
                name: "sch_stocktemplate_it");

            // sch_stkdistribution must be gone before sch_stocktemplate is dropped, because its
            // StockTemplateId key references that table.
            migrationBuilder.DropTable(
                name: "sch_stkdistribution");

            migrationBuilder.DropTable(
                name: "sch_stkinward");

            // sch_item can only be dropped here, once all three line tables that reference it have
            // been removed.
            migrationBuilder.DropTable(
                name: "sch_item");

            // The template table is dropped last, after both tables that referenced it.
            // Sch_AcademicYear and Sch_Class are left in place because this migration did not
            // create them.
            migrationBuilder.DropTable(
                name: "sch_stocktemplate");
        }
    }
}
