/*
 * Drives a home screen with four tabs: devices, fields, map and team. SetVisible marks one tab as
 * active, sets the title and the icon flags the view binds to, then recomputes the satellite
 * toggle through CheckSatelliteIcon. UpdateProfile separately refreshes the signed-in customer
 * from the remote service and the local database.
 */
using System;
using System.Threading.Tasks;
using ZalriLia.App.Helpers;
using ZalriLia.App.Interfaces;
using ZalriLia.App.Resx;
using ZalriLia.Lib;
using ZalriLia.Lib.Models.MasterData.Customers;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Maps;

namespace ZalriLia.App.ViewModels
{
	public class HomePageViewModel : AppViewModel
    {
        #region ---[Fields]---
        public bool _AddEnabled = false;
        private bool _SalelliteOutlineEnabled;
        private bool _SalelliteFilledEnabled;
        private bool _FilledDevices;
        private bool _FilledFields;
        private bool _FilledMap;
        private bool _FilledTeam;
        private bool _OutlineDevices;
        private bool _OutlineFields;
        private bool _OutlineMap;
        private bool _OutlineTeam;
        private string _Title;
        #endregion
        #region ---[Contructor]---
        public HomePageViewModel()
        {
            // The page opens on the devices tab, so Title, the tab flags and AddEnabled are
            // already set when the view first binds.
            SetVisible(devices: true);
        }
        #endregion
        #region ---[Properties]---
        public bool AddEnabled { get => _AddEnabled; set => SetProperty(ref _AddEnabled, value); }
        /// <summary>
        /// Update the reference data for the the current user
        /// </summary>
        /// <returns></returns>
        public async Task<string> UpdateProfile()
        {
            // Returns an empty string after a successful refresh, and also when the service gives
            // no response or an unsuccessful one; in those cases CurrentUser is left unchanged.
            // Any exception is caught and its message returned, so a non-empty result is the error
            // text.
            try
            {
                var restService = DependencyService.Get<IService>();
                var response = restService.GetProfile(CurrentUser.Token);
                if (response != null && response.Success)
                {
                    // The response Detail is turned into text, parsed as JSON and mapped to a
                    // Customer. The database helper stores it, and the value it returns becomes
                    // CurrentUser.
                    CurrentUser = await DatabaseHelper.UpdateCustomerDataAsync(JObject.Parse(response.Detail.ToString()).ToObject(typeof(Customer)) as Customer);
                }

                return string.Empty;
            }
            catch (Exception e)
            {
                return e.Message;
            }
        }
        public bool SatelliteOutlineEnabled { get => _SalelliteOutlineEnabled; set => SetProperty(ref _SalelliteOutlineEnabled, value); }
        public bool SatelliteFilledEnabled { get => _SalelliteFilledEnabled; set => SetProperty(ref _SalelliteFilledEnabled, value); }
        public bool FilledDevices { get => _FilledDevices; set => SetProperty(ref _FilledDevices, value); }
        public bool FilledFields { get => _FilledFields; set => SetProperty(ref _FilledFields, value); }
        public bool FilledMap { get => _FilledMap; set => SetProperty(ref _FilledMap, value); }
        public bool FilledTeam { get => _FilledTeam; set => SetProperty(ref _FilledTeam, value); }
        public bool OutlineDevices { get => _OutlineDevices; set => SetProperty(ref _OutlineDevices, value); }
        public bool OutlineFields { get => _OutlineFields; set => SetProperty(ref _OutlineFields, value); }
        public bool OutlineMap { get => _OutlineMap; set => SetProperty(ref _OutlineMap, value); }
        public bool OutlineTeam { get => _OutlineTeam; set => SetProperty(ref _OutlineTeam, value); }
        public string Title { get => _Title; set => SetProperty(ref _Title, value); }
        #endregion
        #region ---[Methods]---
        public void CheckSatelliteIcon()
        {
            // The satellite icons only apply on the map tab: filled when the user's map type is
            // Hybrid, outline otherwise, and both false on any other tab.
            SatelliteFilledEnabled = FilledMap && AppViewModel.UserMapType == MapType.Hybrid;
            SatelliteOutlineEnabled = FilledMap && !SatelliteFilledEnabled;

        }

        public void SetVisible(bool devices = false, bool fields = false, bool map = false, bool team = false)
        {
            // Later checks overwrite earlier ones, so with several flags true the title comes from
            // the last set flag in the order devices, fields, map, team; with none true, Title
            // keeps its previous value.
            if (devices) Title = AppResources.lblDevice;
            if (fields) Title = AppResources.Fields;
            if (map) Title = AppResources.Map;
            if (team) Title = AppResources.Groups;
            FilledDevices = devices;
            FilledFields = fields;
            FilledMap = map;
            FilledTeam = team;
            // Each outline flag is the inverse of its filled flag, so every tab shows exactly one
            // of its two icon states.
            OutlineDevices = !FilledDevices;
            OutlineFields = !FilledFields;
            OutlineMap = !FilledMap;
            OutlineTeam = !FilledTeam;
            // Adding is offered only on the devices and team tabs.
            AddEnabled = FilledDevices || FilledTeam;
            CheckSatelliteIcon();
        }
        #endregion

    }
}
