/*
 * Maps modules to sys_module with a required code of up to 50 characters and a required name of up
 * to 100.
 */
using zaldeTia.Data.Tables.Core;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace zaldeTia.Data.Configurations.Core
{
  public class SysModuleConfig : IEntityTypeConfiguration<SysModule>
  {
    public void Configure(EntityTypeBuilder<SysModule> builder)
    {
      builder.ToTable("sys_module");

      builder.HasKey(x => x.ModuleId);
      builder.Property(x => x.ModuleCode).HasMaxLength(50).IsRequired();
      builder.Property(x => x.ModuleName).HasMaxLength(100).IsRequired();
      builder.Property(x => x.DisplayOrder).HasDefaultValue(0);
      // Because of this unique index, the database rejects a second module with the same code.
      builder.HasIndex(x => x.ModuleCode).IsUnique();
    }
  }
}
