/*
 * Stores and queries device command records in a MongoDB collection, one document per command,
 * identified by manufacturer, serial number and command id, or by document id. Add writes a new
 * record with its processing flag and status. The Update, ConfirmCommand and UpdateWithEndStatus
 * methods later rewrite status, attempts and related fields on every matching document, and each
 * of them clears IsWaitingToProcessed. The read methods filter by status, creation time, user,
 * packet type or Rs232 flag, mostly newest first, and many are capped by a count. The Delete
 * methods remove commands by id, serial number, status or Rs232 flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MongoDB.Bson;
using MongoDB.Driver;
using MongoDB.Driver.Builders;
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Tracking.Command;
using _torveRen.Common.Utilities;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Framework.Criteria;
using _torveRen.Data.Interfaces.Device;
using UpdateBuilder = MongoDB.Driver.Builders.Update;

namespace _torveRen.Data.Proxies.Device
{
    /// <summary>
    /// Implements IDeviceCommand on top of the MongoBase helpers MongoAdd, MongoUpdate,
    /// MongoSelect, MongoSingle and MongoDelete, and declares no fields of its own.
    /// </summary>
    public class DeviceCommandProxy : MongoBase<DeviceCommand, MongoPrimary>, IDeviceCommand
    {
        /// <summary>
        /// Builds a new record from the arguments and inserts it with Attempts at 0. A null or
        /// empty userId is stored as ObjectId.Empty instead of being parsed; any other string must
        /// be a valid ObjectId, or ObjectId.Parse throws before anything is written. By default the
        /// record is flagged for processing with status WAITTING_RESPONSE, which is what
        /// GetAllToBeProcessed and GetAllWaiting select on.
        /// </summary>
        public void Add(string userId, EnumManufacturer manufacturer, string commandId, string serialNumber,
                        int protocol, string parameters, string xml, CommandPacket packet, bool isWaitingToProcessed = true,
                        EnumCommandStatus status = EnumCommandStatus.WAITTING_RESPONSE)
        {
            // Read once so CreationTime, UpdateTime and LastRetryTime below hold the same instant
            // rather than values a few ticks apart.
            DateTime now = DateTimeUtil.UtcNow;
            DeviceCommand command = new DeviceCommand
            {
                UserId              = String.IsNullOrEmpty(userId) ? ObjectId.Empty : ObjectId.Parse(userId),
                Manufacturer        = manufacturer,
                SerialNumber        = serialNumber,
                CommandId           = commandId,
                CreationTime        = now,
                UpdateTime          = now,
                LastRetryTime       = now,
                Status              = status,
                Attempts            = 0,
                Parameters          = parameters,
                Xml                 = xml,
                Protocol            = protocol,
                IsWaitingToProcessed= isWaitingToProcessed,
                Packet              = packet
            };

            // Insert only: no lookup is made for an existing record with the same manufacturer,
            // serial number and command id, so the later Multi updates keyed on that triple change
            // every such copy.
            MongoAdd(command);
        }

        /// <summary>
        /// Matches on manufacturer, serial number and command id, and UpdateFlags.Multi rewrites
        /// every matching document. Status, Attempts, UpdateTime and Packet are overwritten and
        /// IsWaitingToProcessed is cleared, so the record leaves GetAllToBeProcessed. Attempts is
        /// set to retries, not incremented: a record at 5 attempts updated with retries 3 ends at
        /// 3. Leaving packet at its default writes null into Packet, after which GetByCommandType
        /// no longer matches it on Packet.Type.
        /// </summary>
        public void Update(EnumManufacturer manufacturer, string serialNumber, string commandId,
                           EnumCommandStatus status, long retries, CommandPacket packet = null)
        {
            DateTime now = DateTimeUtil.UtcNow;
            MongoUpdate(Query.And(
                Query.EQ(PropertyName<DeviceCommand>(x => x.Manufacturer), manufacturer),
                Query.EQ(PropertyName<DeviceCommand>(x => x.SerialNumber), serialNumber),
                Query.EQ(PropertyName<DeviceCommand>(x => x.CommandId), commandId)
            ), UpdateBuilder.Combine(
                UpdateBuilder.SetWrapped(PropertyName<DeviceCommand>(x => x.IsWaitingToProcessed), false),
                UpdateBuilder.SetWrapped(PropertyName<DeviceCommand>(x => x.Status), status),
                UpdateBuilder.SetWrapped(PropertyName<DeviceCommand>(x => x.Attempts), retries),
                UpdateBuilder.SetWrapped(PropertyName<DeviceCommand>(x => x.UpdateTime), now),
                UpdateBuilder.SetWrapped(PropertyName<DeviceCommand>(x => x.Packet), packet)
            ), UpdateFlags.Multi);
        }

        /// <summary>
        /// Same as the overload above, but it matches only command id and serial number, so records
        /// of any manufacturer with that pair change, and Attempts is left as stored.
        /// </summary>
        public void Update(string serialNumber, string commandId, EnumCommandStatus status, CommandPacket packet = null)
        {
            DateTime now = DateTimeUtil.UtcNow;
            MongoUpdate(Query.And(
                Query.EQ(PropertyName<DeviceCommand>(x => x.CommandId), commandId),
                Query.EQ(PropertyName<DeviceCommand>(x => x.SerialNumber), serialNumber)
            ), UpdateBuilder.Combine(
                UpdateBuilder.SetWrapped(PropertyName<DeviceCommand>(x => x.IsWaitingToProcessed), false),
                UpdateBuilder.SetWrapped(PropertyName<DeviceCommand>(x => x.Status), status),
                UpdateBuilder.SetWrapped(PropertyName<DeviceCommand>(x => x.UpdateTime), now),
                UpdateBuilder.SetWrapped(PropertyName<DeviceCommand>(x => x.Packet), packet)
            ), UpdateFlags.Multi);
        }

        /// <summary>
        /// Sets COMMAND_CONFIRMED on matching commands. This removes them from GetAllToBeConfirmed,
        /// which asks for COMMAND_SENT, and from GetAllPedingsCommands and GetPendingCommands. It
        /// also lets GetAllConfirmedSetOdometer return them when Packet.Type is SET_ODOMETER.
        /// Attempts becomes retries and Packet becomes the given value, which is null by default.
        /// </summary>
        public void ConfirmCommand(EnumManufacturer manufacturer, string serialNumber, string commandId, long retries, CommandPacket packet=null)
        {
            DateTime now = DateTimeUtil.UtcNow;
            MongoUpdate(Query.And(
                Query.EQ(PropertyName<DeviceCommand>(x => x.Manufacturer), manufacturer),
                Query.EQ(PropertyName<DeviceCommand>(x => x.SerialNumber), serialNumber),
                Query.EQ(PropertyName<DeviceCommand>(x => x.CommandId), commandId)
            ), UpdateBuilder.Combine(
                UpdateBuilder.SetWrapped(PropertyName<DeviceCommand>(x => x.IsWaitingToProcessed), false),
                UpdateBuilder.SetWrapped(PropertyName<DeviceCommand>(x => x.Status), EnumCommandStatus.COMMAND_CONFIRMED),
                UpdateBuilder.SetWrapped(PropertyName<DeviceCommand>(x => x.Attempts), retries),
                UpdateBuilder.SetWrapped(PropertyName<DeviceCommand>(x => x.Packet), packet),
                UpdateBuilder.SetWrapped(PropertyName<DeviceCommand>(x => x.UpdateTime), now)
            ), UpdateFlags.Multi);
        }

        /// <summary>
        /// Confirms by document id instead of the manufacturer, serial number and command id
        /// triple. The id must parse as an ObjectId, or the call throws before the update is sent.
        /// </summary>
        public void ConfirmCommand(string id, long retries, CommandPacket packet=null)
        {
            DateTime now = DateTimeUtil.UtcNow;
            // Query.And around a single clause matches the same documents as that clause on its
            // own.
            MongoUpdate(Query.And(
                Query.EQ(PropertyName<DeviceCommand>(x => x.ID), ObjectId.Parse(id))
            ), UpdateBuilder.Combine(
                UpdateBuilder.SetWrapped(PropertyName<DeviceCommand>(x => x.IsWaitingToProcessed), false),
                UpdateBuilder.SetWrapped(PropertyName<DeviceCommand>(x => x.Status), EnumCommandStatus.COMMAND_CONFIRMED),
                UpdateBuilder.SetWrapped(PropertyName<DeviceCommand>(x => x.Attempts), retries),
                UpdateBuilder.SetWrapped(PropertyName<DeviceCommand>(x => x.Packet), packet),
                UpdateBuilder.SetWrapped(PropertyName<DeviceCommand>(x => x.UpdateTime), now)
            ), UpdateFlags.Multi);
        }

        /// <summary>
        /// Writes newStatus and resets Attempts to 0 on matching commands. Unlike the other
        /// updates, it leaves UpdateTime and Packet untouched, so UpdateTime still shows the last
        /// change made by Update or ConfirmCommand.
        /// </summary>
        public void UpdateWithEndStatus(EnumManufacturer manufacturer, string serialNumber, string commandId, EnumCommandStatus newStatus)
        {
            MongoUpdate(Query.And(
                Query.EQ(PropertyName<DeviceCommand>(x => x.Manufacturer), manufacturer),
                Query.EQ(PropertyName<DeviceCommand>(x => x.SerialNumber), serialNumber),
                Query.EQ(PropertyName<DeviceCommand>(x => x.CommandId), commandId)
            ), UpdateBuilder.Combine(
                UpdateBuilder.SetWrapped(PropertyName<DeviceCommand>(x => x.IsWaitingToProcessed), false),
                UpdateBuilder.SetWrapped(PropertyName<DeviceCommand>(x => x.Status), newStatus),
                UpdateBuilder.SetWrapped(PropertyName<DeviceCommand>(x => x.Attempts), 0)
            ), UpdateFlags.Multi);
        }

        /// <summary>
        /// Filters on command id alone, so the match spans every manufacturer and serial number.
        /// </summary>
        public void Delete(string commandId)
            => MongoDelete(Query.EQ(PropertyName<DeviceCommand>(x => x.CommandId), commandId));

        // RS232
        public void DeleteAllTabletRs232(string serialNumber) => MongoDelete(
            Query.And(
                Query.EQ(PropertyName<DeviceCommand>(x => x.SerialNumber), serialNumber),
                Query.EQ(PropertyName<DeviceCommand>(x => x.IsForTabletRs232), true)));

        /// <summary>
        /// Looks up by command id alone with no sort. When several documents share the id, the
        /// query sets no order among them.
        /// </summary>
        public DeviceCommand Get(string commandId)
            => MongoSingle(Query.EQ(PropertyName<DeviceCommand>(x => x.CommandId), commandId), true);

        /// <summary>
        /// Returns one device's commands newest first by CreationTime, capped at numberOfCommands
        /// (100 by default). Manufacturer is compared as its integer value through ToInt().
        /// </summary>
        public List<DeviceCommand> GetAll(EnumManufacturer manufacturer, string serialNumber, int numberOfCommands = 100)
            => MongoSelect(Query.And(
                            Query.EQ(PropertyName<DeviceCommand>(x => x.Manufacturer), manufacturer.ToInt()),
                            Query.EQ(PropertyName<DeviceCommand>(x => x.SerialNumber), serialNumber)),
                      SortBy.Descending(PropertyName<DeviceCommand>(x => x.CreationTime)),
                      numberOfCommands, true).ToList();

        /// <summary>
        /// Both interval bounds are inclusive, so a command created exactly at interval.End is
        /// returned. The bounds are passed as given, without the ToLocal() conversion used in
        /// GetAllCommands.
        /// </summary>
        public List<DeviceCommand> GetAllByPeriod(Interval interval, int numberOfCommands = 100)
            => MongoSelect(Query.And(
                            Query.GTE(PropertyName<DeviceCommand>(x => x.CreationTime), interval.Start),
                            Query.LTE(PropertyName<DeviceCommand>(x => x.CreationTime), interval.End)),
                      SortBy.Descending(PropertyName<DeviceCommand>(x => x.CreationTime)),
                      numberOfCommands, true).ToList();


        /// <summary>
        /// Returns one device's confirmed SET_ODOMETER commands created inside the inclusive
        /// interval. The Exists clause keeps only documents that have a Packet field before
        /// Packet.Type is compared. No sort goes to the query; the newest-first order is applied in
        /// memory with OrderByDescending after the fetch.
        /// </summary>
        public List<DeviceCommand> GetAllConfirmedSetOdometer(EnumManufacturer manufacturer, string serialNumber, Interval interval, int numberOfCommands = 100)
            => MongoSelect(Query.And(
                                 Query.EQ(PropertyName<DeviceCommand>(x => x.Manufacturer), manufacturer.ToInt()),
                                 Query.EQ(PropertyName<DeviceCommand>(x => x.SerialNumber), serialNumber),
                                 Query.EQ(PropertyName<DeviceCommand>(x => x.Status), EnumCommandStatus.COMMAND_CONFIRMED),
                                 Query.GTE(PropertyName<DeviceCommand>(x => x.CreationTime), interval.Start),
                                 Query.LTE(PropertyName<DeviceCommand>(x => x.CreationTime), interval.End),
                                 Query.Exists(PropertyName<DeviceCommand>(x => x.Packet)),
                                 Query.EQ(PropertyName<DeviceCommand>(x => x.Packet.Type), CommandType.SET_ODOMETER)),
                           numberOfCommands).OrderByDescending(x => x.CreationTime).ToList();

        /// <summary>
        /// Deletes every command of the serial number, whatever its manufacturer, status or Rs232
        /// flag.
        /// </summary>
        public void DeleteAll(string serialNumber)
            => MongoDelete(Query.And(
                Query.EQ(PropertyName<DeviceCommand>(x => x.SerialNumber), serialNumber)
            ));

        /// <summary>
        /// Returns one device's commands still in WAITTING_RESPONSE, newest first, up to
        /// numberOfCommands. A fixed creation-time floor, converted with ToUtc(), excludes every
        /// record created before it.
        /// </summary>
        public List<DeviceCommand> GetAllWaiting(EnumManufacturer manufacturer, string serialNumber, int numberOfCommands = 100)
            => MongoSelect(Query.And(
                                Query.EQ(PropertyName<DeviceCommand>(x => x.Manufacturer), manufacturer.ToInt()),
                                Query.EQ(PropertyName<DeviceCommand>(x => x.Status), EnumCommandStatus.WAITTING_RESPONSE),
                                Query.EQ(PropertyName<DeviceCommand>(x => x.SerialNumber), serialNumber),
                                Query.GTE(PropertyName<DeviceCommand>(x => x.CreationTime), new DateTime(2022, 1, 26, 10, 0, 0).ToUtc())),
                          SortBy.Descending(PropertyName<DeviceCommand>(x => x.CreationTime)),
                          numberOfCommands, true).ToList();

        /// <summary>
        /// Lists a user's commands inside the inclusive interval, with no count cap. The list is
        /// newest first, and commands with equal creation times are ordered by Status ascending.
        /// The interval bounds pass through ToLocal() before comparison, and userId must parse as
        /// an ObjectId or the call throws.
        /// </summary>
        public List<DeviceCommand> GetAllCommands(string userId, Interval interval)
            => MongoSelect(Query.And(
                    Query.EQ(PropertyName<DeviceCommand>(x => x.UserId), ObjectId.Parse(userId)),
                    Query.GTE(PropertyName<DeviceCommand>(x => x.CreationTime), interval.Start.ToLocal()),
                    Query.LTE(PropertyName<DeviceCommand>(x => x.CreationTime), interval.End.ToLocal())),
                SortBy.Descending(PropertyName<DeviceCommand>(x => x.CreationTime))
                      .Ascending(PropertyName<DeviceCommand>(x => x.Status))
                ).ToList();

        /// <summary>
        /// Like GetAllCommands, but a document is kept only when its Status is one of the values
        /// listed below, matched through Query.In.
        /// </summary>
        public List<DeviceCommand> GetPendingCommands(string userId, Interval interval)
        {
            // Statuses accepted by the Query.In clause; adding a value here widens the pending set
            // without changing the query itself.
            var commandsEnum = new List<BsonValue>()
            {
                EnumCommandStatus.WAITTING_RESPONSE,
                EnumCommandStatus.COMMAND_SENT,
            };

            return MongoSelect(Query.And(
                Query.EQ(PropertyName<DeviceCommand>(x => x.UserId), ObjectId.Parse(userId)),
                Query.In(PropertyName<DeviceCommand>(x => x.Status), commandsEnum),
                Query.GTE(PropertyName<DeviceCommand>(x => x.CreationTime), interval.Start.ToLocal()),
                Query.LTE(PropertyName<DeviceCommand>(x => x.CreationTime), interval.End.ToLocal())),
            SortBy.Descending(PropertyName<DeviceCommand>(x => x.CreationTime))
                  .Ascending(PropertyName<DeviceCommand>(x => x.Status))
            ).ToList();
        }

        /// <summary>
        /// Returns one device's COMMAND_SENT commands, only the 30 newest, with a fixed
        /// creation-time floor. The overload below that takes numberOfCommands uses a different
        /// floor, so the two overloads can return different sets for the same device.
        /// </summary>
        public List<DeviceCommand> GetAllToBeConfirmed(EnumManufacturer manufacturer, string serialNumber)
            => MongoSelect(Query.And(
                                Query.EQ(PropertyName<DeviceCommand>(x => x.Manufacturer), manufacturer.ToInt()),
                                Query.EQ(PropertyName<DeviceCommand>(x => x.Status), EnumCommandStatus.COMMAND_SENT),
                                Query.GTE(PropertyName<DeviceCommand>(x => x.CreationTime), new DateTime(2022, 2, 7, 13, 25, 0).ToUtc()),
                                Query.EQ(PropertyName<DeviceCommand>(x => x.SerialNumber), serialNumber)),
                            SortBy.Descending(PropertyName<DeviceCommand>(x => x.CreationTime)), 30, true).ToList();

        /// <summary>
        /// Returns up to 5 of a device's newest commands that are either COMMAND_SENT or
        /// WAITTING_RESPONSE. The Or matches the same statuses as the Query.In in
        /// GetPendingCommands, but here there is no time bound or user filter.
        /// </summary>
        public List<DeviceCommand> GetAllPedingsCommands(EnumManufacturer manufacturer, string serialNumber) =>
            MongoSelect(Query.And(
                                Query.EQ(PropertyName<DeviceCommand>(x => x.Manufacturer), manufacturer.ToInt()),
                                Query.Or(
                                    Query.EQ(PropertyName<DeviceCommand>(x => x.Status), EnumCommandStatus.COMMAND_SENT),
                                    Query.EQ(PropertyName<DeviceCommand>(x => x.Status), EnumCommandStatus.WAITTING_RESPONSE)),
                                Query.EQ(PropertyName<DeviceCommand>(x => x.SerialNumber), serialNumber)),
                            SortBy.Descending(PropertyName<DeviceCommand>(x => x.CreationTime)), 5, true).ToList();


        /// <summary>
        /// Returns every command with the given status for one manufacturer since a fixed
        /// creation-time floor, with no count cap. Results are sorted by SerialNumber descending
        /// rather than by time, so each device's commands come out next to each other.
        /// </summary>
        public List<DeviceCommand> GetAllTypeByManufacturer(EnumCommandStatus status, EnumManufacturer manufacturer)
            => MongoSelect(Query.And(
                            Query.EQ(PropertyName<DeviceCommand>(x => x.Manufacturer), manufacturer.ToInt()),
                            Query.EQ(PropertyName<DeviceCommand>(x => x.Status), status),
                            Query.GTE(PropertyName<DeviceCommand>(x => x.CreationTime), new DateTime(2022, 2, 7, 13, 25, 0).ToUtc())
                        ),
                        SortBy.Descending(PropertyName<DeviceCommand>(x => x.SerialNumber))
                      ).ToList();

        /// <summary>
        /// Returns the oldest WAITTING_RESPONSE command created at or after the given time, found
        /// by sorting CreationTime ascending. Because the bound is inclusive, passing the exact
        /// creation time of a command still waiting returns that same command. The after value is
        /// compared as given, without the ToUtc() applied in the later GetByCommandType overload.
        /// </summary>
        public DeviceCommand GetFirstWaiting(EnumManufacturer manufacturer, string serialNumber, DateTime after)
            => MongoSingle(Query.And(
                                    Query.EQ(PropertyName<DeviceCommand>(x => x.Manufacturer), manufacturer.ToInt()),
                                    Query.EQ(PropertyName<DeviceCommand>(x => x.Status), EnumCommandStatus.WAITTING_RESPONSE),
                                    Query.EQ(PropertyName<DeviceCommand>(x => x.SerialNumber), serialNumber),
                                    Query.GTE(PropertyName<DeviceCommand>(x => x.CreationTime), after)),
                           SortBy.Ascending(PropertyName<DeviceCommand>(x => x.CreationTime)), true);

        /// <summary>
        /// Overload of GetAllToBeConfirmed with a caller-chosen cap (100 by default) and its own
        /// fixed creation-time floor, which differs from the floor in the two-argument overload.
        /// </summary>
        public List<DeviceCommand> GetAllToBeConfirmed(EnumManufacturer manufacturer, string serialNumber, int numberOfCommands = 100)
            => MongoSelect(Query.And(
                                Query.EQ(PropertyName<DeviceCommand>(x => x.Manufacturer), manufacturer.ToInt()),
                                Query.EQ(PropertyName<DeviceCommand>(x => x.Status), EnumCommandStatus.COMMAND_SENT),
                                Query.EQ(PropertyName<DeviceCommand>(x => x.SerialNumber), serialNumber),
                                Query.GTE(PropertyName<DeviceCommand>(x => x.CreationTime), new DateTime(2022, 2, 3, 15, 0, 0).ToUtc())),
                          SortBy.Descending(PropertyName<DeviceCommand>(x => x.CreationTime)),
                          numberOfCommands, true).ToList();

        /// <summary>
        /// Returns the latest command of the given packet type for one device, whatever its status.
        /// Exists drops documents without Packet before Packet.Type is tested.
        /// </summary>
        public DeviceCommand GetByCommandType(EnumManufacturer manufacturer, string serialNumber, CommandType commandType)
            => MongoSingle(Query.And(
                                Query.EQ(PropertyName<DeviceCommand>(x => x.Manufacturer), manufacturer.ToInt()),
                                Query.EQ(PropertyName<DeviceCommand>(x => x.SerialNumber), serialNumber),
                                Query.Exists(PropertyName<DeviceCommand>(x => x.Packet)),
                                Query.EQ(PropertyName<DeviceCommand>(x => x.Packet.Type), commandType)),
                           SortBy.Descending(PropertyName<DeviceCommand>(x => x.CreationTime)), true);

        /// <summary>
        /// Same as above with a lower time bound: after passes through ToUtc(), and the bound is
        /// inclusive, so a command created exactly at after is found.
        /// </summary>
        public DeviceCommand GetByCommandType(EnumManufacturer manufacturer, string serialNumber, CommandType commandType, DateTime after)
            => MongoSingle(Query.And(
                                Query.EQ(PropertyName<DeviceCommand>(x => x.Manufacturer), manufacturer.ToInt()),
                                Query.EQ(PropertyName<DeviceCommand>(x => x.SerialNumber), serialNumber),
                                Query.Exists(PropertyName<DeviceCommand>(x => x.Packet)),
                                Query.EQ(PropertyName<DeviceCommand>(x => x.Packet.Type), commandType),
                                Query.GTE(PropertyName<DeviceCommand>(x => x.CreationTime), after.ToUtc())),
                           SortBy.Descending(PropertyName<DeviceCommand>(x => x.CreationTime)), true);

        /// <summary>
        /// Returns records of one manufacturer whose IsWaitingToProcessed is still true, newest
        /// first, up to numberOfCommands. Add sets the flag (true by default) and every update
        /// method in this class clears it, so a record appears here only until its first update.
        /// </summary>
        public List<DeviceCommand> GetAllToBeProcessed(EnumManufacturer manufacturer, int numberOfCommands = 100)
            => MongoSelect(Query.And(
                                Query.EQ(PropertyName<DeviceCommand>(x => x.Manufacturer), manufacturer.ToInt()),
                                Query.EQ(PropertyName<DeviceCommand>(x => x.IsWaitingToProcessed), true)),
                          SortBy.Descending(PropertyName<DeviceCommand>(x => x.CreationTime)),
                          numberOfCommands, true).ToList();

        /// <summary>
        /// Returns up to 10 of the newest SEND_BY_SMS commands for one provider name, created
        /// within 7 days of DateTimeUtil.Now at call time. For example, a call at noon excludes
        /// commands created before noon seven days earlier.
        /// </summary>
        public List<DeviceCommand> GetAllWaitingSMS(string providerName)
            => MongoSelect(Query.And(
                                Query.EQ(PropertyName<DeviceCommand>(x => x.Status), EnumCommandStatus.SEND_BY_SMS),
                                Query.EQ(PropertyName<DeviceCommand>(x => x.Packet.Provider), providerName),
                                Query.GTE(PropertyName<DeviceCommand>(x => x.CreationTime), DateTimeUtil.Now.AddDays(-7))),
                          SortBy.Descending(PropertyName<DeviceCommand>(x => x.CreationTime)), 10, true).ToList();

        /// <summary>
        /// Returns all of a device's Rs232 tablet commands, newest first, with no cap. This is the
        /// same set that DeleteAllTabletRs232 removes, and the Paging overload below applies the
        /// same filter and order.
        /// </summary>
        public List<DeviceCommand> GetAllTabletRs232(string serialNumber) => MongoSelect(
            Query.And(
                Query.EQ(PropertyName<DeviceCommand>(x => x.SerialNumber), serialNumber),
                Query.EQ(PropertyName<DeviceCommand>(x => x.IsForTabletRs232), true)), 
            SortBy.Descending(PropertyName<DeviceCommand>(x => x.CreationTime))).ToList();

        /// <summary>
        /// Same filter and newest-first order as above, with the page chosen by the Paging
        /// argument.
        /// </summary>
        public List<DeviceCommand> GetAllTabletRs232(string serialNumber, Paging paging) => MongoSelect(
            Query.And(
                Query.EQ(PropertyName<DeviceCommand>(x => x.SerialNumber), serialNumber),
                Query.EQ(PropertyName<DeviceCommand>(x => x.IsForTabletRs232), true)),
            SortBy.Descending(PropertyName<DeviceCommand>(x => x.CreationTime)),
            paging).ToList();

        /// <summary>
        /// Deletes a device's commands in one status only, across all manufacturers and regardless
        /// of the Rs232 flag.
        /// </summary>
        public void DeleteAllByStatus(string serialNumber, EnumCommandStatus status) => MongoDelete(
            Query.And(
                Query.EQ(PropertyName<DeviceCommand>(x => x.SerialNumber), serialNumber),
                Query.EQ(PropertyName<DeviceCommand>(x => x.Status), status)));

        internal void CreateIndexes() {}

        #region Constructors

        public DeviceCommandProxy() : base(true, true, true, false) {}

        #endregion
    }
}
