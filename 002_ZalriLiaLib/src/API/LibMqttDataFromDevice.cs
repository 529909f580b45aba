/*
 * Holds a frame received from a device and spreads its bytes over the structure's data types.
 * SetIncomingBuffer stores the payload and calls Translate, which walks DataTypes in order, gives
 * each one the next slice of Buffer and copies the decoded value onto a property of the same name.
 * SetDefaultdata and Init go through the same path with a zeroed buffer of Size bytes.
 * CloneDataStructureFromDevice rebuilds the topic and data types from another structure, keeping
 * translations of one language only. Failures are stored in Error instead of being thrown.
 */
using ZalriLia.Lib.Models.MasterData;
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Xml.Serialization;

namespace ZalriLia.Lib.API
{
    public class LibMqttDataFromDevice : LibDynamicStructure, IMqttDataFromDevice
    {
        /// <summary>
        /// Left out of XML and JSON output. This class only assigns it on failure, so a message
        /// from an earlier call remains after a later success.
        /// </summary>
        [XmlIgnore()]
        [JsonIgnore()]
        public string Error { get; set; }

        public LibMqttDataFromDevice()
        {
            Buffer = new byte[0];
            StructVersion = (byte)Models.DataStructVersion.Ver_11_Uart;
        }

        /// <summary>
        /// Construtor for Device responses
        /// </summary>
        public LibMqttDataFromDevice(EnumMqttRuntimeIdx idx) : this()
        {
            // Runtime responses are addressed by object OBJ_RUNTIME and the given index. The
            // chained default constructor has already set an empty Buffer.
            Obj = (byte)EnumMqttDefaultTopics.OBJ_RUNTIME;
            Idx = (byte)idx;
            StructVersion = (byte)Models.DataStructVersion.Ver_11_Uart;
        }

        /// <summary>
        /// Construtor for Device responses
        /// </summary>
        public LibMqttDataFromDevice(LibMqttTopic topic) 
        {
            MqttTopic = topic;
            Buffer = new byte[0];
        }
        #region Base Commands

        /// <summary>
        /// Set the Payload Bytes and translate it.
        /// </summary>
        public virtual byte? SetIncomingBuffer(byte[] payload)
        {
            // An exception from storing or translating ends up in Error, not with the caller.
            // Every path returns null.
            try
            {
                Buffer = payload;
                Translate();
            }
            catch (Exception e)
            {
                Error = e.Message;
            }
            return null;
        }

        /// <summary>
        /// Initialize with zero buffer and set teh values according to the defaults and after that translate it.
        /// </summary>
        public void Init()
        {
            // Translate reads the same zeroed array that was just assigned, so every field decodes
            // from zeros.
            Buffer = new byte[Size];
            SetIncomingBuffer(Buffer);
        }

        /// <summary>
        /// Set Buffer with default values (have to be OVERRIDE to setup correct Values.
        /// </summary>
        public override void SetDefaultdata()
        {
            // Translate runs over a zeroed buffer of Size bytes first, so fields without a
            // DefaultValue stay zero.
            SetIncomingBuffer(new byte[Size]);

            foreach (LibDataType type in DataTypes)
            {
                type.ParentObjType = (EnumMqttDefaultTopics)Obj;

                if (type.DefaultValue != null)
                {
                    if (type.DataType != typeof(int))
                    {

                        if (type.ValueDataType == EnumDataTypes.Byte)
                        {
                            var val = (byte)type.DefaultValue.Value;
                            SetDataValue(type.Name, val);
                        }
                        else
                        {
                            // Converts to the field's CLR type, and dynamic dispatch then picks
                            // the matching BitConverter.GetBytes overload. For example, a UInt16
                            // default of 500 gives 2 bytes. A type with no such overload fails at
                            // runtime.
                            var data = Convert.ChangeType(type.DefaultValue.Value, type.DataType);
                            var res = System.BitConverter.GetBytes((dynamic)data);

                            SetDataValue(type.Name, res);
                        }

                    }
                    else
                    {
                        var res = System.BitConverter.GetBytes(type.DefaultValue.Value);
                        SetDataValue(type.Name, res);
                    }

                }
            }
        }
        #endregion

        public void CloneDataStructureFromDevice(IDynamicStructure source, byte? languageId = null)
        {
            // A set global language replaces the languageId argument, even one passed in
            // explicitly.
            if (APIHelper.CurrentLanguage != null)
            {
                languageId = APIHelper.CurrentLanguage;
            }

            if (source == null) return;

            // The topic and data types are replaced, not merged.
            MqttTopic = new LibMqttTopic();
            DataTypes = new LibDataType[0];

            if (source.MqttTopic != null)
            {
                APIHelper.CloneFrom(MqttTopic, source.MqttTopic);
            }

            foreach (IDataType type in source.DataTypes)
            {
                LibDataCollection dc = null;
                if (type.AllowedValuesList != null)
                {
                    dc = new LibDataCollection();

                    foreach (LibDataValue val in type.AllowedValuesList)
                    {
                        LibDataValue newVal = new LibDataValue();
                        APIHelper.CloneFrom(newVal, val);
                        newVal.Name = val.Name;
                        // Given a language, only that language's translations are copied, as new
                        // LibTranslation objects. A value without translations gets an empty
                        // array.
                        if (languageId != null)
                        {
                            Models.Translations.LibTranslation[] newTranslations = new Models.Translations.LibTranslation[0];
                            if (val.Translations != null)
                            {
                                newTranslations = val.Translations.Where(x => x.TranslationId == languageId)
                                    .Select((x) => new Models.Translations.LibTranslation(x)).ToArray();
                            }
                            newVal.Translations = newTranslations;
                        }
                        dc.Add(newVal);
                    }
                }

                AddDataType(type, dc, false, languageId);
            }
            APIHelper.CloneFrom(this, source);
        }
        #region protected functions


        /// <summary>
        /// Translate the Buffer Streams to the DataTypes.
        /// </summary>
        protected virtual void Translate()
        {
            try
            {
                // Offsets follow declaration order. With sizes 1 and 6 and a 7-byte buffer, the
                // fields get BufferIndex 0 and 1.
                int idx = 0;
                foreach (LibDataType type in DataTypes)
                {
                    type.BufferIndex = idx;

                    // The check uses the declared ValueSize. Decoding stops at the first field
                    // that would overrun, and the fields after it keep their previous values.
                    if (idx + type.ValueSize > Buffer.Length)
                    {
                        Error = "Buffer is too short.";
                        break;
                    }

                    int size = type.ValueSize;

                    // for the Payload
                    if(type.ValueDataType == EnumDataTypes.PayloadToString)
                    {
                        // A PayloadToString field takes all the bytes that remain. At index 3 of a
                        // 10-byte buffer it gets 7 bytes, and the loop ends after it.
                        size = Buffer.Length - idx ;
                    }

                    byte[] val = new byte[size];
                    System.Buffer.BlockCopy(Buffer, idx, val, 0, size);
                    type.Value = val;

                    idx += type.ValueSize;

                    // The value is copied only when the public property is writable and its type
                    // equals DataType. Otherwise only type.Value changes.
                    var prop = this.GetType().GetProperty(type.Name);
                    if (prop != null && prop.CanWrite && prop.PropertyType == type.DataType)
                    {
                        prop.SetValue(this, type.GetValue(), null);
                    }
                    if (type.ValueDataType == EnumDataTypes.PayloadToString)
                    {
                        break;
                    }
                }
            }
            catch (Exception e)
            {
                Error = e.Message;
            }
        }
        #endregion
    }
}
