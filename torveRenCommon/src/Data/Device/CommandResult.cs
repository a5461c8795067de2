/*
 * Holds whether a command was sent and the id it was given.
 */
using Newtonsoft.Json;

namespace _torveRen.Common.Data.Device
{
    public class CommandResult
    {
        public bool Sent { get; set; }
        public string CommandId { get; set; }
    }
}
