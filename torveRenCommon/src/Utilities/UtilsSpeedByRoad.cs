/*
 * Classifies a located position as an unpaved, urban, fast or undefined road. It uses the road
 * surface, the road type, the speed limit and the street name attached to the location, checked
 * against fixed word lists. Surface is checked first, then urban rules, then fast rules. Any error
 * is logged and yields UNDEFINED_ROAD.
 */
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Log;
using System;
using System.Collections.Generic;
using System.Linq;
using static _torveRen.Common.Log.Logger;

namespace _torveRen.Common.Utilities
{
    public static class UtilsSpeedByRoad
    {
        public static EnumRoadType GetEnumRoadType(LocationNew location)
        {
            try
            {
                if (location == null)
                    return EnumRoadType.UNDEFINED_ROAD;

                // Surface and road type are lowercased to match the lowercase lists. Road type is
                // also trimmed, and the street is uppercased for the street-name lists. A missing
                // speed counts as 0.
                var surface = location.RoadInfo?.Surface?.ToLower() ?? string.Empty;
                var roadType = location.RoadInfo?.RoadType?.Trim().ToLower() ?? string.Empty;
                int speed = location.RoadInfo?.Speed ?? 0;
                var streetName = location.Street?.ToUpper() ?? string.Empty;
                var streetNumber = location.StreetNumber ?? string.Empty;

                // A terrain surface wins over every other rule, even a motorway type or a high
                // speed.
                if (GetTerrainSurfaces.Contains(surface))
                {
                    return EnumRoadType.UNPAVED_ROAD;
                }
                else if (GetUrbanRoads.Contains(roadType) ||
                         ((GetRoads.Contains(roadType) || GetUrbanStreetName.Any(x => streetName.Contains(x))) && (speed > 0 && speed <= 50))
                         || string.IsNullOrEmpty(streetNumber) && speed == 0 && GetUrbanStreetName.Any(x => streetName.Contains(x))
                    ) 
                {
                    return EnumRoadType.URBAN_ROAD;
                }
                else if (speed > 60 || GetFastRoads.Contains(roadType) || GetFastStreetName.Any(x => streetName.Contains(x)) || (GetRoads.Contains(roadType) && speed == 0)) 
                {
                    return EnumRoadType.FAST_ROAD;
                }

                return EnumRoadType.UNDEFINED_ROAD;
            }
            catch (Exception ex)
            {
                Logger.CaptureException(ex, LogLevel.ERROR, Application.ALIVE);
                return EnumRoadType.UNDEFINED_ROAD;
            }
        }

        /// <summary>
        /// Lowercase road types, compared after trimming and lowercasing.
        /// </summary>
        public static List<string> GetFastRoads { get; } = new List<string>()
        {
            "motorway",
            "trunk",
            "motorway_link",
            "trunk_link",
        };

        public static List<string> GetRoads { get; } = new List<string>()
        {
            "primary",
            "secondary",
            "tertiary",
            "road",
            "primary_link",
            "secondary_link",
            "tertiary_link",
        };

        public static List<string> GetUrbanRoads { get; } = new List<string>()
        {
            "residential",
            "living_street",
            "service",
            "bus_guideway",
            "construction",
            "abutters",
            "pedestrian"
        };

        public static List<string> GetRuralRoads { get; } = new List<string>()
        {
            "track",
            "unclassified",
        };

        /// <summary>
        /// Lowercase surface values. Any one of these classifies the position as unpaved before the
        /// other lists are consulted.
        /// </summary>
        public static List<string> GetTerrainSurfaces { get; } = new List<string>()
        {
            "unpaved",
            "dirt",
            "earth",
            "mud",
            "sand",
            "ground",
            "wood",
            "fine_gravel",
            "gravel",
            "pebblestone",
            "grass_paver",
            "grass",
            "compacted",
            "sett",
            "cobblestone",
            "paving_stones",
            "plastic"
        };

        public static List<string> GetRuralStreetName { get; } = new List<string>()
        {
            "ESTRADA",
            "ESTR.",
            
        };

        /// <summary>
        /// Uppercase fragments matched as substrings of the uppercased street name.
        /// </summary>
        public static List<string> GetUrbanStreetName { get; } = new List<string>()
        {
            "R.",
            "RUA",
        };

        public static List<string> GetFastStreetName { get; } = new List<string>()
        {
            "RODOVIA",
            "ROD.",
        };
    }
}
