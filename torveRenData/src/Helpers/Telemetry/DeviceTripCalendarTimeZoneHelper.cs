/*
 * Resolves a calendar time zone id by trimming it, and uses America/Sao_Paulo when it is null or
 * blank.
 */
namespace _torveRen.Data.Helpers.Telemetry
{
	public static class DeviceTripCalendarTimeZoneHelper
	{
		public const string DefaultTimeZoneId = "America/Sao_Paulo";

		public static string Resolve(string timeZoneId)
		{
			return string.IsNullOrWhiteSpace(timeZoneId) ? DefaultTimeZoneId : timeZoneId.Trim();
		}
	}
}
