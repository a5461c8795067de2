/*
 * Publishes messages to RabbitMQ, as raw bytes or as objects serialized to UTF-8 JSON, over one
 * channel that is created lazily and recreated when found closed. MessageCount returns 0 and
 * QueuePurge skips until a publish has made a channel.
 */
using Newtonsoft.Json;
using RabbitMQ.Client;
using System.Text;

namespace _torveRen.Common.RabbitMQ;

public class RabbitMqPublisher : RabbitMqConnection
{
    private IModel channel;

    private readonly bool closeChannelAfterPublish;

    public RabbitMqPublisher(RabbitMqData rabbitMq, bool closeChannelAfterPublish = false) : base(rabbitMq) 
    { 
        this.closeChannelAfterPublish = closeChannelAfterPublish;
    }

    public void Publish(byte[] buffer)
    {
        if (channel == null || channel.IsClosed) channel = Connection.CreateModel();

        var prop = channel.CreateBasicProperties();
        // Delivery mode 2 marks the message persistent, so a durable queue keeps it across a
        // broker restart.
        prop.DeliveryMode = 2;
        // An empty exchange name targets the default exchange, which routes on the queue name
        // directly.
        channel.BasicPublish(
            exchange: !string.IsNullOrEmpty(RabbitMqData.Exchange) ? RabbitMqData.Exchange : string.Empty,
            routingKey: RabbitMqData.Queue,
            basicProperties: prop,
            body: buffer);

        if (closeChannelAfterPublish) channel.Close();
    }

    public void Publish(object data)
    {
        var payload = JsonConvert.SerializeObject(data);
        var buffer = Encoding.UTF8.GetBytes(payload);

        Publish(buffer);
    }

    public bool IsChannelOpen => channel?.IsOpen == true;

    public uint MessageCount => channel?.MessageCount(RabbitMqData.Queue) ?? 0;

    public void QueuePurge()
    {
        channel?.QueuePurge(RabbitMqData.Queue);
    }
}
