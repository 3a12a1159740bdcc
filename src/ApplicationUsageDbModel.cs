/*
 * Entity for one recorded use of an application by a user in a tenant's environment; the summary
 * job groups these rows by application and calendar day.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace AM.Reporting.Summary
{
    public class ApplicationUsageDbModel
    {
        [Key]
        public long Id { get; set; }

        public string TenantId { get; set; }
        public string EnvironmentId { get; set; }
        public string ApplicationPath { get; set; }
        public string ApplicationName { get; set; }
        public string UserId { get; set; }
        public DateTime Date { get; set; }
    }
}
