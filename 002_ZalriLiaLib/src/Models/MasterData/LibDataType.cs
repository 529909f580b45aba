/*
 * Holds one typed value as raw bytes, along with its declared value type, a separate parameter
 * type, its byte size, translations, unit of measure and a collection of allowed values. Bytes
 * come in through SetValue or the Value setter. Both compare APIHelper checksums of the old and
 * new bytes, so notifications fire only when the content differs. Reads go back through
 * APIHelper.DataGetValue with this instance and the Value property name. DataValue is decoded
 * again on every read, so the Value setter raises a change for DataValue too. Allowed values and
 * translations passed in are rebuilt into new library objects rather than kept.
 */
namespace ZalriLia.Lib.Models.MasterData
{
    using Newtonsoft.Json;
    using Translations;
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using System.Xml.Serialization;

    public class LibDataType : ID4BaseModel, IDataType, IF2xp, IBaseDataType, IConvertData
    {
        /// <summary>
        /// Raw value bytes. This stays null until the first SetValue call or Value assignment, and
        /// GetValue decodes from it.
        /// </summary>
        private byte[] _value;
        private Translations.LibTranslation[] _Translations;

        [JsonIgnore]
        [XmlIgnore]
        public EnumMqttDefaultTopics ParentObjType { get; set; }
        /// <summary>
        /// The constructor sets this equal to the value type unless a separate parameterType is
        /// given. ParameterDataType maps it to a CLR type.
        /// </summary>
        public EnumDataTypes ParameterType { get; set; }

        /// <summary>
        /// A size of 1 gives a Byte entry whose size comes from APIHelper.GeBytesSize. Any other
        /// nonzero size gives an ArrayOfBytes entry of that size, so size 4 yields ArrayOfBytes
        /// with ValueSize 4. A GUID name keeps every chunk distinct.
        /// </summary>
        public static LibDataType GetEmptyChunk(int size = 1)
        {
            if (size == 0) throw new Exception("Size cannot be 0");

            if (size == 1) return new LibDataType(Guid.NewGuid().ToString(), EnumDataTypes.Byte);
            return new LibDataType(Guid.NewGuid().ToString(), EnumDataTypes.ArrayOfBytes, size);
        }

        /// <summary>
        /// The size passes straight through as ValueSize, and the random suffix keeps dummy names
        /// from colliding.
        /// </summary>
        public static LibDataType GetDummy(int size = 1)
        {
            return new LibDataType($"Dummy_{Guid.NewGuid()}", EnumDataTypes.Dummy, size);
        }

        /// <summary>
        /// Falls back to Name only when there are no translations at all. An object built with the
        /// name-only constructor has one translation whose text is null, so this returns null for
        /// it.
        /// </summary>
        public override string ToString()
        {
            return (Translations != null && Translations.Length > 0) ? Translations[0].TranslationText : Name;
        }

        /// <summary>
        /// Starts as an empty array so that length checks work before SetAlert is called.
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        public byte[] SendAlert { get; set; } = new byte[0];
        public double ConvertionRate { get; set; } = 1;

        /// <summary>
        /// Leaves Translations null, ValueSize 0 and the allowed-values list without a
        /// back-reference to this type.
        /// </summary>
        public LibDataType()
        {
            this.AllowedValuesList = new LibDataCollection();
        }
        public LibDataType(
            string name,
            EnumDataTypes dataType = EnumDataTypes.Byte,
            int? size = default(int?),
            string translation = null,
            byte translationId = 0,
            string unitMeasure = null,
            EnumDataTypes? parameterType = default(EnumDataTypes?))
        {
            Name = name;
            ValueDataType = dataType;
            ParameterType = dataType;
            if (parameterType != null)
                ParameterType = parameterType.Value;
            // When no size is passed, the byte size is derived from the data type through
            // APIHelper.GeBytesSize.
            ValueSize = size.HasValue ? size.Value : APIHelper.GeBytesSize(dataType);
            // A single translation with Firmware 255 acts as the fallback entry that
            // GetCurrentTranslation picks when no firmware matches.
            Translations = new[] { new Translations.LibTranslation()
            {
                Name = name,
                TranslationId = translationId,
                TranslationText = translation,
                Firmware = 255
            } };
            if (unitMeasure != null)
                UnitOfMeasure = new LibUnitOfMeasure(unitMeasure, unitMeasure);
            // The back-reference lets the collection reach the type that owns it.
            AllowedValuesList = new LibDataCollection() { DataType = this };
        }


        [XmlIgnore]
        [JsonIgnore]
        public LibDynamicStructure Parent { get; internal set; }

        /// <summary>
        /// Stores the alert as bytes through APIHelper.GetBytes, so any value type can be given.
        /// </summary>
        public void SetAlert<T>(T value)
        {
            SendAlert = APIHelper.GetBytes(value);
        }

        /// <summary>
        /// Null or empty input is ignored entirely, even when forceChange is true. The first
        /// assignment stores the bytes silently. Later ones raise ValueChanged only when the
        /// checksums differ, and the event's sender is the decoded value, not this object.
        /// forceChange raises PropertyChanged for Value whether or not the bytes changed. Unlike
        /// the Value setter, this method raises nothing for DataValue.
        /// </summary>
        public void SetValue(byte[] value, bool forceChange = false)
        {
            if (value != null && value.Length > 0)
            {
                if (_value != null)
                {
                    string newValue = APIHelper.GetCheckSum(value);
                    string currVAlue = APIHelper.GetCheckSum(_value);
                    if (newValue != currVAlue)
                    {
                        _value = value;
                        // Decoding happens after _value is replaced, so the event carries the new
                        // value.
                        var data = APIHelper.DataGetValue(this, nameof(this.Value));
                        ValueChanged?.Invoke(data, new EventArgs());
                    }
                }
                else
                    _value = value;

                if (forceChange)
                    OnPropertyChanged(nameof(this.Value));
            }
        }

        /// <summary>
        /// Types without a case here, such as Dummy, make this return null.
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        public Type DataType
        {
            get
            {
                switch (this.ValueDataType)
                {
                    case EnumDataTypes.ArrayOfBytes:
                        return typeof(byte[]);

                    case EnumDataTypes.Boolean:
                        return typeof(bool);

                    case EnumDataTypes.Byte:
                        return typeof(byte);

                    case EnumDataTypes.Char:
                        return typeof(char);

                    case EnumDataTypes.DateTime:
                        return typeof(DateTime);

                    case EnumDataTypes.Decimal:
                        return typeof(decimal);

                    case EnumDataTypes.Double:
                        return typeof(double);
                    case EnumDataTypes.Int16:
                        return typeof(Int16);

                    case EnumDataTypes.Int32:
                        return typeof(Int32);

                    case EnumDataTypes.Int64:
                        return typeof(Int64);

                    case EnumDataTypes.UInt16:
                        return typeof(UInt16);

                    case EnumDataTypes.UInt32:
                        return typeof(UInt32);

                    case EnumDataTypes.UInt64:
                        return typeof(UInt64);

                    case EnumDataTypes.String:
                        return typeof(string);
                }
                return null;
            }
        }

        /// <summary>
        /// Uses the same mapping as DataType but reads ParameterType, so the two can differ when
        /// the constructor was given a parameterType.
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        public Type ParameterDataType
        {
            get
            {
                switch (this.ParameterType)
                {
                    case EnumDataTypes.ArrayOfBytes:
                        return typeof(byte[]);

                    case EnumDataTypes.Boolean:
                        return typeof(bool);

                    case EnumDataTypes.Byte:
                        return typeof(byte);

                    case EnumDataTypes.Char:
                        return typeof(char);

                    case EnumDataTypes.DateTime:
                        return typeof(DateTime);

                    case EnumDataTypes.Decimal:
                        return typeof(decimal);

                    case EnumDataTypes.Double:
                        return typeof(double);
                    case EnumDataTypes.Int16:
                        return typeof(Int16);

                    case EnumDataTypes.Int32:
                        return typeof(Int32);

                    case EnumDataTypes.Int64:
                        return typeof(Int64);

                    case EnumDataTypes.UInt16:
                        return typeof(UInt16);

                    case EnumDataTypes.UInt32:
                        return typeof(UInt32);

                    case EnumDataTypes.UInt64:
                        return typeof(UInt64);

                    case EnumDataTypes.String:
                        return typeof(string);
                }
                return null;
            }
        }
        [XmlIgnore]
        [JsonIgnore]
        public IDataValue CurrentSetValue { get; set; }
        public void SetIndex(int idx)
        {
            Index = idx;
        }

        public dynamic GetValue()
        {
            return APIHelper.DataGetValue(this, nameof(this.Value));
        }

        /// <summary>
        /// Completes synchronously and returns the same result as GetValue.
        /// </summary>
        public async Task<object> GetValueAsync()
        {
            await Task.CompletedTask;
            return APIHelper.DataGetValue(this, nameof(this.Value));
        }

        /// <summary>
        /// Only SetValue raises this event; assigning Value directly does not.
        /// </summary>
        public event EventHandler ValueChanged;
        public T GetValue<T>()
        {
            return APIHelper.DataGetValue<T>(this);
        }

        /// <summary>
        /// Null input leaves the current list in place. Otherwise the list is replaced by a new one
        /// pointing back to this type, and every entry is rebuilt as a LibDataValue. The byte alert
        /// becomes a bool from its first byte: {1} gives true, {2} gives false, and an empty array
        /// leaves it false.
        /// </summary>
        public void SetAllowedData(LibBaseValuesCollection allowedData)
        {
            if (allowedData != null)
            {
                AllowedValuesList = new LibDataCollection() { DataType = this };
                foreach (IDataValue value in allowedData)
                {
                    LibDataValue newValue = new LibDataValue();
                    APIHelper.CloneFrom(newValue, value);
                    if (value.SendAlert.Length > 0)
                        newValue.SendAlert = value.SendAlert[0] == 1;

                    // Translations are wrapped as new LibTranslation objects, and SetTranslation
                    // clones them again into the value.
                    List<ITranslation> Translations = new List<ITranslation>();
                    if (value.Translations != null)
                    {
                        foreach (ITranslation translation in value.Translations)
                            Translations.Add(new Translations.LibTranslation(translation));
                        newValue.SetTranslation(Translations.ToArray());


                    }
                    AllowedValuesList.Add(newValue);
                }
            }
        }

        public string Name { get; set; }
        public EnumDataTypes ValueDataType { get; set; }

        [XmlIgnore]
        [JsonIgnore]
        public byte[] Value
        {
            get { return _value; }
            // Null and empty arrays both map to an empty checksum, so switching between them
            // raises nothing.
            set
            {
                string cValue = string.Empty;
                if (_value != null && _value.Length > 0)
                    cValue = APIHelper.GetCheckSum(_value);

                string nValue = string.Empty;
                if (value != null && value.Length > 0)
                    nValue = APIHelper.GetCheckSum(value);

                if (cValue != nValue)
                {
                    SetProperty(ref _value, value);
                    // DataValue is decoded from Value, so it has changed too.
                    OnPropertyChanged(nameof(this.DataValue));
                }
            }
        }

        /// <summary>
        /// Raises both notifications without touching the data. This is needed after editing the
        /// array in place: the setter would compute both checksums over the same array and see no
        /// change.
        /// </summary>
        public void ApplyChanges()
        {
            OnPropertyChanged(nameof(this.Value));
            OnPropertyChanged(nameof(this.DataValue));
        }

        /// <summary>
        /// Decoded anew on every read; no value is cached.
        /// </summary>
        public object DataValue { get { return GetValue(); } }
        public int Index { get; set; }
        public int ValueSize { get; set; }
        public LibDataCollection AllowedValuesList { get; set; }
        public LibUnitOfMeasure UnitOfMeasure { get; set; }
        public string ToolTip { get; set; }
        public EnumByteOrderType OrderType { get; set; }

        #region Interfaces

        IUnitOfMeasure IDataType.UnitOfMeasure { get { return this.UnitOfMeasure; } }
        IValuesCollection IDataType.AllowedValuesList { get { return this.AllowedValuesList; } }
        /// <summary>
        /// Unlike the public overload, this version clones the whole collection and does not set
        /// the list's DataType back-reference.
        /// </summary>
        void IDataType.SetAllowedData(IValuesCollection allowedData)
        {
            if (allowedData != null)
            {
                LibDataCollection newlist = new LibDataCollection();
                APIHelper.CloneAny(newlist, allowedData);
                this.AllowedValuesList = newlist;
            }
        }

        public Translations.LibTranslation[] Translations
        {
            get { return _Translations; }
            set { _Translations = value; }
        }

        /// <summary>
        /// Yields nothing when Translations is null, so interface callers never receive null.
        /// </summary>
        IEnumerable<ITranslation> IBaseDataType.Translations
        {
            get
            {
                if (this.Translations == null)
                {
                    foreach (var translation in new Translations.LibTranslation[0])
                        yield return translation;
                }
                else
                {
                    foreach (var translation in this.Translations)
                        yield return translation;
                }
            }
        }
        #endregion

        [XmlIgnore]
        [JsonIgnore]
        public int BufferIndex { get; set; }

        public short OffSet { get; set; }

        public int? MinValue { get; set; }
        public int? MaxValue { get; set; }
        [XmlIgnore]
        [JsonIgnore]
        public int? DefaultValue { get; set; }

        /// <summary>
        /// Replaces the whole array. With languageId set, only translations with that TranslationId
        /// are kept, and the array ends up empty if none match. A null sequence throws when
        /// enumerated.
        /// </summary>
        public void SetTranslation(IEnumerable<ITranslation> translations, byte? languageId = null)
        {
            List<Translations.LibTranslation> newTranslations = new List<Translations.LibTranslation>();
            foreach (var translation in translations)
            {
                if (languageId.HasValue)
                {
                    if (translation.TranslationId != languageId)
                        continue;
                }

                var lTranslation = new Translations.LibTranslation();
                APIHelper.CloneAny(lTranslation, translation);
                newTranslations.Add(lTranslation);
            }
            Translations = newTranslations.ToArray();
        }

        /// <summary>
        /// Returns a copy of the first translation whose Firmware matches. Otherwise it returns a
        /// copy of the last one with Firmware 255, or an empty translation, and never null. For
        /// example, with [255:"A", 3:"B"], firmware 3 gives "B" and firmware 7 gives "A".
        /// </summary>
        public ITranslation GetCurrentTranslation(byte? firmware)
        {
            if (this.Translations != null)
            {
                List<ITranslation> trans = new List<ITranslation>(this.Translations);
                if (trans.Count > 0)
                {
                    Translations.LibTranslation currentTrans = new Translations.LibTranslation();
                    foreach (ITranslation translation in trans)
                    {
                        if (translation.Firmware == firmware)
                            return new Translations.LibTranslation(translation);
                        if (translation.Firmware == 255)
                            currentTrans = new Translations.LibTranslation(translation);
                    }
                    return currentTrans;
                }
            }
            return new Translations.LibTranslation();
        }

        [JsonIgnore]
        [XmlIgnore]
        public bool HistoryData { get; set; }

        /// <summary>
        /// Reads the structure value as a double and looks up the matching allowed entry. Returns
        /// null only when there is no allowed-values list.
        /// </summary>
        public IDataValue GetCurrentDataValue()
        {
            if (AllowedValuesList != null)
                return AllowedValuesList.GetDataByValue(APIHelper.GetStructureValue<double>(this));
            return null;
        }
    }

}
