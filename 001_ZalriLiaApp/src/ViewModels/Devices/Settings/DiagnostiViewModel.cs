/*
 * Adds nothing to its base except that both constructors pass their arguments through unchanged
 * and then set IsShowed to true and Hide to false.
 */
using ZalriLia.Lib.Models.MasterData;
using ZalriLia.Lib;
using ZalriLia.Lib.API;

namespace ZalriLia.App.ViewModels.Devices.Settings
{
    /// <summary>
    /// Just needed for diferentiate with others AbBaseInputModel<object>
    /// </summary>
    public class DiagnostiViewModel : AbBaseInputModel<object>
    {
        public DiagnostiViewModel(int workingIdx) : base(workingIdx)
        {
            IsShowed = true;
            Hide = false;
        }

        public DiagnostiViewModel(int workingIdx, LibDataType settingParameter, bool valuesEnable, params object[] values) :
             base(workingIdx, settingParameter, valuesEnable, values)
        {
            IsShowed = true;
            Hide = false;
        }
    }
}
