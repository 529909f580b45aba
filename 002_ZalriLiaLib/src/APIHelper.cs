/*
 * Collects static helpers around the device data model: decoding raw value bytes into typed values
 * and display text, encoding primitives to bytes, hex and date conversions, framing run
 * structures, cloning and XML serialization, and device status queries. DataGetValue is the
 * central decoder, picking a branch by ParameterType or, in raw mode, by ValueDataType;
 * DataGetValue<T> and GetWarningsCount build on it, while GetStructureValue and GetNumericValue
 * read bytes directly after an optional reversal. GetTransmissionBuffer frames run structures and
 * InitDeviceRun joins them into one image. The offsets InitDeviceRun returns must be kept and
 * later passed to SetDeviceRun, and RemoveHeader strips a verified header from a received buffer.
 * Many helpers swallow exceptions and return an empty, null or default result instead of throwing.
 */
using ZalriLia.Lib.API;
using ZalriLia.Lib.Logic.DeviceStatus;
using ZalriLia.Lib.Models;
using ZalriLia.Lib.Models.Devices;
using ZalriLia.Lib.Models.MasterData;
using ZalriLia.Lib.Models.Translations;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Serialization;

namespace ZalriLia.Lib
{
    /// <summary>
    /// Holds only static members, so each helper is either an extension method or called through
    /// APIHelper; CurrentLanguage is the one settable piece of shared state.
    /// </summary>
    public static class APIHelper
    {
        /// <summary>
        /// Raised by HexToByte, GetBytes and GetStructureValue when a value cannot be turned into
        /// the requested form; GetBytes passes the underlying failure as the inner exception.
        /// </summary>
        public class WrongDataTypeException : Exception
        {
            public WrongDataTypeException(string Message) : base(Message)
            {
            }

            public WrongDataTypeException(string message, Exception innerException) : base(message, innerException)
            {

            }
        }



        /// <summary>
        /// StringWriter reports UTF-16 by default, and XmlSerializer writes the writer's encoding
        /// into the XML declaration; overriding Encoding makes XmlSerialize declare utf-8 while
        /// still filling the given StringBuilder.
        /// </summary>
        public class Utf8StringWriter : StringWriter
        {
            public Utf8StringWriter(StringBuilder sb) : base(sb)
            {
            }

            public override Encoding Encoding => Encoding.UTF8;
        }



        public const byte _BROKER_HEADER_ID = 1;
        /// <summary>
        /// Length of WSOP Header
        /// </summary>
        public const byte _STRUCT_HEADER_LENGHT = 4;



        /// <summary>
        /// Indice di navigazione del menù DEVICE come lo vede il form in richiamato
        /// </summary>
        public const byte IDX_RUNT_EVENT = 1;
        /// <summary>
        /// Indice di navigazione del menù DEVICE come lo vede il form in richiamato
        /// </summary>
        public const byte IDX_RUNT_MACHINE = 2;
        /// <summary>
        /// Indice di navigazione del menù DEVICE come lo vede il form in richiamato
        /// </summary>
        public const byte IDX_RUNT_IRRIGATION = 3;

        /// <summary>
        /// Static, so one value is shared by every caller in the process; it stays null until a
        /// caller assigns it.
        /// </summary>
        public static byte? CurrentLanguage { get; set; } = null;


        /// <summary>
        /// Concatenates the decimal form of each byte with no separator, so {1, 255} and {12, 55}
        /// both give "1255"; an empty buffer gives an empty string.
        /// </summary>
        public static string GetCheckSum(byte[] buffer)
        {
            var out_ = new StringBuilder();

            foreach (byte b in buffer)
            {
                out_.Append($"{b}");
            }

            return out_.ToString();
        }

        /// <summary>
        /// Maps a Type to the EnumDataTypes member whose name equals the type's short Name, e.g.
        /// typeof(int) has Name "Int32"; a null type or a name with no such member leaves Unknown
        /// and returns false, and the parse is case-sensitive.
        /// </summary>
        internal static bool GetEnumFromType(this Type valuesType, out EnumDataTypes dataType)
        {
            dataType = EnumDataTypes.Unknown;
            try
            {
                if (valuesType != null)
                {
                    if (Enum.TryParse(valuesType.Name, out dataType))
                    {
                        return true;
                    }
                    else
                    {
                        dataType = EnumDataTypes.Unknown;
                    }
                }
                return false;
            }
            catch (Exception ex)
            {
                return false;
            }
        }
        /// <summary>
        /// Converts a string hex representation to a byte array.
        /// </summary>
        /// <remarks>Valid input strings must be formatted as numbers and can contain
        /// an even number of nibbles in the following format:
        /// <code>
        /// [ 0 ][ 1 ][ 2 ]
        /// 0xCC 2143 123456
        /// </code>
        /// </remarks>
        /// <param name="hexString">The hex string.</param>
        /// <returns></returns>
        public static byte[] StrToByteArray(this string hexString)
        {
            // Any failure inside the try, including a null string, an odd length or a pair that is
            // not two hex digits, is caught and yields an empty array instead of an exception.
            try
            {
                if ((hexString.Length % 2) != 0)
                {
                    throw new System.ArgumentException(string.Format(System.Globalization.CultureInfo.InvariantCulture, "The binary key cannot have an odd number of digits: {0}", hexString));
                }

                byte[] data = new byte[hexString.Length / 2];
                for (int index = 0; index < data.Length; index++)
                {
                    // Pair index*2 and index*2+1 becomes byte index, so "0A1F" gives {0x0A, 0x1F};
                    // NumberStyles.HexNumber accepts both letter cases but not a "0x" prefix, so a
                    // prefixed pair fails and the whole result is empty.
                    string byteValue = hexString.Substring(index * 2, 2);
                    data[index] = byte.Parse(byteValue, System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture);
                }

                return data;
            }
            catch
            {
                return new byte[0];
            }
        }

        /// <summary>
        /// Lookup shared by HexToByte and HexToInt; it holds only lowercase keys, which is why both
        /// lower the input first, and any other character raises KeyNotFoundException.
        /// </summary>
        static readonly Dictionary<char, int> hexdecval = new Dictionary<char, int>
        {
            {'0',0},
            {'1',1},
            {'2',2},
            {'3',3},
            {'4',4},
            {'5',5},
            {'6',6},
            {'7',7},
            {'8',8},
            {'9',9},
            {'a',10},
            {'b',11},
            {'c',12},
            {'d',13},
            {'e',14},
            {'f',15},
        };
        public static byte HexToByte(this string hex)
        {
            // Accepts at most two characters; longer input throws WrongDataTypeException, while an
            // empty string passes the check and returns 0.
            if (hex.Length <= 2)
            {
                int value = 0;
                hex = hex.ToLower();
                // Walks the digits from the right and weights the x-th from the end by 16^x: "1F"
                // becomes "1f", then 15*1 + 1*16 = 31.
                for (int x = 0; x < hex.Length; x++)
                {
                    char digit = hex[(hex.Length - 1) - x];
                    value += hexdecval[digit] * (int)Math.Pow(16, x);
                }


                return (byte)value;

            }
            else
            {
                throw new APIHelper.WrongDataTypeException("Valore esadecimale non valido: " + hex);
            }
        }

        /// <summary>
        /// Same right-to-left weighting as HexToByte with no length check, so "ff00" gives 0*1 +
        /// 0*16 + 15*256 + 15*4096 = 65280; a "0x" prefix or a sign reaches a missing key and
        /// throws.
        /// </summary>
        public static int HexToInt(this string hex)
        {
            int value = 0;
            hex = hex.ToLower();
            for (int x = 0; x < hex.Length; x++)
            {
                char digit = hex[(hex.Length - 1) - x];
                value += hexdecval[digit] * (int)Math.Pow(16, x);
            }


            return value;
        }

        /// <summary>
        /// Returns -1 for Unknown and String, 0 when GetSystemType finds no System type, and
        /// otherwise the unmanaged size from Marshal.SizeOf, e.g. Int32 gives 4 and Boolean gives 4
        /// rather than 1.
        /// </summary>
        public static int GeBytesSize(this EnumDataTypes type)
        {
            if (type == EnumDataTypes.Unknown || type == EnumDataTypes.String)
            {
                return -1;
            }

            var t = GetSystemType(type);

            if (t == null) { return 0; }

            return Marshal.SizeOf(t);
        }

        /// <summary>
        /// The System type a member names. Members share values with aliases (UInt16 with Ushort,
        /// UINT16 and Uint16Palette), and the name a value formats to may be any of them, so each
        /// of its names is tried.
        /// </summary>
        private static Type GetSystemType(EnumDataTypes type)
        {
            // Type.GetType with "System." plus the name resolves only core types, so alias names
            // with no such type yield null and are skipped; if no name of the value resolves, the
            // result is null.
            return Enum.GetNames(typeof(EnumDataTypes)).Where(name => type.Equals(Enum.Parse(typeof(EnumDataTypes), name)))
                .Select(name => Type.GetType($"System.{name}")).FirstOrDefault(t => t != null);
        }

        public static long CurrentTimestamp(this DateTime date)
        {
            // Milliseconds since the Unix epoch with the date's Kind ignored, so a local time is
            // counted as if it were UTC; one second after the epoch gives 1000, and earlier dates
            // give negative values.
            return (long)((date.Subtract(new DateTime(1970, 1, 1))).TotalSeconds * 1000);
        }

        /// <summary>
        /// Returns a byte array representing current value
        /// </summary>
        /// <param name="value"></param>
        /// <param name="reverse"></param>
        /// <returns></returns>
        public static byte[] GetBytes(this object value, bool reverse = true)
        {
            var retobj = new byte[] { };

            var valueType = value?.GetType();

            if (value == null) { return retobj; }

            #region byte
            try
            {
                // Single bytes and byte arrays skip conversion and reversal; a byte[] is returned
                // as the same array instance, so the caller shares it with the source.
                if (valueType == typeof(byte)) { return new byte[] { (byte)value }; }

                if (valueType == typeof(byte[])) { return (value as byte[]); }

                // The throw happens inside the try, so the catch below wraps this exception in a
                // second WrongDataTypeException as its inner exception.
                if (!valueType.IsPrimitive) { throw new WrongDataTypeException(string.Format("Non è possibile convertire da {0} in byte[]. Il valore deve essere un tipo Primitivo", valueType.Name)); }

                // Looks up the BitConverter.GetBytes overload for the exact runtime type; a
                // primitive with no overload, such as sbyte, gets null here and the Invoke failure
                // lands in the catch.
                retobj = (byte[])typeof(BitConverter).GetMethod("GetBytes", new Type[] { valueType }).Invoke(null, new object[] { value });

                // BitConverter uses host byte order; on a little-endian host (ushort)0x1234 gives
                // {0x34, 0x12}, and the reverse turns it into {0x12, 0x34}, most significant byte
                // first.
                if (reverse)
                {
                    Array.Reverse(retobj);
                }
                #endregion
            }
            catch (Exception ex)
            {
                throw new WrongDataTypeException(string.Format("Non è possibile convertire da {0} in byte[]. Tipo non riconosciuto", valueType.Name), ex);
            }

            return retobj;
        }

        /// <summary>
        /// Convert ID4Value to type bytes data type
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static object DataGetValue(IBaseDataType data, string propertyName = "Value", bool rawData = false)
        {
            // The property is looked up by name on IBaseDataType; when it exists and is a byte[],
            // its bytes replace Value as the source, and when the name matches nothing the method
            // returns null.
            var prop = typeof(IBaseDataType).GetProperty(propertyName);
            var datoBytes = data.Value;

            if (prop != null && prop.PropertyType == typeof(byte[])) { datoBytes = (byte[])prop.GetValue(data); }

            // Empty bytes return null without reaching the switch, so every case below sees at
            // least one byte.
            if (data != null && datoBytes != null && prop != null && datoBytes.Length > 0)
            {
                try
                {
                    EnumDataTypes tipoDato = data.ParameterType;

                    // rawData moves the choice of branch from ParameterType to ValueDataType;
                    // ParameterType is still consulted by the Int16, UInt16 and default branches.
                    if (rawData)
                    {
                        tipoDato = data.ValueDataType;
                    }

                    switch (tipoDato)
                    {
                        // HHmm and MMss come back as the raw ushort in host byte order; a one-byte
                        // array makes BitConverter throw, and the outer catch turns that into
                        // null.
                        case EnumDataTypes.HHmm: return BitConverter.ToUInt16(datoBytes, 0);
                        case EnumDataTypes.MMss: return BitConverter.ToUInt16(datoBytes, 0);
                        case EnumDataTypes.Switches:
                            // Bit i of the 16-bit word lands at index i of a 16-element array:
                            // bytes {0x05, 0x00} on a little-endian host give 5, the padded string
                            // ends "0101", and after the reverse indexes 0 and 2 are true.
                            var _bits = Convert.ToString((int)BitConverter.ToUInt16(datoBytes, 0), 2).PadLeft(16, '0').ToCharArray();
                            Array.Reverse(_bits);
                            var _boolbits = new List<bool>();
                            foreach (var bit in _bits)
                            {
                                _boolbits.Add(bit == '1');
                            }
                            return _boolbits.ToArray();


                        case EnumDataTypes.Timer:
                        // Exactly two bytes are read as a count of minutes, e.g. 90 gives one hour
                        // thirty minutes; any other length gives TimeSpan.Zero.
                        case EnumDataTypes.Time: return datoBytes.Length == 2 ? TimeSpan.FromMinutes(BitConverter.ToUInt16(datoBytes, 0)) : TimeSpan.Zero;

                        case EnumDataTypes.SystemTick:
                            // Needs exactly four bytes; any other length returns a boxed int 0
                            // rather than a uint.
                            return datoBytes.Length == 4 ? (object)BitConverter.ToUInt32(datoBytes, 0) : 0;

                        case EnumDataTypes.DateTime:
                            try
                            {

                                // Three bytes are day, month and a two-digit year offset by 2000,
                                // so a year byte of 23 means 2023; an impossible day or month
                                // makes the constructor throw, and the inner catch returns UtcNow.
                                if (datoBytes.Length == 3)
                                {
                                    return new DateTime(datoBytes[2] + 2000, datoBytes[1], datoBytes[0]);
                                }
                                // Five bytes add hour and minute and six bytes add seconds; if the
                                // day, month or year byte is zero, DateTime.MinValue is returned
                                // instead of a date.
                                if (datoBytes.Length == 5)
                                {
                                    if (datoBytes[0] > 0 && datoBytes[1] > 0 && datoBytes[2] > 0)
                                    {
                                        return new DateTime(datoBytes[2] + 2000, datoBytes[1], datoBytes[0], datoBytes[3], datoBytes[4], 0);
                                    }
                                    else
                                    {
                                        return DateTime.MinValue;
                                    }
                                }
                                if (datoBytes.Length == 6)
                                {
                                    if (datoBytes[0] > 0 && datoBytes[1] > 0 && datoBytes[2] > 0)
                                    {
                                        return new DateTime(datoBytes[2] + 2000, datoBytes[1], datoBytes[0], datoBytes[3], datoBytes[4], datoBytes[5]);
                                    }
                                    else
                                    {
                                        return DateTime.MinValue;
                                    }
                                }
                                // Any other length falls back to the current UTC time.
                                return DateTime.UtcNow;
                            }
                            catch
                            {
                                return DateTime.UtcNow;
                            }

                        case EnumDataTypes.String:
                        // Decodes data.Value, taking as many bytes as the chosen array holds, and
                        // strips every NUL so padded fixed-width text comes back without filler
                        // characters.
                        case EnumDataTypes.PayloadToString: return Convert.ChangeType(Encoding.UTF8.GetString(data.Value, 0, datoBytes.Length).Replace("\0", ""), typeof(string));
                        case EnumDataTypes.Byte: return datoBytes.Length == 0 ? (byte)0 : datoBytes[0];
                        case EnumDataTypes.SByte: return datoBytes.Length == 0 ? (sbyte)0 : (sbyte)datoBytes[0];
                        case EnumDataTypes.DeviceStatus:
                            // For an IDataType, the first byte is compared with the first byte of
                            // each allowed value and the first match's State is returned; for an
                            // IDataValue its own State is returned when set; otherwise the result
                            // is EnumDeviceStatus.Unknown.
                            if (data as IDataType != null && datoBytes.Length > 0)
                            {
                                var _data_ = data as IDataType;
                                foreach (LibDataValue val in _data_.AllowedValuesList)
                                {
                                    if (datoBytes.Length > 0)
                                    {
                                        if (datoBytes.Length > 0 && val.Value.Length > 0 && datoBytes[0] == val.Value[0])
                                        {
                                            return val.State.Value;
                                        }
                                    }
                                }
                            }
                            else if (data as IDataValue != null && datoBytes.Length > 0)
                            {

                                var _data_ = data as IDataValue;
                                if (_data_ != null && datoBytes.Length > 0)
                                {
                                    if (_data_.State.HasValue)
                                    {
                                        return _data_.State.Value;
                                    }
                                }
                            }
                            return EnumDeviceStatus.Unknown;

                        case EnumDataTypes.ArrayOfBytes:
                            // Convert.ChangeType returns a byte[] unchanged, so the caller
                            // receives the same array as the source.
                            return Convert.ChangeType(datoBytes, typeof(byte[]));
                        case EnumDataTypes.Unknown: return null;
                        // Only a first byte of exactly 1 reads as true; 2 or 255 read as false.
                        case EnumDataTypes.Boolean: return datoBytes.Length == 0 ? false : (datoBytes[0] == 1);
                        case EnumDataTypes.Decimal:
                        case EnumDataTypes.Double:
                        case EnumDataTypes.Single:
                            {
                                // The word is built from at most two bytes: one byte is
                                // zero-extended in the two-byte buffer, while a longer array makes
                                // Array.Copy throw, which ends as null.
                                byte[] wordData = new byte[2];
                                Array.Copy(datoBytes, wordData, datoBytes.Length);
                                ushort value = BitConverter.ToUInt16(wordData, 0);
                                // Rates up to 1, including zero and negatives, multiply after
                                // adding OffSet; larger rates divide and leave OffSet out. Raw 250
                                // with rate 0.1 and offset 0 gives 25, and raw 250 with rate 10
                                // also gives 25.
                                if (data.ConvertionRate <= 1.0d)
                                {
                                    return ((value + data.OffSet) * data.ConvertionRate);
                                }
                                else
                                {
                                    return value / data.ConvertionRate;
                                }

                            }

                        // Int32 and UInt32 read the first four bytes in host order; fewer bytes
                        // throw, and the outer catch turns that into null.
                        case EnumDataTypes.Int32: return BitConverter.ToInt32(datoBytes, 0);
                        case EnumDataTypes.UInt32: return BitConverter.ToUInt32(datoBytes, 0);
                        case EnumDataTypes.Int16:
                            var val1 = BitConverter.ToInt16(datoBytes, 0);
                            // In raw mode, a Switches parameter stored as a 16-bit word is reduced
                            // to its number of set bits: 0x0007 pads to "0000000000000111" and
                            // counts 3. DataGetValue<T> always decodes through this raw path.
                            if (rawData && data.ParameterType == EnumDataTypes.Switches)
                            {
                                var conv = Convert.ToString(val1, 2).PadLeft(16, '0');
                                return (short)Regex.Matches(conv, '1'.ToString()).Count;
                            }
                            return val1;
                        case EnumDataTypes.UInt16:
                            var val2 = BitConverter.ToUInt16(datoBytes, 0);
                            if (rawData && data.ParameterType == EnumDataTypes.Switches)
                            {
                                var conv = Convert.ToString(val2, 2).PadLeft(16, '0');
                                return (ushort)Regex.Matches(conv, '1'.ToString()).Count;
                            }
                            return val2;




                        default:
                            // Any other type is read by the BitConverter method named "To" plus
                            // the ParameterType name, e.g. Int64 calls ToInt64; when no such
                            // method exists rm is null, and the failure is caught and becomes
                            // null.
                            var tipo = data.ParameterType.ToString();
                            var metodo = $"To{tipo}";
                            var rm = typeof(BitConverter).GetMethod(metodo, new Type[] { typeof(byte[]), typeof(int) });
                            return (datoBytes.Length > 0) ? rm.Invoke(null, new object[] { datoBytes, 0 }) : 0;

                    }
                }
                catch (Exception ex)
                {

                }
            }
            // Reached when the property is missing, the bytes are empty, or any branch throws.
            return null;
        }

        /// <summary>
        /// Return the ID4Value value to type T
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="data"></param>
        /// <returns></returns>
        public static T GetStructureValue<T>(this IBaseDataType data)
        {
            // T must be primitive, string or byte[]; string and byte[] pass this check, but no
            // branch below handles them, so they return default.
            var tipoProp = typeof(T);
            if (!tipoProp.IsPrimitive && tipoProp != typeof(string) && tipoProp != typeof(byte[]))
            {
                throw new WrongDataTypeException(string.Format("Non è possibile convertire da {0} a {1}. {1} deve essere un tipo Primitivo", data.ValueDataType, tipoProp.Name));
            }

            var datoBytes = data.Value;

            // Intel order is read from a reversed copy, so data.Value stays as it is.
            if (data.OrderType == EnumByteOrderType.Intel)
            {
                datoBytes = (byte[])datoBytes.Clone();
                Array.Reverse(datoBytes);
            }


            byte[] Double_DataBytes = new byte[] { };

            if (data != null && datoBytes != null)
            {
                try
                {
                    // A byte is returned only from exactly one byte; other lengths fall through to
                    // default.
                    if (tipoProp == typeof(byte) && datoBytes.Length == 1)
                    {
                        return (T)Convert.ChangeType(datoBytes[0], typeof(byte));
                    }
                    if (tipoProp == typeof(ushort))
                    {
                        if (datoBytes.Length == 2)
                        {
                            // The stored type picks the signed or unsigned reading before
                            // conversion to T; an Int16 of -1 cannot become a ushort, so
                            // Convert.ChangeType throws OverflowException and the catch returns 0.
                            if (data.ValueDataType == EnumDataTypes.Int16)
                            {
                                return (T)Convert.ChangeType(BitConverter.ToInt16(datoBytes, 0), typeof(T));
                            }
                            return (T)Convert.ChangeType(BitConverter.ToUInt16(datoBytes, 0), typeof(T));
                        }
                        if (datoBytes.Length == 1)
                        {
                            return (T)Convert.ChangeType(datoBytes[0], typeof(T));
                        }
                    }
                    if (tipoProp == typeof(short))
                    {
                        if (datoBytes.Length == 2)
                        {
                            // Mirrors the ushort case: a UInt16 above 32767 overflows short and
                            // ends as 0, while a single byte converts directly.
                            if (data.ValueDataType == EnumDataTypes.UInt16)
                            {
                                return (T)Convert.ChangeType(BitConverter.ToUInt16(datoBytes, 0), typeof(T));
                            }
                            return (T)Convert.ChangeType(BitConverter.ToInt16(datoBytes, 0), typeof(T));
                        }
                        if (datoBytes.Length == 1)
                        {
                            Double_DataBytes = new byte[2];
                            Array.Copy(datoBytes, Double_DataBytes, datoBytes.Length);
                            return (T)Convert.ChangeType(datoBytes[0], typeof(T));
                        }
                    }

                    // For double, the stored type picks the reader. Shorter arrays are zero-padded
                    // into a wider buffer, e.g. an Int16 from {0x80} reads {0x80, 0, 0, 0} as 128
                    // on a little-endian host. Arrays longer than the buffer throw and end as
                    // default.
                    if (tipoProp == typeof(double))
                    {
                        if (datoBytes.Length > 0)
                        {
                            switch (data.ValueDataType)
                            {
                                case EnumDataTypes.Boolean:
                                case EnumDataTypes.Byte:
                                case EnumDataTypes.SByte:
                                    {
                                        // Boolean, Byte and SByte use only the first byte.
                                        return (T)Convert.ChangeType(datoBytes[0], typeof(T));
                                    }
                                case EnumDataTypes.Int16:
                                    {
                                        Double_DataBytes = new byte[4];
                                        Array.Copy(datoBytes, Double_DataBytes, datoBytes.Length);
                                        return (T)Convert.ChangeType(BitConverter.ToInt16(Double_DataBytes, 0), typeof(T));
                                    }
                                case EnumDataTypes.UInt16:
                                    {
                                        Double_DataBytes = new byte[4];
                                        Array.Copy(datoBytes, Double_DataBytes, datoBytes.Length);
                                        return (T)Convert.ChangeType(BitConverter.ToUInt16(Double_DataBytes, 0), typeof(T));
                                    }
                                case EnumDataTypes.Int32:
                                    {
                                        Double_DataBytes = new byte[8];
                                        Array.Copy(datoBytes, Double_DataBytes, datoBytes.Length);
                                        return (T)Convert.ChangeType(BitConverter.ToInt32(Double_DataBytes, 0), typeof(T));
                                    }
                                case EnumDataTypes.UInt32:
                                    {
                                        Double_DataBytes = new byte[8];
                                        Array.Copy(datoBytes, Double_DataBytes, datoBytes.Length);
                                        return (T)Convert.ChangeType(BitConverter.ToUInt32(Double_DataBytes, 0), typeof(T));
                                    }
                                case EnumDataTypes.Double:
                                    {
                                        Double_DataBytes = new byte[8];
                                        Array.Copy(datoBytes, Double_DataBytes, datoBytes.Length);
                                        return (T)Convert.ChangeType(BitConverter.ToDouble(Double_DataBytes, 0), typeof(T));
                                    }
                            }
                        }
                    }
                }
                catch
                {
                }
            }
            // Reached for any other T, for unhandled lengths, for a ValueDataType without a case,
            // and after a caught exception.
            return default(T);
        }

        /// <summary>
        /// Builds one contiguous image from all structures in order and records in idxs[i] where
        /// structure i's framed bytes start: framed lengths 14 and 10 give idxs {0, 14} and 24
        /// bytes of deviceData. SetDeviceRun later uses these offsets. idxs is allocated before the
        /// try, so a failure leaves it partly filled and deviceData unchanged.
        /// </summary>
        public static void InitDeviceRun(IDynamicStructure[] structures, ref byte[] deviceData, out int[] idxs)
        {
            int idxCounter = 0;
            idxs = new int[structures.Length];
            try
            {
                List<byte> deviceRunExpl = new List<byte>();
                for (int i = 0; i < structures.Length; i++)
                {
                    var structureBytes = GetTransmissionBuffer(structures[i]);
                    idxs[i] = idxCounter;
                    deviceRunExpl.AddRange(structureBytes);
                    idxCounter += structureBytes.Length;
                }
                deviceData = deviceRunExpl.ToArray();
            }
            catch
            {

            }
        }

        /// <summary>
        /// Restituisce le bytes della struttura passata in parametro da inviare compreso di header
        /// </summary>
        /// <param name="structure"></param>
        /// <returns></returns>
        public static byte[] GetTransmissionBuffer(IDynamicStructure structure)
        {
            // A null structure gives an empty array rather than a header with no body.
            if (structure == null)
            {
                return new byte[] { };
            }
            List<byte> structBytes = new List<byte>();
            try
            {
                var buffer = structure.Buffer;

                // A structure with no buffer yet is framed with Size zero bytes, so the result
                // still carries a body of the declared size.
                if (buffer == null || buffer.Length == 0)
                {
                    buffer = new byte[structure.Size];
                }

                // The header from LibRunTimeHeader.GetHeader, built from the body and
                // structure.Idx, goes before the body; a failure in either step returns whatever
                // bytes were collected so far.
                structBytes.AddRange(LibRunTimeHeader.GetHeader(buffer, structure.Idx));

                structBytes.AddRange(buffer);
            }
            catch
            {

            }

            return structBytes.ToArray();
        }

        /// <summary>
        /// Strips the four-byte header only when it checks out and leaves the array untouched
        /// otherwise, so callers tell the two outcomes apart by the length or identity of buffer.
        /// </summary>
        public static void RemoveHeader(ref byte[] buffer)
        {
            if (buffer != null)
            {
                if (buffer.Length > 4)
                {
                    // Bytes 2 and 3 hold the stored checksum, read in host byte order, and the
                    // body starts at byte 4.
                    var crclocal = BitConverter.ToUInt16(buffer, 2);
                    byte[] tmpstructure = new byte[buffer.Length - 4];
                    Array.Copy(buffer, 4, tmpstructure, 0, tmpstructure.Length);

                    var crc = new Crc16Ccitt(Crc16Mode.CcittKermit);
                    // All three conditions must hold: the Crc16Ccitt checksum in CcittKermit mode
                    // over the body matches, byte 0 is non-zero, and byte 1 equals the body
                    // length, which a single byte can match only for bodies of up to 255 bytes.
                    if (crc.ComputeChecksum(tmpstructure) == crclocal && buffer[0] != 0
                        && buffer[1] == tmpstructure.Length)
                    {
                        buffer = tmpstructure;
                    }
                }
            }
        }

        /// <summary>
        /// Writes a received structure back into the image built by InitDeviceRun. structBuffer[0]
        /// is a 1-based position in idxs, so order 2 with idxs {0, 14} copies the whole buffer,
        /// byte 0 included, to offset 14.
        /// </summary>
        public static bool SetDeviceRun(byte[] structBuffer, int[] idxs, ref byte[] deviceData)
        {
            try
            {
                if (structBuffer != null && idxs != null && deviceData != null)
                {
                    var order = structBuffer[0];
                    // An order of 0 or beyond idxs copies nothing but still returns true, as do
                    // null arguments. False comes only from an exception, such as an empty
                    // structBuffer or a copy running past the end of deviceData.
                    if (order > 0 && idxs.Length >= order && structBuffer.Length > 0 && deviceData.Length > 0)
                    {
                        int start = idxs[order - 1];
                        Array.Copy(structBuffer, 0, deviceData, start, structBuffer.Length);
                    }
                }
            }
            catch
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Convert ID4Value to value T data type
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="data"></param>
        /// <param name="propertyName"></param>
        /// <returns></returns>
        public static T DataGetValue<T>(IBaseDataType data, string propertyName = "Value")
        {
            if (data != null)
            {
                try
                {
                    // Decodes in raw mode, using ValueDataType, then converts with
                    // Convert.ChangeType; a null decode, or a result that cannot convert, such as
                    // a bool[] or TimeSpan to a number, gives default(T).
                    dynamic dato = DataGetValue(data, "Value", true);
                    return Convert.ChangeType(dato, typeof(T));
                }
                catch
                {

                }
            }
            else
            {
                return default(T);
            }
            return default(T);
        }
        /// <summary>
        /// Converte numerical value to unit
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static uint GetNumericValue(this IBaseDataType data)
        {
            // Only lengths 0, 1, 2 and 4 are understood; a null Value, or a length such as 3 or 8,
            // returns 0.
            var bytes = data.Value;
            if (bytes != null)
            {
                // This reverses a copy of the caller's Value array, just as GetStructureValue does.
                if (data.OrderType == EnumByteOrderType.Intel)
                {
                    bytes = (byte[])bytes.Clone();
                    Array.Reverse(bytes);
                }
                if (bytes.Length == 0)
                {
                    return 0;
                }
                else if (bytes.Length == 1)
                {
                    return bytes[bytes.Length - 1];
                }
                else if (bytes.Length == 2)
                {
                    // Two bytes {0x34, 0x12}, after any Intel reversal, read as 0x1234 = 4660 on a
                    // little-endian host.
                    return BitConverter.ToUInt16(bytes, 0);
                }
                else if (bytes.Length == 4)
                {
                    return BitConverter.ToUInt32(bytes, 0);
                }
            }
            return 0;
        }

        /// <summary>
        /// Returns the readable text of the current value
        /// </summary>
        /// <param name="data"></param>
        /// <param name="firmware"></param>
        /// <returns></returns>
        public static string ViewDataValue(this IDataType data, byte firmware)
        {
            try
            {
                // value is dynamic, so the comparisons and assignments below are resolved at run
                // time; a type mismatch throws, and the catch returns the exception message as the
                // display text.
                dynamic value = data.GetValue();
                IDataValue[] allowedValues = data.AllowedValuesList?.AllowedValues;
                if (allowedValues == null)
                {
                    allowedValues = new IDataValue[] { };
                }

                // Switches are rendered as one character per bool in enumeration order, e.g.
                // {true, false, true} gives "101".
                if (data.ParameterType == EnumDataTypes.Switches)
                {
                    var bits = new StringBuilder();
                    foreach (bool bit in value)
                    {
                        if (bit)
                        {
                            bits.Append('1');
                        }
                        else
                        {
                            bits.Append('0');
                        }
                    }
                    return bits.ToString();
                }

                double number = 0d;
                var unit = data.UnitOfMeasure;

                if (value == null)
                {
                    return null;
                }

                switch (data.ParameterType)
                {
                    case EnumDataTypes.DeviceStatus:
                        {
                            // The status is found by reading the stored bytes as a double with
                            // GetStructureValue and matching that number against the allowed
                            // values. A match with no translation for the firmware gives null, and
                            // no match gives "Unknown".
                            var status = data.AllowedValuesList.GetDataByValue<double>(GetStructureValue<double>(data));
                            if (status != null)
                            {
                                return status.GetCurrentTranslation(firmware)?.TranslationText;
                            }
                            return "Unknown";
                        }
                    case EnumDataTypes.Boolean:
                        {
                            if (value)
                            {
                                return "On";
                            }
                            return "Off";
                        }
                    case EnumDataTypes.Byte:
                        {
                            // An exact match among the allowed values shows its translation for
                            // the firmware. When a list exists but nothing matches, the bare
                            // number is shown, and the unit is appended only when there is no
                            // list.
                            number = value;
                            if (allowedValues.Length > 0)
                            {
                                foreach (IDataValue item in allowedValues)
                                {
                                    dynamic itemValue = item.GetValue();
                                    if (itemValue == value && item.Translations != null)
                                    {
                                        return item.GetCurrentTranslation(firmware).TranslationText;
                                    }
                                }
                                return $"{number}";
                            }
                            if (unit != null && !string.IsNullOrEmpty(unit.Name))
                            {
                                // The unit's translation is looked up by the unit's own name, and
                                // that translation's Name is appended after the number.
                                var translation = unit.GetCurrentTranslation(unit.Name);
                                return $"{number} {translation.Name}";
                            }
                            return $"{number}";
                        }
                    case EnumDataTypes.Double:
                        {
                            number = value;
                            if (data.AllowedValuesList != null && allowedValues.Length > 0)
                            {
                                // A Switches collection yields an empty string instead of a
                                // number.
                                if (data.AllowedValuesList.CollectionType == EnumAllowedValuesType.Switches)
                                {
                                    return string.Empty;
                                }
                                foreach (IDataValue item in allowedValues)
                                {
                                    dynamic itemValue = item.GetValue();
                                    if (itemValue == value && item.Translations != null)
                                    {
                                        return item.GetCurrentTranslation(firmware).TranslationText;
                                    }
                                }
                                // The #,##0.0 format keeps one decimal and uses the current
                                // culture's group separator, e.g. 1234.56 shows as 1,234.6 under
                                // an English culture.
                                return $"{number:#,##0.0}";
                            }
                            if (unit != null && !string.IsNullOrEmpty(unit.Name))
                            {
                                return $"{number:#,##0.0} {unit.Name}";
                            }
                            return $"{number:#,##0.0}";
                        }
                    case EnumDataTypes.Int32:
                    case EnumDataTypes.UInt32:
                    case EnumDataTypes.Int16:
                    case EnumDataTypes.UInt16:
                        {
                            if (data.AllowedValuesList != null && allowedValues.Length > 0)
                            {
                                if (data.AllowedValuesList.CollectionType == EnumAllowedValuesType.Switches)
                                {
                                    return string.Empty;
                                }
                                foreach (IDataValue item in allowedValues)
                                {
                                    dynamic itemValue = item.GetValue();
                                    if (itemValue == value && item.Translations != null)
                                    {
                                        return item.GetCurrentTranslation(firmware).TranslationText;
                                    }
                                }
                                // When no allowed value matched, the value is printed as is,
                                // without grouping or unit.
                                if (number == 0d)
                                {
                                    number = value;
                                }
                                return $"{number}";
                            }
                            // Without a list, the value gets #,##0 grouping and no decimals, e.g.
                            // 12345 shows as 12,345, followed by the unit name when there is one.
                            number = value;
                            if (unit != null && !string.IsNullOrEmpty(unit.Name))
                            {
                                return $"{number:#,##0} {unit.Name}";
                            }
                            return $"{number:#,##0}";
                        }
                    case EnumDataTypes.SByte:
                    case EnumDataTypes.Char:
                    case EnumDataTypes.Decimal:
                    case EnumDataTypes.Single:
                    case EnumDataTypes.Int64:
                    case EnumDataTypes.UInt64:
                        // These types have no text form here and reach the final return null.
                        break;
                }
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
            return null;
        }

        public static ushort GetManufacturerRange(string Serial)
        {
            // Only an eight-character serial is read; its last four characters are parsed as a
            // decimal number, so a serial ending in "0042" gives 42. Non-digit characters throw
            // FormatException to the caller, and a blank serial or any other length returns 65535.
            if (!string.IsNullOrWhiteSpace(Serial) && Serial.Length == 8)
            {
                return (ushort)Convert.ToInt16(Serial.Substring(4, 4));
            }
            return 65535;
        }

        public static LibMobileData GetMobileData(LibMqttDataFromDevice DVCStructure)
        {
            try
            {
                // NUL padding is stripped from the text fields, and a missing field gives null
                // through the ?. operator. SetData runs after all three fields are assigned. Any
                // exception, including one from a null DVCStructure, gives an empty LibMobileData
                // instead of a partly filled one.
                var networkTypeId = DVCStructure.GetValue("Networking")?.Replace("\0", "");
                var nmea = DVCStructure.GetValue("Gps")?.Replace("\0", "");
                var res_ = new LibMobileData();
                res_.NetworkTypeId = networkTypeId;
                res_.NMEA = nmea;
                res_.NetworkTypeIdByte = DVCStructure.GetStructureValue<byte>("Networking");
                res_.SetData();
                return res_;
            }
            catch
            {

            }
            return new LibMobileData();
        }

        /// <summary>
        /// Type.GetProperties on an interface does not return members of the interfaces it extends,
        /// so the base interfaces are walked recursively to gather those as well.
        /// </summary>
        private static void GetProperties(Type myInterface, ref List<PropertyInfo> properties)
        {
            Type[] baseInterfaces = myInterface.GetInterfaces();
            properties.AddRange(myInterface.GetProperties());
            foreach (var baseInterface in baseInterfaces)
            {
                properties.AddRange(myInterface.GetProperties());
                GetProperties(baseInterface, ref properties);
            }
        }

        /// <summary>
        /// Shallow copy by property name: a property is copied only when the static type T has a
        /// writable property of exactly the same type. Null values are skipped, so they never
        /// overwrite existing data, and a failing property is ignored while the rest continue.
        /// Reference values end up shared, and properties that exist only on the runtime types are
        /// not seen.
        /// </summary>
        public static void CloneAny<T, T1>(this T Destination, T1 Source)
        {
            if (Source != null)
            {
                List<PropertyInfo> properties1 = new List<PropertyInfo>(typeof(T1).GetProperties());
                if (typeof(T1).IsInterface)
                {
                    GetProperties(typeof(T1), ref properties1);
                }
                foreach (var p in properties1)
                {
                    try
                    {
                        PropertyInfo prop = typeof(T).GetProperty(p.Name);
                        if (
                            prop != null
                                &&
                            prop.CanWrite
                                &&
                            prop.PropertyType == p.PropertyType)
                        {
                            var valore = p.GetValue(Source, null);
                            if (valore != null)
                            {
                                prop.SetValue(Destination, valore, null);
                            }

                        }
                    }
                    catch
                    {

                    }
                }
            }
        }
        /// <summary>
        /// Epoch of the device timestamps below; each read creates a new DateTime with Kind
        /// Unspecified.
        /// </summary>
        public static DateTime _DEFAULT_DATE
        {
            get
            {
                return new DateTime(2020, 1, 1, 0, 0, 0);
            }
        }
        /// <summary>
        /// Whole seconds since _DEFAULT_DATE, with fractions dropped by the cast, so one hour after
        /// the epoch gives 3600. Dates at or before the epoch, including MinValue, give 0, the same
        /// result as the epoch itself.
        /// </summary>
        public static uint GetID4TimeStamp(this DateTime date)
        {
            if (date == DateTime.MinValue || date <= _DEFAULT_DATE)
            {
                return 0;
            }
            return (uint)(date - _DEFAULT_DATE).TotalSeconds;
        }
        /// <summary>
        /// Inverse of GetID4TimeStamp: 3600 gives one hour after _DEFAULT_DATE, and 0 gives the
        /// epoch itself rather than MinValue.
        /// </summary>
        public static DateTime GetDateFromDeviceTimeStamp(this uint deviceTimeStamp)
        {
            return _DEFAULT_DATE.AddSeconds(deviceTimeStamp);
        }
        /// <summary>
        /// Deep copy by a DataContractSerializer round trip through memory, using the runtime type
        /// so members of a derived type are kept; the type must be serializable by
        /// DataContractSerializer, and a null source throws on GetType.
        /// </summary>
        public static T CloneV2<T>(this T source)
        {
            var serializer = new DataContractSerializer(source.GetType());
            var ms = new MemoryStream();
            serializer.WriteObject(ms, source);
            ms.Position = 0;
            return (T)serializer.ReadObject(ms);
        }

        /// <summary>
        /// Same property walk as CloneAny, limited to IF2xp types, but each pair goes through
        /// IsConvertible, which also maps byte sources onto enum targets. There is no per-property
        /// catch, so a failing getter or setter stops the copy.
        /// </summary>
        public static void CloneFrom<T, T1>(this T Destination, T1 Source) where T : IF2xp where T1 : IF2xp
        {
            if (Source != null)
            {
                List<PropertyInfo> properties1 = new List<PropertyInfo>(typeof(T1).GetProperties());
                if (typeof(T1).IsInterface)
                {
                    GetProperties(typeof(T1), ref properties1);
                }
                foreach (var p in properties1)
                {
                    PropertyInfo prop = typeof(T).GetProperty(p.Name);
                    if (
                        prop != null
                            &&
                        prop.CanWrite
                            && IsConvertible(prop, p, Source, out object value))
                    {
                        if (value != null)
                        {
                            prop.SetValue(Destination, value, null);
                        }

                    }

                }
            }
        }

        private static bool IsConvertible(PropertyInfo p1, PropertyInfo p2, object other, out object value)
        {
            value = null;
            var interface1 = p1.PropertyType.GetInterface("IF2xp");
            var interface2 = p2.PropertyType.GetInterface("IF2xp");
            if (p1.PropertyType == p2.PropertyType)
            {
                // Properties of the same type pass the source value through unchanged.
                value = p2.GetValue(other, null);
                return true;
            }
            else if (p1.PropertyType.IsEnum && p2.PropertyType == typeof(byte))
            {
                // The byte is used as a position in the enum's name list, which GetEnumNames
                // orders by value, so names {Off, On} with byte 1 give On. It equals the numeric
                // value only when the members run 0, 1, 2 and so on, and a byte past the last name
                // throws and returns false.
                var names = p1.PropertyType.GetEnumNames();

                try
                {
                    var enumByte = (byte)p2.GetValue(other, null);
                    var enumName = names[enumByte];
                    value = Enum.Parse(p1.PropertyType, enumName);
                    return true;
                }
                catch
                {
                    return false;
                }
            }
            // No other pair of types is copied.
            return false;
        }

        public static string XmlSerialize(this object ObjectToSerialize)
        {
            // Serializes with the runtime type into a string whose XML declaration names utf-8
            // because of Utf8StringWriter; a null object throws on GetType.
            var ser = new XmlSerializer(ObjectToSerialize.GetType());
            var out_ = new StringBuilder();

            using (var writer = new Utf8StringWriter(out_))
            {
                ser.Serialize(writer, ObjectToSerialize);
            }

            return out_.ToString();
        }

        public static T XmlDeserialize<T>(this string Serialized)
        {
            var currentType = typeof(T);

            try
            {
                var serializer = new XmlSerializer(currentType);

                // DTD processing is prohibited and no resolver is set, so the reader fetches no
                // external entities. Any parse or type failure, or a null string, returns
                // default(T).
                using (var stringReader = new StringReader(Serialized))
                using (var xmlReader = XmlReader.Create(stringReader, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null }))
                {
                    return (T)serializer.Deserialize(xmlReader);
                }
            }
            catch
            {
                return default(T);
            }
        }

        public static Type GetParameterType(this IConvertData data)
        {

            // Maps ParameterType to its CLR type: ArrayOfBytes and PayloadToString are mapped
            // directly, and the rest go through GetSystemType, which returns null for names with
            // no System type.
            switch (data.ParameterType)
            {
                case EnumDataTypes.ArrayOfBytes: return typeof(byte[]);
                case EnumDataTypes.PayloadToString: return typeof(string);
                default:
                    return GetSystemType(data.ParameterType);
            }
        }
        public static Type GetMqttType(this IConvertData data)
        {

            // Same mapping for the stored ValueDataType, with Switches carried as a short, the
            // 16-bit word that DataGetValue unpacks or counts.
            switch (data.ValueDataType)
            {
                case EnumDataTypes.ArrayOfBytes: return typeof(byte[]);
                case EnumDataTypes.PayloadToString: return typeof(string);
                case EnumDataTypes.Switches: return typeof(short);
                default:
                    return GetSystemType(data.ValueDataType);
            }
        }

        /// <summary>
        /// Restituisce uno stato del device
        /// </summary>
        /// <param name="device"></param>
        /// <returns></returns>
        public static EnumDeviceStatus GetStatus(this IDevice device)
        {
            // A new handler chain is built on each call. Handle enters at receiverS, and the
            // SetNext calls set the order in which receiverD, receiverM and MODE are reached.
            var receiverS = new DeviceSubcriptionActiveHandler();
            var receiverD = new DeviceDisconnectedHandler();
            var MODE = new DeviceModeHandler();
            var receiverM = new DeviceAlarmHandler();
            receiverS.SetNext(receiverD).SetNext(receiverM).SetNext(MODE);


            return receiverS.Handle(device);
        }

        /// <summary>
        /// Restituisce true se il tipo di dati è un valore numerico
        /// </summary>
        /// <param name="dataType"></param>
        /// <returns></returns>
        public static bool IsNumeric(this IBaseDataType dataType)
        {
            // HHmm and MMss count as numeric because DataGetValue decodes them to a ushort;
            // Boolean, Switches, Time, Timer, DateTime and String do not.
            switch (dataType.ParameterType)
            {
                case EnumDataTypes.Byte:
                case EnumDataTypes.SByte:
                case EnumDataTypes.Decimal:
                case EnumDataTypes.Double:
                case EnumDataTypes.Single:
                case EnumDataTypes.Int32:
                case EnumDataTypes.UInt32:
                case EnumDataTypes.Int64:
                case EnumDataTypes.UInt64:
                case EnumDataTypes.Int16:
                case EnumDataTypes.UInt16:
                case EnumDataTypes.HHmm:
                case EnumDataTypes.MMss:
                    return true;
                default:
                    return false;
            }
        }

        public static bool CanStartUpdate(this IDevice device)
        {
            try
            {
                var result = false;
                // Reads the "mode" run value as a byte. 80 and 160 allow an update for any
                // firmware, while 82 and 162 allow it only when Firmware is 3. Any other value, a
                // missing entry or a failed read gives false.
                var mode = device.GetRunData("mode");
                if (mode != null)
                {
                    byte modeValue = mode.GetValue();
                    switch (modeValue)
                    {
                        case 80:
                        case 160:
                            {
                                result = true;
                                break;
                            }
                        case 82:
                        case 162:
                            {
                                if (device.Firmware == 3)
                                    result = true;
                                break;
                            }
                    }
                }
                return result;
            }
            catch
            {
                return false;
            }
        }

        public static EnumDefaultFirmwares GetModel(this IDevice device)
        {
            // Maps the platform and firmware number to a model; a platform other than these two,
            // or a firmware number with no case, such as 4, gives Unknown.
            var platform = device.Platform;
            if (platform == FirmwareDataStruct._IRRIGATION)
            {
                switch (device.Firmware)
                {
                    case 1:
                        return EnumDefaultFirmwares.ElectronicSprinkler;
                    case 2:
                        return EnumDefaultFirmwares.IdroMOP;
                    case 3:
                        return EnumDefaultFirmwares.IrriMOP;
                    case 5:
                        return EnumDefaultFirmwares.Fox;
                }
            }
            else if (platform == FirmwareDataStruct._MULTIDRIVE)
            {
                switch (device.Firmware)
                {
                    case 2:
                        return EnumDefaultFirmwares.Variodrive;
                    case 3:
                        return EnumDefaultFirmwares.Irridrive;
                    case 5:
                        return EnumDefaultFirmwares.Elephant;
                    case 6:
                        return EnumDefaultFirmwares.SAM;
                }
            }
            return EnumDefaultFirmwares.Unknown;
        }
        public static string GeneratePassword()
        {
            // Four bytes from the cryptographic generator form a uint, which is reduced modulo
            // 999999. The result lies in 0 to 999998 and is left-padded to six digits, so 42
            // becomes "000042".
            using (var rng = RandomNumberGenerator.Create())
            {
                var randomBytes = new byte[4];
                rng.GetBytes(randomBytes);
                var number = BitConverter.ToUInt32(randomBytes, 0) % 999999;
                return number.ToString().PadLeft(6, '0');
            }
        }

        public static bool IsNullable(this Type type)
        {
            // Reference types count as nullable. For a value type a default instance is created,
            // which is null only for Nullable<T>, so int? gives true and int gives false.
            return type.IsValueType == false || Activator.CreateInstance(type) == null;
        }
        public static IDataValue[] GetNotificationsWarnings(LibDataType dataType)
        {
            // Keeps, in the order GetActiveSwitches returns them, the active switches whose
            // SendAlert flag is set; each item is cast to LibDataValue in the loop.
            var activeList = GetActiveSwitches(dataType);
            List<IDataValue> result = new List<IDataValue>();
            foreach (LibDataValue item in activeList)
            {
                if (item.SendAlert)
                {
                    result.Add(item);
                }
            }
            return result.ToArray();
        }
        public static IDataValue[] GetActiveSwitches(LibDataType dataType)
        {
            // Only a Switches data type is considered; its decoded value is passed to
            // GetByBooleans on the allowed values. Any other type, or a null value, gives an empty
            // array.
            if (dataType == null || (dataType.ParameterType != EnumDataTypes.Switches))
            {
                return new IDataValue[] { };
            }
            dynamic data = dataType.GetValue();
            if (data != null)
            {
                return dataType.AllowedValuesList.GetByBooleans(data);
            }
            return new IDataValue[] { };
        }
        public static string[] GetWarnings(LibMqttDataFromDevice structure, byte firmware)
        {
            List<string> temp = new List<string>();

            // Collects the firmware's translated text for each allowed value that GetByBooleans
            // picks from the "warningLight" value; a missing entry or a null value gives an empty
            // array.
            var warnlight = structure.GetDataType("warningLight");
            if (warnlight != null)
            {
                dynamic data = warnlight.GetValue();
                if (data != null)
                {
                    var items = warnlight.AllowedValuesList.GetByBooleans(data);
                    foreach (IDataValue item in items)
                    {
                        var tmp = item.GetCurrentTranslation(firmware);
                        temp.Add(tmp.TranslationText);
                    }
                }
            }
            return temp.ToArray();
        }

        public static byte GetWarningsCount(this IDevice device)
        {
            // Goes through DataGetValue<byte>, which decodes in raw mode, so a Switches parameter
            // stored as a 16-bit word yields its number of set bits; a missing entry or a failed
            // conversion gives 0.
            var warnlight = device.GetRunData("warningLight");
            if (warnlight != null)
            {
                return DataGetValue<byte>(warnlight, nameof(LibDataType.Value));
            }
            return 0;
        }

        public static void SetDeviceType(this IDevice device, IDynamicStructure manData)
        {
            if (manData != null)
            {
                try
                {
                    // When Firmware is 3, exactly one of the three machine flags is set from
                    // typeMachine: 0 turbine, 1 hydraulic, 2 combined. Other typeMachine values,
                    // or a value that is not a boxed byte so the cast throws, leave the flags as
                    // they were; any other firmware clears all three.
                    if (device.Firmware == 3)
                    {
                        var typeMach = manData.GetValue("typeMachine");
                        if (typeMach != null)
                        {
                            switch ((byte)typeMach)
                            {
                                case 0:
                                    {
                                        device.IsTurbine = true;
                                        device.IsHydraulic = device.IsCombined = false;
                                        break;
                                    }
                                case 1:
                                    {
                                        device.IsHydraulic = true;
                                        device.IsTurbine = device.IsCombined = false;
                                        break;
                                    }
                                case 2:
                                    {
                                        device.IsCombined = true;
                                        device.IsTurbine = device.IsHydraulic = false;
                                        break;
                                    }
                            }
                        }
                    }
                    else
                    {
                        device.IsCombined = device.IsHydraulic = device.IsTurbine = false;
                    }
                }
                catch
                {

                }
            }
        }

        public static DateTime? FromSqlFormatToDateTime(this string value)
        {
            try
            {
                if (!string.IsNullOrEmpty(value))
                {
                    // Expects year, month and day separated by hyphens. Input that does not split
                    // into three integers, or an impossible value such as month 13 that makes the
                    // constructor throw, gives null.
                    var tmp = value.Split('-');
                    if (tmp.Length == 3 && int.TryParse(tmp[0], out int y) && int.TryParse(tmp[1], out int m) && int.TryParse(tmp[2], out int d))
                    {
                        return new DateTime(y, m, d);
                    }
                }
                return null;
            }
            catch
            {
                return null;
            }
        }
        public static string ToDateTimeSqlFormat(this DateTime value)
        {
            // Writes a four-digit year and two-digit month and day, dropping the time of day, so a
            // round trip through FromSqlFormatToDateTime loses the time.
            return $"{value.Year:0000}-{value.Month:00}-{value.Day:00}";
        }

        public static EnumEventId GetEventType(LibID4Header header)
        {
            if (header != null)
            {
                // Takes the run structure stored under IDX_RUNT_EVENT and reads byte 4, the same
                // value as _STRUCT_HEADER_LENGHT, as the event id.
                if (header.CurrentRunStructures != null
                    && header.CurrentRunStructures.Count > 0
                    && header.CurrentRunStructures.TryGetValue(APIHelper.IDX_RUNT_EVENT, out byte[] bytes))
                {
                    // Enum.ToObject accepts numbers with no named member, so such a byte still
                    // comes back as that number cast to EnumEventId rather than Unknown.
                    var result = Enum.ToObject(typeof(EnumEventId), bytes[4]);
                    if (result != null)
                    {
                        return (EnumEventId)result;
                    }
                }
            }
            return EnumEventId.Unknown;
        }
    }
}
