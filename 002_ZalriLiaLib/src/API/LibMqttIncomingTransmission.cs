/*
 * Holds a raw incoming payload for a topic and records a failure message in Error instead of
 * throwing.
 */
namespace ZalriLia.Lib.API
{
    public class LibMqttIncomingTransmission : LibMqttTransmission
    {
        public string Error
        {
            get;
            set;
        }
        public LibMqttIncomingTransmission()
        {
            Buffer = new byte[0];
        }
        public LibMqttIncomingTransmission(Models.MasterData.LibMqttTopic topic)
        {
            MqttTopic = topic;
            Buffer = new byte[0];
        }
        public virtual void SetIncomingBuffer(byte[] mqttBuffer)
        {
            try
            {
                // Stores the caller's array reference; both constructors start from an empty
                // array, so Buffer is non-null until a null is passed here.
                Buffer = mqttBuffer;
            }
            catch (System.Exception ex)
            {
                Error = ex.Message;
            }
        }
    }
}
