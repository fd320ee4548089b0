/*
 * Maps fee structure lines to sch_feestructure. Each row gives an amount for one fee head within
 * one fee template.
 */
using zaldeTia.Data.Tables.School;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace zaldeTia.Data.Configurations.School;

public class SchFeeStructureConfig : IEntityTypeConfiguration<SchFeeStructure>
{
    public void Configure(EntityTypeBuilder<SchFeeStructure> builder)
    {
        builder.ToTable("sch_feestructure");

        builder.HasKey(x => x.FeeStructureId);
        // Amounts keep two decimals with precision 18,2, for example 2500.00.
        builder.Property(x => x.Amount).HasPrecision(18, 2);

        // Restrict on both links keeps a template or a fee head from being deleted while any
        // structure line uses it.
        builder.HasOne<SchFeeTemplate>()
            .WithMany()
            .HasForeignKey(x => x.TemplateId)
            .OnDelete(DeleteBehavior.Restrict);

        builder.HasOne(x => x.SchFeeHead)
            .WithMany()
            .HasForeignKey(x => x.FeeHeadId)
            .OnDelete(DeleteBehavior.Restrict);
    }
}
