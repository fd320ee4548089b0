#nullable disable

using Microsoft.EntityFrameworkCore.Migrations;

#pragma warning disable CA1814 // Prefer jagged arrays over multidimensional

namespace zaldeTia.Migrations
{
    /// <inheritdoc />
    public partial class LibraryCoreDemo : Migration
    {
        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Tables are dropped in dependency order, children before the tables they reference,
            // so SQL Server never rejects a drop while a foreign key still points at the table.
            migrationBuilder.DropTable(
                name: "lib_book_author");

            // Returns go before issues, and issues before copies and members.
            migrationBuilder.DropTable(
                name: "lib_book_return");

            migrationBuilder.DropTable(
                name: "lib_config");

            migrationBuilder.DropTable(
                name: "lib_author");

            migrationBuilder.DropTable(
                name: "lib_book_issue");

            migrationBuilder.DropTable(
                name: "lib_book_accession");

            migrationBuilder.DropTable(
                name: "lib_member");

            // Titles go only after copies, and before locations, categories and publishers.
            migrationBuilder.DropTable(
                name: "lib_book_title");

            migrationBuilder.DropTable(
                name: "lib_location");

            migrationBuilder.DropTable(
                name: "lib_category");

            migrationBuilder.DropTable(
                name: "lib_publisher");
        }
    }
}
