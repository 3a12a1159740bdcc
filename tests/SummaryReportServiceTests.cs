/*
 * Tests the summary service against a fresh SQLite database file per test: building summaries from
 * raw usage (including a repeated run), reading them back by environment, date range and
 * case-insensitive search, cancelling creation, and how a user summary reads back its date and
 * users.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using AM.Reporting.Summary;
using Microsoft.EntityFrameworkCore;
using Xunit;

public class SummaryReportServiceTests
{
    /// <summary>
    /// Creates the schema and seeds the given rows, then returns only the options so the service
    /// opens its own contexts on the same file.
    /// </summary>
    private static DbContextOptions<SummaryDbContext> NewDatabase(params object[] rows)
    {
        var options = new DbContextOptionsBuilder<SummaryDbContext>().UseSqlite("Data Source=" + Path.GetTempFileName()).Options;
        using var db = new SummaryDbContext(options);
        db.Database.EnsureCreated();
        db.AddRange(rows);
        db.SaveChanges();
        return options;
    }

    private static ApplicationUsageDbModel Use(string tenant, string app, string user, int daysAgo)
        => new() { TenantId = tenant, EnvironmentId = "e1", ApplicationPath = app, ApplicationName = app, UserId = user, Date = DateTime.Today.AddDays(-daysAgo).AddHours(9) };

    private static ApplicationUsageSummaryDbModel Summary(string app, string date)
        => new() { EnvironmentId = "e1", ApplicationName = app, Date = date };

    [Fact]
    public async Task CreatesOneSummaryPerApplicationAndDayOnce()
    {
        var service = new SummaryReportService(NewDatabase(
            Use("t", "Editor", "u1", 2), Use("t", "Editor", "u2", 2), Use("t", "Editor", "u1", 2),
            Use("t", "Sheet", "u2", 1), Use("t", "Sheet", "u2", 0)));

        // The second run checks that the stored sync date keeps the same days from being
        // summarised twice.
        await service.CreateApplicationUsageSummary();
        await service.CreateApplicationUsageSummary();

        var summaries = service.GetUsageSummary(new() { "e1" }, DateTime.MinValue, DateTime.MaxValue, null).OrderBy(s => s.Date);
        // Editor's three uses two days ago collapse to one row with two users; Sheet keeps only
        // yesterday's use, since today's is excluded.
        Assert.Equal(new[] { "Editor 3 u1,u2 -2", "Sheet 1 u2 -1" },
            summaries.Select(s => $"{s.ApplicationName} {s.NumberOfUses} {string.Join(",", s.Users)} {(s.DateTime - DateTime.Today).Days}"));
    }

    [Fact]
    public void ReadsSummariesByEnvironmentDatesAndSearch()
    {
        var service = new SummaryReportService(NewDatabase(
            Summary("Word Editor", "2026-01-01"), Summary("Sheet", "2026-01-05"), Summary("Wordpad", "2026-01-06")));
        var from = new DateTime(2026, 1, 1);
        var to = new DateTime(2026, 1, 5);

        // Ending the range on 5 January includes Sheet on that day but drops Wordpad on the 6th.
        Assert.Equal(new[] { "Word Editor", "Sheet" }, service.GetUsageSummary(new() { "e1" }, from, to, "").Select(s => s.ApplicationName));
        // Shifting to 2–6 January drops Word Editor, and "wORD" matches Wordpad regardless of case
        // while Sheet does not match.
        Assert.Equal("Wordpad", Assert.Single(service.GetUsageSummary(new() { "e1" }, from.AddDays(1), to.AddDays(1), "wORD")).ApplicationName);
        Assert.Equal(from, service.GetFirstUsageDate(new[] { "e1" }));
        Assert.Null(service.GetFirstUsageDate(new[] { "e3" }));
    }

    [Fact]
    public async Task CancelledCreationEndsCancelled()
    {
        // Two hundred tenants give the run many iterations, so a cancel issued right after
        // starting is seen either by Task.Run or by the per-tenant check.
        var service = new SummaryReportService(NewDatabase(Enumerable.Range(0, 200).Select(i => Use("t" + i, "Editor", "u1", 1)).ToArray()));

        var creation = service.CreateApplicationUsageSummary();
        service.CancelSummaryCreationTask();

        await Assert.ThrowsAnyAsync<OperationCanceledException>(() => creation);
    }

    [Fact]
    public void UserUsageSummaryReadsBackItsDateAndUsers()
    {
        using var db = new SummaryDbContext(NewDatabase(new UserUsageSummaryDbModel { Date = "2026-03-04", UniqueUserIds = "a;b;" }));

        var summary = db.UserUsageSummaries.Single();
        Assert.Equal(new DateTime(2026, 3, 4), summary.DateTime);
        // The trailing ';' yields an empty last entry.
        Assert.Equal(new[] { "a", "b", "" }, summary.Users);
    }
}
