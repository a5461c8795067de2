// The shortest host of the library: it starts it as a host program does, then runs what is joined to it and exits.
using _torveRen.Common.Configuration;
using Microsoft.Extensions.Hosting;

var builder = Host.CreateApplicationBuilder(args);
builder.AddNorvelixCore();
_torveRen.Data.Caching.CacheConnection.Environment = _torveRen.Data.Caching.CacheConnection.CacheEnvironment.Development;

using var host = builder.Build();
var options = NorvelixCoreConfiguration.Current;
Console.WriteLine($"Norvelix Core configured: MongoDB {options.Mongo.DevelopmentNorvelix.Dns}/{options.Mongo.DevelopmentNorvelix.Database}, queue {options.CommandQueue.Server}:{options.CommandQueue.QueuePort}");
