/*
 * Installer profile, persisted to MongoDB: rating, bank details, location point with radius,
 * address and service prices. InstallerBank builds two text forms of the bank data.
 * InstallerService keeps an uploaded contract file id and int amounts, each with a matching
 * *Formatted property produced by ToMoney(true). The contract upload time is not stored; it is
 * read from the ObjectId timestamp.
 */
using _torveRen.Common.Data.General;
using _torveRen.Common.NewtonsoftConverter;
using _torveRen.Common.Utilities;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using Newtonsoft.Json;
using System;
using System.ComponentModel;

namespace _torveRen.Common.Domain
{
    public class InstallerSetting
    {
        public int Rating { get; set; }
        [BsonIgnoreIfNull]
        [Obsolete]
        public string BankOld { get; set; } //< Deprecated
        [BsonIgnoreIfNull]
        public InstallerBank Bank { get; set; }
        public PointData Point { get; set; }
        public int Radius { get; set; }
        [BsonIgnoreIfNull]
        public AddressData Address { get; set; }
        [BsonIgnoreIfNull]
        public InstallerService Service { get; set; }
    }

    /// <summary>
    /// Code, Name, Agency and Account are BsonRequired, so a stored document without them fails to
    /// deserialize. Pix is optional.
    /// </summary>
    public class InstallerBank
    {
        [BsonRequired]
        public string Code { get; set; }
        [BsonRequired]
        public string Name { get; set; }
        [BsonRequired]
        public string Agency { get; set; }
        [BsonRequired]
        public string Account { get; set; }
        [BsonIgnoreIfNull]
        public string Pix { get; set; }

        /// <summary>
        /// Multi-line text of name, agency, account and PIX, with Code left out. A null Pix becomes
        /// an empty string in the interpolation.
        /// </summary>
        [BsonIgnore]
        public string Format
        {
            get
            {
                return $"{Name}\nAgência {Agency}\nConta Corrent {Account}\nPIX {Pix}";
            }
        }

        /// <summary>
        /// A short pipe-separated form without Code or Pix.
        /// </summary>
        public override string ToString()
        {
            return $"{Name} | {Agency} | {Account}";
        }
    }

    public class InstallerService
    {
        /// <summary>
        /// ObjectIdConverter handles the JSON form of this nullable ObjectId.
        /// </summary>
        [BsonIgnoreIfNull, JsonConverter(typeof(ObjectIdConverter))]
        public ObjectId? FileId { get; set; }
        [BsonIgnoreIfNull]
        [Description("The contract name")]
        public string FileName { get; set; }
        /// <summary>
        /// Taken from the timestamp inside the ObjectId and converted with ToLocal to the South
        /// America standard time zone. It is null when there is no file.
        /// </summary>
        [BsonIgnore]
        [Description("The contract upload time")]
        public DateTime? FileUploadTime => FileId?.CreationTime.ToLocal(EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME);

        /// <summary>
        /// Amounts are stored as ints, and each *Formatted property passes one through
        /// ToMoney(true). KmExemption has no formatted form.
        /// </summary>
        public int DeviceInstallation { get; set; }
        public string DeviceInstallationFormatted => DeviceInstallation.ToMoney(true);
        public int AccessoryInstallation { get; set; }
        public string AccessoryInstallationFormatted => AccessoryInstallation.ToMoney(true);
        public int DeviceMaintenance { get; set; }
        public string DeviceMaintenanceFormatted => DeviceMaintenance.ToMoney(true);
        public int Uninstall { get; set; }
        public string UninstallFormatted => Uninstall.ToMoney(true);
        public int KmExemption { get; set; }
        public int KmRun { get; set; }
        public string KmRunFormatted => KmRun.ToMoney(true);
        public int Food { get; set; }
        public string FoodFormatted => Food.ToMoney(true);
        public int Accommodation { get; set; }
        public string AccommodationFormatted => Accommodation.ToMoney(true);
    }
}
