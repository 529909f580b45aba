/*
 * Loads the users a device is shared with and exposes them as Shares for binding. LoadItemsCommand
 * runs RefreshShares. It asks the IService from DependencyService for the shared users of this
 * device's serial, passing the current user's token, and parses the reply's Detail as a JSON array
 * of SettingsRights. A failed reply or any exception leaves Shares as an empty collection.
 */
using ZalriLia.App.Helpers;
using ZalriLia.App.Interfaces;
using ZalriLia.Lib.Models;
using ZalriLia.Lib.Models.MasterData;
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using ZalriLia.Lib.Models.MasterData.Customers;
using Xamarin.Forms;
using Newtonsoft.Json.Linq;

namespace ZalriLia.App.ViewModels.Devices
{
    public class DeviceShareViewModel : AppViewModel
    {
        public ICommand LoadItemsCommand { get; set; }
        public string Serial => ID4Device.Serial;
        public string DeviceName => ID4Device.DeviceName;
        public ID4LightDeviceViewModel ID4Device { get; private set; }

        public ObservableCollection<SettingsRights> Shares { get; set; } = new ObservableCollection<SettingsRights>();

        public DeviceShareViewModel(ID4LightDeviceViewModel device)
        {
            ID4Device = device;
            LoadItemsCommand = new Command(async () => await RefreshShares());
        }

        public async Task RefreshShares()
        {
            // IsBusy is checked before try, so a refresh asked for while one runs returns without
            // clearing the IsBusy of the running one.
            if (IsBusy)
                return;
            try
            {
                IsBusy = true;
                var result = await DependencyService.Get<IService>().GetSharedUsers(Serial, AppViewModel.CurrentUser?.Token);

                if (result.Success)
                {
                    // Detail is formatted into a string first, so a null Detail becomes an empty
                    // string; JArray.Parse rejects it, and the catch then yields an empty list.
                    var data = ((JArray.Parse(string.Format("{0}", result.Detail))).ToObject(typeof(SettingsRights[])) as SettingsRights[]);
                    // Shares is replaced rather than filled, and its auto-property raises nothing,
                    // so the single OnPropertyChanged in finally is what updates the view.
                    Shares = new ObservableCollection<SettingsRights>(data);
                }
                else
                {
                    Shares = new ObservableCollection<SettingsRights>();
                }
            }
            catch (Exception)
            {
                Shares = new ObservableCollection<SettingsRights>();
                
            }
            finally
            {
                IsBusy = false;
                OnPropertyChanged(nameof(Shares));
            }
        }
    }
}
