/*
 * Describes the registration message a device sends on the "DVC" topic and turns its bytes into
 * the four version properties. The constructor builds the field list in wire order, first four
 * single-byte version fields and then the optional block. Only then does it size Buffer and hand
 * it to SetIncomingBuffer. Translate runs the base decoding first and then copies the named values
 * out of DataStruct.
 */
namespace ZalriLia.Lib.API
{
    public class LibMqttDVCDefault : LibMqttDataFromDevice
    {
        public LibMqttDVCDefault()
        {
            MqttTopic = new Models.MasterData.LibMqttTopic()
            {
                Topic = "DVC",
                QoS = EnumQoS.ExactlyOnce,
                Direction = EnumMqttTopicDirection.Receive
            };
            Obj = (byte)EnumMqttDefaultTopics.OBJ_DEVICE_REGISTRATION;


            AddDataType(new Models.MasterData.LibDataType("Platform", EnumDataTypes.Byte));

            AddDataType(new Models.MasterData.LibDataType("Hardware", EnumDataTypes.Byte));

            AddDataType(new Models.MasterData.LibDataType("Firmware", EnumDataTypes.Byte));

            AddDataType(new Models.MasterData.LibDataType("Build", EnumDataTypes.Byte));

            // The optional block fixes the layout after Build: a two-byte filler, Serial 8, IccId
            // 20, StructVersion, Networking 1 and Gps 32.
            AddOptionalValues06();
            IsDefault = true;
            // Size is read once here, so Buffer keeps this length even if fields are added later.
            Buffer = new byte[Size];
            SetIncomingBuffer(Buffer);
        }

        private void AddOptionalValues06()
        {
            AddDataType(Models.MasterData.LibDataType.GetDummy(2));

            AddDataType(new Models.MasterData.LibDataType("Serial", EnumDataTypes.String, 8));

            AddDataType(new Models.MasterData.LibDataType("IccId", EnumDataTypes.String, 20));
            AddDataType(new Models.MasterData.LibDataType("StructVersion", EnumDataTypes.Byte));

            AddDataType(new Models.MasterData.LibDataType("Networking", EnumDataTypes.String, 1));

            AddDataType(new Models.MasterData.LibDataType("Gps", EnumDataTypes.String, 32));
        }

        /// <summary>
        /// Same sequence as AddOptionalValues06, but with a 44-byte Gps field and a trailing
        /// 16-byte CurrentIP.
        /// </summary>
        private void AddOptionalValues()
        {
            AddDataType(Models.MasterData.LibDataType.GetDummy(2));

            AddDataType(new Models.MasterData.LibDataType("Serial", EnumDataTypes.String, 8));

            AddDataType(new Models.MasterData.LibDataType("IccId", EnumDataTypes.String, 20));
            AddDataType(new Models.MasterData.LibDataType("StructVersion", EnumDataTypes.Byte));

            AddDataType(new Models.MasterData.LibDataType("Networking", EnumDataTypes.String, 1));

            AddDataType(new Models.MasterData.LibDataType("Gps", EnumDataTypes.String, 44));

            AddDataType(new Models.MasterData.LibDataType("CurrentIP", EnumDataTypes.String, 16));
        }

        protected override void Translate()
        {
            try
            {
                // Base decoding must run first so DataStruct holds this buffer's values; any
                // exception is ignored, and properties not yet reached keep their previous values.
                base.Translate();
                Platform = DataStruct["Platform"].GetValue();
                Hardware = DataStruct["Hardware"].GetValue();
                Firmware = DataStruct["Firmware"].GetValue();
                Build = DataStruct["Build"].GetValue();

            }
            catch { }
        }
    }
}
