/*
 * Provides geographic helpers over latitude/longitude pairs: distances, bearings, offsets, polygon
 * areas and a point-in-polygon test. The GetDistance overloads for different position types all
 * copy their coordinates into LatLngData and call one core method that uses the spherical law of
 * cosines. List overloads add up the core distance over consecutive pairs. GetAreaSize adds up
 * signed spherical triangle areas between each polygon edge and the pole, then drops the sign.
 * Private extension methods convert between degrees and radians, and none of the methods keep
 * state.
 */
using _torveRen.Common.Abstractions;
using _torveRen.Common.Data.General;
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Maps;
using static _torveRen.Common.Maps.GoogleNew;
using System;
using System.Collections.Generic;
using _torveRen.Setup.Configuration.Sections;

namespace _torveRen.Common.Utilities
{
    public static class Geo
    {
        private const double milesToKilometers = 1.609344;

        private static double ToRadians(this double degrees)
        {
            return degrees * (Math.PI / 180);
        }

        private static double ToDegrees(this double radians)
        {
            return radians * 180 / Math.PI;
        }

        private static double ToBearing(this double radians)
        {
            return (ToDegrees(radians) + 360) % 360;
        }

        /// <summary>
        /// The overloads differ in their default unit: the Google location and PointDataNew
        /// overloads default to METERS, and the rest default to KILOMETERS.
        /// </summary>
        public static double GetDistance(this PointData from, PointData to, EnumDistanceType measure = EnumDistanceType.KILOMETERS)
        {
            return GetDistance(new LatLngData { Lat = from.Latitude, Lng = from.Longitude },
                new LatLngData { Lat = to.Latitude, Lng = to.Longitude },
                measure);
        }

        public static double GetDistance(this IDevicePosition from, IDevicePosition to, EnumDistanceType measure = EnumDistanceType.KILOMETERS)
        {
            return GetDistance(new LatLngData { Lat = from.Latitude, Lng = from.Longitude },
                new LatLngData { Lat = to.Latitude, Lng = to.Longitude },
                measure);
        }

        public static double GetDistance(this IDevicePosition from, GoogleAddressGeometryLocation to, EnumDistanceType measure = EnumDistanceType.METERS)
        {
            return GetDistance(new LatLngData { Lat = from.Latitude, Lng = from.Longitude },
                new LatLngData { Lat = to.Latitude, Lng = to.Longitude },
                measure);
        }

        public static double GetDistance(this DeviceMessageNewSingle from, GoogleAddressGeometryLocation to, EnumDistanceType measure = EnumDistanceType.METERS)
        {
            // Latitude.Value and Longitude.Value throw if the telemetry has no coordinate.
            return GetDistance(new LatLngData { Lat = from.Telemetry.Latitude.Value, Lng = from.Telemetry.Longitude.Value },
                new LatLngData { Lat = to.Latitude, Lng = to.Longitude },
                measure);
        }

        public static double GetDistance(this PointDataNew from, PointDataNew to, EnumDistanceType measure = EnumDistanceType.METERS)
        {
            return (GetDistance(new LatLngData { Lat = from.Point.Latitude, Lng = from.Point.Longitude },
                new LatLngData { Lat = to.Point.Latitude, Lng = to.Point.Longitude },
                measure));
        }
        
        public static double GetDistance(this LatLngData from, LatLngData to, EnumDistanceType measure = EnumDistanceType.KILOMETERS)
        {
            var theta = from.Lng - to.Lng;
            // This is the cosine of the central angle between the two points, by the spherical law
            // of cosines.
            var distance = Math.Sin(ToRadians(from.Lat)) * Math.Sin(ToRadians(to.Lat)) + Math.Cos(ToRadians(from.Lat)) * Math.Cos(ToRadians(to.Lat)) * Math.Cos(ToRadians(theta));

            // Rounding can push the cosine slightly above 1 for identical or very close points,
            // and Math.Acos would then return NaN, so it is clamped.
            if (distance > 1)
                distance = 1;

            distance = Math.Acos(distance);
            distance = ToDegrees(distance);
            // Arc degrees times 60 nautical miles per degree times 1.1515 statute miles per
            // nautical mile: two points one degree apart along a meridian give 69.09 miles, which
            // is 111.19 km or 111189.58 m.
            distance = distance * 60 * 1.1515;

            // MILES keeps the statute-mile value.
            if (measure == EnumDistanceType.KILOMETERS)
                distance = distance * milesToKilometers;
            else if (measure == EnumDistanceType.METERS)
                distance = distance * milesToKilometers * 1000;

            // Rounding happens per call, so list totals are sums of values already rounded to two
            // decimals.
            return Math.Round(distance, 2);
        }

        public static double GetDistance(this List<IDevicePosition> coordinates, EnumDistanceType measure = EnumDistanceType.KILOMETERS)
        {
            return GetDistance(Convert.GetListLatLngData(coordinates), measure);
        }

        public static double GetDistance(this List<DeviceMetricTelemetryPosition> coordinates, EnumDistanceType measure = EnumDistanceType.KILOMETERS)
        {
            return GetDistance(Convert.GetListLatLngData(coordinates), measure);
        }

        /// <summary>
        /// Adds the distances between consecutive points in list order; an empty or one-point list
        /// returns 0, and a null list throws in the foreach.
        /// </summary>
        public static double GetDistance(this List<LatLngData> coordinates, EnumDistanceType measure = EnumDistanceType.KILOMETERS)
        {
            double distance = 0;
            LatLngData from = null;
            LatLngData to = null;

            foreach (var position in coordinates)
            {
                to = position;
                if (from != null)
                    distance += GetDistance(from, to, measure);
                from = to;
            }

            return distance;
        }

        /// <summary>
        /// Calculates the angle direction between two points
        /// </summary>
        /// <param name="from"></param>
        /// <param name="to"></param>
        /// <returns></returns>
        public static double GetAngleDirection(this LatLngData from, LatLngData to)
        {
            // Gives a rhumb-line (constant-heading) bearing: dPhi is the difference of the two
            // latitudes in Mercator projection.
            var dLon = ToRadians(to.Lng - from.Lng);
            var dPhi = Math.Log(Math.Tan(ToRadians(to.Lat) / 2 + Math.PI / 4) / Math.Tan(ToRadians(from.Lat) / 2 + Math.PI / 4));

            // When the longitude gap exceeds 180 degrees, it is wrapped to go the shorter way
            // across the antimeridian.
            if (Math.Abs(dLon) > Math.PI)
                dLon = dLon > 0 ? -(2 * Math.PI - dLon) : (2 * Math.PI + dLon);

            // Atan2 of (east, north) measures clockwise from north, and ToBearing maps it into [0,
            // 360): due east along the equator gives 90, and due north gives 0.
            return ToBearing(Math.Atan2(dLon, dPhi));
        }

        public static double AngleDirection(double lat1, double lon1, double lat2, double lon2)
        {
            return GetAngleDirection(new LatLngData { Lat = lat1, Lng = lon1 },
                new LatLngData { Lat = lat2, Lng = lon2 });
        }

        public static double AngleDirection(IDevicePosition coordinate1, IDevicePosition coordinate2)
        {
            return GetAngleDirection(new LatLngData { Lat = coordinate1.Latitude, Lng = coordinate1.Longitude },
                new LatLngData { Lat = coordinate2.Latitude, Lng = coordinate2.Longitude });
        }
        
        /// <summary>
        /// Set a deviation of a coordinate
        /// </summary>
        /// <param name="from"></param>
        /// <param name="distance">In kilometers</param>
        /// <param name="heading">The angle direction</param>
        /// <returns></returns>
        public static LatLngData SetOffset(this LatLngData from, double distance, double heading)
        {
            // Turns the distance into an angle at the earth's centre, in radians; the heading is
            // in degrees clockwise from north.
            distance = distance / GeometrySettings.EarthRadiusInKm;
            heading = Point.ToRadian(heading);
            var lat = Point.ToRadian(from.Lat);
            var lng = Point.ToRadian(from.Lng);

            // cos, sin
            var cosD = Math.Cos(distance);
            var sinD = Math.Sin(distance);
            var sinLat = Math.Sin(lat);
            var cosLat = Math.Cos(lat);

            // sin
            var sinLatD = cosD * sinLat + sinD * cosLat * Math.Cos(heading);
            var locationLng = Math.Atan2(sinD * cosLat * Math.Sin(heading), cosD - sinLat * sinLatD);
            var locationLat = Math.Asin(sinLatD);

            return new LatLngData() { Lat = Point.ToDegree(locationLat), Lng = Point.ToDegree(lng + locationLng) };
        }

        public static double GetAreaSize(this List<PointData> coordinates)
        {
            return GetAreaSize(Convert.ToListLatLngData(coordinates));
        }

        public static double GetAreaSize(this List<LatLngData> coordinates)
        {
            // 6378137.0 is the WGS84 equatorial radius in metres, so the area is in square metres,
            // and Abs removes the sign that depends on the winding order.
            return Math.Abs(ComputeSignedArea(coordinates, 6378137.0));
        }

        #region ComputeSignedArea

        private static double ComputeSignedArea(List<LatLngData> coordinates, double radius)
        {
            var size = coordinates.Count;
            // Fewer than three vertices enclose no area, so the result is 0.
            if (size < 3) { return 0; }
            double total = 0;
            // Starting from the last vertex makes the first edge the closing edge, last to first,
            // so the polygon is closed without repeating a point.
            var last = coordinates[size - 1];
            // The tangent of half the colatitude is the value PolarTriangleArea expects for each
            // vertex.
            double lastTan = Math.Tan((Math.PI / 2 - Point.ToRadian(last.Lat)) / 2);
            double lastLng = Point.ToRadian(last.Lng);
            foreach (var point in coordinates)
            {
                var tan = Math.Tan((Math.PI / 2 - Point.ToRadian(point.Lat)) / 2);
                var lng = Point.ToRadian(point.Lng);
                total += PolarTriangleArea(tan, lng, lastTan, lastLng);
                lastTan = tan;
                lastLng = lng;
            }
            return total * (radius * radius);
        }

        /// <summary>
        /// Returns the signed area, on a unit sphere, of the triangle formed by one edge and the
        /// pole.
        /// </summary>
        private static double PolarTriangleArea(double tan1, double lng1, double tan2, double lng2)
        {
            var deltaLng = lng1 - lng2;
            var t = tan1 * tan2;

            return 2 * Math.Atan2(t * Math.Sin(deltaLng), 1 + t * Math.Cos(deltaLng));
        }
        #endregion

        /// <summary>
        /// Even-odd ray test: for each edge (j to i) whose longitude range straddles the point's
        /// longitude, it works out the edge's latitude at that longitude and toggles the result
        /// when the point lies below it. An odd number of crossings means inside, and an empty
        /// polygon returns false.
        /// </summary>
        public static bool IsInsidePolygon(this List<LatLngData> polygon, LatLngData coordinate)
        {
            bool result = false;
            // j starts at the last vertex and then trails i by one, so every edge, including the
            // closing one, is visited once.
            for (int i = 0, j = polygon.Count - 1; i < polygon.Count; j = i++)
                if ((polygon[i].Lng > coordinate.Lng) != (polygon[j].Lng > coordinate.Lng) &&
                    (coordinate.Lat < (polygon[j].Lat - polygon[i].Lat) * (coordinate.Lng - polygon[i].Lng) / (polygon[j].Lng - polygon[i].Lng) + polygon[i].Lat))
                    result = !result;
            return result;
        }
    }
}
