/*
 * Holds one device record as a MongoDB document, together with a large set of computed, BsonIgnore
 * members that turn its stored fields into flags, display strings and local times. Stored members
 * carry BSON attributes that decide whether a null is omitted, written as null, required, or
 * stored as a string. Most derived members read one chain: Manufacturer (with its QUANTA fallback)
 * and ID_Product feed the model checks and ProductName; the CanInformation bit flags feed the
 * crop-type checks and name lists; PeriodOfMovement, DoBlockAutomatically, Holidays and
 * AvoidMovementOnHoliday feed ShouldBlockByPeriod and the period texts. No member changes state
 * except the setters, SetVehicleInfo and the shallow Clone, and nested classes hold the
 * sub-documents and grouping containers.
 */
using _torveRen.Common.Data.Device;
using _torveRen.Common.Enumerator;
using static _torveRen.Common.Enumerator.Telemetry;
using _torveRen.Common.NewtonsoftConverter;
using _torveRen.Common.Utilities;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using Newtonsoft.Json;
using System.Globalization;

namespace _torveRen.Common.Domain
{
    /// <summary>
    /// The debugger shows an instance by Name and SerialNumber only. This has no effect on BSON or
    /// JSON output.
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("Name = {Name}, SerialNumber = {SerialNumber}")]
    public class Device : ICloneable
    {
        /// <summary>
        /// Backing store for Manufacturer. A value of 0, which is also what a new instance starts
        /// with, is read as unset by the property getter.
        /// </summary>
        private int manufacturer;

        /// <summary>
        /// The document's _id. CreationTime and LocalCreationTime read the timestamp embedded in
        /// it, and ID_String, Summary and the name formatters render it as text.
        /// </summary>
        [BsonId]
        [JsonConverter(typeof(ObjectIdConverter))]
        public ObjectId ID { get; set; }

        /// <summary>
        /// Not stored. It is the hex text that ObjectId.ToString produces, and NameFormatted and
        /// NameFormattedWithGroup use it as the name when Name is null or empty.
        /// </summary>
        [BsonIgnore]
        public string ID_String
        {
            get
            {
                return ID.ToString();
            }
        }

        [BsonIgnoreIfNull]
        public uint ShortId { get; set; }

        /// <summary>
        /// Nullable id, so BsonIgnoreIfNull leaves the element out while it is null. The
        /// VehicleInfo object further down is not persisted from here and is attached only through
        /// SetVehicleInfo.
        /// </summary>
        [BsonIgnoreIfNull]
        [JsonConverter(typeof(ObjectIdConverter))]
        public ObjectId? VehicleInfoId { get; set; }

        [BsonIgnoreIfNull]
        [JsonConverter(typeof(ObjectIdConverter))]
        public ObjectId DeviceGroupId { get; set; }

        [BsonIgnoreIfNull] public string DeviceGroupName { get; set; }

        [BsonIgnoreIfNull]
        [JsonConverter(typeof(ObjectIdConverter))]
        public ObjectId ManagementId { get; set; }

        [BsonIgnoreIfNull] public string ManagementName { get; set; }

        /// <summary>
        /// A stored 0 reads back as EnumManufacturer.QUANTA's value. Every check that goes through
        /// this property therefore treats an unset manufacturer as QUANTA, including ProductName,
        /// IsMaxPb, IsCCO, IsLogApp, IsPortable, IsTracer, IsXirgo and DriversName. Because the
        /// serializer reads through this getter, saving such an instance writes the QUANTA number
        /// instead of 0.
        /// </summary>
        [BsonIgnoreIfNull]
        public int Manufacturer
        {
            get
            {
                if (manufacturer == 0)
                {
                    return EnumManufacturer.QUANTA.ToInt();
                }
                else
                {
                    return manufacturer;
                }
            }
            set
            {
                manufacturer = value;
            }
        }

        /// <summary>
        /// BsonRequired makes reading a document without this element fail. The number means
        /// something only together with Manufacturer, because each manufacturer has its own product
        /// enum, as the dispatch in ProductName shows.
        /// </summary>
        [BsonRequired]
        public int ID_Product { get; set; }

        /// <summary>
        /// Goes through the custom BsonStringNumericSerializer rather than the default string
        /// handling. EnabledComponents prints this value after the identifier label when
        /// iButtonEnabled is set.
        /// </summary>
        [BsonIgnoreIfNull]
        [BsonSerializer(typeof(BsonStringNumericSerializer))]
        public string DriverId_Product { get; set; }

        /// <summary>
        /// The Is...Company properties below compare the text of this id with fixed strings. When
        /// it is null, the null-conditional call yields null, so all four of them are false.
        /// </summary>
        [BsonIgnoreIfNull]
        [System.ComponentModel.Description("Identify the owner company. Default (null) is torveRen")]
        [JsonConverter(typeof(ObjectIdConverter))]
        public ObjectId? CompanyId { get; set; }

        [BsonIgnore] public string CompanyName { get; set; }

        [BsonIgnore]
        public bool IsRendavioCompany
        {
            get
            {
                // True only when CompanyId renders to exactly this fixed hex string.
                // ObjectId.ToString produces lowercase hex, so the comparison is an exact string
                // match and there is no numeric test.
                return CompanyId?.ToString() == "5e6bc2b87fbbec3c117687a7";
            }
        }

        [BsonIgnore]
        public bool IsCalvevioCompany
        {
            get
            {
                // Same test as IsRendavioCompany, against a different fixed id.
                return CompanyId?.ToString() == "6440486914879c50c0ff9467";
            }
        }

        [BsonIgnore]
        public bool IsNorvelixCompany
        {
            get
            {
                // Same pattern again, with its own fixed id. This property is one of the inputs of
                // IsAgriculturalDevice.
                return CompanyId?.ToString() == "588f2e77ba57d02cc837589e";
            }
        }

        [BsonIgnore]
        public bool IsWelvetixCompany
        {
            get
            {
                // Same pattern as the three company checks above, with its own fixed id.
                return CompanyId?.ToString() == "65f196164762063dc245171a";
            }
        }

        [BsonIgnore]
        public bool IsIxbetorDevice
        {
            get
            {
                // Unlike the company checks, this one tests ID_User rather than CompanyId. A
                // device with no user always gives false here.
                return this.ID_User?.ToString() == "5bd997b548f8240af4d0779d"; // Id from Ixbetor User
            }
        }

        /// <summary>
        /// Set per request for the devices of that one customer (whose id the code does not hold);
        /// false otherwise.
        /// </summary>
        [BsonIgnore]
        public bool IsCocalDevice { get; set; }

        /// <summary>
        /// True for any of three cases: GLOBALSTAR with SPOT_TRACE, RST with RST_MOVEL, or an
        /// ID_Product equal to Suntech ST419 or ST410. Any other combination gives false.
        /// </summary>
        [BsonIgnore]
        public bool IsMobile
        {
            get
            {
                if (EnumManufacturer.GLOBALSTAR.ToInt() == this.manufacturer && EnumProductIdGlobalStar.SPOT_TRACE.ToInt() == this.ID_Product)
                {
                    return true;
                }

                if (EnumManufacturer.RST.ToInt() == this.manufacturer && EnumProductIdRst.RST_MOVEL.ToInt() == this.ID_Product)
                {
                    return true;
                }

                if (this.ID_Product == EnumProductIdSuntech.ST419.ToInt() || this.ID_Product == EnumProductIdSuntech.ST410.ToInt())
                {
                    return true;
                }

                return false;                

            }
        }

        /// <summary>
        /// Every MAXPB device qualifies outright. A MAXTRACK device qualifies only for the seven
        /// MXT models listed, and every other manufacturer gives false.
        /// </summary>
        [BsonIgnore]
        public bool IsMaxPb
        {
            get
            {
                if (Manufacturer == (int)EnumManufacturer.MAXPB) 
                {
                    return true; // In MaxPb, Maxtracker sees GDI devices as MXTs
                }
                if (Manufacturer == (int)EnumManufacturer.MAXTRACK)
                {
                    // The cast from int does no range check. An ID_Product with no matching enum
                    // member simply equals none of the seven models and gives false.
                    EnumProductIdMaxtrack productId = (EnumProductIdMaxtrack)this.ID_Product;
                    return productId == EnumProductIdMaxtrack.MXT130 || productId == EnumProductIdMaxtrack.MXT131
                        || productId == EnumProductIdMaxtrack.MXT132 || productId == EnumProductIdMaxtrack.MXT133
                        || productId == EnumProductIdMaxtrack.MXT160 || productId == EnumProductIdMaxtrack.MXT161
                        || productId == EnumProductIdMaxtrack.MXT162;
                }
                return false;
            }
        }

        /// <summary>
        /// Chooses the product enum that belongs to Manufacturer and lets EnumHelper turn
        /// ID_Product into that enum's text. For example, a TELTONIKA device looks its number up in
        /// EnumProductIdTeltonika. A manufacturer without a branch gets an empty string. Because
        /// Manufacturer maps 0 to QUANTA, an unset manufacturer takes the first branch.
        /// </summary>
        [BsonIgnore]
        public string ProductName
        {
            get
            {
                if (Manufacturer == EnumManufacturer.QUANTA.ToInt())
                {
                    return EnumHelper<EnumProductIdQuanta>.ToString(this.ID_Product);
                }
                else if (Manufacturer == EnumManufacturer.TELTONIKA.ToInt())
                {
                    return EnumHelper<EnumProductIdTeltonika>.ToString(this.ID_Product);
                }
                else if (Manufacturer == EnumManufacturer.SONABYTE.ToInt())
                {
                    return EnumHelper<EnumProductIdSonabyte>.ToString(this.ID_Product);
                }
                else if (Manufacturer == EnumManufacturer.MAXTRACK.ToInt())
                {
                    return EnumHelper<EnumProductIdMaxtrack>.ToString(this.ID_Product);
                }
                else if (Manufacturer == EnumManufacturer.GLOBALSTAR.ToInt())
                {
                    return EnumHelper<EnumProductIdGlobalStar>.ToString(this.ID_Product);
                }
                else if (Manufacturer == EnumManufacturer.SUNTECH.ToInt())
                {
                    return EnumHelper<EnumProductIdSuntech>.ToString(this.ID_Product);
                }
                else if (Manufacturer == EnumManufacturer.BELBEVIK.ToInt())
                {
                    return EnumHelper<EnumProductIdBelbeVik>.ToString(this.ID_Product);
                }
                else if (Manufacturer == EnumManufacturer.RST.ToInt())
                {
                    return EnumHelper<EnumProductIdRst>.ToString(this.ID_Product);
                }
                else if (Manufacturer == EnumManufacturer.NEW_TEC.ToInt())
                {
                    return EnumHelper<EnumProductIdNewTec>.ToString(this.ID_Product);
                }
                else if (Manufacturer == EnumManufacturer.XIRGO.ToInt())
                {
                    return EnumHelper<EnumProductIdXirgo>.ToString(this.ID_Product);
                }
                else if (Manufacturer == EnumManufacturer._TORVEREN.ToInt())
                {
                    // _TORVEREN devices are named from EnumProductId3Sat, the same enum that
                    // IsLogApp checks for LOG_APP.
                    return EnumHelper<EnumProductId3Sat>.ToString(this.ID_Product);
                }
                else if (Manufacturer == EnumManufacturer.GALILEO.ToInt())
                {
                    return EnumHelper<EnumProductIdGalileoSky>.ToString(this.ID_Product);
                }
                else if (Manufacturer == EnumManufacturer.JIMI.ToInt())
                {
                    return EnumHelper<EnumProductIdJimi>.ToString(this.ID_Product);
                }
                else if (Manufacturer == EnumManufacturer.X3TECH.ToInt())
                {
                    return EnumHelper<EnumProductIdX3Tech>.ToString(this.ID_Product);
                }
                // Reached only for manufacturers that have no branch above, so callers must handle
                // an empty product name.
                return string.Empty;
            }
        }

        /// <summary>
        /// BsonRequired, so reading a document that has no serial number fails.
        /// InternalNameFormatted appends this value in parentheses.
        /// </summary>
        [BsonRequired] public string SerialNumber { get; set; }
        /// <summary>
        /// This property has no BsonIgnoreIfNull, so a null phone number is written as an explicit
        /// BSON null instead of being left out.
        /// </summary>
        public string TelephoneNumber { get; set; }

        [BsonIgnoreIfNull] public string LoraId { get; set; }

        [BsonIgnoreIfNull] public string CCODocument { get; set; }

        [BsonIgnoreIfNull] public bool? IsIbuttonInverted { get; set; }

        /// <summary>
        /// Either condition is enough on its own: a CCODocument that is not null or empty, or a
        /// V_MAIS manufacturer.
        /// </summary>
        [BsonIgnore]
        public bool IsCCO
        {
            get
            {
                return !string.IsNullOrEmpty(this.CCODocument) || EnumManufacturer.V_MAIS.ToInt() == this.Manufacturer;
            }
        }

        /// <summary>
        /// Needs both conditions at once: manufacturer _TORVEREN and the LOG_APP product of
        /// EnumProductId3Sat.
        /// </summary>
        [BsonIgnore]
        public bool IsLogApp
        {
            get
            {
                return EnumManufacturer._TORVEREN.ToInt() == this.Manufacturer && EnumProductId3Sat.LOG_APP.ToInt() == this.ID_Product;
            }
        }

        [BsonIgnoreIfNull] public string LoraWanEui { get; set; }
        [BsonIgnoreIfNull] public bool? OnTest { get; set; }

        [BsonIgnoreIfNull] public bool? ReadOnly { get; set; }

        [BsonIgnoreIfNull] public bool? Internacional { get; set; }

        [BsonIgnoreIfNull] public bool? ParticularDevice { get; set; }

        [BsonIgnoreIfNull] public string ICCID { get; set; }

        [BsonIgnoreIfNull]
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime? UpdateTimeIccid { get; set; }

        /// <summary>
        /// A null value stays null. Otherwise the stored UTC time is converted with the ToLocal
        /// extension, and the other Local... properties of this class follow the same pattern.
        /// </summary>
        [BsonIgnore]
        public DateTime? UpdateTimeIccidLocal
        {
            get
            {
                if (UpdateTimeIccid == null) return null;
                return UpdateTimeIccid.GetValueOrDefault().ToLocal();
            }
        }

        [BsonIgnoreIfNull] public string SimcardUsage { get; set; }

        [BsonIgnoreIfNull] public string IMEI { get; set; }

        [BsonIgnoreIfNull] public string IMSI { get; set; }

        [BsonIgnoreIfNull] public string Provider { get; set; }

        /// <summary>
        /// Worked out from ICCID through ProviderTelecom.GetName, not from the stored Provider
        /// string. The two values are independent and can disagree.
        /// </summary>
        [BsonIgnore]
        public string ProviderName
        {
            get
            {
                return ProviderTelecom.GetName(this.ICCID);
            }
        }

        /// <summary>
        /// BsonIgnore keeps it out of the document, so it holds only what the caller assigns to
        /// this instance.
        /// </summary>
        [BsonIgnore]
        public DeviceGpsData DeviceGpsDataSingle { get; set; }

        /// <summary>
        /// EnabledComponents prints this value with double.ToString, which follows the current
        /// culture. A value of 2.5 therefore shows as "Tablet: v2.5" or "Tablet: v2,5" depending on
        /// the thread culture.
        /// </summary>
        [BsonIgnoreIfNull] public double TabletAppVersion { get; set; }

        [BsonIgnoreIfNull] public double AppVersion { get; set; }

        [BsonIgnoreIfNull]
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime AppDate { get; set; }

        [BsonIgnoreIfNull] public ulong ActionFile { get; set; }

        [BsonIgnoreIfNull] public ulong CanFile { get; set; }

        /// <summary>
        /// Stored as UTC by BsonDateTimeOptions, like the other dated fields that carry that
        /// option.
        /// </summary>
        [BsonIgnoreIfNull]
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime DriverListModifiedTime { get; set; } // List of drivers modification time on TabletApp

        /// <summary>
        /// This property has no BSON attributes, so the driver's default mapping stores it on every
        /// save.
        /// </summary>
        public ulong ProfileFile { get; set; }

        [BsonIgnoreIfNull] public double ModemVersion { get; set; }

        [BsonIgnoreIfNull]
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime ModemDate { get; set; }

        [BsonIgnoreIfNull]
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime CanDate { get; set; }

        /// <summary>
        /// BsonElement only marks the property for mapping. Without BsonIgnoreIfNull, a null is
        /// written as an explicit BSON null.
        /// </summary>
        [BsonElement]
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime? LastUpdatedTimeBlocker { get; set; }

        [BsonElement]
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime? LastUpdatedTime { get; set; }
        /// <summary>
        /// Converts LastUpdatedTime to local time and returns null while that is unset.
        /// </summary>
        [BsonIgnore]
        public DateTime? LastUpdatedTimeLocal
        {
            get
            {
                if (LastUpdatedTime == null) return null;
                return LastUpdatedTime.GetValueOrDefault().ToLocal();
            }
        }

        [BsonIgnoreIfNull] public string UpdateUserID { get; set; }

        [BsonIgnoreIfNull] public string UpdateUserName { get; set; }

        /// <summary>
        /// AppUpdateProgressFormatted formats this with P2, which multiplies by 100. A value of 0.5
        /// therefore shows as 50.00 with the culture's percent sign.
        /// </summary>
        [BsonIgnoreIfNull] public double AppUpdateProgress { get; set; }

        [BsonIgnore]
        public string AppUpdateProgressFormatted
        {
            get
            {
                // Uses the current culture, so the decimal separator and the placement of the
                // percent sign follow the thread culture.
                return $"{AppUpdateProgress:P2}";
            }
        }

        [BsonIgnoreIfNull] public Trip Trip { get; set; }
        [BsonIgnoreIfNull] public Alert Alert { get; set; }


        [BsonIgnoreIfNull] public double ModemUpdateProgress { get; set; }

        /// <summary>
        /// These are optional sub-documents, one per device family. While null, each one is left
        /// out of the stored document.
        /// </summary>
        [BsonIgnoreIfNull] public DeviceTDi TDi { get; set; }

        [BsonIgnoreIfNull] public DeviceMaxIo MaxIo { get; set; }

        [BsonIgnoreIfNull] public DeviceGs601 Gs601 { get; set; }

        [BsonIgnoreIfNull] public DeviceTracer Tracer { get; set; }

        [BsonIgnoreIfNull] public DeviceTCom TCom { get; set; }

        [BsonIgnoreIfNull] public DeviceXirgo Xirgo { get; set; }

        [BsonIgnoreIfNull] public DeviceJimi Jimi { get; set; }

        [BsonIgnoreIfNull] public DeviceGalileo Galileo { get; set; }

        [BsonIgnoreIfNull] public RFID RFID { get; set; }

        [BsonIgnoreIfNull] public LogApp LogApp { get; set; }

        /// <summary>
        /// Formatted the same way as AppUpdateProgressFormatted: P2 in the current culture, so 0.25
        /// shows as 25.00 percent.
        /// </summary>
        [BsonIgnore]
        public string ModemUpdateProgressFormatted
        {
            get
            {
                return $"{ModemUpdateProgress:P2}";
            }
        }

        [BsonIgnoreIfNull]
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime? LastSetupRequest { get; set; }

        /// <summary>
        /// Turns the nullable OnTest into a plain bool, where null counts as false.
        /// </summary>
        [BsonIgnore]
        public bool OnTestValue
        {
            get
            {
                return OnTest.GetValueOrDefault();
            }
        }

        /// <summary>
        /// Null when LastSetupRequest is null; otherwise the stored UTC time converted with
        /// ToLocal.
        /// </summary>
        [BsonIgnore]
        public DateTime? LocalLastSetupRequest
        {
            get
            {
                if (LastSetupRequest == null) return null;
                return LastSetupRequest.GetValueOrDefault().ToLocal();
            }
        }

        [BsonIgnoreIfNull]
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime? StartTimeFirmwareUpload { get; set; }

        [BsonIgnore]
        public DateTime? LocalStartTimeFirmwareUpload
        {
            get
            {
                if (StartTimeFirmwareUpload == null) return null;
                return StartTimeFirmwareUpload.GetValueOrDefault().ToLocal();
            }
        }

        /// <summary>
        /// This enum has no BsonRepresentation, so the driver stores it by its numeric value. Type
        /// and SubType, by contrast, are stored by member name, so renumbering this enum and
        /// renaming those enums both affect existing documents.
        /// </summary>
        [BsonIgnoreIfNull]
        public EnumDeviceSprayPressureUnit? SprayPressureUnit { get; set; }

        [BsonIgnoreIfNull]
        public List<EnumDeviceVideoChannels> VideoChannels { get; set; }

        [BsonIgnoreIfNull] public List<string> Attachments { get; set; }

        [BsonIgnoreIfNull]
        public int? SeatCapacity { get; set; }


        /// <summary>
        /// This is just the negation of IsAgriculturalDevice, with no Manufacturer test. A null
        /// device throws NullReferenceException inside IsAgriculturalDevice.
        /// </summary>
        public static bool Is3SatDevice(Device device)
        {
            return !IsAgriculturalDevice(device);
        }

        /// <summary>
        /// True when CompanyId matches any of the four fixed company ids. It is also true when
        /// IsTracer holds, whatever the company.
        /// </summary>
        public static bool IsAgriculturalDevice(Device device)
        {
            return device.IsNorvelixCompany
                || device.IsWelvetixCompany
                || device.IsRendavioCompany
                || device.IsCalvevioCompany
                || device.IsTracer;
        }

        /// <summary>
        /// True when there is no ID_User or when Status is SWAPPED. Either condition alone makes
        /// the device not editable.
        /// </summary>
        [BsonIgnore]
        public bool NotEditable
        {
            get
            {
                return ID_User == null || this.Status == EnumDeviceStatus.SWAPPED.ToInt();
            }
        }

        [BsonIgnoreIfNull] public List<DeviceDriver> Drivers { get; set; }

        /// <summary>
        /// Visible only in MG508 devices
        /// </summary>
        [BsonIgnoreIfNull] public List<string> EmbeddedDriverList { get; set; }

        /// <summary>
        /// BsonIgnoreIfNull never omits a non-nullable bool, so this flag is written on every save.
        /// </summary>
        [BsonIgnoreIfNull]
        public bool UpdateDriverListEmbedded { get; set; }

        /// <summary>
        /// Returns an HTML placeholder rather than driver names: a span whose data-id holds the
        /// DriverId of each entry in Drivers, joined by commas, with the localized Loading text
        /// inside. Two drivers with ids 10 and 11 give data-id='10,11'. The result is empty when
        /// Drivers is null or empty, or for a MAXTRACK device with iButtonEnabled.
        /// </summary>
        [BsonIgnore]
        public string DriversName
        {
            get
            {
                if (Drivers == null
                || Drivers.Count == 0
                || (this.Manufacturer == EnumManufacturer.MAXTRACK.ToInt() && iButtonEnabled))
                    return string.Empty;

                return "<span class='device-driver-list' data-id='" + string.Join(",", Drivers.Select(x => x.DriverId)) + "'>" + Resources.Tracking.Live.DevicesList.Loading + "</span>";
            }
        }

        /// <summary>
        /// DriverResponsible, BranchName, UserName and the other BsonIgnore properties with setters
        /// are never stored. They carry only what the caller sets on this instance.
        /// </summary>
        [BsonIgnore] public string DriverResponsible { get; set; }

        [BsonIgnoreIfNull]
        [JsonConverter(typeof(ObjectIdConverter))]
        public ObjectId ID_Branch { get; set; }

        [BsonIgnore] public string BranchName { get; set; }

        /// <summary>
        /// Nullable. NotEditable treats null as not editable, and IsIxbetorDevice compares its text
        /// form with a fixed id.
        /// </summary>
        [BsonIgnoreIfNull]
        [JsonConverter(typeof(ObjectIdConverter))]
        public ObjectId? ID_User { get; set; }

        [BsonIgnoreIfNull]
        public Dictionary<string, string> SubUserdId { get; set; }

        [BsonIgnoreIfNull] public RiskManagementProgram RiskManagementProgram { get; set; }

        [BsonIgnoreIfNull]
        [JsonConverter(typeof(ObjectIdConverter))]
        public ObjectId? ID_Vendor { get; set; }

        [BsonIgnoreIfNull] public bool AntiTheftByDriver { get; set; }

        [BsonIgnoreIfNull]
        [JsonConverter(typeof(ObjectIdConverter))]
        public ObjectId? ID_Installer { get; set; }

        [BsonIgnore] public string UserName { get; set; }

        /// <summary>
        /// Driven only by the runtime IsNonShared flag, which is never stored. A device freshly
        /// read from the database therefore shows "Liberado" until that flag is set.
        /// </summary>
        [BsonIgnore]
        public string AccessDetail
        {
            get
            {
                if (this.IsNonShared)
                {
                    return "Revogado";
                }

                return "Liberado";

            }
        }

        [BsonIgnoreIfNull] public string Name { get; set; }

        /// <summary>
        /// Builds the label in a fixed order: the name or the hex ID, then the plate, then the
        /// deleted marker, then the redundancy marker. Name "Truck 1", Plate "ABC1234", status
        /// DELETED and a TAT_140 product give "Truck 1 (ABC1234) (Deletado) (Redundância)".
        /// </summary>
        [BsonIgnore]
        public string NameFormatted
        {
            get
            {
                string nameFormatted = this.Name;
                if (string.IsNullOrEmpty(nameFormatted))
                {
                    nameFormatted = this.ID_String;
                }
                if (!string.IsNullOrEmpty(this.Plate))
                {
                    nameFormatted = nameFormatted + " (" + this.Plate + ")";
                }

                // The deleted marker depends only on Status; other statuses, such as SWAPPED, add
                // nothing.
                if (this.Status == EnumDeviceStatus.DELETED.ToInt())
                {
                    nameFormatted = nameFormatted + " (Deletado)";
                }

                // IsBackup tests only the product id; see that property for the two values.
                if (this.IsBackup)
                {
                    nameFormatted = nameFormatted + " (Redundância)";
                }

                return nameFormatted;
            }
        }

        /// <summary>
        /// Uses the same name-or-ID fallback and plate suffix as NameFormatted. It then appends the
        /// runtime GroupName after " - " and leaves out the deleted and redundancy markers. Name
        /// "Van", Plate "XYZ9A88" and GroupName "Norte" give "Van (XYZ9A88) - Norte".
        /// </summary>
        [BsonIgnore]
        public string NameFormattedWithGroup
        {
            get
            {
                string nameFormatted = this.Name;
                if (string.IsNullOrEmpty(nameFormatted))
                {
                    nameFormatted = this.ID_String;
                }
                if (!string.IsNullOrEmpty(this.Plate))
                {
                    nameFormatted = nameFormatted + " (" + this.Plate + ")";
                }

                if (!string.IsNullOrEmpty(this.GroupName))
                {
                    nameFormatted = nameFormatted + " - " + this.GroupName;
                }

                return nameFormatted;
            }
        }

        [BsonIgnoreIfNull] public string InternalName { get; set; }

        [BsonIgnoreIfNull] public string CostCenter { get; set; }

        /// <summary>
        /// Tries InternalName first, then Name, then the fixed text "Sem Nome", and always appends
        /// the serial number in parentheses. InternalName null, Name "Trator 5" and SerialNumber
        /// "123" give "Trator 5 (123)". A null SerialNumber concatenates as empty, giving "Sem Nome
        /// ()" when both names are missing.
        /// </summary>
        [BsonIgnore]
        public string InternalNameFormatted
        {
            get
            {
                string name = this.InternalName;
                if (string.IsNullOrEmpty(name))
                {
                    name = this.Name;
                }

                if (string.IsNullOrEmpty(name))
                {
                    name = "Sem Nome";
                }

                name = name + " (" + this.SerialNumber + ")";

                return name;
            }
        }

        /// <summary>
        /// True only for the NO_DEVICE status. StatusName labels the same status with the NoDevice
        /// resource.
        /// </summary>
        [BsonIgnore]
        public bool IsMissingEquipment
        {
            get
            {
                return this.Status == EnumDeviceStatus.NO_DEVICE.ToInt();
            }
        }

        /// <summary>
        /// True for four Teltonika models (FMB_001, FMB_010, FMC_003, FMB_003) and for one X3TECH
        /// model. Manufacturer and product must both match.
        /// </summary>
        [BsonIgnore]
        public bool IsPortable
        {
            get
            {
                return (Manufacturer == EnumManufacturer.TELTONIKA.ToInt()
                    && (ID_Product == EnumProductIdTeltonika.FMB_001.ToInt()
                    || ID_Product == EnumProductIdTeltonika.FMB_010.ToInt()
                    || ID_Product == EnumProductIdTeltonika.FMC_003.ToInt()
                    || ID_Product == EnumProductIdTeltonika.FMB_003.ToInt()))
                    || (Manufacturer == EnumManufacturer.X3TECH.ToInt()
                    && ID_Product == EnumProductIdX3Tech.XT_40_OBDII_CAT_1.ToInt());
            }
        }

        /// <summary>
        /// BsonRequired int that holds an EnumDeviceStatus value. StatusName throws for any number
        /// outside its five cases, so storing another value breaks every caller of StatusName.
        /// </summary>
        [BsonRequired] public int Status { get; set; }

        [BsonIgnore]
        public string StatusName
        {
            get
            {
                // The switch maps each status to a localized resource string, so the label shown
                // depends on the resource culture.
                switch (this.Status)
                {
                    case (int)EnumDeviceStatus.ACTIVE:
                        return Resources.Erp.Users.Edit.Active;
                    case (int)EnumDeviceStatus.DELETED:
                        return Resources.Erp.Users.Edit.Deleted;
                    case (int)EnumDeviceStatus.NO_DEVICE:
                        return Resources.Erp.Users.Edit.NoDevice;
                    case (int)EnumDeviceStatus.SWAPPED:
                        return Resources.Erp.Users.Edit.Swapped;
                    case (int)EnumDeviceStatus.STOCK:
                        return Resources.Erp.Users.Edit.Stock;

                    default:
                        // An unknown status throws instead of falling back to a default label.
                        throw new Exception("EnumDeviceStatus not found: " + this.Status);
                }
            }
        }

        [BsonIgnoreIfNull]
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime? LastMetricTime { get; set; }
        /// <summary>
        /// Converts LastMetricTime to local time and returns null while that is unset.
        /// </summary>
        [BsonIgnore]
        public DateTime? LocalLastMetricTime
        {
            get
            {
                if (LastMetricTime == null) return null;
                return LastMetricTime.GetValueOrDefault().ToLocal();
            }
        }

        /// <summary>
        /// Taken from the timestamp inside ID, so it needs no stored field. ObjectId timestamps
        /// have whole-second resolution and come back as UTC.
        /// </summary>
        [BsonIgnore]
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime CreationTime => ID.CreationTime;

        /// <summary>
        /// Unlike the other Local... properties, which call the parameterless ToLocal, this one
        /// passes an explicit EnumTimeZone to DateTimeUtil.ToLocal.
        /// </summary>
        [BsonIgnore] public DateTime LocalCreationTime => DateTimeUtil.ToLocal(CreationTime, EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME);

        [BsonIgnoreIfNull]
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime? InstallationTime { get; set; }

        [BsonIgnore]
        public DateTime? LocalInstallationTime
        {
            get
            {
                if (InstallationTime == null) return null;
                return InstallationTime.GetValueOrDefault().ToLocal();
            }
        }

        /// <summary>
        /// Formats day first with a 24-hour clock. When InstallationTime is null, the
        /// null-conditional call and ?? give an empty string instead of null.
        /// </summary>
        [BsonIgnore]
        public string LocalInstallationTimeFormatted
        {
            get
            {
                return LocalInstallationTime?.ToString("dd/MM/yyyy HH:mm") ?? "";
            }
        }

        public long Timestamp { get; set; }

        [BsonIgnore] public DeviceReplication Replication { get; set; }

        [BsonIgnore] public bool IsOwner { get; set; }

        [BsonIgnore] public int? PlanValue { get; set; }

        [BsonIgnore] public DateTime? LastPlanCharging { get; set; }

        [BsonIgnore] public bool IsReplication { get; set; }

        [BsonIgnore] public bool IsNonShared { get; set; }

        /// <summary>
        /// Not stored: set by SetVehicleInfo or LoadVehicleInfoAsync, null until then.
        /// </summary>
        [BsonIgnore] public VehicleInfo VehicleInfo { get; private set; }

        /// <summary>
        /// Read from the attached VehicleInfo and null until one is set. This is separate from the
        /// stored Brand and Model properties further down, so the two pairs can differ.
        /// </summary>
        [BsonIgnore] public string VehicleBrand => VehicleInfo?.Brand;

        [BsonIgnore] public string VehicleModel => VehicleInfo?.Model;

        /// <summary>
        /// The only way to assign VehicleInfo from outside the class, because the property setter
        /// is private.
        /// </summary>
        public void SetVehicleInfo(VehicleInfo vehicleInfo) => VehicleInfo = vehicleInfo;

        [BsonIgnore] public string GroupId { get; set; }

        [BsonIgnore] public string GroupName { get; set; }

        [BsonIgnore] public dynamic Generic { get; set; }

        /// <summary>
        /// True only when ReminderTime is set and lies before DateTimeUtil.UtcNow. Both values are
        /// compared as UTC.
        /// </summary>
        [BsonIgnore]
        public bool HasExpired
        {
            get
            {
                if (ReminderTime != null)
                {
                    return ReminderTime < DateTimeUtil.UtcNow;
                }

                return false;
            }
        }

        /// <summary>
        /// True in the 24 hours before ReminderTime. Given a ReminderTime of 10:00 the next day and
        /// a current time of 12:00, ReminderTime minus 24 hours is 10:00 today, which is earlier
        /// than now, and ReminderTime is later than now, so the result is true. Once ReminderTime
        /// has passed, this turns false and HasExpired turns true.
        /// </summary>
        [BsonIgnore]
        public bool IsNearToExpire
        {
            get
            {
                if (ReminderTime != null)
                {
                    if (ReminderTime.Value.AddHours(-24) < DateTimeUtil.UtcNow && ReminderTime > DateTimeUtil.UtcNow)
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        [BsonIgnore] public List<User> Users { get; set; }

        [BsonIgnore] public bool MergedUser { get; set; }

        [BsonIgnore] public bool HasPlan { get; set; }

        [BsonIgnoreIfNull] public bool IsCarsharing { get; set; }

        [BsonIgnoreIfNull] public bool IsCarRental { get; set; }

        [BsonIgnoreIfNull] public CarRentalData CarRental { get; set; }

        /// <summary>
        /// These Obsolete members are still mapped and saved when set. Obsolete only raises
        /// compiler warnings where they are used, and EnabledComponents still reads several of the
        /// Edn and temperature ones.
        /// </summary>
        [BsonIgnoreIfNull][Obsolete]public string Output1Label { get; set; }

        [BsonIgnoreIfNull][Obsolete]public string Output2Label { get; set; }

        /// <summary>
        /// IP Address of the WebAPP connected on Coordinate Server
        /// </summary>
        [BsonIgnoreIfNull][Obsolete]public string CprIP1 { get; set; }

        /// <summary>
        /// IP Address of the WebAPP connected on Coordinate Server
        /// </summary>
        [BsonIgnoreIfNull][Obsolete]public string CprIP2 { get; set; }

        [BsonIgnoreIfNull][Obsolete]public bool? IsCprUpToDate { get; set; }
        [BsonIgnoreIfNull][Obsolete]public bool? IsConfigurationUpToDate { get; set; }
        [BsonIgnoreIfNull][Obsolete]public bool? IsWakeupUpToDate { get; set; }
        
        [BsonIgnoreIfNull][Obsolete][System.ComponentModel.Description("Tells if the Xml ID = 80 has been sent")]public bool? IsTelemetrySentAutomatically { get; set; }
        [BsonIgnoreIfNull][Obsolete][System.ComponentModel.Description("Tells if the Xml ID = 74 has been sent")]public bool? IsTelemetryFieldsUpToDate { get; set; }
        [BsonIgnoreIfNull][Obsolete][System.ComponentModel.Description("Tells if the Xml ID = 44 has been sent")]public bool? IsAlterGenericTableUpToDate { get; set; }


        [BsonIgnoreIfNull][Obsolete] public int? Account { get; set; }

        [BsonIgnoreIfNull][Obsolete] public string TcaNumber { get; set; }

        [BsonIgnoreIfNull][Obsolete]
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime? LastTelemetryConfigurationTime { get; set; }

        [BsonIgnoreIfNull][Obsolete]
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime? LastAlterGenericTableTime { get; set; }


        [BsonIgnoreIfNull][Obsolete]
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime? LastConfigurationTime { get; set; }

        [BsonIgnoreIfNull][Obsolete]
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime? LastWakeupTime { get; set; }

        [BsonIgnoreIfNull][Obsolete]
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime? LastCprTime { get; set; }

        [BsonIgnoreIfNull][Obsolete] public bool? IsSGBras { get; set; }
        
        [BsonIgnoreIfNull] public bool ModelUpdatedViaApi { get; set; }
        [BsonIgnoreIfNull] public string VehicleType { get; set; }
        [BsonIgnoreIfNull] public string Segment { get; set; }
        [BsonIgnoreIfNull] public int Axes { get; set; }
        [BsonIgnoreIfNull] public string City { get; set; }
        [BsonIgnoreIfNull] public string State { get; set; }
        [BsonIgnoreIfNull] public string Model { get; set; }
        [BsonIgnoreIfNull] public string Brand { get; set; }
        [BsonIgnoreIfNull] public string Plate { get; set; }
        [BsonIgnoreIfNull] public string Color { get; set; }

        /// <summary>
        /// BsonRepresentation(String) stores the enum member name. Renaming a member of
        /// EnumFipeType therefore breaks reading existing documents. TypeString gives that same
        /// name, and FormatedTypeString gives the GetDescription text.
        /// </summary>
        [BsonIgnoreIfNull]
        [BsonRepresentation(BsonType.String)]
        public EnumFipeType Type { get; set; }

        [BsonIgnore] public string TypeString { get { return Type.ToString(); } }

        [BsonIgnore] public string FormatedTypeString { get { return Type.GetDescription(); } }

        /// <summary>
        /// Returns a fixed number for four subtypes only: TOCO, TRUCK, CARRETA_DOIS_EIXOS and
        /// CARRETA_TRES_EIXOS. Every other subtype, including the other axle variants, gives 0.
        /// </summary>
        [BsonIgnore]
        public int AuthorizedMassByType
        {
            get
            {
                switch (SubType)
                {
                    case EnumFipeSubType.TOCO:
                        return 16000;
                    case EnumFipeSubType.TRUCK:
                        return 23000;
                    case EnumFipeSubType.CARRETA_DOIS_EIXOS:
                        return 33000;
                    case EnumFipeSubType.CARRETA_TRES_EIXOS:
                        return 41500;
                    default:
                        return 0;
                }
            }
        }

        [BsonIgnore]
        public bool HasDeviceMaintenancePending { get; set; }

        /// <summary>
        /// Only the CAMINHOES and MAQUINA_AGRICOLA types give "trucks". Every other type, including
        /// an unset one, gives "devices".
        /// </summary>
        [BsonIgnore]
        public string TypeForMobile
        {
            get
            {
                if (Type == EnumFipeType.CAMINHOES || Type == EnumFipeType.MAQUINA_AGRICOLA)
                {
                    return "trucks";
                }
                else
                {
                    return "devices";
                }
            }
        }

        /// <summary>
        /// Stored by member name, like Type. AuthorizedMassByType, SubTypeName and SubTypeFormatted
        /// all read it.
        /// </summary>
        [BsonIgnoreIfNull]
        [BsonRepresentation(BsonType.String)]
        public EnumFipeSubType SubType { get; set; }

        [BsonIgnoreIfNull]
        [BsonRepresentation(BsonType.String)]
        public EnumXirgoProfile? XirgoProfile { get; set; }

        [BsonIgnoreIfNull]
        [BsonRepresentation(BsonType.String)]
        public EnumGalileoProfile? GalileoProfile { get; set; }

        [BsonIgnoreIfNull]
        public string FirmwareVersion { get; set; }

        [BsonIgnoreIfNull]
        public string InstallationSpot { get; set; }
        
        [BsonIgnore]
        public string SubTypeString { get { return SubType.ToString(); } }

        /// <summary>
        /// Portuguese labels per subtype. NONE gives an empty string, while a member without a case
        /// gives the localized NotSpecified text. SubTypeFormatted, in contrast, uses the enum's
        /// description attribute.
        /// </summary>
        [BsonIgnore]
        public string SubTypeName
        {
            get
            {
                switch (SubType)
                {
                    case EnumFipeSubType.CARRETA_DOIS_EIXOS:
                        return "Semi-reboque 2 Eixos";
                    case EnumFipeSubType.CARRETA_TRES_EIXOS:
                        return "Semi-reboque 3 Eixos";
                    case EnumFipeSubType.CARRETA_QUATRO_EIXOS:
                        return "Semi-reboque 4 Eixos";
                    case EnumFipeSubType.CARRETA_CINCO_EIXOS:
                        return "Semi-reboque 5 Eixos";
                    case EnumFipeSubType.CARRETA_SEIS_EIXOS:
                        return "Semi-reboque 6 Eixos";
                    case EnumFipeSubType.CARRETA_SETE_EIXOS:
                        return "Semi-reboque 7 Eixos";
                    case EnumFipeSubType.TOCO:
                        return "Toco (4x2)";
                    case EnumFipeSubType.TRUCK:
                        return "Truck (6x2)";
                    case EnumFipeSubType.TRUCK_TERCEIRO_EIXO:
                        return "Truck 3 Eixos";
                    case EnumFipeSubType.TRUCK_QUARTO_EIXO:
                        return "Truck 4 Eixos";
                    case EnumFipeSubType.TRUCK_NONO_EIXO:
                        return "Truck 9 Eixos";
                    case EnumFipeSubType.COLHEDORA_GRAOS:
                        return "Colhedora de Grãos";
                    case EnumFipeSubType.COLHEDORA_MEIOSE:
                        return "Colhedora de Meiose";
                    case EnumFipeSubType.COLHEDORA_CANA:
                        return "Colhedora de Cana";
                    case EnumFipeSubType.CANAVIEIRO:
                        return "Caminhão Canavieiro";
                    case EnumFipeSubType.COMBOIO:
                        return "Caminhão Comboio";
                    case EnumFipeSubType.PULVERIZADOR:
                        return "Pulverizador";
                    case EnumFipeSubType.TRATOR:
                        return "Trator";
                    case EnumFipeSubType.EMPILHADEIRA:
                        return "Empilhadeira";
                    case EnumFipeSubType.DISTRIBUIDOR:
                        return "Distribuidor";
                    case EnumFipeSubType.PLANTADEIRA:
                        return "Plantadeira";
                    case EnumFipeSubType.SUBSOLADOR:
                        return "SubSolador";
                    case EnumFipeSubType.ESCAVADEIRA:
                        return "Escavadeira";
                    case EnumFipeSubType.SMART_CALDA:
                        return "Reboque Smart Calda";
                    case EnumFipeSubType.TORRE_ILUMINACAO:
                        return "Torre de iluminação";
                    case EnumFipeSubType.CARRETA_QUARTO_EIXO:
                        return "Carreta quarto eixo";
                    case EnumFipeSubType.NONE:
                        return string.Empty;
                    default:
                        return Resources.Generic.Site.NotSpecified;
                }
            }
        }

        [BsonIgnoreIfNull] public int YearModel { get; set; }

        [BsonIgnoreIfNull][Obsolete] public string DeviceYear { get; set; }

        [BsonIgnoreIfNull] public double ExpectedFuelConsumption { get; set; }

        /// <summary>
        /// The replacement named by the Obsolete messages on FuelLitersTank1 and FuelLitersTank2.
        /// </summary>
        [BsonIgnoreIfNull]
        public int FuelCapacity { get; set; }

        /// <summary>
        /// Use FuelCapacity instead
        /// </summary>
        [BsonIgnoreIfNull][Obsolete("Use FuelCapacity instead")]
        public int FuelLitersTank1 { get; set; }

        /// <summary>
        /// Use FuelCapacity instead
        /// </summary>
        [BsonIgnoreIfNull][Obsolete("Use FuelCapacity instead")]
        public int FuelLitersTank2 { get; set; }

        /// <summary>
        /// An int holding an EnumFuelType value. FuelName and FuelTypeIdlingMultiplier cast or
        /// compare it with that enum.
        /// </summary>
        public int FuelType { get; set; }

        /// <summary>
        /// DIESEL gives 2. Every other value, including unset or unknown fuel types, gives 2.75.
        /// </summary>
        [BsonIgnore]
        public double FuelTypeIdlingMultiplier
        {
            get
            {
                return FuelType == (int)EnumFuelType.DIESEL ? 2 : 2.75;
            }
        }

        /// <summary>
        /// Casts the stored int to EnumFuelType without a check. Any number with no case, such as 0
        /// when unset and without a matching member, falls to the NotSpecified resource.
        /// </summary>
        [BsonIgnore]
        public string FuelName
        {
            get
            {
                switch ((EnumFuelType)FuelType)
                {
                    case EnumFuelType.GASOLINA:
                        return Resources.Generic.Site.Gas;
                    case EnumFuelType.ETANOL:
                        return Resources.Generic.Site.Ethanol;
                    case EnumFuelType.FLEX:
                        return Resources.Generic.Site.Flex;
                    case EnumFuelType.DIESEL:
                        return Resources.Generic.Site.Diesel;
                    case EnumFuelType.GNV:
                        return Resources.Generic.Site.GNV;
                    case EnumFuelType.HIBRID:
                        return "Híbrido";
                    case EnumFuelType.BATTERY:
                        return "Bateria";
                    default:
                        return Resources.Generic.Site.NotSpecified;
                }
            }
        }

        [BsonIgnoreIfNull] public string Description { get; set; }
        [BsonIgnoreIfNull] public string Chassi { get; set; }
        [BsonIgnoreIfNull] public string Renavam { get; set; }
        [BsonIgnoreIfNull] public string UF { get; set; }
        /// <summary>
        /// Client make the update
        /// </summary>
        [BsonIgnoreIfNull][System.ComponentModel.Description("Client make the update")] public string Observation { get; set; }
        [BsonIgnoreIfNull] public string BlockageSymptoms { get; set; }

        [BsonIgnoreIfNull]
        public DebitIntegrationData DebitIntegration { get; set; }

        /// <summary>
        /// Builds a new DeviceSummary on every access, so changes to the returned object never
        /// reach this device. Its Type comes from the VehicleType string, not from the Type enum,
        /// and Active is true only for the ACTIVE status.
        /// </summary>
        [BsonIgnore]
        public DeviceSummary Summary
        {
            get
            {
                return new DeviceSummary()
                {
                    Id = this.ID.ToString(),
                    Name = this.Name,
                    Brand = this.Brand,
                    Model = this.Model,
                    Plate = this.Plate,
                    Type = VehicleType,
                    Axes = Axes,
                    Color = Color,
                    Active = this.Status == EnumDeviceStatus.ACTIVE.ToInt()
                };
            }
        }

        /// <summary>
        /// WeightMaxFormatted divides this integer by 100 before showing it.
        /// </summary>
        [BsonIgnoreIfNull]
        public int? WeightMax { get; set; }

        /// <summary>
        /// Divides by 100 as decimal and prints with "F" under the invariant culture, which gives
        /// two decimals and a dot. A WeightMax of 12345 gives "123.45". A null WeightMax makes the
        /// lifted division null, so the property returns null.
        /// </summary>
        [BsonIgnore]
        public string WeightMaxFormatted
        {
            get
            {
                var valueFormatted = (WeightMax / (decimal)100);
                return valueFormatted?.ToString("F", CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// ValueFuelPricePerLiterFormatted divides this integer by 100 and shows it as pt-BR
        /// currency.
        /// </summary>
        [BsonIgnoreIfNull]
        public int? ValueFuelPricePerLiter { get; set; }

        /// <summary>
        /// A value of 589 becomes 5.89 and is formatted with the pt-BR currency pattern as R$ 5,89.
        /// A null value yields null because the division is lifted.
        /// </summary>
        [BsonIgnore]
        public string ValueFuelPricePerLiterFormatted
        {
            get
            {
                var valueFormatted = ValueFuelPricePerLiter / (decimal)100;
                return valueFormatted?.ToString("C", CultureInfo.GetCultureInfo("pt-BR").NumberFormat);
            }
        }

        /// <summary>
        /// Stored the same way as ValueFuelPricePerLiter. This formatter and the four cost
        /// formatters that follow it divide by 100 and print pt-BR currency in the same way.
        /// </summary>
        [BsonIgnoreIfNull]
        public int? ValueMaintenanceCostPerKM { get; set; }

        [BsonIgnore]
        public string ValueMaintenanceCostPerKMFormatted
        {
            get
            {
                var valueFormatted = ValueMaintenanceCostPerKM / (decimal)100;
                return valueFormatted?.ToString("C", CultureInfo.GetCultureInfo("pt-BR").NumberFormat);
            }
        }

        [BsonIgnoreIfNull]
        public int? ValueUnloadingCost { get; set; }

        [BsonIgnore]
        public string ValueUnloadingCostFormatted
        {
            get
            {
                var valueFormatted = ValueUnloadingCost / (decimal)100;
                return valueFormatted?.ToString("C", CultureInfo.GetCultureInfo("pt-BR").NumberFormat);
            }
        }
        
        [BsonIgnoreIfNull]
        public int? ValueAnnualIPVACost { get; set; }
        
        [BsonIgnore]
        public string ValueAnnualIPVACostFormatted
        {
            get
            {
                var valueFormatted = ValueAnnualIPVACost / (decimal)100;
                return valueFormatted?.ToString("C", CultureInfo.GetCultureInfo("pt-BR").NumberFormat);
            }
        }
        
        [BsonIgnoreIfNull]
        public int? ValueAnnualInsuranceCost { get; set; }
        
        [BsonIgnore]
        public string ValueAnnualInsuranceCostFormatted
        {
            get
            {
                var valueFormatted = ValueAnnualInsuranceCost / (decimal)100;
                return valueFormatted?.ToString("C", CultureInfo.GetCultureInfo("pt-BR").NumberFormat);
            }
        }
        
        [BsonIgnoreIfNull]
        public int? ValueAnnualTrackingCost { get; set; }
        
        [BsonIgnore]
        public string ValueAnnualTrackingCostFormatted
        {
            get
            {
                var valueFormatted = ValueAnnualTrackingCost / (decimal)100;
                return valueFormatted?.ToString("C", CultureInfo.GetCultureInfo("pt-BR").NumberFormat);
            }
        }

        /// <summary>
        /// These agricultural dimensions are nullable doubles, so each one is left out of the
        /// stored document until it is set.
        /// </summary>
        [BsonIgnoreIfNull][System.ComponentModel.Description("Para maquinas agricolas")] public double? ImplementLength { get; set; }
        [BsonIgnoreIfNull][System.ComponentModel.Description("Para maquinas agricolas")] public double? NumberOfLines { get; set; }
        [BsonIgnoreIfNull][System.ComponentModel.Description("Para maquinas agricolas")] public double? NumberOfSprayNozzles { get; set; }
        [BsonIgnoreIfNull][System.ComponentModel.Description("Para maquinas agricolas")] public double? ImplementCapacity { get; set; }
        [BsonIgnoreIfNull][System.ComponentModel.Description("Para maquinas agricolas")] public double? LineSpacing { get; set; }

        [BsonIgnoreIfNull] public int? SeederNumberRows { get; set; }
        [BsonIgnoreIfNull] public double? SeederBetweenRows { get; set; }

        /// <summary>
        /// Fator de conversão de pulsos do fluxômetro (pulsos/L)
        /// </summary>
        [BsonIgnoreIfNull][System.ComponentModel.Description("Para implementos com fluxometro")][System.ComponentModel.DefaultValue(650)] public double? FlowmeterConversion { get; set; }
        [BsonIgnoreIfNull] public string SpraySectionsMode { get; set; }

        [BsonIgnoreIfNull][System.ComponentModel.Description("Para maquinas agricolas")] public double? TankVolume{ get; set; }

        [BsonIgnoreIfNull] [System.ComponentModel.Description("Peso máximo do segundo eixo para considera-lo vazio")]
        public double? Axis2EmptyWeight { get; set; }

        [BsonIgnoreIfNull] [System.ComponentModel.Description("Peso máximo do terceiro eixo para considera-lo vazio")]
        public double? Axis3EmptyWeight { get; set; }

        /// <summary>
        /// Free key-value pairs; the whole dictionary is left out while null.
        /// </summary>
        [BsonIgnoreIfNull] public Dictionary<string, string> CustomFieldValues { get; set; }

        [BsonIgnoreIfNull] [System.ComponentModel.Description("Configuração posição GPS")]
        public DeviceGpsOffset GpsOffset { get; set; }

        [BsonIgnoreIfNull][System.ComponentModel.Description("Limites utilizados para geração de alertas - Norvelix")]
        public DeviceLimits Limits { get; set; }

        /// <summary>
        /// Compares the raw numbers 7 and 1 with Manufacturer and ID_Product. Because this goes
        /// through Manufacturer, an unset 0 becomes QUANTA first. IsAgriculturalDevice reads this
        /// flag.
        /// </summary>
        [BsonIgnore] public bool IsTracer
        {
            get
            {
                return 7 == this.Manufacturer && 1 == this.ID_Product;
            }
        }

        /// <summary>
        /// Compares Manufacturer with the raw number 12 and ignores ID_Product.
        /// </summary>
        [BsonIgnore] public bool IsXirgo
        {
            get
            {
                return 12 == this.Manufacturer;
            }
        }

        /// <summary>
        /// True when ID_Product equals one of four EnumProductIdTeltonika values: FMB_130, FMM_130,
        /// FMC_130 or FMC_150.
        /// </summary>
        [BsonIgnore]
        public bool IsTeltonika_FMx_1xx
        {
            get
            {
                return ID_Product == EnumProductIdTeltonika.FMB_130.ToInt()
                    || ID_Product == EnumProductIdTeltonika.FMM_130.ToInt()
                    || ID_Product == EnumProductIdTeltonika.FMC_130.ToInt()
                    || ID_Product == EnumProductIdTeltonika.FMC_150.ToInt();
            }
        }

        /// <summary>
        /// True for two EnumProductIdTeltonika values, TAT_141 and TAT_140. NameFormatted appends
        /// the redundancy marker when this holds.
        /// </summary>
        [BsonIgnore]
        public bool IsBackup
        {
            get
            {
                return ID_Product == EnumProductIdTeltonika.TAT_141.ToInt()
                    || ID_Product == EnumProductIdTeltonika.TAT_140.ToInt();
            }
        }

        /// <summary>
        /// When false, TelemetryInformationComponents and CanInformationComponents return "Não
        /// habilitado" without looking at any data. EnabledComponents lists "Telemetria" when it is
        /// true.
        /// </summary>
        [BsonIgnoreIfNull]
        public bool CanEnabled { get; set; }

        [BsonIgnoreIfNull]
        public HashSet<Information> TelemetryInformation { get; set; }

        /// <summary>
        /// A bit-flag value stored as Int64. It drives the IsGrain, IsCane, IsForage, IsSpray and
        /// IsSeeder checks, HasNoWorkingVariable and the four CanInformation list builders.
        /// </summary>
        [BsonIgnoreIfNull][Obsolete]
        [BsonRepresentation(BsonType.Int64)]
        public EnumCanInformation CanInformation { get; set; }

        [BsonIgnoreIfNull][Obsolete]
        [BsonRepresentation(BsonType.Int64)]
        public EnumCanInfoExt1 CanInfoExt1 { get; set; }

        [BsonIgnoreIfNull]
        [Obsolete][BsonRepresentation(BsonType.Int64)]
        public EnumCanInformation? CanInformationExceptions { get; set; }

        [BsonIgnoreIfNull]
        [BsonRepresentation(BsonType.String)]
        public EnumBelbeVikEvent? EventTag { get; set; }

        /// <summary>
        /// Passes all three grain flags to the ContainsFlag extension in one list, so how they
        /// combine is decided there. IsCane and IsForage, by contrast, call it once per flag.
        /// </summary>
        [BsonIgnore]
        public bool IsGrain
        {
            get
            {
                return CanInformation.ContainsFlag(new List<Enum> {
                        EnumCanInformation.KGPD,
                        EnumCanInformation.GRHM,
                        EnumCanInformation.PDLS
                    });
            }
        }

        /// <summary>
        /// Two separate ContainsFlag calls joined with &amp;&amp;, so both RPMX and PCUT are
        /// needed. IsForage requires RPMX and TRQE the same way, so a device with all three flags
        /// counts as both cane and forage.
        /// </summary>
        [BsonIgnore]
        public bool IsCane
        {
            get
            {
                return CanInformation.ContainsFlag(new List<Enum> { EnumCanInformation.RPMX })
                    && CanInformation.ContainsFlag(new List<Enum> { EnumCanInformation.PCUT });

            }
        }

        [BsonIgnore]
        public bool IsForage
        {
            get
            {
                return CanInformation.ContainsFlag(new List<Enum> { EnumCanInformation.RPMX })
                    && CanInformation.ContainsFlag(new List<Enum> { EnumCanInformation.TRQE });
            }
        }

        [BsonIgnore]
        public bool IsSpray
        {
            get
            {
                return CanInformation.ContainsFlag(new List<Enum> {
                    EnumCanInformation.PVVZ,
                    EnumCanInformation.PVPP
                });
            }
        }

        [BsonIgnore]
        public bool IsSeeder
        {
            get
            {
                return CanInformation.ContainsFlag(new List<Enum> {
                    EnumCanInformation.SEED
                });
            }
        }

        /// <summary>
        /// Uses Enum.HasFlag directly and is true when none of the eight listed working flags is
        /// set. A device whose only flag is TRQE gives true here, because TRQE is not in the list.
        /// </summary>
        [BsonIgnore]
        public bool HasNoWorkingVariable
        {
            get
            {
                return !CanInformation.HasFlag(EnumCanInformation.SEED)
                    && !CanInformation.HasFlag(EnumCanInformation.PDLS)
                    && !CanInformation.HasFlag(EnumCanInformation.GRHM)
                    && !CanInformation.HasFlag(EnumCanInformation.KGPD)
                    && !CanInformation.HasFlag(EnumCanInformation.PCUT)
                    && !CanInformation.HasFlag(EnumCanInformation.RPMX)
                    && !CanInformation.HasFlag(EnumCanInformation.PVPP)
                    && !CanInformation.HasFlag(EnumCanInformation.PVVZ);
            }
        }

        /// <summary>
        /// Checks in order: CanEnabled off gives "Não habilitado", and a null or empty set gives
        /// the waiting message. Otherwise it joins the descriptions with ", " in HashSet
        /// enumeration order, which does not sort them.
        /// </summary>
        [BsonIgnore]
        public string TelemetryInformationComponents
        {
            get
            {
                if (!CanEnabled)
                {
                    return "Não habilitado";
                }

                if (TelemetryInformation == null || TelemetryInformation.Count == 0)
                {
                    return "Aguardando próximo pacote de dados...";
                }

                return (string.Join(", ", TelemetryInformation.Select(x => x.GetDescription())));
            }
        }

        /// <summary>
        /// Collects the name of every set flag, then sorts alphabetically. SEED together with RPMX
        /// gives "RPMX, SEED". When no flag is set, the waiting message is the only entry.
        /// </summary>
        [BsonIgnore]
        public string CanInformationComponents
        {
            get
            {
                if (!CanEnabled)
                {
                    return "Não habilitado";
                }

                List<string> strInfo = new List<string>();
                foreach (EnumCanInformation type in Enum.GetValues(typeof(EnumCanInformation)))
                {
                    // Enum.HasFlag with a zero value is always true, so the zero member is skipped
                    // explicitly; otherwise it would appear on every device.
                    if (CanInformation.HasFlag(type) && (long)type != 0)
                    {
                        strInfo.Add(Enum.GetName(typeof(EnumCanInformation), type));
                    }
                }

                if (strInfo.Count == 0)
                {
                    strInfo.Add("Aguardando próximo pacote de dados...");
                }

                return (string.Join(", ", strInfo.OrderBy(x => x)));
            }
        }

        /// <summary>
        /// Builds the same names as CanInformationComponents, but without the CanEnabled gate or
        /// sorting. The list follows Enum.GetValues order and is empty when no flag is set.
        /// </summary>
        [BsonIgnore]
        public List<string> CanInformationList
        {
            get
            {
                List<string> strInfo = new List<string>();
                foreach (EnumCanInformation type in Enum.GetValues(typeof(EnumCanInformation)))
                {
                    if (CanInformation.HasFlag(type) && (long)type != 0)
                    {
                        strInfo.Add(Enum.GetName(typeof(EnumCanInformation), type));
                    }
                }

                return strInfo;
            }
        }

        /// <summary>
        /// Covers the same set flags as CanInformationList, but turns each one into text through
        /// Utilities.Mapping.GetName instead of the enum member name.
        /// </summary>
        [BsonIgnore]
        public List<string> CanInformationNameList
        {
            get
            {
                List<string> strInfo = new List<string>();
                foreach (EnumCanInformation type in Enum.GetValues(typeof(EnumCanInformation)))
                {
                    if (CanInformation.HasFlag(type) && (long)type != 0)
                    {
                        strInfo.Add(Utilities.Mapping.GetName(type, false));
                    }
                }

                return strInfo;
            }
        }

        /// <summary>
        /// Returns the flag values themselves in Enum.GetValues order, skipping the zero member for
        /// the same reason as above.
        /// </summary>
        [BsonIgnore]
        public List<EnumCanInformation> CanInformationCodeList
        {
            get
            {
                List<EnumCanInformation> strInfo = new List<EnumCanInformation>();
                foreach (EnumCanInformation type in Enum.GetValues(typeof(EnumCanInformation)))
                {
                    if (CanInformation.HasFlag(type) && (long)type != 0)
                    {
                        strInfo.Add(type);
                    }
                }

                return strInfo;
            }
        }

        [BsonIgnore]
        public DeviceGpsDataSimple LastDeviceGps { get; set; }

        [BsonIgnore]
        public DeviceMessageNewSingle LastMessage { get; set; }

        [BsonIgnore]
        public List<Holiday> Holidays { get; set; }

        [BsonIgnoreIfNull]
        public bool TachographEnabled { get; set; }

        [BsonIgnoreIfNull]
        public bool HourmeterEnabled { get; set; }

        [BsonIgnoreIfNull]
        public bool OdometerEnabled { get; set; }

        [BsonIgnoreIfNull]
        public bool TabletEnabled { get; set; }

        [BsonIgnoreIfNull]
        public bool DriverAppEnabled { get; set; }

        [BsonIgnoreIfNull]
        public bool DriverAppWithWarningSound { get; set; }

        [BsonIgnoreIfNull]
        public bool MonitriipEnabled { get; set; }

        [BsonIgnoreIfNull]
        public bool HasMaxio { get; set; }

        [BsonIgnoreIfNull]
        public bool DriverNameOnIgnitionOff { get; set; }

        /// <summary>
        /// This is a negative flag. While it is false, which is the default, EnabledComponents
        /// lists "Sirene".
        /// </summary>
        [BsonIgnoreIfNull]
        public bool BuzzerCommandDisabled { get; set; }

        /// <summary>
        /// Also a negative flag. While it is false, EnabledComponents lists "Bloqueio", with "
        /// (Automático)" added when DoBlockAutomatically is set.
        /// </summary>
        [BsonIgnoreIfNull]
        public bool BlockerCommandDisabled { get; set; }

        [BsonIgnoreIfNull]
        public bool BlockerNotProgressive { get; set; }

        [BsonIgnoreIfNull]
        public bool BlockerOnlyERP { get; set; }

        [BsonIgnoreIfNull]
        public bool IsWiegand { get; set; }

        [BsonIgnoreIfNull]
        public bool DriverIdOnOutput2 { get; set; }

        [BsonIgnoreIfNull][System.ComponentModel.Description("If the component of the blocker is relay ou electronic")]
        public bool IsElectronicBlocker { get; set; }

        [BsonIgnoreIfNull][System.ComponentModel.Description("Output2 Active")]
        public bool IsBuzzerActive { get; set; }

        [BsonIgnoreIfNull][System.ComponentModel.Description("Output1 Active")]
        public bool IsBlockerActive { get; set; }
        [BsonIgnoreIfNull][System.ComponentModel.Description("Identification Mode Active")]
        public bool IsIdentificationActive { get; set; }
        [BsonIgnoreIfNull][System.ComponentModel.Description("Emergency Mode Active")]
        public bool IsEmergencyModeActive { get; set; }

        [BsonIgnoreIfNull]
        public bool VideoEnabled { get; set; }

        [BsonIgnoreIfNull]
        public string OutputAntiTheft { get; set; }

        [BsonIgnoreIfNull]
        public List<string> ImplementsId { get; set; }

        [BsonIgnoreIfNull]
        public string SerialNumberSensor { get; set; }

        [BsonIgnoreIfNull]
        public string SerialNumberSensorTwo { get; set; }

        /// <summary>
        /// SensorInformationComponents turns these values into their descriptions.
        /// </summary>
        [BsonIgnoreIfNull]
        public List<EnumSensorType> Sensors { get; set; }

        [BsonIgnoreIfNull]
        public PanicData Panic { get; set; }

        [BsonIgnoreIfNull]
        public bool isVirtualIgnition { get; set; }


        /// <summary>
        /// A null Sensors list gives an empty string. Otherwise the code walks every EnumSensorType
        /// value and keeps those present in the list, so duplicates in Sensors appear once. The
        /// descriptions are then sorted alphabetically and joined with ", ".
        /// </summary>
        [BsonIgnore]
        public string SensorInformationComponents
        {
            get
            {
                if (Sensors != null)
                {
                    List<string> strInfo = new List<string>();
                    foreach (EnumSensorType type in Enum.GetValues(typeof(EnumSensorType)))
                    {
                        if (Sensors.Count > 0 && Sensors.Contains(type))
                        {
                            strInfo.Add(type.GetDescription());
                        }
                    }
                    return (string.Join(", ", strInfo.OrderBy(x => x)));
                }
                return "";
               
            }
        }


        // EDN 2 Input
        [BsonIgnoreIfNull]
        [Obsolete]
        public bool Edn2SensorEnabled { get; set; }

        [BsonIgnoreIfNull]
        [Obsolete]
        public bool Edn2AsDeliveryControl { get; set; }

        [BsonIgnoreIfNull]
        [Obsolete]
        public bool Edn2AsInvertedControl { get; set; }

        [BsonIgnoreIfNull]
        [Obsolete]
        public bool Edn2AsSpeedControl { get; set; }

        [BsonIgnoreIfNull]
        [Obsolete]
        public bool Edn2AsBlockControl { get; set; }

        [BsonIgnoreIfNull]
        [Obsolete]
        public bool Edn2AsMealControl { get; set; }

        [BsonIgnoreIfNull]
        [Obsolete]
        public string Edn2SensorName { get; set; }

        [BsonIgnoreIfNull]
        [Obsolete]
        public string Edn2SensorOpenName { get; set; }

        [BsonIgnoreIfNull]
        [Obsolete]
        public string Edn2SensorCloseName { get; set; }


        // EDN 3 Input
        [BsonIgnoreIfNull]
        [Obsolete]
        public bool Edn3SensorEnabled { get; set; }

        [BsonIgnoreIfNull]
        [Obsolete]
        public bool Edn3AsMealControl { get; set; }

        [BsonIgnoreIfNull]
        [Obsolete]
        public string Edn3SensorName { get; set; }

        [BsonIgnoreIfNull]
        [Obsolete]
        public string Edn3SensorOpenName { get; set; }

        [BsonIgnoreIfNull]
        [Obsolete]
        public string Edn3SensorCloseName { get; set; }


        // EDN 4 Input
        [BsonIgnoreIfNull]
        [Obsolete]
        public bool Edn4SensorEnabled { get; set; }

        [BsonIgnoreIfNull]
        [Obsolete]
        public bool Edn4AsMealControl { get; set; }

        [BsonIgnoreIfNull]
        [Obsolete]
        public string Edn4SensorName { get; set; }

        [BsonIgnoreIfNull]
        [Obsolete]
        public string Edn4SensorOpenName { get; set; }

        [BsonIgnoreIfNull]
        [Obsolete]
        public string Edn4SensorCloseName { get; set; }

        [BsonIgnoreIfNull]
        [Obsolete]
        public bool TemperatureSensorEnabled { get; set; }

        [BsonIgnoreIfNull]
        [Obsolete]
        public string TemperatureSensorName { get; set; }

        [BsonIgnoreIfNull]
        [Obsolete]
        public int NumberOfTemperatureSensors { get; set; }

        /// <summary>
        /// These four temperature limits are plain ints, so each one is written on every save and
        /// reads 0 when never set.
        /// </summary>
        [BsonIgnoreIfNull]
        public int MaxTemperature { get; set; }
        [BsonIgnoreIfNull]
        public int MinTemperature { get; set; }
        [BsonIgnoreIfNull]
        public int MaxTemperatureCritical { get; set; }
        [BsonIgnoreIfNull]
        public int MinTemperatureCritical { get; set; }

        [BsonIgnoreIfNull]
        public bool KeyboardEnabled { get; set; }

        [BsonIgnoreIfNull]
        public bool WorkingGeoFenceEnabled { get; set; }

        /// <summary>
        /// Gates LiveDriverImg and LiveDriverText, adds the identifier entry in EnabledComponents,
        /// and, for MAXTRACK, makes DriversName empty.
        /// </summary>
        [BsonIgnoreIfNull]
        public bool iButtonEnabled { get; set; }
        [BsonIgnoreIfNull]
        public bool AssistantiButtonEnabled { get; set; }
        [BsonIgnoreIfNull]
        public bool IsAntiTheft { get; set; }
        [BsonIgnoreIfNull]
        public bool JourneyControlEnabled { get; set; }

        [BsonIgnoreIfNull]
        public bool CounterEnabled { get; set; }
        [BsonIgnoreIfNull]
        public string CounterName { get; set; }

        [BsonIgnoreIfNull]
        public bool RpmEnabled { get; set; }

        [BsonIgnoreIfNull]
        public List<string> ConvoyLubricants { get; set; }


        /// <summary>
        /// Returns an empty string when the identifier is off. Otherwise the anti-theft flag
        /// chooses the red icon over the plain one.
        /// </summary>
        [BsonIgnore]
        public string LiveDriverImg
        {
            get
            {
                if (!iButtonEnabled)
                    return "";
                if (!IsAntiTheft)
                    return "/static/images/common/my-details.png";
                return "/static/images/common/my-details-red.png";
            }
        }

        [BsonIgnore]
        public string LiveDriverText
        {
            get
            {
                if (!iButtonEnabled)
                    return "";
                if (!IsAntiTheft)
                    return "Identificador de motorista habilitado";
                return "Identificador de motorista e antifurto habilitados";
            }
        }

        /// <summary>
        /// Collects a label for each active feature and sorts them alphabetically, so the display
        /// order is not the order of the checks. A device with all flags false still lists
        /// "Bloqueio" and "Sirene", giving "Bloqueio, Sirene", because both come from negative
        /// flags.
        /// </summary>
        [BsonIgnore]
        public string EnabledComponents
        {
            get
            {
                List<string> strInfo = new List<string>();
                if (TabletEnabled)
                {
                    strInfo.Add("Tablet: v" + TabletAppVersion.ToString());
                }
                if (!BlockerCommandDisabled)
                {
                    strInfo.Add("Bloqueio" + (DoBlockAutomatically ? " (Automático)" : string.Empty));
                }
                if (!BuzzerCommandDisabled)
                {
                    strInfo.Add("Sirene");
                }
                // The obsolete inputs are numbered one lower in the labels: Edn2 shows as "Entrada
                // 1", Edn3 as "Entrada 2" and Edn4 as "Entrada 3".
                if (Edn2SensorEnabled)
                {
                    strInfo.Add("Entrada 1: " + Edn2SensorName);
                }
                if (Edn3SensorEnabled)
                {
                    strInfo.Add("Entrada 2: " + Edn3SensorName);
                }
                if (Edn4SensorEnabled)
                {
                    strInfo.Add("Entrada 3: " + Edn4SensorName);
                }
                if (TemperatureSensorEnabled)
                {
                    strInfo.Add("Sensor de Temperatura");
                }
                if (RpmEnabled)
                {
                    strInfo.Add("Rpm");
                }
                if (OdometerEnabled)
                {
                    strInfo.Add("Odometro");
                }
                if (IsIdentificationActive)
                {
                    strInfo.Add("Identificador Motorista");
                }
                if (iButtonEnabled)
                {
                    // Prints DriverId_Product as stored. A null value leaves only the label text,
                    // because concatenation treats null as empty.
                    strInfo.Add("Configuração Identificador " + DriverId_Product);
                }
                if (CanEnabled)
                {
                    strInfo.Add("Telemetria");
                }
                if (MonitriipEnabled)
                {
                    strInfo.Add("Monitriip");
                }
                if (VideoEnabled)
                {
                    strInfo.Add("Vídeo");
                }

                return (string.Join(", ", strInfo.OrderBy(x => x)));
            }
        }

        [BsonIgnore]
        public string CurrentInstalledComponents { get; set; }

        [BsonIgnore]
        public string SubTypeFormatted { get { return SubType.GetDescription(); } }

        [BsonIgnoreIfNull]
        public string FleetPolicyId { get; set; }

        /// <summary>
        /// True when FleetPolicyId is neither null nor empty.
        /// </summary>
        [BsonIgnore]
        public bool HasFleetPolicy
        {
            get
            {
                return !string.IsNullOrEmpty(FleetPolicyId);
            }
        }

        [BsonIgnoreIfNull][System.ComponentModel.Description("In minutes")]
        public int? MaxTimeWithoutSignal { get; set; }

        [BsonIgnoreIfNull]
        public DateTime? LastSendAlertWhithoutSignal { get; set; }

        [BsonIgnoreIfNull]
        public int MaxIdlingTime { get; set; }
        [BsonIgnoreIfNull]
        public int MaxSpeedTolerance { get; set; }
        [BsonIgnoreIfNull]
        public int MaxSpeed { get; set; }
        [BsonIgnoreIfNull]
        public bool? OutputMaxSpeedDisable { get; set; }  
        [BsonIgnoreIfNull][System.ComponentModel.Description("In minutes")]
        public int? MaxTimeInUninterruptedDriving { get; set; }

        /// <summary>
        /// A list of per-day windows. Null or empty means every day is free in both period
        /// formatters, and ShouldBlockByPeriod never blocks.
        /// </summary>
        [BsonIgnoreIfNull]
        public List<Period> PeriodOfMovement { get; set; }

        [BsonIgnoreIfNull][Obsolete]
        public bool? InvertHourInPeriodOfMoviment { get; set; }

        [BsonIgnoreIfNull]
        public bool AvoidMovementOnHoliday { get; set; }

        [BsonIgnoreIfNull]
        public bool DoBlockAutomatically { get; set; } // Do block in Periods of movimenet

        [BsonIgnoreIfNull]
        public DeviceRoadSpeedSetting RoadSpeedSetting { get; set; }

        [BsonIgnoreIfNull]
        public bool EnableEngineOffAlertInWorkPeriod { get; set; }

        [BsonIgnoreIfNull]
        public int? FuelLevelMin { get; set; }
        [BsonIgnoreIfNull]
        public int? MaxFuelLevelDrop { get; set; }
        [BsonIgnoreIfNull]
        public int? AdBlueLevelMin { get; set; }
        [BsonIgnoreIfNull]
        public int? MaxRpmValue { get; set; }
        [BsonIgnoreIfNull]
        public int? NeutralRpm { get; set; }
        [BsonIgnoreIfNull]
        public int? NeutralSpeed { get; set; }
        [BsonIgnoreIfNull]
        public int? ToleranceToConsiderKickDown { get; set; }
        [BsonIgnoreIfNull]
        public int? ToleranceToTurnOffAfterStop { get; set; }
        [BsonIgnoreIfNull]
        public int? ToleranceToConsiderFuelSupply { get; set; }

        /// <summary>
        /// Builds HTML text with one line per entry, in list order, each ended by &lt;br&gt;. Days
        /// without an entry are not mentioned at all.
        /// </summary>
        [BsonIgnore]
        public string PeriodOfMovementFormatted
        {
            get
            {
                if (PeriodOfMovement == null || PeriodOfMovement.Count == 0)
                {
                    return "Liberado todos os dias.";
                }

                string formatted = string.Empty;
                foreach (var day in PeriodOfMovement)
                {
                    if (day.Enabled)
                    {
                        formatted += $"{day.DayName}: liberado das {day.Start} às {day.End} horas.";
                    }
                    else
                    {
                        formatted += $"{day.DayName}: nenhum horário liberado.";
                    }

                    formatted += "<br>";
                }

                return formatted;
            }
        }

        /// <summary>
        /// Looks up the localized name for today, taken from DateTimeUtil.Now, then describes only
        /// today's window. If the list has no entry for today, the result says no time is free,
        /// even though ShouldBlockByPeriod does not block in that case.
        /// </summary>
        [BsonIgnore]
        public string PeriodOfMovementDayFormatted
        {
            get
            {
                DateTime now = DateTimeUtil.Now;
                string day = string.Empty;

                switch (now.DayOfWeek)
                {
                    case DayOfWeek.Monday:
                        day = Resources.Generic.Site.Monday;
                        break;
                    case DayOfWeek.Tuesday:
                        day = Resources.Generic.Site.Tuesday;
                        break;
                    case DayOfWeek.Wednesday:
                        day = Resources.Generic.Site.Wednesday;
                        break;
                    case DayOfWeek.Thursday:
                        day = Resources.Generic.Site.Thursday;
                        break;
                    case DayOfWeek.Friday:
                        day = Resources.Generic.Site.Friday;
                        break;
                    case DayOfWeek.Saturday:
                        day = Resources.Generic.Site.Saturday;
                        break;
                    case DayOfWeek.Sunday:
                        day = Resources.Generic.Site.Sunday;
                        break;
                    default:
                        break;
                }

                if (PeriodOfMovement == null || PeriodOfMovement.Count == 0)
                {
                    return day + ": liberado o dia todo.";
                }

                // FirstOrDefault means that when two entries share a weekday, the first one wins.
                var periodOfMovement = PeriodOfMovement.FirstOrDefault(x => x.DayOfWeek == now.DayOfWeek);
                string automaticBlock = DoBlockAutomatically ? "(Bloqueio automático habilitado)" : string.Empty;
                
                if (periodOfMovement != null && periodOfMovement.Enabled)
                {
                    return $"{day}: liberado das {periodOfMovement.Start} às {periodOfMovement.End} horas. {automaticBlock}";
                }

                return day + ": nenhum horário liberado. " + automaticBlock;
            }
        }

        /// <summary>
        /// Returns if the device should be blocked because is not on the period of movement
        /// </summary>
        [BsonIgnore]
        public bool ShouldBlockByPeriod
        {
            get
            {
                // Blocking is off unless automatic blocking is on and at least one window exists.
                if (!DoBlockAutomatically || PeriodOfMovement == null || PeriodOfMovement.Count == 0)
                {
                    return false;
                }

                DateTime now = DateTimeUtil.Now;
                // A weekday with no entry is not blocked, unlike a disabled entry, which blocks
                // the whole day.
                var periodOfMovement = PeriodOfMovement.FirstOrDefault(x => x.DayOfWeek == now.DayOfWeek);
                if (periodOfMovement == null)
                {
                    return false;
                }

                // Holidays is runtime-only. While it is null no holiday is found, and a match is
                // made by comparing the holiday's local date with today's date.
                Holiday holiday = Holidays?.FirstOrDefault(x => x.LocalDate.Date == now.Date);
                if (holiday != null && AvoidMovementOnHoliday)
                {
                    return true;
                }

                // The allowed window is Start inclusive to End exclusive, in whole hours. With
                // Start 8 and End 18, a time of 17:59 is allowed but 18:00 is blocked. When Start
                // equals End, or the window wraps past midnight, such as 22 to 6, every hour is
                // blocked.
                return !periodOfMovement.Enabled || (now.Hour < periodOfMovement.Start || now.Hour >= periodOfMovement.End);
            }
        }

        [BsonIgnoreIfNull]
        public int MinSpeedRangeGreen { get; set; }
        [BsonIgnoreIfNull]
        public int MinSpeedRangeYellow { get; set; }
        [BsonIgnoreIfNull]
        public int MinSpeedRangeRed { get; set; }
        [BsonIgnoreIfNull]
        public int MinRpmRangeGreen { get; set; }
        [BsonIgnoreIfNull]
        public int MinRpmRangeYellow { get; set; }
        [BsonIgnoreIfNull]
        public int MinRpmRangeRed { get; set; }
        [BsonIgnoreIfNull]
        public int MaxRpmMovingValue { get; set; }
        [BsonIgnoreIfNull]
        public int MaxRpmStoppedValue { get; set; }
        [BsonIgnoreIfNull]
        public int TotalMaxSpeed { get; set; }
        [BsonIgnoreIfNull]
        public double? KmToleranceOutOfHours { get; set; }

        [BsonIgnoreIfNull]
        public DateTime? LastSendReset { get; set; }

        [BsonIgnoreIfNull]
        public EnumSensibility? AccelerometerSensitivity { get; set; }

        [BsonIgnoreIfNull]
        public int MaxSpeedSpecial { get; set; } // for Extreme Speed Alert

        [BsonIgnoreIfNull]
        public int RpmWorkingTime { get; set; }

        [BsonIgnoreIfNull][Obsolete]
        public DateTime? WorkingPeriodTime { get; set; }

        [BsonIgnoreIfNull]
        public CO2Emission CO2Emission { get; set; }

        [BsonIgnoreIfNull]
        public int IgnoreRpmAlertOnInput { get; set; }

        /// <summary>
        /// Only NONE, ONE and TWO are handled. Any other stored number throws, in the same way as
        /// StatusName.
        /// </summary>
        [BsonIgnore]
        public string IgnoreRpmAlertOnInputString
        {
            get
            {
                switch (IgnoreRpmAlertOnInput)
                {
                    case (int)EnumInput.NONE:
                        return Resources.Erp.Users.Edit.None;
                    case (int)EnumInput.ONE:
                        return Resources.Erp.Users.Edit.Input1;
                    case (int)EnumInput.TWO:
                        return Resources.Erp.Users.Edit.Input2;
                    default:
                        throw new Exception("EnumInput not found: " + IgnoreRpmAlertOnInput);
                }
            }
        }

        [BsonIgnoreIfNull]
        public bool ForceCanDisable { get; set; }

        [BsonIgnoreIfNull]
        public bool IsThereASerialCommandToBeSent { get; set; }

        [BsonIgnoreIfNull][Obsolete("Use Tickets Instead")]
        public List<DeviceHistory> History { get; set; }

        /// <summary>
        /// The sole input of HasExpired and IsNearToExpire. It is stored as UTC so that it compares
        /// directly with DateTimeUtil.UtcNow.
        /// </summary>
        [BsonIgnoreIfNull][Obsolete("Use Tickets Instead")]
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime? ReminderTime { get; set; }

        [BsonIgnoreIfNull]
        public DeviceConfig DeviceConfig { get; set; }

        [BsonIgnoreIfNull]
        public List<DeviceMapColors> DeviceMapColorsConfig { get; set; }

        [BsonIgnoreIfNull]
        public List<DeviceLicense> LicenseHistory { get; set; }

        [BsonIgnoreIfNull]
        public bool LicenseInActivationProcess { get; set; }

        [BsonIgnoreIfNull]
        public bool IsWithAnActiveLicense { get; set; }

        /// <summary>
        /// MemberwiseClone gives a shallow copy. Lists, dictionaries and sub-documents such as
        /// Drivers, PeriodOfMovement and Trip stay shared with the original, so changing them
        /// through the clone also changes the source.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone();
        }

        /// <summary>
        /// Embedded car-rental terms. The BsonRequired fields make a stored CarRental sub-document
        /// fail to load when any of them is absent.
        /// </summary>
        public class CarRentalData
        {
            [BsonRequired] [BsonDateTimeOptions(Kind = DateTimeKind.Utc)] public DateTime Start { get; set; }
            [BsonRequired] [BsonDateTimeOptions(Kind = DateTimeKind.Utc)] public DateTime End { get; set; }
            [BsonRequired] public double Value { get; set; }
            [BsonRequired] public double MaximumKm { get; set; }
            [BsonRequired] public double AdditionalKmCost { get; set; }
            [BsonIgnoreIfNull] public string ProviderId { get; set; }
            [BsonIgnoreIfNull] public string ProviderName { get; set; }
        }

        /// <summary>
        /// Embedded settings that are stored inside the device document, not in a separate
        /// collection.
        /// </summary>
        public class DebitIntegrationData
        {
            [BsonIgnoreIfNull]
            public bool Enabled { get; set; }

            [BsonIgnoreIfNull]
            public string OwnerDocumentNumber { set; get; }

            [BsonIgnoreIfNull]
            public string DebitTypeId { set; get; }

            [BsonIgnoreIfNull]
            public bool? AllFinesProcessed { set; get; }

            [BsonIgnoreIfNull]
            [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
            public DateTime? LastTimeVerified { get; set; }

            /// <summary>
            /// Converts LastTimeVerified with ToLocal and stays null while it is unset.
            /// </summary>
            [BsonIgnore]
            public DateTime? LocalLastTimeVerified
            {
                get
                {
                    if (LastTimeVerified == null) return null;
                    return LastTimeVerified.GetValueOrDefault().ToLocal();
                }
            }
        }

        /// <summary>
        /// A grouping container for results, keyed by group name and holding per-subtype and
        /// per-type lists. It carries no BSON attributes.
        /// </summary>
        public class DevicesByGroup
        {
            public string NomeGrupo { get; set; }
            public List<DevicesBySubtype> Subtipos { get; set; }
            public List<DevicesByVehicleType> Tipos { get; set; }
        }

        public class DevicesByVehicleType
        {
            public string Tipo { get; set; }
            public List<Device> Devices { get; set; }
        }

        /// <summary>
        /// SubType_Description is recomputed from the enum's description on every read.
        /// </summary>
        public class DevicesBySubtype
        {
            public EnumFipeSubType SubType { get; set; }
            public string SubType_Description { get { return SubType.GetDescription(); } }
            public List<Device> DevicesList { get; set; }
        }
    }
}
