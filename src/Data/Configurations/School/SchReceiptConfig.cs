/*
 * Maps fee receipts to sch_receipt with a required receipt number of up to 30 characters, a
 * two-decimal total, and payment mode and reference text.
 */
using zaldeTia.Data.Tables.School;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace zaldeTia.Data.Configurations.School;

public class SchReceiptConfig : IEntityTypeConfiguration<SchReceipt>
{
    public void Configure(EntityTypeBuilder<SchReceipt> builder)
    {
        builder.ToTable("sch_receipt");

        builder.HasKey(x => x.ReceiptId);
        builder.Property(x => x.ReceiptNo).HasMaxLength(30).IsRequired();
        builder.Property(x => x.TotalAmount).HasPrecision(18, 2);
        builder.Property(x => x.PaymentMode).HasMaxLength(50);
        builder.Property(x => x.ReferenceNo).HasMaxLength(100);

        // Each receipt names its student by StudentId only. Restrict stops a student who has
        // receipts from being deleted.
        builder.HasOne<SchStudent>()
            .WithMany()
            .HasForeignKey(x => x.StudentId)
            .OnDelete(DeleteBehavior.Restrict);
    }
}
