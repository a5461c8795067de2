/*
 * Data-access contract for device commands. Add stores a command. The Update, ConfirmCommand and
 * UpdateWithEndStatus calls pass a status, a retries count or both for an existing command. The
 * getters read commands back by manufacturer and serial number, command id, user, provider name,
 * status or Interval. Most list queries take a numberOfCommands cap that defaults to 100.
 */
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Tracking.Command;
using _torveRen.Common.Utilities;
using _torveRen.Data.Framework.Criteria;

namespace _torveRen.Data.Interfaces.Device
{
    public interface IDeviceCommand
    {
        /// <summary>
        /// Both the raw parameters and xml strings and a built CommandPacket are passed in. An
        /// omitted status becomes default(EnumCommandStatus), the enum's zero value, and
        /// isWaitingToProcessed defaults to true.
        /// </summary>
        void Add(string userId, EnumManufacturer manufacturer, string commandId, string serialNumber, int protocol, string parameters, string xml, CommandPacket packet, bool isWaitingToProcessed = true, EnumCommandStatus status = default);

        /// <summary>
        /// This Update identifies the command by manufacturer, serial number and command id and
        /// takes retries; the next overload drops both manufacturer and retries. The ConfirmCommand
        /// pair below splits the same way, except that its second overload takes a single id.
        /// </summary>
        void Update(EnumManufacturer manufacturer, string serialNumber, string commandId, EnumCommandStatus status, long retries, CommandPacket packet = null);
        void Update(string serialNumber, string commandId, EnumCommandStatus status, CommandPacket packet = null);
        void ConfirmCommand(EnumManufacturer manufacturer, string serialNumber, string commandId, long retries, CommandPacket packet = null);
        void ConfirmCommand(string id, long retries, CommandPacket packet = null);
        void UpdateWithEndStatus(EnumManufacturer manufacturer, string serialNumber, string commandId, EnumCommandStatus status);
        void DeleteAllTabletRs232(string serialNumber);

        /// <summary>
        /// A two-argument call binds here rather than to the capped overload below, because C#
        /// prefers the candidate that needs no default arguments.
        /// </summary>
        List<DeviceCommand> GetAllToBeConfirmed(EnumManufacturer manufacturer, string serialNumber);

        List<DeviceCommand> GetAllWaitingSMS(string providerName);
        List<DeviceCommand> GetAllTypeByManufacturer(EnumCommandStatus status, EnumManufacturer manufacturer);
        DeviceCommand GetFirstWaiting(EnumManufacturer manufacturer, string serialNumber, DateTime after);
        void Delete(string commandId);
        DeviceCommand Get(string commandId);
        List<DeviceCommand> GetAllPedingsCommands(EnumManufacturer manufacturer, string serialNumber);
        List<DeviceCommand> GetAllByPeriod(Interval interval, int numberOfCommands = 100);
        List<DeviceCommand> GetAllConfirmedSetOdometer(EnumManufacturer manufacturer, string serialNumber, Interval interval, int numberOfCommands = 100);
        List<DeviceCommand> GetAllToBeConfirmed(EnumManufacturer manufacturer, string serialNumber, int numberOfCommands = 100);

        DeviceCommand GetByCommandType(EnumManufacturer manufacturer, string serialNumber, CommandType commandType);
        /// <summary>
        /// A three-argument call binds to the overload above; this one adds an after time.
        /// </summary>
        DeviceCommand GetByCommandType(EnumManufacturer manufacturer, string serialNumber, CommandType commandType, DateTime after);
        List<DeviceCommand> GetAllWaiting(EnumManufacturer manufacturer, string serialNumber, int numberOfCommands = 100);
        List<DeviceCommand> GetAll(EnumManufacturer manufacturer, string serialNumber, int numberOfCommands = 100);

        List<DeviceCommand> GetAllToBeProcessed(EnumManufacturer manufacturer, int numberOfCommands = 100);
        List<DeviceCommand> GetAllTabletRs232(string serialNumber);
        List<DeviceCommand> GetAllTabletRs232(string serialNumber, Paging paging);
        List<DeviceCommand> GetPendingCommands(string userId, Interval interval);
        List<DeviceCommand> GetAllCommands(string userId, Interval interval);
        void DeleteAllByStatus(string serialNumber, EnumCommandStatus status);
    }
}
