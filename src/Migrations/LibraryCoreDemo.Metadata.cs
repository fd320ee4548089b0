using zaldeTia.Data;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace zaldeTia.Migrations
{
    [DbContext(typeof(ErpDbContext))]
    [Migration("20261116070322_LibraryCoreDemo")]
    public partial class LibraryCoreDemo : Migration
    {
    }
}
