/*
 * Groups the raw message byte arrays recorded for one irrigation id.
 */
namespace ZalriLia.Lib.API
{
    public class LibHistoryReport
    {
        public ushort IrrigationId { get; set; }
        public byte[][] Messages { get; set; }
    }
}
