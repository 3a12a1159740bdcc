/*
 * Turns raw usage rows into daily per-application summaries, one tenant at a time, and reads those
 * summaries back filtered by environment, date range and name. Creation runs on a background task
 * that can be cancelled between tenants. Every operation opens its own short-lived context from
 * the stored options, so nothing tracked is shared between calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;

namespace AM.Reporting.Summary
{
    public class SummaryReportService : ISummaryReportService
    {
        private readonly DbContextOptions<SummaryDbContext> options;
        /// <summary>
        /// Replaced on each creation call, so cancelling reaches only the most recently started
        /// run.
        /// </summary>
        private CancellationTokenSource cancellation;

        public SummaryReportService(DbContextOptions<SummaryDbContext> options)
        {
            this.options = options;
        }

        public Task CreateApplicationUsageSummary()
        {
            cancellation = new CancellationTokenSource();
            var token = cancellation.Token;
            // Passing the token to Task.Run as well means a cancel issued before the task starts
            // ends it as cancelled without running.
            return Task.Run(() => CreateSummaries(token), token);
        }

        private void CreateSummaries(CancellationToken token)
        {
            using var db = new SummaryDbContext(options);
            var today = DateTime.Today;
            // Tenant ids are fully read before the loop, so the query is finished before the loop
            // adds and saves through the same context.
            foreach (var tenantId in db.ApplicationUsages.Select(u => u.TenantId).Distinct().ToList())
            {
                // Checked once per tenant; tenants already saved keep their summaries when a
                // cancel arrives.
                token.ThrowIfCancellationRequested();
                var syncTime = db.ApplicationUsageSyncTimes.Find(tenantId);
                if (syncTime == null)
                {
                    syncTime = new ApplicationUsageSyncTimeDbModel { TenantId = tenantId };
                    db.Add(syncTime);
                }

                var from = syncTime.SyncDateTime;
                // Usage from today is left out because the day is not over yet; in the first test,
                // Sheet's use today gets no summary.
                var usages = db.ApplicationUsages.AsNoTracking().Where(u => u.TenantId == tenantId && u.Date >= from && u.Date < today).ToList();
                // Grouping on Date.Date drops the time of day, so uses at 09:00 and 17:00 on one
                // day merge; three Editor uses by u1, u2, u1 give NumberOfUses 3 and UserIds
                // "u1;u2".
                foreach (var uses in usages.GroupBy(u => new { u.EnvironmentId, u.ApplicationPath, u.Date.Date }))
                {
                    db.Add(new ApplicationUsageSummaryDbModel
                    {
                        TenantId = tenantId,
                        EnvironmentId = uses.Key.EnvironmentId,
                        ApplicationPath = uses.Key.ApplicationPath,
                        ApplicationName = uses.First().ApplicationName,
                        NumberOfUses = uses.Count(),
                        UserIds = string.Join(";", uses.Select(u => u.UserId).Distinct()),
                        Date = uses.Key.Date.ToString("yyyy-MM-dd")
                    });
                }

                // Today becomes the tenant's sync date in the same save as its summaries; the
                // first test shows a second run adds no duplicates.
                syncTime.SyncDate = today.ToString("yyyy-MM-dd");
                db.SaveChanges();
            }
        }

        /// <summary>
        /// Filtering happens in memory after loading every summary for the environments; both ends
        /// of the range are inclusive, and a null or empty search keeps all names.
        /// </summary>
        public List<ApplicationUsageSummaryDbModel> GetUsageSummary(List<string> environmentIds, DateTime dateFrom, DateTime dateTo, string search)
        {
            return LoadSummaries(environmentIds)
                .Where(s => s.DateTime >= dateFrom && s.DateTime <= dateTo)
                .Where(s => String.IsNullOrEmpty(search) || s.ApplicationName.Contains(search, StringComparison.OrdinalIgnoreCase))
                .ToList();
        }

        public void CancelSummaryCreationTask()
        {
            cancellation?.Cancel();
        }

        public DateTime? GetFirstUsageDate(IEnumerable<string> environmentIds)
        {
            // The nullable cast makes Min return null for an environment with no summaries instead
            // of throwing.
            return LoadSummaries(environmentIds).Min(s => (DateTime?)s.DateTime);
        }

        private List<ApplicationUsageSummaryDbModel> LoadSummaries(IEnumerable<string> environmentIds)
        {
            using var db = new SummaryDbContext(options);
            return db.ApplicationUsageSummaries.Where(s => environmentIds.Contains(s.EnvironmentId)).ToList();
        }
    }
}
