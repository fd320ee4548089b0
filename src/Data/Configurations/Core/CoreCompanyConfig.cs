/*
 * Maps companies to the Core_Company table, keyed by CompanyId, and only caps the company name at
 * 200 characters.
 */
using zaldeTia.Data.Tables.Core;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace zaldeTia.Data.Configurations.Core;

public class CoreCompanyConfig : IEntityTypeConfiguration<CoreCompany>
{
  public void Configure(EntityTypeBuilder<CoreCompany> builder)
  {
    builder.ToTable("Core_Company");

    builder.HasKey(x => x.CompanyId);
    builder.Property(x => x.CompanyName).HasMaxLength(200);
  }
}
