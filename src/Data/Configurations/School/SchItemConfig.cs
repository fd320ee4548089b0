/*
 * Maps school items to sch_item with length caps on the name, category and unit text. Opening
 * stock is stored with precision 18,2, so quantities such as 2.50 keep two decimals.
 */
using zaldeTia.Data.Tables.School;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace zaldeTia.Data.Configurations.School;

public class SchItemConfig : IEntityTypeConfiguration<SchItem>
{
    public void Configure(EntityTypeBuilder<SchItem> builder)
    {
        builder.ToTable("sch_item");

        builder.HasKey(x => x.ItemId);
        builder.Property(x => x.ItemName).HasMaxLength(200);
        builder.Property(x => x.Category).HasMaxLength(100);
        builder.Property(x => x.UnitName).HasMaxLength(50);
        builder.Property(x => x.OpStock).HasPrecision(18, 2);
    }
}
