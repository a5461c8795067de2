using System.Collections.Concurrent;
using System.Text;
using _torveRen.Common.RabbitMQ;
using _torveRen.Common.Tracking.Command;
using _torveRen.Setup.Configuration.Sections;
using MongoDB.Bson;
using Newtonsoft.Json;
using RabbitMQ.Client;
using RabbitMQ.Client.Events;
using Xunit;
using Device = _torveRen.Common.Domain.Device;

namespace _torveRen.Tests;

/// <summary>
/// Through the local RabbitMQ of stubs/up, with the command queue of tests/appsettings.json.
/// </summary>
public class CommandQueueTests
{
    private static RabbitMqData Queue(string name) => new()
    {
        Host = CommandSettings.Server, Port = CommandSettings.QueuePort, User = CommandSettings.User, Password = CommandSettings.Password, Queue = name,
    };

    private static T Next<T>(BlockingCollection<T> received, Func<T, bool> match)
    {
        using var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(15));
        while (true)
        {
            var item = received.Take(timeout.Token);
            if (match(item)) return item;
        }
    }

    [Fact]
    public void A_command_is_published_to_the_command_queue_and_a_consumer_receives_it()
    {
        // The device gateway owns the command queue; here the test declares it.
        using (var channel = new RabbitMqConnection(Queue(CommandSettings.Queue)).Connection.CreateModel())
            channel.QueueDeclare(CommandSettings.Queue, true, false, false);
        var received = new BlockingCollection<CommandPacket>();
        new RabbitMqConsumer(Queue(CommandSettings.Queue), e => received.Add(JsonConvert.DeserializeObject<CommandPacket>(Encoding.UTF8.GetString(e.Body.Span))), 1, 1).Start();

        var device = new Device { ID = ObjectId.GenerateNewId(), Manufacturer = 3, SerialNumber = "356307042441013" };
        var packet = new CommandProtocolFactory(device).GetProtocol().Reboot();
        var userId = ObjectId.GenerateNewId().ToString();
        Assert.True(new CommandManager().Create(packet, userId));
        Assert.False(new CommandManager().Create(null, userId));

        var got = Next(received, x => x.UserId == userId);
        Assert.Equal(("cpureset", device.ID.ToString(), packet.Tag, "Enviado pelo usuário"), (Encoding.ASCII.GetString(got.Content), got.DeviceId, got.Tag, got.Source));
    }

    [Fact]
    public void A_consumer_with_a_topic_exchange_binds_its_queue_and_gets_a_failed_message_again()
    {
        var name = "tests.topic." + Guid.NewGuid().ToString("N");
        var received = new BlockingCollection<(string body, bool redelivered)>();
        var failedOnce = false;
        void Process(BasicDeliverEventArgs e)
        {
            var body = Encoding.UTF8.GetString(e.Body.Span);
            if (!failedOnce && (failedOnce = true)) throw new InvalidOperationException("first delivery fails");
            received.Add((body, e.Redelivered));
        }
        new RabbitMqConsumer(Queue(name), Process, 1, 1, topicExchange: "tests.topic").Start();
        try
        {
            var publisher = Queue(name);
            publisher.Exchange = "tests.topic";
            new RabbitMqPublisher(publisher, true).Publish(new { Id = 7 });

            Assert.Equal(("{\"Id\":7}", true), Next(received, _ => true));
        }
        finally
        {
            using var channel = new RabbitMqConnection(Queue(name)).Connection.CreateModel();
            channel.QueueDelete(name);
        }
    }

    [Fact]
    public void A_consumer_stopped_and_started_again_receives_a_message_on_a_new_connection()
    {
        var name = "tests.restart." + Guid.NewGuid().ToString("N");
        using (var channel = new RabbitMqConnection(Queue(name)).Connection.CreateModel())
            channel.QueueDeclare(name, false, false, false);
        // Vhost "/" gives the consumer its own cached connection, which Stop closes.
        var data = Queue(name);
        data.Vhost = "/";
        var received = new BlockingCollection<string>();
        var consumer = new RabbitMqConsumer(data, e => received.Add(Encoding.UTF8.GetString(e.Body.Span)), 1, 1);
        try
        {
            consumer.Start();
            consumer.Stop();
            consumer.Start();
            new RabbitMqPublisher(data, true).Publish(new { Id = 8 });

            Assert.Equal("{\"Id\":8}", Next(received, _ => true));
        }
        finally
        {
            using var channel = new RabbitMqConnection(Queue(name)).Connection.CreateModel();
            channel.QueueDelete(name);
        }
    }
}
