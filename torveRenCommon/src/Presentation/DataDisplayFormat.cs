/*
 * Formats device location context and coordinates as display strings. Coordinates are turned into
 * whole degrees, minutes and seconds with a hemisphere letter, so the sign of the input is shown
 * only by that letter.
 */
using System;
using _torveRen.Common.Domain;

namespace _torveRen.Common.Presentation
{
    public static class DataDisplayFormat
    {
        public static string EncodeLocationContext(DevicePointOfInterest poi, DeviceGeoFence geo, bool withTime)
        {
            if (poi == null && geo == null)
                return string.Empty;

            if (poi == null || geo == null)
            {
                // Exactly one of the two is present here, so the null-coalescing picks whichever
                // exists.
                return withTime ? poi?.NameFormatted ?? geo?.NameFormatted : poi?.Name ?? geo?.Name;
            }
            
            return withTime 
                ? string.Join(", ", poi.NameFormatted, geo.NameFormatted)
                : string.Join(", ", poi.Name, geo.Name);
        }

        public static string FormatCoordinate(DeviceMetricTelemetryPosition p)
        {
            return EncodeLat(p.Latitude) + ", " + EncodeLng(p.Longitude);
        }

        public static string EncodeLat(double lat)
        {
            ParseDecimalGraus(lat, out int deg, out int min, out int sec);

            return $"{deg}º {min}'' {sec}' {(lat < 0 ? "S" : "N")}";
        }

        public static string EncodeLng(double lng)
        {
            ParseDecimalGraus(lng, out int deg, out int min, out int sec);

            return $"{deg}º {min}'' {sec}' {(lng < 0 ? "W" : "E")}";
        }

        public static void ParseDecimalGraus(double coord, out int deg, out int min, out int sec)
        {
            // Rounds to whole arc seconds first, then splits them. Example: 10.2625 gives 36945
            // seconds, so 10 degrees, 945 left, 15 minutes, 45 seconds. Abs drops the sign from
            // each part.
            sec = (int)Math.Round(coord * 3600);
            deg = Math.Abs(sec / 3600);
            sec = Math.Abs(sec % 3600);
            min = sec / 60;
            sec = sec % 60;
        }
    }
}
