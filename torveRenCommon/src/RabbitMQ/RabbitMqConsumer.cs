using System;
using System.Threading.Tasks;
using RabbitMQ.Client;
using RabbitMQ.Client.Events;

namespace _torveRen.Common.RabbitMQ;

public class RabbitMqConsumer : RabbitMqConnection
{
    private readonly Action<BasicDeliverEventArgs> processor;

    /// <summary>
    /// Parallel consumers to be used as concurrency limit
    /// </summary>
    private readonly ushort numberOfConsumers;

    /// <summary>
    /// This should be defined to the same as numberOfConsumers.
    /// If lower than numberOfConsumers proccessing can be choked since it will need to wait for more messages to be sent to queue
    /// if higher some messages could be unevenly processed
    /// </summary>
    private readonly ushort prefetchCount;

    /// <summary>
    /// Force message to be acknowledged to avoid loop
    /// </summary>
    private readonly bool forceAck;

    /// <summary>
    /// If informed will create consumer queue into provided exchange
    /// </summary>
    private readonly string topicExchange;

    /// <summary>
    /// When true message listening will be stopped in all connections
    /// no matter if it has started or if the number of consumers has changed.
    /// </summary>
    private bool shouldStop = false;

    public RabbitMqConsumer(RabbitMqData rabbitMq, Action<BasicDeliverEventArgs> processor, ushort numberOfConsumers = 10, ushort prefetchCount = 5, bool forceAck = false, string topicExchange = null) :
        base(rabbitMq)
    {
        this.processor = processor;
        this.numberOfConsumers = numberOfConsumers;
        this.prefetchCount = prefetchCount;
        this.forceAck = forceAck;
        this.topicExchange = topicExchange;
    }

    public void Start()
    {
        shouldStop = false;
        InitConnection();
    }

    public void Stop()
    {
        shouldStop = true;
        Connection.Close();
    }

    /// <summary>
    /// init numberOfConsumers consumers
    /// </summary>
    private void InitConnection(bool inParallel = true)
    {
        if (inParallel)
        {
            Parallel.For(0, numberOfConsumers, _ =>
            {
                var channel = Connection.CreateModel();
                channel.BasicQos(prefetchSize: 0, prefetchCount: prefetchCount, global: false);
                var consumer = new AsyncEventingBasicConsumer(channel);

                consumer.Received += async (o, e) =>
                {
                    if (shouldStop)
                    {
                        channel.Dispose();
                        return;
                    }

                    try
                    {
                        processor(e);
                        channel.BasicAck(e.DeliveryTag, false);
                    }
                    catch
                    {
                        if (!forceAck)
                            channel.BasicNack(e.DeliveryTag, false, true);
                        else
                            channel.BasicAck(e.DeliveryTag, false);
                    }

                    await Task.Yield();
                };
                if (topicExchange != null)
                {
                    channel.ExchangeDeclare(topicExchange, "topic", true,false);
                    channel.QueueDeclare(RabbitMqData.Queue, true, false, false);
                    channel.QueueBind(RabbitMqData.Queue, topicExchange, RabbitMqData.Queue);
                }

                channel.BasicConsume(RabbitMqData.Queue, autoAck: false, consumer: consumer);
            });
        }
        else
        {
            for (int i = 0; i < numberOfConsumers; i++)
                OpenChannel();
        }
    }


    private void OpenChannel()
    {
        var channel = Connection.CreateModel();
        channel.BasicQos(prefetchSize: 0, prefetchCount: prefetchCount, global: false);
        var consumer = new AsyncEventingBasicConsumer(channel);

        consumer.Received += async (o, e) =>
        {
            if (shouldStop)
            {
                channel.Dispose();
                return;
            }

            try
            {
                processor(e);
                channel.BasicAck(e.DeliveryTag, false);
            }
            catch
            {
                if (!forceAck)
                    channel.BasicNack(e.DeliveryTag, false, true);
                else
                    channel.BasicAck(e.DeliveryTag, false);
            }

            await Task.Yield();
        };
        if (topicExchange != null)
        {
            channel.ExchangeDeclare(topicExchange, "topic", true, false);
            channel.QueueDeclare(RabbitMqData.Queue, true, false, false);
            channel.QueueBind(RabbitMqData.Queue, topicExchange, RabbitMqData.Queue);
        }

        channel.BasicConsume(RabbitMqData.Queue, autoAck: false, consumer: consumer);
    }
}
