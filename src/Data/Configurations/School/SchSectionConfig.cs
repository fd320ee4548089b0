/*
 * Maps sections to sch_section, keyed by SectionId, and requires a section name of at most 50
 * characters. Class-section rows refer to sections by SectionId.
 */
using zaldeTia.Data.Tables.School;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace zaldeTia.Data.Configurations.School;

public class SchSectionConfig : IEntityTypeConfiguration<SchSection>
{
    public void Configure(EntityTypeBuilder<SchSection> builder)
    {
        builder.ToTable("sch_section");

        builder.HasKey(x => x.SectionId);
        builder.Property(x => x.SectionName).HasMaxLength(50).IsRequired();
    }
}
