/*
 * Request models for paged history queries as a subclass chain: the base holds paging, customer
 * requests add a date window, device requests add a serial, and detail requests add report and
 * language fields.
 */
using System;

namespace ZalriLia.Lib.API
{
    public class LibDeviceHistoryRequest : LibCustomerHistoryRequest
    {
        /// <summary>
        /// Device serial
        /// </summary>
        public string Serial { get; set; }
    }

    public class LibCustomerHistoryRequest : LibHistoryRequest
    {
        public DateTime Start { get; set; }

        public DateTime End { get; set; }
    }

    public class LibHistoryRequest
    {
        public int Page { get; set; } = 0;

        public int PageSize { get; set; }
    }

    public class LibHistoryDetailRequest : LibHistoryRequest
    {
        public string ReportId { get; set; }

        public string Lang { get; set; }

        /// <summary>
        /// Defaults to "api" if unset.
        /// </summary>
        public string RestType { get; set; } = "api";
        
    }
}
