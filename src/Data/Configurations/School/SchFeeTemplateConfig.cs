/*
 * Maps fee templates to sch_feetemplate with a required name of up to 150 characters, tying each
 * template to one academic year and one class.
 */
using zaldeTia.Data.Tables.School;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace zaldeTia.Data.Configurations.School;

public class SchFeeTemplateConfig : IEntityTypeConfiguration<SchFeeTemplate>
{
    public void Configure(EntityTypeBuilder<SchFeeTemplate> builder)
    {
        builder.ToTable("sch_feetemplate");

        builder.HasKey(x => x.FeeTemplateId);
        builder.Property(x => x.TemplateName).HasMaxLength(150).IsRequired();
        builder.Property(x => x.Description).HasMaxLength(250);

        // The year link has no navigation property, while the class link exposes SchClass. Both
        // links restrict deleting the referenced year or class.
        builder.HasOne<SchAcademicYear>()
            .WithMany()
            .HasForeignKey(x => x.AcademicYearId)
            .OnDelete(DeleteBehavior.Restrict);

        builder.HasOne(x => x.SchClass)
            .WithMany()
            .HasForeignKey(x => x.ClassId)
            .OnDelete(DeleteBehavior.Restrict);
    }
}
