using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace zaldeTia.Migrations
{
    /// <inheritdoc />
    public partial class CreateCoreSchoolInventorySchema : Migration
    {
        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Order matters here: a table still referenced by a foreign key cannot be dropped, so
            // tables that may point at others come first. Moving a parent table above its children
            // can make the revert fail. Every drop also deletes that table's data.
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

            // From here on, the drops reach tables that the earlier ones may reference, such as
            // companies, roles and users.
            migrationBuilder.DropTable(
                name: "Core_Company");

            migrationBuilder.DropTable(
                name: "Core_Role");

            migrationBuilder.DropTable(
                name: "Core_User");

            migrationBuilder.DropTable(
                name: "Inv_StockCategory");

            migrationBuilder.DropTable(
                name: "Inv_StockUnits");

            migrationBuilder.DropTable(
                name: "sch_classsection");

            migrationBuilder.DropTable(
                name: "sch_feehead");

            migrationBuilder.DropTable(
                name: "sch_feetemplate");

            migrationBuilder.DropTable(
                name: "sch_student");

            migrationBuilder.DropTable(
                name: "sys_menugroup");

            migrationBuilder.DropTable(
                name: "sch_section");

            migrationBuilder.DropTable(
                name: "Sch_AcademicYear");

            migrationBuilder.DropTable(
                name: "Sch_Class");

            // sys_module is dropped last, after sys_menugroup and sys_menu.
            migrationBuilder.DropTable(
                name: "sys_module");
        }
    }
}
