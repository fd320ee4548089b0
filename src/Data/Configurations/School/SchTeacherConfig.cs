/*
 * Maps teachers to sch_teacher, keyed by TeacherId, and caps the length of each text column. Only
 * TeacherName is required; JoinDate and IsActive follow conventions.
 */
using zaldeTia.Data.Tables.School;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace zaldeTia.Data.Configurations.School;

public class SchTeacherConfig : IEntityTypeConfiguration<SchTeacher>
{
    public void Configure(EntityTypeBuilder<SchTeacher> builder)
    {
        builder.ToTable("sch_teacher");

        builder.HasKey(x => x.TeacherId);
        // IsRequired makes the column NOT NULL. The entity's empty-string default still satisfies
        // it when no name is set.
        builder.Property(x => x.TeacherName).HasMaxLength(200).IsRequired();
        builder.Property(x => x.Qualification).HasMaxLength(100);
        builder.Property(x => x.SubjectSpecialization).HasMaxLength(100);
        builder.Property(x => x.ContactNo).HasMaxLength(20);
        builder.Property(x => x.EmailId).HasMaxLength(150);
        builder.Property(x => x.Address).HasMaxLength(250);
    }
}
