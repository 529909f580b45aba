// Stand-in for Xamarin.Forms.Maps: a Map view that keeps its pins, map type and visible region,
// with the geographic value types the app uses; drawing the map would be a renderer's.
using System;
using System.Collections.ObjectModel;

namespace Xamarin.Forms.Maps
{
    public enum MapType
    {
        Street,
        Hybrid
    }

    public enum PinType
    {
        Generic
    }

    public class Map : View
    {
        public static readonly BindableProperty MapTypeProperty = BindableProperty.Create(nameof(MapType), typeof(MapType), typeof(Map), MapType.Street);

        private MapSpan _VisibleRegion;

        public MapType MapType
        {
            get => (MapType)GetValue(MapTypeProperty);
            set => SetValue(MapTypeProperty, value);
        }

        public ObservableCollection<Pin> Pins { get; } = new ObservableCollection<Pin>();

        public MapSpan VisibleRegion
        {
            get => _VisibleRegion;
            private set
            {
                _VisibleRegion = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// VisibleRegion changes here at once. In Xamarin.Forms.Maps, MoveToRegion only asks the
        /// renderer to move, and VisibleRegion follows once the native map has moved.
        /// </summary>
        public void MoveToRegion(MapSpan region)
        {
            VisibleRegion = region;
        }
    }

    public class Pin
    {
        public PinType Type { get; set; }

        public Position Position { get; set; }

        public string Label { get; set; }

        public string Address { get; set; }
    }

    public struct Position
    {
        /// <summary>
        /// Coordinates are kept as given. Xamarin.Forms.Maps clamps latitude to −90…90 and
        /// longitude to −180…180.
        /// </summary>
        public Position(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; }

        public double Longitude { get; }
    }

    public struct Distance
    {
        private Distance(double kilometers)
        {
            Kilometers = kilometers;
        }

        public double Kilometers { get; }

        public static Distance FromKilometers(double kilometers)
        {
            return new Distance(kilometers);
        }
    }

    /// <summary>The region within a radius around a centre.</summary>
    public class MapSpan
    {
        private MapSpan(Position center, Distance radius)
        {
            Center = center;
            Radius = radius;
        }

        public Position Center { get; }

        public Distance Radius { get; }

        public static MapSpan FromCenterAndRadius(Position center, Distance radius)
        {
            return new MapSpan(center, radius);
        }
    }

    public static class GeographyUtils
    {
        public static double ToRadians(double degrees)
        {
            return degrees * Math.PI / 180;
        }

        public static double ToDegrees(double radians)
        {
            return radians * 180 / Math.PI;
        }
    }
}
