/*
 * Maps class-teacher assignments to sch_classteacher. Each row names a teacher, a class-section
 * and an academic year by id.
 */
using zaldeTia.Data.Tables.School;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace zaldeTia.Data.Configurations.School;

public class SchClassTeacherConfig : IEntityTypeConfiguration<SchClassTeacher>
{
    public void Configure(EntityTypeBuilder<SchClassTeacher> builder)
    {
        builder.ToTable("sch_classteacher");

        builder.HasKey(x => x.ClassTeacherId);

        // None of the three links declares a navigation property, so queries must join on the ids.
        // All three use Restrict, so no teacher, class-section or year can be deleted while an
        // assignment refers to it.
        builder.HasOne<SchTeacher>()
            .WithMany()
            .HasForeignKey(x => x.TeacherId)
            .OnDelete(DeleteBehavior.Restrict);

        builder.HasOne<SchClassSection>()
            .WithMany()
            .HasForeignKey(x => x.ClassSectionId)
            .OnDelete(DeleteBehavior.Restrict);

        builder.HasOne<SchAcademicYear>()
            .WithMany()
            .HasForeignKey(x => x.AcademicYearId)
            .OnDelete(DeleteBehavior.Restrict);
    }
}
