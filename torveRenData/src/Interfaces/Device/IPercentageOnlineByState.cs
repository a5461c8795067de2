/*
 * Defines storage for PercentageOnlineByState records per device. Records are found by id or by a
 * device, state and date triple. They are read per user, per device over an Interval, or grouped
 * by state, and rolled up into summary types that are yearly, over an interval, or per device.
 */
using _torveRen.Common.Domain;
using _torveRen.Common.Utilities;

namespace _torveRen.Data.Interfaces.Device
{
    public interface IPercentageOnlineByState
    {
        PercentageOnlineByState Get(string id);
        /// <summary>
        /// Looks up by the device, state and date combination instead of by record id.
        /// </summary>
        PercentageOnlineByState Get(string deviceId, string state, DateTime date);
        void UpdateShortId(string deviceId, uint deviceShortId);
        List<PercentageOnlineByState> GetAll(string userId);
        List<PercentageOnlineByState> GetAllByDevice(List<string> devicesId, Interval interval);
        List<PercentageOnlineByState> GetAllGroupedByState(List<string> devicesId, Interval interval);
        /// <summary>
        /// Unlike the other summary calls, this takes no Interval.
        /// </summary>
        List<PercentageSummary> GetAllSummaryYearly(List<string> devicesId);
        /// <summary>
        /// Returns a single PercentageSummary for all the given devices together.
        /// </summary>
        PercentageSummary GetAllSummary(List<string> devicesId, Interval interval);
        List<PercentageDeviceSummary> GetAllSummaryByDevice(List<string> devicesId, Interval interval);
        void Add(PercentageOnlineByState percentageOnlineByState);
        void Update(PercentageOnlineByState percentageOnlineByState);
    }
}
