/*
 * Maps units of measure to the Inv_StockUnits table, keyed by UnitId, with a required unit name
 * capped at 50 characters.
 */
using zaldeTia.Data.Tables.Inventory;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace zaldeTia.Data.Configurations.Inventory;

public class InvStockUnitConfig : IEntityTypeConfiguration<InvStockUnit>
{
  public void Configure(EntityTypeBuilder<InvStockUnit> builder)
  {
    builder.ToTable("Inv_StockUnits");

    builder.HasKey(x => x.UnitId);
    builder.Property(x => x.UnitName).HasMaxLength(50).IsRequired();
  }
}
