/*
 * Defines a user's named group of drivers, stored in MongoDB with the drivers as a list of
 * strings; the DriverData list is kept out of storage, and ObjectIdConverter handles the ids in
 * JSON.
 */
using _torveRen.Common.Data.Device;
using _torveRen.Common.NewtonsoftConverter;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using Newtonsoft.Json;

using System;
using System.Collections.Generic;

namespace _torveRen.Common.Domain
{
    public class DriverGroup : ICloneable
    {
        #region DataBase
        [BsonId, JsonConverter(typeof(ObjectIdConverter))]
        public ObjectId ID                      { get; set; }

        /// <summary>
        /// Derived from ID on each read and never stored.
        /// </summary>
        [BsonIgnore]
        public String ID_String                 => ID.ToString();

        [BsonRequired, JsonConverter(typeof(ObjectIdConverter))]
        public ObjectId ID_User                 { get; set; }

        [BsonRequired]
        public String Name                      { get; set; }

        [BsonRequired]
        public List<String> Drivers             { get; set; }//Código rfId do motorista

        [BsonIgnore]
        public List<DriverData> DriversList     { get; set; }
        #endregion DataBase

        #region Copy
        /// <summary>
        /// MemberwiseClone is shallow, so the copy shares the same Drivers and DriversList list
        /// objects, and adding to one group's list also changes the clone's.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone();
        }
        #endregion Copy
    }
}
