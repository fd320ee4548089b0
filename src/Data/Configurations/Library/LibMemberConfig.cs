/*
 * Maps library members to lib_member, with length limits on member type, member number, name and
 * status, and ties a member to a school student.
 */
using zaldeTia.Data.Tables.Library;
using zaldeTia.Data.Tables.School;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace zaldeTia.Data.Configurations.Library;

public class LibMemberConfig : IEntityTypeConfiguration<LibMember>
{
    public void Configure(EntityTypeBuilder<LibMember> builder)
    {
        builder.ToTable("lib_member");
        builder.HasKey(x => x.MemberId);
        builder.Property(x => x.MemberType).HasMaxLength(30);
        builder.Property(x => x.MemberNo).HasMaxLength(50);
        builder.Property(x => x.MemberName).HasMaxLength(200);
        builder.Property(x => x.Status).HasMaxLength(30);

        // The student link has no navigation property on either side, so it is reached only
        // through StudentId. Restrict keeps a student who has a membership row from being deleted.
        builder.HasOne<SchStudent>()
            .WithMany()
            .HasForeignKey(x => x.StudentId)
            .OnDelete(DeleteBehavior.Restrict);
    }
}
