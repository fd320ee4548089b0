/*
 * Maps stock items to the InvStockItems table with a required name of up to 200 characters, and
 * links each item to one unit and one category.
 */
using zaldeTia.Data.Tables.Inventory;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace zaldeTia.Data.Configurations.Inventory;

public class InvStockItemConfig : IEntityTypeConfiguration<InvStockItem>
{
  public void Configure(EntityTypeBuilder<InvStockItem> builder)
  {
    builder.ToTable("InvStockItems");

    builder.HasKey(x => x.ItemId);
    builder.Property(x => x.ItemName).HasMaxLength(200).IsRequired();

    // Both links use Restrict, so a unit or category cannot be deleted while any item points at
    // it.
    builder.HasOne(x => x.InvStockUnit)
      .WithMany()
      .HasForeignKey(x => x.UnitId)
      .OnDelete(DeleteBehavior.Restrict);

    builder.HasOne(x => x.InvStockCategory)
      .WithMany()
      .HasForeignKey(x => x.CategoryId)
      .OnDelete(DeleteBehavior.Restrict);
  }
}
