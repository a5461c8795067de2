/*
 * Carries whether a device command was sent and the command id it got.
 */
namespace _torveRen.Common.Data.Device {
    public class CommandResult {
        public bool Sent { get; set; }
        public string CommandId { get; set; }
    }
}
