// Stand-in for Xamarin.Essentials (not served here): the GPS answers the position in INFOGEO_GPS ("lat,long"),
// none when it is "nenhuma", else a fixed point in Porto Alegre, RS.
using System;
using System.Globalization;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public class Location
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }

    public static class Geolocation
    {
        /// <summary>
        /// Never throws the three exceptions below, as Xamarin.Essentials can.
        /// </summary>
        public static Task<Location> GetLastKnownLocationAsync()
        {
            var gps = Environment.GetEnvironmentVariable("INFOGEO_GPS") ?? "-30.0277,-51.2287";
            if (gps == "nenhuma")
                return Task.FromResult<Location>(null);
            var position = gps.Split(',');
            return Task.FromResult(new Location
            {
                Latitude = double.Parse(position[0], CultureInfo.InvariantCulture),
                Longitude = double.Parse(position[1], CultureInfo.InvariantCulture)
            });
        }
    }

    public class FeatureNotSupportedException : NotSupportedException { }

    public class FeatureNotEnabledException : InvalidOperationException { }

    public class PermissionException : UnauthorizedAccessException { }
}
