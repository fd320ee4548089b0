/*
 * Maps stock categories to the Inv_StockCategory table, keyed by CategoryId, with a required
 * category name of at most 100 characters.
 */
using zaldeTia.Data.Tables.Inventory;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace zaldeTia.Data.Configurations.Inventory;

public class InvStockCategoryConfig : IEntityTypeConfiguration<InvStockCategory>
{
  public void Configure(EntityTypeBuilder<InvStockCategory> builder)
  {
    builder.ToTable("Inv_StockCategory");

    builder.HasKey(x => x.CategoryId);
    builder.Property(x => x.CategoryName).HasMaxLength(100).IsRequired();
  }
}
