/*
 * Shows one stored device history record in a popup. The constructor reads the record's payload
 * through the device's status data structure, picks a status text and color, and fills Logs with
 * warning-light rows followed by one row per requested parameter name. Every bound property is set
 * before BindingContext points at the page itself, because these auto-properties raise no change
 * notifications of their own. The popup closes only through the close command or the exit tap, and
 * both pop every open popup.
 */
using ZalriLia.App.Helpers;
using System;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZalriLia.App.Views.Popup
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HistoryViewPopUp :   Rg.Plugins.Popup.Pages.PopupPage
    {

        public ObservableCollection<HistoryLog> Logs { get; set; }= new ObservableCollection<HistoryLog>();
        public string Time { get; set; }
        public string Status { get; set; }
        public Color StatusColor { get; set; }

        public double PopUpWidth
        {
            // The popup takes 70% of each screen dimension. For example, a 400-unit-wide screen
            // gives a width of 280.
            get { return UIHelper.ScreenWidth.Value * .7; }
        }
        public double PopUpHeight
        {
            get { return UIHelper.ScreenHeight.Value * .7; }
        }

        public HistoryViewPopUp(string[] values, Storage.DeviceHistory history, ViewModels.Devices.ID4Device device)
        {
            InitializeComponent();

            // The status structure is cloned with the app's language id, and then the history
            // payload is set as the incoming buffer, so the DataStruct lookups below read values
            // for this record.
            var lib = new Lib.API.LibMqttDataFromDevice();
            Logs = new ObservableCollection<HistoryLog>();
            var status = device.GetStructure(Lib.EnumMqttDefaultTopics.device_status);

            Time = $"{history.HistoryTime.ToShortDateString()} {history.HistoryTime.ToShortTimeString()}";

            // When the device has no status structure, nothing is decoded. Logs stays empty, and
            // Status and StatusColor keep their defaults.
            if (status != null)
            {
                lib.CloneDataStructureFromDevice(status, languageId: Convert.ToByte(Resx.AppResources.LanguageId));
                lib.SetIncomingBuffer(history.Payload);


                //  Status
                //  Alarm over status
                if (
                        lib.DataStruct.TryGetValue("alarm", out Lib.Models.MasterData.LibDataType alarm)
                            &&
                        alarm.Value.Length != 0
                            &&
                        alarm.Value[0] > 0)
                {
                    // This is reached only when "alarm" exists and its first value is non-zero.
                    // Because of the else, the "state" branch is then skipped entirely. If the
                    // alarm value has no translations, Status and StatusColor stay unset.
                    if (alarm.GetCurrentDataValue() is Lib.Models.MasterData.LibDataValue val
                        && val.Translations != null
                        && val.Translations.Length != 0)
                    {
                        // The first translation is upper-cased and each asterisk becomes a line
                        // break, so "low*flow" shows as "LOW" and "FLOW" on two lines.
                        Status = val.Translations[0].TranslationText?.ToUpper().Replace("*",Environment.NewLine);
                        StatusColor = Color.FromHex(Resx.AppTheme.AlarmColorHex);
                    }
                }
                else
                
                //  is irrigating
                if (lib.DataStruct.TryGetValue("state", out Lib.Models.MasterData.LibDataType state))
                {
                    // The status text comes from the current state value's first translation. The
                    // color is chosen below from the raw state value, even when no translation was
                    // found.
                    if (state.GetCurrentDataValue() is Lib.Models.MasterData.LibDataValue val
                        && val.Translations != null
                        && val.Translations.Length != 0)
                    {
                        Status = val.Translations[0].TranslationText?.ToUpper().Replace("*", Environment.NewLine);
                    }


                    // Any state outside the four listed statuses gets the unknown color.
                    switch (((Lib.EnumDeviceStatus)state.GetValue()))
                    {
                        case Lib.EnumDeviceStatus.Alarm:
                            StatusColor = Color.FromHex(Resx.AppTheme.AlarmColorHex);
                            break;
                        case Lib.EnumDeviceStatus.Irrigating:
                            StatusColor = Color.FromHex(Resx.AppTheme.IrrigationBoxColorHex);
                            break;
                        case Lib.EnumDeviceStatus.Warmup:
                            StatusColor = Color.FromHex(Resx.AppTheme.BusyColorHex);
                            break;
                        case Lib.EnumDeviceStatus.StandBy:
                            StatusColor = Color.FromHex(Resx.AppTheme.StandByColorHex);
                            break;
                        default:
                            StatusColor = Color.FromHex(Resx.AppTheme.UnknowColorHex);
                            break;
                    }

                }

                //  Warning lights
                if (lib.DataStruct.TryGetValue("warningLight", out Lib.Models.MasterData.LibDataType warningLight))
                {
                    var intValue = warningLight.GetValue();
                    if (intValue != null)
                    {
                       // The warning-light value is expanded into the allowed values it flags.
                       // Each one with a translation for the device firmware becomes a yellow
                       // two-column row with no description. These rows are added before the
                       // parameter rows, so they are listed first.
                       var bits =  warningLight.AllowedValuesList.GetByBooleans(intValue);

                        foreach (Lib.Models.MasterData.IDataValue item in bits)
                        {
                            var translation = item.GetCurrentTranslation(device.Firmware);
                            if (translation != null)
                            {
                                Logs.Add(
                                    new HistoryLog
                                    {
                                        HistoryColor = Color.Yellow,
                                        HistoryTitle = translation?.TranslationText,
                                        Columns = 2
                                    });
                            }
                        }

                    }
                }


                //  Parameters to Logs
                foreach (var v in values)
                    if (lib.DataStruct.TryGetValue(v, out Lib.Models.MasterData.LibDataType param))
                    {
                        // Rows follow the order of values. Names missing from DataStruct are
                        // skipped, and a name repeated in values gives a repeated row.
                        var val = GetFormattedValue(param);
                        var title = Helpers.FlowHelper.GetTranslation(lib, v, device.Firmware);
                        Logs.Add(
                            new HistoryLog
                            {
                                HistoryColor = ViewModels.AppViewModel.SubtitleColorStatic,
                                HistoryTitle = title,
                                HistoryDescription = val
                            });
                    }
            }

            // The command is created before BindingContext is assigned, so the button binding
            // picks it up.
            AcceptCommand = new Command(() => ClosePopup());
            AcceptButtonText = Resx.AppResources.lblClose;
            BindingContext = this;
        }


        /// <summary>
        /// Numeric parameters are formatted to the decimals implied by an exact conversion rate of
        /// 0.1, 0.01 or 0.001. For example, a value of 12.5 with rate 0.01 gives "12.50". Any other
        /// rate keeps the default text of the value.
        /// </summary>
        string GetFormattedValue(Lib.Models.MasterData.LibDataType Parameter)
        {
            object par_val = Parameter.GetValue();
            string ret_val = $"{par_val}";
            if(Parameter != null && Lib.APIHelper.IsNumeric(Parameter))
            {
                if (Parameter.ConvertionRate == 0.1)
                {
                    ret_val = string.Format("{0:0.0}", par_val);
                }
                if (Parameter.ConvertionRate == 0.01)
                {
                    ret_val = string.Format("{0:0.00}", par_val);
                }
                if (Parameter.ConvertionRate == 0.001)
                {
                    ret_val = string.Format("{0:0.000}", par_val);
                }
            }
            

            // The first unit translation is appended after a space, giving for example "12.50
            // bar". Nothing is appended when there is no unit or the unit has no translations.
            if (Parameter.UnitOfMeasure != null)
            {
                if(Parameter.UnitOfMeasure.Translations.Length > 0)
                {
                    ret_val += " " + Parameter.UnitOfMeasure.Translations[0].TranslationText;
                }
                
            }
            return ret_val;
        }


        public string AcceptButtonText { get; set; }
        public Command AcceptCommand { get; set; }

        /// <summary>
        /// The pop runs on the main thread. PopAllAsync removes every popup on the stack, not only
        /// this one, and the count check skips the call when the stack is already empty.
        /// </summary>
        private void ClosePopup()
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                if (Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack.Count > 0)
                    await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAllAsync();
            });
        }

        /// <summary>
        /// Returning false keeps the popup open when the background is tapped.
        /// </summary>
        protected override bool OnBackgroundClicked()
        {
            return false;
        }
        /// <summary>
        /// Returning true marks the back button as handled, so it does not close the popup.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            return true;
        }

        /// <summary>
        /// This does the same as ClosePopup, for the tap event.
        /// </summary>
        private void exit_tapped(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                if (Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack.Count > 0)
                    await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAllAsync();
            });
        }
    }
}
