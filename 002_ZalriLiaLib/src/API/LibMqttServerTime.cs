/*
 * Builds the eight-byte time message sent to a device and reads its time fields back as a
 * DateTime. The parameterless constructor declares the fields in the same order as the bytes the
 * second constructor writes. That order is a two-byte value, then second, day, month, year, hour
 * and minute.
 */
namespace ZalriLia.Lib.API
{
    using System;
    using ZalriLia.Lib.Models.MasterData;

    /// <summary>
    /// Time data transfered from server to the device
    /// </summary>
#pragma warning disable 1591
    public class LibMqttServerTime : LibMqttDataFromDevice, IMqttDataToDevice
    {
        public LibMqttServerTime()
        {
            Buffer = new byte[8];
            Obj = 1;
            AddDataType(new LibDataType("Service", EnumDataTypes.UInt16));

            AddDataType(new LibDataType("Second", EnumDataTypes.Byte));

            AddDataType(new LibDataType("Day", EnumDataTypes.Byte));

            AddDataType(new LibDataType("Month", EnumDataTypes.Byte));

            AddDataType(new LibDataType("Year", EnumDataTypes.Byte));

            AddDataType(new LibDataType("Hour", EnumDataTypes.Byte));

            AddDataType(new LibDataType("Minute", EnumDataTypes.Byte));

        }

        public LibMqttServerTime(DateTime dateTime, ushort daystoexpire, string serial) : this()
        {
            Serial = serial;
            MqttTopic = new LibMqttTopic(EnumPayloadType.Write, serial, EnumQoS.ExactlyOnce);
            // daystoexpire fills the two-byte Service field in the machine's byte order, as
            // BitConverter gives it.
            Array.Copy(BitConverter.GetBytes(daystoexpire), 0, Buffer, 0, 2);
            Buffer[2] = (byte)dateTime.Second;
            Buffer[3] = (byte)dateTime.Day;
            Buffer[4] = (byte)dateTime.Month;
            // Only the remainder after dividing by 1000 is kept, and the byte cast wraps any value
            // above 255.
            Buffer[5] = (byte)(dateTime.Year % 1000);
            Buffer[6] = (byte)dateTime.Hour;
            Buffer[7] = (byte)dateTime.Minute;
        }

        /// <summary>
        /// Convert the Time from DVC to DateTime
        /// </summary>
        /// <returns></returns>
        public DateTime GetDate()
        {
            try
            {
                // Values come back as dynamic, so the addition and the DateTime constructor
                // overload are bound at run time from their actual types.
                dynamic Day = GetValue("Day");
                dynamic Month = GetValue("Month");
                dynamic Year = GetValue("Year");
                dynamic Hour = GetValue("Hour");
                dynamic Minute = GetValue("Minute");
                dynamic Second = GetValue("Second");
                // The year byte counts from 2000, as the constructor sends 2024 as 24, and bad
                // values return MinValue.
                DateTime dt = new DateTime(Year + 2000, Month, Day, Hour, Minute, Second);
                return dt;
            }
            catch { return DateTime.MinValue; }
        }


    }
#pragma warning restore 1591
}
