/*
 * Maps student records to sch_student, keyed by StudentId, and sets only column sizes and decimal
 * precision. No field is marked required here, and the student list turns null registration
 * numbers, names, gender, father's name and contact into empty strings.
 */
using zaldeTia.Data.Tables.School;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace zaldeTia.Data.Configurations.School;

public class SchStudentConfig : IEntityTypeConfiguration<SchStudent>
{
    public void Configure(EntityTypeBuilder<SchStudent> builder)
    {
        builder.ToTable("sch_student");

        builder.HasKey(x => x.StudentId);
        builder.Property(x => x.RegnNo).HasMaxLength(50);
        builder.Property(x => x.StudentName).HasMaxLength(200);
        builder.Property(x => x.Gender).HasMaxLength(20);
        builder.Property(x => x.BloodGroup).HasMaxLength(10);
        builder.Property(x => x.FatherName).HasMaxLength(200);
        // Father, mother and guardian contact numbers are all capped at 20 characters.
        builder.Property(x => x.FatherContact).HasMaxLength(20);
        builder.Property(x => x.FatherOccupation).HasMaxLength(100);
        builder.Property(x => x.MotherName).HasMaxLength(200);
        builder.Property(x => x.MotherContact).HasMaxLength(20);
        builder.Property(x => x.MotherOccupation).HasMaxLength(100);
        builder.Property(x => x.GuardianName).HasMaxLength(200);
        builder.Property(x => x.GuardianContact).HasMaxLength(20);
        builder.Property(x => x.Address01).HasMaxLength(250);
        builder.Property(x => x.Address02).HasMaxLength(250);
        builder.Property(x => x.City).HasMaxLength(100);
        // Pincode allows up to 10 characters and the email address up to 150.
        builder.Property(x => x.Pincode).HasMaxLength(10);
        builder.Property(x => x.EmailId).HasMaxLength(150);
        // Twenty characters hold the twelve-digit Aadhaar number along with separators.
        builder.Property(x => x.AadhaarNo).HasMaxLength(20);
        builder.Property(x => x.Religion).HasMaxLength(50);
        builder.Property(x => x.Caste).HasMaxLength(50);
        builder.Property(x => x.Category).HasMaxLength(50);
        builder.Property(x => x.SiblingDetails).HasMaxLength(500);
        // The opening debit and credit and the debit and credit totals are all stored with two
        // decimals, for example 1500.00.
        builder.Property(x => x.OpDr).HasPrecision(18, 2);
        builder.Property(x => x.OpCr).HasPrecision(18, 2);
        builder.Property(x => x.Debits).HasPrecision(18, 2);
        builder.Property(x => x.Credits).HasPrecision(18, 2);
    }
}
