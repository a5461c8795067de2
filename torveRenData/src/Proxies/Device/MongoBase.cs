/*
 * Defines a generic class holding no state, whose only member is an empty public constructor.
 */
using Newtonsoft.Json.Linq;
using MongoDB.Bson;
using MongoDB.Bson.Serialization;
using MongoDB.Bson.Serialization.IdGenerators;
using MongoDB.Bson.Serialization.Options;
using MongoDB.Bson.Serialization.Serializers;
using MongoDB.Driver;
using System.Collections.Concurrent;
using System.ComponentModel.DataAnnotations;
using System.Linq.Expressions;


namespace _torveRen.Data.Proxies.Device
{
    /// <summary>
    /// T is unconstrained, so any type may close it.
    /// </summary>
    public class MongoBase<T>
    {
        public MongoBase()
        {
        }


    }
}
