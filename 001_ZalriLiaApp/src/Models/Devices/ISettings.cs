/*
 * Contracts for building a device settings page. ISettingsBase adds input views by parameter name,
 * optionally with a hide condition, and adds diagnostic entries by working index.
 * ISettingsContainer adds the resulting Settings collection, the device structure, the settings
 * topic and Reset.
 */
using ZalriLia.App.ViewModels.Devices;
using ZalriLia.App.Views.CView.Settings.Controls;
using ZalriLia.Lib;
using ZalriLia.Lib.API;
using ZalriLia.Lib.Models.MasterData;
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace ZalriLia.App.Models.Devices
{
    public interface ISettingsBase
    {
        ID4Device ID4Device { get; }

        BaseInputView AddSetting(string parameter, LibDataType hideDataType = null, object hideValues = null, ValuesType valuesAction = ValuesType.ValueHide);

        T AddSetting<T>(string parameter, LibDataType hideDataType = null, object hideValues = null, ValuesType valuesAction = ValuesType.ValueHide)
            where T : BaseInputView;

        void AddDiagnostic(int workingIdx, LibDataType settingParameter, bool valuesEnable, params object[] values);

        void AddDiagnostic(int workingIdx);
    }

    public interface ISettingsContainer : ISettingsBase
    {
        ObservableCollection<BaseInputView> Settings { get; set; }

        LibMqttDataFromDevice Structure { get; }

        EnumMqttDefaultTopics SettingsObj { get; }

        void Reset();
    }

    /// <summary>
    /// Chooses how hideValues is applied; ValueHide is the default in both AddSetting overloads.
    /// </summary>
    public enum ValuesType
    {
        ValueHide,
        ValueShow,
    }
}
