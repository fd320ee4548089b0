/*
 * Maps academic years to Sch_AcademicYear, keyed by AcademicYearId, with the year name capped at
 * 50 characters. Several school tables point at these rows by AcademicYearId.
 */
using zaldeTia.Data.Tables.School;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace zaldeTia.Data.Configurations.School;

public class SchAcademicYearConfig : IEntityTypeConfiguration<SchAcademicYear>
{
    public void Configure(EntityTypeBuilder<SchAcademicYear> builder)
    {
        builder.ToTable("Sch_AcademicYear");

        builder.HasKey(x => x.AcademicYearId);
        builder.Property(x => x.AcademicYearName).HasMaxLength(50);
    }
}
