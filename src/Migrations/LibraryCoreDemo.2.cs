using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;

namespace zaldeTia.Migrations
{
    [global::Microsoft.EntityFrameworkCore.Infrastructure.DbContext(typeof(zaldeTia.Data.ErpDbContext))]
    [Migration("20261116070322_LibraryCoreDemo")]
    public partial class LibraryCoreDemo : Migration
    {
    }
}
