/*
 * Provides static helpers for vehicle telemetry. They derive a position status from GPS, CAN-bus
 * and event data, match a point against geofence polygons and point-of-interest circles, test time
 * windows, pick a speed limit and flag lost connections. The status helpers form one chain:
 * GetStatus picks a tracer, Xirgo or generic CAN path, and the tracer path splits again into a
 * general rule set and a sugar-cane harvester rule set, each a fixed priority order of tests.
 * Other helpers build 1-Wire iButton ids with their CRC-8, queue driver-registration commands, and
 * format maintenance messages in Portuguese. The rest convert numbers, dates, enums and text, and
 * compress bytes with Zstandard. The class holds no fields, so calls share no state and may come
 * in any order.
 */
namespace _torveRen.Common.Utilities {
    using _torveRen.Common.Abstractions;
    using _torveRen.Common.Data.General;
    using _torveRen.Common.Domain;
    using _torveRen.Common.Enumerator;
    using _torveRen.Common.Maps;
    using _torveRen.Common.Tracking.Command;
    using Newtonsoft.Json;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Globalization;
    using System.Linq;
    using System.Reflection;
    using System.Text;
    using System.Text.RegularExpressions;
    using ZstdSharp;

    public static class Utils
    {

        /// <summary>
        /// Returns qnt digit characters; qnt of zero or less gives an empty string.
        /// </summary>
        public static string GenerateRandomNumbers(int qnt)
        {
            var rand = new Random();
            var result = "";
            for (int i = 0; i < qnt; i++)
            {
                Random r = new Random(Guid.NewGuid().GetHashCode());
                // r, reseeded from a Guid hash on each pass, picks an exclusive upper bound from 2
                // to 8, and rand then draws below it. If r gives 5, the digit is 1 to 4, so the
                // digits 0, 8 and 9 never appear.
                result += rand.Next(1, r.Next(2, 9)).ToString();
            }
            return result;
        }

        /// <summary>
        /// Strips every double-quote character, not only surrounding ones; null or empty input
        /// gives an empty string.
        /// </summary>
        public static string FormatStringFromCSV(string text)
        {
            if (string.IsNullOrEmpty(text))
                return string.Empty;

            return text.Replace("\"", string.Empty);
        }

        /// <summary>
        /// Keeps only the digits and parses them, so "AB-12.3" gives 123 and a minus sign is lost.
        /// Null input, input with no digits (empty string) and values beyond Int32 all throw and
        /// are caught, returning 0.
        /// </summary>
        public static int OnlyNumeric(string value)
        {
            try
            {
                return System.Convert.ToInt32(Regex.Replace(value, @"[^\d]", string.Empty));
            }
            catch
            {
                return 0;
            }
        }

        /// <summary>
        /// Expresses dividend as a percentage of divisor rounded to two decimals; 30 minutes of 2
        /// hours gives 25. A zero dividend returns 0 without looking at divisor.
        /// </summary>
        public static double GetPercentageFromTimeSpan(TimeSpan dividend, TimeSpan divisor)
        {
            if (dividend.TotalSeconds == 0)
                return 0;
            else
                return Math.Round((double)dividend.Ticks / (double)divisor.Ticks * 100, 2);
        }

        /// <summary>
        /// Entry point of the status chain: returns null when either argument is null, then checks
        /// the device's IsTracer flag before IsXirgo, so a device with both set takes the tracer
        /// rules.
        /// </summary>
        public static EnumPositionStatus? GetStatus(this IDevicePosition deviceGps, Device device)
        {
            if (device == null || deviceGps == null)
                return null;

            if (device.IsTracer)
                return deviceGps.GetPositionStatusTracer(device);
            else if (device.IsXirgo)
            {
                // The Xirgo tests run in priority order: working beats moving, and moving beats a
                // running engine. A null IsWorking or EngineRunning counts as false.
                if (deviceGps.IsWorking.GetValueOrDefault())
                    return EnumPositionStatus.OPERATION;
                else if (deviceGps.IsMoving)
                    return EnumPositionStatus.DISPLACEMENT;
                else if (deviceGps.EngineRunning.GetValueOrDefault())
                    return EnumPositionStatus.STOPPED;
                else
                    return EnumPositionStatus.STOPPED_OFF;
            }
            else
                return deviceGps.GetPositionStatus(device);
        }

        /// <summary>
        /// Generic CAN rules. Status is only produced when DeviceCanBus exists, RpmMax is null or
        /// above 1800, and Ignition is 6 or 7. For example, RpmMax 1500 or Ignition 5 returns null.
        /// </summary>
        private static EnumPositionStatus? GetPositionStatus(this IDevicePosition deviceGps, Device device)
        {
            if (deviceGps?.DeviceCanBus == null)
                return null;

           if ((deviceGps.DeviceCanBus?.RpmMax == null || deviceGps.DeviceCanBus?.RpmMax > 1800) && deviceGps.Ignition == 7)
                return EnumPositionStatus.STOPPED_OFF;
           else if ((deviceGps.DeviceCanBus?.RpmMax == null || deviceGps.DeviceCanBus?.RpmMax > 1800) && deviceGps.Ignition == 6)
            {
                // CAN speed is preferred; the GPS speed is used only when the CAN speed is null.
                if ((deviceGps.DeviceCanBus?.Speed ?? deviceGps.Speed) > 0)
                {
                    // When the device declares RPM among its CAN information, movement with Rpm 0
                    // is reported as STOPPED_OFF instead of DISPLACEMENT.
                    if (device.CanInformation.ContainsFlag(new List<Enum> { EnumCanInformation.RPM }))
                        return deviceGps.Rpm > 0 ? EnumPositionStatus.DISPLACEMENT : EnumPositionStatus.STOPPED_OFF;
                    else
                        return EnumPositionStatus.DISPLACEMENT;
                }
                else
                {
                    // se rpm maior que zero e a media do rpm maior que zero
                    if (deviceGps.DeviceCanBus?.Rpm is > 0 && deviceGps.DeviceCanBus?.RpmAverage is > 0)
                        return EnumPositionStatus.STOPPED;

                    // se rpm  igual zero e a media do rpm igual zero
                    if (deviceGps.DeviceCanBus?.Rpm is 0 && deviceGps.DeviceCanBus?.RpmAverage is 0)
                        return EnumPositionStatus.STOPPED_OFF;

                    // Reached only when Rpm and RpmAverage are not both positive and not both
                    // zero, for example when one is null. A stringer-decrease event then means the
                    // engine is off.
                    if (deviceGps.DeviceComm?.Events != null && deviceGps.DeviceComm.Events.Contains(EnumBelbeVikEvent.STRINGER_EVENT_DECREASE))
                        return EnumPositionStatus.STOPPED_OFF;

                    // Last resort: the EngineRunning flag, with null counted as off.
                    return deviceGps.EngineRunning.GetValueOrDefault() ? EnumPositionStatus.STOPPED : EnumPositionStatus.STOPPED_OFF;
                }
            }
            else
                return null;
        }

        /// <summary>
        /// Requires DeviceComm, since both tracer rule sets read its Events; returns null without
        /// it. Only the COLHEDORA_CANA subtype uses the sugar-cane rules.
        /// </summary>
        private static EnumPositionStatus? GetPositionStatusTracer(this IDevicePosition value, Device device)
        {
            if (value.DeviceComm == null)
                return null;

            if (device.SubType != EnumFipeSubType.COLHEDORA_CANA)
                return value.GetStatusTracerGeneral(device);
            else
                return value.GetStatusTracerSugarCane();
        }

        /// <summary>
        /// An IOP event outranks every other test and gives WAITING even while moving.
        /// </summary>
        private static EnumPositionStatus? GetStatusTracerGeneral(this IDevicePosition value, Device device)
        {
            if (value.DeviceComm.Events != null && value.DeviceComm.Events.Contains(EnumBelbeVikEvent.IOP))
                return EnumPositionStatus.WAITING;

            // Movement is any positive GPS speed, CAN speed or CAN average speed; comparisons
            // against a missing DeviceCanBus evaluate to false.
            if (value.Speed > 0
                || value.DeviceCanBus?.Speed > 0
                || value.DeviceCanBus?.SpeedAverage > 0)
            {
                // While moving, any sign of implement activity means OPERATION: a Seed value of
                // any kind (even 0, since only null is excluded), or a positive seed frequency,
                // seed average, spray flow, cut pressure or extractor RPM. Extractor RPM is
                // ignored for DISTRIBUIDOR. When stopped, positive Rpm and RpmAverage, or a
                // stringer-increase event, give STOPPED; anything else gives STOPPED_OFF.
                if (value.DeviceCanBus?.Seed == null
                    && !(value.DeviceCanBus?.SeedFreq > 0)
                    && !(value.DeviceCanBus?.SeedAvg > 0)
                    && !(value.DeviceCanBus?.SprayFlow > 0)
                    && !(value.DeviceCanBus?.CutPressure > 0)
                    && (!(value.DeviceCanBus?.ExtractorRpm > 0) || device.SubType == EnumFipeSubType.DISTRIBUIDOR))
                    return EnumPositionStatus.DISPLACEMENT;
                else
                    return EnumPositionStatus.OPERATION;
            }
            else if (value.DeviceCanBus?.Rpm > 0 && value.DeviceCanBus?.RpmAverage > 0)
                return EnumPositionStatus.STOPPED;
            else if ((value.DeviceComm.Events?.Contains(EnumBelbeVikEvent.STRINGER_EVENT_INCREASE) ?? false)
                && (value.DeviceComm.Events?.Contains(EnumBelbeVikEvent.STRINGER_EVENT_INCREASE) ?? false))
                return EnumPositionStatus.STOPPED;
            else
                return EnumPositionStatus.STOPPED_OFF;
        }

        private static EnumPositionStatus? GetStatusTracerSugarCane(this IDevicePosition value)
        {
            // Every branch overwrites this start value. Mixed RPM readings fall through to the
            // final STOPPED: Rpm 0 with RpmAverage 5 matches neither the both-positive nor the
            // both-zero test. A missing DeviceCanBus makes both RPM values null and gives
            // STOPPED_OFF.
            var service = EnumPositionStatus.STOPPED_OFF;

            // Branch order sets priority: IOP, then elevator on, then speed, then RPM. A missing
            // Events list or DeviceCanBus makes the tests that need it fail.
            if (value.DeviceComm.Events?.Contains(EnumBelbeVikEvent.IOP) ?? false)
                service = EnumPositionStatus.SYRUP_SUPPLY;
            else if (value.DeviceCanBus?.ElevatorStatus == 1)
                service = EnumPositionStatus.OPERATION;
            else if (value.Speed > 0
                || value.DeviceCanBus?.Speed > 0
                || value.DeviceCanBus?.SpeedAverage > 0)
                service = EnumPositionStatus.DISPLACEMENT;
            else if (value.DeviceCanBus?.Rpm > 0 && value.DeviceCanBus?.RpmAverage > 0)
                service = EnumPositionStatus.STOPPED;
            else if (value.DeviceCanBus?.Rpm == 0 && value.DeviceCanBus?.RpmAverage == 0)
                service = EnumPositionStatus.STOPPED_OFF;
            else if (value.DeviceComm.Events?.Contains(EnumBelbeVikEvent.STRINGER_EVENT_DECREASE) ?? false)
                service = EnumPositionStatus.STOPPED_OFF;
            else if (value.DeviceComm.Events?.Contains(EnumBelbeVikEvent.STRINGER_EVENT_INCREASE) ?? false)
                service = EnumPositionStatus.STOPPED;
            else if (value.DeviceCanBus?.Rpm == null && value.DeviceCanBus?.RpmAverage == null)
                service = EnumPositionStatus.STOPPED_OFF;
            else if (value.DeviceCanBus?.Rpm == 0 && value.DeviceCanBus?.RpmAverage == 0)
                service = EnumPositionStatus.STOPPED_OFF;
            else
                service = EnumPositionStatus.STOPPED;

            return service;
        }        

        /// <summary>
        /// Returns the most recently created geofence whose polygon contains the point, or null
        /// when the list is null, empty or has no match.
        /// </summary>
        public static DeviceGeoFence CheckPointInPolygon(this PointData point, List<GeoFence> areas)
        {
            if (areas == null || areas.Count <= 0)
                return null;

            // CreationTime ordering decides between overlapping fences.
            var geoFence = areas?.Where(x => Maps.Point.IsInsidePolygon(point, x.Points))
                .OrderByDescending(x => x.CreationTime)
                .FirstOrDefault();
            if (geoFence == null)
                return null;

            // AreaTypeId is turned into a string, and MaxTimeInMinutes becomes MaxTimeIn.
            return new DeviceGeoFence
            {
                Id = geoFence.ID_String,
                Name = geoFence.Name,
                Description = geoFence.Description,
                IsControlArea = geoFence.IsControlArea,
                IsWorkedArea = geoFence.IsWorkedArea,
                IsDistributionArea = geoFence.IsDistributionArea,
                AreaTypeId = geoFence.AreaTypeId.ToString(),
                MaxTimeIn = geoFence.MaxTimeInMinutes
            };
        }

        /// <summary>
        /// Returns the matching point of interest whose circle contains the point, or null for an
        /// empty list or no match.
        /// </summary>
        public static DevicePointOfInterest CheckPointInPolygon(this PointData point, List<PointOfInterest> circle)
        {
            // Verifica se o caminhão esta na area do circulo de algum POI
            DevicePointOfInterest pointOfInterestResume = null;
            if (circle.Count > 0)
            {
                var pointOfInterest = circle
                    .Where(x =>
                    {
                        var distanceByLatLng = Geo.GetDistance(point, new PointData()
                        {
                            Latitude = x.Point.Latitude,
                            Longitude = x.Point.Longitude
                        }, EnumDistanceType.KILOMETERS);

                        // Distance is in kilometres, so Radius is divided by 1000: a radius of 250
                        // allows 0.25 km. A radius of zero or less falls back to 0.1 km.
                        return distanceByLatLng <= (x.Radius > 0 ? x.Radius / 1000f : 0.1);
                    })
                    .OrderByDescending(x => x.Priority)
                    .ThenBy(x => x.Distance)
                    .FirstOrDefault();

                if (pointOfInterest != null)
                {
                    pointOfInterestResume = new DevicePointOfInterest
                    {
                        Id = pointOfInterest.ID_String,
                        Radius = pointOfInterest.Radius,
                        Distance = pointOfInterest.Distance,
                        Point = pointOfInterest.Point,
                        Code = pointOfInterest.Code,
                        Name = pointOfInterest.Name,
                        Description = pointOfInterest.Description,
                        NotIn = false,
                        AreaTypeId = pointOfInterest.AreaTypeId.ToString(),
                        MaxTimeIn = pointOfInterest.MaxTimeInMinutes
                    };
                }

            }

            return pointOfInterestResume;
        }

        /// <summary>
        /// Hour-only window test. A null period counts as inside and a disabled period as outside;
        /// the inversion is not applied to either case.
        /// </summary>
        public static bool IsOutsidePeriod(Period period, DateTime localDateTime)
        {
            if (period == null)
                return false;

            if (!period.Enabled)
                return true;

            // Start is inclusive and End exclusive. With Start 8 and End 18, 17:59 is inside and
            // 18:00 is outside. InvertHour then swaps the meaning.
            var outside = period.Start > localDateTime.Hour || period.End <= localDateTime.Hour;

            return (period.InvertHour ?? false) ? !outside : outside;
        }

        /// <summary>
        /// Hour-and-minute window test. A null period is inside and a disabled one outside; seconds
        /// of localDateTime are dropped.
        /// </summary>
        public static bool IsOutsidePeriodTime(Period period, DateTime localDateTime)
        {
            if (period == null)
                return false;
            var outside = !period.Enabled;
            if (period.Enabled)
            {
                // An End of 24 is read as 23:59, the last minute a clock time can reach.
                var end = period.End == 24 ? 23 : period.End;
                var endMinute = period.End == 24 ? 59 : period.EndMinutes;
                var periodStart = new TimeSpan(0, period.Start, period.StartMinutes, 0);
                var periodEnd = new TimeSpan(0, end, endMinute, 0);
                var actual = new TimeSpan(0, localDateTime.Hour, localDateTime.Minute, 0);
                // Both bounds are exclusive. With 08:00 to 18:30, 08:00 and 18:30 are outside
                // while 08:01 and 18:29 are inside. InvertHour flips the result only for enabled
                // periods.
                outside = !(actual > periodStart) || !(actual < periodEnd);
                outside = (period.InvertHour ?? false) ? !outside : outside;
            }

            return outside;
        }

        /// <summary>
        /// Chooses the speed limit for a position: 0 without a location, and a null setting is
        /// treated as AUTOMATIC.
        /// </summary>
        public static double? GetMaxSpeedByRoute(DeviceRoadSpeedSetting roadSpeedSetting, LocationNew location, int deviceMaxSpeed)
        {
            if (location == null)
                return 0;

            if (roadSpeedSetting == null)
                roadSpeedSetting = new DeviceRoadSpeedSetting { SpeedSetting = EnumFleetPolicySpeedSetting.AUTOMATIC };

            switch (roadSpeedSetting.SpeedSetting)
            {
                case EnumFleetPolicySpeedSetting.AUTOMATIC:
                    // AUTOMATIC uses the road's own speed, or deviceMaxSpeed when the road has
                    // none, and never reaches the per-road-type table.
                    return location.RoadInfo?.Speed ?? deviceMaxSpeed;
                case EnumFleetPolicySpeedSetting.HYBRID:
                    // HYBRID uses a positive road speed; a missing or zero road speed breaks out
                    // to the configured per-road-type value. Every other setting goes straight
                    // there.
                    if (location.RoadInfo?.Speed > default(int))
                        return location.RoadInfo.Speed.Value;
                    else
                        break;
            }

            // For example, HYBRID with road speed 0 on URBAN_ROAD and UrbanRoad 60 returns 60. A
            // null road type returns null.
            var speed = GetMaxSpeedConfigurated(roadSpeedSetting, location.RoadType);
            if (speed == null)
                return null;

            return speed.GetValueOrDefault();
        }

        /// <summary>
        /// Returns the configured limit for the road type, or null when the type or setting is
        /// missing or the setting is AUTOMATIC.
        /// </summary>
        public static int? GetMaxSpeedConfigurated(DeviceRoadSpeedSetting roadSpeedSetting, EnumRoadType? roadType)
        {
            if (!roadType.HasValue || roadSpeedSetting == null || roadSpeedSetting.SpeedSetting == EnumFleetPolicySpeedSetting.AUTOMATIC)
                return null;

            // A road type outside the four listed gives 0, not null.
            int? speed = roadType switch
            {
                EnumRoadType.FAST_ROAD => roadSpeedSetting.FastRoad,
                EnumRoadType.UNPAVED_ROAD => roadSpeedSetting.UnpavedRoad,
                EnumRoadType.URBAN_ROAD => roadSpeedSetting.UrbanRoad,
                EnumRoadType.UNDEFINED_ROAD => roadSpeedSetting.UndefinedRoad,
                _ => 0,
            };

            return speed;
        }

        /// <summary>
        /// Reads a public property by exact name through reflection. A null data or an unknown
        /// property name throws.
        /// </summary>
        public static object GetValueFromDynamicObject(object data, string proporty)
        {
            return data.GetType().GetProperty(proporty).GetValue(data, null);
        }

        /// <summary>
        /// Judges lost connection by the age of CreationTime against the UTC clock. Fixed devices
        /// are lost after 10 minutes with ignition ON or 120 minutes with ignition OFF; mobile
        /// devices are lost after 3 days.
        /// </summary>
        public static bool HasLostConnection(DeviceGps gps)
        {
            var utcNow = DateTimeUtil.UtcNow;

            if (!gps.IsMobile)
            {
                var span = utcNow.Subtract(gps.CreationTime);

                // A missing DeviceInput or any other ignition value never counts as lost for a
                // fixed device.
                if ((gps.DeviceInput?.Ignition == EnumEventType.ON.ToInt())
                    && (span.TotalMinutes >= 10))
                {
                    return true;
                }

                if ((gps.DeviceInput?.Ignition == EnumEventType.OFF.ToInt())
                    && span.TotalMinutes >= 120)
                {
                    return true;
                }
            }
            else
            {
                var _delayConfig = DateTimeUtil.UtcNow.Subtract(gps.CreationTime);

                if (_delayConfig.TotalDays >= 3)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Builds a Portuguese maintenance message. A null type or value, or an unlisted type,
        /// gives an empty string.
        /// </summary>
        public static string GetMaintenancePendingText(EnumMaintenancePreventiveType? type, long? valueUntilReview)
        {
            if (type == null || valueUntilReview == null)
                return "";

            switch (type)
            {
                case EnumMaintenancePreventiveType.KM:

                    {
                        // Integer division by 1000: 2500 gives 2 km remaining, and anything from
                        // -999 to 999 becomes 0 and is reported as overdue by 0 km.
                        var restante = (valueUntilReview / 1000) ?? 0;
                        if (restante <= 0)
                        {
                            return $"Manutenção atrasada em {Math.Abs(restante)} km";
                        }

                        return $"Faltam {restante} km para a próxima manutenção";
                    }

                case EnumMaintenancePreventiveType.DATE:
                    {
                        // The value is read as ticks, and its absolute value in whole days is
                        // shown. The sign alone decides between upcoming and overdue, and "dia" is
                        // used only for exactly one day.
                        var days = TimeSpan.FromTicks(Math.Abs(valueUntilReview.Value)).Days;

                        if (days == 0)
                        {
                            return "Próxima manutenção programada para hoje";
                        }

                        string diasText = days > 1 ? "dias" : "dia";
                        if (valueUntilReview > 0)
                        {
                            return $"Próxima manutenção em {days} {diasText}";
                        }
                        else
                        {
                            return $"Manutenção atrasada em {days} {diasText}";
                        }
                    }

                case EnumMaintenancePreventiveType.HOURMETER_ENGINE:
                case EnumMaintenancePreventiveType.HOURMETER_INDUSTRIAL:
                    {
                        // Integer division by 60: 150 gives 2 hours, while -59 to 59 becomes 0 and
                        // reads as overdue by 0 hours.
                        var hours = (valueUntilReview / 60) ?? 0;
                        if (hours <= 0)
                        {
                            return $"Manutenção atrasada em {Math.Abs(hours)} horas";
                        }

                        return $"Próxima manutenção em {hours} horas";
                    }
            }

            return "";
        }

        /// <summary>
        /// Reads an integer as hundredths: 1234 gives 12.34.
        /// </summary>
        public static double IntToDouble(this int value)
        {
            return Math.Round((value / 100.0), 2);
        }

        /// <summary>
        /// Inverse of IntToDouble: rounds to two decimals, formats, strips the decimal separator
        /// and parses.
        /// </summary>
        public static int DoubleToInt(double value)
        {
            // For 12.3 in a culture with two default decimal digits, "12.30" becomes 1230. A
            // result beyond Int32 fails to parse and returns 0.
            if (int.TryParse(Math.Round(value, 2).ToString("F").Replace(".", string.Empty).Replace(",", string.Empty), out int result))
                return result;

            return 0;
        }

        /// <summary>
        /// Uses the platform's default encoding, so the bytes depend on the runtime.
        /// </summary>
        public static byte[] ToBytes(string value)
        {
            return Encoding.Default.GetBytes(value);
        }

        /// <summary>
        /// Two uppercase hex digits, zero-padded: 10 gives "0A".
        /// </summary>
        public static string ByteToHex(byte value)
        {
            return System.Convert.ToString(value, 16).PadLeft(2, '0').ToUpper();
        }

        /// <summary>
        /// Sums all bytes modulo 256: 200 plus 100 gives 44. Empty data gives 0.
        /// </summary>
        public static byte Checksum(byte[] data)
        {
            byte checksum = 0;
            foreach (var num in data)
            {
                // Byte compound addition wraps silently in the default unchecked context.
                checksum += num;
            }

            return checksum;
        }

        /// <summary>
        /// Dallas/Maxim 1-Wire CRC-8, with the reflected polynomial 0x8C processed
        /// least-significant bit first. Empty data gives 0.
        /// </summary>
        public static byte CRCiButton(Byte[] data)
        {
            byte CRC = 0;

            foreach (var next in data)
            {
                CRC = (byte)(CRC ^ next);

                for (int i = 0; i < 8; i++)
                {
                    if ((CRC & 1) > 0)
                        CRC = (byte)((CRC >> 1) ^ 0x8C);
                    else
                        CRC >>= 1;
                }
            }
            return CRC;
        }


        /// <summary>
        /// Realiza validação de plaqueta iButton
        /// </summary>
        /// <param name="s"></param>
        public static byte[] iButtonCompleteId(string s, byte ManufacturerId = 0x52)
        {
            string temp = s;
            // Seven ROM bytes, starting with family code 0x01. Slots 1 to 5 are filled below and
            // slot 6 stays 0.
            byte[] ibutton = new byte[] { 0x01, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
            byte[] barray = new byte[8];

            // Numeric text is read as an unsigned integer, and hex text is padded to 10 digits
            // first. Text that is neither keeps the eight zero bytes.
            if (Validate.IsNumeric(temp))
                barray = Convert.ValueToHexByteArray(UInt64.Parse(temp));

            else if (Validate.IsHexadecimal(temp))
            {
                temp = temp.PadLeft(10, '0');
                barray = Convert.HexToArray(temp);
            }

            byte[] subst = Convert.Reverse(barray);

            // c counts every nonzero byte of subst and decides how slot 5 is set.
            var c = subst.Count(b => b != 0);

            for (int i = 0; i < 4; i++)
            {
                ibutton[i + 1] = subst[i];
            }

            // With exactly three nonzero bytes slot 5 gets ManufacturerId, with four it takes
            // subst[4], and otherwise it stays 0.
            if (c == 3)
                ibutton[5] = ManufacturerId;
            else if (c == 4)
                ibutton[5] = subst[4];

            byte crc = Utils.CRCiButton(ibutton);
            byte[] retorno = new byte[8];

            // Copies the seven bytes in reverse into slots 7 to 1, so the family code ends up
            // last.
            for (int i = 7; i >= 1; i--)
            {
                retorno[i] = ibutton[7 - i];
            }

            // The CRC of the seven bytes goes first, giving the eight-byte id in reversed order.
            retorno[0] = crc;

            return retorno;
        }

        /// <summary>
        /// Converts each numeric or hex card string to a full iButton id, sends the ids in
        /// driver-registration commands, and finally sends the anti-theft mode command. Other
        /// strings are skipped.
        /// </summary>
        public static void iButtonAddDriver(List<string> s, Device device, User user, List<string> names)
        {

            var key = new List<string>();
            // qnt becomes the ManufacturerId byte passed to iButtonCompleteId; 82 equals the
            // default 0x52. The two frequency tests apply only when QuantityOfCardsPerReader is
            // positive.
            var qnt = 82;

            if (user != null && user.RfidSetting?.Frequency == EnumRfidFrequency._1346_MHZ
                                    && user?.RfidSetting?.QuantityOfCardsPerReader > 0)
                qnt = 32;

            if (user != null && user.RfidSetting?.Frequency == EnumRfidFrequency._125_KHZ
                                    && user?.RfidSetting?.QuantityOfCardsPerReader > 0)
                qnt = 18;

            foreach (var temp in s)
            {
                if (Validate.IsNumeric(temp) || Validate.IsHexadecimal(temp))
                {
                    var iButton = iButtonCompleteId(temp, (byte)qnt);
                    var completeId = Convert.ByteToHex(iButton);
                    key.Add(completeId);
                }
            }

            var iButtonKey = key;
            var totalDriverIbutton = iButtonKey.Count;
            // The number of commands is the count divided by 40, rounded up. For example, 95 ids
            // give 2 full cycles plus a rest of 15, so 3 commands with offsets 0, 40 and 80.
            var qtdCycles = (int)(totalDriverIbutton / (double)40);
            var qtdRest = totalDriverIbutton % 40;
            var qtdTotal = qtdCycles + (qtdRest > 0 ? 1 : 0);

            var command = new CommandProtocolFactory(device).GetProtocol();


            // Each command gets the whole key list and the names, plus its offset. With no valid
            // ids the loop does not run.
            for (var i = 0; i < qtdTotal; i++)
            {
                if (i == 0)
                    new CommandManager(false).Create(command.AddDriverID(iButtonKey, 0, false, names));
                else
                    new CommandManager(false).Create(command.AddDriverID(iButtonKey, (i * 40), false, names));
            }

            // The anti-theft command is created after all driver commands, even when no ids were
            // valid.
            new CommandManager(false).Create(command.SetAntiTheftMode(device.iButtonEnabled ? 1 : 0,
                device.IsAntiTheft ? 1 : 0, device.OutputAntiTheft, device.Type.ToInt(), false, 0, user?.RfidSetting?.Timeout ?? 0));
        }

        /// <summary>
        /// Lazily yields each calendar date from start to end inclusive, after converting both ends
        /// to E_SOUTH_AMERICA_STANDARD_TIME. When start is after end, nothing is yielded.
        /// </summary>
        public static IEnumerable<DateTime> EachInterval(this Interval interval)
        {
            var start = DateTimeUtil.ToLocal(interval.Start, EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME).Date;
            var end = DateTimeUtil.ToLocal(interval.End, EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME).Date;
            for (var day = start.Date; day.Date <= end.Date; day = day.AddDays(1))
            {
                yield return day;
            }
        }

        /// <summary>
        /// Uses the machine's local time zone, not the fixed zone above. It steps from the exact
        /// start time without truncating: 08:30 to 10:15 yields 08:30 and 09:30.
        /// </summary>
        public static IEnumerable<DateTime> EachIntervalByHour(this Interval interval)
        {
            var start = interval.Start.ToLocalTime();
            var end = interval.End.ToLocalTime();
            for (var hour = start; hour <= end; hour = hour.AddHours(1))
            {
                yield return hour;
            }
        }

        /// <summary>
        /// Gera intervalos semanais dentro do intervalo, considerando segunda a sábado.
        /// </summary>
        /// <param name="interval">intervalo de datas.</param>
        public static List<Interval> WeeklyIntervals(Interval interval)
        {
            var weeks = new List<Interval>();
            foreach (var day in EachInterval(interval))
            {
                // Only Mondays start a week, so days before the first Monday in the interval
                // belong to no week.
                if (day.DayOfWeek == DayOfWeek.Monday)
                {
                    // A week runs Monday plus 5 days, through Saturday. Near the end of the
                    // interval it is shortened to end on the interval's last day.
                    int days = 5;
                    // day is a local date while interval.End.Date is taken as stored. A Monday
                    // three days before End gives days = 3, a Monday-to-Thursday interval.
                    double value = interval.End.Date.Subtract(day.Date).TotalDays;
                    if (value < days)
                        days = (int)value;

                    weeks.Add(new Interval(DateTimeUtil.ToUtc(day.Date, EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME), DateTimeUtil.ToUtc(day.Date.AddDays(days), EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME)));
                }

            }

            return weeks;
        }

        /// <summary>
        /// FormD splits accented letters into a base letter and combining marks, and the marks are
        /// dropped: "ção" gives "cao". Null input throws.
        /// </summary>
        public static string RemoveAccentuation(string input)
        {
            var normalized = input.Normalize(NormalizationForm.FormD);
            var sb = new StringBuilder();

            foreach (var ch in normalized)
            {
                if (CharUnicodeInfo.GetUnicodeCategory(ch) != UnicodeCategory.NonSpacingMark)
                {
                    sb.Append(ch);
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// Tries, in order, a culture-dependent general parse, the exact dd/MM/yyyy form and a
        /// spreadsheet serial number. Ambiguous day/month text is settled by the first parse.
        /// Anything else gives null.
        /// </summary>
        public static DateTime? ConvertDateTime(string dateFromConvert)
        {
            if (DateTime.TryParse(dateFromConvert, out DateTime data))
                return data;

            if (DateTime.TryParseExact(dateFromConvert, "dd/MM/yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime dataBrazil))
                return dataBrazil;

            //numero
            if (double.TryParse(dateFromConvert, out var dias))
            {
                if (DateTime.TryParse("1900-01-01", out var date1900))
                {
                    // Serial n maps to n - 2 days after the 1900 base, the usual offset for
                    // spreadsheet serials that start at 1 and count a nonexistent leap day. A
                    // fraction adds a time of day.
                    var dataExcel = date1900.AddDays(dias - 2);
                    if (DateTime.TryParse(dataExcel.ToString(), out var dateConverter))
                    {
                        return dateConverter;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Serializes every value of T as a JSON object from its integer value to its description,
        /// whatever enumValue is passed.
        /// </summary>
        public static string EnumToDictionary<T>(T enumValue) where T : Enum
        {
            var options = new Dictionary<int, string>();

            foreach (T value in Enum.GetValues(typeof(T)))
            {
                string description = value.GetDescription();
                // Dictionary.Add throws when two enum names share one integer value.
                options.Add(System.Convert.ToInt32(value), description);
            }

            return Newtonsoft.Json.JsonConvert.SerializeObject(options);

        }

        /// <summary>
        /// Finds the first declared enum member whose Description matches, ignoring case and
        /// accents, so "Manutencao" matches "Manutenção". A type that is not an enum, or no match,
        /// throws ArgumentException.
        /// </summary>
        public static T GetEnumValueByDescription<T>(string description)
        {
            Type enumType = typeof(T);
            if (!enumType.IsEnum)
            {
                throw new ArgumentException($"{enumType} não é um tipo de enum.");
            }

            // GetFields also returns the enum's instance value field; it has no Description, so it
            // never matches, like any member without the attribute.
            foreach (var field in enumType.GetFields())
            {
                var attribute = (DescriptionAttribute)Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute));
                if (attribute != null &&
                    RemoveAccentuation(attribute.Description)
                    .Equals(RemoveAccentuation(description), StringComparison.OrdinalIgnoreCase))
                {
                    return (T)field.GetValue(null);
                }
            }

            throw new ArgumentException($"Nenhum valor com a descrição '{description}' encontrado no enum {enumType}.");
        }

        /// <summary>
        /// Zstandard compression at the library's default level. ToArray copies the result into a
        /// new array.
        /// </summary>
        public static byte[] Compress(byte[] data)
        {
            using var compressor = new Compressor();
            var compressed = compressor.Wrap(data);
            return compressed.ToArray();
        }

        /// <summary>
        /// Reverses Compress; the input must be a Zstandard frame.
        /// </summary>
        public static byte[] Decompress(byte[] compressedData)
        {
            using var decompressor = new Decompressor();
            var decompressed = decompressor.Unwrap(compressedData);
            return decompressed.ToArray();
        }
    }
}
