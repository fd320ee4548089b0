/*
 * Maps library categories to lib_category, keyed by CategoryId, and only caps the category name at
 * 150 characters.
 */
using zaldeTia.Data.Tables.Library;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace zaldeTia.Data.Configurations.Library;

public class LibCategoryConfig : IEntityTypeConfiguration<LibCategory>
{
    public void Configure(EntityTypeBuilder<LibCategory> builder)
    {
        builder.ToTable("lib_category");
        builder.HasKey(x => x.CategoryId);
        builder.Property(x => x.CategoryName).HasMaxLength(150);
    }
}
