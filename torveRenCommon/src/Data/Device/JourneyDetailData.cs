/*
 * Bundles a driver journey's events, periods and totals.
 */
using _torveRen.Common.Enumerator;

namespace _torveRen.Common.Data.Device
{
    public class JourneyDetailData
    {
        public List<JourneyEventData> Events { get; set; }
        public List<JourneyPeriodData> Periods { get; set; }
        public JourneyTotalData Total { get; set; }

        /// <summary>
        /// Takes the first trip-start event that spans more than one day and returns its start hour
        /// times 30; a start at 22:40 gives 660. With no such event it returns 0, and a null Events
        /// list throws.
        /// </summary>
        public int InitiValue
        {
            get
            { 
                var journeyEvent = Events.FirstOrDefault(x=> x.Type == EnumDriverJourneyType.START_TRIP.ToInt() && x.MoreThanOneDay);

                return (journeyEvent?.StartTime.Hour ?? 0) * 30;
            }
        }
    }
}
