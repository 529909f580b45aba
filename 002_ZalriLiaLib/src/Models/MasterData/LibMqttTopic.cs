using System;
using System.Text;
using System.Xml.Serialization;
using Newtonsoft.Json;

namespace ZalriLia.Lib.Models.MasterData
{
    /// <summary>
    /// MQTT TOPIC for the data exchange
    /// </summary>
    public sealed class LibMqttTopic : LibF2xp, IMqttTopic
    {
        /// <summary>
        /// Default Constructor
        /// </summary>

        public LibMqttTopic()
        {
            // Every constructor chains here, so ServiceFormat is always set before Topic is built
            // from it.
            ServiceFormat = "NORROVAN";

        }
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="enumPayloadType"></param>
        /// <param name="serial"></param>
        /// <param name="enumQoS"></param>
        public LibMqttTopic(EnumPayloadType enumPayloadType, string serial, EnumQoS enumQoS = EnumQoS.ExactlyOnce) : this()
        {
            QoS = enumQoS;

            if (enumPayloadType == EnumPayloadType.Write)
            {
                Direction = EnumMqttTopicDirection.Send;
                // A write topic is the service prefix plus the serial, e.g. "NORROVAN/123".
                Topic = this.ServiceFormat + "/" + serial;
            }
            else
            {
                Direction = EnumMqttTopicDirection.Receive;
                // A read topic is the serial itself, with null turned into an empty string.
                Topic = serial == null ? "" : serial;
            }

        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="topic"></param>
        /// <param name="direction"></param>
        /// <param name="enumQoS"></param>
        /// <param name="topicType"></param>
        public LibMqttTopic(string topic, EnumMqttTopicDirection direction = EnumMqttTopicDirection.Receive, EnumQoS enumQoS = EnumQoS.ExactlyOnce, EnumTopicType topicType = EnumTopicType.Service) : this()
        {
            Topic = topic;
            Direction = direction;
            QoS = enumQoS;
            TopicType = topicType;

        }


        /// <summary>
        /// Topic string
        /// </summary>
        public string Topic
        {
            get; set;
        }
        /// <summary>
        /// QoS
        /// </summary>
        public EnumQoS QoS
        {
            get; set;
        }
        /// <summary>
        /// QoS conversion to byte
        /// </summary>
        byte IMqttTopic.QoS
        {
            get
            {
                // Takes the low byte of the int, which on little-endian platforms equals the QoS
                // value when it fits in a byte.
                byte[] _QoS = BitConverter.GetBytes((int)QoS);
                return _QoS[0];
            }
        }

        /// <summary>
        /// Direction [Send/Receive]
        /// </summary>
        public EnumMqttTopicDirection Direction
        {
            get; set;
        }
        /// <summary>
        /// TopicType [Service]
        /// </summary>
        public EnumTopicType TopicType
        {
            get; set;
        }

        /// <summary>
        /// Topic Filter
        /// </summary>
        public string TopicFilter
        {
            get; set;
        }
        /// <summary>
        /// PayloadType [Read/Write]
        /// </summary>
        public EnumPayloadType PayloadType
        {
            get
            {
                // Derived from Direction only; any direction other than Send is reported as Read.
                if (Direction == EnumMqttTopicDirection.Send)
                    return EnumPayloadType.Write;
                else
                    return EnumPayloadType.Read;
            }

        }
        public string ServiceFormat { get; set; }
    }

}
