/*
 * Serializable record pairing a device serial and object type with a raw payload.
 */
namespace ZalriLia.Lib.API
{
    using ZalriLia.Lib.Models.MasterData;
    using System;

    [Serializable]
    public class LibMqttPayload
    {
        public string Serial { get; set; }
        public EnumMqttDefaultTopics Obj { get; set; }
        public byte[] PayLoad { get; set; }
    }
}
