/*
 * Stores processed notations per device, ordered by PositionDateTime. It inserts, updates, lists
 * and deletes them by id, device, time range or finished state. Every string id is checked with
 * ObjectId.TryParse and a bad one throws ArgumentException before the database is touched. Two
 * replacement methods walk backwards from a reference time over the unbroken run of automatic
 * stopped or moved notations and overwrite their notation. The last four methods keep the
 * cab-app-disconnected alert state on a single record: reason, qualified change count and
 * generated flag.
 */
using MongoDB.Bson;
using MongoDB.Driver;
using _torveRen.Common.Domain;
using static _torveRen.Common.Enumerator.Telemetry;
using _torveRen.Data.Framework.Criteria;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Interfaces.General;
using System;
using System.Collections.Generic;
using System.Linq;

namespace _torveRen.Data.Proxies.General
{
    public class ProcessedNotationProxy : MongoBaseNew<ProcessedNotation>, IProcessedNotation
    {
        /// <summary>
        /// Serves two roles: it caps how many notations
        /// ReplaceAllWithoutSpecificNotationBeforeManualStop scans, and it sets the cursor batch
        /// size in the bounded replacement.
        /// </summary>
        private const int ConsecutiveAutomaticNotationsSearchBatchSize = 10;

        public void Insert(ProcessedNotation data)
        {
            MongoInsert(data);
        }

        public void Update(ProcessedNotation data)
        {
            // Null input, or an Id equal to ObjectId.Empty, throws before any write is attempted.
            if (data == null || data.Id == ObjectId.Empty)
            {
                throw new ArgumentException("Invalid data format");
            }

            var filter = mongoFilter.Eq(x => x.Id, data.Id);

            // Only these three fields are overwritten; every other field of the stored document
            // keeps its value.
            var update = mongoUpdate.Combine
            (
                mongoUpdate.Set(x => x.NextPositionDateTime, data.NextPositionDateTime),
                mongoUpdate.Set(x => x.Diff, data.Diff),
                mongoUpdate.Set(x => x.ProcessingIntervalEnd, data.ProcessingIntervalEnd)
            );

            MongoUpdate(filter, update);
        }

        public void DeleteByDevice(string deviceId, DateTime? from = null, DateTime? to = null)
        {
            if (!ObjectId.TryParse(deviceId, out var deviceObjectId))
            {
                throw new ArgumentException("Invalid ObjectId format", nameof(deviceId));
            }

            var filter = mongoFilter.Eq(x => x.DeviceId, deviceObjectId);

            // Both bounds are optional and inclusive. With neither bound, every notation of the
            // device is deleted.
            if (from != null)
            {
                filter &= mongoFilter.Gte(x => x.PositionDateTime, (DateTime)from);
            }

            if (to != null)
            {
                filter &= mongoFilter.Lte(x => x.PositionDateTime, (DateTime)to);
            }

            MongoDelete(filter);
        }

        public void DeleteByInterval(DateTime from, DateTime to)
        {
            // Both ends are inclusive, and the range applies across every device.
            var filter = mongoFilter.And
            (
                mongoFilter.Gte(x => x.PositionDateTime, from),
                mongoFilter.Lte(x => x.PositionDateTime, to)
            );

            MongoDelete(filter);
        }

        public void DeleteById(string id)
        {
            if (!ObjectId.TryParse(id, out var objectId))
            {
                throw new ArgumentException("Invalid ObjectId format", nameof(id));
            }

            MongoDelete(mongoFilter.Eq(x => x.Id, objectId));
        }

        public void DeleteAllUnfinishedByDevice(string deviceId)
        {
            if (!ObjectId.TryParse(deviceId, out var objectId))
            {
                throw new ArgumentException("Invalid ObjectId format", nameof(deviceId));
            }

            // Only documents whose ProcessingFinished is stored as false match; finished notations
            // are kept.
            var filter = mongoFilter.And
            (
                mongoFilter.Eq(x => x.DeviceId, objectId),
                mongoFilter.Eq(x => x.ProcessingFinished, false)
            );

            MongoDelete(filter);
        }

        public ProcessedNotation GetById(string id)
        {
            if (!ObjectId.TryParse(id, out var idObjectId))
            {
                throw new ArgumentException("Invalid ObjectId format", nameof(id));
            }

            return MongoFirstOrDefault(mongoFilter.Eq(x => x.Id, idObjectId));
        }

        /// <summary>
        /// Newest notation across all devices by position time, not by insertion order.
        /// </summary>
        public ProcessedNotation GetLastInserted()
        {
            return MongoFirstOrDefault(mongoFilter.Empty, mongoSort.Descending(x => x.PositionDateTime));
        }

        public ProcessedNotation GetLastInsertedByDevice(string deviceId)
        {
            if (!ObjectId.TryParse(deviceId, out var objectId))
            {
                throw new ArgumentException("Invalid ObjectId format", nameof(deviceId));
            }

            var filter = mongoFilter.Eq(x => x.DeviceId, objectId);
            // Sorting by position time descending makes the first match the device's newest
            // notation, whatever order the notations were inserted in.
            var sort = mongoSort.Descending(x => x.PositionDateTime);

            return MongoFirstOrDefault(filter, sort);
        }

        /// <summary>
        /// Uses the same inclusive, optional bounds as DeleteByDevice. No sort is passed, so the
        /// order of the result is not set here.
        /// </summary>
        public List<ProcessedNotation> GetByDevice(string deviceId, DateTime? from = null, DateTime? to = null)
        {
            if (!ObjectId.TryParse(deviceId, out var deviceObjectId))
            {
                throw new ArgumentException("Invalid ObjectId format", nameof(deviceId));
            }

            var filterBuilder = mongoFilter;
            var filter = filterBuilder.Eq(x => x.DeviceId, deviceObjectId);

            if (from != null)
            {
                filter &= filterBuilder.Gte(x => x.PositionDateTime, (DateTime)from);
            }

            if (to != null)
            {
                filter &= filterBuilder.Lte(x => x.PositionDateTime, (DateTime)to);
            }

            return MongoList(filter);
        }

        public ProcessedNotation GetFirstUnfinishedByDevice(string deviceId)
        {
            if (!ObjectId.TryParse(deviceId, out var objectId))
            {
                throw new ArgumentException("Invalid ObjectId format", nameof(deviceId));
            }

            var filter = mongoFilter.And
            (
                mongoFilter.Eq(x => x.DeviceId, objectId),
                mongoFilter.Eq(x => x.ProcessingFinished, false)
            );

            // Ascending order returns the oldest unfinished notation. GetLastUnfinishedByDevice
            // uses the same filter with descending order.
            var sort = mongoSort.Ascending(x => x.PositionDateTime);

            return MongoFirstOrDefault(filter, sort);
        }

        public ProcessedNotation GetLastUnfinishedByDevice(string deviceId)
        {
            if (!ObjectId.TryParse(deviceId, out var objectId))
            {
                throw new ArgumentException("Invalid ObjectId format", nameof(deviceId));
            }

            var filter = mongoFilter.And
            (
                mongoFilter.Eq(x => x.DeviceId, objectId),
                mongoFilter.Eq(x => x.ProcessingFinished, false)
            );

            var sort = mongoSort.Descending(x => x.PositionDateTime);

            return MongoFirstOrDefault(filter, sort);
        }

        /// <summary>
        /// Reads at most the ten newest notations strictly before referenceTime, newest first, and
        /// collects the unbroken run of automatic ones. Example with codes newest to oldest Moved,
        /// Stopped, manual, Moved: the first two are replaced and the scan stops at the manual one.
        /// If all ten are automatic, only those ten change in one call.
        /// </summary>
        public void ReplaceAllWithoutSpecificNotationBeforeManualStop(string deviceId, DateTime referenceTime , Notation replacementNotation)
        {
            if (!ObjectId.TryParse(deviceId, out var deviceObjectId))
            {
                throw new ArgumentException("Invalid ObjectId format", nameof(deviceId));
            }

            var filter = mongoFilter.And
            (
                mongoFilter.Eq(x => x.DeviceId, deviceObjectId),
                mongoFilter.Lt(x => x.PositionDateTime, referenceTime)
            );

            var sort = mongoSort.Descending(x => x.PositionDateTime);
            var recentNotations = MongoList(filter, sort, 0, ConsecutiveAutomaticNotationsSearchBatchSize);
            var idsToUpdate = new List<ObjectId>();

            foreach (var notation in recentNotations)
            {
                // A missing Telemetry, Notation or Code yields null, which the "is not" pattern
                // matches, so it ends the run just like a non-automatic code.
                if (notation.Telemetry?.Notation?.Code is not ((int)NotationUtil.AutomaticNotation.VehicleStoppedAutomatic
                    or (int)NotationUtil.AutomaticNotation.VehicleMovedAutomatic))
                {
                    break;
                }

                idsToUpdate.Add(notation.Id);
            }

            if (idsToUpdate.Any())
            {
                var updateFilter = mongoFilter.In(x => x.Id, idsToUpdate);

                // The whole Notation subdocument is swapped for replacementNotation.
                // WasReplacedFromPrevious records that the notation was overwritten.
                var updateDefinition = mongoUpdate.Combine
                (
                    mongoUpdate.Set(x => x.Telemetry.Notation, replacementNotation),
                    mongoUpdate.Set(x => x.WasReplacedFromPrevious, true)
                );

                MongoUpdate(updateFilter, updateDefinition);
            }
        }

        /// <summary>
        /// Bounded version of the replacement that reports its outcome as a status instead of
        /// quietly truncating a long run.
        /// </summary>
        public ProcessedNotationReplacementResult ReplaceConsecutiveWithoutSpecificNotationsBeforeManualStop(string deviceId, DateTime referenceTime, Notation replacementNotation, int maximumConsecutiveAutomaticNotationsToReplace)
        {
            if (!ObjectId.TryParse(deviceId, out var deviceObjectId))
            {
                throw new ArgumentException("Invalid ObjectId format", nameof(deviceId));
            }

            if (replacementNotation == null)
            {
                throw new ArgumentNullException(nameof(replacementNotation));
            }

            // int.MaxValue is rejected because the query limit below adds one, and that sum would
            // overflow.
            if (maximumConsecutiveAutomaticNotationsToReplace <= 0 || maximumConsecutiveAutomaticNotationsToReplace == int.MaxValue)
            {
                throw new ArgumentOutOfRangeException(nameof(maximumConsecutiveAutomaticNotationsToReplace));
            }

            var automaticNotationCodes = new[]
            {
                (int)NotationUtil.AutomaticNotation.VehicleStoppedAutomatic,
                (int)NotationUtil.AutomaticNotation.VehicleMovedAutomatic
            };

            var sortedFilter = mongoFilter.And
            (
                mongoFilter.Eq(x => x.DeviceId, deviceObjectId),
                mongoFilter.Lt(x => x.PositionDateTime, referenceTime)
            );

            var idsToUpdate = new List<ObjectId>();
            var hasReachedTheLimit = false;

            // Fetches up to the maximum plus one notation, so a run longer than the cap can be
            // detected. Example with a maximum of 3: up to 4 are read, and if all 4 are automatic
            // the count reaches 4 > 3. PrimaryPreferred reads from the primary when it is
            // available.
            var findFluent = mongoCollection
                .WithReadPreference(ReadPreference.PrimaryPreferred)
                .Find(sortedFilter)
                .Sort(mongoSort.Descending(x => x.PositionDateTime))
                .Limit(maximumConsecutiveAutomaticNotationsToReplace + 1);

            findFluent.Options.BatchSize = ConsecutiveAutomaticNotationsSearchBatchSize;

            var cursor = findFluent.ToCursor();

            using (cursor)
            {
                // hasReachedTheLimit is set when a non-automatic notation ends the run. The inner
                // break leaves the current batch, and the flag stops the loop from fetching more
                // batches.
                while (!hasReachedTheLimit && cursor.MoveNext())
                {
                    foreach (var notation in cursor.Current)
                    {
                        if (notation.Telemetry?.Notation?.Code is not ((int)NotationUtil.AutomaticNotation.VehicleStoppedAutomatic
                            or (int)NotationUtil.AutomaticNotation.VehicleMovedAutomatic))
                        {
                            hasReachedTheLimit = true;
                            break;
                        }

                        idsToUpdate.Add(notation.Id);

                        // Returns before any write, so an over-long run leaves every notation
                        // unchanged. The using block disposes the cursor on this early return.
                        if (idsToUpdate.Count > maximumConsecutiveAutomaticNotationsToReplace)
                        {
                            return new ProcessedNotationReplacementResult(
                                ProcessedNotationReplacementStatus.SafetyLimitExceeded,
                                idsToUpdate.Count,
                                maximumConsecutiveAutomaticNotationsToReplace);
                        }
                    }
                }
            }

            // Covers a device with no notations before referenceTime, and a newest such notation
            // that is not automatic.
            if (!idsToUpdate.Any())
            {
                return new ProcessedNotationReplacementResult(
                    ProcessedNotationReplacementStatus.NothingToReplace,
                    0,
                    maximumConsecutiveAutomaticNotationsToReplace);
            }

            // Rechecking the code at write time leaves alone any notation whose code stopped being
            // automatic between the scan and the update. The count returned is the number of ids
            // collected.
            var updateFilter = mongoFilter.And
            (
                mongoFilter.In(x => x.Id, idsToUpdate),
                mongoFilter.In(x => x.Telemetry.Notation.Code, automaticNotationCodes)
            );

            var updateDefinition = mongoUpdate.Combine
            (
                mongoUpdate.Set(x => x.Telemetry.Notation, replacementNotation),
                mongoUpdate.Set(x => x.WasReplacedFromPrevious, true)
            );

            MongoUpdate(updateFilter, updateDefinition);

            return new ProcessedNotationReplacementResult(
                ProcessedNotationReplacementStatus.Replaced,
                idsToUpdate.Count,
                maximumConsecutiveAutomaticNotationsToReplace);
        }

        /// <summary>
        /// Overwrites only the stored transmission reason; the count and generated flag are
        /// untouched.
        /// </summary>
        public void UpdateCabAppDisconnectedAlertLastTransmissionReason(string id, TransmissionReason transmissionReason)
        {
            if (!ObjectId.TryParse(id, out var objectId))
            {
                throw new ArgumentException("Invalid ObjectId format", nameof(id));
            }

            var filter = mongoFilter.Eq(x => x.Id, objectId);

            var update = mongoUpdate.Set(
                x => x.CabAppDisconnectedAlertLastTransmissionReason,
                transmissionReason);

            MongoUpdate(filter, update);
        }

        public void IncrementCabAppDisconnectedAlertQualifiedStateChangesCount(string id)
        {
            if (!ObjectId.TryParse(id, out var objectId))
            {
                throw new ArgumentException("Invalid ObjectId format", nameof(id));
            }

            var filter = mongoFilter.Eq(x => x.Id, objectId);

            // Adds one per call. A MongoDB $inc on a missing field creates it with the increment,
            // so this also works on a record that was never initialized.
            var update = mongoUpdate.Inc(
                x => x.CabAppDisconnectedAlertQualifiedStateChangesCount,
                1);

            MongoUpdate(filter, update);
        }

        public void MarkCabAppDisconnectedAlertAsGenerated(string id)
        {
            if (!ObjectId.TryParse(id, out var objectId))
            {
                throw new ArgumentException("Invalid ObjectId format", nameof(id));
            }

            var filter = mongoFilter.Eq(x => x.Id, objectId);

            // Sets the flag to true; calling it again leaves the same state.
            var update = mongoUpdate.Set(
                x => x.CabAppDisconnectedAlertAlreadyGenerated,
                true);

            MongoUpdate(filter, update);
        }
        
        public void InitializeCabAppDisconnectedAlertState(string id, TransmissionReason transmissionReason)
        {
            if (!ObjectId.TryParse(id, out var objectId))
            {
                throw new ArgumentException("Invalid ObjectId format", nameof(id));
            }

            var filter = mongoFilter.Eq(x => x.Id, objectId);

            // Sets the reason and resets the count to 0 and the generated flag to false in one
            // update.
            var update = mongoUpdate.Combine
            (
                mongoUpdate.Set(x => x.CabAppDisconnectedAlertLastTransmissionReason, transmissionReason),
                mongoUpdate.Set(x => x.CabAppDisconnectedAlertQualifiedStateChangesCount, 0),
                mongoUpdate.Set(x => x.CabAppDisconnectedAlertAlreadyGenerated, false)
            );

            MongoUpdate(filter, update);
        }
    }
}
