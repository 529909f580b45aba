/*
 * Holds the settings groups of one device for a settings popup sized to 80% of the screen. The
 * constructor subscribes to the device's PropertyChanged, so a change of Connected is raised again
 * as IsConnected. Groups are appended through AddSettingsGroup and reset together by ResetAll.
 */
using ZalriLia.App.Helpers;
using ZalriLia.App.Models.Devices;
using System;
using System.Collections.ObjectModel;

namespace ZalriLia.App.ViewModels.Devices.Settings
{
    public class SettingsViewModel : AppViewModel
    {

        public ID4Device Device { get; private set; }

        public String Serial
        {
            get
            {
                return Device.Serial;
            }
        }
        public Double PopUpWidth
        {
            get
            {
                // For example, a screen width of 400 gives 320.
                return UIHelper.ScreenWidth.Value * 0.80;
            }
        }

        public Double PopUpHeight
        {
            get
            {
                return UIHelper.ScreenHeight.Value * 0.80;
            }
        }


        public ObservableCollection<ID4SettingsGroup> SettingsGroups
        {
            get;
            set;
        } = new ObservableCollection<ID4SettingsGroup>();

        public SettingsViewModel(ID4Device device)
        {
            Device = device;
            // This subscription is what makes IsConnected notify; without it, bindings would keep
            // the connection state read at first binding.
            Device.PropertyChanged += Device_PropertyChanged;
        }

        private void Device_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(Device.Connected))
                OnPropertyChanged(nameof(IsConnected));
        }

        public Boolean IsConnected
        {
            get
            {
                return Device.Connected;
            }
        }

        /// <summary>
        /// Calls Reset on each group in the order the groups were added.
        /// </summary>
        public void ResetAll()
        {
            foreach (ID4SettingsGroup item in SettingsGroups)
            {
                item.Reset();
            }
        }

        public void AddSettingsGroup(ID4SettingsGroup group)
        {
            SettingsGroups.Add(group);
        }
    }
}
