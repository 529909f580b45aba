/*
 * Represents one allowed value of a data type: a name, raw value bytes, an optional device state,
 * an image name and translations. Conversion settings come through IConvertData from the owning
 * ValuesCollection, with neutral fallbacks when no collection is set. The alert flag is a bool
 * here, and IBaseDataType exposes it as bytes.
 */
namespace ZalriLia.Lib.Models.MasterData
{
    using Newtonsoft.Json;
    using Translations;
    using System;
    using System.Collections.Generic;
    using System.Xml.Serialization;

    public class LibDataValue : IDataValue, IF2xp, IBaseDataType, IConvertData
    {
        /// <summary>
        /// Returns null when the first translation has no text, and returns Name only when there
        /// are none.
        /// </summary>
        public override string ToString()
        {
            return (Translations != null && Translations.Length > 0) ? Translations[0].TranslationText : Name;
        }

        /// <summary>
        /// This is the source of the conversion settings read through IConvertData.
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        public LibBaseValuesCollection ValuesCollection { get; set; }

        /// <summary>
        /// Starts with an empty array, not null, so translation loops work at once.
        /// </summary>
        public LibDataValue() { Translations = new Translations.LibTranslation[0]; }
        /// <summary>
        /// SendAlert becomes true only for a one-byte array holding 1, so {1} gives true and {1,0}
        /// gives false. Translations are copied only when a language is given, keeping entries
        /// whose id is 255 or that language. Without one, Translations stays null.
        /// </summary>
        public LibDataValue(IDataValue other, byte? language = null)
        {
            Name = other.Name;
            Value = other.Value;
            Index = other.Index;
            SendAlert = (other.SendAlert != null && other.SendAlert.Length == 1 && other.SendAlert[0] == 1);
            State = other.State;
            if (other.Translations != null && language != null)
            {
                List<Translations.LibTranslation> trans = new List<Translations.LibTranslation>();
                foreach (var putTrans in other.Translations)
                {
                    if (putTrans.TranslationId == 255 || putTrans.TranslationId == language.Value)
                        trans.Add(new Translations.LibTranslation(putTrans));
                }
                this.Translations = trans.ToArray();
            }
        }
        /// <summary>
        /// Each given translation keeps its own text, tooltip and firmware but takes this value's
        /// name and the single translationId. A null array gives an empty one.
        /// </summary>
        public LibDataValue(
          string name,
          object value,
          Translations.TranslationData[] translations,
          byte translationId = 0,
          EnumDeviceStatus? state = default(EnumDeviceStatus?),
          string imageName = null)
        {
            Name = name;
            Value = value != null ? APIHelper.GetBytes(value) : null;
            State = state;
            ImageName = imageName;

            Translations = new Translations.LibTranslation[0];
            if (translations != null)
            {
                Translations = new Translations.LibTranslation[translations.Length];
                int i = 0;
                foreach (var translation in translations)
                {
                    Translations[i++] = new Translations.LibTranslation()
                    {
                        Name = name,
                        ToolTip = translation.ToolTip,
                        TranslationId = translationId,
                        TranslationText = translation.TranslationText,
                        Firmware = translation.Firmware
                    };
                }
            }
        }
        /// <summary>
        /// The single translation uses Firmware 255, so GetCurrentTranslation falls back to it when
        /// no firmware matches.
        /// </summary>
        public LibDataValue(
            string name,
            object value,
            string translation,
            string toolTip = null,
            byte translationId = 0,
            EnumDeviceStatus? state = default(EnumDeviceStatus?),
            string imageName = null)
        {
            Name = name;
            Value = value != null ? APIHelper.GetBytes(value) : null;
            State = state;
            ImageName = imageName;

            Translations = new[] { new Translations.LibTranslation()
            {
                Name = name,
                ToolTip = toolTip,
                TranslationId = translationId,
                TranslationText = translation,
                Firmware = 255,
            } };
        }
        public int Index { get; set; }
        public object DataValue { get { return GetValue(); } }
        public bool SendAlert { get; set; }
        public void SetAlert(bool alert)
        {
            SendAlert = alert;
        }
        public string Name { get; set; }
        public EnumDeviceStatus? State { get; set; }
        public byte[] Value { get; set; }
        [JsonIgnore]
        [XmlIgnore]
        public Guid F2XpOid { get; set; }
        public Translations.LibTranslation[] Translations { get; set; }

        /// <summary>
        /// Switches is reported as Boolean, and the type is Unknown when there is no collection.
        /// </summary>
        EnumDataTypes IConvertData.ParameterType => ValuesCollection != null ?
                                                ((IConvertData)ValuesCollection).ParameterType == EnumDataTypes.Switches ? EnumDataTypes.Boolean :
                                                        ((IConvertData)ValuesCollection).ParameterType : EnumDataTypes.Unknown;
        /// <summary>
        /// Switches is stored as Byte, and the type is Unknown when there is no collection.
        /// </summary>
        EnumDataTypes IConvertData.ValueDataType => ValuesCollection != null ?
                                                ((IConvertData)ValuesCollection).ValueDataType == EnumDataTypes.Switches ? EnumDataTypes.Byte :
                                                        ((IConvertData)ValuesCollection).ValueDataType : EnumDataTypes.Unknown;
        IEnumerable<ITranslation> IBaseDataType.Translations
        {
            get
            {
                if (Translations != null)
                {
                    foreach (var translation in Translations)
                        yield return translation;
                }
            }
        }
        /// <summary>
        /// A rate of 1 leaves the value unchanged when no collection supplies one.
        /// </summary>
        double IConvertData.ConvertionRate => ValuesCollection != null ? ((IConvertData)ValuesCollection).ConvertionRate : 1;
        /// <summary>
        /// With no collection the offset falls back to 0, as the rate falls back to 1: neither
        /// changes the value.
        /// </summary>
        short IConvertData.OffSet => ValuesCollection != null ? ((IConvertData)ValuesCollection).OffSet : (short)0;
        /// <summary>
        /// Fixed for this type, whatever the collection says.
        /// </summary>
        EnumByteOrderType IBaseDataType.OrderType => EnumByteOrderType.Motorola;
        /// <summary>
        /// Re-encodes the decoded value into bytes through APIHelper.GetBytes.
        /// </summary>
        byte[] IDataValue.DataValue { get { return DataValue != null ? APIHelper.GetBytes(DataValue) : null; } }
        /// <summary>
        /// Exposes the bool flag in the byte form that LibDataType uses.
        /// </summary>
        byte[] IBaseDataType.SendAlert { get { return APIHelper.GetBytes(SendAlert); } }

        public string ImageName { get; set; }

        public dynamic GetValue()
        {
            return APIHelper.DataGetValue(this, nameof(this.Value));
        }
        public T GetValue<T>()
        {
            return APIHelper.DataGetValue<T>(this);
        }

        /// <summary>
        /// Replaces all translations with clones and applies no language filter.
        /// </summary>
        public void SetTranslation(ITranslation[] translations)
        {
            List<Translations.LibTranslation> newTranslations = new List<Translations.LibTranslation>();
            foreach (var translation in translations)
            {
                var lTranslation = new Translations.LibTranslation();
                APIHelper.CloneAny(lTranslation, translation);
                newTranslations.Add(lTranslation);
            }
            Translations = newTranslations.ToArray();
        }

        /// <summary>
        /// Has no effect; the alert changes only through SetAlert(bool) or the property.
        /// </summary>
        void IBaseDataType.SetAlert<T>(T value)
        {
        }

        /// <summary>
        /// Works like LibDataType's version: first exact firmware match, else the last entry with
        /// Firmware 255, else an empty translation.
        /// </summary>
        public ITranslation GetCurrentTranslation(byte? firmware = null)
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
    }
}
