/*
 * Maps sch_subjectteacher, a link table whose rows hold only three required foreign keys: teacher,
 * subject and class section.
 */
using zaldeTia.Data.Tables.School;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace zaldeTia.Data.Configurations.School;

public class SchSubjectTeacherConfig : IEntityTypeConfiguration<SchSubjectTeacher>
{
    public void Configure(EntityTypeBuilder<SchSubjectTeacher> builder)
    {
        builder.ToTable("sch_subjectteacher");

        builder.HasKey(x => x.SubjectTeacherId);

        // HasOne with a type and no lambda declares the relationship without a navigation
        // property. Restrict blocks deleting a linked teacher, subject or class section. No unique
        // index is declared, so the same triple can be stored twice.
        builder.HasOne<SchTeacher>()
            .WithMany()
            .HasForeignKey(x => x.TeacherId)
            .OnDelete(DeleteBehavior.Restrict);

        builder.HasOne<SchSubject>()
            .WithMany()
            .HasForeignKey(x => x.SubjectId)
            .OnDelete(DeleteBehavior.Restrict);

        builder.HasOne<SchClassSection>()
            .WithMany()
            .HasForeignKey(x => x.ClassSectionId)
            .OnDelete(DeleteBehavior.Restrict);
    }
}
