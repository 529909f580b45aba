/*
 * Loads the user's devices and presents them as grouped, searchable light-device view models.
 * LoadDevicesAsync gets the device list from a locally stored JSON value or from the service, and
 * makes sure payload structures exist for each family and structure-version pair. It then fills
 * the shared ID4Session collections and rebuilds DeviceGroups. The filter command only reads the
 * Devices dictionary that a load has filled, so it shows nothing until a load has run. IsBusy
 * keeps a filter, a reset and a load from starting while another of them is running, and every
 * load ends by reconnecting or resuming MQTT.
 */
using ZalriLia.App.Helpers;
using ZalriLia.App.Interfaces;
using ZalriLia.App.Models.Devices;
using ZalriLia.App.Resx;
using ZalriLia.App.Storage;
using ZalriLia.Lib.API;
using ZalriLia.Lib.Models.Devices;
using ZalriLia.Lib.Models.MasterData;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZalriLia.App.ViewModels.Devices
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public class DevicesListViewModel : AppViewModel
    {
        #region VARIABLES & PROPERTIES
        public Command LoadDevicesCommand;
        public Command LoadStructuresCommand;
        public Command ResetAndLoadDevicesCommand;

        /// <summary>
        /// Reads and writes ID4Session.LightDevices directly, so this view model and anything else
        /// using the session see one shared dictionary keyed by serial.
        /// </summary>
        public Dictionary<string, ID4LightDeviceViewModel> Devices
        {
            get { return ID4Session.LightDevices; }
            set { ID4Session.LightDevices = value; }
        }

        /// <summary>
        /// Holds the search results; it is replaced by a new collection on each filter run rather
        /// than cleared.
        /// </summary>
        private ObservableCollection<ID4LightDeviceViewModel> _FilteredDevices;
        public ObservableCollection<ID4LightDeviceViewModel> FilterdedDevices
        {
            get { return _FilteredDevices; }
            set { SetProperty(ref _FilteredDevices, value); }
        }
        public string SearchBarPlaceholder { get; set; }

        private ObservableCollection<ID4Group> _Groups;
        public ObservableCollection<ID4Group> DeviceGroups
        {
            get { return _Groups; }
            set { SetProperty(ref _Groups, value); }
        }

        /// <summary>
        /// ShowFiltered and ShowGroups are kept opposite by the filter, so the view shows either
        /// the search results or the group list.
        /// </summary>
        private bool _ShowFiltered;
        public bool ShowFiltered
        {
            get { return _ShowFiltered; }
            set { SetProperty(ref _ShowFiltered, value); }
        }

        private bool _ShowGroups;
        public bool ShowGroups 
        {
            get { return _ShowGroups; }
            set { SetProperty(ref _ShowGroups, value); }
        }

        public bool AddEnabled { get; set; } = true;

        public Command SetFilter;
        #endregion

        /// <summary>
        /// The filter command passes its parameter through unchanged, so whatever object the bound
        /// search text arrives as is turned into a string by _SetFilter.
        /// </summary>
        public DevicesListViewModel() : base()
        {
            SearchBarPlaceholder = AppResources.lblSearch;
            LoadDevicesCommand = new Command(async () => await LoadDevicesAsync());
            ResetAndLoadDevicesCommand = new Command(ResetAndLoadDevices);
            SetFilter = new Command(async (object s) => await _SetFilter(s));
            FilterdedDevices = new ObservableCollection<ID4LightDeviceViewModel>();
        }

        /// <summary>
        /// Rebuilds FilterdedDevices from the session's light devices with a case-insensitive
        /// substring match on name, serial or group. A null or empty search adds nothing, so the
        /// group list is shown again.
        /// </summary>
        private async Task _SetFilter(object s)
        {
            try
            {
                // Awaiting an already completed task does not yield, so the whole filter runs
                // synchronously on the caller's thread.
                await Task.CompletedTask;

                if (IsBusy)
                    return;

                IsBusy = true;

                string search = s?.ToString();

                FilterdedDevices = new ObservableCollection<ID4LightDeviceViewModel>();
                // Iterates over a copy of the values, so a load that replaces or changes the
                // dictionary cannot break this enumeration.
                foreach (ID4LightDeviceViewModel device in new List<ID4LightDeviceViewModel>(Devices.Values))
                {
                    if (!string.IsNullOrEmpty(search))
                    {
                        // Example: the search "LAB" becomes "lab" and matches a device named
                        // "Lab-2", a serial containing "lab", or a group named "Labs".
                        string pattern = search.ToLower();
                        if (!device.DeviceName.ToLower().Contains(pattern) && !device.Serial.ToLower().Contains(pattern))
                        {
                            // A null group is treated as an empty string, so a device with no
                            // group can still match on its name or serial.
                            if (!(device.Group ?? "").ToLower().Contains(pattern))
                                continue;
                        }
                            
                        FilterdedDevices.Add(device);
                    }
                        
                }
                // Raised explicitly even though the property setter above already notified for the
                // new collection; the items were added after that notification.
                OnPropertyChanged("FilterdedDevices");
                // With no matches, the view falls back to the groups instead of showing an empty
                // result list.
                ShowFiltered = FilterdedDevices.Count > 0;
                ShowGroups = !ShowFiltered;
            }
            finally { IsBusy = false; }
        }

        /// <summary>
        /// Clears all session data before loading, so the next load starts without the cached state
        /// that ID4Session.ResetAllData removes. It is async void, so callers cannot await it or
        /// observe its result.
        /// </summary>
        public async void ResetAndLoadDevices()
        {
            if (IsBusy)
                return;

            ID4Session.ResetAllData();

            await LoadDevicesAsync();
        }

        public event EventHandler LoadingEndEvent;

        /// <summary>
        /// Returns true when the device list and groups were rebuilt. It returns false if another
        /// operation is busy or if any step throws; in the throwing case the finally block still
        /// runs.
        /// </summary>
        public async Task<bool> LoadDevicesAsync()
        {
            // A second load while one is in progress returns false at once, before try, so the
            // finally block of the running load alone clears IsBusy and raises LoadingEndEvent.
            if (IsBusy)
                return false;

            try
            {
                // Loading always returns the view to the group list, whatever the previous search
                // showed.
                ShowFiltered = false;
                ShowGroups = true;

                IsBusy = true;

                // Unsubscribes the MQTT topics of the previously loaded devices before the
                // collection is replaced, since their serials are lost afterwards.
                if (ID4Session.Devices != null)
                {
                    foreach (ID4Device dev in ID4Session.Devices)
                    {
                        MqttHelper.UnsubscribeDevice(dev.Serial);
                    }
                }

                // Empties each old group's device list before replacing the collection, so views
                // still bound to an old group stop showing stale devices.
                if (DeviceGroups != null && DeviceGroups.Count > 0)
                {
                    foreach(ID4Group grp in DeviceGroups)
                    {
                        grp.Devices.Clear();
                    }
                    DeviceGroups = new ObservableCollection<ID4Group>();
                }

                // All three session stores are replaced with empty instances, so a device or
                // structure that fails to load this time does not linger from the previous load.
                ID4Session.GlobalStructures = new Dictionary<string, Dictionary<byte, LibMqttDataFromDevice>>();
                ID4Session.Devices = new ID4DevicesCollection();
                Devices = new Dictionary<string, ID4LightDeviceViewModel>();

                List<ID4Group> tmpGroups = new List<ID4Group>();

                // The stored list is used only while the user's token has not expired; otherwise
                // the else branch asks the service and refreshes the stored value.
                string devicesString = await DatabaseHelper.GetEtcValueAsync<string>("Devices");
                var devices = new List<LibDevice>();
                var sVersions = new Dictionary<string, StructureModelMobileVersion>();
                // True only for the first device that reaches grouping, so the first group created
                // is the one marked as shown.
                bool first = true;
                if (!CurrentUser.TokenExpired() && !string.IsNullOrEmpty(devicesString))
                {
                    devices = JArray.Parse(devicesString).ToObject(typeof(List<LibDevice>)) as List<LibDevice>;
                    foreach (LibDevice device in devices)
                    {
                        // A structure version of zero falls back to the Ver_11_Uart value, and
                        // that value becomes part of the structure key below.
                        if (device.StructVersion == 0)
                            device.StructVersion = (byte)Lib.Models.DataStructVersion.Ver_11_Uart;

                        // Devices without a family id are skipped entirely: they get no
                        // structures, no group and no light view model.
                        if (device.FamilyId != null)
                        {
                            ID4Device id4device = new ID4Device(device);
                            ID4LightDeviceViewModel lightDevice = new ID4LightDeviceViewModel(device);
                            //
                            //BEFORE UPDATING STRUCTURE, WE MUST CHECK IF WE DON'T CHECKED THAT FAMILY & VERSION COMBIANTION WIHT SERVERSIDE
                            //
                            string structKey = $"{device.FamilyId.Value}.{device.StructVersion}";
                            // Example: family 7 with structure version 11 gives the key "7.11",
                            // and the server's mobile release for that pair is fetched once per
                            // load and reused for later devices.
                            if (!sVersions.ContainsKey(structKey))
                            {
                                ushort mobileVer = await DependencyService.Get<IService>().GetStructuresMobileReleaseAsync(CurrentUser.Token, device.FamilyId.Value, device.StructVersion);
                                sVersions.Add(structKey, new StructureModelMobileVersion(device.FamilyId.Value, device.StructVersion, mobileVer));
                            }
                            //
                            // get structure, will only update if there's a new version avalaible
                            //
                            if (!ID4Session.GlobalStructures.ContainsKey(structKey))
                            {
                                ID4DynamicStructures structContainer = await DatabaseHelper.GetStructuresAsync(id4device.FamilyId.Value, id4device.StructVersion);
                                if (structContainer != null)
                                {
                                    // A stored structure is downloaded again when the server has a
                                    // newer mobile release or when it was saved in a different
                                    // language than the current one.
                                    if (sVersions[structKey].MobileVersion > structContainer.MobileVersion 
                                        || CurrentLanguage != structContainer.Language)
                                    {
                                        ResponseObj resp = await DependencyService.Get<IService>().GetPayloadsStructureAsync(CurrentUser.Token, device.FamilyId.Value, device.StructVersion, $"{CurrentLanguage}");

                                        // When the download fails or is empty, structContainer
                                        // keeps the older stored copy, so the device still loads
                                        // with outdated structures.
                                        if (resp != null && resp.Success && resp.Detail != null)
                                        {
                                            structContainer = await DatabaseHelper.UpdateStructuresAsync(device.FamilyId.Value, device.StructVersion, sVersions[structKey].MobileVersion, resp.Detail?.ToString(), Language);
                                        }
                                    }
                                }
                                else
                                {
                                    // With nothing stored for this pair, the download is the only
                                    // source; if it fails, structContainer stays null.
                                    ResponseObj resp = await DependencyService.Get<IService>().GetPayloadsStructureAsync(CurrentUser.Token, device.FamilyId.Value, device.StructVersion, $"{CurrentLanguage}");

                                    if (resp != null && resp.Success && resp.Detail != null)
                                    {
                                        structContainer = await DatabaseHelper.UpdateStructuresAsync(device.FamilyId.Value, device.StructVersion, sVersions[structKey].MobileVersion, resp.Detail?.ToString(), Language);
                                    }
                                }
                            
                                var datastructures = structContainer?.GetStructures();
                                // When no structures can be built, the device is dropped and not
                                // added to the session devices, groups or light devices.
                                if (datastructures == null)
                                    continue;

                                ID4Session.SetStructures(structKey, datastructures);
                            }
                                
                            // Devices are registered only after their structures are in place, so
                            // every registered device has its pair's structures in
                            // GlobalStructures.
                            ID4Session.Devices.Add(id4device.Serial, id4device);

                            //
                            //  A PARTIR DE AQUI SE ALMACENA EL DISPOSITIVO EN SU GRUPO Y UN TLIGHTVIEDWMODEL EN LIGHCAPACIDEVICES
                            //

                            ID4Group tmpGroup = new ID4Group() { GroupName = id4device.Group };
                            tmpGroup.IsShowed = first;

                            first = false;

                            // IndexOf compares with ID4Group's equality, so whether devices with
                            // the same group name end up in one group depends on how ID4Group
                            // defines Equals.
                            int tmpIndex = tmpGroups.IndexOf(tmpGroup);
                            if (tmpIndex < 0)
                                tmpGroups.Add(tmpGroup);
                            else
                                tmpGroup = tmpGroups[tmpIndex];

                            tmpGroup.AddDevice(lightDevice);
                            // TryAdd keeps the first light view model when two devices share a
                            // serial.
                            ID4Session.LightDevices.TryAdd(lightDevice.Serial, lightDevice);
                        }
                    }
                }
                else
                {
                    // Fetches the list from the service and stores it as compact JSON under
                    // "Devices", so the next load can use it while the token stays valid.
                    devices = await DependencyService.Get<IService>().GetDevicesAsync(CurrentUser.Token);

                    JArray jarr = JArray.FromObject(devices);
                    await DatabaseHelper.SetEtcValueAsync<string>("Devices", jarr.ToString(Formatting.None));

                    foreach (LibDevice device in devices)
                    {
                        if (device.FamilyId != null)
                        {
                            if (device.StructVersion == 0)
                                device.StructVersion = (byte)Lib.Models.DataStructVersion.Ver_11_Uart;

                            ID4Device id4device = new ID4Device(device);
                            ID4LightDeviceViewModel lightDevice = new ID4LightDeviceViewModel(device);
                            //
                            //BEFORE UPDATING STRUCTURE, WE MUST CHECK IF WE DON'T CHECKED THAT FAMILY & VERSION COMBIANTION WIHT SERVERSIDE
                            //
                            string structKey = $"{device.FamilyId.Value}.{device.StructVersion}";
                            if (!sVersions.ContainsKey(structKey))
                            {
                                ushort mobileVer = await DependencyService.Get<IService>().GetStructuresMobileReleaseAsync(CurrentUser.Token, device.FamilyId.Value, device.StructVersion);
                                sVersions.Add(structKey, new StructureModelMobileVersion(device.FamilyId.Value, device.StructVersion, mobileVer));
                            }
                            //
                            // get structure, will only update if there's a new version avalaible
                            //
                            if (!ID4Session.GlobalStructures.ContainsKey(structKey))
                            {
                                ID4DynamicStructures structContainer = await DatabaseHelper.GetStructuresAsync(id4device.FamilyId.Value, id4device.StructVersion);
                                if (structContainer != null)
                                {
                                    if (sVersions[structKey].MobileVersion > structContainer.MobileVersion
                                        || CurrentLanguage != structContainer.Language)
                                    {
                                        ResponseObj resp = await DependencyService.Get<IService>().GetPayloadsStructureAsync(CurrentUser.Token, device.FamilyId.Value, device.StructVersion, $"{CurrentLanguage}");

                                        if (resp != null && resp.Success && resp.Detail != null)
                                        {
                                            structContainer = await DatabaseHelper.UpdateStructuresAsync(device.FamilyId.Value, device.StructVersion, sVersions[structKey].MobileVersion, resp.Detail?.ToString(), Language);
                                        }
                                    }
                                }
                                else
                                {
                                    ResponseObj resp = await DependencyService.Get<IService>().GetPayloadsStructureAsync(CurrentUser.Token, device.FamilyId.Value, device.StructVersion, $"{CurrentLanguage}");

                                    if (resp != null && resp.Success && resp.Detail != null)
                                    {
                                        structContainer = await DatabaseHelper.UpdateStructuresAsync(device.FamilyId.Value, device.StructVersion, sVersions[structKey].MobileVersion, resp.Detail?.ToString(), CurrentLanguage);
                                    }
                                }

                                var datastructures = structContainer?.GetStructures();
                                if (datastructures == null)
                                    continue;

                                ID4Session.SetStructures(structKey, datastructures);
                            }

                            ID4Session.Devices.Add(id4device.Serial, id4device);

                            //
                            //  A PARTIR DE AQUI SE ALMACENA EL DISPOSITIVO EN SU GRUPO Y UN TLIGHTVIEDWMODEL EN LIGHCAPACIDEVICES
                            //

                            ID4Group tmpGroup = new ID4Group() { GroupName = id4device.Group };
                            tmpGroup.IsShowed = first;

                            first = false;

                            int tmpIndex = tmpGroups.IndexOf(tmpGroup);
                            if (tmpIndex < 0)
                                tmpGroups.Add(tmpGroup);
                            else
                                tmpGroup = tmpGroups[tmpIndex];

                            tmpGroup.AddDevice(lightDevice);
                            ID4Session.LightDevices.TryAdd(lightDevice.Serial, lightDevice);

                        }
                    }
                }

                // The groups are published only after the loop, so the view sees the complete set
                // in one change.
                DeviceGroups = new ObservableCollection<ID4Group>(tmpGroups);
                // Raised again so that views refresh the group visibility together with the new
                // groups.
                OnPropertyChanged("ShowGroups");
            }

            catch
            {
                // Any exception, from parsing the stored JSON to a failed service call, leaves the
                // session with whatever was loaded before the failure.
                return false;
            }

            finally
            {
                // Runs after both success and failure, so IsBusy is always cleared and MQTT is
                // always brought back up.
                IsBusy = false;
                // When the connection attempt succeeds, the newly registered devices are
                // subscribed; when it does not, MqttHelper.Resume is called instead.
                if (!MqttHelper.IsConnected)
                    await MqttHelper.StartAsync();

                if (MqttHelper.IsConnected)
                    await MqttHelper.Subscribe();
                else
                    MqttHelper.Resume();

                // Raised with a null sender and null arguments after every load that got past the
                // busy check, whether it succeeded or failed.
                LoadingEndEvent?.Invoke(null, null);
            }

            return true;
        }
    }
}
