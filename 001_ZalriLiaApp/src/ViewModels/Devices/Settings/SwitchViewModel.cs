/*
 * View model for an on/off device setting, bound to a bool value through the shared input base.
 */
using ZalriLia.Lib;
using ZalriLia.Lib.API;
using ZalriLia.Lib.Models.MasterData;

namespace ZalriLia.App.ViewModels.Devices.Settings
{
    public class SwitchViewModel : AbBaseInputModel<bool>
    {
        public SwitchViewModel() { }
        public SwitchViewModel(LibDataType dataType, EnumMqttDefaultTopics obj, byte firmware, LibMqttDataFromDevice structure) : base (dataType, obj, firmware, structure, false)
        {
            // Sets Hide to false after the base constructor has run, overriding any value the base
            // set.
            Hide = false;
        }
    }
}
