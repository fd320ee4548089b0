using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace zaldeTia.Migrations
{
    /// <inheritdoc />
    public partial class CreateStockSchema : Migration
    {
        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Detail tables are dropped first, so any foreign key from a detail row to its header,
            // item or template table is gone before that table is dropped. SQL Server refuses to
            // drop a referenced table.
            migrationBuilder.DropTable(
                name: "sch_stkdistribution_it");

            migrationBuilder.DropTable(
                name: "sch_stkinward_it");

            migrationBuilder.DropTable(
                name: "sch_stocktemplate_it");

            migrationBuilder.DropTable(
                name: "sch_stkdistribution");

            migrationBuilder.DropTable(
                name: "sch_stkinward");

            // sch_item goes only after both inward and distribution tables are dropped.
            migrationBuilder.DropTable(
                name: "sch_item");

            migrationBuilder.DropTable(
                name: "sch_stocktemplate");
        }
    }
}
