/*
 * Declares storage of ProcessedNotationCycle records per device, queried by optional time range
 * and by ProcessedNotationCycleType. A cycle can also be matched exactly by device, type, and
 * start and end position times, either fetched or only tested for existence.
 */
using _torveRen.Common.Domain;
using System.Collections.Generic;
using System;

namespace _torveRen.Data.Interfaces.General
{
    public interface IProcessedNotationCycle
    {
        void Insert(ProcessedNotationCycle data);
        void Update(ProcessedNotationCycle data);
        void DeleteByDevice(string deviceId, DateTime? from = null, DateTime? to = null);
        void DeleteByInterval(DateTime from, DateTime to);
        void DeleteById(string id);
        ProcessedNotationCycle GetById(string id);
        ProcessedNotationCycle GetLastInsertedByDevice(string deviceId);
        ProcessedNotationCycle GetLastInserted();
        /// <summary>
        /// Returns a single cycle, while GetByDeviceAndCycleType returns a list and adds optional
        /// from and to bounds.
        /// </summary>
        ProcessedNotationCycle GetLastByDeviceAndCycleType(string deviceId, ProcessedNotationCycleType cycleType);
        List<ProcessedNotationCycle> GetByDevice(string deviceId, DateTime? from = null, DateTime? to = null);
        List<ProcessedNotationCycle> GetByDeviceAndCycleType(string deviceId, ProcessedNotationCycleType cycleType, DateTime? from = null, DateTime? to = null);
        ProcessedNotationCycle GetByDeviceCycleTypeStartAndEnd(string deviceId, ProcessedNotationCycleType cycleType, DateTime startPositionDateTime, DateTime endPositionDateTime);
        bool ExistsByDeviceCycleTypeStartAndEnd(string deviceId, ProcessedNotationCycleType cycleType, DateTime startPositionDateTime, DateTime endPositionDateTime);
    }
}
