/*
 * Maps class-section pairs to sch_classsection. Each row joins one class to one section, and
 * student placements and class teachers point at these rows.
 */
using zaldeTia.Data.Tables.School;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace zaldeTia.Data.Configurations.School;

public class SchClassSectionConfig : IEntityTypeConfiguration<SchClassSection>
{
    public void Configure(EntityTypeBuilder<SchClassSection> builder)
    {
        builder.ToTable("sch_classsection");

        builder.HasKey(x => x.ClassSectionId);

        // The class side exposes SchClassSections for navigation. Restrict on both links blocks
        // deleting a class or section that is still paired.
        builder.HasOne(x => x.SchClass)
            .WithMany(x => x.SchClassSections)
            .HasForeignKey(x => x.ClassId)
            .OnDelete(DeleteBehavior.Restrict);

        builder.HasOne(x => x.SchSection)
            .WithMany()
            .HasForeignKey(x => x.SectionId)
            .OnDelete(DeleteBehavior.Restrict);
    }
}
