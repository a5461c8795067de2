/*
 * Declares storage of ProcessedNotation records per device. It covers lookup and deletion by
 * device with an optional time range, and tracking of unfinished records. It also covers replacing
 * automatic notations before a manual stop, and per-record cab app disconnected alert state:
 * initialized with a transmission reason, counted on qualified state changes, and marked once
 * generated.
 */
using _torveRen.Common.Domain;
using static _torveRen.Common.Enumerator.Telemetry;
using System;
using System.Collections.Generic;

namespace _torveRen.Data.Interfaces.General
{
    public interface IProcessedNotation
    {
        void Insert(ProcessedNotation data);
        void Update(ProcessedNotation data);
        void DeleteByDevice(string deviceId, DateTime? from = null, DateTime? to = null);
        void DeleteByInterval(DateTime from, DateTime to);
        void DeleteById(string id);
        void DeleteAllUnfinishedByDevice(string deviceId);
        ProcessedNotation GetById(string id);
        ProcessedNotation GetLastInsertedByDevice(string deviceId);
        ProcessedNotation GetLastInserted();
        List<ProcessedNotation> GetByDevice(string deviceId, DateTime? from = null, DateTime? to = null);
        ProcessedNotation GetFirstUnfinishedByDevice(string deviceId);
        ProcessedNotation GetLastUnfinishedByDevice(string deviceId);
        /// <summary>
        /// The All variant returns nothing; the Consecutive variant takes a cap on consecutive
        /// automatic notations and returns a ProcessedNotationReplacementResult.
        /// </summary>
        void ReplaceAllWithoutSpecificNotationBeforeManualStop(string deviceId, DateTime referenceTime, Notation replacementNotation);
        ProcessedNotationReplacementResult ReplaceConsecutiveWithoutSpecificNotationsBeforeManualStop(string deviceId, DateTime referenceTime, Notation replacementNotation, int maximumConsecutiveAutomaticNotationsToReplace);
        void UpdateCabAppDisconnectedAlertLastTransmissionReason(string id, TransmissionReason transmissionReason);
        void IncrementCabAppDisconnectedAlertQualifiedStateChangesCount(string id);
        void MarkCabAppDisconnectedAlertAsGenerated(string id);
        void InitializeCabAppDisconnectedAlertState(string id, TransmissionReason transmissionReason);
    }
}
