/*
 * Data holder for one MQTT exchange: client id, topic text with its type and direction, a device
 * serial, a raw byte buffer and the related event. Obj is a nullable byte.
 */
using ZalriLia.Lib.Models.MasterData;
using System;

namespace ZalriLia.Lib.Models
{
    public class MqttTransmission : LibF2xp
    {
        public string ClientId { get; set; }
        public byte? Obj { get; set; }
        public EnumTopicType TopicType { get; set; }
        public string Serial { get; set; }
        public EnumMqttTopicDirection Direction { get; set; }
        public string Topic { get; set; }
        public byte[] Buffer { get; set; }
        public EnumEventId EventId { get; set; }
        public Guid EventOid { get; set; }

        public MqttTransmission()
        {

        }
    }
}
