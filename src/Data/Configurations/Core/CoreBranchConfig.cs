/*
 * Maps branches to the Core_Branch table with a required name of up to 200 characters and a link
 * to the owning company.
 */
using zaldeTia.Data.Tables.Core;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace zaldeTia.Data.Configurations.Core;

public class CoreBranchConfig : IEntityTypeConfiguration<CoreBranch>
{
  public void Configure(EntityTypeBuilder<CoreBranch> builder)
  {
    builder.ToTable("Core_Branch");

    builder.HasKey(x => x.BranchId);
    builder.Property(x => x.BranchName).HasMaxLength(200).IsRequired();

    // Restrict blocks deleting a company while any branch still refers to it.
    builder.HasOne(x => x.CoreCompany)
      .WithMany()
      .HasForeignKey(x => x.CompanyId)
      .OnDelete(DeleteBehavior.Restrict);
  }
}
