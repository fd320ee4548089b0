/*
 * Maps student placements to sch_student_class. Each row places a student in a class-section for
 * an academic year, and the student list filters these rows on IsCurrent and IsActive.
 */
using zaldeTia.Data.Tables.School;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace zaldeTia.Data.Configurations.School;

public class SchStudentClassConfig : IEntityTypeConfiguration<SchStudentClass>
{
    public void Configure(EntityTypeBuilder<SchStudentClass> builder)
    {
        builder.ToTable("sch_student_class");

        builder.HasKey(x => x.StudentClassId);
        // The database default makes IsActive true when an insert leaves the column out.
        builder.Property(x => x.IsActive).HasDefaultValue(true);

        // The student side exposes SchStudentClasses for navigation. Restrict on all three links
        // keeps a student, class-section or year that has placements from being deleted.
        builder.HasOne(x => x.SchStudent)
            .WithMany(x => x.SchStudentClasses)
            .HasForeignKey(x => x.StudentId)
            .OnDelete(DeleteBehavior.Restrict);

        builder.HasOne(x => x.SchClassSection)
            .WithMany()
            .HasForeignKey(x => x.ClassSectionId)
            .OnDelete(DeleteBehavior.Restrict);

        builder.HasOne<SchAcademicYear>()
            .WithMany()
            .HasForeignKey(x => x.AcademicYearId)
            .OnDelete(DeleteBehavior.Restrict);
    }
}
