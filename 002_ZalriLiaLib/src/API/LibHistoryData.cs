/*
 * Holds one stored message together with its irrigation id and timestamp.
 */
namespace ZalriLia.Lib.API
{
    public class LibHistoryData
    {
        public ushort IrrigationId { get; set; }
        public uint MessageTimeStamp { get; set; }
        public byte[] Message { get; set; }
    }
}
