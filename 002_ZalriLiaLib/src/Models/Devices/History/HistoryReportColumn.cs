namespace ZalriLia.Lib.Models.Devices.History
{
    using MasterData;
    using Newtonsoft.Json;
    using System.Xml.Serialization;

    /// <summary>
    /// Event param in String
    /// </summary>
    public class HistoryColumn
    {
        public override string ToString()
        {
            // Renders as "name":"value" with the name lowercased; quotes inside Value are not
            // escaped, so the text is not always valid JSON.
            return $"\"{this.Name?.ToLower()}\":\"{this.Value}\"";
        }

        public HistoryColumn() { }

        public HistoryColumn(LibDataType dataType, byte firmware, string groupName)
        {
            // A null dataType leaves every member unset.
            if (dataType != null)
            {
                this.GroupName = groupName;
                // check fw
                this.Caption = dataType.GetCurrentTranslation(firmware)?.TranslationText;
                // The unit is set only when at least one translation exists, and then the first
                // translation is always used, whatever the language.
                if (dataType.UnitOfMeasure != null && dataType.UnitOfMeasure.Translations != null && dataType.UnitOfMeasure.Translations.Length > 0)
                {
                    this.UM = dataType.UnitOfMeasure?.Translations[0].TranslationText;
                }
                this.DataType = dataType;
                // Caption, Name and Type are copied from dataType; Value is never set here and
                // stays null until assigned.
                this.Type = dataType.ParameterType;
                this.Name = dataType.Name;

            }
        }

        /// <summary>
        /// Param name
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Type class
        /// </summary>
        [JsonIgnore]
        [XmlIgnore]
        public LibDataType DataType { get; set; }

        /// <summary>
        /// Group as type
        /// </summary>
        [JsonIgnore]
        [XmlIgnore]
        public EnumDataTypes Type { get; set; }

        /// <summary>
        /// Group name for sort
        /// </summary>
        [JsonIgnore]
        [XmlIgnore]
        public string GroupName { get; set; }

        public string Group { get; set; }

        /// <summary>
        /// Param caption
        /// </summary>
        public string Caption { get; set; }

        /// <summary>
        /// Measure UM
        /// </summary>
        [JsonIgnore]
        [XmlIgnore]
        public string UM { get; set; }

        /// <summary>
        /// Param value as text
        /// </summary>
        [JsonIgnore]
        [XmlIgnore]
        public string Value { get; set; }
    }

    /// <summary>
    /// Event with String value
    /// </summary>
    public class HistoryReportColumn
    {
        /// <summary>
        /// Param as text
        /// </summary>
        public string Value { get; set; }
    }
}
