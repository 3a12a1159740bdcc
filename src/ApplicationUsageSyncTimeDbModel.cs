/*
 * Maps the stored last-synchronisation time, keyed by tenant so each tenant has at most one row.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace AM.Reporting.Summary
{
    public class ApplicationUsageSyncTimeDbModel
    {
        [Key]
        public string TenantId { get; set; }
        public string SyncDate { get; set; }

        [NotMapped]
        public DateTime SyncDateTime
        {
            get
            {
                if (!String.IsNullOrEmpty(SyncDate))
                {
                    // Current-culture parse that throws on unreadable text; an empty SyncDate
                    // falls through to DateTime.MinValue.
                    return DateTime.Parse(SyncDate);
                }

                return DateTime.MinValue;
            }
        }
    }
}
