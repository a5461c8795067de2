using _torveRen.Common.Enumerator;
using System;

namespace _torveRen.Common.Utilities
{
    public static class Distance
    {
        /// <summary>
        /// Calculates the distance between two points.
        /// </summary>
        /// <param name="latitude1">First latitude.</param>
        /// <param name="longitude1">First longitude.</param>
        /// <param name="latitude2">Second latitude.</param>
        /// <param name="longitude2">Second longitude.</param>
        /// <param name="distanceType">Type of the distance. MILES or KILOMETERS</param>
        /// <returns>Distance according the distance type.</returns>
        public static double Calculate(double latitude1, double longitude1, double latitude2, double longitude2, EnumDistanceType distanceType)
        {
            double theta = longitude1 - longitude2;

            // Spherical law of cosines: the cosine of the central angle between the two points.
            double dist = (Math.Sin(Deg2Rad(latitude1)) *
                            Math.Sin(Deg2Rad(latitude2))) +
                            (Math.Cos(Deg2Rad(latitude1)) *
                            Math.Cos(Deg2Rad(latitude2)) *
                            Math.Cos(Deg2Rad(theta)));

            // Rounding can push the value just above 1 for identical points, which would make Acos
            // return NaN. Only the upper bound is clamped.
            if (dist > 1)
                dist = 1;
            dist = Math.Acos(dist);
            dist = Rad2Deg(dist);
            // Degrees times 60 gives nautical miles, times 1.1515 gives statute miles, which
            // MILES returns as they are.
            dist = dist * 60 * 1.1515;

            switch (distanceType)
            {
                case EnumDistanceType.KILOMETERS:
                    dist = dist * 1.609344;
                    break;
                case EnumDistanceType.METERS:
                    dist = dist * 1.609344 * 1000;
                    break;
            }

            return (dist);
        }

        /// <summary>
        /// Converts a value from degrees to radians.
        /// </summary>
        /// <param name="deg">Value in degrees.</param>
        /// <returns>Returns a value in radians.</returns>
        private static double Deg2Rad(double deg)
        {
            return (deg * Math.PI / 180.0);
        }

        /// <summary>
        /// Converts a value from randians to degrees.
        /// </summary>
        /// <param name="rad">Value in randians.</param>
        /// <returns>Returns a value in degrres.</returns>
        private static double Rad2Deg(double rad)
        {
            return (rad / Math.PI * 180.0);
        }
    }
}
