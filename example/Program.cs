// The shortest host of the library: it starts it as a host program does, runs one job of each part and exits.
using _torveRen.Common.Configuration;
using _torveRen.Common.Domain;
using _torveRen.Common.Gateway;
using _torveRen.Common.Pdf;
using _torveRen.Common.RabbitMQ;
using _torveRen.Common.Tracking.Command;
using _torveRen.Data.Caching;
using _torveRen.Data.Framework.Email;
using _torveRen.Data.Proxies.General;
using Microsoft.Extensions.Hosting;
using MongoDB.Bson;
using Newtonsoft.Json;
using System.Text;

var builder = Host.CreateApplicationBuilder(args);
builder.AddNorvelixCore();
CacheConnection.Environment = CacheConnection.CacheEnvironment.Development;

using var host = builder.Build();
var options = NorvelixCoreConfiguration.Current;
Console.WriteLine($"Norvelix Core configured: MongoDB {options.Mongo.DevelopmentNorvelix.Dns}/{options.Mongo.DevelopmentNorvelix.Database}, queue {options.CommandQueue.Server}:{options.CommandQueue.QueuePort}");

// Data: a company stored in MongoDB and read back through the Redis cache.
var name = "Example " + ObjectId.GenerateNewId();
new CompanyProxy().Add(name, name, 11222333000181, 0, 0, "Avenida Paulista, 1578", "São Paulo", "SP", 1310200, "frota@example.com", [], "example", "#004080");
var company = (await CompanyCache.GetCompanies()).Single(x => x.Name == name);
Console.WriteLine($"Company stored and read back: {company.Name}");

// Reports: a PDF document with the company's header.
var pdf = Basic.Create(company, "Relatório", ["<p>Frota ativa</p>"]);
Console.WriteLine($"PDF report: {pdf.Length} bytes");

// Commands: the library's consumer declares the configured command queue (bound to a topic exchange) as a command
// service does; a reboot packet for a tracker is published to it and consumed back.
var userId = ObjectId.GenerateNewId().ToString();
var received = new TaskCompletionSource<CommandPacket>(TaskCreationOptions.RunContinuationsAsynchronously);
var consumer = new RabbitMqConsumer(new _torveRen.Common.RabbitMQ.RabbitMqData { Host = options.CommandQueue.Server, Port = options.CommandQueue.QueuePort, Queue = options.CommandQueue.Queue, User = options.CommandQueue.User, Password = options.CommandQueue.Password },
    e =>
    {
        var packet = JsonConvert.DeserializeObject<CommandPacket>(Encoding.UTF8.GetString(e.Body.Span));
        if (packet.UserId == userId) received.TrySetResult(packet);
    }, 1, 1, topicExchange: "example.commands");
consumer.Start();
var device = new Device { ID = ObjectId.GenerateNewId(), Manufacturer = 3, SerialNumber = "356307042441013" };
var queued = new CommandManager().Create(new CommandProtocolFactory(device).GetProtocol().Reboot(), userId);
var command = await received.Task.WaitAsync(TimeSpan.FromSeconds(30));
consumer.Stop();
Console.WriteLine($"Reboot command queued: {queued}; consumed: {Encoding.ASCII.GetString(command.Content)} for {command.SerialNumber} ({command.Source})");

// Gateways: a postcode look-up (through the outside-web stand-in here).
var address = await Correios.GetAddress("01310-200");
Console.WriteLine($"Postcode 01310-200: {address?.Street}, {address?.City}");

// E-mail: a notice queued in MongoDB for the mail service.
Sender.SendServiceIsUp(company, Environment.MachineName, "example");
Console.WriteLine("E-mail queued");
