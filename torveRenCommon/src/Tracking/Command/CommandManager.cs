/*
 * Publishes command packets to a RabbitMQ queue. The constructor builds one publisher from the
 * command settings, and Create stamps each packet with who sent it and from where before handing
 * it to that publisher.
 */
using _torveRen.Common.Domain;
using _torveRen.Common.RabbitMQ;
using _torveRen.Setup.Configuration.Sections;

namespace _torveRen.Common.Tracking.Command
{

    public class CommandManager
    {
        private readonly RabbitMqPublisher publisher;
        private readonly bool isDebugging;

        /// <summary>
        /// The isDebugging argument is accepted but has no effect on the publisher that is built.
        /// </summary>
        public CommandManager(bool isDebugging = false)
        {
            var data = new RabbitMQ.RabbitMqData
            {
                Host = CommandSettings.Server,
                Password = CommandSettings.Password,
                Port = CommandSettings.QueuePort,
                Queue = CommandSettings.Queue,
                User = CommandSettings.User,
            };

            publisher = new RabbitMqPublisher(data, true);
        }

        /// <summary>
        /// Returns false and publishes nothing when the packet is null. Otherwise UserId is always
        /// overwritten, with null when no user is given.
        /// </summary>
        public bool Create(CommandPacket packet, string userId = null, string source = null)
        {
            if(packet != null)
            {
                packet.UserId = userId;
                // Only a null source gets the fixed default text. An empty string is kept as it
                // is.
                packet.Source = source ?? "Enviado pelo usuário";

                publisher.Publish(packet);
                return true;
            }
            return false;
        }
    }
}
