/*
 * Describes one fixed topic with no state: every member returns a constant, so all instances
 * behave alike and nothing needs setting before use. Only Direction is public. The other members
 * are explicit interface implementations, reachable only through an IMqttTopic or IF2xp reference.
 */
using ZalriLia.Lib.Models.MasterData;
using System;

namespace ZalriLia.Lib.API
{
    /// <summary>
    /// Rappresenta la topic standard
    /// </summary>
    public class LibMqttTopicLight : IMqttTopic, IF2xp
    {
        #region INPL PROP ====================================================
        #region Direction
        /// <summary>
        /// News goes to a recever
        /// </summary>
        public EnumMqttTopicDirection Direction
        { get { return EnumMqttTopicDirection.Send; } }
        #endregion

        #region QoS
        /// <summary>
        /// QoS 0 lines up with EnumQoS.AtMostOnce, the first member.
        /// </summary>
        byte IMqttTopic.QoS
        { get { return 0; } }
        #endregion

        #region Topic
        string IMqttTopic.Topic
        { get { return string.Empty;} }
        #endregion

        #region TopicFilter
        string IMqttTopic.TopicFilter
        { get { return string.Empty; } }
        #endregion

        #region TopicType

        /// <summary>
        /// Service (2) with PayloadType Write (0xA0) marks this as a write message in the
        /// EnumTopicType and EnumPayloadType tables.
        /// </summary>
        EnumTopicType IMqttTopic.TopicType
        {  get { return EnumTopicType.Service; } }


        /// <summary>
        /// Payload has data to write
        /// </summary>
        EnumPayloadType IMqttTopic.PayloadType
        { get { return EnumPayloadType.Write; } }


        string IMqttTopic.ServiceFormat
        { get { return string.Empty;  } }

        #endregion

        #region F2XpOid
        /// <summary>
        /// Guid.Empty here, so every instance reports the same identifier.
        /// </summary>
        Guid IF2xp.F2XpOid
        { get { return Guid.Empty; } }

        #endregion

        #endregion

    }
}
