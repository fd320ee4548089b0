using zaldeTia.Data;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace zaldeTia.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(ErpDbContext))]
    [Migration("20260216041439_15022026")]
    public partial class CreateStockSchema : Migration
    {
    }
}
