/*
 * Shares one RabbitMQ connection per host, port, user and vhost across every instance through a
 * static cache. The Connection getter builds the connection on first use, with automatic recovery
 * and async consumer dispatch. It rebuilds the connection only when the cached one was closed by
 * the application. Derived classes read the settings through RabbitMqData.
 */
using System;
using LazyCache;
using RabbitMQ.Client;

namespace _torveRen.Common.RabbitMQ;

public class RabbitMqConnection
{
    private static readonly IAppCache cache = new CachingService();
    private readonly RabbitMqData rabbitMq;

    public RabbitMqConnection(RabbitMqData rabbitMq)
    {
        this.rabbitMq = rabbitMq;
    }

    private IConnection CreateConnection()
    {
        var factory = new ConnectionFactory()
        {
            HostName = rabbitMq.Host,
            UserName = rabbitMq.User,
            Port = rabbitMq.Port,
            Password = rabbitMq.Password,
            DispatchConsumersAsync = true,
			AutomaticRecoveryEnabled = true,
			NetworkRecoveryInterval = TimeSpan.FromSeconds(60),
			RequestedHeartbeat = TimeSpan.FromMinutes(5)
        };


        // A null Vhost leaves the client's default virtual host.
        if (rabbitMq.Vhost != null) factory.VirtualHost = rabbitMq.Vhost;

        return factory.CreateConnection();
    }

    public IConnection Connection
    {
        get
        {
            // A null Vhost interpolates as empty, e.g. "host:5672:guest:".
            var key = $"{rabbitMq.Host}:{rabbitMq.Port}:{rabbitMq.User}:{rabbitMq.Vhost}";
            var connection = cache.GetOrAdd(key, CreateConnection, DateTimeOffset.MaxValue);
            // A connection closed by the application (Stop) is replaced; one recovering from a network failure is kept.
            if (connection.CloseReason?.Initiator != ShutdownInitiator.Application) return connection;
            // Removing the entry first makes the next GetOrAdd run CreateConnection again rather
            // than return the closed connection.
            cache.Remove(key);
            return cache.GetOrAdd(key, CreateConnection, DateTimeOffset.MaxValue);
        }
    }

    protected RabbitMqData RabbitMqData => rabbitMq;
}
