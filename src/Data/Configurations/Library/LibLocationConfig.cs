/*
 * Maps shelf locations to lib_location. Each location has a code, name, rack, shelf and
 * description, all length-limited, and accessions refer to it through LocationId.
 */
using zaldeTia.Data.Tables.Library;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace zaldeTia.Data.Configurations.Library;

public class LibLocationConfig : IEntityTypeConfiguration<LibLocation>
{
    public void Configure(EntityTypeBuilder<LibLocation> builder)
    {
        builder.ToTable("lib_location");
        builder.HasKey(x => x.LocationId);
        builder.Property(x => x.LocationCode).HasMaxLength(50);
        builder.Property(x => x.LocationName).HasMaxLength(150);
        builder.Property(x => x.Rack).HasMaxLength(50);
        builder.Property(x => x.Shelf).HasMaxLength(50);
        builder.Property(x => x.Description).HasMaxLength(250);
    }
}
