/*
 * Maps stock distribution headers to sch_stkdistribution. Each is recorded for one academic year,
 * one class and one stock template, with remarks of up to 500 characters.
 */
using zaldeTia.Data.Tables.School;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace zaldeTia.Data.Configurations.School;

public class SchStockDistributionConfig : IEntityTypeConfiguration<SchStockDistribution>
{
    public void Configure(EntityTypeBuilder<SchStockDistribution> builder)
    {
        builder.ToTable("sch_stkdistribution");

        builder.HasKey(x => x.StockDistributionId);
        builder.Property(x => x.Remarks).HasMaxLength(500);

        // All three links restrict deletion, so a year, class or template used by a distribution
        // cannot be removed. The line items are attached from the item configuration.
        builder.HasOne(x => x.AcademicYear)
            .WithMany()
            .HasForeignKey(x => x.AcademicYearId)
            .OnDelete(DeleteBehavior.Restrict);

        builder.HasOne(x => x.Class)
            .WithMany()
            .HasForeignKey(x => x.ClassId)
            .OnDelete(DeleteBehavior.Restrict);

        builder.HasOne(x => x.StockTemplate)
            .WithMany()
            .HasForeignKey(x => x.StockTemplateId)
            .OnDelete(DeleteBehavior.Restrict);
    }
}
