/*
 * Carries one licence's identity, date range, type, flags and linked module name, plus the
 * inherited HTTP status.
 */
using System;
using System.Net;

namespace LicenseManagement.Neo4j.DtoModel
{
    public class LicenseDto : BaseDto
    {
        public LicenseDto() : base()
        {
            StatusCode = HttpStatusCode.OK;
        }

        public LicenseDto(HttpStatusCode statusCode) : base(statusCode)
        { }

        public Guid Guid { get; set; }

        /// <summary>
        /// Unassigned DateTime properties keep DateTime.MinValue, so an unset date reads as year 1.
        /// </summary>
        public DateTime StartDate { get; set; }

        public DateTime DueDate { get; set; }

        public DateTime DueDateTotal { get; set; }

        /// <summary>
        /// Past this date the licence no longer counts; the client drops it.
        /// </summary>
        public DateTime ExpirationDate { get; set; }

        public string LicenseType { get; set; }

        public bool SelfReturn { get; set; }

        public bool AutoRenewal { get; set; }

        public bool Disabled { get; set; }

        public string ConnectedModule { get; set; }

        /// <summary>
        /// Stored as sent; nothing in this class derives it from the dates or from Disabled.
        /// </summary>
        public bool IsValid { get; set; }

        public bool BetaTester { get; set; }
    }
}
