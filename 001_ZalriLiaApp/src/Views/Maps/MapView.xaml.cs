/*
 * Shows one map of the session's devices, with a pin for each device that has a position, keyed by
 * serial. InitAsync builds the map on the main thread and attaches GPS and status handlers to each
 * pinned device. A GPS refresh rebuilds the whole map, while a status change swaps only that
 * device's pin. ChangeMap switches between hybrid and street, saves the choice on AppViewModel and
 * raises MapTypeIsChanged, which the GPS rebuild also raises.
 */
using ZalriLia.App.Helpers;
using ZalriLia.App.ViewModels;
using ZalriLia.App.ViewModels.Devices;
using ZalriLia.App.Views.CView.Maps;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Xamarin.Forms.Xaml;

namespace ZalriLia.App.Views.Maps
{
    public partial class MapView : ContentView
    {
        #region Attributes
        /// <summary>
        /// Raised with the current map as sender, both after ChangeMap and after a GPS rebuild, so
        /// listeners also learn about a replaced map instance.
        /// </summary>
        public event EventHandler MapTypeIsChanged;
        /// <summary>
        /// Static, so every MapView instance shares one map and its pins; InitAsync only builds it
        /// the first time, and again once the session's device list has been replaced (a reload,
        /// another user signed in).
        /// </summary>
        private static ID4Map CurrentMap;
        /// <summary>
        /// The collection the current map was built from, compared by reference with
        /// ID4Session.Devices so that a replaced list forces a rebuild.
        /// </summary>
        private static ID4DevicesCollection CurrentMapDevices;
        #endregion Attributes
        #region Constructors 
        public MapView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Expects InitAsync to have set CurrentMap. Any type other than Hybrid, such as Satellite,
        /// becomes Hybrid, so repeated calls alternate Hybrid and Street.
        /// </summary>
        public void ChangeMap()
        {
            if (CurrentMap.MapType == Xamarin.Forms.Maps.MapType.Hybrid)
            {
                CurrentMap.MapType = Xamarin.Forms.Maps.MapType.Street;
            }
            else
            {
                CurrentMap.MapType = Xamarin.Forms.Maps.MapType.Hybrid;
            }
            AppViewModel.UserMapType = CurrentMap.MapType;
            MapTypeIsChanged?.Invoke(CurrentMap, new EventArgs());
        }
        public async Task InitAsync()
        {
            // Creating views, adding pins and setting Content happen on the main thread.
            await Device.InvokeOnMainThreadAsync((() => {
                // Reference comparison only: items added to the same collection do not trigger a
                // rebuild.
                if (CurrentMap == null || CurrentMapDevices != ID4Session.Devices)
                {
                    CurrentMapDevices = ID4Session.Devices;
                    CurrentMap = new ID4Map();
                    CurrentMap.PropertyChanged += Map_PropertyChanged;
                    CurrentMap.Devices = new Dictionary<string, ID4DevicePin>();
                    foreach (var device in ID4Session.Devices)
                    {
                        // Devices with a zero coordinate (no position) get no pin, so no GPS or
                        // status handlers either.
                        if (device.Longitude != 0 && device.Latitude != 0)
                        {
                            var pin = new ID4DevicePin(device);
                            device.GpsRefreshedEvent += Device_GpsRefreshedEvent;
                            device.OnStatusChanged+= Device_OnStatusChanged;
                            CurrentMap.Devices.Add(device.Serial, pin);
                            CurrentMap.Pins.Add(pin);
                        }
                    }
                    // Fits the camera to the pins just added; the list is a copy of the
                    // dictionary's values.
                    MapsHelper.SetToCenterAndZoom(CurrentMap, new List<ID4DevicePin>(CurrentMap.Devices.Values));
                } 
                // Assigned even when the shared map is reused, so each MapView instance displays
                // it.
                Content = CurrentMap;
            }));
        }
        #endregion Constructors

        #region Events

        /// <summary>
        /// Rebuilds the whole map from every session device with a position whenever any device's
        /// GPS refreshes, then raises MapTypeIsChanged with the new map.
        /// </summary>
        private async void Device_GpsRefreshedEvent(object sender, System.EventArgs e)
        {
            await Device.InvokeOnMainThreadAsync((() => {
                CurrentMap = new ID4Map();
                CurrentMap.PropertyChanged += Map_PropertyChanged;



                CurrentMap.Devices = new Dictionary<string, ID4DevicePin>();
                foreach (var device in ID4Session.Devices)
                {
                    // Detaching before attaching keeps each device at one handler of each kind
                    // across repeated rebuilds. It also leaves devices that have lost their
                    // position with no handlers.
                    device.GpsRefreshedEvent -= Device_GpsRefreshedEvent;
                    device.OnStatusChanged -= Device_OnStatusChanged;
                    // As in InitAsync, a device with no position gets no pin and no handlers.
                    if (device.Longitude == 0 || device.Latitude == 0)
                        continue;
                    var pin = new ID4DevicePin(device);
                    device.GpsRefreshedEvent += Device_GpsRefreshedEvent;
                    device.OnStatusChanged += Device_OnStatusChanged;

                    CurrentMap.Devices.Add(device.Serial, pin);
                    CurrentMap.Pins.Add(pin);
                }
                MapsHelper.SetToCenterAndZoom(CurrentMap, new List<ID4DevicePin>(CurrentMap.Devices.Values));
                Content = CurrentMap;

            }));
            // Raised only after the main-thread rebuild has finished, so CurrentMap is already the
            // new map.
            MapTypeIsChanged?.Invoke(CurrentMap, new EventArgs());
        }

        /// <summary>
        /// Replaces one device's pin without rebuilding the map. The serial must already have a
        /// pin, because the dictionary indexer throws KeyNotFoundException otherwise. Handlers are
        /// only attached to devices that got a pin. The new pin gets its Address from GetAddress
        /// before it is added.
        /// </summary>
        private async Task _RefreshOnMap(ID4Device device)
        {
            await Device.InvokeOnMainThreadAsync((() => {

                var oldPin = CurrentMap.Devices[device.Serial];
                CurrentMap.Pins.Remove(oldPin);
                var newPin = new ID4DevicePin(device);
                newPin.Address = newPin.GetAddress();
                CurrentMap.Devices[device.Serial] = newPin;
                CurrentMap.Pins.Add(newPin);


            }));

        }

        private async void Device_OnStatusChanged(object sender, EventArgs e)
        {
            // Senders that are not an ID4Device are ignored.
            var device = sender as ID4Device;
            if (device != null)
            {

                await _RefreshOnMap(device);
            }

        }

        private void Map_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }
        #endregion Events

        #region Methods 


        /// <summary>
        /// Spherical mean of positions: each point becomes a unit vector, the vectors are averaged,
        /// and the mean is converted back to latitude and longitude. Example: (0,0) and (0,90) give
        /// x=0.5, y=0.5, z=0, so longitude atan2(0.5,0.5)=45° and latitude atan2(0,0.707)=0, which
        /// gives (0,45).
        /// </summary>
        private Position? GetMapCenter(List<Position> points)
        {
            // A single point is returned unchanged, and an empty list yields null, so no division
            // by zero happens.
            if (points.Count == 1)
            {
                return points[0];
            };

            if (points.Count == 0)
            {
                return null;
            };

            double x = 0;
            double y = 0;
            double z = 0;

            double lat;
            double lon;
            foreach (var point in points)
            {
                lat = GeographyUtils.ToRadians(point.Latitude);
                lon = GeographyUtils.ToRadians(point.Longitude);
                x += Math.Cos(lat) * Math.Cos(lon);
                y += Math.Cos(lat) * Math.Sin(lon);
                z += Math.Sin(lat);
            }

            int total = points.Count;

            x = x / total;
            y = y / total;
            z = z / total;

            var centralLongitude = Math.Atan2(y, x);
            var centralSquareRoot = Math.Sqrt((x * x) + (y * y));
            // Latitude is measured against the vector's length in the equatorial plane, so
            // averaging does not need to produce a unit vector.
            var centralLatitude = Math.Atan2(z, centralSquareRoot);

            double newLat = GeographyUtils.ToDegrees(centralLatitude);
            double newLong = GeographyUtils.ToDegrees(centralLongitude);

            return new Position(
                newLat,
                newLong
                );
        }
        #endregion Methods


    }
}
