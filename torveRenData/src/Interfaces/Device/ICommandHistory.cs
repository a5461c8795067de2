/*
 * Declares command-history storage: adding entries and reading them back by serial number, as a
 * list, or by a long tag, as one entry.
 */
using _torveRen.Common.Domain;

namespace _torveRen.Data.Interfaces.Device;

public interface ICommandHistory
{
    public List<CommandHistory> GetAllCommandsFromSerialNumber(string serialNumber);
    public CommandHistory GetCommandHistoryFromTag(long tag);
    public void Add(CommandHistory commandHistory);
}
