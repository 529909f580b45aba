/*
 * Data shapes for irrigation history reports, with no logic beyond defaults. HistoryReportsItem is
 * the report header, used alone in lists and embedded as Report in the detail, payload and device
 * responses, which all derive from ResponseObj and carry paging as TotalRows, CurrentPage and
 * PageSize. The responses differ in how events are held: raw payload bytes per event, header bytes
 * for unparsed data, or parsed text columns, while HistoryReportDeviceDoc carries only a file
 * name.
 */
namespace ZalriLia.Lib.Models.Devices.History
{
    using API;
    using MasterData;
    using System;

    public class HistoryValue
    {
        /// <summary>
        /// Parsed value ready to use
        /// </summary>
        public string ColumnName { get; set; }
        /// <summary>
        /// Text form for display, kept beside the numeric Value of the same column.
        /// </summary>
        public string DisplayValue { get; set; }
        public double Value { get; set; }
    }

    /// <summary>
    /// Report object from DB
    /// </summary>
    public class HistoryReport : ResponseObj
    {
        public long TotalRows { get; set; }
        /// <summary>
        /// Starts at 1 by default, whereas Page on LibHistoryRequest starts at 0.
        /// </summary>
        public int CurrentPage { get; set; } = 1;

        /// <summary>
        /// 25 rows per page unless the producer sets another size; the other responses here use the
        /// same defaults.
        /// </summary>
        public int PageSize { get; set; } = 25;

    }

    /// <summary>
    /// Irrigation report as list item
    /// </summary>
    public class HistoryReportsItem
    {
        public HistoryReportsItem()
        {
            // Starts as the text "IrrigationEnd" from the enum name, so an item never given a last
            // event still shows that value.
            LastEvent = EnumEventId.IrrigationEnd.ToString();
        }

        public string ReportId { get; set; }

        /// <summary>
        /// Unsigned 16-bit, so it holds 0 to 65535.
        /// </summary>
        public ushort Counter { get; set; }

        public EnumDeviceStatus Status { get; set; }

        public string LastEvent { get; set; }

        public string Serial { get; set; }

        public string DeviceName { get; set; }

        public DateTime ExpiringDate { get; set; }

        public DateTime StartDate { get; set; }

        /// <summary>
        /// Nullable, unlike StartDate, so an item can exist without an end time.
        /// </summary>
        public System.DateTime? EndDate { get; set; }

        public System.DateTime? PlannedEndDate { get; set; }

        /// <summary>
        /// Nullable byte: no value, or 0 to 255.
        /// </summary>
        public byte? Progress { get; set; }

        public int? Duration { get; set; }

        public string Land { get; set; }

        public byte FamilyId { get; set; }

        public byte Firmware { get; set; }

        public bool IsHydraulic { get; set; }

        public bool IsTurbine { get; set; }

        public bool IsCombined { get; set; }

        /// <summary>
        /// Both URLs also appear on HistoryReportDetail and HistoryReportDevice; the item copy and
        /// the response copy are separate fields.
        /// </summary>
        public string XlsUrl { get; set; }
        public string PdfUrl { get; set; }
    }

    /// <summary>
    /// Report item with review records
    /// </summary>
    public class HistoryReportDetail : ResponseObj
    {
        public HistoryReportsItem Report { get; set; }

        /// <summary>
        /// FirstRow of the structure
        /// </summary>
        public ZalriLia.Lib.API.LibMqttDataFromDevice Structure { get; set; }

        public long TotalRows { get; set; }

        /// <summary>
        /// Events of the report
        /// </summary>
        public HistoryReportEvent[] Events { get; set; }

        public string XlsUrl { get; set; }
        public string PdfUrl { get; set; }

        public int CurrentPage { get; set; } = 1;

        public int PageSize { get; set; } = 25;
    }

    /// <summary>
    /// Report item with non parsed detail
    /// </summary>
    public class HistoryReportPayload : ResponseObj
    {
        public HistoryReportsItem Report { get; set; }

        public byte StructVersion { get; set; }
        public byte Firmware { get; set; }
        public byte FamilyId { get; set; }

        public long TotalRows { get; set; }

        /// <summary>
        /// A byte, so the recorded length ranges from 0 to 255.
        /// </summary>
        public byte PayloadLenght { get; set; }
        public int CurrentPage { get; set; } = 1;

        public int PageSize { get; set; } = 25;

    }

    /// <summary>
    /// Irrigation Event
    /// </summary>
    public class HistoryReportEvent
    {
        public DateTime EventTime { get; set; }

        public EnumEventId EventId { get; set; }

        /// <summary>
        /// Details are ready as text
        /// </summary>
        public EnumDeviceStatus DeviceStatus { get; set; }

        /// <summary>
        /// Raw event bytes, not parsed in this model.
        /// </summary>
        public byte[] Payload { get; set; }
    }

    /// <summary>
    /// Event with detainled parsing
    /// </summary>
    public class HistoryReportDevice : ResponseObj
    {
        public HistoryReportsItem Report { get; set; }
        public byte StructVersion { get; set; }
        public byte Firmware { get; set; }
        public byte FamilyId { get; set; }

        /// <summary>
        /// Total rows as bunch of events
        /// </summary>
        public long TotalRows { get; set; }

        /// <summary>
        /// Values as text
        /// </summary>
        public HistoryColumn[] Columns { get; set; }

        public string XlsUrl { get; set; }
        public string PdfUrl { get; set; }

        public int CurrentPage { get; set; } = 1;

        public int PageSize { get; set; } = 25;
    }

    public class HistoryReportDeviceDoc : ResponseObj
    {
        public string FileName { get; set; }
    }

    public class HistoryEventRow
    {
        public HistoryEventRow() { }
        public string[] Values { get; set; }
    }
}
