/*
 * Builds per-day work records for one driver from timestamped start and end events, and splits
 * each day's hours into normal time, 50%, 100% and 30% overtime, night portions, bank of hours,
 * missing hours and alerts. The public extension methods on List<DriverJourney> each clean the raw
 * event list by dropping, moving or inserting events and returning a list, while MaterializeNew
 * runs the calculation. MaterializeNew shifts event times by the driver's zone offset and pairs
 * events into DriverJourneyDataNew records in ComputeJourney. It then links neighbouring days in
 * CheckOvernight, runs the hour setters in a fixed order where each reads what the one before
 * wrote, and finally adds empty days and alerts. Many steps change what they receive: event times,
 * the passed lists, interval objects, and the DriverJourneySetting objects that GetRule,
 * CheckOvernight and ComputeAlerts overwrite with driver-specific values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using _torveRen.Common.Data.Device;
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Utilities;

namespace _torveRen.Data.Proxies.Device
{
    /// <summary>
    /// Has no state of its own: every member is static and works only through its arguments, so
    /// results depend on the inputs and on the objects those inputs share.
    /// </summary>
    public static class DriverJourneyExtension
    {
        /// <summary>
        /// Callers pass all events of one driver; interval is the reporting range whose days
        /// CheckDays fills when they have no record. The events are filtered, shifted and paired
        /// into day records by ComputeJourney, which empties the filtered copy, not list itself.
        /// Every day that is not a compensation day then runs the same setter chain with a rule
        /// resolved for that day; compensation days only get CompensationHours. The result holds
        /// one record per journey plus one placeholder per empty day, sorted by Date.
        /// </summary>
        public static List<DriverJourneyDataNew> MaterializeNew(this List<DriverJourney> list,
            Driver driver,
            List<Holiday> holidays,
            List<DriverJourneySetting> settings,
            BankOfHourSetting bankOfHourSetting,
            Interval interval)
        {
            // Type must lie between 0 and the number of names in EnumDriverJourneyType minus one,
            // which keeps out-of-range codes away from the switch in ComputeJourney that throws on
            // unknown types. SetTimeZone then adds driver.DiffTimeZone hours to CreationTime on
            // these same event objects, so the events in list see the shifted time too; with
            // DiffTimeZone -3, an event at 10:00 reads 07:00 afterwards.
            var journeys = ComputeJourney(SetTimeZone(
                list.Where(x => 
                        x.Type >= 0 && 
                        x.Type < Enum.GetNames(typeof(EnumDriverJourneyType)).Length)
                    .OrderBy(x => x.LocalCreationTime)
                    .ToList(),
                driver.DiffTimeZone));
            // CheckOvernight has to run before the hour setters: it may pull StartTrip back to
            // midnight or push EndTrip to 23:59:59 for days split by a short gap, and it sets
            // Overnight and NightTrip, which SetJourneyHours, SetComplementaryBreak and
            // SetNightTrip all read.
            journeys = CheckOvernight(driver, journeys, settings);
            foreach (var journey in journeys)
            {
                // normalHours is the day's target in hours: rule.NormalHours when above zero,
                // otherwise 8.8 for Monday-to-Friday rules or 8; a driver journey type replaces it
                // with 8.8, 8 or 440/60 ≈ 7.33. It is passed by ref into SetJourneyHours, which
                // can lower it to 4 or 0 on Saturdays, and that changed value is what the
                // tolerance, missing-hours and night steps below receive.
                var rule = GetRule(settings, journey, driver, journey.Date.Date,
                    out var specialMonSatWorkingHour, out var normalHours);
                if (journey.IsCompensation)
                {
                    // EndCompensation is only set when ComputeJourney found an end on the same
                    // local date; otherwise a full target day is credited. Example: 08:00 to 12:30
                    // gives 4:30, and no end with a target of 8 gives 8:00.
                    journey.CompensationHours = journey.EndCompensation != DateTime.MinValue
                        ? journey.EndCompensation.Subtract(journey.StartCompensation)
                        : TimeSpan.FromHours(normalHours);
                    // Quando for sábado a base de horas de compensação é 4hrs
                    if (journey.Date.DayOfWeek == DayOfWeek.Saturday)
                    {
                        // This runs after the span is computed, so on Saturdays even a recorded
                        // compensation span is replaced by 4 hours.
                        journey.CompensationHours = TimeSpan.FromHours(4);
                    }
                }
                else
                {
                    // Searches the unfiltered event list for a START_HOLIDAY whose CreationTime
                    // falls on this journey's Date. When one is found, SetJourneyHours sends the
                    // whole day to the 100% path, even if the date is not in holidays and the rule
                    // would not count it.
                    var anyEventHoliday = list.Any(x => x.CreationTime.Date == journey.Date && x.Type == EnumDriverJourneyType.START_HOLIDAY.ToInt());
                    // The setter order matters. SetJourneyHours fills NormalHour and the overtime
                    // buckets; SetToleranceExtraHours then zeroes a small 50% amount, so it never
                    // reaches the bank; SetComplementaryBreak reads Overnight from CheckOvernight;
                    // SetMissingHours either records a shortfall or moves NormalHour into 100%;
                    // SetBankOfHours moves part of the 50% into BankOfHours; SetNightTrip takes
                    // its nocturnal minutes only from what is still left in the 100% or 50%
                    // buckets after banking.
                    journey.SetJourneyHours(rule, driver, holidays, bankOfHourSetting, specialMonSatWorkingHour, ref normalHours, anyEventHoliday);
                    journey.SetToleranceExtraHours(rule, normalHours);
                    journey.SetComplementaryBreak(rule);
                    journey.SetMissingHours(rule, normalHours);
                    journey.SetBankOfHours(bankOfHourSetting);
                    journey.SetNightTrip(rule, holidays, normalHours);
                    
                    
                    // RestAfterConfigured caps ExtraHourThirty, in hours; zero or less means no
                    // cap. Example: a cap of 2 with 2:45 of 30% leaves 2:00, and the 45 minutes
                    // cut off are not moved to any other bucket.
                    var maxHours = rule.RestAfterConfigured;
                    if (maxHours > 0)
                    {
                        if (journey.ExtraHourThirty.TotalHours > maxHours)
                        {
                            journey.ExtraHourThirty = TimeSpan.FromHours(maxHours);
                        }
                    }
                }
            }

            // CheckDays appends a fault record for each day of interval that has no record and
            // clears negative 30% values. ComputeAlerts runs after it so those placeholder days
            // also receive an alert object, which stays empty for them.
            journeys = CheckDays(driver, journeys, settings, holidays, interval);
            journeys = ComputeAlerts(driver, journeys, settings);
            
            // The sort is needed because CheckDays appends placeholder days at the end of the
            // list.
            return journeys.OrderBy(x => x.Date).ToList();
        }

        /// <summary>
        /// Joins trips whose end and next start are close together, in two passes over the
        /// START_TRIP and END_TRIP events no person edited. The first pass gives two consecutive
        /// starts within the threshold a synthetic END_TRIP one minute before the second. The
        /// second pass, for each end, either removes it and the following start so both trips
        /// become one, or moves that boundary to a long pause between directions. The threshold is
        /// 3 hours for a driver type with BreakByDay, otherwise
        /// MaxHoursBetweenJourneyToConciderSameJourney.
        /// </summary>
        public static List<DriverJourney> GroupSameJourneys(this List<DriverJourney> journeys, List<DriverJourneySetting> settings, List<DriverJourneyType> driverJourneyList)
        {
            // Retorna todos jornadas de START e END para concatenar caso as jornadas forem próximas 
            var sameJourney = journeys
                .Where(x => (x.Type == EnumDriverJourneyType.START_TRIP.ToInt() ||
                             x.Type == EnumDriverJourneyType.END_TRIP.ToInt()) && x.HumanChanged == false)
                .OrderBy(x => x.CreationTime)
                .ToList();
            // Count is read on every pass, so synthetic ends appended below are visited too, but
            // as END_TRIP events they never form a START_TRIP pair and add nothing further.
            for (var i = 0; i < sameJourney.Count - 1; i++)
            {
                var current = sameJourney[i];
                var next = sameJourney[i + 1];
                if (current != null && next != null)
                {
                    // Takes the first setting in list order whose StartFrom date is not after the
                    // event, falling back to the default, and the first driver journey type that
                    // started by that date; GetRule instead picks the newest match.
                    var rule = settings.FirstOrDefault(x => x.StartFrom.Date <= current.CreationTime) ??
                               Base.GetDefaultJourney();
                    var ruleDriver = driverJourneyList?.FirstOrDefault(x => x.Start.Date <= current.CreationTime.Date);
                    // ?? binds tighter than ?:, so this reads (BreakByDay ?? false) ? 3 : setting
                    // value; a missing driver type or a null BreakByDay uses the setting.
                    var maxHoursToConsiderSameJourney = ruleDriver?.BreakByDay ?? false
                        ? 3
                        : rule.MaxHoursBetweenJourneyToConciderSameJourney;
                    if (current.Type == (int)EnumDriverJourneyType.START_TRIP &&
                        current.Type == next.Type)
                    {
                        // Example: starts at 06:00 and 08:30 with a threshold of 3 hours are 2.5
                        // hours apart, so an END_TRIP at 08:29 is inserted, and the second pass
                        // then finds a one-minute gap to the 08:30 start and joins the trips.
                        if (next.CreationTime.Subtract(current.CreationTime).TotalHours <=
                            maxHoursToConsiderSameJourney)
                        {
                            // The same synthetic end object goes into both lists. sameJourney drives
                            // the loop below, and journeys is the returned data, so a merge there
                            // removes it from the result.
                            sameJourney.Add(new DriverJourney
                            {
                                Type = (int)EnumDriverJourneyType.END_TRIP,
                                CreationTime = next.CreationTime.AddMinutes(-1)
                            });
                            journeys.Add(sameJourney[^1]);
                        }
                    }
                }
            }

            // From here journeys is a new sorted list. The synthetic ends were also added to the
            // caller's list, the removals below act only on this copy, and the time changes act on
            // event objects the caller also holds.
            journeys = journeys.OrderBy(x => x.CreationTime).ToList();
            // Retorna todos jornadas de START e END para concatenar caso as jornadas forem próximas 
            foreach (var current in sameJourney.OrderBy(x => x.CreationTime))
            {
                var rule = settings.FirstOrDefault(x => x.StartFrom.Date <= current.CreationTime) ??
                           Base.GetDefaultJourney();
                var ruleDriver = driverJourneyList?.FirstOrDefault(x => x.Start.Date <= current.CreationTime.Date);
                var maxHours = ruleDriver?.BreakByDay ?? false
                    ? 3
                    : rule.MaxHoursBetweenJourneyToConciderSameJourney;
                // Only ends drive merging; a start is handled as the nextJourney of the end before
                // it.
                if (current.Type == (int)EnumDriverJourneyType.END_TRIP)
                {
                    // The end is looked up as an object, not by ID: synthetic ends all have the
                    // default ID, and the search for the next start begins at this end itself.
                    var nextJourney = journeys.Skip(journeys.IndexOf(current))
                        .FirstOrDefault(x => x.Type == (int)EnumDriverJourneyType.START_TRIP &&
                                             !x.HumanChanged);
                    // Break rather than continue: later ends sit further along the sorted list, so
                    // their search would find no start either.
                    if (nextJourney == null)
                        break;
                    // Example: an end at 12:00 and the next unedited start at 14:00 are 2 hours
                    // apart, within a 3-hour threshold, so the trips are joined; a start at 16:00
                    // would leave them apart.
                    var shouldConcat = nextJourney.CreationTime.Subtract(current.CreationTime).TotalHours <=
                                       maxHours;
                    if (shouldConcat)
                    {
                        // Looks at the direction events after the next start for a long pause;
                        // both outputs stay null when there is none.
                        GetNewEndJourneyByDirection(journeys,
                            rule,
                            journeys.FindIndex(a => a.ID == nextJourney.ID),
                            out var currentEndJourney, out var nextStartJourney);
                        // With no long pause, removing the end and the start leaves the earlier
                        // start and the later end as one trip. With a pause, the end moves to one
                        // second after the pause begins and the next start to one second before it
                        // ends, so the split lands at the pause instead of at the recorded
                        // boundary. Example: a pause from 15:00 to 19:30 gives an end at 15:00:01
                        // and a start at 19:29:59.
                        if (currentEndJourney == null)
                        {
                            journeys.Remove(current);
                            journeys.Remove(nextJourney);
                        }
                        else
                        {
                            current.CreationTime = currentEndJourney.Value;
                            journeys.First(x => x.ID == nextJourney.ID).CreationTime = nextStartJourney.Value;
                        }
                    }
                }
            }

            return journeys;
        }


        /// <summary>
        /// Scans, in time order, the START_DIRECTION, END_DIRECTION and START_TRIP events placed
        /// after index, stopping at the next START_TRIP. It reports the first END_DIRECTION
        /// directly followed by a START_DIRECTION more than
        /// MaxHoursBetweenJourneyToConciderSameJourney hours later. Only the setting value is used
        /// here, not the caller's 3-hour BreakByDay threshold. index is a list position, so the
        /// result relies on driverJourneys being sorted by CreationTime, as the caller's list is.
        /// </summary>
        private static void GetNewEndJourneyByDirection(List<DriverJourney> driverJourneys,
            DriverJourneySetting rule,
            int index,
            out DateTime? currentEndJourney, out DateTime? nextStartJourney)
        {
            currentEndJourney = null;
            nextStartJourney = null;
            var eventsToCompute = driverJourneys.Skip(index + 1)
                .Where(x => x.Type == (int)EnumDriverJourneyType.START_DIRECTION ||
                            x.Type == (int)EnumDriverJourneyType.END_DIRECTION ||
                            x.Type == (int)EnumDriverJourneyType.START_TRIP).OrderBy(x => x.CreationTime).ToList();
            if (eventsToCompute == null || !eventsToCompute.Any()) return;

            // Pairs are adjacent entries. An END_DIRECTION followed by another END_DIRECTION is
            // not a pause and is passed over. A START_TRIP as the current entry ends the search,
            // because the events after it belong to a later trip.
            for (var i = 0; i < eventsToCompute.Count - 1; i++)
            {
                var current = eventsToCompute[i];
                var next = eventsToCompute[i + 1];
                if (current == null || next == null || current.Type == (int)EnumDriverJourneyType.START_TRIP) break;
                if (current.Type == (int)EnumDriverJourneyType.END_DIRECTION &&
                    next.Type == (int)EnumDriverJourneyType.START_DIRECTION)
                {
                    if (next.CreationTime.Subtract(current.CreationTime).TotalHours >
                        rule.MaxHoursBetweenJourneyToConciderSameJourney)
                    {
                        currentEndJourney = current.CreationTime.AddSeconds(1);
                        nextStartJourney = next.CreationTime.AddSeconds(-1);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Narrows the events to the trip around the requested range. It finds the first START_TRIP
        /// in list order between one day before interval.Start and one day after interval.End;
        /// without one, the window is that widened range. With one, the window starts one second
        /// after the last END_TRIP before it, or at the start itself, and ends one second before
        /// the first START_TRIP at or after the first END_TRIP in the window. Example: previous end
        /// Monday 20:00, start Tuesday 06:00, end Tuesday 17:00, next start Wednesday 06:00 give
        /// Monday 20:00:01 to Wednesday 05:59:59.
        /// </summary>
        public static List<DriverJourney> AdjustJourneyEvents(this List<DriverJourney> journeyData, Interval interval)
        {
            var startDate = interval.Start.AddDays(-1);
            var endDate = interval.End.AddDays(1);
            var journey = journeyData.FirstOrDefault(x => x.Type == (int)EnumDriverJourneyType.START_TRIP
                                                          && x.CreationTime >= startDate && x.CreationTime <= endDate);
            if (journey != null)
            {
                var lastRestBeforeStartJourney = journeyData.LastOrDefault(x =>
                    x.Type == (int)EnumDriverJourneyType.END_TRIP && x.CreationTime < journey.CreationTime);
                // Meal events at or before the trip start are deleted from journeyData itself, not
                // only from the result, so the caller's list loses them too.
                journeyData.RemoveAll(x =>
                    (x.Type == (int)EnumDriverJourneyType.START_MEAL || x.Type == (int)EnumDriverJourneyType.END_MEAL) &&
                    x.CreationTime <= journey.CreationTime);
                startDate = lastRestBeforeStartJourney?.CreationTime.AddSeconds(1) ?? journey.CreationTime;
                var restTimeInvalidInterval = journeyData.FirstOrDefault(x =>
                    x.Type == (int)EnumDriverJourneyType.END_TRIP && x.CreationTime >= startDate);
                // With no END_TRIP after the window start, the end keeps its widened value of
                // interval.End plus one day, and the next-start search below runs from there.
                endDate = restTimeInvalidInterval?.CreationTime ?? endDate;
                var nextRest = journeyData.FirstOrDefault(x =>
                    x.Type == (int)EnumDriverJourneyType.START_TRIP && x.CreationTime >= endDate);
                endDate = (nextRest == null) ? endDate : nextRest.CreationTime.AddSeconds(-1);
            }

            // Automatic meals are kept up to 2.5 hours past the window end and have no lower
            // bound, so any automatic meal before the window is kept as well.
            return journeyData.Where(x =>
                (x.CreationTime <= endDate && x.CreationTime >= startDate) ||
                (x.IsAutomaticMeal == true && x.CreationTime <= endDate.AddHours(2.5))).ToList();
        }

        /// <summary>
        /// Sums the driving time of direction intervals whose Start lies in [interval.Start,
        /// interval.End). An interval that began earlier is left out entirely, and one running past
        /// the end counts only up to interval.End. Example: interval 08:00 to 17:00 with directions
        /// 07:30–09:00 and 16:00–18:00 gives 1 hour. The clip is written into the journey's own
        /// interval objects, so later readers see the shortened End.
        /// </summary>
        private static TimeSpan GetDirectionTime(DriverJourneyDataNew journey, Interval interval)
        {
            TimeSpan directionTime = new TimeSpan();
            if (journey.DirectionIntervals.Count > 0)
            {
                var intervals = journey.DirectionIntervals.Where(x => x.Start < interval.End && x.Start >= interval.Start)
                    .ToList();
                foreach (var it in intervals)
                {
                    if (it.End > interval.End)
                    {
                        it.End = interval.End;
                    }
                }

                directionTime = TimeSpan.FromMinutes(intervals.Sum(x => x.Diff.TotalMinutes));
            }

            // Verifica se é manual e realizou alterações, usa o normalHour para evitar extra 50% indevido
            if (journey.HumanChanged && directionTime.TotalMinutes <= 0)
            {
                directionTime = journey.NormalHour;
            }

            return directionTime;
        }

        private static TimeSpan GetOverSleepTime(this DriverJourneyDataNew journey, Interval interval)
        {
            var overSleep = 0D;
            var overSleepOffset = 240; // tempo maximo de direção (correlacionando ao cronotacografo)
            if (journey.DirectionIntervals.Count > 0)
            {
                var intervals = journey.DirectionIntervals.Where(x => x.Start < interval.End && x.Start >= interval.Start)
                    .ToList();
                for (var i = 0; i < intervals.Count - 1; i++)
                {
                    var current = intervals[i];
                    var next = intervals[i + 1];
                    var diffMinutesBreak = next.Start.Subtract(current.End).TotalMinutes;
                    if (diffMinutesBreak > overSleepOffset)
                    {
                        var meal = journey.MealIntervals
                            ?.FirstOrDefault(x => x.Start >= current.End && x.Start <= next.Start);
                        if (meal != null)
                        {
                            if (meal.Diff.TotalMinutes > 120)
                            {
                                journey.MealHour = TimeSpan.FromMinutes(120);
                                diffMinutesBreak = diffMinutesBreak - 120;
                            }
                        }

                        overSleep += diffMinutesBreak;
                    }

                }
            }

            return TimeSpan.FromMinutes(overSleep);
        }

        /// <summary>
        /// Computes the part of the 50% overtime that was waiting rather than driving, measured in
        /// the last extraFifty of interval. It returns zero for a null driver or journey. It also
        /// returns zero when the latest driver type up to the day lacks AlwaysExtraFifityPercent
        /// and there is neither 50% nor 100% overtime.
        /// </summary>
        private static TimeSpan GetExtraThirty(Driver driver, DriverJourneyDataNew journey, TimeSpan extraFifty,
            Interval interval)
        {
            if (driver == null || journey == null)
            {
                return new TimeSpan();
            }

            TimeSpan extraThirty = new TimeSpan();
            var extraJourneyDriverType = driver.Journey?.Where(x =>
                x.Start.Date <= journey.Date.Date).OrderByDescending(x => x.Start).FirstOrDefault();
            if (extraJourneyDriverType?.AlwaysExtraFifityPercent == true ||
                (extraFifty.TotalMinutes > 0 || journey.ExtraHourHundred.TotalMinutes > 0))
            {
                // The overtime window is the last extraFifty of the interval. Example: an interval
                // ending at 18:00 with 1:30 of 50% gives a window starting at 16:30.
                var startExtra = interval.End.AddMinutes(-extraFifty.TotalMinutes);
                // Waits take priority: each wait that ends after the window start adds its overlap
                // with the window. Example: a wait from 16:00 to 17:00 adds 30 minutes to a
                // 16:30–18:00 window.
                if (journey.WaitIntervals.Count > 0)
                {
                    foreach (var it in journey.WaitIntervals)
                    {
                        if (it.End > startExtra)
                        {
                            var start = startExtra > it.Start ? startExtra : it.Start;
                            var end = interval.End > it.End ? it.End : interval.End;
                            extraThirty = extraThirty.Add(end.Subtract(start));
                        }
                    }
                }
                else if (journey.DirectionIntervals.Count > 0) // se nao tiver espera então pega o tempo de de direção
                {
                    // With no waits, everything in the window that is not driving counts as 30%.
                    // Example: directions 16:00–17:15 inside a 16:30–18:00 window give 45 minutes
                    // of driving, so 1:30 − 0:45 = 0:45 is returned. SetJourneyHoursExtraFifty
                    // subtracts the result from the 50% amount.
                    TimeSpan directionTime = new TimeSpan();
                    foreach (var directions in journey.DirectionIntervals)
                    {
                        if (directions.End > startExtra)
                        {
                            var start = startExtra > directions.Start ? startExtra : directions.Start;
                            directionTime = directionTime.Add(
                                (interval.End > directions.End ? directions.End : interval.End).Subtract(start));
                        }
                    }

                    extraThirty = extraFifty.Subtract(directionTime);
                }
            }

            return extraThirty;
        }

        /// <summary>
        /// Walks the day records in list order and links each worked day to the next one that is
        /// neither compensation nor fault. When this day's EndTrip and the next StartTrip are
        /// closer than the threshold, and the driver is not on manual journeys, this EndTrip moves
        /// to 23:59:59 and the next StartTrip to midnight, so neither day gets an overnight gap;
        /// otherwise the gap becomes the next day's Overnight. lastOvernight carries the gap
        /// forward across compensation and fault days.
        /// </summary>
        private static List<DriverJourneyDataNew> CheckOvernight(Driver driver, List<DriverJourneyDataNew> journeys,
            List<DriverJourneySetting> settings)
        {
            TimeSpan? lastOvernight = null;
            for (var i = 0; i < journeys.Count; i++)
            {
                // Picks the newest setting starting by this day. For a driver type with
                // BreakByDay, MaxHoursBetweenJourneyToConciderSameJourney is overwritten with 3 on
                // the shared setting object, so every later reader of that setting sees 3.
                var rule = settings?.Where(x => x.StartFrom.Date <= journeys[i].Date)
                               .OrderByDescending(x => x.StartFrom)
                               .FirstOrDefault()
                           ?? Base.GetDefaultJourney();
                DriverJourneyType ruleDriver = null;
                if (driver.Journey != null)
                {
                    ruleDriver = driver.Journey.OrderBy(x => x.Start).LastOrDefault(x => x.Start.Date <= journeys[i].Date);
                    rule.MaxHoursBetweenJourneyToConciderSameJourney =
                        (ruleDriver?.BreakByDay ?? false) ? 3 : rule.MaxHoursBetweenJourneyToConciderSameJourney;
                }
                
                // When the driver type defines a journey period, night time counts only minutes
                // inside direction intervals, not the whole trip span that ComputeJourney used.
                if (ruleDriver != null && ruleDriver.StartJourneyPeriod.HasValue && ruleDriver.EndJourneyPeriod.HasValue)
                    journeys[i].NightTrip = GetNightTripTimeOnDirection(journeys[i].DirectionIntervals, journeys[i].StartTrip, journeys[i].EndTrip);
                
                // Compensation and fault days get no night or overnight time and leave
                // lastOvernight untouched, so a gap measured before them is applied to the next
                // worked day.
                if (journeys[i].IsCompensation || journeys[i].IsFault)
                {
                    journeys[i].NightTrip = TimeSpan.FromHours(0);
                    journeys[i].Overnight = TimeSpan.FromHours(0);
                }
                else if (i + 1 <= journeys.Count)
                {
                    // Applies the gap measured on the previous day. A short gap sets StartTrip to
                    // midnight of this day's EndTrip date, matching the 23:59:59 end given to the
                    // day before; example: previous end 22:00, this start 00:30, threshold 3, so
                    // the 2.5-hour gap moves this start to 00:00. A longer gap, say 10 hours, is
                    // stored as this day's Overnight.
                    if (lastOvernight != null)
                    {
                        // A zero lastOvernight marks a missing EndTrip or StartTrip on the
                        // neighbouring day; it is skipped and this day keeps its own times.
                        if (lastOvernight.Value.TotalSeconds != 0)
                        {
                            // se tiver horas extras antes do periodo também sofre ajuste de adicionar essas horas iniciais de extra
                            if (lastOvernight.Value.TotalHours < rule.MaxHoursBetweenJourneyToConciderSameJourney &&
                                driver?.IsManualDriverJourney != true)
                                journeys[i].StartTrip = new DateTime(journeys[i].EndTrip.Year, journeys[i].EndTrip.Month, journeys[i].EndTrip.Day);
                            else
                                journeys[i].Overnight = lastOvernight.Value;

                            // Cleared so the gap is applied once; it is measured again below for
                            // the following day.
                            lastOvernight = null;
                        }
                    }

                    // The search passes over compensation and fault records, so the gap is
                    // measured across them to the next worked day.
                    var nextJourney = journeys.Skip(i + 1).FirstOrDefault(x => !x.IsCompensation && !x.IsFault);
                    if (nextJourney != null)
                    {
                        if (journeys[i].EndTrip != DateTime.MinValue && nextJourney.StartTrip != DateTime.MinValue)
                        {
                            lastOvernight = nextJourney.StartTrip.Subtract(journeys[i].EndTrip);
                            if (lastOvernight.Value.TotalHours < rule.MaxHoursBetweenJourneyToConciderSameJourney && driver?.IsManualDriverJourney != true)
                            {
                                // Closing this day at 23:59:59 and zeroing Overnight keeps the
                                // short gap out of both days' rest; NightTrip is recomputed
                                // because the span changed.
                                journeys[i].EndTrip = new DateTime(journeys[i].EndTrip.Year, journeys[i].EndTrip.Month,
                                    journeys[i].EndTrip.Day, 23, 59, 59);
                                journeys[i].Overnight = TimeSpan.FromHours(0);
                                // NormalHour is left to SetJourneyHours, which reads the new span
                                // and adds its hours to what is stored.
                                
                                if (ruleDriver != null && ruleDriver.StartJourneyPeriod.HasValue && ruleDriver.EndJourneyPeriod.HasValue)
                                    journeys[i].NightTrip = GetNightTripTimeOnDirection(journeys[i].DirectionIntervals, journeys[i].StartTrip, journeys[i].EndTrip);
                                else
                                    journeys[i].NightTrip = GetNightTripTime(journeys[i].StartTrip, journeys[i].EndTrip);
                            }
                        }
                        else
                        {
                            // A missing time on either side stores a zero gap, which the next day
                            // reads as nothing to apply.
                            lastOvernight = TimeSpan.FromHours(0);
                        }
                    }
                }
            }

            return journeys;
        }

        /// <summary>
        /// Metodo para identificar evento de alguem que esta abusando do btn START/END, passando mais de uma vez no mesmo dia
        /// </summary>
        public static List<DriverJourney> RemoveSameEvents(this List<DriverJourney> journeys)
        {
            // Compares neighbours in the list's current order, skipping any pair where either
            // event was edited by a person. A repeat of the same type marks the second event, and
            // a START_TRIP between a START_DIRECTION and an END_DIRECTION marks that START_TRIP.
            // All marking finishes before anything is removed, so each comparison sees the
            // original neighbours: START_TRIP, START_TRIP, START_TRIP marks the second and third.
            // Removal matches on ID_String, so every event sharing a marked ID_String goes.
            var journeysToBeRemoved = new List<string>();
            for (var i = 0; i < journeys.Count - 1; i++)
            {
                var current = journeys[i];
                var next = journeys[i + 1];
                if (current == null || next == null || current.HumanChanged || next.HumanChanged) continue;
                if (next.Type == current.Type)
                    journeysToBeRemoved.Add(next.ID_String);
                else if (i + 2 < journeys.Count)
                {
                    var afterNext = journeys[i + 2];
                    if (current.Type == EnumExtention.ToInt(EnumDriverJourneyType.START_DIRECTION) &&
                        next.Type == EnumExtention.ToInt(EnumDriverJourneyType.START_TRIP) &&
                        afterNext?.Type == EnumExtention.ToInt(EnumDriverJourneyType.END_DIRECTION))
                    {
                        journeysToBeRemoved.Add(next.ID_String);
                    }
                }
            }

            journeys.RemoveAll(x => journeysToBeRemoved.Contains(x.ID_String));
            return journeys;
        }

        /// <summary>
        /// Metodo para ajustar os refeitorios que ficam fora da direção e só para que ficam para trás e objetivo de tirar eventos falsos ( atrazo, meal, ocorrencias )
        /// Ajusta também os descansos que tem a mesma funcionalidade
        /// </summary>
        public static List<DriverJourney> AdjusteDirectionsEvents(this List<DriverJourney> journeys)
        {
            // && binds tighter than ||, so this keeps every START_DIRECTION, edited or not, and
            // only END_DIRECTION events no person edited. The first pass takes each such end and
            // the next START_DIRECTION after it. Meal events within 5 minutes around that pause
            // widen it to cover the meal, and a pause under 5 minutes with no meal is removed so
            // the two directions join. Example: an end at 12:00 and a start at 12:03 with no meal
            // are both deleted.
            var validEvents = journeys.Where(x => x.Type == (int)EnumDriverJourneyType.START_DIRECTION ||
                                                  x.Type == (int)EnumDriverJourneyType.END_DIRECTION && !x.HumanChanged)
                .OrderBy(x => x.CreationTime).ToList();
            //minutos de diferenca entre alimentacao
            var minutesOffet = 5;
            foreach (var current in validEvents)
            {
                if (current.Type == (int)EnumDriverJourneyType.END_DIRECTION)
                {
                    var afterEvents = validEvents.Skip(validEvents.FindIndex(x => x.ID_String == current.ID_String));
                    var startDirection = afterEvents?.FirstOrDefault(x =>
                        x.Type == (int)EnumDriverJourneyType.START_DIRECTION);
                    // Break rather than continue: ends later in the list would find no start after
                    // them either.
                    if (startDirection == null)
                        break;

                    // Collects meal starts and ends from 5 minutes before the direction end to 5
                    // minutes after the next direction start.
                    var directionsFound = journeys.Where(x => x.CreationTime <= startDirection.CreationTime.AddMinutes(minutesOffet) &&
                                                              x.CreationTime >= current.CreationTime.AddMinutes(-minutesOffet) &&
                                                              (x.Type == (int)EnumDriverJourneyType.START_MEAL ||
                                                               x.Type == (int)EnumDriverJourneyType.END_MEAL)).ToList();
                    if (directionsFound.Any())
                    {
                        var mealStart = directionsFound.FirstOrDefault(x => x.Type == (int)EnumDriverJourneyType.START_MEAL);
                        var mealEnd = directionsFound.LastOrDefault(x => x.Type == (int)EnumDriverJourneyType.END_MEAL);
                        // Only a complete meal pair moves the times: the direction end goes back
                        // to the meal start if that is earlier, and the next direction start goes
                        // forward to the meal end if that is later. Example: direction end 12:00,
                        // next start 12:40 and a meal from 11:58 to 12:43 give 11:58 and 12:43.
                        if (mealStart != null && mealEnd != null)
                        {
                            if (mealStart != null && mealStart.CreationTime < current.CreationTime)
                                current.CreationTime = mealStart.CreationTime;
                            if (mealEnd != null && mealEnd.CreationTime > startDirection.CreationTime)
                                startDirection.CreationTime = mealEnd.CreationTime;
                        }
                    }
                    else if (startDirection.CreationTime.Subtract(current.CreationTime).TotalMinutes <
                             minutesOffet)
                    {
                        journeys.Remove(current);
                        journeys.Remove(startDirection);
                    }
                }
            }

            // The list is rebuilt because the first pass removed and moved events. In this second
            // pass, a START_DIRECTION followed within 5 minutes by an END_DIRECTION, with no meal
            // end found in range, is removed as too short to be driving. Example: 09:00 to 09:05
            // is dropped, 09:00 to 09:06 is kept.
            validEvents = journeys.Where(x => x.Type == (int)EnumDriverJourneyType.START_DIRECTION ||
                                              x.Type == (int)EnumDriverJourneyType.END_DIRECTION && !x.HumanChanged).OrderBy(x => x.CreationTime).ToList();
            for (var i = 0; i < validEvents.Count - 1; i++)
            {
                var current = validEvents[i];
                var next = validEvents[i + 1];
                if (current == null || next == null)
                    break;

                var mealFound = journeys.FirstOrDefault(x => x.Type == (int)EnumDriverJourneyType.END_MEAL
                    && x.CreationTime >= current.CreationTime.AddMinutes(minutesOffet)
                    && x.CreationTime <= next.CreationTime.AddMinutes(minutesOffet));
                if (mealFound != null)
                {
                    var mealStart = journeys.LastOrDefault(x => x.Type == (int)EnumDriverJourneyType.START_MEAL && x.CreationTime <= mealFound.CreationTime);
                    if (mealStart != null && mealStart.CreationTime < current.CreationTime && current.CreationTime > mealFound.CreationTime)
                        current.CreationTime = mealFound.CreationTime.AddSeconds(10);
                }
                else if (current.Type == (int)EnumDriverJourneyType.START_DIRECTION &&
                         next.Type == (int)EnumDriverJourneyType.END_DIRECTION)
                {
                    if (next.CreationTime.Subtract(current.CreationTime).TotalMinutes <= minutesOffet)
                    {
                        journeys.Remove(current);
                        journeys.Remove(next);
                    }
                }
            }

            return journeys;
        }

        /// <summary>
        /// Remove jornadas falsas que estão entre duas jornadas com km que se repetem 
        /// REGRA: Caso entre duas start/end journey tenha uma jornada falsa remove caso tenha pelo menos 7 horas de direção entre a jornada falsa e a próxima start journey
        /// </summary>
        public static List<DriverJourney> RemoveFalseMiddleJourney(this List<DriverJourney> journeys)
        {
            // Looks for a very short direction in the middle of a long stretch and removes the
            // trip and direction events around it. It needs a direction under 20 minutes that
            // starts after 06:59 local time, at least 3 hours after the event before it. It also
            // needs a later direction of more than 20 minutes on the same local date, more than 7
            // hours after the short one.
            var validEvents = journeys.Where(x => (x.Type == (int)EnumDriverJourneyType.START_DIRECTION ||
                                                   x.Type == (int)EnumDriverJourneyType.END_DIRECTION) && !x.HumanChanged)
                .OrderBy(x => x.CreationTime).ToList();
            var count = validEvents.Count;
            var minutesOffet = 20; // offset para calcular jornadas muito próximas
            var minHoursOffset = 3; // Limite de horas entre a primeira parada e o fim do periodo de direção
            var minDirectionInHours = 7; // limite de horas de direção mínimas
            // Starts at index 2 because the check reads the event before the current one; the
            // bound count - 1 leaves room for the next one.
            for (var i = 2; i < count - 1; i++)
            {
                var current = validEvents[i];
                var next = validEvents[i + 1];
                var directionAfter = new DriverJourney();
                if (current == null || next == null)
                    break;
                if (current.Type == (int)EnumDriverJourneyType.START_DIRECTION &&
                    next.Type == (int)EnumDriverJourneyType.END_DIRECTION)
                {
                    if (next.CreationTime.Subtract(current.CreationTime).TotalMinutes < minutesOffet && i+2 < count)
                    {
                        if (current.LocalCreationTime.Hour > 6)
                        {
                            var directionBefore = validEvents[i - 1];
                            if (current.CreationTime.Subtract(directionBefore.CreationTime).TotalHours >= minHoursOffset)
                            {
                                // Steps two events at a time from the event after the short
                                // direction's end, expecting start and end pairs, and stops at the
                                // first pair more than 20 minutes apart. If none is found,
                                // directionAfter stays the empty DriverJourney created above.
                                var index = i + 2;
                                for (; index + 2 < count; index += 2)
                                {
                                    if (validEvents[index + 1].CreationTime.Subtract(validEvents[index].CreationTime).TotalMinutes > minutesOffet)
                                    {
                                        directionAfter = validEvents[index];
                                        break;
                                    }
                                }

                                // Example: a 10-minute direction at 13:00, the event before it at
                                // 09:00 (4 hours earlier), and a long direction starting at 21:00
                                // the same day (8 hours later). If no edited event lies between
                                // 12:55 and 18:00, START_TRIP and direction events in that range
                                // with a local hour of 12 or later are removed.
                                if (current.LocalCreationTime.Date == directionAfter.LocalCreationTime.Date)
                                {
                                    // remover todos entre as duas jornadas que foram próximas
                                    if (directionAfter.CreationTime.Subtract(current.CreationTime).TotalHours >
                                        minDirectionInHours &&
                                        journeys.FirstOrDefault(x =>
                                            x.CreationTime > current.CreationTime.AddMinutes(-5) &&
                                            x.CreationTime < directionAfter.CreationTime.AddHours(-3) &&
                                            x.HumanChanged == true) == null)
                                    {
                                        journeys.RemoveAll(x =>
                                            x.CreationTime > current.CreationTime.AddMinutes(-5) &&
                                            x.CreationTime < directionAfter.CreationTime.AddHours(-3) &&
                                            x.LocalCreationTime.Hour > 11 &&
                                            (x.Type == (int)EnumDriverJourneyType.START_TRIP ||
                                             x.Type == (int)EnumDriverJourneyType.START_DIRECTION ||
                                             x.Type == (int)EnumDriverJourneyType.END_DIRECTION));
                                    }

                                    // The scan resumes after the long direction found, so the
                                    // events already covered are not examined again; this happens
                                    // whether or not anything was removed.
                                    i = index;
                                }
                            }
                        }
                    }
                }
            }

            return journeys;
        }

        /// <summary>
        /// Slides a three-event window over the list in its current order. When the middle and last
        /// events fall in the same minute, any END_TRIP among them moves 30 seconds later. A middle
        /// event between a START_MEAL and an END_MEAL also moves 30 seconds, so the final sort puts
        /// it after events stamped in the same minute. Example: END_TRIP at 18:00:10 and START_REST
        /// at 18:00:20 become 18:00:40 and 18:00:20. An event can move in more than one window;
        /// lists with fewer than three events are only sorted.
        /// </summary>
        public static List<DriverJourney> ReorderEvents(this List<DriverJourney> journeyEvents)
        {
            for (var i = 0; i < journeyEvents.Count - 2; i++)
            {
                var before = journeyEvents[i];
                var current = journeyEvents[i + 1];
                var next = journeyEvents[i + 2];
                if (current.CreationTime.Date == next.CreationTime.Date &&
                    current.CreationTime.Hour == next.CreationTime.Hour &&
                    current.CreationTime.Minute == next.CreationTime.Minute)
                {
                    if (next.Type == EnumDriverJourneyType.END_TRIP.ToInt())
                        next.CreationTime = next.CreationTime.AddSeconds(30);
                    if (current.Type == EnumDriverJourneyType.END_TRIP.ToInt())
                        current.CreationTime = current.CreationTime.AddSeconds(30);
                    if (before.Type == EnumDriverJourneyType.START_MEAL.ToInt() &&
                        next.Type == EnumDriverJourneyType.END_MEAL.ToInt())
                        current.CreationTime = current.CreationTime.AddSeconds(30);
                }
            }

            return journeyEvents.OrderBy(x => x.CreationTime).ToList();
        }

        /// <summary>
        /// Ajusta os eventos de Manha/Tarde/Noite 
        /// Ajusta os eventos de Inicio de sleep manual (track-back) para sempre ficar no fim da direcção
        /// </summary>
        public static List<DriverJourney> NormalizeByDirections(this List<DriverJourney> journeys, List<DriverJourneySetting> settings)
        {
            // Checks each event no person edited by its numeric type code; events with other codes
            // are left alone. Changes are collected first, new events in newJourneys and
            // ID_Strings to delete in removeFromJourney, and applied after the loop, so the loop
            // always sees the original list. Lookups by position use the first event with the same
            // ID.
            var newJourneys = new List<DriverJourney>();
            var removeFromJourney = new List<string>();
            foreach (var current in journeys)
            {
                DriverJourney newJourney = null;
                if (!current.HumanChanged)
                {
                    switch (current.Type)
                    {
                        // A code-6 event looks for the next code-6 or code-7 event after it. When
                        // that is missing or another code-6, an END_REST is created at that
                        // event's time, or at this event's own time when nothing follows. When a
                        // code-15 event lies in between, the closing time, either the existing
                        // code-7 or the new END_REST, is set 30 seconds before it. Example: code-6
                        // at 10:00, code-15 at 10:20 and code-6 at 11:00 give an END_REST at
                        // 10:19:30.
                        case 6:
                            var justStarter = journeys.Skip(journeys.FindIndex(a => a.ID == current.ID) +
                                                            1).FirstOrDefault(x => x.Type == 6 || x.Type == 7);
                            var startDate = current.CreationTime;
                            var endDate = justStarter?.CreationTime ?? current.CreationTime;
                            if (justStarter == null || justStarter.Type == 6)
                                newJourney = new DriverJourney()
                                {
                                    Type = (int)EnumDriverJourneyType.END_REST,
                                    ID_User = current.ID_User,
                                    ID_Device = current.ID_Device,
                                    CreationTime = endDate
                                };

                            var startJourney = journeys.FirstOrDefault(x => x.Type == 15 && x.CreationTime >= startDate && x.CreationTime <= endDate);
                            if (startJourney != null)
                            {
                                if (justStarter?.Type == (int)EnumDriverJourneyType.END_REST)
                                {
                                    justStarter.CreationTime = startJourney.CreationTime.AddSeconds(-30);
                                }
                                else
                                {
                                    newJourney.CreationTime = startJourney.CreationTime.AddSeconds(-30);
                                }
                            }

                            if (newJourney != null)
                                newJourneys.Add(newJourney);
                            break;
                        // Code-4 follows the same steps with code-4 and code-5 events, and creates
                        // an END_WAIT instead.
                        case 4:
                            var justEnder = journeys.Skip(journeys.FindIndex(a => a.ID == current.ID) +
                                                             1).FirstOrDefault(x => x.Type == 4 || x.Type == 5);
                            startDate = current.CreationTime;
                            endDate = justEnder?.CreationTime ?? current.CreationTime;
                            if (justEnder == null || justEnder.Type == 4)
                                newJourney = new DriverJourney()
                                {
                                    Type = (int)EnumDriverJourneyType.END_WAIT,
                                    ID_User = current.ID_User,
                                    ID_Device = current.ID_Device,
                                    CreationTime = endDate
                                };

                            var endJourney = journeys.FirstOrDefault(x => x.Type == 15 && x.CreationTime >= current.CreationTime && x.CreationTime <= endDate);
                            if (endJourney != null)
                            {
                                if (justEnder != null && justEnder.Type == (int)EnumDriverJourneyType.END_WAIT)
                                {
                                    justEnder.CreationTime = endJourney.CreationTime.AddSeconds(-30);
                                }
                                else
                                {
                                    newJourney.CreationTime = endJourney.CreationTime.AddSeconds(-30);
                                }
                            }

                            if (newJourney != null)
                                newJourneys.Add(newJourney);
                            break;
                        // A code-3 event is kept only when a code-2 event precedes it inside the
                        // current trip, which starts at the last code-0 event at or before it. If
                        // the last code-0 or code-1 event is a code-1, or there is none, startDate
                        // stays at DateTime.MaxValue, nothing can match, and the code-3 event is
                        // removed. It is also removed when the first code-2 or code-3 event in the
                        // window is itself a code-3.
                        case 3:
                            startDate = DateTime.MaxValue;
                            var driverJourney = journeys.LastOrDefault(x => (x.Type == 0 || x.Type == 1) && x.CreationTime <= current.CreationTime);
                            if (driverJourney != null && driverJourney.Type == 0)
                                startDate = driverJourney.CreationTime;
                            var found = journeys.FirstOrDefault(x => (x.Type == 2 || x.Type == 3) &&
                                                                     x.CreationTime < current.CreationTime &&
                                                                     x.CreationTime >= startDate);
                            if (found == null || found.Type == 3)
                            {
                                removeFromJourney.Add(current.ID_String);
                            }

                            break;
                        case 9:
                            startDate = current.CreationTime;
                            // A shunt that lasts beyond 120 min is cut at the first code-16 event
                            // inside it. Without one, and with a code-1 event inside, the opening
                            // event and that code-1 event are removed.
                            int durationShunt =
                                120; // Quando TRACKED BACK verifica se tem um shunt, mais do que isso considera que devemos remover o fechamento da jornada e ligar a proxima jornada
                            var endShunt = journeys.FirstOrDefault(x => x.Type == 10 && x.CreationTime >= startDate);
                            // With no code-10 event at or after it, the code-9 event is removed.
                            if (endShunt == null)
                            {
                                removeFromJourney.Add(current.ID_String);
                            }
                            else if (endShunt.CreationTime.Subtract(startDate).TotalMinutes > durationShunt)
                            {
                                // Example: code-9 at 10:00 and code-10 at 12:30 are 150 minutes
                                // apart, over 120, so a code-16 event at 11:00 becomes the new
                                // code-10 time. Without such an event, a code-1 event at 11:30
                                // would be removed together with the code-9 event.
                                var directionShunt = journeys.FirstOrDefault(x =>
                                    x.Type == 16 && x.CreationTime >= startDate &&
                                    x.CreationTime <= endShunt.CreationTime);
                                if (directionShunt != null)
                                {
                                    endShunt.CreationTime = directionShunt.CreationTime;
                                }
                                else
                                {
                                    var endJourneyShunt = journeys.FirstOrDefault(x =>
                                        x.Type == 1 && x.CreationTime >= startDate && x.CreationTime < endShunt.CreationTime);
                                    if (endJourneyShunt != null)
                                    {
                                        removeFromJourney.Add(current.ID_String);
                                        removeFromJourney.Add(endJourneyShunt.ID_String);
                                    }
                                }
                            }

                            break;
                        case 1:
                            // This step only touches code-1 events at 23:50 or later local time.
                            // Such an event is pulled back to a minute after the last code-16
                            // event when the gap exceeds the threshold, which is in hours.
                            if (current.LocalCreationTime.Hour != 23 || current.LocalCreationTime.Minute < 50)
                                break;
                            // Example: code-1 at 23:55, the last code-16 at 17:00 and a threshold
                            // of 4 hours give a gap of 6.9 hours, so the code-1 moves to 17:01.
                            // When the last code-15 or code-16 event before it is a code-15,
                            // nothing changes. The setting is the first in list order whose
                            // StartFrom date is not after the event.
                            var lastDirection = journeys.LastOrDefault(x => x.CreationTime <= current.CreationTime && (x.Type == 16 || x.Type == 15));
                            if (lastDirection == null || lastDirection.Type == 15)
                                break;
                            var rule = settings.FirstOrDefault(x => x.StartFrom.Date <= current.CreationTime) ??
                                       Base.GetDefaultJourney();
                            if (current.CreationTime.Subtract(lastDirection.CreationTime).TotalHours >
                                rule.MaxHoursBetweenJourneyToConciderSameJourney)
                            {
                                current.CreationTime = lastDirection.CreationTime.AddMinutes(1);
                            }

                            break;
                        // A code-0 event at local hour 0 is removed when the next other event at
                        // or after it is an END_DIRECTION and the last other event at or before it
                        // is a START_DIRECTION, that is, when it falls inside a running direction.
                        case 0:
                            startDate = current.LocalCreationTime;
                            if (startDate.Hour == 0)
                            {
                                var validJourney = journeys.FirstOrDefault(x => x.CreationTime >= current.CreationTime && x.Type != 0)?.Type;
                                if (validJourney == (int)EnumDriverJourneyType.END_DIRECTION) // Jornada da meia noite começa com fim de direção
                                { 
                                    var lastValidJourney = journeys.LastOrDefault(x => x.CreationTime <= current.CreationTime && x.Type != 0)?.Type;
                                    if (lastValidJourney == (int)EnumDriverJourneyType.START_DIRECTION) // Evento anterior é inicio de direção
                                    {
                                        removeFromJourney.Add(current.ID_String);
                                    }
                                }
                            }
                            break;
                    }
                }
            }

            // Removals match on ID_String, so every event with a marked ID_String goes; the new
            // events are added afterwards and the whole list is sorted by time.
            journeys.RemoveAll(x => removeFromJourney.Contains(x.ID_String));
            journeys.AddRange(newJourneys);
            return journeys.OrderBy(x => x.CreationTime).ToList();
        }

        /// <summary>
        /// Fills unrecorded pauses with automatic meal pairs, up to a meal allowance per trip.
        /// Nothing changes when journeys is null or no setting enables automatic meals. A
        /// START_TRIP qualifies when its own END_TRIP comes before the next start and the trip
        /// lasts at least MinimumJourneyTime minutes. Pauses, meaning an end event followed by a
        /// start event, that begin after the started-journey delay become START_MEAL and END_MEAL
        /// pairs until the IntervalOfMeal minutes are used up.
        /// </summary>
        public static List<DriverJourney> InputAutomaticDriverMeal(this List<DriverJourney> journeys, List<DriverJourneySetting> settings, List<DriverJourneyType> driverJourneyList,
            List<string> areasToAvoidEvents = null, List<DeviceMessageNew> positions = null)
        {
            if (journeys == null || settings.FirstOrDefault(x => x.AutomaticMealSetting != null && x.AutomaticMealSetting.Enabled) == null) return journeys;
            var starts = journeys.Where(x => x.Type == (int)EnumDriverJourneyType.START_TRIP).OrderBy(x => x.CreationTime)?.ToList();
            if (starts is null)
                starts = new List<DriverJourney>();
            foreach (var current in starts)
            {
                // The setting is the first in list order whose StartFrom date is not after the
                // trip start; its AutomaticMealSetting, or the default's, decides for each trip
                // whether meals are added.
                var rule = settings.FirstOrDefault(x => x.StartFrom.Date <= current.CreationTime)?.AutomaticMealSetting ??
                           Base.GetDefaultJourney().AutomaticMealSetting;
                if (rule == null || !rule.Enabled)
                    continue;
                var endJourney = journeys.FirstOrDefault(x => x.CreationTime > current.CreationTime &&
                                                              (x.Type == (int)EnumDriverJourneyType.END_TRIP ||
                                                               x.Type == (int)EnumDriverJourneyType.START_TRIP));
                // A trip whose next trip event is another start, or that has no later trip event,
                // gets no automatic meal.
                if (endJourney == null || endJourney.Type == (int)EnumDriverJourneyType.START_TRIP)
                    continue;
                if (endJourney.CreationTime.Subtract(current.CreationTime).TotalMinutes <
                    rule.MinimumJourneyTime)
                    continue;
                // The driver journey type, when found, overrides the meal allowance, the minimum
                // pause and the delay after the trip start, which is otherwise 30 minutes.
                var ruleDriver = driverJourneyList?.FirstOrDefault(x => x.Start.Date <= current.CreationTime.Date);
                // Hora em minutos(120 = default)
                var hourOfMealInput = rule.IntervalOfMeal;
                var minimumTimeBetweenAutomaticMeal = rule.MinimumStoppedTime;
                var minimumStartedJourneyTime = 30;
                if (ruleDriver != null)
                {
                    if (ruleDriver.IntervalOfMeal.HasValue)
                        hourOfMealInput = ruleDriver.IntervalOfMeal.Value;
                    if (ruleDriver.MinimumStoppedTime.HasValue)
                        minimumTimeBetweenAutomaticMeal = ruleDriver.MinimumStoppedTime.Value;
                    if (ruleDriver.MinimumStartedJourneyTime.HasValue)
                        minimumStartedJourneyTime = ruleDriver.MinimumStartedJourneyTime.Value;
                }
                

                // An allowance of zero turns automatic meals off for this trip.
                if (hourOfMealInput == 0)
                    continue;
                // The last alternative already takes every event strictly inside the trip, so in
                // effect the list holds all of them plus person-edited meal events up to 2 hours
                // after the trip end.
                var events = journeys
                    .Where(x => x.CreationTime > current.CreationTime && x.CreationTime < endJourney.CreationTime && x.HumanChanged ||
                                x.CreationTime > current.CreationTime && x.CreationTime < endJourney.CreationTime.AddHours(2) && x.HumanChanged &&
                                (x.Type == (int)EnumDriverJourneyType.START_MEAL || x.Type == (int)EnumDriverJourneyType.END_MEAL)
                                || x.CreationTime > current.CreationTime && x.CreationTime < endJourney.CreationTime
                                )
                    .OrderBy(x => x.CreationTime).ToList();

                var mealAndWaitHumanChanged = events.Where(x => x.Type == (int)EnumDriverJourneyType.START_MEAL 
                                                             || x.Type == (int)EnumDriverJourneyType.END_MEAL).OrderBy(x => x.CreationTime).ToList();
                // Trips with any person-edited meal event, or with an odd number of meal events,
                // are left untouched. Otherwise meal time already present is taken off the
                // allowance, counting each START_MEAL directly followed by an END_MEAL. Example:
                // an allowance of 120 with a meal from 12:00 to 12:45 leaves 75 minutes.
                if (mealAndWaitHumanChanged.FirstOrDefault(x => x.HumanChanged) is null && (mealAndWaitHumanChanged.Count % 2) == 0)
                {
                    if (mealAndWaitHumanChanged.Any())
                    {
                        var remakingMeal = 0; //Calculando o total de tempo de Meal já inserido
                        for (int index = 0; index < mealAndWaitHumanChanged.Count - 1; index++)
                        {
                            var currentMealAndWaitHumanChanged = mealAndWaitHumanChanged[index];
                            var nextMealAndWaitHumanChanged = mealAndWaitHumanChanged[index + 1];
                            if (currentMealAndWaitHumanChanged != null && nextMealAndWaitHumanChanged != null &&
                                currentMealAndWaitHumanChanged.Type != (int)EnumDriverJourneyType.END_MEAL &&
                                nextMealAndWaitHumanChanged.Type != (int)EnumDriverJourneyType.START_MEAL)
                            {
                                remakingMeal += (int)Math.Floor(nextMealAndWaitHumanChanged.CreationTime
                                    .Subtract(currentMealAndWaitHumanChanged.CreationTime).TotalMinutes);
                            }
                        }

                        hourOfMealInput -= remakingMeal;
                    }
                    
                    // Pauses are measured from startHourChar at the earliest, so nothing is placed
                    // in the first minutes of the trip.
                    var startHourChar = current.CreationTime.AddMinutes(minimumStartedJourneyTime);
                    foreach (var item in events)
                    {
                        if (hourOfMealInput <= 0)
                            break;
                        // Event kinds are told apart by their enum names: an event whose name
                        // contains START is skipped, and the pause runs from this event to the
                        // next event by time, whose name must not contain END.
                        if (Enum.GetName(typeof(EnumDriverJourneyType), item.Type).Contains("START")) continue;
                        var theNextEventStart = events.FirstOrDefault(x => x.CreationTime > item.CreationTime);
                        if (theNextEventStart == null 
                            || Enum.GetName(typeof(EnumDriverJourneyType), theNextEventStart.Type).Contains("END")) continue;
                        if (theNextEventStart.CreationTime < startHourChar) continue;
                        var creationTime = item.CreationTime;
                        if (item.CreationTime < startHourChar)
                            creationTime = startHourChar;
                        // Example: a trip start at 06:00 with a 30-minute delay gives 06:30; an
                        // END_DIRECTION at 11:50 and the next START_DIRECTION at 13:10 give diff
                        // 80. With a minimum pause of 30 and an allowance of 120, an 80-minute
                        // meal from 11:50:01 to 13:10:01 is added and 40 minutes remain.
                        var diff = (int)Math.Floor(theNextEventStart.CreationTime.Subtract(creationTime).TotalMinutes);
                        if (diff < minimumTimeBetweenAutomaticMeal) continue;
                        // When HourToInputMealStart and HourToInputMealEnd are both positive, they
                        // are minutes of the local day and the pause must begin strictly between
                        // them. Example: 660 and 840 allow pauses beginning after 11:00 and before
                        // 14:00.
                        if (rule.HourToInputMealStart > 0 && rule.HourToInputMealEnd > 0 && !(item.LocalCreationTime.TimeOfDay > TimeSpan.FromMinutes(rule.HourToInputMealStart) && item.LocalCreationTime.TimeOfDay < TimeSpan.FromMinutes(rule.HourToInputMealEnd)))
                            continue;
                        
                        if (diff > hourOfMealInput)
                            diff = hourOfMealInput;
                        // The allowance is reduced before the area check, so a pause skipped for
                        // its area still uses up its minutes.
                        hourOfMealInput -= diff;
                        
                        // The position must match creationTime exactly, and when its area type id,
                        // as text, is in areasToAvoidEvents, no meal is added for this pause.
                        var eventPosition = positions?.FirstOrDefault(f => f.PositionDateTime == creationTime);
                        if(areasToAvoidEvents?.Contains(eventPosition?.Area?.AreaTypeId.ToString() ?? "") == true)
                            continue;
                            
                        
                        if (creationTime < endJourney.CreationTime.AddMinutes(diff))
                        {
                            // The pair starts one second after the pause start and lasts diff
                            // minutes. Both events are flagged IsAutomaticMeal, which
                            // AdjustJourneyEvents uses to keep them, and take their locations from
                            // positions with matching timestamps.
                            var start = new DriverJourney()
                            {
                                Type = (int)EnumDriverJourneyType.START_MEAL,
                                CreationTime = creationTime.AddSeconds(1),
                                Meal = true,
                                ID_Device = item.ID_Device,
                                ID_User = item.ID_User,
                                IsAutomaticMeal = true,
                                Location = eventPosition?.Location ?? new LocationNew()
                            };
                            var end = new DriverJourney()
                            {
                                Type = (int)EnumDriverJourneyType.END_MEAL,
                                CreationTime = start.CreationTime.AddMinutes(diff),
                                Meal = true,
                                ID_Device = start.ID_Device,
                                ID_User = start.ID_User,
                                IsAutomaticMeal = true,
                                Location = positions?.FirstOrDefault(f => f.PositionDateTime == theNextEventStart
                                    .CreationTime)?.Location ?? new LocationNew()
                            };
                            journeys.Add(start);
                            journeys.Add(end);
                        }
                    }
                }
            }

            return journeys.OrderBy(x => x.CreationTime).ToList();
        }

        /// <summary>
        /// For every date from interval.EachInterval() with no record whose Date equals it exactly,
        /// a fault record is added. Holidays match on month and day only, so a holiday listed for
        /// any year marks the date. Afterwards any negative ExtraHourThirty is set to zero.
        /// </summary>
        private static List<DriverJourneyDataNew> CheckDays(Driver driver, List<DriverJourneyDataNew> journeys,
            List<DriverJourneySetting> settings, List<Holiday> holidays, Interval interval)
        {
            // Dia sem registros dependendo do horário do cliente, o dia fica em branco, aqui que são inseridos
            foreach (var date in interval.EachInterval())
            {
                if (journeys.FirstOrDefault(x => x.Date == date) == null)
                {
                    journeys.Add(holidays.Count(x => x.Date.Month == date.Month && x.Date.Day == date.Day) <= 0
                        ? new DriverJourneyDataNew {Date = date, IsFault = true, FaultMessage = "Sem registro"}
                        : new DriverJourneyDataNew {Date = date, IsFault = true, FaultMessage = "Feriado"});
                }
            }

            foreach (var journeyWrong in journeys.Where(x => x.ExtraHourThirty.TotalSeconds < 0).ToList())
            {
                journeyWrong.ExtraHourThirty = TimeSpan.Zero;
            }

            return journeys;
        }

        /// <summary>
        /// Builds one DriverJourneyAlert per day; fault days and Sundays get an empty one.
        /// Shortfalls are stored as negative values and excesses as positive ones. Example: under a
        /// Monday-to-Friday rule, NormalHour 7:30 gives a normal-hour alert of 7:30 − 8:48 = −1:18;
        /// with MaxExtraHours 2, 2:30 of 50% plus 0:30 nocturnal gives an extra-hour alert of 1:00.
        /// </summary>
        private static List<DriverJourneyDataNew> ComputeAlerts(Driver driver, List<DriverJourneyDataNew> journeys,
            List<DriverJourneySetting> settings)
        {
            // Calcular alertas que foram ocorrendo no dia
            var index = 0;
            var count = journeys.Count;

            foreach (var journey in journeys.OrderBy(x => x.Date).ToList())
            {
                var alerts = new DriverJourneyAlert();
                if (!journey.IsFault)
                {
                    if (journey.Date.DayOfWeek != DayOfWeek.Sunday)
                    {
                        // Uses the newest setting by date, and writes the driver type's journey
                        // kind into its IsMondayToFriday, which changes the shared setting object.
                        var rule = settings.Where(x => x.StartFrom.Date <= journey.Date.Date)
                                       .OrderByDescending(x => x.StartFrom).FirstOrDefault() ??
                                   Base.GetDefaultJourney();
                        if (driver.Journey != null && driver.Journey.Count > 0)
                        {
                            var ruleDriver = driver.Journey
                                .Where(x => x.Start.Date <= journey.Date.Date).OrderByDescending(x => x.Start)
                                .FirstOrDefault();
                            if (ruleDriver != null)
                            {
                                rule.IsMondayToFriday = ruleDriver.JourneyType == EnumJourneyType.MON_FRI_WORKING_HOUR;
                            }
                        }

                        // These fixed 8.8 and 8 hour targets do not use rule.NormalHours or the
                        // Saturday targets used elsewhere.
                        if (rule.IsMondayToFriday)
                        {
                            if (journey.NormalHour < TimeSpan.FromHours(8.8))
                                alerts.NormalHour = journey.NormalHour.Subtract(TimeSpan.FromHours(8.8));
                        }
                        else
                        {
                            if (journey.NormalHour < TimeSpan.FromHours(8))
                                alerts.NormalHour = journey.NormalHour.Subtract(TimeSpan.FromHours(8));
                        }

                        if (journey.ExtraHourFifty.Add(journey.ExtraHourFiftyNocturne) >
                            TimeSpan.FromHours(rule.MaxExtraHours))
                        {
                            alerts.ExtraHour = journey.ExtraHourFifty.Add(journey.ExtraHourFiftyNocturne)
                                .Subtract(TimeSpan.FromHours(rule.MaxExtraHours));
                        }

                        // Meal and rest are both checked against MinRestHours, and only for days
                        // with more than 6 hours of normal time.
                        if (journey.NormalHour.TotalHours > 6 &&
                            journey.MealHour < TimeSpan.FromHours(rule.MinRestHours))
                        {
                            alerts.MealHour = journey.MealHour.Subtract(TimeSpan.FromHours(rule.MinRestHours));
                        }

                        if (journey.NormalHour.TotalHours > 6 &&
                            journey.RestHour < TimeSpan.FromHours(rule.MinRestHours))
                        {
                            alerts.RestHour = journey.RestHour.Subtract(TimeSpan.FromHours(rule.MinRestHours));
                        }

                        // For a day processed with this setting, SetComplementaryBreak already
                        // topped Overnight up to MinBetweenJourneyRestHours, so this alert can
                        // only fire when the rule sets IgnoreComplementaryBreak. The stored value
                        // is Overnight minus the minimum: 9 hours against 11 gives −2 hours.
                        if (journey.Overnight + journey.ComplementaryBreak <
                            TimeSpan.FromHours(rule.MinBetweenJourneyRestHours) && !journey.IsCompensation && !journey.IsFault)
                        {
                            var previousJourney = index < count ? journeys[index] : null;
                            if (previousJourney != null && previousJourney.IsFault == false)
                                alerts.OvernightHour = journey.Overnight.Subtract(TimeSpan.FromHours(rule.MinBetweenJourneyRestHours));
                        }
                    }
                }

                index++;
                journey.Alert = alerts;
            }

            return journeys;
        }

        /// <summary>
        /// The bank type decides how 50% overtime goes into the bank. For CONSIDER_FIRST_HOURS, the first
        /// Value minutes go to the bank and the rest stays paid, e.g. Value 60 with 90 min gives
        /// bank 60, paid 30. For CONSIDER_AFTER_SOME_HOURS, only the part above Value goes to the bank, giving
        /// bank 30, paid 60.
        /// </summary>
        private static void SetBankOfHours(this DriverJourneyDataNew journey, BankOfHourSetting settings)
        {
            // Only ExtraHourFifty is split, and BankOfHours is overwritten, not added to. Nothing
            // happens when the setting is null or disabled, or when there is no 50% time.
            // settings.Value is in minutes. In CONSIDER_FIRST_HOURS, 90 minutes of 50% with a
            // Value of 120 all go to the bank.
            if (settings == null || !settings.Enabled || journey.ExtraHourFifty.TotalMinutes <= 0)
                return;
            var value = TimeSpan.FromMinutes(settings.Value);
            switch (settings.Type)
            {
                case EnumBankOfHoursType.CONSIDER_FIRST_HOURS: // Normal
                    if (value > journey.ExtraHourFifty)
                    {
                        journey.BankOfHours = journey.ExtraHourFifty;
                        journey.ExtraHourFifty = TimeSpan.FromHours(0);
                    }
                    else
                    {
                        journey.BankOfHours = value;
                        journey.ExtraHourFifty = journey.ExtraHourFifty.Subtract(value);
                    }

                    break;
                case EnumBankOfHoursType.CONSIDER_AFTER_SOME_HOURS: // Apenas o que excedeu na conta
                    if (journey.ExtraHourFifty > value)
                    {
                        journey.BankOfHours = journey.ExtraHourFifty.Subtract(value);
                        journey.ExtraHourFifty = value;
                    }

                    break;
                default:
                    // An unknown bank type throws, and as this call is outside the try in
                    // SetJourneyHours, the exception leaves MaterializeNew.
                    throw new Exception($"EnumBankOfHoursType.{settings.Type} not found.");
            }
        }

        /// <summary>
        /// Adds whole hours to CreationTime on the event objects themselves. With zero, the same
        /// list comes back as it was; otherwise a new list sorted by the shifted time is returned.
        /// Example: with −3, an event at 02:00 moves to 23:00 on the previous day.
        /// </summary>
        private static List<DriverJourney> SetTimeZone(List<DriverJourney> source, int diffTimeZone)
        {
            if (diffTimeZone == 0)
            {
                return source;
            }

            foreach (var s in source)
            {
                s.CreationTime = s.CreationTime.AddHours(diffTimeZone);
            }

            return source.OrderBy(x => x.CreationTime).ToList();
        }

        /// <summary>
        /// The break tops the overnight rest up to MinBetweenJourneyRestHours. Example: a minimum
        /// of 11 hours with 9 hours of Overnight gives 120 minutes, and a day whose Overnight was
        /// zeroed by CheckOvernight gets the full 660.
        /// </summary>
        private static void SetComplementaryBreak(this DriverJourneyDataNew journey, DriverJourneySetting rule)
        {
            if (rule.IgnoreComplementaryBreak.HasValue && rule.IgnoreComplementaryBreak.Value)
            {
                journey.ComplementaryBreak = TimeSpan.FromMinutes(0);
                return;
            }

            if (journey.Overnight.TotalMinutes < rule.MinBetweenJourneyRestHours * 60)
                journey.ComplementaryBreak = TimeSpan.FromMinutes(rule.MinBetweenJourneyRestHours * 60 - journey.Overnight.TotalMinutes);
            else
                journey.ComplementaryBreak = TimeSpan.FromMinutes(0);
        }

        /// <summary>
        /// Returns the time in interval counted as normal work. Rest and meal intervals that start
        /// inside it are added up, clipped at interval.End, and subtracted when the total exceeds
        /// 180. The sum is in seconds, so that means any breaks over 3 minutes in total. Example:
        /// 08:00 to 17:00 with a one-hour meal gives 8:00. A result below zero becomes zero.
        /// </summary>
        private static TimeSpan GetNormalHours(this DriverJourneyDataNew journey, DriverJourneySetting rule, Interval interval, double normalHours)
        {
            // Calcula total de espera caso tenha alimentação e tempo de espera no total das 8 horas
            double diffMinutesRest = 0;
            var normalHour = interval.End.Subtract(interval.Start);

            var restInterval = journey.RestIntervals.Where(x => x.Start < interval.End && x.Start >= interval.Start).ToList();
            var mealInterval =
                journey.MealIntervals.Where(x => x.Start < interval.End && x.Start >= interval.Start).ToList();
            foreach (var it in restInterval)
            {
                var end = it.End > interval.End ? interval.End : it.End;
                diffMinutesRest += (end.Subtract(it.Start)).TotalSeconds;
            }

            foreach (var it in mealInterval)
            {
                var end = it.End > interval.End ? interval.End : it.End;
                diffMinutesRest += (end.Subtract(it.Start)).TotalSeconds;
            }

            if (diffMinutesRest > 180)
            {
                normalHour = normalHour.Subtract(TimeSpan.FromSeconds(diffMinutesRest));
            }

            // Verifica se a jornada é caso de tolerancia 
            if (normalHour.TotalMinutes < 0) normalHour = TimeSpan.FromMinutes(0);
            // With a tolerance set, a result within OvertimeTolerance minutes of the target, above
            // or below, is snapped to it. Example: with a target of 8 and a tolerance of 10, 8:07
            // and 7:52 both become 8:00, while 8:15 stays.
            if (rule.OvertimeTolerance != null && normalHour.TotalMinutes != TimeSpan.FromHours(normalHours).TotalMinutes)
            {
                normalHour = rule.OvertimeTolerance >=
                             Math.Abs(TimeSpan.FromHours(normalHours).TotalMinutes - normalHour.TotalMinutes)
                    ? TimeSpan.FromHours(normalHours)
                    : normalHour;
            }
            return normalHour;
        }

        /// <summary>
        /// With a tolerance set, 50% overtime at or below that many minutes is dropped and is not
        /// moved to NormalHour or any other bucket. Example: a tolerance of 10 with 0:08 of 50%
        /// leaves zero.
        /// </summary>
        private static void SetToleranceExtraHours(this DriverJourneyDataNew journey, DriverJourneySetting rule, double normalHours)
        {
            if (!rule.OvertimeTolerance.HasValue) return;
            if (journey.ExtraHourFifty.TotalMinutes <= rule.OvertimeTolerance.Value)
                journey.ExtraHourFifty = new TimeSpan();
        }

        /// <summary>
        /// Moves the night part of overtime driving into the nocturnal buckets, and only when
        /// NightTrip is positive. Overtime is taken to start after the target plus all rest time,
        /// counted from StartTrip; on a holiday or Sunday it starts at midnight of that date. Night
        /// runs from 22:00 to 05:00, and only direction intervals flagged IsNight that end after
        /// overtime starts are counted.
        /// </summary>
        private static void SetNightTrip(this DriverJourneyDataNew journey, DriverJourneySetting rule,
            List<Holiday> holidays, double normalHours)
        {
            if (journey.NightTrip.TotalMinutes <= 0) return;
            double diffMinutes = 0;

            var startNight = 22;
            var endNight = 5;
            // Example: StartTrip 08:00, a target of 8 hours and 1 hour of rest give an overtime
            // start of 17:00.
            var beginExtra = journey.StartTrip.AddHours(normalHours + journey.RestIntervals.Sum(x => x.Diff.TotalHours));
            if (VerifyIfDayIsHolidayOrSunday(beginExtra.Date, holidays, rule))
                beginExtra = beginExtra.Date;
            foreach (var direction in journey.DirectionIntervals.Where(x => x.End >= beginExtra))
            {
                if (direction.IsNight == false)
                    continue;
                var end = direction.End;
                var startDay = new DateTime(direction.Start.Year, direction.Start.Month, direction.Start.Day,
                    startNight,
                    0, 0);
                var endDay = new DateTime(direction.End.Year, direction.End.Month, direction.End.Day,
                    endNight, 0, 0);
                // An interval crossing midnight is clipped at 05:00 of its end day.
                if (direction.Start.Date != direction.End.Date)
                {
                    if (end > endDay)
                    {
                        end = endDay;
                    }
                }

                // For a direction that began before overtime started, counting runs from the later
                // of the overtime start and 22:00, and that later value stays in beginExtra for
                // the following intervals. Otherwise counting runs from 22:00 when the direction
                // began earlier that day, or from the direction start. Example: a direction from
                // 21:00 to 23:30 after a 17:00 overtime start counts 90 minutes.
                if (direction.Start < beginExtra)
                {
                    if (beginExtra < startDay) beginExtra = startDay;
                    diffMinutes += (int)Math.Floor(end.Subtract(beginExtra).TotalMinutes);
                }
                else
                {
                    if (direction.Start < startDay && direction.Start.Day == startDay.Day)
                        diffMinutes += (int)Math.Floor(end.Subtract(startDay).TotalMinutes);
                    else
                        diffMinutes += (int)Math.Floor(end.Subtract(direction.Start).TotalMinutes);
                }
            }

            if (diffMinutes <= 0)
            {
                return;
            }

            // The minutes come out of 100% overtime when it holds at least that many, else out of
            // 50% overtime under the same condition; if neither bucket is large enough, nothing
            // moves. Example: 90 night minutes with 3:00 of 50% give 1:30 nocturnal and 1:30 left
            // at 50%.
            if (journey.ExtraHourHundred != TimeSpan.Zero
                && journey.ExtraHourHundred.TotalMinutes > 0
                && journey.ExtraHourHundred.TotalMinutes >= diffMinutes)
            {
                journey.ExtraHourHundredNocturne = TimeSpan.FromMinutes(diffMinutes);
                journey.ExtraHourHundred =
                    TimeSpan.FromMinutes(journey.ExtraHourHundred.TotalMinutes - diffMinutes);
            }
            else if (journey.ExtraHourFifty != TimeSpan.Zero
                     && journey.ExtraHourFifty.TotalMinutes > 0
                     && journey.ExtraHourFifty.TotalMinutes >= diffMinutes)
            {
                journey.ExtraHourFiftyNocturne = TimeSpan.FromMinutes(diffMinutes);
                journey.ExtraHourFifty =
                    TimeSpan.FromMinutes(journey.ExtraHourFifty.TotalMinutes - diffMinutes);
            }
        }

        /// <summary>
        /// Splits the trip into pieces and hands each to the 100% or the 50% setter. Nothing
        /// happens when StartTrip or EndTrip is missing or the start is not before the end. A trip
        /// crossing midnight is split only when its start or end date counts as a holiday or
        /// Sunday; otherwise it stays one piece. Any exception thrown inside is caught and ignored,
        /// so the journey keeps whatever was already written.
        /// </summary>
        private static void SetJourneyHours(this DriverJourneyDataNew journey, DriverJourneySetting rule, Driver driver,
            List<Holiday> holidays, BankOfHourSetting bankOfHourSetting, bool specialMonSatWorkingHour, ref double normalHours, bool anyEventHoliday)
        {
            DateTime start = DateTime.MinValue;
            DateTime end = DateTime.MaxValue;
            try
            {
                if (journey.EndTrip == DateTime.MinValue || journey.StartTrip == DateTime.MinValue || journey.StartTrip >= journey.EndTrip)
                    return;
                var intervalDays = new List<DateTime>() { journey.StartTrip.Date };
                if (journey.StartTrip.Date < journey.EndTrip.Date)
                {
                    if (VerifyIfDayIsHolidayOrSunday(journey.StartTrip.Date, holidays, rule) ||
                        VerifyIfDayIsHolidayOrSunday(journey.EndTrip.Date, holidays, rule))
                    {
                        intervalDays.Add(journey.EndTrip.Date);
                    }
                }

                foreach (var d in intervalDays)
                {
                    if (intervalDays.Count <= 1)
                    {
                        start = journey.StartTrip;
                        end = journey.EndTrip;
                    }
                    else
                    {
                        // With two pieces, the first runs from StartTrip to midnight and the
                        // second from midnight to EndTrip. Example: Saturday 20:00 to Sunday 04:00
                        // with Sundays counted gives 20:00–00:00 and 00:00–04:00.
                        if (d < journey.EndTrip.Date)
                        {
                            start = journey.StartTrip;
                            end = d.AddDays(1);
                        }
                        else
                        {
                            start = journey.StartTrip > d ? journey.StartTrip : d;
                            end = journey.EndTrip;
                        }
                    }

                    // Ajustar start e end d+1 caso a jornada tenha um sabado ou domingo e feriado
                    var intervalTemp = new Interval(
                        DateTimeUtil.ToUtc(start.AddHours(-3), EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME),
                        DateTimeUtil.ToUtc(end.AddHours(-3), EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME));
                    // Each piece is moved back 3 hours and passed through DateTimeUtil.ToUtc with
                    // a fixed zone, and the converted start date picks the path; a START_HOLIDAY
                    // event on the day sends every piece to the 100% path. The 100% setter always
                    // adds to what earlier pieces wrote.
                    if (VerifyIfDayIsHolidayOrSunday(intervalTemp.Start.Date, holidays, rule) || anyEventHoliday) // Normalmente caso seja dia de feriado ou domingo entra nessa condição, pois normalmente desconsidera os tempos de espera no s100%
                    {
                        journey.SetJourneyHoursExtraHundred(rule, intervalTemp, ref normalHours);
                    }
                    else
                    {
                        journey.SetJourneyHoursExtraFifty(rule, driver, bankOfHourSetting, specialMonSatWorkingHour, intervalTemp, ref normalHours);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Returns false whenever the rule compensates holidays or has no 100% preference. With the
        /// Holidays preference only holidays count, matched on month and day in any year; with any
        /// other preference Sundays count too.
        /// </summary>
        private static bool VerifyIfDayIsHolidayOrSunday(DateTime day, List<Holiday> holidays, DriverJourneySetting rule)
        {
            if (rule.HolidayCompensated == true || rule.ExtraHundredPreference == EnumJourneyExtraHundredPreference.None)
                return false;
            var isHoliday = holidays.Count(x => x.Date.Month == day.Month && x.Date.Day == day.Day) > 0;
            if (rule.ExtraHundredPreference == EnumJourneyExtraHundredPreference.Holidays)
                return isHoliday;
            var isSunday = day.DayOfWeek == DayOfWeek.Sunday;
            return isHoliday || isSunday;
        }

        /// <summary>
        /// Credits a holiday or Sunday piece to 100% overtime, adding to earlier pieces. When waits
        /// count on such days, or the journey has AlwaysHundredPercent, only driving goes to 100%
        /// and the rest of the normal time goes to 30%; otherwise all normal time goes to 100%.
        /// IgnoreWaitTime folds the wait part and any 30% already stored into 100%. Example: 6
        /// hours normal with 4 of driving gives +4:00 at 100% and +2:00 at 30%. NormalHour is not
        /// set here.
        /// </summary>
        private static void SetJourneyHoursExtraHundred(this DriverJourneyDataNew journey, DriverJourneySetting rule,
            Interval interval, ref double normalHours)
        {
            var normalHour = GetNormalHours(journey, rule, interval, normalHours);

            var directionTime = TimeSpan.FromMinutes(0);
            TimeSpan waitTime = TimeSpan.FromMinutes(0);
            if (rule.ConsiderWaitHoursOnSundayAndHoliday || (journey.AlwaysHundredPercent != null && journey.AlwaysHundredPercent.Value))
            {
                directionTime = GetDirectionTime(journey, interval);
                waitTime = normalHour.Subtract(directionTime);
            }
            else
            {
                directionTime = normalHour;
            }

            if (rule.IgnoreWaitTime)
            {
                journey.ExtraHourHundred = TimeSpan.FromSeconds(journey.ExtraHourHundred.TotalSeconds + directionTime.TotalSeconds + journey.ExtraHourThirty.TotalSeconds + waitTime.TotalSeconds);
                journey.ExtraHourThirty = TimeSpan.Zero;
                return;
            }
            journey.ExtraHourHundred = TimeSpan.FromSeconds(journey.ExtraHourHundred.TotalSeconds + directionTime.TotalSeconds);
            journey.ExtraHourThirty = TimeSpan.FromSeconds(journey.ExtraHourThirty.TotalSeconds + waitTime.TotalSeconds);
        }

        /// <summary>
        /// Splits a normal-day piece into NormalHour, 50% and 30% overtime. normalHour from
        /// GetNormalHours is compared with the target normalHours; any excess becomes 50%, and the
        /// waiting part found by GetExtraThirty moves to 30%. Example: 10:15 worked against 8 hours
        /// gives 2:15 of 50%; if 0:45 of that was waiting, the result is 8:00 normal, 1:30 at 50%
        /// and 0:45 at 30%.
        /// </summary>
        private static void SetJourneyHoursExtraFifty(this DriverJourneyDataNew journey, DriverJourneySetting rule,
            Driver driver, BankOfHourSetting bankOfHourSetting, bool specialMonSatWorkingHour, Interval interval, ref double normalHours)
        {
            var normalHour = GetNormalHours(journey, rule, interval, normalHours);

            TimeSpan extraFifty = TimeSpan.FromMinutes(0);
            TimeSpan extraThirty = TimeSpan.FromMinutes(0);
            var directionTime = normalHour;

            var extraJourneyDriverType = driver.Journey?.OrderBy(x => x.Start).LastOrDefault(x => x.Start.Date <= journey.Date);
            // With ConsiderNormalHourWhenOnDirectionOnly, only driving is normal time and the
            // non-driving remainder goes straight to 30%. Example: 8 hours with 6 of driving gives
            // 6 hours normal and 2 at 30%.
            if (rule.ConsiderNormalHourWhenOnDirectionOnly)
            {
                // Calcula somente o tempo de direção das 8 horas
                directionTime = GetDirectionTime(journey, interval);
                extraThirty = normalHour.Subtract(directionTime);
            }
            else
            {
                // For a driver type with a journey period, driving beyond the target is taken as a
                // first 50% value, and normal time is reset to the whole normalHour; the check
                // further down recomputes 50% from normalHour whenever that exceeds the target.
                if (extraJourneyDriverType != null)
                {
                    if (extraJourneyDriverType.StartJourneyPeriod != null && extraJourneyDriverType.EndJourneyPeriod != null)
                    {
                        directionTime = GetDirectionTime(journey, interval);
                        if(directionTime.TotalHours > normalHours)
                            extraFifty = directionTime.Subtract(TimeSpan.FromHours(normalHours));
                        directionTime = normalHour;
                    }
                }
            }
            
            // On Saturdays the target drops to 4 hours for rules that are not Monday-to-Friday,
            // unless the driver type is the special Monday-to-Saturday one, and to 0 for
            // Monday-to-Friday rules, where all Saturday work is overtime. As normalHours is by
            // ref, the caller's later steps use this Saturday value.
            if (journey.Date.DayOfWeek == DayOfWeek.Saturday)
            {
                if (!rule.IsMondayToFriday)
                {
                    // Caso a jornada seja 44 então o sábado deve ser 4 horas e não 8
                    if (!specialMonSatWorkingHour)
                        normalHours = 4;
                }
                else
                {
                    // Jornada de segunda a sexta: no sabado tudo é extra, por isso é zerado o normal hour
                    normalHours = 0;
                }
            }

            // calcular após 8 horas normais ( quando um motorista insere pedido de start no dia e descansa e depois insere end no dia seguinte, é passado antes como START/END totalizando mais de 8 horas, precisa ser ajustado para só digitar em jornadas maiores que 24 horas)

            if (directionTime.TotalMinutes > TimeSpan.FromHours(normalHours).TotalMinutes)
            {
                // The excess is cut to whole hours and minutes, so 1:32:40 becomes 1:32, and
                // normal time is then capped at the target.
                extraFifty = TimeSpan.FromSeconds(directionTime.TotalSeconds - TimeSpan.FromHours(normalHours).TotalSeconds);
                extraFifty = new TimeSpan(extraFifty.Hours, extraFifty.Minutes, 0);

                directionTime = TimeSpan.FromHours(normalHours);

                // Jornada habilitada para não colocar 30% antes das 8:48 apenas 50 % depois das 8:48 horas caso ela seja ligada com antecedencia de no máximo X minutos
                if (!rule.ConsiderNormalHourWhenOnDirectionOnly && !journey.IsGs601)
                {
                    // GS601 journeys and direction-only rules skip this step and keep all of the
                    // excess at 50%.
                    extraThirty = GetExtraThirty(driver, journey, extraFifty, interval);
                    extraFifty = extraFifty.Subtract(extraThirty);
                }
            }

            // This driver type is the newest of all, not the one valid on the journey date. With
            // BreakByDay the values replace what the journey holds, so the second piece of a split
            // trip overwrites the first. Without it the values are added to the stored amounts,
            // which is how both pieces add up.
            var ruleDriver = driver.Journey?.OrderByDescending(x => x.Start).FirstOrDefault();
            if (ruleDriver == null) ruleDriver = new DriverJourneyType();
            if (ruleDriver.BreakByDay ?? false)
            {
                if (rule.IgnoreWaitTime)
                {
                    journey.ExtraHourFifty = TimeSpan.FromSeconds(extraFifty.TotalSeconds + extraThirty.TotalSeconds);
                    journey.ExtraHourThirty = TimeSpan.Zero;
                }
                else
                {
                    journey.ExtraHourFifty = TimeSpan.FromSeconds(extraFifty.TotalSeconds);
                    journey.ExtraHourThirty = TimeSpan.FromSeconds(extraThirty.TotalSeconds);
                }

                journey.NormalHour = TimeSpan.FromSeconds(directionTime.TotalSeconds);
            }
            else
            {
                if (rule.IgnoreWaitTime)
                {
                    journey.ExtraHourFifty = TimeSpan.FromSeconds(journey.ExtraHourFifty.TotalSeconds + extraFifty.TotalSeconds + journey.ExtraHourThirty.TotalSeconds + extraThirty.TotalSeconds);
                    journey.ExtraHourThirty = TimeSpan.Zero;
                }
                else
                {
                    journey.ExtraHourFifty = TimeSpan.FromSeconds(journey.ExtraHourFifty.TotalSeconds + extraFifty.TotalSeconds);
                    journey.ExtraHourThirty = TimeSpan.FromSeconds(journey.ExtraHourThirty.TotalSeconds + extraThirty.TotalSeconds);
                }

                journey.NormalHour = TimeSpan.FromSeconds(journey.NormalHour.TotalSeconds + directionTime.TotalSeconds);
            }
            
        }

        /// <summary>
        /// With NormalHour above zero, no 100% time, and a shortfall above OvertimeTolerance
        /// minutes, the shortfall becomes MissingHours; example: target 8, normal 7:30 and
        /// tolerance 10 give 0:30. A null tolerance never compares true, so then no missing hours
        /// are recorded. When any 100% time exists, the normal time is moved into it and NormalHour
        /// becomes zero.
        /// </summary>
        private static void SetMissingHours(this DriverJourneyDataNew journey, DriverJourneySetting rule, double normalHours)
        {
            if (journey.NormalHour.TotalMinutes > 0 &&
                journey.ExtraHourHundred.TotalMinutes == 0 &&
                TimeSpan.FromHours(normalHours).Subtract(journey.NormalHour).TotalMinutes >
                rule.OvertimeTolerance)
            {
                journey.MissingHours = TimeSpan.FromHours(normalHours).Subtract(journey.NormalHour);
            }
            else if (journey.ExtraHourHundred.TotalMinutes != 0)
            {
                journey.ExtraHourHundred += journey.NormalHour;
                journey.NormalHour = TimeSpan.FromHours(0);
            }
        }

        /// <summary>
        /// Picks the newest setting that started by date, or the default, and derives the day's
        /// target. The driver's newest journey type up to that date overrides it and writes its
        /// flags into the setting object itself, so later days and ComputeAlerts read the changed
        /// values. Example: a special Monday-to-Saturday type gives 440 minutes, 7.33 hours, and a
        /// Monday-to-Friday type 8.8 hours, whatever rule.NormalHours holds.
        /// specialMonSatWorkingHour makes SetJourneyHoursExtraFifty keep the full target on
        /// Saturdays.
        /// </summary>
        private static DriverJourneySetting GetRule(List<DriverJourneySetting> settings, DriverJourneyDataNew journey, Driver driver, DateTime date,
            out bool specialMonSatWorkingHour, out double normalHours)
        {
            var rule = settings.Where(x => x.StartFrom.Date <= date).OrderByDescending(x => x.StartFrom)
                           .FirstOrDefault() ??
                       Base.GetDefaultJourney();
            specialMonSatWorkingHour = false;
            normalHours = rule.NormalHours > 0 ? rule.NormalHours : rule.IsMondayToFriday ? 8.8 : 8;
            if (driver.Journey != null && driver.Journey.Count > 0)
            {
                var ruleJourneyDriver = driver.Journey
                    .Where(x => x.Start.Date <= date).OrderByDescending(x => x.Start)
                    .FirstOrDefault();
                if (ruleJourneyDriver != null)
                {
                    specialMonSatWorkingHour = ruleJourneyDriver.JourneyType == EnumJourneyType.MON_SAT_WORKING_HOUR_SPECIAL;
                    rule.IsMondayToFriday = ruleJourneyDriver.JourneyType == EnumJourneyType.MON_FRI_WORKING_HOUR;
                    rule.ConsiderNormalHourWhenOnDirectionOnly = ruleJourneyDriver.ConsiderNormalHourWhenOnDirectionOnly.HasValue ? ruleJourneyDriver.ConsiderNormalHourWhenOnDirectionOnly.Value : rule.ConsiderNormalHourWhenOnDirectionOnly;
                    rule.ConsiderWaitHoursOnSundayAndHoliday = ruleJourneyDriver.ConsiderWaitHoursOnSundayAndHoliday.HasValue ? ruleJourneyDriver.ConsiderWaitHoursOnSundayAndHoliday.Value : rule.ConsiderWaitHoursOnSundayAndHoliday;
                    if (!rule.IsMondayToFriday)
                    {
                        normalHours = specialMonSatWorkingHour ? TimeSpan.FromMinutes(440).TotalHours : 8;
                    }
                    else
                    {
                        normalHours = 8.8;
                    }

                    if (ruleJourneyDriver.HolidayCompensated.HasValue)
                        rule.HolidayCompensated = ruleJourneyDriver.HolidayCompensated.Value;
                }
            }

            return rule;
        }

        /// <summary>
        /// Consumes source and pairs its events into day records. Each pass takes the first
        /// remaining event, pairs a START kind with the first matching END still in source, records
        /// the interval and totals, and removes the events it used. That relies on list order, so
        /// the first end is the earliest only when source is sorted. Every branch removes the
        /// current event, so the loop ends once source is empty. Ends with no start before them are
        /// dropped, and an unknown type throws.
        /// </summary>
        private static List<DriverJourneyDataNew> ComputeJourney(List<DriverJourney> source)
        {
            var newJourneys = new List<DriverJourneyDataNew>();
            while (source.Count > 0)
            {
                var currentEvent = source[0];
                // An event joins the last record whose Date is its local date or whose EndTrip
                // reaches its local midnight; a START_TRIP always opens a new record. Example: a
                // trip from Monday 22:00 to Tuesday 03:00 keeps a Tuesday 01:00 direction on
                // Monday's record, since EndTrip 03:00 is past Tuesday 00:00.
                var journeyData = newJourneys.LastOrDefault(x =>
                    x.Date.Date == currentEvent.LocalCreationTime.Date ||
                    x.EndTrip >= currentEvent.LocalCreationTime.Date);
                if (journeyData == null || currentEvent.Type == (int)EnumDriverJourneyType.START_TRIP)
                {
                    journeyData = new DriverJourneyDataNew
                    {
                        Date = currentEvent.LocalCreationTime.Date,
                    };
                    newJourneys.Add(journeyData);
                }
                
                // The interval lists are created on first use because the later steps read them
                // without checking for null.
                journeyData.WaitIntervals ??= new List<DriverJourneyInterval>();
                journeyData.DirectionIntervals ??= new List<DriverJourneyInterval>();
                journeyData.JourneyIntervals ??= new List<DriverJourneyInterval>();
                journeyData.RestIntervals ??= new List<DriverJourneyInterval>();
                journeyData.MealIntervals ??= new List<DriverJourneyInterval>();
                journeyData.DeliveryIntervals ??= new List<DriverJourneyInterval>();
                
                switch ((EnumDriverJourneyType) currentEvent.Type)
                {
                    case EnumDriverJourneyType.START_TRIP:
                        // StartTrip keeps the record's first start, while EndTrip, NightTrip and
                        // NormalHour are overwritten by each later trip pair.
                        if (journeyData.StartTrip == DateTime.MinValue)
                        {
                            journeyData.StartTrip = currentEvent.LocalCreationTime;
                        }

                        var nextEvent = source.FirstOrDefault(x => x.Type == EnumDriverJourneyType.END_TRIP.ToInt());
                        if (nextEvent != null)
                        {
                            // A start whose end falls on another local date is dropped unpaired
                            // when another START_TRIP comes before that end, since that end
                            // belongs to the later start. The same check recurs for meals, waits,
                            // rests and deliveries with their own kinds.
                            if (currentEvent.LocalCreationTime.Date != nextEvent.LocalCreationTime.Date)
                            {
                                var endJourney = source.FirstOrDefault(x =>
                                    x.ID != currentEvent.ID && x.Type == EnumDriverJourneyType.START_TRIP.ToInt())!;
                                if (endJourney != null && nextEvent.LocalCreationTime > endJourney.LocalCreationTime)
                                {
                                    source.Remove(currentEvent);
                                    break;
                                }
                            }

                            // NormalHour starts at zero because SetJourneyHoursExtraFifty adds to
                            // it.
                            journeyData.NormalHour = TimeSpan.FromMinutes(0);
                            journeyData.EndTrip = nextEvent.LocalCreationTime;
                            journeyData.NightTrip =
                                GetNightTripTime(currentEvent.LocalCreationTime, nextEvent.LocalCreationTime);
                            journeyData.JourneyIntervals.Add(new DriverJourneyInterval
                            {
                                Start = currentEvent.LocalCreationTime,
                                End = nextEvent.LocalCreationTime,
                                StartId = currentEvent.ID_String,
                                EndId = nextEvent.ID_String,
                                HumanChanged = currentEvent.HumanChanged || nextEvent.HumanChanged
                            });
                            journeyData.DeviceId = currentEvent.ID_Device.ToString();
                            journeyData.IsGs601 = currentEvent.IsGS601;
                            source.Remove(nextEvent);
                        }

                        // HumanChanged becomes true once any paired event was edited by a person,
                        // and then stays true.
                        if (journeyData.HumanChanged == false)
                        {
                            journeyData.HumanChanged = currentEvent.HumanChanged || (nextEvent != null && nextEvent.HumanChanged);
                        }

                        // AlwaysHundredPercent takes the value of the latest trip, meal, wait,
                        // direction or rest start processed for the record.
                        journeyData.AlwaysHundredPercent = currentEvent.AlwaysHundredPercent;
                        source.Remove(currentEvent);
                        break;
                    case EnumDriverJourneyType.START_MEAL:
                        // StartMeal keeps the first meal start; MealHour adds up each pair, and
                        // NormalizeTheJourneyBasedOnInterval later recomputes it from the
                        // intervals.
                        if (journeyData.StartMeal == DateTime.MinValue)
                        {
                            journeyData.StartMeal = currentEvent.LocalCreationTime;
                        }

                        nextEvent = source.FirstOrDefault(x => x.Type == EnumDriverJourneyType.END_MEAL.ToInt());
                        if (nextEvent != null)
                        {
                            if (currentEvent.LocalCreationTime.Date != nextEvent.LocalCreationTime.Date)
                            {
                                var startJourney =
                                    source.FirstOrDefault(x => x.ID != currentEvent.ID &&
                                                               x.Type == EnumDriverJourneyType.START_MEAL.ToInt())!;
                                var endJourney =
                                    source.FirstOrDefault(x => x.Type == EnumDriverJourneyType.END_TRIP.ToInt())!;
                                if (startJourney != null)
                                {
                                    if (nextEvent.LocalCreationTime > startJourney.LocalCreationTime)
                                    {
                                        source.Remove(currentEvent);
                                        break;
                                    }
                                    // ta testando pq estava removendo meals validos abaixo eles apagavam o primeiro que encontravam depois de um start so que ate outro meal foi invalidado aí bugava a conta pq na conta ele pega o primeiro meal e o ultimo depois declara um divisor para saber o tempo que esta atrasado, esse come;o do codigo funcionar corretamente mas pode gerar resultados inexperados
                                    if (startJourney.LocalCreationTime > endJourney?.CreationTime)
                                    {
                                        source.Remove(currentEvent);
                                        break;
                                    }
                                }
                            }

                            journeyData.MealHour += nextEvent.LocalCreationTime.Subtract(currentEvent.LocalCreationTime);
                            journeyData.EndMeal = nextEvent.LocalCreationTime;
                            journeyData.MealIntervals.Add(new DriverJourneyInterval
                            {
                                Start = currentEvent.LocalCreationTime,
                                End = nextEvent.LocalCreationTime,
                                StartId = currentEvent.ID_String,
                                EndId = nextEvent.ID_String,
                                HumanChanged = currentEvent.HumanChanged || nextEvent.HumanChanged
                            });
                            source.Remove(nextEvent);
                        }

                        if (journeyData.HumanChanged == false)
                        {
                            journeyData.HumanChanged = currentEvent.HumanChanged || (nextEvent != null && nextEvent.HumanChanged);
                        }

                        journeyData.AlwaysHundredPercent = currentEvent.AlwaysHundredPercent;
                        source.Remove(currentEvent);
                        break;
                    case EnumDriverJourneyType.START_WAIT:
                        nextEvent = source.FirstOrDefault(x => x.Type == EnumDriverJourneyType.END_WAIT.ToInt());
                        if (nextEvent != null)
                        {
                            if (currentEvent.LocalCreationTime.Date != nextEvent.LocalCreationTime.Date)
                            {
                                var endJourney = source.FirstOrDefault(x => x.ID != currentEvent.ID && x.Type == EnumDriverJourneyType.START_WAIT.ToInt());
                                if (endJourney != null && nextEvent.LocalCreationTime > endJourney.LocalCreationTime)
                                {
                                    source.Remove(currentEvent);
                                    break;
                                }
                            }

                            // A wait total above 48 hours is reset before this pair is added, so
                            // only this pair's time remains. Example: 49:00 stored plus a 1:00
                            // pair gives 1:00.
                            if (journeyData.WaitHour.TotalHours > 48)
                            {
                                journeyData.WaitHour = new TimeSpan();
                            }

                            journeyData.WaitHour +=
                                nextEvent.LocalCreationTime.Subtract(currentEvent.LocalCreationTime);
                            journeyData.WaitIntervals.Add(new DriverJourneyInterval
                            {
                                Start = currentEvent.LocalCreationTime,
                                End = nextEvent.LocalCreationTime,
                                StartId = currentEvent.ID_String,
                                EndId = nextEvent.ID_String,
                                HumanChanged =
                                    currentEvent.HumanChanged || nextEvent.HumanChanged
                            });
                            source.Remove(nextEvent);
                        }

                        if (journeyData.HumanChanged == false)
                        {
                            journeyData.HumanChanged = currentEvent.HumanChanged || (nextEvent != null && nextEvent.HumanChanged);
                        }

                        journeyData.AlwaysHundredPercent = currentEvent.AlwaysHundredPercent;
                        source.Remove(currentEvent);
                        break;
                    case EnumDriverJourneyType.START_DIRECTION:
                        nextEvent = source.FirstOrDefault(x => x.Type == EnumDriverJourneyType.END_DIRECTION.ToInt());
                        var removeInvalidsDirections = false;
                        if (nextEvent != null)
                        {
                            // For a direction ending on another local date: if its end is earlier
                            // than 30 minutes after EndTrip, every later START_DIRECTION up to
                            // that end is dropped once the pair is stored; otherwise the start is
                            // dropped when another START_DIRECTION comes before the end.
                            if (currentEvent.LocalCreationTime.Date != nextEvent.LocalCreationTime.Date)
                            {
                                if (nextEvent.LocalCreationTime.AddMinutes(-30) < journeyData.EndTrip)
                                {
                                    removeInvalidsDirections = true;
                                }
                                else
                                {
                                    var maxDirection = source.FirstOrDefault(x =>
                                        x.ID != currentEvent.ID && x.Type == EnumDriverJourneyType.START_DIRECTION.ToInt())!;
                                    if (maxDirection != null && nextEvent.LocalCreationTime > maxDirection.LocalCreationTime)
                                    {
                                        source.Remove(currentEvent);
                                        break;
                                    }
                                }
                            }

                            // Driving counts only when it starts at or before EndTrip. Directions
                            // on a record with no trip pair yet, where EndTrip is
                            // DateTime.MinValue, or after the trip ended, are paired and removed
                            // but not recorded.
                            if (currentEvent.LocalCreationTime <= journeyData.EndTrip)
                            {
                                journeyData.DirectionHour +=
                                    nextEvent.LocalCreationTime.Subtract(currentEvent.LocalCreationTime);
                                journeyData.DirectionIntervals.Add(new DriverJourneyInterval
                                {
                                    Start = currentEvent.LocalCreationTime,
                                    End = nextEvent.LocalCreationTime,
                                    StartId = currentEvent.ID_String,
                                    EndId = nextEvent.ID_String,
                                    HumanChanged =
                                        currentEvent.HumanChanged || nextEvent.HumanChanged
                                });
                            }

                            source.Remove(nextEvent);

                            if (removeInvalidsDirections)
                            {
                                source.RemoveAll(x => x.Type == EnumDriverJourneyType.START_DIRECTION.ToInt() && x.LocalCreationTime <= nextEvent.LocalCreationTime);
                            }
                        }

                        if (journeyData.HumanChanged == false)
                        {
                            journeyData.HumanChanged =
                                currentEvent.HumanChanged || (nextEvent != null && nextEvent.HumanChanged);
                        }

                        journeyData.AlwaysHundredPercent = currentEvent.AlwaysHundredPercent;
                        source.Remove(currentEvent);
                        break;
                    case EnumDriverJourneyType.START_REST:
                        if (journeyData.StartRest == DateTime.MinValue)
                        {
                            journeyData.StartRest = currentEvent.LocalCreationTime;
                        }

                        nextEvent = source.FirstOrDefault(x => x.Type == EnumDriverJourneyType.END_REST.ToInt());
                        if (nextEvent != null)
                        {
                            if (currentEvent.LocalCreationTime.Date != nextEvent.LocalCreationTime.Date)
                            {
                                var startJourney =
                                    source.FirstOrDefault(x => x.ID != currentEvent.ID &&
                                                               x.Type == EnumDriverJourneyType.START_REST.ToInt());

                                if (startJourney != null &&
                                    nextEvent.LocalCreationTime > startJourney.LocalCreationTime)
                                {
                                    source.Remove(currentEvent);
                                    break;
                                }
                            }

                            journeyData.RestHour +=
                                nextEvent.LocalCreationTime.Subtract(currentEvent.LocalCreationTime);
                            journeyData.EndRest = nextEvent.LocalCreationTime;
                            // Rest intervals are the only ones flagged IsSpecial.
                            journeyData.RestIntervals.Add(new DriverJourneyInterval
                            {
                                Start = currentEvent.LocalCreationTime,
                                End = nextEvent.LocalCreationTime,
                                StartId = currentEvent.ID_String,
                                EndId = nextEvent.ID_String,
                                IsSpecial = true,
                                HumanChanged =
                                    currentEvent.HumanChanged || nextEvent.HumanChanged
                            });
                            source.Remove(nextEvent);
                        }

                        if (journeyData.HumanChanged == false)
                        {
                            journeyData.HumanChanged =
                                currentEvent.HumanChanged || (nextEvent != null && nextEvent.HumanChanged);
                        }

                        journeyData.AlwaysHundredPercent = currentEvent.AlwaysHundredPercent;
                        source.Remove(currentEvent);
                        break;
                    case EnumDriverJourneyType.START_DELIVERY:
                        nextEvent = source.FirstOrDefault(x => x.Type == EnumDriverJourneyType.END_DELIVERY.ToInt());
                        if (nextEvent != null)
                        {
                            if (currentEvent.LocalCreationTime.Date != nextEvent.LocalCreationTime.Date)
                            {
                                var startDelivery = source.FirstOrDefault(x => x.ID != currentEvent.ID && x.Type == EnumDriverJourneyType.START_DELIVERY.ToInt());
                                if (startDelivery != null && nextEvent.LocalCreationTime > startDelivery.LocalCreationTime)
                                {
                                    source.Remove(currentEvent);
                                    break;
                                }
                            }

                            // Deliveries are stored only as intervals; they set no total, no
                            // HumanChanged and no AlwaysHundredPercent on the record.
                            journeyData.DeliveryIntervals.Add(new DriverJourneyInterval
                            {
                                Start = currentEvent.LocalCreationTime,
                                End = nextEvent.LocalCreationTime,
                                StartId = currentEvent.ID_String,
                                EndId = nextEvent.ID_String,
                                HumanChanged =
                                    currentEvent.HumanChanged || nextEvent.HumanChanged
                            });
                            source.Remove(nextEvent);
                        }

                        source.Remove(currentEvent);
                        break;
                    case EnumDriverJourneyType.START_COMPENSATION:
                        if (journeyData.StartCompensation == DateTime.MinValue)
                        {
                            journeyData.StartCompensation = currentEvent.LocalCreationTime;
                        }

                        // A compensation start marks the record even without an end. An end on
                        // another local date is not paired and is dropped later when reached, so
                        // MaterializeNew then credits a full target day.
                        journeyData.IsCompensation = true;
                        nextEvent = source.FirstOrDefault(x => x.Type == EnumDriverJourneyType.END_COMPENSATION.ToInt());
                        if (nextEvent != null)
                        {
                            // verifica se a jornada de compensação possui a mesma data de inicio e fim, pode ocorrer por motivo de erro na inclusão de evento
                            if (currentEvent.LocalCreationTime.Date == nextEvent.LocalCreationTime.Date)
                            {
                                journeyData.EndCompensation = nextEvent.LocalCreationTime;
                                source.Remove(nextEvent);
                            }
                        }

                        source.Remove(currentEvent);
                        break;
                    case EnumDriverJourneyType.START_FAULT:
                        // Absence kinds only mark the record as a fault with a fixed label, and
                        // the matching END events are dropped when reached. A later absence event
                        // on the same record replaces the label.
                        journeyData.FaultMessage = "Falta";
                        journeyData.IsFault = true;
                        source.Remove(currentEvent);
                        break;
                    case EnumDriverJourneyType.START_LUTE:
                        journeyData.FaultMessage = "Atestado de luto";
                        journeyData.IsFault = true;
                        source.Remove(currentEvent);
                        break;
                    case EnumDriverJourneyType.START_VACATION:
                        journeyData.FaultMessage = "Férias";
                        journeyData.IsFault = true;
                        source.Remove(currentEvent);
                        break;
                    case EnumDriverJourneyType.START_HOSPITAL:
                        journeyData.FaultMessage = "Atestado médico";
                        journeyData.IsFault = true;
                        source.Remove(currentEvent);
                        break;
                    case EnumDriverJourneyType.START_NURSERY:
                        journeyData.FaultMessage = "Atestado paternidade/maternidade";
                        journeyData.IsFault = true;
                        source.Remove(currentEvent);
                        break;
                    case EnumDriverJourneyType.START_REPOUSE:
                        journeyData.FaultMessage = "Repouso";
                        journeyData.IsFault = true;
                        source.Remove(currentEvent);
                        break;
                    case EnumDriverJourneyType.START_WEDDING:
                        journeyData.FaultMessage = "Casamento";
                        journeyData.IsFault = true;
                        source.Remove(currentEvent);
                        break;
                    case EnumDriverJourneyType.START_ACCREDITED:
                        journeyData.FaultMessage = "Abono";
                        journeyData.IsFault = true;
                        source.Remove(currentEvent);
                        break;
                    case EnumDriverJourneyType.START_NIGHT_ACCREDITED:
                        journeyData.FaultMessage = "Abono noturno";
                        journeyData.IsFault = true;
                        source.Remove(currentEvent);
                        break;
                    case EnumDriverJourneyType.START_WORK_ACCIDENT:
                        journeyData.FaultMessage = "Acidente de trabalho";
                        journeyData.IsFault = true;
                        source.Remove(currentEvent);
                        break;
                    case EnumDriverJourneyType.START_NIGHT_WORK_ACCIDENT:
                        journeyData.FaultMessage = "Acidente de trabalho noturno";
                        journeyData.IsFault = true;
                        source.Remove(currentEvent);
                        break;
                    case EnumDriverJourneyType.START_DELAY:
                        journeyData.FaultMessage = "Atraso";
                        journeyData.IsFault = true;
                        source.Remove(currentEvent);
                        break;
                    case EnumDriverJourneyType.START_COURT_HEARING:
                        journeyData.FaultMessage = "Audiência";
                        journeyData.IsFault = true;
                        source.Remove(currentEvent);
                        break;
                    case EnumDriverJourneyType.START_FIRED:
                        journeyData.FaultMessage = "Demitido";
                        journeyData.IsFault = true;
                        source.Remove(currentEvent);
                        break;
                    case EnumDriverJourneyType.START_SUSPENSION:
                        journeyData.FaultMessage = "Suspenso";
                        journeyData.IsFault = true;
                        source.Remove(currentEvent);
                        break;
                    case EnumDriverJourneyType.START_ELECTORAL_SERVICE:
                        journeyData.FaultMessage = "Compens. Serviço Eleitoral";
                        journeyData.IsFault = true;
                        source.Remove(currentEvent);
                        break;
                    case EnumDriverJourneyType.START_COURSE:
                        journeyData.FaultMessage = "Curso";
                        journeyData.IsFault = true;
                        source.Remove(currentEvent);
                        break;
                    case EnumDriverJourneyType.START_DISEASE_AID:
                        journeyData.FaultMessage = "Auxílio Doença";
                        journeyData.IsFault = true;
                        source.Remove(currentEvent);
                        break;
                    case EnumDriverJourneyType.START_NIGHT_DISEASE_AID:
                        journeyData.FaultMessage = "Auxílio Doença Noturno";
                        journeyData.IsFault = true;
                        source.Remove(currentEvent);
                        break;
                    case EnumDriverJourneyType.START_DEATH:
                        journeyData.FaultMessage = "Falecimento";
                        journeyData.IsFault = true;
                        source.Remove(currentEvent);
                        break;
                    case EnumDriverJourneyType.START_JUSTIFIED_INTEGRAL_ABSENCE:
                        journeyData.FaultMessage = "Falta Integral Justificada";
                        journeyData.IsFault = true;
                        source.Remove(currentEvent);
                        break;
                    case EnumDriverJourneyType.START_NIGHT_NURSERY:
                        journeyData.FaultMessage = "Licença Paternidade Noturno";
                        journeyData.IsFault = true;
                        source.Remove(currentEvent);
                        break;
                    case EnumDriverJourneyType.START_COMPENSATED:
                        journeyData.FaultMessage = "Compensado";
                        journeyData.IsFault = true;
                        source.Remove(currentEvent);
                        break;
                    
                    case EnumDriverJourneyType.START_HOLIDAY:
                        journeyData.FaultMessage = "Feriado";
                        journeyData.IsFault = true;
                        source.Remove(currentEvent);
                        break;
                    case EnumDriverJourneyType.END_TRIP:
                    case EnumDriverJourneyType.END_MEAL:
                    case EnumDriverJourneyType.START_SHUNT:
                    case EnumDriverJourneyType.END_SHUNT:
                    case EnumDriverJourneyType.END_REST:
                    case EnumDriverJourneyType.END_DIRECTION:
                    case EnumDriverJourneyType.END_DELIVERY:
                    case EnumDriverJourneyType.END_WAIT:
                    case EnumDriverJourneyType.END_COMPENSATION:
                    case EnumDriverJourneyType.BACKUP:
                    case EnumDriverJourneyType.END_VACATION:
                    case EnumDriverJourneyType.END_HOSPITAL:
                    case EnumDriverJourneyType.END_FAULT:
                    case EnumDriverJourneyType.END_LUTE:
                    case EnumDriverJourneyType.END_NURSERY:
                    case EnumDriverJourneyType.END_REPOUSE:
                    case EnumDriverJourneyType.END_WEDDING:
                    case EnumDriverJourneyType.END_ACCREDITED:
                    case EnumDriverJourneyType.END_NIGHT_ACCREDITED:
                    case EnumDriverJourneyType.END_WORK_ACCIDENT:
                    case EnumDriverJourneyType.END_NIGHT_WORK_ACCIDENT:
                    case EnumDriverJourneyType.END_DELAY:
                    case EnumDriverJourneyType.END_COURT_HEARING:
                    case EnumDriverJourneyType.END_FIRED:
                    case EnumDriverJourneyType.END_SUSPENSION:
                    case EnumDriverJourneyType.END_ELECTORAL_SERVICE:
                    case EnumDriverJourneyType.END_COURSE:
                    case EnumDriverJourneyType.END_DISEASE_AID:
                    case EnumDriverJourneyType.END_NIGHT_DISEASE_AID:
                    case EnumDriverJourneyType.END_DEATH:
                    case EnumDriverJourneyType.END_JUSTIFIED_INTEGRAL_ABSENCE:
                    case EnumDriverJourneyType.END_NIGHT_NURSERY:
                    case EnumDriverJourneyType.END_COMPENSATED:
                    case EnumDriverJourneyType.END_HOLIDAY:
                        // Ends reached here had no start left to pair with, and shunt and BACKUP
                        // events play no part in the totals, so these are only removed.
                        source.Remove(currentEvent);
                        break;
                    default:
                        throw new Exception("Journey type not found: " + currentEvent.Type);
                }
            }

            // Clipping runs after all events are paired, because a record's EndTrip can still
            // change while later events are consumed.
            foreach (var journey in newJourneys)
            {
                journey.NormalizeTheJourneyBasedOnInterval();
            }

            // Remove empty journeys
            return RemoveEmptyJourneys(newJourneys);
        }

        private static void NormalizeDirectionsBasedOnMeal(this DriverJourneyDataNew element, DateTime startMeal,
            DateTime endMeal)
        {
            // Normaliza e remove as direções durantes as alimentações, faz total de horas denovo
            var dirIntervals = new List<DriverJourneyInterval>(element.DirectionIntervals.Where(x => x.Start >= startMeal).ToList());
            foreach (var t in dirIntervals)
            {
                if (t.End <= endMeal)
                {
                    element.DirectionIntervals.Remove(t);
                }
                else if (t.Start <= endMeal)
                {
                    t.Start = endMeal;
                }
            }

            element.DirectionHour = TimeSpan.FromMinutes(element.DirectionIntervals.Sum(x => x.Diff.TotalMinutes));
        }

        /// <summary>
        /// Clips every interval no person edited to the record's trip, using midnight to the next
        /// midnight when StartTrip or EndTrip is missing, and rewrites the interval objects in
        /// place. Rest, meal, wait and driving totals, and the first and last rest and meal times,
        /// are then recomputed from the clipped intervals; a list left empty keeps its earlier
        /// total. Example: a trip from 06:00 to 18:00 with a wait from 17:30 to 18:40 gives 30
        /// minutes of wait.
        /// </summary>
        private static void NormalizeTheJourneyBasedOnInterval(this DriverJourneyDataNew element)
        {
            var startTrip = element.StartTrip == DateTime.MinValue ? element.Date : element.StartTrip;
            var endTrip = element.EndTrip == DateTime.MinValue ? element.Date.AddDays(1) : element.EndTrip;
            
            // Eventos que estão datados fora do intervalo
            element.DirectionIntervals.Where(x => x.End > endTrip && !x.HumanChanged)?.ToList().ForEach(x => { x.End = endTrip; });
            element.RestIntervals.Where(x => x.End > endTrip && !x.HumanChanged)?.ToList().ForEach(x => { x.End = endTrip; });
            element.MealIntervals.Where(x => x.End > endTrip && !x.HumanChanged)?.ToList().ForEach(x => { x.End = endTrip; });
            element.JourneyIntervals.Where(x => x.End > endTrip && !x.HumanChanged)?.ToList().ForEach(x => { x.End = endTrip; });
            element.WaitIntervals.Where(x => x.End > endTrip && !x.HumanChanged)?.ToList().ForEach(x => { x.End = endTrip; });
            element.DeliveryIntervals.Where(x => x.End > endTrip && !x.HumanChanged)?.ToList().ForEach(x => { x.End = endTrip; });
            
            element.DirectionIntervals.Where(x => x.Start < startTrip && !x.HumanChanged)?.ToList().ForEach(x => { x.Start = startTrip; });
            element.RestIntervals.Where(x => x.Start < startTrip && !x.HumanChanged)?.ToList().ForEach(x => { x.Start = startTrip; });
            element.MealIntervals.Where(x => x.Start < startTrip && !x.HumanChanged)?.ToList().ForEach(x => { x.Start = startTrip; });
            element.JourneyIntervals.Where(x => x.Start < startTrip && !x.HumanChanged)?.ToList().ForEach(x => { x.Start = startTrip; });
            element.WaitIntervals.Where(x => x.Start < startTrip && !x.HumanChanged)?.ToList().ForEach(x => { x.Start = startTrip; });
            element.DeliveryIntervals.Where(x => x.Start < startTrip && !x.HumanChanged)?.ToList().ForEach(x => { x.Start = startTrip; });

            // Atualiza os totais de dentros dos intervalos com a conta correta
            if (element.RestIntervals.Any())
            {
                element.StartRest = element.RestIntervals.Min(x => x.Start);
                element.EndRest = element.RestIntervals.Max(x => x.End);
                element.RestHour = TimeSpan.FromSeconds(element.RestIntervals.Sum(x => x.Diff.TotalSeconds));
            }

            if (element.MealIntervals.Any())
            {
                element.StartMeal = element.MealIntervals.Min(x => x.Start);
                element.EndMeal = element.MealIntervals.Max(x => x.End);
                element.MealHour = TimeSpan.FromSeconds(element.MealIntervals.Sum(x => x.Diff.TotalSeconds));
            }
            
            if (element.WaitIntervals.Any())
                element.WaitHour = TimeSpan.FromSeconds(element.WaitIntervals.Sum(x => x.Diff.TotalSeconds));

            if (element.DirectionIntervals.Any())
                element.DirectionHour = TimeSpan.FromSeconds(element.DirectionIntervals.Sum(x => x.Diff.TotalSeconds));
        }
        

        private static void InputCompelementaryBreak(this DriverJourneyDataNew element, DateTime startMeal, DateTime endMeal)
        {
            var count = 0;
            for (int i = 0; i < element.DirectionIntervals.Count - 1; i++)
            {
                var current = element.DirectionIntervals[i];
                var next = element.DirectionIntervals[i + 1];
                var offsetMeal = 0; // caso tenha alimentação no meio da direção devem ser inseridos quantos minutos de alimentação tem para nao conzumir no descanso de 2 horas obrigatorio
                if (current.End <= startMeal && next.Start >= endMeal)
                {
                    offsetMeal = (int) element.MealHour.TotalMinutes;
                }
                var diff = next.Start.Subtract(current.End);
                if (diff.TotalMinutes - offsetMeal > 120)
                {
                    count += (int) diff.TotalMinutes - 120 - offsetMeal;
                }
            }

            element.ComplementaryBreak = TimeSpan.FromMinutes(count);
        }

        /// <summary>
        /// For each date with more than one record, drops the first record lacking StartTrip or
        /// EndTrip, and only one per date. Example: a Monday with a full trip record and a
        /// meal-only record keeps just the trip.
        /// </summary>
        private static List<DriverJourneyDataNew> RemoveEmptyJourneys(List<DriverJourneyDataNew> journeys)
        {
            // Verifica se a jornada nao começou e nao acabou na mesma jornada e remove as outras que ficaram de alimentação etc
            var alldays = journeys.Select(x => x.Date.Date).Distinct();
            var emptyJourney = new List<DriverJourneyDataNew>();
            foreach (var day in alldays)
            {
                var daysEvents = journeys.Where(x => x.Date.Date == day).ToList();
                if (daysEvents.Count > 1)
                {
                    var haveToDelete = daysEvents.FirstOrDefault(x =>
                        x.StartTrip == DateTime.MinValue || x.EndTrip == DateTime.MinValue);
                    if (haveToDelete != null)
                        emptyJourney.Add(haveToDelete);
                }
            }

            return journeys.Except(emptyJourney).ToList();
        }

        /// <summary>
        /// Counts whole minutes between start and end that begin at 22:00 or later or before 05:00,
        /// stepping one minute at a time, so a 24-hour span takes 1,440 steps. Example: 21:30 to
        /// 23:15 gives 75. An end before start gives zero.
        /// </summary>
        private static TimeSpan GetNightTripTime(DateTime start, DateTime end)
        {
            var nightSpan = 0; // 22 - 05
            while (start.CompareTo(end) <= 0)
            {
                if (start.Hour >= 22 || start.Hour < 5)
                {
                    start = start.AddMinutes(1);
                    if (start <= end)
                    {
                        nightSpan++;
                    }
                }
                else
                {
                    start = start.AddMinutes(1);
                }
            }

            return TimeSpan.FromMinutes(nightSpan);
        }

        /// <summary>
        /// Same minute count as GetNightTripTime over start–end, but a minute counts only when it
        /// lies inside one of the directions.
        /// </summary>
        private static TimeSpan GetNightTripTimeOnDirection(List<DriverJourneyInterval> directions, DateTime start, DateTime end)
        {
            // A night minute counts when it begins at or after a direction's Start and ends at or
            // before its End. Example: a span from 21:00 to 01:00 with one direction from 22:30 to
            // 23:00 gives 30.
            var nightSpan = 0;
            while (start.CompareTo(end) <= 0)
            {
                if (start.Hour >= 22 || start.Hour < 5)
                {
                    start = start.AddMinutes(1);
                    if (start <= end && directions.Any(x => x.Start <= start.AddMinutes(-1) && start <= x.End))
                        nightSpan++;
                    continue;
                }
                        
                start = start.AddMinutes(1);
            }
            return TimeSpan.FromMinutes(nightSpan);
        }
    }
}
