/*
 * Decodes a seven-byte runtime event: one event-id byte followed by six bytes that EventTime
 * exposes as a DateTime. The constructor fixes the topic, the layout and the buffer, and the
 * properties read the decoded fields by name.
 */
using ZalriLia.Lib.Models.MasterData;
using Newtonsoft.Json;
using System;
using System.Xml.Serialization;

namespace ZalriLia.Lib.API
{
    public class LibMqttDeviceEvent : LibMqttDataFromDevice
    {

        public LibMqttDeviceEvent()
        {
            Obj = (byte)EnumMqttDefaultTopics.OBJ_RUNTIME;
            MqttTopic = new LibMqttTopic { Topic = "RUN", QoS = EnumQoS.ExactlyOnce, Direction = EnumMqttTopicDirection.Receive };
            Buffer = new byte[7];
            this.AddDataType(new LibDataType("eventId",EnumDataTypes.Byte));
            this.AddDataType(new LibDataType("eventTime", EnumDataTypes.ArrayOfBytes, 6, null, 0, null, EnumDataTypes.DateTime));
           
           
        }

        public DateTime EventTime
        { get
            {
                return this.GetValue("eventTime");
            }
        }

        public byte EventId
        {
            get
            {
                return this.GetValue("eventId");
            }
        }

        /// <summary>
        /// A null payload, or one shorter than 7 bytes, decodes as all zeros. A longer payload is
        /// cut to its first 7 bytes.
        /// </summary>
        public override byte? SetIncomingBuffer(byte[] payload)
        {
            byte[]  buff = new byte[7];

            if (payload != null && payload.Length >= 7)
            {
                Array.Copy(payload, 0, buff, 0, 7);
            }
            return base.SetIncomingBuffer(buff);
        }
    }
}
