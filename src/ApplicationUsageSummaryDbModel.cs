/*
 * Maps one stored row of application usage counts per tenant and environment. The date and the
 * user list are kept as plain text columns. Two unmapped properties give callers a parsed date and
 * a split user array, and neither is written back to the database.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace AM.Reporting.Summary
{
    public class ApplicationUsageSummaryDbModel
    {
        [Key]
        public long Id { get; set; }

        public string TenantId { get; set; }
        public string EnvironmentId { get; set; }
        public string ApplicationPath { get; set; }
        public string ApplicationName { get; set; }
        public string UserIds { get; set; }
        public int NumberOfUses { get; set; }

        public string Date { get; set; }

        [NotMapped]
        public DateTime DateTime
        {
            get
            {
                if (!String.IsNullOrEmpty(Date))
                {
                    // Parsing follows the current culture and throws on unreadable text; a null or
                    // empty Date gives DateTime.MinValue instead.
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
                if (!string.IsNullOrEmpty(UserIds))
                {
                    // "a;b" yields two ids; a trailing ';' adds an empty entry.
                    return UserIds.Split(new char[] { ';' });
                }
                return new string[] { };
            }
        }
    }
}
