using System;

namespace _torveRen.Common.Gateway
{
    /// <summary>
    /// Weather icons from OpenWeather are kept with a provider prefix ("ow_01d") so that they are
    /// told apart from ClimaTempo codes ("1n"); DecodeData gives back the provider's own code.
    /// </summary>
    public static class OpenWeatherApi
    {
        private const string prefix = "ow_";

        public static bool IsOpenWeatherBasedOnPrefix(string code)
        {
            return code != null && code.StartsWith(prefix, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// The code without the provider prefix; a code without it is returned as it is.
        /// </summary>
        public static string DecodeData(string code)
        {
            return IsOpenWeatherBasedOnPrefix(code) ? code.Substring(prefix.Length) : code;
        }
    }
}
