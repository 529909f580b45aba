/*
 * View model for a text device setting whose maximum length comes from the data type's value size.
 */
using ZalriLia.Lib;
using ZalriLia.Lib.API;
using ZalriLia.Lib.Models.MasterData;

namespace ZalriLia.App.ViewModels.Devices.Settings
{
    public class StringViewModel : AbBaseInputModel<string>
    {
        public StringViewModel(LibDataType dataType, EnumMqttDefaultTopics obj, byte firmware, LibMqttDataFromDevice structure) : base(dataType, obj, firmware, structure, false) { }
        /// <summary>
        /// Zero when DataType is null.
        /// </summary>
        public int Lenght => DataType != null ? DataType.ValueSize : default(int);
    }
}
