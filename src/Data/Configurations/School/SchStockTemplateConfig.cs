/*
 * Maps stock templates to sch_stocktemplate with a required name of up to 150 characters and
 * remarks, each tied to one academic year and one class.
 */
using zaldeTia.Data.Tables.School;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace zaldeTia.Data.Configurations.School;

public class SchStockTemplateConfig : IEntityTypeConfiguration<SchStockTemplate>
{
    public void Configure(EntityTypeBuilder<SchStockTemplate> builder)
    {
        builder.ToTable("sch_stocktemplate");

        builder.HasKey(x => x.StockTemplateId);
        builder.Property(x => x.TemplateName).HasMaxLength(150).IsRequired();
        builder.Property(x => x.Remarks).HasMaxLength(500);

        // Both links use ids only, with no navigation properties, and restrict deleting the year
        // or class while a template uses it.
        builder.HasOne<SchAcademicYear>()
            .WithMany()
            .HasForeignKey(x => x.AcademicYearId)
            .OnDelete(DeleteBehavior.Restrict);

        builder.HasOne<SchClass>()
            .WithMany()
            .HasForeignKey(x => x.ClassId)
            .OnDelete(DeleteBehavior.Restrict);
    }
}
