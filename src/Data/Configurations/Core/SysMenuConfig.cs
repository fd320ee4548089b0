/*
 * Maps menu entries to sys_menu, each belonging to a menu group. Deleting a group cascades to its
 * menus, and because groups cascade from modules, removing a module clears its whole menu tree.
 */
using zaldeTia.Data.Tables.Core;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace zaldeTia.Data.Configurations.Core;
public class SysMenuConfig : IEntityTypeConfiguration<SysMenu>
{
  public void Configure(EntityTypeBuilder<SysMenu> builder)
  {
    builder.ToTable("sys_menu");

    builder.HasKey(x => x.MenuId);

    builder.Property(x => x.MenuText)
      .HasMaxLength(100)
      .IsRequired();

    builder.Property(x => x.Controller)
      .HasMaxLength(100);

    builder.Property(x => x.Action)
      .HasMaxLength(100);

    builder.Property(x => x.RouteValues)
      .HasMaxLength(250);

    builder.Property(x => x.Icon)
      .HasMaxLength(50);

    builder.Property(x => x.DisplayOrder)
      .HasDefaultValue(0);

    builder.HasOne<SysMenuGroup>(x => x.SysMenuGroup)
      .WithMany()
      .HasForeignKey(x => x.MenuGroupId)
      .OnDelete(DeleteBehavior.Cascade);

    // A controller and action pair may appear only once within a group, though the same pair can
    // sit in different groups.
    builder.HasIndex(x => new
    {
      x.MenuGroupId,
      x.Controller,
      x.Action
    }).IsUnique();
  }
}
