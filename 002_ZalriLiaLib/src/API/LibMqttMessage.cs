/*
 * Carries one MQTT topic, payload and QoS byte.
 */
namespace ZalriLia.Lib.API
{
    using ZalriLia.Lib.Models.MasterData;

    public  class LibMqttMessage
    {
        public string Topic { get; set; }
        public byte[] Payload { get; set; }
        public byte QuOS { get; set; }

        public byte[] GetSocketBuffer()
        {
            // Returns the Payload array itself when it has data; a null or empty payload gives a
            // fresh empty array.
            if ((Payload != null) && (Payload.Length > 0))
                return Payload;

            return new byte[0];
        }

        public LibMqttMessage()
        {
        }


    }
}
