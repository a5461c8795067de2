/*
 * Builds singleton MongoDB clients from connection settings resolved for a static environment and
 * a database. MongoConnection keeps a legacy server object, while MongoConnectionNew keeps a
 * client session whose client other classes use to reach their databases. Each instance is created
 * lazily on the first read of its static property, and the constructor reads the environment field
 * at that moment, so Environment must be set before that read; later changes leave existing
 * instances untouched. Every construction registers an ignore-extra-elements convention for all
 * types and a legacy Guid serializer, then builds a URL with credentials, pool limits and wire
 * compression.
 */
using MongoDB.Bson;
using MongoDB.Bson.Serialization;
using MongoDB.Bson.Serialization.Conventions;
using MongoDB.Bson.Serialization.Serializers;
using MongoDB.Driver;
using MongoDB.Driver.Core.Compression;
using MongoDB.Driver.Core.Configuration;
using _torveRen.Common.Configuration;
using System;
using System.Reflection;

namespace _torveRen.Data.Framework.Context
{
    public sealed class MongoConnection
    {
        /// <summary>
        /// Two separate lazies, so the plain and archive instances hold distinct clients, each
        /// built at most once; Lazy's default mode makes the first access thread-safe.
        /// </summary>
        private static readonly Lazy<MongoConnection> instance = new(() => new MongoConnection(doUseOnlineArchive: false));
        private static readonly Lazy<MongoConnection> instanceWithArchive = new(() => new MongoConnection(doUseOnlineArchive: true));
        public MongoDB.Driver.MongoServer mongoServer;
        public MongoConnectionOptions mongoManager;

        private MongoConnection(bool doUseOnlineArchive = false)
        {
            mongoManager = MongoConfigurationResolver.Get(environment, MongoDatabaseEnum.Norvelix);

            ConventionPack pack =
            [
                new IgnoreExtraElementsConvention(true)
            ];

            // The filter t => true applies the pack to every type, so stored fields absent from a
            // class are skipped instead of raising an error on load.
            ConventionRegistry.Register("MongoDB Conventions for MongoConnection", pack, t => true);
            // Guids as the driver of this code stored them (C# legacy binary), which the current driver no longer assumes.
            BsonSerializer.TryRegisterSerializer(new GuidSerializer(GuidRepresentation.CSharpLegacy));

            var builder = new MongoUrlBuilder();
            if (!doUseOnlineArchive)
            {
                // The configured scheme (SRV by default) resolves hosts from DNS; the archive
                // endpoint uses a plain host address instead.
                builder.Scheme = MongoConfigurationResolver.Scheme(mongoManager);
                builder.Server = MongoConfigurationResolver.Server(builder.Scheme, mongoManager.Dns);
            }
            else
            {
                builder.Scheme = ConnectionStringScheme.MongoDB;
                builder.Server = MongoServerAddress.Parse(mongoManager.DnsWithArchive);
            }
            builder.DatabaseName = mongoManager.Database;
            builder.Username = mongoManager.User;
            builder.Password = mongoManager.Password;
            builder.UseTls = true;
            builder.ReplicaSetName = mongoManager.Replicaset;
            // Caps this client at 500 pooled connections per server.
            builder.MaxConnectionPoolSize = 500;
            // Offered in order of preference; a compressor is used only if the server supports it
            // too, otherwise messages go uncompressed.
            builder.Compressors =
            [
                new(CompressorType.ZStandard),
                new(CompressorType.Zlib),
                new(CompressorType.Snappy)
            ];
            // Sent in the connection handshake, where it names this client in server logs and
            // operation listings.
            builder.ApplicationName = Assembly.GetCallingAssembly().FullName;

            MongoClient mongoClient = new(builder.ToMongoUrl());
            mongoServer = mongoClient.GetServer();
        }

        public static MongoConnection Instance => instance.Value;
        public static MongoConnection InstanceWithArchive => instanceWithArchive.Value;

        /// <summary>
        /// Separate from MongoConnectionNew's own environment field, so each class's Environment
        /// must be set on its own.
        /// </summary>
        private static MongoEnvironment environment = MongoEnvironment.Development;
        /// <summary>
        /// Must be set before the initial use of the MongoConnection, otherwise defaults to the Development Environment
        /// </summary>
        public static MongoEnvironment Environment
        {
            set { environment = value; }
            get { return environment; }
        }
    }
    public sealed class MongoConnectionNew
    {
        private static readonly Lazy<MongoConnectionNew> instance = new(() => new MongoConnectionNew(database: MongoDatabaseEnum.Norvelix, doUseOnlineArchive: false));
        /// <summary>
        /// Built with the same arguments as instance but through its own Lazy, so Instance and
        /// InstanceNorvelix are two distinct clients with two sessions.
        /// </summary>
        private static readonly Lazy<MongoConnectionNew> instanceNorvelix = new(() => new MongoConnectionNew(database: MongoDatabaseEnum.Norvelix, doUseOnlineArchive: false));
        private static readonly Lazy<MongoConnectionNew> instanceJimi = new(() => new MongoConnectionNew(database: MongoDatabaseEnum.Jimi, doUseOnlineArchive: false));
        private static readonly Lazy<MongoConnectionNew> instanceWithArchive = new((() => new MongoConnectionNew(database: MongoDatabaseEnum.Norvelix, doUseOnlineArchive: true)));

        public MongoDB.Driver.IClientSessionHandle sessionHandle;
        public MongoConnectionOptions mongoManager;
        public MongoUrl mongoUrl;

        private MongoConnectionNew(MongoDatabaseEnum database, bool doUseOnlineArchive = false)
        {
            mongoManager = MongoConfigurationResolver.Get(environment, database);

            ConventionPack pack =
            [
                new IgnoreExtraElementsConvention(true)
            ];

            ConventionRegistry.Register("MongoDB Conventions for MongoConnectionNew", pack, t => true);
            // Guids as the driver of this code stored them (C# legacy binary), which the current driver no longer assumes.
            BsonSerializer.TryRegisterSerializer(new GuidSerializer(GuidRepresentation.CSharpLegacy));

            var builder = new MongoUrlBuilder();
            // Jimi connects to a plain host with an empty database name and credentials only: TLS,
            // replica set and pool sizes are not set here, so driver defaults apply.
            if (database == MongoDatabaseEnum.Jimi)
            {
                builder.Scheme = ConnectionStringScheme.MongoDB;
                builder.Server = MongoServerAddress.Parse(mongoManager.Dns);
                builder.DatabaseName = string.Empty;
                builder.Username = mongoManager.User;
                builder.Password = mongoManager.Password;
            }
            else
            {

                if (!doUseOnlineArchive)
                {
                    builder.Scheme = MongoConfigurationResolver.Scheme(mongoManager);
                    builder.Server = MongoConfigurationResolver.Server(builder.Scheme, mongoManager.Dns);
                }
                else
                {
                    builder.Scheme = ConnectionStringScheme.MongoDB;
                    builder.Server = MongoServerAddress.Parse(mongoManager.DnsWithArchive);
                }
                builder.DatabaseName = mongoManager.Database;
                builder.Username = mongoManager.User;
                builder.Password = mongoManager.Password;
                builder.UseTls = true;
                builder.ReplicaSetName = mongoManager.Replicaset;
                // Keeps 100 connections per server open even when idle, allows up to 1000, and
                // lets at most 10 be opened at once.
                builder.MinConnectionPoolSize = 100;
                builder.MaxConnectionPoolSize = 1000;
                builder.MaxConnecting = 10;
            }
            builder.Compressors =
            [
                new(CompressorType.ZStandard),
                new(CompressorType.Zlib),
                new(CompressorType.Snappy)
            ];
            builder.ApplicationName = Assembly.GetCallingAssembly().FullName;
            mongoUrl = builder.ToMongoUrl();

            MongoClient mongoClient = new(mongoUrl);
            // One session per instance, shared by everything that uses this singleton, such as
            // MongoClone reaching its databases through sessionHandle.Client.
            sessionHandle = mongoClient.StartSession();
        }

        public static MongoConnectionNew Instance => instance.Value;
        public static MongoConnectionNew InstanceNorvelix => instanceNorvelix.Value;
        public static MongoConnectionNew InstanceJimi => instanceJimi.Value;
        public static MongoConnectionNew InstanceWithArchive => instanceWithArchive.Value;

        private static MongoEnvironment environment = MongoEnvironment.Development;
        /// <summary>
        /// Must be set before the initial use of the MongoConnection, otherwise defaults to the Development Environment
        /// </summary>
        public static MongoEnvironment Environment
        {
            set { environment = value; }
            get { return environment; }
        }
    }
}
