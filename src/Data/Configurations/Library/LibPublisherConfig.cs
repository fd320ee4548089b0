/*
 * Maps publishers to lib_publisher, keyed by PublisherId. The name and contact info are limited to
 * 200 characters and the address to 500, and titles refer to publishers through PublisherId.
 */
using zaldeTia.Data.Tables.Library;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace zaldeTia.Data.Configurations.Library;

public class LibPublisherConfig : IEntityTypeConfiguration<LibPublisher>
{
    public void Configure(EntityTypeBuilder<LibPublisher> builder)
    {
        builder.ToTable("lib_publisher");
        builder.HasKey(x => x.PublisherId);
        builder.Property(x => x.PublisherName).HasMaxLength(200);
        builder.Property(x => x.ContactInfo).HasMaxLength(200);
        builder.Property(x => x.Address).HasMaxLength(500);
    }
}
