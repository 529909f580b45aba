/*
 * Builds a frame to send to a device from the layout of one received from it.
 * CloneDataStructureFromDevice copies the source's topic and data types, records each field's byte
 * offset by name in _BufferIdx and takes over its Buffer. SetValue turns a typed value into the
 * field's raw bytes, stores them on the data type and writes them into Buffer at the recorded
 * offset. So SetValue can find offsets only after CloneDataStructureFromDevice has run, either
 * through the constructor or directly. Errors in SetValue are thrown, wrapped with the parameter
 * name.
 */
using ZalriLia.Lib.Models.MasterData;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace ZalriLia.Lib.API
{
    public class LibMqttDataToDevice : LibDynamicStructure, IMqttDataFromDevice
    {

        /// <summary>
        /// Maps a field name to its byte offset in Buffer. CloneDataStructureFromDevice fills it
        /// and SetValue reads it.
        /// </summary>
        private Dictionary<string, int> _BufferIdx = new Dictionary<string, int>();

        #region Constructors
        // Default constructor 
        public LibMqttDataToDevice()
        {
            Buffer = new byte[0];
        }

        public LibMqttDataToDevice(IMqttDataFromDevice data) : this()
        {
            // A null source leaves an empty frame with no fields.
            if (data != null)
            {
                Buffer = data.Buffer;
                this.CloneDataStructureFromDevice(data);
            }
        }
        #endregion

        public void CloneDataStructureFromDevice(IMqttDataFromDevice data)
        {
            if (data == null) return;


            MqttTopic = new LibMqttTopic();

            // The topic is already replaced at this point, so a throw leaves a new empty topic in
            // place.
            if (data.MqttTopic == null) { throw new Exception("Topic not found."); }
            APIHelper.CloneFrom(MqttTopic, data.MqttTopic);

          

            // Offsets are a running sum of ValueSize: sizes 1, 2 and 4 give 0, 1 and 3. The map is
            // never cleared, so Dictionary.Add throws on a name already present, including names
            // from an earlier call.
            int idx = 0;
            APIHelper.CloneFrom(this, data);
            foreach (IDataType type in data.DataTypes)
            {
                this.AddDataType(type, null, false);
                _BufferIdx.Add(type.Name, idx);
                idx += type.ValueSize;
            }

            
            // Size follows the length of the source buffer, not the sum of the field sizes.
            Buffer = data.Buffer;
            Size = Buffer.Length;
        }

        public bool SetValue<T>(string paramName, T value)
        {
            try
            {
                LibDataType type;
                // An unknown name returns false and leaves Buffer untouched.
                if (Fields.TryGetValue(paramName, out type))
                    {
                    var res = typeof(T);
                    var byteval = new byte[0];
                    var valueset = false;

                    if (res != null)
                    {
                        // A double or decimal is written only when ConvertionRate is non-zero.
                        // With a zero rate the call returns false.
                        if (res == typeof(double) || res == typeof(decimal))
                        {
                            var dval = Convert.ToDouble(value);
                            if (type.ConvertionRate != 0)
                            {
                                // Scales the value to its raw form, e.g. 12.5 with offset 0.5 and
                                // rate 0.1 gives 120. It is rounded to the nearest raw step, so 8.2
                                // with rate 0.1 gives 82, not the 81 that 81.99999... truncates to.
                                var calc_value = (int)Math.Round((dval - type.OffSet) / type.ConvertionRate);

                                // for all * 100 times values
                                if (type.ConvertionRate > 1) { calc_value = (int)Math.Round(dval * type.ConvertionRate); }

                                // For rates above 1 the offset is ignored: 1.23 with rate 100
                                // gives 123. Byte and UInt16 fields reject results above their
                                // maximum.
                                switch (type.ValueDataType)
                                {
                                    case EnumDataTypes.Byte:
                                        if (calc_value > byte.MaxValue) { throw new Exception(String.Format("Value can be max {0}", byte.MaxValue)); }
                                        byteval = new byte[] { (byte)calc_value };
                                        {
                                        valueset = true;
                                        break;
                                        }
                                    case EnumDataTypes.UInt16:
                                        if (calc_value > UInt16.MaxValue) { throw new Exception(String.Format("Value can be max {0}", UInt16.MaxValue)); }
                                        byteval = System.BitConverter.GetBytes((UInt16)calc_value);
                                        {
                                          valueset = true;
                                          break;
                                        }
                                    default:
                                        // Other two-byte fields get an Int16, the rest the 4 bytes of the int.
                                        byteval = type.ValueSize == 2 ? System.BitConverter.GetBytes((Int16)calc_value) : System.BitConverter.GetBytes(calc_value);
                                        valueset = true;
                                        break;

                                }
                            }
                        }

                        // BOOL
                        if (res == typeof(bool))
                        {
                            if (Convert.ToBoolean(value))
                            {
                                byteval = new byte[] { 1 };
                            }
                            else
                            {
                                byteval = new byte[] { 0 };
                            }
                            valueset = true;
                        }


                        else if (res == typeof(UInt16) || res == typeof(Int16))
                        {
                            // Int16 goes through ToUInt16, so a negative value throws
                            // OverflowException. That is wrapped by the outer catch. A one-byte
                            // field takes one byte, and a value above it throws the same way.
                            byteval = type.ValueSize == 1 ? new byte[] { Convert.ToByte(value) } : System.BitConverter.GetBytes(Convert.ToUInt16(value));
                            valueset = true;
                        }
                        else if (res == typeof(UInt32) || res == typeof(int))
                        {
                            // Picks 1, 2 or 4 bytes by ValueSize. Convert throws OverflowException
                            // for values that don't fit, such as 70000 in a 2-byte field or any
                            // negative value.
                            byteval = type.ValueSize == 1 ? new byte[] { Convert.ToByte(value) } : type.ValueSize == 2 ? System.BitConverter.GetBytes(Convert.ToUInt16(value)) : System.BitConverter.GetBytes(Convert.ToUInt32(value));
                            valueset = true;
                        }
                        else if (res == typeof(byte))
                        {
                            // Written as one byte whatever the field's ValueSize.
                            byteval = new byte[] { Convert.ToByte(value) };
                            valueset = true;
                        }

                    }

                    // Any other T, such as float, long or string, sets nothing and returns false.
                    if (valueset)
                    {
                        // type.Value is updated before the copy, so a failed copy still leaves the
                        // new bytes on the data type.
                        type.Value = byteval;

                        // Throws KeyNotFoundException for a name that is in Fields but was never
                        // indexed. A write past the end of Buffer throws ArgumentException. The
                        // catch below wraps both.
                        var idx = _BufferIdx[paramName];
                        Array.Copy(byteval, 0, Buffer, idx, byteval.Length);
                    }

                 
                    return valueset;
                }
                    return false;
                }
            catch (Exception e)
            {
                // Only the message survives, not the original exception type. For example, 300 for
                // a byte field gives "SetData Error for name: Value can be max 255".
                throw new Exception(String.Format("SetData Error for {0}: {1}",paramName,e.Message));
            }
        }
    }
}
