/*
 * Maps fee heads to sch_feehead with a required name of up to 100 characters, a description of up
 * to 250, and a recurring type of at most 20 characters.
 */
using zaldeTia.Data.Tables.School;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace zaldeTia.Data.Configurations.School;

public class SchFeeHeadConfig : IEntityTypeConfiguration<SchFeeHead>
{
    public void Configure(EntityTypeBuilder<SchFeeHead> builder)
    {
        builder.ToTable("sch_feehead");

        builder.HasKey(x => x.FeeHeadId);
        builder.Property(x => x.FeeHeadName).HasMaxLength(100).IsRequired();
        builder.Property(x => x.Description).HasMaxLength(250);
        builder.Property(x => x.RecurringType).HasMaxLength(20);
    }
}
