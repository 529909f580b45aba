using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Serialization;

namespace ZalriLia.Lib.Models.MasterData
{
    /// <summary>
    /// Used to drive the generation of dynamic devices class, used to create device structure from a Configuration template ( Master protocol )
    /// Eg : LibDeviceSprinkler 
    /// </summary>
    public abstract class LibDynamicStructure : LibF2xp, IDynamicStructure
    {
        /// <summary>
        ///     Used to identify an unknow combination of Hardware-platform-firmware, used in the static class : DefaultStructures
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        public const string _UNKOWN_KEY = "H0-P0-F0";

        /// <summary>
        /// Default tag, used for inner logic code
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        public object Tag { get; set; }

        /// <summary>
        /// Default ToString
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Only the object index, device index and structure version appear here; buffer
            // contents and Key are left out.
            return $"ServerObj {Obj}, Index {Idx}, Version {StructVersion}";
        }
        /// <summary>
        /// Get the Crc
        /// </summary>
        /// <returns></returns>
        public ushort GetCrcCheckSum()
        {
            // Zero doubles as the result for a null or empty buffer and for any failure in the
            // checksum computation, so callers cannot tell those cases apart from a real zero CRC.
            ushort checksum = 0;
            try
            {
                if (Buffer != null && Buffer.Length > 0)
                {
                    // Kermit mode of CRC-16/CCITT; the device side must use the same variant or
                    // every buffer will fail to match.
                    Crc16Ccitt cs = new Crc16Ccitt(Crc16Mode.CcittKermit);
                    checksum = cs.ComputeChecksum(Buffer);
                }
            }
            catch
            {
                checksum = 0;
            }

            return checksum;
        }

        /// <summary>
        /// Path   Device Id
        /// </summary>
        public byte? ClientId { get; set; }

        /// <summary>
        /// DeviceModel
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        public EnumDefaultFirmwares DeviceModel { get; set; }

        /// <summary>
        /// Device serial number
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        public string Serial { get; set; }

        /// <summary>
        /// MQTT TOPICS
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        public LibMqttTopic MqttTopic { get; set; }

        /// <summary>
        /// Current Buffer Index used to compose a dynamic device data type.
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        protected int CurrentIndex { get; set; }

        /// <summary>
        /// Dynamic Data
        /// </summary>
        public IReadOnlyDictionary<string, LibDataType> DataStruct
        {
            get
            {
                // A new read-only wrapper is built on every access; it still reflects later
                // changes to Fields because it wraps rather than copies.
                return new ReadOnlyDictionary<string, LibDataType>(Fields);
            }
        }

        /// <summary>
        /// Create a Payload from DataTypes values, used by Serial/File
        /// </summary>
        public void CreatePayloadFromValues()
        {
            var bufferList = new List<byte>();
            // Walks _DataTypes in ascending key order, so the payload follows buffer offsets, not
            // the order fields were added.
            foreach (var _dataType in _DataTypes)
            {
                // A field with no value yet is padded with ValueSize zero bytes so later fields
                // keep their offsets.
                if (null == _dataType.Value.Value || _dataType.Value.Value.Length == 0)
                    bufferList.AddRange(new byte[_dataType.Value.ValueSize]);
                else
                    bufferList.AddRange(_dataType.Value.Value);
            }
            // Replaces the buffer outright; Size is not updated here, so the two can differ if
            // stored values are longer or shorter than ValueSize.
            Buffer = bufferList.ToArray();

        }

        /// <summary>
        /// Language Id
        /// </summary>
        public byte? LanguageId { get; set; }

        /// <summary>
        ///  Dynamic Data Types
        /// </summary>
        public LibDataType[] DataTypes
        {
            get
            {
                return new List<LibDataType>(_DataTypes.Values).ToArray();
            }
            set
            {
                // Assigning DataTypes rebuilds the whole layout from scratch: all offsets restart
                // at zero before the items are re-added.
                _DataTypes = new SortedList<int, LibDataType>();
                Fields = new Dictionary<string, LibDataType>();
                Size = 0;
                CurrentIndex = 0;
                _bufferIndex = 0;
                if (value != null)
                    foreach (var item in value)
                        AddDataType(item, item.AllowedValuesList, true, LanguageId);

            }
        }

        /// <summary>
        /// Add Range Data Type
        /// </summary>
        /// <param name="dataTypes"></param>
        public virtual void AddRangeDataType(LibDataType[] dataTypes)
        {
            foreach (var item in dataTypes)
            {
                if (item.ValueDataType != EnumDataTypes.Dummy)
                {
                    // A duplicate name throws here, unlike AddDataType(IDataType,...), which
                    // silently ignores duplicates.
                    if (!Fields.ContainsKey(item.Name))
                    {
                        // CurrentIndex is the byte offset of this field; e.g. sizes 2, 1, 4 give
                        // keys 0, 2, 3 and a final CurrentIndex of 7.
                        _DataTypes.Add(CurrentIndex, item);
                        CurrentIndex += item.ValueSize;
                        Fields.Add(item.Name, item);
                    }
                    else
                    {
                        throw new Exception(string.Format("DataType Name cannot be duplicated: {0}, {1} ", item.Index, item.Name));
                    }

                }
                else
                {
                    // Dummy (padding) entries get a unique generated name so they never collide in
                    // Fields and are not looked up by name.
                    item.Name = "_dummy_" + System.Guid.NewGuid().ToString();
                    item.Index = CurrentIndex;
                    _DataTypes.Add(CurrentIndex, item);
                    CurrentIndex += item.ValueSize;
                    Fields.Add(item.Name, item);
                }
                Size += item.ValueSize;

                // The buffer is reallocated after every item, so any bytes already in it are
                // discarded and it ends up all zeros of length Size.
                Buffer = new byte[Size];
            }
        }

        /// <summary>
        /// Add a Data Type to the Collection
        /// </summary>
        /// <param name="dataType"></param>
        /// <param name="allowedData"></param>
        public virtual void AddDataType(IDataType dataType, LibBaseValuesCollection allowedData = null, bool AutoIndex = true, byte? languageId = 0)
        {

            try
            {
                // A global current language, when set, takes precedence over the languageId
                // argument.
                if (APIHelper.CurrentLanguage.HasValue)
                    languageId = APIHelper.CurrentLanguage;
                LibDataType dt = new LibDataType();
                dt.Parent = this;
                // The caller's object is cloned into a new LibDataType owned by this structure;
                // later changes to the argument do not reach the stored field.
                APIHelper.CloneFrom(dt, dataType);
                if (dataType is LibDataType)
                    dt.HistoryData = ((LibDataType)dataType).HistoryData;
                if (AutoIndex)
                {
                    // BufferIndex and Index both become the running byte offset; e.g. after fields
                    // of size 2 and 1, the next field starts at 3.
                    dt.BufferIndex = _bufferIndex;
                    // The offset advances even if the field is rejected below as a duplicate,
                    // leaving a gap of that size in the layout.
                    _bufferIndex += dataType.ValueSize;
                    dt.SetIndex(CurrentIndex);
                    CurrentIndex = _bufferIndex;
                }
                if (allowedData != null)
                    dt.SetAllowedData(allowedData);
                if (dt.ValueDataType != EnumDataTypes.Dummy)
                {
                    LibUnitOfMeasure uOfM = new LibUnitOfMeasure();
                    // The unit of measure is always cloned into a fresh instance, even when the
                    // source has none, so dt.UnitOfMeasure is never null afterwards.
                    APIHelper.CloneFrom(uOfM, dataType.UnitOfMeasure);
                    if (dataType.UnitOfMeasure != null)
                        uOfM.SetTranslation(dataType.UnitOfMeasure.Translations);
                    dt.UnitOfMeasure = uOfM;
                    // A second field at an existing offset is silently dropped and Size is not
                    // grown.
                    if (!_DataTypes.ContainsKey(dt.Index))
                    {
                        _DataTypes.Add(dt.Index, dt);
                        dt.SetTranslation(dataType.Translations, languageId);
                        // A duplicate name returns without growing Size, but the field has already
                        // been inserted into _DataTypes at its offset.
                        if (!Fields.ContainsKey(dt.Name))
                            Fields.Add(dt.Name, dt);
                        else
                            return;
                    }
                    else
                        return;

                }
                else
                {
                    dt.Name = "_dummy_" + System.Guid.NewGuid().ToString();
                    // Dummies use the indexer, so a dummy at an existing offset replaces the entry
                    // there instead of throwing.
                    _DataTypes[dt.Index] = dt;
                    Fields.Add(dt.Name, dt);
                }

                Size += dt.ValueSize;
                // Reallocated on every add, so any previously written values in the buffer are
                // lost; values must be set after the layout is complete.
                Buffer = new byte[Size];
            }
            catch (Exception e)
            {
                // Any inner failure is rethrown as a plain Exception with only the message text;
                // the original exception type and stack trace are not kept.
                throw new Exception("AddDataType error " + e.Message);
            }

        }
        /// <summary>
        /// Set Data Value
        /// </summary>
        /// <param name="name"></param>
        /// <param name="value"></param>
        /// <param name="forceChange"></param>
        /// <returns></returns>
        public virtual bool SetDataValue(string name, byte value, bool forceChange = false)
        {
            return SetDataValue(name, new byte[] { value }, forceChange);
        }
        /// <summary>
        /// Set Data Value
        /// </summary>
        /// <param name="name"></param>
        /// <param name="value"></param>
        /// <param name="forceChange"></param>
        /// <returns></returns>

        public virtual bool SetDataValue(string name, byte[] value, bool forceChange = false)
        {
            try
            {
                var isChanged = false;
                // An unknown name returns false without touching the buffer.
                var dt = GetDataType(name);
                if (dt == null)
                    return false;
                // The field's own value is set before the size check, so an oversized value can
                // update the field while the buffer stays unchanged and false is returned.
                dt.SetValue(value, forceChange);
                var startIndex = dt.BufferIndex;
                if (Buffer != null && Buffer.Length > 0 &&
                   value.Length <= dt.ValueSize)
                {
                    // Copies at most ValueSize bytes; a shorter value overwrites only its leading
                    // bytes and leaves the rest of the slot as it was.
                    var bufferCount = dt.ValueSize;
                    if (value.Length < dt.ValueSize)
                        bufferCount = value.Length;
                    Array.Copy(value, 0, Buffer, startIndex, bufferCount);
                    isChanged = true;
                    //Inform that a propery has changed, used by binding
                    if (dt.Parent != null)
                        dt.Parent.Tag = new object();
                }
                return isChanged;
            }
            catch
            {
                // Any failure, including a null value or an out-of-range BufferIndex, is reported
                // only as false.
                return false;
            }

        }

        /// <summary>
        /// Add a Range of Data Types, overwrite a collection
        /// </summary>
        /// <param name="dataTypes"></param>
        public virtual int AddDataType(IDataType[] dataTypes)
        {
            // Replaces the whole layout; the items keep their own Index values as keys, and a
            // duplicate Index throws from SortedList.Add. Named items are found by name.
            Buffer = new byte[0];
            Size = 0;
            CurrentIndex = 0;
            _DataTypes = new SortedList<int, LibDataType>();
            Fields = new Dictionary<string, LibDataType>();
            foreach (IDataType item in dataTypes)
            {
                LibDataType newDataType = new LibDataType();
                APIHelper.CloneFrom(newDataType, item);
                _DataTypes.Add(item.Index, newDataType);
                if (newDataType.Name != null)
                    Fields[newDataType.Name] = newDataType;
                Size += item.ValueSize;
            }

            // Always returns 0, since CurrentIndex is reset above and never advanced.
            return CurrentIndex;
        }
        /// <summary>
        /// Get a data value
        /// </summary>
        /// <param name="dataName"></param>
        /// <returns></returns>
        public virtual dynamic GetValue(string dataName)
        {

            // An unknown name yields null rather than throwing.
            if (DataStruct.ContainsKey(dataName))
                return DataStruct[dataName].GetValue();
            else
                return null;
        }

        /// <summary>
        /// Obtain a value using a Type 
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="dataName"></param>
        /// <returns></returns>
        public virtual T GetValue<T>(string dataName)
        {
            // An unknown name yields default(T), which for value types cannot be told apart from a
            // real zero value.
            if (DataStruct.ContainsKey(dataName))
                return DataStruct[dataName].GetValue<T>();
            else
                return default(T);
        }

        /// <summary>
        /// Get a Data Type
        /// </summary>
        /// <param name="dataName"></param>
        /// <returns></returns>
        public LibDataType GetDataType(string dataName)
        {
            if (DataStruct.ContainsKey(dataName))
            {
                return DataStruct[dataName];
            }
            else
                return null;
        }
        /// <summary>
        /// Get a structure value
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="dataName"></param>
        /// <returns></returns>
        public T GetStructureValue<T>(string dataName)
        {
            if (DataStruct.ContainsKey(dataName))
            {
                return APIHelper.GetStructureValue<T>(DataStruct[dataName]);
            }
            return default(T);
        }
        /// <summary>
        /// AddDatatype obj IDYNamic
        /// </summary>
        /// <param name="dataType"></param>
        /// <param name="allowedData"></param>
        void IDynamicStructure.AddDataType(IDataType dataType, IValuesCollection allowedData)
        {
            // When allowed values are given, they are cloned into a new LibDataCollection before
            // being applied to the field.
            LibBaseValuesCollection allowedDataCollection = new LibDataCollection();
            if (allowedData != null)
            {
                APIHelper.CloneFrom(allowedDataCollection, allowedData);
                AddDataType(dataType, allowedDataCollection);
            }
            else
                AddDataType(dataType, null);
        }

        /// <summary>
        /// Buffer Index
        /// </summary>
        private int _bufferIndex;
        /// <summary>
        /// Index collection
        /// </summary>
        private SortedList<int, LibDataType> _DataTypes = new SortedList<int, LibDataType>();

        /// <summary>
        /// Used to find a Data type
        /// </summary>
        protected Dictionary<string, LibDataType> Fields = new Dictionary<string, LibDataType>();

        /// <summary>
        /// Default Constructor
        /// </summary>
        public LibDynamicStructure()
        {
            // Starts with an empty buffer and size zero; fields are then added through AddDataType
            // or DataTypes.
            MqttTopic = new LibMqttTopic();
            Buffer = new byte[0];
            Size = 0;
            CurrentIndex = 0;
        }
        /// <summary>
        /// Device Buffer to be sent/received
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        public byte[] Buffer { get; set; }

        /// <summary>
        /// Firmware version
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        public byte Firmware { get; set; }
        /// <summary>
        /// Hardware version
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        public byte Hardware { get; set; }
        /// <summary>
        /// Build Version
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        public byte Build { get; set; }
        /// <summary>
        /// Firmware Platform
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        public byte Platform { get; set; }

        /// <summary>
        /// Internal use
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        public bool IsDefault { get; set; }

        /// <summary>
        /// Key used to find a structure
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        public string Key
        {
            get
            {
                // The default key leaves out Build and matches the H0-P0-F0 pattern of
                // _UNKOWN_KEY; e.g. Hardware 1, Platform 85, Firmware 2 gives "H1-P85-F2". The
                // non-default key adds B and uses a lowercase f.
                if (IsDefault)
                    return string.Format("H{0}-P{1}-F{2}", Hardware, Platform, Firmware);
                else
                    return string.Format("H{0}-B{1}-P{2}-f{3}", Hardware, Build, Platform, Firmware);
            }
        }

        /// <summary>
        /// Size of the buffer
        /// </summary>
        public int Size { get; set; }

        /// <summary>
        /// Interface IMqttTopic
        /// </summary>
        IMqttTopic IDynamicStructure.MqttTopic
        {
            get
            {
                return MqttTopic;
            }
        }

        /// <summary>
        /// Interface  DataTypes
        /// </summary>
        IEnumerable<IDataType> IDynamicStructure.DataTypes
        {
            get
            {
                return DataTypes;
            }
        }

        /// <summary>
        /// Dynamic Object Index
        /// </summary>
        public byte Obj { get; set; }
        /// <summary>
        /// Dynamic Device Index, store the serie
        /// </summary>
        public byte Idx { get; set; }

        /// <summary>
        /// Structure version
        /// </summary>
        public byte StructVersion { get; set; }

        /// <summary>
        /// Composed topic
        /// </summary>
        /// <returns></returns>
        public virtual String GetTopic()
        {
            // e.g. ServiceFormat "NORROVAN" and Serial "123" give "NORROVAN/123"; a null Serial leaves a
            // trailing slash.
            return MqttTopic.ServiceFormat + "/" + Serial;
        }

        /// <summary>
        /// Create Buffer based on DataTypes, used in Write operations
        /// </summary>
        public void Flush()
        {
            var buffer = new List<byte>();
            foreach (LibDataType dataType in DataTypes)
            {
                // The stored values are concatenated as they are; a field with no value yet is
                // padded with ValueSize zero bytes, as in CreatePayloadFromValues.
                buffer.AddRange(dataType.Value ?? new byte[dataType.ValueSize]);
            }
            this.Buffer = buffer.ToArray();
        }

        /// <summary>
        /// Set Default values
        /// </summary>
        public virtual void SetDefaultdata()
        {
            // Resets every byte to zero but leaves the field values untouched.
            Buffer = new byte[Size];
        }

        /// <summary>
        /// IDynamic -- Set Default Values
        /// </summary>
        void IDynamicStructure.SetDefaultData()
        {
            SetDefaultdata();
            return;

        }
    }
}
