/*
 * These are shapes for imported lead-time data. LeadTimeDataImport is a flat row with every field
 * as text. LeadTimeDataImportGroupped collects the clients of one referential code, plate and time
 * into a list of LeadTimeClientsImport. The grouped form builds a fingerprint of its client
 * addresses from each client's address hash.
 */
using _torveRen.Common.Data.General;
using MongoDB.Bson.Serialization.Attributes;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace _torveRen.Common.Domain
{
    public class LeadTimeDataImportGroupped
    {
        public string? ReferentialCode { get; set; }
        public string? Plate { get; set; }
        public DateTime DateTime { get; set; }
        public Device? Device { get; set; }
        public List<LeadTimeClientsImport> Clients { get; set; }

        public int LeadTimeHashCode
        {
            get
            {
                // Concatenates each client's FullAddressHashCode as decimal text in list order,
                // then hashes that string, so codes 12 and -7 give "12-7". The same addresses in
                // another order give a different value, and an empty list gives 0. String hash
                // codes vary between processes in current .NET, so compare this value only within
                // one run.
                if (Clients.Any())
                    return Clients.Aggregate("", (current, client) => current + client.FullAddressHashCode).GetHashCode();
                return 0;
            }
        }
    }

    public class LeadTimeDataImport
    {
        public string ReferentialCode { get; set; }

        public string Plate { get; set; }

        /// <summary>
        /// Kept as unparsed text, unlike DateTime in the grouped form.
        /// </summary>
        public string DateTime { get; set; }

        public string ClientCode { get; set; }

        public string ClientName { get; set; }

        public string ClientAddress { get; set; }
    }

    public class LeadTimeClientsImport
    {
        /// <summary>
        /// JsonRequired makes Json.NET throw when Code or Name is absent or null in the input, even
        /// though both properties are declared nullable.
        /// </summary>
        [JsonRequired]
        public string? Code { get; set; }
        [JsonRequired]
        public string? Name { get; set; }
        public string? FullAddress { get; set; }
        public PointData Point { get; set; }
        /// <summary>
        /// Throws NullReferenceException when FullAddress is null, because the null-forgiving
        /// operator only silences the compiler warning.
        /// </summary>
        public int FullAddressHashCode => FullAddress!.GetHashCode();
        public List<string>? Invoices { get; set; }
        public string? InvoiceDocument { get; set; }
        public string? Observation { get; set; }
    }
}
