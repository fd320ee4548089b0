/*
 * Maps library settings to lib_config as key and value rows, grouped by ConfigGroup, each with a
 * description. Only lengths are set here; no index on ConfigKey is configured.
 */
using zaldeTia.Data.Tables.Library;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace zaldeTia.Data.Configurations.Library;

public class LibConfigConfig : IEntityTypeConfiguration<LibConfig>
{
    public void Configure(EntityTypeBuilder<LibConfig> builder)
    {
        builder.ToTable("lib_config");
        builder.HasKey(x => x.ConfigId);
        builder.Property(x => x.ConfigKey).HasMaxLength(100);
        builder.Property(x => x.ConfigValue).HasMaxLength(500);
        builder.Property(x => x.ConfigGroup).HasMaxLength(100);
        builder.Property(x => x.Description).HasMaxLength(250);
    }
}
