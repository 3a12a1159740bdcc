/*
 * Declares the summary operations: building usage summaries asynchronously, cancelling that build,
 * querying by environments, date range and search, and finding the earliest usage date.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace AM.Reporting.Summary
{
    public interface ISummaryReportService
    {
        Task CreateApplicationUsageSummary();
        List<ApplicationUsageSummaryDbModel> GetUsageSummary(List<string> environmentIds, DateTime dateFrom, DateTime dateTo, string search);
        void CancelSummaryCreationTask();
        DateTime? GetFirstUsageDate(IEnumerable<string> environmentIds);
    }
}
