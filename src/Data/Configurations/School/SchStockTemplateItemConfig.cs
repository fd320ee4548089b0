/*
 * Maps template lines to sch_stocktemplate_it. Each line gives a two-decimal quantity of one item
 * for one stock template.
 */
using zaldeTia.Data.Tables.School;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace zaldeTia.Data.Configurations.School;

public class SchStockTemplateItemConfig : IEntityTypeConfiguration<SchStockTemplateItem>
{
    public void Configure(EntityTypeBuilder<SchStockTemplateItem> builder)
    {
        builder.ToTable("sch_stocktemplate_it");

        builder.HasKey(x => x.StockTemplateItemId);
        builder.Property(x => x.Quantity).HasPrecision(18, 2);

        // Deleting a template removes its lines by cascade, while the item link blocks deleting an
        // item still listed on any template.
        builder.HasOne<SchStockTemplate>()
            .WithMany()
            .HasForeignKey(x => x.StockTemplateId)
            .OnDelete(DeleteBehavior.Cascade);

        builder.HasOne(x => x.Item)
            .WithMany()
            .HasForeignKey(x => x.ItemId)
            .OnDelete(DeleteBehavior.Restrict);
    }
}
