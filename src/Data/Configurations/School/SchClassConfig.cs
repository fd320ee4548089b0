/*
 * Maps classes to Sch_Class, keyed by ClassId, with the class name capped at 100 characters.
 * Sections attach to a class through the class-section table.
 */
using zaldeTia.Data.Tables.School;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace zaldeTia.Data.Configurations.School;

public class SchClassConfig : IEntityTypeConfiguration<SchClass>
{
    public void Configure(EntityTypeBuilder<SchClass> builder)
    {
        builder.ToTable("Sch_Class");

        builder.HasKey(x => x.ClassId);
        builder.Property(x => x.ClassName).HasMaxLength(100);
    }
}
