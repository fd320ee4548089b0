/*
 * Maps ledger rows to sch_studentledger. Both money columns keep two decimal places and IsActive
 * gets a database default. Four Restrict foreign keys tie each row to a student, an academic year,
 * an optional fee template and an optional receipt.
 */
using zaldeTia.Data.Tables.School;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace zaldeTia.Data.Configurations.School;

public class SchStudentLedgerConfig : IEntityTypeConfiguration<SchStudentLedger>
{
    public void Configure(EntityTypeBuilder<SchStudentLedger> builder)
    {
        builder.ToTable("sch_studentledger");

        builder.HasKey(x => x.StudentLedgerId);
        // numeric(18,2) keeps two decimals and at most 16 digits before the point, so 12.345 is
        // stored as 12.35.
        builder.Property(x => x.DebitAmount).HasPrecision(18, 2);
        builder.Property(x => x.CreditAmount).HasPrecision(18, 2);
        builder.Property(x => x.ReferenceNo).HasMaxLength(100);
        builder.Property(x => x.Description).HasMaxLength(250);
        // The database writes true whenever EF leaves the column out of an insert, and EF leaves
        // it out when the value equals the CLR default false.
        builder.Property(x => x.IsActive).HasDefaultValue(true);

        // Restrict makes deleting a student, year, template or receipt fail while any ledger row
        // still points at it.
        builder.HasOne(x => x.SchStudent)
            .WithMany()
            .HasForeignKey(x => x.StudentId)
            .OnDelete(DeleteBehavior.Restrict);

        builder.HasOne<SchAcademicYear>()
            .WithMany()
            .HasForeignKey(x => x.AcademicYearId)
            .OnDelete(DeleteBehavior.Restrict);

        builder.HasOne(x => x.SchFeeTemplate)
            .WithMany()
            .HasForeignKey(x => x.TemplateId)
            .OnDelete(DeleteBehavior.Restrict);

        builder.HasOne(x => x.SchReceipt)
            .WithMany()
            .HasForeignKey(x => x.ReceiptId)
            .OnDelete(DeleteBehavior.Restrict);
    }
}
