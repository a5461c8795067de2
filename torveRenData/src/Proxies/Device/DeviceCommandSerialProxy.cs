/*
 * Keeps a per-serial-number queue of device commands in MongoDB, each entry holding a device id,
 * the command text and an EnumCommandStatus. Entries are read oldest first by sorting on their
 * ObjectId, which begins with its creation time. GetCommandSerialAndDoTheLogic advances a queue by
 * deleting or re-marking its head and returning the entry to send next.
 */
using System.Collections.Generic;
using System.Linq;
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Interfaces.Device;
using MongoDB.Bson;
using MongoDB.Driver;

namespace _torveRen.Data.Proxies.Device;

public class DeviceCommandSerialProxy : MongoBaseNew<DeviceCommandSerial>, IDeviceCommandSerial
{
    public void Add(string deviceId, string command, string serialNumber, EnumCommandStatus status)
    {
        var commandSerial = new DeviceCommandSerial()
        {
            DeviceId = deviceId,
            Command = command,
            SerialNumber = serialNumber,
            Status = status,
        };
        base.MongoInsert(commandSerial);
    }

    public void Remove(string commandSerialId)
    {
        // ObjectId.Parse throws on a string that is not a valid ObjectId, so callers must pass the
        // id of a stored entry.
        MongoDelete(mongoFilter.Eq(x => x.ID, ObjectId.Parse(commandSerialId)));
    }

    public void UpdateStatus(string commandSerialId, EnumCommandStatus status)
    {
        MongoUpdate(mongoFilter.Eq(x => x.ID, ObjectId.Parse(commandSerialId)), mongoUpdate.Set(x => x.Status, status));
    }

    /// <summary>
    /// Reachable only through an IDeviceCommandSerial reference; returns up to limit entries,
    /// oldest first.
    /// </summary>
    List<DeviceCommandSerial> IDeviceCommandSerial.GetAll(int limit)
    {
        return MongoList(mongoFilter.Empty, mongoSort.Ascending(x => x.ID), limit: limit);
    }

    List<DeviceCommandSerial> IDeviceCommandSerial.
        GetAllWaitingForIgnitionAndReadyToBeSentAndSent(int limit)
    {
        return MongoList(mongoFilter.Or(mongoFilter.Eq(x => x.Status, EnumCommandStatus.WAITING_IGNITION),
                mongoFilter.Eq(x => x.Status, EnumCommandStatus.READY_TO_BE_SENT),
                mongoFilter.Eq(x => x.Status, EnumCommandStatus.COMMAND_SENT)
            ),
            mongoSort.Ascending(x => x.ID), limit: limit);
    }

    /// <summary>
    /// True when the serial number has any entry waiting for ignition, ready to be sent or already
    /// sent.
    /// </summary>
    public bool IsThereACommandSerialSentOrReadyToBeSentOrWaitingForIgnition(
        string serialNumber)
    {
        if (MongoFirstOrDefault(mongoFilter.And(mongoFilter.Eq(x => x.SerialNumber, serialNumber),
                mongoFilter.Or(mongoFilter.Eq(x => x.Status, EnumCommandStatus.WAITING_IGNITION),
                    mongoFilter.Eq(x => x.Status, EnumCommandStatus.READY_TO_BE_SENT),
                    mongoFilter.Eq(x => x.Status, EnumCommandStatus.COMMAND_SENT)))) != null)
        {
            return true;
        }

        return false;
    }


    public DeviceCommandSerial GetCommandSerialAndDoTheLogic(
        string serialNumber)
    {
        // Only the two oldest entries matter: the head decides the action and the second, if any,
        // becomes the next one.
        var commandSerial = MongoList(mongoFilter.Eq(x => x.SerialNumber, serialNumber),
            mongoSort.Ascending(x => x.ID), limit: 2);
        var count = commandSerial?.Count;
        // A null list makes count null, and the lifted comparison is then false, so nothing
        // changes and null is returned.
        if (count >= 1)
        {
            //remove this command
            //if after this there is another one, mark this as other status which is Sent and Ready to be sent
            if (commandSerial[0].Status == EnumCommandStatus.WAITING_IGNITION ||
                commandSerial[0].Status == EnumCommandStatus.READY_TO_BE_SENT)
            {
                MongoDelete(mongoFilter.Eq(x => x.ID, commandSerial[0].ID));

                // Example: A (READY_TO_BE_SENT) then B (COMMAND_SENT): A is deleted, B becomes
                // READY_TO_BE_SENT and is returned; with A alone the method returns null.
                if (count == 2)
                {
                    commandSerial[1].Status = EnumCommandStatus.READY_TO_BE_SENT;
                    MongoUpdate(mongoFilter.Eq(x => x.ID, commandSerial[1].ID),
                        mongoUpdate.Set(x => x.Status, commandSerial[1].Status));

                    return commandSerial[1];
                }
            }
            else
            {
                // A head in any other status, such as COMMAND_SENT, is kept and reset to
                // READY_TO_BE_SENT, in memory as well, so the returned object matches the stored
                // one.
                commandSerial[0].Status = EnumCommandStatus.READY_TO_BE_SENT;
                MongoUpdate(mongoFilter.Eq(x => x.ID, commandSerial[0].ID),
                    mongoUpdate.Set(x => x.Status, commandSerial[0].Status));
                return commandSerial[0];
            }
        }

        return null;
    }

    public DeviceCommandSerial GetFirstCommandSerial(string serialNumber)
    {
        var result = MongoList(mongoFilter.Eq(x => x.SerialNumber, serialNumber),
            mongoSort.Ascending(x => x.ID), limit: 1);

        // Returns the oldest entry for the serial number, or null when none exists.
        return result?.FirstOrDefault();
    }
}
