/*
 * Maps a weather condition code to a list of class strings used to draw a layered weather icon.
 * GetIconClasses picks one of two static lookup tables, one with OpenWeather-style keys and one
 * with ClimaTempo-style keys, by calling OpenWeatherApi.IsOpenWeatherBasedOnPrefix. It then looks
 * up the key that OpenWeatherApi.DecodeData returns for the lowercased code. Each non-empty entry
 * mixes icon layer classes, such as a cloud, sun, moon, drops or lightning class with a colour
 * class, with one category word: sunny, partially, cloudy, rainy or storm. Empty input or an
 * unmatched key gives an empty list rather than null.
 */
using System;
using System.Collections.Generic;

namespace _torveRen.Common.Gateway
{
    /// <summary>
    /// Holds no per-instance state. Both tables are built once, when the class is first used, and
    /// every caller shares them.
    /// </summary>
    public static class WeatherProvider
    {
        /// <summary>
        /// The result is never null. Both fallbacks return a new empty list, while a hit returns
        /// the list stored in the table. For example, the OpenWeather key 01d yields
        /// "ic-weather-sun2 yellow-sun" then "sunny", in that order.
        /// </summary>
        public static List<string> GetIconClasses(string code)
        {
            // Checked before ToLower is reached, because calling ToLower on null would throw.
            if (string.IsNullOrEmpty(code))
            {
                // Null and empty input both end here, without touching either table or the
                // OpenWeatherApi helpers.
                return new List<string>();
            }

            // The prefix test sees the code as passed in, while DecodeData gets the lowercased
            // copy. Both dictionaries use the default case-sensitive string comparer and hold only
            // lowercase keys, so lowercasing first is what lets mixed-case input reach any entry
            // at all. The table choice is made before the lookup, so a decoded key is only ever
            // searched for in one table.
            if (!(OpenWeatherApi.IsOpenWeatherBasedOnPrefix(code) ? iconsForOpenWeatherCodes : iconsForClimaTempoCodes)
                .TryGetValue(OpenWeatherApi.DecodeData(code.ToLower()), out var iconClasses))
            {
                // A key the chosen table does not hold ends here with a new empty list. That
                // includes a ClimaTempo-style key looked up in the OpenWeather table, or the other
                // way round.
                return new List<string>();
            }

            // The stored list itself is returned, not a copy, so a caller that adds or removes
            // items changes the result of every later call for that code. The 50d and 50n entries
            // are empty lists, so callers cannot tell those codes from an unknown one by the
            // result alone.
            return iconClasses;
        }

        /// <summary>
        /// ClimaTempo-style entries. The category word is always the second element, after the main
        /// cloud, sun, moon or leaf class, with any extra layers following it. Keys ending in n are
        /// night forms. Most of them swap the sun for a moon class, but 3n, 5n, 6n and 7n hold the
        /// same classes as their day keys. Suffixed forms such as 2r, 2rn, 4r, 4rn, 4t, 4tn and 3tm
        /// are separate keys, so each one needs its own entry.
        /// </summary>
        private static readonly Dictionary<string, List<string>> iconsForClimaTempoCodes = new Dictionary<string, List<string>>
        {
            {
                "1",
                new List<string>
                {
                    "ic-weather-sun2 yellow-sun",
                    "sunny"
                }
            },
            {
                "1n",
                new List<string>
                {
                    "ic-new-moon gray-moon",
                    "sunny"
                }
            },
            {
                "2",
                new List<string>
                {
                    "ic-weather-cloud2 blue-cloud", // Azul 
                    "partially",
                    "ic-weather-sun1 yellow-sun" // Sol
                }
            },
            {
                "2n",
                new List<string>
                {
                    "ic-weather-cloud4 blue-cloud", // Azul
                    "partially",
                    "ic-weather-moon2 gray-moon", // Lua
                }
            },
            {
                "2r",
                new List<string>
                {
                    "ic-weather-cloud4 black-cloud", // Preta
                    "partially",
                    "ic-weather-sun1 yellow-sun" // Sol
                }
            },
            {
                "2rn",
                new List<string>
                {
                    "ic-weather-cloud4 black-cloud", // Preta
                    "partially",
                    "ic-weather-moon2 gray-moon" // Lua
                }
            },
            {
                "3",
                new List<string>
                {
                    "ic-weather-cloud3 blue-cloud", // Azul 
                    "rainy",
                    "ic-weather-drops5 black-cloud", // Chuva
                }
            },
            {
                "3n",
                new List<string>
                {
                    "ic-weather-cloud3 blue-cloud", // Azul 
                    "rainy",
                    "ic-weather-drops5 black-cloud", // Chuva
                }
            },
            {
                "3tm",
                new List<string>
                {
                    "ic-weather-cloud4 black-cloud", // Preta
                    "cloudy"
                }
            },
            {
                "4",
                new List<string>
                {
                    "ic-weather-cloud3 black-cloud", // Preta
                    "rainy",
                    "ic-weather-sun1 yellow-sun", // Sol
                    "ic-weather-drops2 black-cloud", // Chuva
                }
            },
            {
                "4n",
                new List<string>
                {
                    "ic-weather-cloud3 black-cloud", // Preta
                    "rainy",
                    "ic-weather-moon1 gray-moon", // Lua
                    "ic-weather-drops2 black-cloud" // Chuva
                }
            },
            {
                "4r",
                new List<string>
                {
                    "ic-weather-cloud3 black-cloud", // Preta
                    "rainy",
                    "ic-weather-sun1 yellow-sun", // Sol
                    "ic-weather-drops1 black-cloud" // Chuva
                }
            },
            {
                "4rn",
                new List<string>
                {
                    "ic-weather-cloud3 black-cloud", // Preta
                    "rainy",
                    "ic-weather-moon1 gray-moon", // Lua
                    "ic-weather-drops1 black-cloud" // Chuva
                }
            },
            {
                "4t",
                new List<string>
                {
                    "ic-weather-cloud4 black-cloud", // Preta
                    "rainy",
                    "ic-weather-sun1 yellow-sun", // Sol
                    "ic-weather-drops2 black-cloud", // Chuva,
                    "ic-weather-lightning2 orange-sunset", // Relampago
                }
            },
            {
                "4tn",
                new List<string>
                {
                    "ic-weather-cloud4 black-cloud", // Preta
                    "rainy",
                    "ic-weather-moon1 gray-moon", // Lua
                    "ic-weather-drops2 black-cloud", // Chuva
                    "ic-weather-lightning2 orange-sunset", // Relampago
                }
            },
            {
                "5",
                new List<string>
                {
                    "ic-weather-cloud4 black-cloud", // Preta
                    "rainy",
                    "ic-weather-drops5 black-cloud" // Chuva
                }
            },
            {
                "5n",
                new List<string>
                {
                    "ic-weather-cloud4 black-cloud", // Preta
                    "rainy",
                    "ic-weather-drops5 black-cloud" // Chuva
                }
            },
            {
                "6",
                new List<string>
                {
                    "ic-weather-cloud4 black-cloud", // Preta
                    "storm",
                    "ic-weather-drops1 black-cloud", // Chuva,
                    "ic-weather-lightning2 orange-sunset", // Relampago
                }
            },
            {
                "6n",
                new List<string>
                {
                    "ic-weather-cloud4 black-cloud", // Preta
                    "storm",
                    "ic-weather-drops1 black-cloud", // Chuva
                    "ic-weather-lightning2 orange-sunset", // Relampago
                }
            },
            {
                "7",
                new List<string>
                {
                    "ic-weather-leaf green-leaf", // Verde
                    "sunny"
                }
            },
            {
                "7n",
                new List<string>
                {
                    "ic-weather-leaf green-leaf", // Verde
                    "sunny"
                }
            },
            {
                "8",
                new List<string>
                {
                    "ic-weather-cloud4 black-cloud", // Preta
                    "partially",
                    "ic-weather-snow black-cloud" // Neve
                }
            },
            {
                "8n",
                new List<string>
                {
                    "ic-weather-cloud4 black-cloud", // Preta
                    "partially",
                    "ic-weather-moon1 black-cloud",
                    "ic-weather-snow black-cloud" // Neve
                }
            },
            {
                "9",
                new List<string>
                {
                    "ic-weather-cloud2 blue-cloud", // Azul
                    "partially",

                    "ic-weather-sun2 yellow-sun", // Sol
                }
            },
            {
                "9n",
                new List<string>
                {
                    "ic-weather-cloud2 black-cloud", // Preta
                    "partially",
                    "ic-weather-moon1 gray-moon" // Lua
                }
            }
        };

        /// <summary>
        /// OpenWeather-style entries keyed by two digits plus d or n. Here the category word is the
        /// last element, not the second as in the ClimaTempo table, so code that needs it cannot
        /// use one fixed index for both tables. Day and night share the same classes for 04, 09 and
        /// 11. Only the listed group numbers exist, and any other code falls through to the empty
        /// result in GetIconClasses.
        /// </summary>
        private static readonly Dictionary<string, List<string>> iconsForOpenWeatherCodes = new Dictionary<string, List<string>>
        {
            {
                "01d",
                new List<string>
                {
                    "ic-weather-sun2 yellow-sun",
                    "sunny",
                }
            },
            {
                "01n",
                new List<string>
                {
                    "ic-weather-moon2 gray-moon",
                    "sunny",
                }
            },
            {
                "02d",
                new List<string>
                {
                    "ic-weather-cloud2 blue-cloud", // Azul
                    "ic-weather-sun1 yellow-sun", // Sol
                    "partially"
                }
            },
            {
                "02n",
                new List<string>
                {
                    "ic-weather-cloud4 black-cloud", // Preta
                    "ic-weather-moon2 gray-moon", // Lua
                    "partially"
                }
            },
            {
                "03d",
                new List<string>
                {
                    "ic-weather-cloud4 blue-cloud", // Azul
                    "cloudy"
                }
            },
            {
                "03n",
                new List<string>
                {
                    "ic-weather-cloud4 black-cloud", // Preta
                    "cloudy"
                }
            },
            {
                "04d",
                new List<string>
                {
                    "ic-weather-cloud4 black-cloud", // Preta
                    "cloudy",
                }
            },
            {
                "04n",
                new List<string>
                {
                    "ic-weather-cloud4 black-cloud", // Preta
                    "cloudy",
                }
            },
            {
                "09d",
                new List<string>
                {
                    "ic-weather-cloud3 black-cloud", // Preta
                    "ic-weather-drops5 black-cloud", // Chuva
                    "rainy"
                }
            },
            {
                "09n",
                new List<string>
                {
                    "ic-weather-cloud3 black-cloud", // Preta
                    "ic-weather-drops5 black-cloud", // Chuva
                    "rainy"
                }
            },
            {
                "10d",
                new List<string>
                {
                    "ic-weather-cloud3 blue-cloud", // Azul
                    "ic-weather-drops5 black-cloud", // Chuva
                    "ic-weather-sun1 yellow-sun", // Sol
                    "rainy"
                }
            },
            {
                "10n",
                new List<string>
                {
                    "ic-weather-cloud3 blue-cloud", // Azul
                    "ic-weather-drops5 black-cloud", // Chuva
                    "ic-weather-moon1 gray-moon", // Lua,
                    "rainy"
                }
            },
            {
                "11d",
                new List<string>
                {
                    "ic-weather-cloud4 black-cloud", // Preta
                    "ic-weather-drops1 black-cloud", // Chuva
                    "ic-weather-lightning2 orange-sunset", // Relampago
                    "storm"
                }
            },
            {
                "11n",
                new List<string>
                {
                    "ic-weather-cloud4 black-cloud", // Preta
                    "ic-weather-drops1 black-cloud", // Chuva
                    "ic-weather-lightning2 orange-sunset", // Relampago
                    "storm"
                }
            },
            {
                "13d",
                new List<string>
                {
                    "ic-weather-cloud4 black-cloud", // Preta
                    "ic-weather-snow black-cloud", // Neve
                    "cloudy"
                }
            },
            {
                "13n",
                new List<string>
                {
                    "ic-weather-cloud4 black-cloud", // Preta
                    "ic-weather-moon1 black-cloud", // Preta
                    "ic-weather-snow black-cloud", // Neve
                    "cloudy"
                }
            },
            {
                "50d",
                new List<string>()
            },
            {
                "50n",
                new List<string>()
            }
        };
    }
}
