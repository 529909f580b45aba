/*
 * Defines two SQLite row types: a per-device history record holding the raw payload, status and
 * timestamp, indexed by device, and a cached set of device data structures tagged by family,
 * structure version, mobile version and language, whose JSON content is parsed on demand.
 */
using System;
using ZalriLia.Lib;
using SQLite;

namespace ZalriLia.App.Storage;

public class DeviceHistory
{
    public DeviceHistory() { }
    [PrimaryKey, AutoIncrement]
    public long Id { get; set; }
    public DateTime HistoryTime { get; set; }
    [Indexed]
    public string Device { get; set; }
    public byte[] Payload { get; set; }
    public EnumDeviceStatus Status { get; set; }
    public long TimeStamp { get; set; }
}

public class ID4DynamicStructures
{
    public ID4DynamicStructures() { }
    [PrimaryKey, AutoIncrement]
    public int Oid { get; set; }
    public byte FamilyId { get; set; }
    public byte StructVersion { get; set; }
    public ushort MobileVersion { get; set; }
    public byte Language { get; set; }
    [MaxLength(5242880)]
    public string Content { get; set; }

    /// <summary>
    /// Parses Content as a JSON array. It returns null when Content is null or empty, or when
    /// parsing or conversion throws, so callers must handle null.
    /// </summary>
    public ZalriLia.Lib.API.LibMqttDataFromDevice[] GetStructures()
    {
        try
        {
            if (!string.IsNullOrEmpty(Content))
            {
                return Newtonsoft.Json.Linq.JArray.Parse(Content).ToObject(typeof(ZalriLia.Lib.API.LibMqttDataFromDevice[])) as ZalriLia.Lib.API.LibMqttDataFromDevice[];
            }
            return null;
        }
        catch
        {
            return null;
        }
    }
}
