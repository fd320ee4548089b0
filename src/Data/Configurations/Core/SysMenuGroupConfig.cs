/*
 * Maps menu groups to sys_menugroup under a module, with a required name of up to 100 characters
 * and a database default display order of 0.
 */
using zaldeTia.Data.Tables.Core;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace zaldeTia.Data.Configurations.Core;

public class SysMenuGroupConfig : IEntityTypeConfiguration<SysMenuGroup>
{
  public void Configure(EntityTypeBuilder<SysMenuGroup> builder)
  {
    builder.ToTable("sys_menugroup");

    builder.HasKey(x => x.MenuGroupId);

    builder.Property(x => x.GroupName)
      .HasMaxLength(100)
      .IsRequired();

    builder.Property(x => x.Icon)
      .HasMaxLength(50);

    builder.Property(x => x.DisplayOrder)
      .HasDefaultValue(0);

    builder.HasOne<SysModule>(x => x.SysModule)
      .WithMany()
      .HasForeignKey(x => x.ModuleId)
      .OnDelete(DeleteBehavior.Cascade);

    // Group names are unique per module, so two modules may each have a group with the same name.
    builder.HasIndex(x => new
    {
      x.ModuleId,
      x.GroupName
    }).IsUnique();
  }
}
