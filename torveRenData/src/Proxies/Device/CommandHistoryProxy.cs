/*
 * Records device command history in MongoDB and looks up entries by fields of their embedded
 * CommandPacket: the serial number returns a device's full command list, and the numeric tag
 * returns a single entry.
 */
using _torveRen.Common.Domain;

using System.Collections.Generic;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Interfaces.Device;
using MongoDB.Driver;
using _torveRen.Data.Framework.Criteria;

namespace _torveRen.Data.Proxies.Device
{
    public class CommandHistoryProxy : MongoBaseNew<CommandHistory>, ICommandHistory
    {
        public CommandHistoryProxy() : base(true, true, true, true) { }

        public void Add(CommandHistory commandHistory)
        {
            MongoInsert(commandHistory);
        }

        public List<CommandHistory> GetAllCommandsFromSerialNumber(string serialNumber)
        {
            List<FilterDefinition<CommandHistory>> mongoFilterList = new List<FilterDefinition<CommandHistory>>();

            mongoFilterList.Add(mongoFilter.Eq(x => x.CommandPacket.SerialNumber, serialNumber));

            return MongoList(mongoFilter.And(mongoFilterList), null);
        }

        /// <summary>
        /// If several entries share the tag, the query sets no sort order, so which one is returned
        /// is not fixed.
        /// </summary>
        public CommandHistory GetCommandHistoryFromTag(long tag)
        {
            List<FilterDefinition<CommandHistory>> mongoFilterList = new List<FilterDefinition<CommandHistory>>();

            mongoFilterList.Add(mongoFilter.Eq(x => x.CommandPacket.Tag, tag));

            return MongoFirstOrDefault(mongoFilter.And(mongoFilterList));
        }
    }
}
