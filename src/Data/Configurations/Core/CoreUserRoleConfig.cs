/*
 * Maps the user-role link table. Each row pairs one user with one role, and the pair is the
 * primary key, so a user holds a given role at most once. Deleting either the user or the role
 * deletes its links.
 */
using zaldeTia.Data.Tables.Core;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace zaldeTia.Data.Configurations.Core
{
  public class CoreUserRoleConfig : IEntityTypeConfiguration<CoreUserRole>
  {
    public void Configure(EntityTypeBuilder<CoreUserRole> builder)
    {
      builder.ToTable("Core_UserRole");

      // Composite PK
      builder.HasKey(x => new { x.UserId, x.RoleId });

      builder.HasOne<CoreUser>(x => x.CoreUser)
        .WithMany()
        .HasForeignKey(x => x.UserId)
        .OnDelete(DeleteBehavior.Cascade);

      builder.HasOne<CoreRole>(x => x.CoreRole)
        .WithMany()
        .HasForeignKey(x => x.RoleId)
        .OnDelete(DeleteBehavior.Cascade);
    }
  }
}
