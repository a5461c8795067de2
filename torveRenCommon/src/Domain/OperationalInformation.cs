/*
 * Stores one dated monthly cost and revenue pair as a MongoDB document. Amounts are kept as ints
 * and shown as two-decimal invariant strings via IntToDouble, and the date is stored as UTC and
 * shown through ToLocal.
 */
using _torveRen.Common.Utilities;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using System;
using System.Globalization;

namespace _torveRen.Common.Domain;

public class OperationalInformation
{
    [BsonId]
    public ObjectId Id { get; set; }

    [BsonIgnoreIfNull]
    public ObjectId? CreatorId { get; set; }

    /// <summary>
    /// Loading a document without this element throws, and the driver hands the value back with
    /// DateTimeKind.Utc.
    /// </summary>
    [BsonRequired]
    [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
    public DateTime InformationDate { get; set; }

    [BsonIgnore]
    public DateTime LocalInformationDate { get { return InformationDate.ToLocal(); } }

    [BsonRequired]
    public int MonthlyCost { get; set; }

    /// <summary>
    /// "F" with InvariantCulture gives two decimals and a dot separator. For example, if
    /// IntToDouble yields 1234.5, the result is "1234.50".
    /// </summary>
    [BsonIgnore]
    public String MonthlyCostFormatted { get { return this.MonthlyCost.IntToDouble().ToString("F", CultureInfo.InvariantCulture); } }

    [BsonRequired]
    public int MonthlyRevenue { get; set; }

    [BsonIgnore]
    public String MonthlyRevenueFormatted { get { return this.MonthlyRevenue.IntToDouble().ToString("F", CultureInfo.InvariantCulture); } }

    [BsonIgnoreIfNull]
    public String UpdateUserID { get; set; }

    [BsonIgnoreIfNull]
    public String UpdateUserName { get; set; }
}
