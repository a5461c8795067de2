/*
 * Nests response shapes: a base with status and exception code, an authentication reply, and a
 * usage list whose records hold amount, date, quantity, card, plate and driver details.
 */
using System;
using System.Collections.Generic;

namespace _torveRen.Common.Data.Api
{
    public class SemParar
    {
        public class SemPararResponse
        {
            public string Status { get; set; }
            public string ExceptionCode { get; set; }
            /// <summary>
            /// True only on an exact, case-sensitive match with SUCESSO; any other status,
            /// including null, counts as failure.
            /// </summary>
            public bool Successful => Status == "SUCESSO";
        }

        public class SemPararAuthResponse : SemPararResponse
        {
            public string ClientId { get; set; }
            public string Token { get; set; }
            public string Version { get; set; }
        }

        public class FleetUsageResponse : SemPararResponse
        {
            /// <summary>
            /// Starts as an empty list, so callers can iterate without a null check unless null is
            /// assigned later.
            /// </summary>
            public List<FleetUsage> UsageList { get; set; } = new List<FleetUsage>();
        }

        public class FleetUsage
        {
            public string Id { get; set; }
            public string UtilizationType { get; set; }
            public decimal Value { get; set; }
            public DateTime Date { get; set; }
            public decimal Quantity { get; set; }
            public string Code { get; set; }
            public string Description { get; set; }
            public string CardNumber { get; set; }
            public string TransactionTyp { get; set; }
            public string Plate { get; set; }
            public string DriverDocument { get; set; }
            public string DriverName { get; set; }
        }
    }
}
