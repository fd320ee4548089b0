using Microsoft.EntityFrameworkCore;
using zaldeTia.Models.EFCore.DbMetaData;

namespace zaldeTia.Data
{
    /// <summary>
    /// The older context that Config/ApplicationDbContextModelSnapshot records; it is not
    /// registered or migrated.
    /// </summary>
    public class ApplicationDbContext : DbContext
    {
        public ApplicationDbContext(DbContextOptions<ApplicationDbContext> options)
            : base(options)
        {
        }

        public DbSet<ConfigApplication> ConfigApplications { get; set; }
    }
}
