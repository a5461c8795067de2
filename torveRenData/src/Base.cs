/*
 * Builds a default driver journey setting with the code "default"; each call returns a new
 * instance, so a caller can change it without affecting later calls.
 */
using _torveRen.Common.Domain;
using System;

namespace _torveRen.Data
{
    public class Base
    {
        /// <summary>
        /// Static and stateless: every limit, rest period and automatic-meal value is a literal
        /// here, so a default changes only by editing this initializer; the meal feature is enabled
        /// with both meal-input hours set to 0.
        /// </summary>
        public static DriverJourneySetting GetDefaultJourney()
        {
            return new DriverJourneySetting()
            {
                Code = "default",
                MaxExtraHours = 2,
                MinBetweenJourneyRestHours = 11,
                StartFrom = new DateTime(2013, 1, 1),
                IsMondayToFriday = false,
                ConsiderNormalHourWhenOnDirectionOnly = false,
                MaxDirectionHours = 5.5,
                MinDirectionHoursRest = 0.5,
                MinRestHours = 1,
                MinBetweenJourneyRestHoursDirect = 11,
                NormalHours = 8,
                MinDistanceToConciderStartDirection = 2500,
                MaxHoursBetweenJourneyToConciderSameJourney = 6,
                AutomaticMealSetting = new AutomaticMeal()
                {
                    Enabled = true,
                    IntervalOfMeal = 60,
                    MinimumStoppedTime = 60,
                    MinimumJourneyTime = 300,
                    HourToInputMealStart = 0,
                    HourToInputMealEnd = 0
                }
            };
        }
    }
}
