/*
 * Maps subjects to sch_subject, keyed by SubjectId. SubjectName is a required varchar(100),
 * SubjectCode is an optional varchar(20), and a longer value fails at save.
 */
using zaldeTia.Data.Tables.School;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace zaldeTia.Data.Configurations.School;

public class SchSubjectConfig : IEntityTypeConfiguration<SchSubject>
{
    public void Configure(EntityTypeBuilder<SchSubject> builder)
    {
        builder.ToTable("sch_subject");

        builder.HasKey(x => x.SubjectId);
        builder.Property(x => x.SubjectName).HasMaxLength(100).IsRequired();
        builder.Property(x => x.SubjectCode).HasMaxLength(20);
    }
}
