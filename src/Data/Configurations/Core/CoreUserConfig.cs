/*
 * Maps users to Core_User, keyed by UserId, with length caps on the user name and the display
 * name.
 */
using zaldeTia.Data.Tables.Core;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace zaldeTia.Data.Configurations.Core;

public class CoreUserConfig : IEntityTypeConfiguration<CoreUser>
{
  public void Configure(EntityTypeBuilder<CoreUser> builder)
  {
    builder.ToTable("Core_User");

    builder.HasKey(x => x.UserId);
    builder.Property(x => x.UserName).HasMaxLength(100);
    builder.Property(x => x.DisplayName).HasMaxLength(150);
    // The unique index makes the database reject a second user with the same UserName.
    builder.HasIndex(x => x.UserName).IsUnique();
  }
}
