/*
 * Entity Framework context over the raw usage rows, the per-application and per-user daily
 * summaries, and a per-tenant sync record that marks how far usage has already been summarised.
 */
using Microsoft.EntityFrameworkCore;

namespace AM.Reporting.Summary
{
    public class SummaryDbContext : DbContext
    {
        public SummaryDbContext(DbContextOptions<SummaryDbContext> options) : base(options)
        {
        }

        public DbSet<ApplicationUsageDbModel> ApplicationUsages { get; set; }
        public DbSet<ApplicationUsageSummaryDbModel> ApplicationUsageSummaries { get; set; }
        public DbSet<UserUsageSummaryDbModel> UserUsageSummaries { get; set; }
        public DbSet<ApplicationUsageSyncTimeDbModel> ApplicationUsageSyncTimes { get; set; }
    }
}
