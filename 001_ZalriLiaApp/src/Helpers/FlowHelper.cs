/*
 * Connects the app's screens to device exchanges over the service and MQTT. It checks connectivity
 * and token expiry, reads values, units and translations from a device's dynamic structures, and
 * sends settings and commands. SendSettingsAsync and SendCommandAsync follow one path: claim
 * MqttHelper.IsBusy, reset the shared MqttHelper reply state, validate or renew the token through
 * ValidateTokenAsync, post through IService, then show SendDataPopUp and wait on its timer before
 * reading MqttHelper.DeviceResponse. Failures inside the send methods are caught and returned as
 * ResponseObj values. SetSettingsAsync wraps SendSettingsAsync with its own busy flag and alerts
 * the user on failure.
 */
using ZalriLia.App.Interfaces;
using ZalriLia.App.ViewModels;
using ZalriLia.App.ViewModels.Devices;
using ZalriLia.App.Views.Devices.V2;
using ZalriLia.App.Views.Popup;
using ZalriLia.Lib;
using ZalriLia.Lib.API;
using ZalriLia.Lib.Models.MasterData;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace ZalriLia.App.Helpers
{
    public static class FlowHelper
    {
        /// <summary>
        /// Static, so one flag serves the whole app; it keeps SetSettingsAsync calls from
        /// overlapping and is separate from MqttHelper.IsBusy, which the send methods hold.
        /// </summary>
        private static bool busy = false;

        /// <summary>
        /// Only reads the stored expiry of the current user; renewing the token is left to
        /// ValidateTokenAsync.
        /// </summary>
        public static bool IsUserTokenValid()
        {
            return !AppViewModel.CurrentUser.TokenExpired();
        }

        public static bool IsMqttConnected()
        {
            return MqttHelper.IsConnected;
        }

        /// <summary>
        /// The out response is set on both branches, so callers can pass it on whatever the result;
        /// only NetworkAccess.Internet counts as connected, so Local or ConstrainedInternet access
        /// also yields the CANT_SEND response.
        /// </summary>
        public static bool CheckInternetConnection(out ResponseObj response)
        {
            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                response = new ResponseObj()
                {
                    Detail = string.Empty,
                    Message = string.Empty,
                    Success = true
                };
            }
            else
            {
                response = new ResponseObj()
                {
                    Success = false,
                    Message = Resx.AppResources.MissingInternetConnection,
                    ResponseCode = EnumErrorCode.CANT_SEND
                };
            }

            return response.Success;
        }

        /// <summary>
        /// Returns the entry at index, or an empty string when the list is too short; for example,
        /// with three entries, index 3 gives an empty string.
        /// </summary>
        internal static string GetTranslationTextFromIndex(int index, List<string> translations)
        {
            if (translations.Count > index)
            {
                return translations[index];
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Both a missing key and a key mapped to null give an empty string, so callers never
        /// receive null here.
        /// </summary>
        internal static string GetTranslationText(string index, Dictionary<string, string> translations)
        {
            if (translations.ContainsKey(index) && translations[index] != null)
            {
                return translations[index];
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Percentage of value over max, rounded to a whole number; for example, max 200 and value
        /// 50 give 25. Math.Round rounds halves to even, so value 1 and max 8 give 12.5, then 12.
        /// </summary>
        internal static double GetPerc(double max, double value)
        {
            // "cut" zero and negative values

            if (max > 0d && value > 0d)
            {
                return Math.Round(value * 100d / max, 0);
            }
            else
            {
                return 0d;
            }
        }

        /// <summary>
        /// Any exception from the structure lookup, including a null structure, yields 0, so
        /// callers cannot tell a failed read from a real zero.
        /// </summary>
        public static double GetNumeriValue(LibDynamicStructure structure, string parameter)
        {
            try
            {
                return structure.GetValue(parameter);
            }
            catch
            {
                return 0;
            }
        }

        /// <summary>
        /// Returns the first translation of the parameter's unit, without choosing by firmware;
        /// null comes back for a null structure, an empty or unknown parameter, a missing unit or a
        /// unit with no translations.
        /// </summary>
        public static string GetUM(LibDynamicStructure structure, string parameter)
        {
            if (structure != null &&!string.IsNullOrEmpty(parameter) && structure.DataStruct.ContainsKey(parameter))
            {
                var unit = structure.DataStruct[parameter].UnitOfMeasure;
                if (unit != null && unit.Translations != null && unit.Translations.Length > 0)
                {
                    return unit.Translations[0].TranslationText;
                }
            }
            return null;
        }

        /// <summary>
        /// Picks the translation matching the firmware byte; null when the parameter is unknown or
        /// no translation matches.
        /// </summary>
        public static string GetTranslation(LibDynamicStructure structure, string parameter, byte firmware)
        {
            if(structure != null && !string.IsNullOrEmpty(parameter) && structure.DataStruct.ContainsKey(parameter))
            {
                return structure.DataStruct[parameter].GetCurrentTranslation(firmware)?.TranslationText;
            }
            return null;
        }

        public static string GetTranslation(IDataValue value, byte firmware)
        {
            if(value != null)
            {
                return value.GetCurrentTranslation(firmware)?.TranslationText;
            }
            return null;
        }

        internal static async Task<ResponseObj> SendSettingsAsync(byte obj, byte[] data, string serial, string groupName)
        {
            // Created before the busy check, but pushed only after the service has accepted the
            // setup request.
            SendDataPopUp popup = new SendDataPopUp(groupName);
            // A busy return comes before try, so the finally block does not clear the state and
            // the popups of the exchange already in progress.
            if (MqttHelper.IsBusy)
            {
                return new ResponseObj() { Success = false, Message = "Busy" };
            }
            try
            {
                MqttHelper.IsBusy = true;
                // Cleared so that a reply left from an earlier exchange is not read as the answer
                // to this one.
                MqttHelper.DeviceResponse = null;
                MqttHelper.AwaitingFromSerial = serial;
                MqttHelper.SetUserId();
                var responseAuth = await ValidateTokenAsync();
                if (!responseAuth.Success)
                {
                    return responseAuth;
                }
                // The service result is returned as is on failure; on success it becomes the
                // method's result once the device has answered in time.
                var res = await DependencyService.Get<IService>().SendSetupAsync(AppViewModel.CurrentUser.Token, serial, obj, data, MqttHelper.UserId);
                if (!res.Success)
                {
                    return res;
                }
                await PopupNavigation.Instance.PushAsync(popup, true);
                // False means the popup's timer ran out before a reply; the exception thrown below
                // is turned into a failed ResponseObj with the message "Transmission Timeout" by
                // the catch.
                var r = await popup.StartTimerAsync();
                if (!r)
                {
                    throw new Exception("Transmission Timeout");
                }
                if (MqttHelper.DeviceResponse == EnumDeviceResponse.REQ_NOT_ACCEPTED)
                {
                    throw new Exception("Request not accepted");
                }
                return res;
            }
            catch (Exception ee)
            {
                return new ResponseObj() { Message = ee.Message, Success = false };
            }
            finally
            {
                MqttHelper.IsBusy = false;
                MqttHelper.DeviceResponse = null;
                MqttHelper.AwaitingFromSerial = null;
                MqttHelper.UserId = null;



                // PopAllAsync removes every popup on the stack, not only the SendDataPopUp shown
                // here.
                if (PopupNavigation.Instance.PopupStack.Count > 0)
                {
                    await PopupNavigation.Instance.PopAllAsync(true);
                }
            }
        }
        internal static async Task<ResponseObj> SendCommandAsync(EnumCMDIndex command, string serial, bool sendDirectly = false)
        {
            SendDataPopUp dialog = new SendDataPopUp(null);
            // Set once this call holds MqttHelper.IsBusy: only then does finally clear the shared
            // state and the popups, which otherwise belong to the exchange in progress.
            bool sending = false;

            try
            {
                // The resource text holds the placeholder "[-CommandName-]", which the switch
                // replaces with the command name in upper case; the serial serves as the dialog
                // title.
                string cmdDescription = Resx.AppResources.CommandDescriptionRequest;
                string cmdTitle = serial;

                string dialogDescription = Resx.AppResources.SendingRequest;
                switch (command)
                {
                    case EnumCMDIndex.ALARM_RESET:
                        cmdDescription = cmdDescription.Replace("[-CommandName-]", Resx.AppResources.AlarmReset.ToUpper());
                        dialogDescription += ", " + Resx.AppResources.AlarmReset;
                        break;
                    case EnumCMDIndex.OPTION_START:
                        cmdDescription = cmdDescription.Replace("[-CommandName-]", Resx.AppResources.MachineStart.ToUpper());
                        dialogDescription += ", " + Resx.AppResources.MachineStart;
                        break;
                    case EnumCMDIndex.OPTION_STOP:
                        cmdDescription = cmdDescription.Replace("[-CommandName-]", Resx.AppResources.MachineStop.ToUpper());
                        dialogDescription += ", " + Resx.AppResources.MachineStop;
                        break;
                }
                // Apart from the connection test and linking a new device, a command must target
                // the device open on the detail page, because the start path reads that device's
                // structures.
                if (command != EnumCMDIndex.CONNECTION_TEST && command != EnumCMDIndex.INIT_DISTRIBUTOR)
                {
                    if(DeviceDetailPage.CurrentDevice == null || DeviceDetailPage.CurrentDevice.Serial != serial)
                    {
                        return new ResponseObj() { Message = "GENERIC ERROR", Success = false };
                    }
                }

                // Start uses the manual program group by default. On firmware other than the
                // irrigation machine's with mode 0xAA, the group follows autoProgram: 1 to 4 map to
                // programs 1 to 4, 0 stops with a warning, and any other value keeps the manual one.
                if (command == EnumCMDIndex.OPTION_START)
                {
                    // A missing PROGRAM structure or autoProgram value leaves autoProgram null,
                    // and a missing mode field never equals 0xAA, so both cases keep the manual
                    // group.
                    byte progGroup = (byte)EnumMqttDefaultTopics.OBJ_MANUAL;
                    var configuration = DeviceDetailPage.CurrentDevice.GetStructure(EnumMqttDefaultTopics.CONFIGURATION_1);
                    if (configuration == null)
                    {
                        return new ResponseObj() { Message = "GENERIC ERROR", Success = false };
                    }
                    if (DeviceDetailPage.CurrentDevice.Firmware != (byte)EnumMqttFirmwareType.IRRIDRIVE)
                    {
                        byte? mode = configuration.GetDataType("mode")?.GetValue();
                        if (mode == 0xAA)
                        {
                            var programStructure = DeviceDetailPage.CurrentDevice.GetStructure(EnumMqttDefaultTopics.PROGRAM);
                            byte? autoProgram = programStructure?.GetValue("autoProgram");
                            switch (autoProgram)
                            {
                                case 0:
                                    // With autoProgram 0 the user is warned and nothing is sent;
                                    // Success true marks it as handled rather than as an error.
                                    await Application.Current.MainPage.DisplayAlert("Start", Resx.AppResources.WrongIdxProgram, "Ok");
                                    return new ResponseObj() { Success = true };
                                case 1:
                                    progGroup = (byte)EnumMqttDefaultTopics.OBJ_PROGRAM_1;
                                    break;
                                case 2:
                                    progGroup = (byte)EnumMqttDefaultTopics.OBJ_PROGRAM_2;
                                    break;
                                case 3:
                                    progGroup = (byte)EnumMqttDefaultTopics.OBJ_PROGRAM_3;
                                    break;
                                case 4:
                                    progGroup = (byte)EnumMqttDefaultTopics.OBJ_PROGRAM_4;
                                    break;
                            }
                        }
                    }

                    // The popup shows the chosen program group and the device and lets the user
                    // confirm or cancel the start.
                    StartInformationsPopUp popup = new StartInformationsPopUp(progGroup, ID4Session.Devices[serial], cmdTitle, cmdDescription);

                    if (!sendDirectly)
                    {
                        await PopupNavigation.Instance.PushAsync(popup, true);
                    }
                    // When sendDirectly is true the popup is never shown, and the start goes out
                    // without confirmation; a closed popup that returns false cancels with Success
                    // true and nothing sent.
                    if (!sendDirectly && !await popup.PopupClosedTask)
                    {
                        return new ResponseObj() { Success = true };
                    }
                }
                else
                {
                    //dialog di conferma
                    if (!sendDirectly && !await Application.Current.MainPage.DisplayAlert(cmdTitle, cmdDescription, "OK", Resx.AppResources.lblDiscard))
                    {
                        return new ResponseObj() { Success = true };
                    }
                }
                // Checked only after the user has confirmed, so a confirmed command can still
                // return "Busy" without being sent.
                if (MqttHelper.IsBusy)
                {
                    return new ResponseObj() { Success = false, Message = "Busy" };
                }

                MqttHelper.IsBusy = true;
                sending = true;
                MqttHelper.DeviceResponse = null;
                MqttHelper.AwaitingFromSerial = serial;
                MqttHelper.SetUserId();
                var cmd = new LibMqttDataCommand(command);
                // ClientId is set only when SetUserId produced an id; otherwise the command keeps
                // its default value.
                if(MqttHelper.UserId != null)
                {
                    cmd.ClientId = MqttHelper.UserId.Value;
                }
                // The token is checked after the busy flag is taken, so a failed login still runs
                // the cleanup in finally.
                var response = await ValidateTokenAsync();
                if (!response.Success)
                {
                    return response;
                }

                var res = await DependencyService.Get<IService>().SendCommandAsync(AppViewModel.CurrentUser.Token, serial, cmd);
                if (!res.Success)
                {
                    return res;
                }
                await PopupNavigation.Instance.PushAsync(dialog, true);
                // The timer resolves either when a reply arrives or when it runs out; only a reply
                // with REQ_NOT_ACCEPTED is refused, any other reply counts as success.
                var r = await dialog.StartTimerAsync();
                if (!r)
                {
                    throw new Exception("Transmission Timeout");
                }
                if (MqttHelper.DeviceResponse == EnumDeviceResponse.REQ_NOT_ACCEPTED)
                {
                    throw new Exception("Request not accepted");
                }
                return res;
            }
            catch (Exception ee)
            {
                return new ResponseObj() { Message = ee.Message, Success = false };
            }
            finally
            {
                if (sending)
                {
                    if (PopupNavigation.Instance.PopupStack.Count > 0)
                    {
                        await PopupNavigation.Instance.PopAllAsync(true);
                    }

                    MqttHelper.IsBusy = false;
                    MqttHelper.DeviceResponse = null;
                    MqttHelper.AwaitingFromSerial = null;
                    MqttHelper.UserId = null;
                }
            }
        }

        /// <summary>
        /// Returns true only when SendSettingsAsync succeeded; every failure returns false, after
        /// an alert or an error report.
        /// </summary>
        public static async Task<bool> SetSettingsAsync(byte obj, byte[] data, string groupName, ID4Device device)
        {
            // A busy return comes before try, so the finally block does not clear the flag held by
            // the send in progress.
            if (busy)
            {
                return false;
            }
            try
            {
                // Checked before busy is set, so a disconnected device goes straight to the catch
                // and is reported through LogHelper.
                if (!device.Connected)
                {
                    throw new DeviceNotConnectedException();
                }

                busy = true;
                var response = await SendSettingsAsync(obj, data, device.Serial, groupName);
                if (response != null && !response.Success)
                {
                    // The alert is queued on the main thread and not awaited, so the method
                    // returns false before the user dismisses it; a "Busy" result from
                    // SendSettingsAsync is shown the same way.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        Application.Current.MainPage.DisplayAlert(Resx.AppResources.AlertAttentionLabel, response.Message, "OK");

                    });
                    return false;
                }
                return true;
            }
            catch (Exception ee)
            {
                LogHelper.ShowReportError(ee);
                return false;
            }
            finally
            {
                busy = false;
            }
        }

        /// <summary>
        /// A token that has not expired is accepted without contacting the service; otherwise the
        /// stored email and password log in again and the new token is saved first to the database,
        /// then in memory.
        /// </summary>
        public static async Task<ResponseObj> ValidateTokenAsync()
        {
            string token = "";
            if (AppViewModel.CurrentUser != null && !AppViewModel.CurrentUser.TokenExpired())
            {
                return new ResponseObj() { Success = true, ResponseCode = EnumErrorCode.OK };
            }
            if (AppViewModel.CurrentUser == null)
            {
                // Success is not set here, unlike the other failure responses, which also leave it
                // unset; callers test Success and pass Message on.
                return new ResponseObj() { Message = "USER CANNOT BE UNSET" };
            }
            var res = await DependencyService.Get<IService>()?.LoginAsync(AppViewModel.CurrentUser.Email, AppViewModel.CurrentUser.Password);
            if (res == null)
            {
                return new ResponseObj() { Message = "GENERIC ERROR" };
            }
            if (res.Success)
            {
                // On a successful login the service returns the new token in Message.
                token = res.Message;
                var r = await DatabaseHelper.UpdateTokenAsync(AppViewModel.CurrentUser.USR, token);
                if (r)
                {
                    AppViewModel.CurrentUser.Token = token;
                    // The in-memory token and its expiry change only after the database write
                    // succeeds, so memory and database hold the same token; the new token counts
                    // as valid for 23 hours from the local time now.
                    AppViewModel.CurrentUser.TokenExpire = DateTime.Now.AddHours(23);
                    return new ResponseObj(EnumErrorCode.OK);
                }
                return new ResponseObj() { Message = "DATABASE ERROR;" };
            }
            else
            {
                // The wrong-login text is the default; a CANT_SEND result shows the service's own
                // message, and a "503" message is checked last and wins, so CANT_SEND with "503"
                // gives the connection error text.
                string reason = Resx.AppResources.lblWrongLogin;
                if (res.ResponseCode == EnumErrorCode.CANT_SEND)
                {
                    reason = res.Message;
                }
                if (res.Message == "503")
                {
                    reason = Resx.AppResources.ConnectionError;
                }
                return new ResponseObj() { Message = reason };
            }
        }
    }

    /// <summary>
    /// Thrown by SetSettingsAsync for a disconnected device and caught there, so callers see only a
    /// false result; the message is fixed.
    /// </summary>
    public class DeviceNotConnectedException : Exception
    {
        public DeviceNotConnectedException() : base("Device not connected")
        {

        }
    }
}
