using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms.Maps;

namespace ZalriLia.App.Helpers
{
    public static class MapsHelper
    {
        /// <summary>
        /// Mean radii for the haversine distance. GeoCodeCalc holds the same values, and
        /// SetToCenterAndZoom uses that copy.
        /// </summary>
        public const double EarthRadiusInMiles = 3956.0;
        public const double EarthRadiusInKilometers = 6367.0;

        /// <summary>
        /// Centres on the midpoint of the pins' bounding box. A null or empty list leaves the map
        /// unchanged.
        /// </summary>
        public static void SetToCenterAndZoom(Map customMap, List<Views.CView.Maps.ID4DevicePin> pins)
        {
            if (pins == null || pins.Count == 0)
                return;

            var listLat = new List<double>();
            var listLong = new List<double>();

            foreach (var pin in pins)
            {
                listLat.Add(pin.Position.Latitude);
                listLong.Add(pin.Position.Longitude);
            }

            var minimumLat = listLat.Min();
            var maximumLat = listLat.Max();
            var minimumLong = listLong.Min();
            var maximumLong = listLong.Max();

            var itemCenterLatitude = (minimumLat + maximumLat) / 2;
            var itemCenterLongitude = (minimumLong + maximumLong) / 2;

            // Distance is the diagonal from the box's south-west corner to its north-east corner,
            // in kilometres. A single pin gives 0.
            var distance = GeoCodeCalc.CalcDistance(
                                    minimumLat,
                                    minimumLong,
                                    maximumLat,
                                    maximumLong,
                                    GeoCodeCalcMeasurement.Kilometers);

            // The radius is 2.5 times that diagonal so the pins sit well inside the view. For
            // example, a 4 km diagonal gives a 10 km radius.
            customMap.MoveToRegion(
                MapSpan.FromCenterAndRadius(
                    new Position(itemCenterLatitude, itemCenterLongitude), Distance.FromKilometers(distance * 2.5)));
        }

        /// <summary>
        /// This methid may convert a value in radian.
        /// </summary>
        /// <param name="val">Value</param>
        /// <returns>Rad</returns>
        public static double ToRadian(double val)
        {
            // 180 degrees gives π.
            return val * (Math.PI / 180);
        }

        /// <summary>
        /// This method may return the difference of two values in radian.
        /// </summary>
        /// <param name="val1">First value</param>
        /// <param name="val2">Second value</param>
        /// <returns>Rad</returns>
        public static double DiffRadian(double val1, double val2)
        {
            // Order matters: the result is val2 minus val1, both in radians.
            return ToRadian(val2) - ToRadian(val1);
        }

        /// <summary>
        /// This methid may return the distance between two locations base on the Geo Latitude and Longitude values.
        /// </summary>
        /// <param name="lat1"></param>
        /// <param name="lng1"></param>
        /// <param name="lat2"></param>
        /// <param name="lng2"></param>
        /// <returns></returns>
        public static double CalcDistance(double lat1, double lng1, double lat2, double lng2)
        {
            // Defaults to miles, while the Position extension below returns kilometres.
            return CalcDistance(lat1, lng1, lat2, lng2, GeoCodeCalcMeasurement.Miles);
        }

        /// <summary>
        /// A simple GeoLauttitude and Longitude extended method to get distance between two Position
        /// </summary>
        /// <param name="p1"></param>
        /// <param name="p2"></param>
        /// <returns>Return a double Km </returns>
        public static double CalcDistance(this Position p1, Position p2)
        {
            return CalcDistance(p1.Latitude, p1.Longitude, p2.Latitude, p2.Longitude, GeoCodeCalcMeasurement.Kilometers);
        }

        /// <summary>
        /// This methid may return the distance between two locations base on the Geo Latitude and Longitude values.
        /// </summary>
        /// <param name="lat1"></param>
        /// <param name="lng1"></param>
        /// <param name="lat2"></param>
        /// <param name="lng2"></param>
        /// <param name="m"></param>
        /// <returns></returns>
        public static double CalcDistance(double lat1, double lng1, double lat2, double lng2, GeoCodeCalcMeasurement m)
        {
            // This methid may return the radius by Mile
            var radius = EarthRadiusInMiles;

            // This methid may check the measurement is Kilometers to change the radius to KM
            if (m == GeoCodeCalcMeasurement.Kilometers)
                radius = EarthRadiusInKilometers;

            // Haversine formula. Math.Min(1, ...) stops rounding error from pushing the Asin
            // argument above 1, which would give NaN. Example: 1 degree of latitude on the
            // kilometre radius is 6367 × π/180 ≈ 111.1 km.
            return radius * 2 * Math.Asin(Math.Min(1,
                                                Math.Sqrt(
                                                        (Math.Pow(Math.Sin(DiffRadian(lat1, lat2) / 2.0), 2.0))
                                                        +
                                                        (Math.Cos(ToRadian(lat1))
                                                            * Math.Cos(ToRadian(lat2))
                                                            * Math.Pow(Math.Sin(DiffRadian(lng1, lng2) / 2.0), 2.0))
                                                        )
                                            )
                                        );
        }

        // Declare Enum for using a defined measurment
        public enum GeoCodeCalcMeasurement : int
        {
            /// <summary>
            /// Only Kilometers changes the radius. Every other value, including undefined ones,
            /// uses miles.
            /// </summary>
            Miles = 0,
            Kilometers = 1
        }

        // GeoCodeCalc Class
        public static class GeoCodeCalc
        {
            //Mean radius of earth    
            public const double EarthRadiusInMiles = 3956.0;
            public const double EarthRadiusInKilometers = 6367.0;

            /// <summary>
            /// This methid may convert a value in radian.
            /// </summary>
            /// <param name="val">Value</param>
            /// <returns>Rad</returns>
            public static double ToRadian(double val)
            {
                return val * (Math.PI / 180);
            }

            /// <summary>
            /// This method may return the difference of two values in radian.
            /// </summary>
            /// <param name="val1">First value</param>
            /// <param name="val2">Second value</param>
            /// <returns>Rad</returns>
            public static double DiffRadian(double val1, double val2)
            {
                return ToRadian(val2) - ToRadian(val1);
            }

            /// <summary>
            /// This methid may return the distance between two locations base on the Geo Latitude and Longitude values.
            /// </summary>
            /// <param name="lat1"></param>
            /// <param name="lng1"></param>
            /// <param name="lat2"></param>
            /// <param name="lng2"></param>
            /// <returns></returns>
            public static double CalcDistance(double lat1, double lng1, double lat2, double lng2)
            {
                // Also defaults to miles.
                return CalcDistance(lat1, lng1, lat2, lng2, GeoCodeCalcMeasurement.Miles);
            }

            /// <summary>
            /// This methid may return the distance between two locations base on the Geo Latitude and Longitude values.
            /// </summary>
            /// <param name="lat1"></param>
            /// <param name="lng1"></param>
            /// <param name="lat2"></param>
            /// <param name="lng2"></param>
            /// <param name="m"></param>
            /// <returns></returns>
            public static double CalcDistance(double lat1, double lng1, double lat2, double lng2, GeoCodeCalcMeasurement m)
            {
                // This methid may return the radius by Mile
                var radius = EarthRadiusInMiles;

                // This methid may check the measurement is Kilometers to change the radius to KM
                if (m == GeoCodeCalcMeasurement.Kilometers)
                    radius = EarthRadiusInKilometers;

                // Same formula as the outer CalcDistance. A change to one must be copied to the
                // other, or the two will give different results.
                return radius * 2 * Math.Asin(Math.Min(1,
                                                    Math.Sqrt(
                                                            (Math.Pow(Math.Sin(DiffRadian(lat1, lat2) / 2.0), 2.0))
                                                            +
                                                            (Math.Cos(ToRadian(lat1))
                                                                * Math.Cos(ToRadian(lat2))
                                                                * Math.Pow(Math.Sin(DiffRadian(lng1, lng2) / 2.0), 2.0))
                                                            ))
                                            );
            }
        }
    }
}
