/*
 * Turns a GPS message from a device on the "DVC" topic into typed properties. The constructor
 * registers two boolean fields and a 78-byte field read as a string, allocates a buffer of the
 * resulting Size and parses it once. SetIncomingBuffer has the base class decode each payload and
 * then copies the decoded values into the properties.
 */
using System;
using ZalriLia.Lib.Models.MasterData;
using ZalriLia.Lib.Models.Devices;

namespace ZalriLia.Lib.API
{
    public class LibDVCGps : LibMqttDataFromDevice
    {
        public LibDVCGps() :base()
        {
			this.MqttTopic = new LibMqttTopic() {Topic="DVC", QoS=EnumQoS.ExactlyOnce, Direction=EnumMqttTopicDirection.Receive};
			this.Obj = (byte)EnumMqttDefaultTopics.OBJ_DEVICE_GPS;
			this.AddDataType(new LibDataType("SetDeviceTime", EnumDataTypes.Boolean, null,null,0,null,EnumDataTypes.Boolean), null);
			this.AddDataType(new LibDataType("NMEAFormat", EnumDataTypes.Boolean, null,null,0,null,EnumDataTypes.Boolean), null);
			this.AddDataType(new LibDataType("GPS", EnumDataTypes.ArrayOfBytes, 78,null,0,null,EnumDataTypes.PayloadToString), null);
			Buffer = new byte[Size];

			SetIncomingBuffer(Buffer);
		}
		public string GPS { get; set; }
		public bool SetDeviceTime { get; set; }
		public bool NMEAFormat{ get; set; }

		public LibDevice Device { get; set; }

		public override byte? SetIncomingBuffer(byte[] payload)
		{
		 	byte? l_r = base.SetIncomingBuffer(payload);
			// The two booleans keep their previous values when nothing is decoded, but GPS always
			// takes whatever GetValue returns, including null.
			dynamic d = GetValue("SetDeviceTime");
			if(d != null) this.SetDeviceTime = d;
			d = GetValue("NMEAFormat");
			if(d != null) this.NMEAFormat = d;
			this.GPS = GetValue("GPS");
			return l_r;
		}

	}
}
