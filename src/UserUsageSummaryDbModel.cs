/*
 * Maps one stored row of user counts for a date and environment, holding concurrent and unique
 * totals plus the unique user ids as one text column. Unmapped properties parse the date and split
 * the ids for callers.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace AM.Reporting.Summary
{
    public class UserUsageSummaryDbModel
    {
        [Key]
        public long Id { get; set; }

        public string Date { get; set; }
        public string EnvironmentId { get; set; }
        public int ConcurrentUserCount { get; set; }
        public int UniqueUserCount { get; set; }
        public string UniqueUserIds { get; set; }

        [NotMapped]
        public DateTime DateTime
        {
            get
            {
                if (!String.IsNullOrEmpty(Date))
                {
                    // Current-culture parse; unreadable text throws, while a null or empty Date
                    // gives DateTime.MinValue.
                    return DateTime.Parse(Date);
                }

                return DateTime.MinValue;
            }
        }

        [NotMapped]
        public string[] Users
        {
            get
            {
                if (!string.IsNullOrEmpty(UniqueUserIds))
                {
                    // Segments come back as stored, so "a;;b" yields three entries, one of them
                    // empty.
                    return UniqueUserIds.Split(new char[] { ';' });
                }
                return new string[] { };
            }
        }
    }
}
