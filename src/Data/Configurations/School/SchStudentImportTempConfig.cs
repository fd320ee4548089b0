/*
 * Maps the student import staging entity to sch_student_import_temp, keyed by ImportTempId, and
 * caps ErrorMessage at 1000 and UserCreated at 100 characters.
 */
using zaldeTia.Data.Tables.School;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace zaldeTia.Data.Configurations.School;

public class SchStudentImportTempConfig : IEntityTypeConfiguration<SchStudentImportTemp>
{
    public void Configure(EntityTypeBuilder<SchStudentImportTemp> builder)
    {
        builder.ToTable("sch_student_import_temp");

        builder.HasKey(x => x.ImportTempId);
        builder.Property(x => x.ErrorMessage).HasMaxLength(1000);
        builder.Property(x => x.UserCreated).HasMaxLength(100);
    }
}
