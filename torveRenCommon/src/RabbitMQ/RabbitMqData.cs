/*
 * Connection settings for a RabbitMQ broker; publishers and consumers route by Queue, publishers
 * also by Exchange.
 */
namespace _torveRen.Common.RabbitMQ;

public class RabbitMqData
{
    public string Host { get; set; }

    public int Port { get; set; }

    public string Queue { get; set; }

    public string User { get; set; }

    public string Password { get; set; }

    public string Vhost { get; set; }

    public string Exchange { get; set; }

    public RabbitMqData() { }
}
