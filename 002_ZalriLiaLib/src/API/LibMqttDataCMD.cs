/*
 * Builds a 16-byte device command buffer that is published on a send topic with exactly-once QoS.
 * Each method writes only its own bytes, so successive calls accumulate in the same buffer. Byte 0
 * is remote control, bytes 3 to 6 carry firmware update data, byte 7 is the command code and byte
 * 8 onward holds its value.
 */
using ZalriLia.Lib.Models.Devices;
using ZalriLia.Lib.Models.MasterData;
using System;
using System.Text;

namespace ZalriLia.Lib.API
{
    /// <summary>
    /// CMD - GetDeviceData
    /// </summary>
    public class LibMqttDataCMD : LibDynamicStructure, IMqttDataFromDevice
    {
        public string Error { get; set; }
        public LibMqttDataCMD()
        {
            MqttTopic = new LibMqttTopic("CMD", EnumMqttTopicDirection.Send, EnumQoS.ExactlyOnce, EnumTopicType.Command);
            Buffer = new byte[16];
            AddDataType(new LibDataType("remoteControl", EnumDataTypes.Byte));
            AddDataType(new LibDataType("_dummyW[1]"));
            AddDataType(new LibDataType("_dummyW[2]"));
            AddDataType(new LibDataType("updateFirmware"));
            AddDataType(new LibDataType("platform"));
            AddDataType(new LibDataType("hardware"));
            AddDataType(new LibDataType("firmware"));
            AddDataType(new LibDataType("cmd"));
            AddDataType(new LibDataType("newValue", EnumDataTypes.Int16));
            AddDataType(new LibDataType("_dummyW[10]"));
            AddDataType(new LibDataType("_dummyW[11]"));
            AddDataType(new LibDataType("_dummyW[12]"));
            AddDataType(new LibDataType("_dummyW[13]"));
            AddDataType(new LibDataType("_dummyW[14]"));
            AddDataType(new LibDataType("_dummyW[15]"));
        }

        public void ActivateRemoteControl()
        {
            Buffer[0] = 0xAA;
        }

        public void SetSerial(string serial)
        {
            // Replaces the default "CMD" topic with a per-device one; for example, serial "ABC"
            // gives "SRV/ABC/CMD".
            this.MqttTopic = new LibMqttTopic(string.Format("SRV/{0}/CMD", serial), EnumMqttTopicDirection.Send, EnumQoS.ExactlyOnce, EnumTopicType.Command);
        }

        public void SetDeviceToUpdate(IDevice device)
        {
            // A null device leaves the buffer and topic untouched. Otherwise the 0xAA flag,
            // platform, hardware and firmware are written, and the topic is pointed at the device
            // serial.
            if (device != null)
            {
                Buffer[3] = 0xAA;
                Platform = device.Platform;
                Buffer[4] = Platform;
                Hardware = device.Hardware;
                Buffer[5] = Hardware;
                Firmware = device.Firmware;
                Buffer[6] = Firmware;
                SetSerial(device.Serial);

            }
        }
        public void SendCommand(EnumCMDCommand commandType, short newValue)
        {
            Buffer[7] = (byte)commandType;
          byte[] number =  APIHelper.GetBytes(newValue, false);
            // The bytes returned by APIHelper.GetBytes are copied from offset 8, so they must fit
            // in the last eight bytes of the buffer.
            Array.Copy(number, 0, Buffer, 8, number.Length);
            
        }

        public void SetAutomatic()
        {
            // The byte from HexToByte widens to a short, so 0xA0 (160) is sent as the
            // OperatingMode value; SetManual sends 0x50 (80) the same way.
            this.SendCommand(EnumCMDCommand.OperatingMode, APIHelper.HexToByte("0xA0"));
        }

        public void SetManual()
        {
            this.SendCommand(EnumCMDCommand.OperatingMode, APIHelper.HexToByte("0x50"));
        }

      
    }

}
