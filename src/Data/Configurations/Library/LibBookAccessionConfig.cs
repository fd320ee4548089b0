/*
 * Maps each physical copy of a book to lib_book_accession. It caps the lengths of the accession
 * number, barcode, QR, condition, status and notes, and links each copy to its title and its shelf
 * location.
 */
using zaldeTia.Data.Tables.Library;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace zaldeTia.Data.Configurations.Library;

public class LibBookAccessionConfig : IEntityTypeConfiguration<LibBookAccession>
{
    public void Configure(EntityTypeBuilder<LibBookAccession> builder)
    {
        builder.ToTable("lib_book_accession");
        builder.HasKey(x => x.AccessionId);
        builder.Property(x => x.AccessionNumber).HasMaxLength(50);
        builder.Property(x => x.BarcodeValue).HasMaxLength(100);
        builder.Property(x => x.QrValue).HasMaxLength(200);
        // Precision 18,2 stores the purchase cost with two decimal places, for example 1234.50.
        builder.Property(x => x.PurchaseCost).HasPrecision(18, 2);
        builder.Property(x => x.Condition).HasMaxLength(30);
        builder.Property(x => x.Status).HasMaxLength(30);
        builder.Property(x => x.Notes).HasMaxLength(500);

        // The title side exposes Accessions, so a title's copies can be reached from the title.
        // Restrict stops a title that still has copies from being deleted.
        builder.HasOne(x => x.BookTitle)
            .WithMany(x => x.Accessions)
            .HasForeignKey(x => x.BookTitleId)
            .OnDelete(DeleteBehavior.Restrict);

        // A location that any copy refers to cannot be deleted either.
        builder.HasOne(x => x.Location)
            .WithMany()
            .HasForeignKey(x => x.LocationId)
            .OnDelete(DeleteBehavior.Restrict);
    }
}
