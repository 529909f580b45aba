namespace ZalriLia.Lib.API
{
    using ZalriLia.Lib.Models.MasterData;

    /// <summary>
    /// Join Code, send by a device during installation, pressing join code button
    /// </summary>
    public class LibMqttJoinCode : LibMqttDataFromDevice, IMqttDataFromDevice, IDynamicStructure
    {
        /// <summary>
        /// The four characters are each stored as one byte, so only characters below 256 keep their
        /// value.
        /// </summary>
        public LibMqttJoinCode(char c1, char c2, char c3, char c4, string serial)
        {
            MqttTopic = new LibMqttTopic(EnumPayloadType.Write, serial, EnumQoS.ExactlyOnce);
            Obj = (byte)EnumMqttDefaultTopics.OBJ_JOIN_CODE;
            Serial = serial;
            Buffer = new byte[4];
            Buffer[0] = (byte)c1;
            Buffer[1] = (byte)c2;
            Buffer[2] = (byte)c3;
            Buffer[3] = (byte)c4;
        }
    }
}
