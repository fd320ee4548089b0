/*
 * Maps roles to the Core_Role table, keyed by RoleId; the role name is required and limited to 100
 * characters.
 */
using zaldeTia.Data.Tables.Core;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace zaldeTia.Data.Configurations.Core;

public class CoreRoleConfig : IEntityTypeConfiguration<CoreRole>
{
  public void Configure(EntityTypeBuilder<CoreRole> builder)
  {
    builder.ToTable("Core_Role");

    builder.HasKey(x => x.RoleId);
    builder.Property(x => x.RoleName).HasMaxLength(100).IsRequired();
  }
}
