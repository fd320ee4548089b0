/*
 * Registers the outstanding-report row as keyless and mapped to no table or view, so it is read
 * only through raw SQL and never tracked; Outstanding is numeric(18,2).
 */
using zaldeTia.ViewModels.School;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace zaldeTia.Data.Configurations.School;

public class StudentOutstandingVmConfig : IEntityTypeConfiguration<StudentOutstandingVm>
{
    public void Configure(EntityTypeBuilder<StudentOutstandingVm> builder)
    {
        builder.HasNoKey();
        builder.ToView(null);
        builder.Property(x => x.Outstanding).HasPrecision(18, 2);
    }
}
