/*
 * Describes one MQTT topic by QoS, topic and filter strings, direction, topic and payload kinds,
 * and service format.
 */
namespace ZalriLia.Lib.Models.MasterData
{
    public interface IMqttTopic: IF2xp
    {
        byte QoS { get; }

        string Topic { get; }

        string TopicFilter { get; }

        /// <summary>
        ///  MQTT Topic direction
        /// </summary>
        EnumMqttTopicDirection Direction { get; }

        EnumTopicType TopicType { get; }

        EnumPayloadType PayloadType { get; }

        string ServiceFormat { get; }
    }
}
