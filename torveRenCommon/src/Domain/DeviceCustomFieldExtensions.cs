/*
 * Resolves device settings by preferring a value stored in the device's string custom-field
 * collection and falling back to the matching typed property on the device. Each public getter
 * passes a field key and its fallback into a private parse helper. That helper calls
 * GetCustomFieldValue for a trimmed string and then tries to parse it. A missing, blank or
 * unparseable field yields the fallback, so a custom field can override a property but never erase
 * it.
 */
using System;
using System.Linq;
using System.Globalization;

namespace _torveRen.Common.Domain
{
    public static class DeviceCustomFieldExtensions
    {
        /// <summary>
        /// Looks up the key exactly first and only then scans for a case-insensitive match, so a
        /// key stored as "tankvolume" still answers "TankVolume". An exact match with a blank value
        /// returns null without trying other casings. When nothing matches at all, the default
        /// pair's null Value also becomes null.
        /// </summary>
        public static string GetCustomFieldValue(this Device device, string key)
        {
            _ = device ?? throw new ArgumentNullException(nameof(device));

            if (string.IsNullOrWhiteSpace(key) || device.CustomFieldValues == null)
            {
                return null;
            }

            if (device.CustomFieldValues.TryGetValue(key, out string directValue))
            {
                return string.IsNullOrWhiteSpace(directValue) ? null : directValue.Trim();
            }

            var ignoreCaseValue = device.CustomFieldValues
                .FirstOrDefault(x => string.Equals(x.Key, key, StringComparison.OrdinalIgnoreCase)).Value;

            return string.IsNullOrWhiteSpace(ignoreCaseValue) ? null : ignoreCaseValue.Trim();
        }

        public static double? GetImplementLength(this Device device)
        {
            return device.GetCustomFieldDoubleValue("ImplementLength", device.ImplementLength);
        }

        public static double? GetNumberOfLines(this Device device)
        {
            return device.GetCustomFieldDoubleValue("NumberOfLines", device.NumberOfLines);
        }

        public static double? GetNumberOfSprayNozzles(this Device device)
        {
            return device.GetCustomFieldDoubleValue("NumberOfSprayNozzles", device.NumberOfSprayNozzles);
        }

        public static double? GetImplementCapacity(this Device device)
        {
            return device.GetCustomFieldDoubleValue("ImplementCapacity", device.ImplementCapacity);
        }

        public static double? GetLineSpacing(this Device device)
        {
            return device.GetCustomFieldDoubleValue("LineSpacing", device.LineSpacing);
        }

        public static int? GetSeederNumberRows(this Device device)
        {
            return device.GetCustomFieldIntValue("SeederNumberRows", device.SeederNumberRows);
        }

        public static double? GetSeederBetweenRows(this Device device)
        {
            return device.GetCustomFieldDoubleValue("SeederBetweenRows", device.SeederBetweenRows);
        }

        public static double? GetFlowmeterConversion(this Device device)
        {
            return device.GetCustomFieldDoubleValue("FlowmeterConversion", device.FlowmeterConversion);
        }

        public static string GetSpraySectionsMode(this Device device)
        {
            // Unlike the numeric getters, any nonblank custom value is returned as it is, since
            // there is no parsing step that could fail here.
            return device.GetCustomFieldValue("SpraySectionsMode") ?? device.SpraySectionsMode;
        }

        public static double? GetTankVolume(this Device device)
        {
            return device.GetCustomFieldDoubleValue("TankVolume", device.TankVolume);
        }

        public static double? GetAxis2EmptyWeight(this Device device)
        {
            return device.GetCustomFieldDoubleValue("Axis2EmptyWeight", device.Axis2EmptyWeight);
        }

        public static double? GetAxis3EmptyWeight(this Device device)
        {
            return device.GetCustomFieldDoubleValue("Axis3EmptyWeight", device.Axis3EmptyWeight);
        }

        private static double? GetCustomFieldDoubleValue(this Device device, string key, double? fallbackValue)
        {
            var customValue = device.GetCustomFieldValue(key);
            if (string.IsNullOrWhiteSpace(customValue))
            {
                return fallbackValue;
            }

            if (!TryParseDouble(customValue, out var parsedValue))
            {
                return fallbackValue;
            }

            return parsedValue;
        }

        /// <summary>
        /// Parses with NumberStyles.Integer in the invariant culture only, so "12" or "-3" parse,
        /// while "12.0" or "1,000" fail and return the fallback.
        /// </summary>
        private static int? GetCustomFieldIntValue(this Device device, string key, int? fallbackValue)
        {
            var customValue = device.GetCustomFieldValue(key);
            if (string.IsNullOrWhiteSpace(customValue))
            {
                return fallbackValue;
            }

            if (!int.TryParse(customValue, NumberStyles.Integer, CultureInfo.InvariantCulture, out var parsedValue))
            {
                return fallbackValue;
            }

            return parsedValue;
        }

        /// <summary>
        /// Tries the invariant culture, then pt-BR, then the current culture, keeping the first
        /// success. NumberStyles.Float allows a decimal point but no group separators. So "2500.5"
        /// parses invariantly to 2500.5, while "2500,5" fails there and parses as 2500.5 under
        /// pt-BR, whose decimal separator is a comma.
        /// </summary>
        private static bool TryParseDouble(string value, out double parsedValue)
        {
            return double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out parsedValue)
                || double.TryParse(value, NumberStyles.Float, CultureInfo.GetCultureInfo("pt-BR"), out parsedValue)
                || double.TryParse(value, NumberStyles.Float, CultureInfo.CurrentCulture, out parsedValue);
        }
    }
}
