/*
 * Models one decoded device package: its type, source and destination, size, optional index and
 * checksum result. It also holds whichever section objects apply to it: login, sync, firmware,
 * status, request error or data readings.
 */
using _torveRen.Common.Enumerator;
using _torveRen.Common.Utilities;
using MongoDB.Bson.Serialization.Attributes;
using System;
using System.Collections.Generic;

namespace _torveRen.Common.Domain
{
    public class BelbeVikPackage
    {
        public EBelbeVikPackage Type { get; set; }

        /// <summary>
        /// Enum.GetName returns null when Type holds an undefined value; the two issuing names
        /// behave the same way.
        /// </summary>
        public string TypeName { get { return Enum.GetName(typeof(EBelbeVikPackage), this.Type); } }

        public EnumBelbeVikIssuing IssuingSource { get; set; }

        public string IssuingSourceName { get { return Enum.GetName(typeof(EnumBelbeVikIssuing), this.IssuingSource); } }

        public EnumBelbeVikIssuing IssuingDestination { get; set; }

        public string IssuingDestinationName { get { return Enum.GetName(typeof(EnumBelbeVikIssuing), this.IssuingDestination); } }

        public uint Size { get; set; }

        /// <summary>
        /// Stored only when set.
        /// </summary>
        [BsonIgnoreIfNull]
        public uint? Index { get; set; }

        public bool IsChecksumCorrect { get; set; }

        public BelbeVikLogin Login { get; set; }

        public BelbeVikSync Sync { get; set; }

        public BelbeVikFirmware Firmware { get; set; }

        public BelbeVikStatus Status { get; set; }

        public BelbeVikReqError ReqError { get; set; }

        public List<BelbeVikData> Data { get; set; }

        public bool HasDuplicatedMessaged { get; set; }
    }

    /// <summary>
    /// Refers to a package by type and index.
    /// </summary>
    public class BelbeVikReqError
    {
        public EBelbeVikPackage Type { get; set; }

        public ushort Index { get; set; }
    }
}
