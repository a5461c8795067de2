/*
 * Declares the integer-valued enumerations the program shares: machine profiles, device makers and
 * per-maker product ids, maintenance and service orders, payments, leads, reports and similar
 * domains. Every member has an explicit number, so a member is identified by its integer rather
 * than its position. Reordering declarations therefore changes nothing, but renumbering changes
 * which member an existing integer maps to. The System.ComponentModel import supplies
 * DescriptionAttribute, which attaches Portuguese display text to many members for reflection to
 * read; members without it carry only their name. Three enums use byte instead of int as the
 * underlying type, and none hold methods or state.
 */
using System.ComponentModel;

namespace _torveRen.Common.Enumerator
{
    /// <summary>
    /// Members run from 20 to 48 without gaps and none is 0, so default(EnumGalileoProfile), an
    /// unassigned field, matches no name; Enum.IsDefined returns false for it, which is how such a
    /// value can be told apart from a real profile.
    /// </summary>
    public enum EnumGalileoProfile
    {
        KUHN_PULV_BOXER_H = 20,
        KUHN_PULV_FIGHTER = 21,
        KUHN_DISTR_ACCURA = 22,
        KUHN_PULV_STRONGER = 23,
        J1939_GENERAL_MACHINE = 24,
        KUHN_PULV_BOXER_M = 25,
        NH_HARVESTER_CR_6080 = 26,
        HERBICAT_TEEJET_854 = 27,
        PLOWER_J1939 = 28,
        JACTO_UNIPORT = 29,
        SOLANA_HARVESTER = 30,
        BALDAN_AVOLA = 31,
        JOHN_DEERE_CANE = 32,
        CASE_CANE = 33,
        JACTO_COLUMBIA_IMPLEMENT = 34,
        PLA_120_125J = 35,
        TATU_STAC = 36,
        TATU_PLT_DJ = 37,
        TATU_PLT_HY = 38,
        TATU_DIST_DCA = 39,
        FENDT_ROGATOR = 40,
        FENDT_IDEAL = 41,
        FENDT_VARIO = 42,
        JAN_PULV = 43,
        JAN_DIST = 44,
        TATU_CCI_TK = 45,
        GENERAL_SUBSOL = 46,
        AGNES_CANE = 47,
        BALDAN_AVOLA_3K = 48,
    }

    /// <summary>
    /// Numbering starts at 1, so the default value 0 is neither STATE nor TRACKING.
    /// </summary>
    public enum EnumGpsType
    {
        STATE = 1,
        TRACKING = 2
    }

    /// <summary>
    /// Each name is its number with a leading underscore, because an identifier cannot start with a
    /// digit, and each value equals that number of minutes. So
    /// (int)EnumIdleEngineToleranceInMinutes._15 yields 15 with no lookup. Only the listed steps
    /// are named: casting 7 gives a value of this type that Enum.IsDefined rejects.
    /// </summary>
    public enum EnumIdleEngineToleranceInMinutes
    {
        _0 = 0,
        _2 = 2,
        _3 = 3,
        _5 = 5,
        _10 = 10,
        _15 = 15,
        _20 = 20,
        _30 = 30,
        _40 = 40
    }

    public enum EnumIdlenessDirectionType
    {
        ALL = 0,
        ALLOWEDPERIOD = 1,
        OUTSIDE = 2,
    }

    /// <summary>
    /// Each value equals the count its name spells, with NONE as 0 and therefore the default.
    /// </summary>
    public enum EnumInput
    {
        NONE = 0,
        ONE = 1,
        TWO = 2,
        THREE = 3
    }

    /// <summary>
    /// Each member carries a Portuguese display label through DescriptionAttribute. Numbering
    /// starts at 1, so the default value 0 has neither a name nor a label.
    /// </summary>
    public enum EnumJimiEventSensitivityType
    {
        [Description("Olhos fechados")]
        CLOSED_EYES = 1,
        [Description("Ligação")]
        CALL = 2,
        [Description("Fumando")]
        SMOKING = 3,

    }
    public enum EnumJimiMessage
    {
        ALARM = 0,
        OFFLINE_INSTRUCTION = 1,
        RESOURCE_LIST = 2,
        FILE_LIST = 3,
        POSITION = 4,
        UPLOAD = 5
    }

    /// <summary>
    /// None is 3 rather than 0, so an unassigned value of this type is 0 and matches no member;
    /// None must be set explicitly.
    /// </summary>
    public enum EnumJourneyExtraHundredPreference
    {
        Holidays_Sundays = 1,
        Holidays = 2,
        None = 3,
    }

    /// <summary>
    /// The values are neither contiguous nor in declaration order. The first member is 44 and the
    /// next two are 40 and 41, so Enum.GetValues returns MON_SAT_WORKING_HOUR,
    /// MON_SAT_WORKING_HOUR_SPECIAL, MON_FRI_WORKING_HOUR, the reverse of how the first member is
    /// declared.
    /// </summary>
    public enum EnumJourneyType
    {
        MON_FRI_WORKING_HOUR = 44,
        MON_SAT_WORKING_HOUR = 40,
        MON_SAT_WORKING_HOUR_SPECIAL = 41
    }

    /// <summary>
    /// PT_BR is 0, so any unassigned language value reads as PT_BR.
    /// </summary>
    public enum EnumLanguage
    {
        [Description("Português")]
        PT_BR = 0,
        [Description("Russo")]
        RU_RU = 1
    }

    public enum EnumLastSentType
    {
        WELCOME_MESSAGE = 0,
        REPORT_REQUEST = 1,
        REPORT_SUBMISSION = 2,
        REPORT_FREQUENCY = 3,
        MAINTENANCE = 4,
        ERROR = 5,
        MENU = 6,
        SUCESS = 7,
        CHANGE_RECEIVE_MAINTENANCE = 8,
        CODE_WAS_SENT = 9,
        CHANGE_RECEIVE_ALERT = 10,
        ReportDisabled = 11
    }

    public enum EnumLeadStatus
    {
        CREATED = 0,
        OPENNED = 1,
        CONTACTED = 2,
        STAND_BY = 3,
        PROPOSAL_NOT_ACCEPTED = 4,
        CONVERTED = 5,
        DELETED = 6,
        IN_TEST = 7,
        COMPANY_WITHOUT_PROFILE = 8,
        PROPOSAL_SENT = 9,
        VISITED = 10,
    }

    public enum EnumLeadTimeImpressionType
    {
        COMPLETE = 0,
        ONLYMAP = 1,
        ONLYROUTE = 2,
    }

    public enum EnumLeadTimeStatus
    {
        SCHEDULED = 0,
        IN_PROGRESS = 1,
        FINISHED = 2,
    }

    /// <summary>
    /// Backed by byte, so only 0 to 255 fit. An int variable holding 257, cast to this type in an
    /// unchecked context, keeps only its low byte and becomes 1, which is ACTIVE.
    /// </summary>
    public enum EnumLicenseStatus : byte
    {
        INACTIVE = 0,
        ACTIVE = 1,
        EXPIRED = 2,
        IN_ACTIVATION = 3
    }

    public enum EnumLicenseType
    {
        ANNUAL = 0,
        MONTHLY = 1,
        TEST = 2,
        Active = 3
    }

    /// <summary>
    /// INDIFFERENT is 0 and is therefore what an unassigned value means.
    /// </summary>
    public enum EnumMacroActivity
    {
        INDIFFERENT = 0,
        STOPPED = 1,
        IN_MOTION = 2,
    }

    public enum EnumMacroFieldType
    {
        STRING = 0,
        NUMBER = 1,
        DATE = 2,
        HOUR = 3
    }

    public enum EnumMacroMeasure
    {
        NOT_WORKING = 0,
        IS_WORKING = 1
    }

    public enum EnumMaintenancePreventiveType
    {
        [Description("Quilômetros")]
        KM = 0,
        [Description("Data para aviso")]
        DATE = 1,
        [Description("Horímetro do Motor")]
        HOURMETER_ENGINE = 2,
        [Description("Horímetrp industrial")]
        HOURMETER_INDUSTRIAL = 3,
        /// <summary>
        /// This is the only member of the enum without a DescriptionAttribute, so a reflection
        /// lookup for it returns null instead of a label.
        /// </summary>
        RED_STOP_ALERT = 4
    }

    /// <summary>
    /// Declaration order is not numeric order: PENDING is 4, DELETED is 3, CANCELED is 5.
    /// Enum.GetValues sorts by value and yields OPENED, IN_PROGRESS, FINISHED, DELETED, PENDING,
    /// CANCELED, IN_ANALYSIS, REFUSED, OVERDUE. Code that lists statuses this way does not get the
    /// declared order.
    /// </summary>
    public enum EnumMaintenanceStatus
    {
        OPENED = 0,
        PENDING = 4,
        IN_PROGRESS = 1,
        FINISHED = 2,
        CANCELED = 5,
        DELETED = 3,
        IN_ANALYSIS = 6,
        REFUSED = 7,
        OVERDUE = 8
    }

    public enum EnumMaintenanceType
    {
        [Description("Preventiva")]
        PREVENTIVE = 0,
        [Description("Corretiva")]
        CORRECTIVE = 1,
    }

    public enum EnumMaintenanceValueType
    {
        INCREMENT = 0,
        EXACT_VALUE = 1,
    }

    /// <summary>
    /// NONE is -1 and nothing is 0, so default(EnumManufacturer) is an unnamed 0 rather than NONE.
    /// Enum.GetValues sorts by the unsigned bit pattern, so NONE, whose pattern is all ones, comes
    /// last, after Queclink.
    /// </summary>
    public enum EnumManufacturer
    {
        NONE = -1,
        QUANTA = 1,
        SONABYTE = 2,
        TELTONIKA = 3,
        MAXTRACK = 4,
        SUNTECH = 5,
        GLOBALSTAR = 6,
        BELBEVIK = 7,
        RST = 8,
        MAXPB = 9,
        NEW_TEC = 10,
        V_MAIS = 11,
        XIRGO = 12,
        _TORVEREN = 13,
        GALILEO = 14,
        JIMI = 15,
        INTEGRATION = 16,
        X3TECH = 17,
        ZF = 18,
        Omnicomm = 19,
        // Makers the data layer leaves out of some device lists.
        Sascar = 20,
        VHO = 21,
        CorPower = 22,
        TechProtect = 23,
        IAG = 24,
        TecLuxe = 25,
        Skypatrol = 26,
        // Maker of the video devices whose event files DeviceEventLogProxy.GetByFile looks up.
        Positron = 27,
        Queclink = 28,
    }

    public enum EnumMessageStatus
    {
        UNREAD = 0,
        READ = 1
    }

    /// <summary>
    /// This DescriptionAttribute sits on the enum type itself, not on a member, so a lookup on
    /// PROPOSTA_COMERCIAL finds no label. The only member is 1, so the default 0 is unnamed.
    /// </summary>
    [Description("Refers to MessageType domain")]
    public enum EnumMessageSystemType
    {
        PROPOSTA_COMERCIAL = 1,
    }

    /// <summary>
    /// As with the type above, the description belongs to the type. Here DEVICES is 0 and so is the
    /// default.
    /// </summary>
    [Description("Refers to Message domain")]
    public enum EnumMessageType
    {
        DEVICES = 0,
        SMS = 1,
    }

    public enum EnumModelScheduleReport
    {
        GENERAL_STATISTIC = 0,
    }

    /// <summary>
    /// COME_BACK is 0, so an unassigned sense reads as COME_BACK.
    /// </summary>
    public enum EnumMonitriipCodeLineSense
    {
        COME_BACK = 0,
        GOING = 1,
    }

    public enum EnumMonitriipDoorSituation
    {
        CLOSED = 0,
        OPENED = 1,
    }

    public enum EnumMonitriipEngineSituation
    {
        OFF = 0,
        ON = 1,
    }

    /// <summary>
    /// END is 0 and START is 1, matching the first two members of EnumMonitriipTripRegistryType
    /// numerically. Comparing the two types still needs a cast through int.
    /// </summary>
    public enum EnumMonitriipEventType
    {
        END = 0,
        START = 1,
    }

    public enum EnumMonitriipStopReasonCode
    {
        SCHEDULED_STOP = 0,
        SOLICITATION_PASSENGER = 1,
        SOLICITATION_DRIVER = 2,
        SOLICITATION_EXTERNAL = 3,
        SOLICITATION_FISCAL = 4,
        ACCIDENT_VIA = 5,
        ACCIDENT_VEHICLE = 6,
        ACCIDENT_PASSENGER = 7,
        DEFECT_VEHICLE = 8,
        EXCHANGE_VEHICLE = 9,
        OTHER = 10
    }

    /// <summary>
    /// The first two values repeat EnumMonitriipEventType; the transhipment variants extend the
    /// range with 2 and 3.
    /// </summary>
    public enum EnumMonitriipTripRegistryType
    {
        END = 0,
        START = 1,
        END_TRANSHIPMENT = 2,
        START_TRANSHIPMENT = 3,
    }

    public enum EnumMonitriipTripType
    {
        CHARTERED = 0,
        REGULAR = 1,
    }

    public enum EnumMonitriipType
    {
        LOCATION = 0,
        DRIVER = 1,
        STOP = 2,
        TRIP = 3,
    }

    public enum EnumNetwork
    {
        GPRS = 0,
        WIFI = 1
    }

    public enum EnumOriginType
    {
        NONE = 0,
        GOOGLE = 1,
        CLIENT_INDICATION = 2,
        RADIO = 3,
        TELEVISION = 4,
        BANNER = 5,
        OUTDOOR = 6,
        FOLDER = 7,
        FLYER = 8,
        EMPLOYER_INDICATION = 9,
        FRIEND_INDICATION = 10,
        PROSPECTING = 11,
    }

    public enum EnumOsDeviceCheckListItem
    {
        ALARM_VEHICLE = 0,
        AIR_CONDITIONINIG = 1,
        HORN = 2,
        HEADLIGHTS = 3,
        PANEL_INDICATORS = 4,
        FRONT_LIGHTS = 5,
        BACK_LIGHTS = 6,
        WINDSHIELD_WIPER = 7,
        BREAK_LIGHT = 8,
        TAILLIGHT = 9,
        START_ENGINE = 10,
        SOUND = 11,
        ELETRIC_GLASS = 12,
        TACHOGRAPH = 13,
        PANEL = 14
    }

    public enum EnumOsDeviceCheckListItemStatus
    {
        OK = 0,
        NF = 1,
        NC = 2,
    }

    public enum EnumOsDeviceStatus
    {
        WAITING = 0,
        OPEN = 1,
        CLOSE = 2
    }

    public enum EnumOsProblem
    {
        OUR = 0,
        THIRD = 1,
    }

    /// <summary>
    /// CANCELED is 99, leaving 6 to 98 unnamed, so statuses can be added there without moving it;
    /// casting any integer in that gap yields an undefined value.
    /// </summary>
    public enum EnumOsStatus
    {
        OPEN = 0,
        IN_PROGRESS = 1,
        WAITING = 2,
        SUPORT_REVIEW = 3,
        FINANCIAL_REVIEW = 4,
        FINISH = 5,
        CANCELED = 99
    }

    public enum EnumOsType
    {
        INSTALLATION = 0,
        UNINSTALLATION = 1,
        MAINTENANCE = 2,
        REINSTALLATION = 3,
    }

    public enum EnumPartnerAuthenticationException
    {
        USER_NOT_FOUND = 406,
        INCORRET_PASSWORD = 401
    }

    /// <summary>
    /// The labels are not always the member names: TICKET_LOG is labeled TICKETLOG, SEM_PARAR is
    /// labeled SEM PARAR, and BROBOT_FINES has a Portuguese phrase. Enum.Parse matches names only,
    /// so Enum.Parse on "TICKETLOG" throws ArgumentException, and a label has to be matched against
    /// DescriptionAttribute instead.
    /// </summary>
    public enum EnumPartnerIntegration
    {
        [Description("TRUCKPAG")]
        TRUCKPAG = 0,

        [Description("TICKETLOG")]
        TICKET_LOG = 1,

        [Description("CTF")]
        CTF = 2,

        [Description("SOFTLOG")]
        SOFTLOG = 3,

        [Description("MAXIFROTA")]
        MAXIFROTA = 4,

        [Description("VALECARD")]
        VALECARD = 5,

        [Description("ALELO")]
        ALELO = 6,

        [Description("ONFLY")]
        ONFLY = 7,

        [Description("BROBOT")]
        BROBOT = 8,

        [Description("GASOLA")]
        GASOLA = 9,

        [Description("SASCAR")]
        SASCAR = 10,

        [Description("TRUCKPAGBANK")]
        TRUCKPAGBANK = 11,

        [Description("REDEFROTA")]
        REDEFROTA = 12,

        [Description("VELOE")]
        VELOE = 13,

        [Description("INTEGRAÇÃO DE MULTAS")]
        BROBOT_FINES = 14,

        [Description("MONACO")]
        MONACO = 15,

        [Description("SEM PARAR")]
        SEM_PARAR = 16,
    }

    public enum EnumPassbookStatus
    {
        ENDURANCE = 0,
        READY = 1,
        FINISHED = 2,
        DELETED = 3
    }

    public enum EnumPaymentMode
    {
        KuhnTransfer = 0,
        Ticket = 1,
        Tef = 2
    }

    public enum EnumPaymentOrderStatus
    {
        [Description("Aberto")]
        OPENED = 0,
        [Description("Serviço Validado")]
        SERVICE_VALIDATED = 1,
        [Description("Pago")]
        PAID = 2,
        [Description("Equipamento Validado")]
        DEVICE_VALIDATED = 3,
        [Description("Nota fiscal recebida")]
        INVOICE_RECEIVED = 4,
        [Description("Aguardando pagamento")]
        AWAITING_PAYMENT = 5
    }

    /// <summary>
    /// Numbering starts at 1, so the default 0 is not a payment status.
    /// </summary>
    public enum EnumPaymentStatus
    {
        SUBMITTED = 1,
        ACCEPTED = 2,
        CANCELLED = 3
    }

    public enum EnumPeriodOfJourney
    {
        Morning = 0,
        Afternoon = 1,
        Night = 2,
        Midnight = 3
    }

    /// <summary>
    /// PLAN2 is 0 and PLAN1 is 1, so the default value is PLAN2. Sorting by value gives PLAN2,
    /// PLAN1, PLAN3, PLAN4, PLAN5, PLAN6, not the order the name digits suggest.
    /// </summary>
    public enum EnumPlan
    {
        PLAN2 = 0,
        PLAN1 = 1,
        PLAN3 = 2,
        PLAN4 = 3,
        PLAN5 = 4,
        PLAN6 = 5
    }

    public enum EnumPlanStatus
    {
        [Description("Ativo")]
        ACTIVE = 0,
        [Description("Cancelado")]
        CANCELLED = 1,
        [Description("Finalizado")]
        FINISHED = 2
    }


    public enum EnumPointStatus
    {
        NONE = 0,
        INSIDE = 1,
        OUTSIDE = 2,
    }

    /// <summary>
    /// Backed by byte like EnumLicenseStatus. STOPPED is 0 and is the default.
    /// </summary>
    public enum EnumPositionStatus : byte
    {
        STOPPED = 0,
        DISPLACEMENT = 1,
        OPERATION = 2,
        MANEUVER = 3,
        STOPPED_OFF = 4,
        SYRUP_SUPPLY = 5,
        WAITING = 6,
    }

    public enum EnumPrescriptionStatus
    {
        OPEN = 0,
        CLOSED = 1,
        CANCELED = 2,
    }

    public enum EnumPrescriptionType
    {
        SPRAY = 0,
        SEED = 1,
        HARVEST = 2,
        PREPARE = 3,
    }

    /// <summary>
    /// Numeric order runs opposite to the names: HIGH is 0 and LOW is 2. An ascending sort by value
    /// therefore puts HIGH first, and the default value is HIGH.
    /// </summary>
    public enum EnumPriorityQueue
    {
        HIGH = 0,
        MEDIUM = 1,
        LOW = 2
    }

    /// <summary>
    /// Numbering starts at 1, so the default 0 is no privilege and has no label. The members run
    /// contiguously to AI_MAP_VIEW at 9.
    /// </summary>
    public enum EnumPrivilege
    {
        [Description("Administrador")]
        ADMINISTRATOR = 1,
        [Description("Funcionário")]
        EMPLOYEE = 2,
        [Description("Usuário")]
        USER = 3,
        [Description("Sub Usuário")]
        SUB_USER = 4,
        [Description("Instalador")]
        INSTALLER = 5,
        [Description("Fornecedor")]
        PROVIDER = 6,
        [Description("Fabricante")]
        MANUFACTURER = 7,
        [Description("Revendedor")]
        DEALER = 8,
        [Description("Mapa IA")]
        AI_MAP_VIEW = 9
    }

    public enum EnumProductCategory
    {
        ACARICIDES = 0,
        ADJUVANTS = 1,
        FERTILIZERS = 2,
        FUNGICIDES = 3,
        HERBICIDES = 4,
        INOCULANTS = 5,
        INSECTICIDES = 6,
        OTHERS = 7,
    }

    public enum EnumProductDriverId
    {
        NONE = 0,
        _TORVEREN = 1,
        /// <summary>
        /// The leading underscore lets a name begin with what would otherwise be a digit.
        /// </summary>
        _7TRONIC = 2,
        GETSCALE = 3,
        SGBRAS = 4,
    }

    public enum EnumProductId3Sat
    {
        LOG_APP = 1,
    }

    public enum EnumProductIdBelbeVik
    {
        TRACER = 1,
        BlueBox_3g_ble = 2
    }

    /// <summary>
    /// Product-id enums reuse integers across types. 160 here names a Galileosky model, while in
    /// EnumProductIdMaxtrack it names MXT100. A bare product id has no meaning until it is known
    /// which of these enums it is cast to.
    /// </summary>
    public enum EnumProductIdGalileoSky
    {
        Galileosky_7x_LTE_Hub_Ext_4G_3G_2G_WiFi_BLE = 160,
        Galileosky_Global_LTE_Hub_Ext_4G_3G_2G_WiFi_BLE = 161,
        GalileoSky = 162,
    }

    public enum EnumProductIdGlobalStar
    {
        SPOT_TRACE = 1
    }

    public enum EnumProductIdIntegration
    {
        SASCAR = 1
    }

    public enum EnumProductIdJimi
    {
        JC450 = 1,
        JC400 = 2,
        JC400AD = 3,
        // Video models with two channels (DeviceProxy.UpdateVideoChannels).
        VS_245 = 4,
        VS_2410 = 5,
        Nano = 6
    }

    /// <summary>
    /// NONE is 0 and the default. Members are not declared in numeric order: MAXIO and FINDER (1
    /// and 2) come after the 160s, so Enum.GetValues starts NONE, MAXIO, FINDER, A40A.
    /// </summary>
    public enum EnumProductIdMaxtrack
    {
        NONE = 0,
        MXT100 = 160,
        MXT101 = 161,
        MXT140 = 166,
        MXT141 = 167,
        MXT142 = 172,
        MXT150 = 162,
        MXT151 = 163,
        MTC550_STANDARD = 45,
        MAXIO = 1,
        FINDER = 2,
        A40A = 10,
        A40B = 11,
        A40L = 12,
        A40R = 13,
        A40X = 14,
        A40Z = 15,
        MXT130 = 20,
        MXT131 = 21,
        MXT132 = 22,
        MXT133 = 23,
        MXT130GW = 24,
        MXT130F = 25,
        MXT160 = 30,
        MXT161 = 31,
        MXT162 = 32,
        MXT180 = 40,
        MXT184 = 41,
        MXT188 = 42,
        MXT189 = 43,
        MXT_LLG = 44,
        MXT_BAITG = 45,
        MXT_RFG_DUAL = 46,
        MXT_LL = 47,
        MXT_BAIT = 48,
        MXT_RFG_DUAL_WIFI = 49,
        WT180 = 50,
        WT184 = 51,
        MTC800 = 56,
        LITE = 57,
        PLUS = 58,
        MAX = 59,
        LITE_PRO = 60,
    }

    public enum EnumProductIdNewTec
    {
        VL6 = 1
    }

    public enum EnumProductIdQuanta
    {
        TETROS_PLUS = 22,
        TETROS_MOTO = 31,
        TETROS_MIDI = 41,
        TETROS_MAXI = 42,
        /// <summary>
        /// TETROS_AUTO is 1135, far above the other members, which lie between 22 and 42.
        /// </summary>
        TETROS_AUTO = 1135
    }

    public enum EnumProductIdRst
    {
        RST_VT_EVO = 1,
        RST_ABS = 2,
        RST_VT = 3,
        RST_DTMF = 4,
        RST_VT_PLUS = 5,
        RST_VTV2 = 6,
        RST_LCV2 = 7,
        RST_MINI = 8,
        RST_CARGA = 9,
        RST_MINIV2 = 10,
        RST_MOVEL = 11,
        RST_MINI_LC = 12,
    }

    public enum EnumProductIdSonabyte
    {
        ARN_G24 = 1,
        CONTINENTAL_LIGHT_DUALBAND = 2,
        RST_VT = 3,
        CONTINENTAL_LIGHT_QUADBAND = 4,
        LOW_COST = 5,
        ARM_MC39I = 6
    }

    /// <summary>
    /// Declaration order is not numeric: ST340_RB_N is 17 and sits between 2 and 3. Enum.GetValues
    /// yields ST300_RI, ST340, ST340_H, ST300_H, ST350, ST480, ST340_RB_N, ST390, and so on up to
    /// ST940 at 999.
    /// </summary>
    public enum EnumProductIdSuntech
    {
        ST300_RI = 1,
        ST340 = 2,
        ST340_RB_N = 17,
        ST340_H = 3,
        ST300_H = 4,
        ST350 = 5,
        ST390 = 18,
        ST480 = 6,
        ST310_U = 40,
        ST340_U = 44,
        ST940 = 999,
        ST419 = 41,
        ST410 = 431,
        ST4315 = 84,
        ST4215 = 191,
        Trasmiter_OTA = 85,
    }

    /// <summary>
    /// GS11 is 0 and therefore the default. FMM_650 is 651 while FMC_650 is 650, so by value
    /// FMC_650 sorts first although it is declared second.
    /// </summary>
    public enum EnumProductIdTeltonika
    {
        GS11 = 0,
        FMB_001 = 1,
        FMB_010 = 10,
        FMB_003 = 3,
        FMC_003 = 31,
        FMB_920 = 920,
        FMC_920 = 921,
        FMB_130 = 130,
        TFT_100 = 100,
        FMM_130 = 131,
        FMC_130 = 132,
        FMC_150 = 150,
        TAT_141 = 141,
        TAT_140 = 140,
        FMC_125 = 125,
        FMM_650 = 651,
        FMC_650 = 650,
    }

    public enum EnumProductIdVMais
    {
        V_MAIS = 1,
    }

    public enum EnumProductIdX3Tech
    {
        NT_40_CAT_1 = 1,
        XT_40_CAT_1 = 2,
        XT_40_OBDII_CAT_1 = 3,
    }

    /// <summary>
    /// The values come in hexadecimal blocks: StCAN takes 0x55 to 0x59, XtCAN 0x64 to 0x68 and
    /// Tacho 0x73 to 0x77, each with the same five suffixes in the same order. Unknown is declared
    /// first but is the largest value. No member is 0, so the default is unnamed and is not
    /// Unknown.
    /// </summary>
    public enum EnumProductIdXirgo
    {
        Unknown = 0xFF,
        StCAN_2G = 0x55,
        StCAN_3G = 0x56,
        StCAN_2G_32Mb = 0x57,
        StCAN_CatM1 = 0x58,
        StCAN_Cat1 = 0x59,
        XtCAN_2G = 0x64,
        XtCAN_3G = 0x65,
        XtCAN_2G_32Mb = 0x66,
        XtCAN_CatM1 = 0x67,
        XtCAN_Cat1 = 0x68,
        Tacho_2G = 0x73,
        Tacho_3G = 0x74,
        Tacho_2G_32Mb = 0x75,
        Tacho_CatM1 = 0x76,
        Tacho_Cat1 = 0x77,
        XtCAN_XG3742M05 = 0x78,
        TTU7000PlusGlobal_BLE = 0x79
    }

    /// <summary>
    /// Backed by byte; NONE is 0 and the default.
    /// </summary>
    public enum EnumProductOptional : byte
    {
        NONE = 0,
        LORA = 1,
        RAIN_SENSOR = 2,
    }

    public enum EnumProductOrderProvider
    {
        ESEYE = 0,
        ARQIA = 1,
        CLARO = 2,
    }

    /// <summary>
    /// REVIEW is -1, so the default value is SEPARATE_PRODUCT (0), not REVIEW. Enum.GetValues
    /// orders by unsigned bit pattern and lists REVIEW last, after IN_TRANSIT.
    /// </summary>
    public enum EnumProductOrderStatus
    {
        REVIEW = -1,
        SEPARATE_PRODUCT = 0,
        CONFIGURE_PRODUCT = 1,
        TEST_PRODUCT = 2,
        PACKING_PRODUCT = 3,
        ISSUE_INVOICE = 4,
        SHIP_PRODUCT = 5,
        FINISHED = 6,
        IN_TRANSIT = 7,
    }

    public enum EnumProductType
    {
        /// <summary>
        /// NONE is 0, so an unassigned product type reads as NONE with the label Nenhum.
        /// </summary>
        [Description("Nenhum")]
        NONE = 0,

        [Description("Equipamento principal")]
        MAIN = 1,

        [Description("Outro")]
        OTHER = 2,

        [Description("Leitor RFID")]
        RFID_READER = 3,

        [Description("Cartão RFID")]
        RFID_CARD = 4,

        [Description("Chicote")]
        WIRING = 5,

        [Description("Câmera")]
        CAMERA = 6,

        [Description("Relê")]
        RELAY = 7,

        [Description("Sensor de Temperatura")]
        TEMPERATURE_SENSOR = 8,

        [Description("Buzzer")]
        BUZZER = 9,

        [Description("Sensor Genérico")]
        GENERIC_SENSOR = 10,

        [Description("SimCard")]
        SIMCARD = 11
    }

    public enum EnumProposalStatus
    {
        SUBMITTED = 0,
        DEAL = 1,
        NO_DEAL = 2
    }

    public enum EnumProtocol
    {
        TCP = 0,
        UDP = 1
    }

    public enum EnumRecipient
    {
        EMAIL = 0,
        MOBILE = 1
    }

    public enum EnumReplyMenuType
    {
        CHANGE_FREQUENCY = 0,
        ACCESS_WEB = 1,
        ACCESS_MOBILE = 2,
        MACHINE_INFORMATION = 3,
        SUPPORT_ASSISTANCE = 4
    }

    public enum EnumReportExportType
    {
        PDF = 0,
        EXCEL = 1,
        TXT = 2
    }

    public enum EnumReportPeriodicity
    {
        [Description("Diário")]
        DAILY = 0,
        [Description("Semanal")]
        WEEKLY = 1,
        [Description("Mensal")]
        MONTHLY = 2
    }

    /// <summary>
    /// Values run contiguously from 0 to 18. The labels differ from the names, for instance DEVICE
    /// is labeled Sumário, so a label cannot be turned back into a member with Enum.Parse.
    /// </summary>
    public enum EnumReportType
    {
        [Description("Sumário")]
        DEVICE = 0,
        [Description("Motoristas")]
        DRIVER = 1,
        [Description("Áreas de Controle")]
        AREA = 2,
        [Description("Usuários")]
        USER = 3,
        [Description("Despesas")]
        EXPENSE = 4,
        [Description("Histórico detalhado por veículos")]
        DETAIL_HISTORY = 5,
        [Description("Localização Atual")]
        CURRENT_LOCATION = 6,
        [Description("Acesso dos usuários")]
        USER_ACCESS = 7,
        [Description("Tempo nas áreas cadastradas")]
        TIME_IN_REGISTERED_AREAS = 8,
        [Description("Ociosidade das áreas")]
        IDLE_AREAS = 9,
        [Description("Velocidade por via")]
        ROAD_SPEED = 10,
        [Description("Operacional por veículo")]
        OPERATIONAL_BY_DEVICE = 11,
        [Description("Diário de bordo")]
        DEVICE_UTILIZATION = 12,
        [Description("Eventos")]
        EVENTS = 13,
        [Description("Direção")]
        DIRECTION = 14,
        [Description("Histórico detalhado por veículos (KML)")]
        DETAIL_HISTORY_KML = 15,
        [Description("Informações dos LeadTimes em progresso")]
        LEAD_TIME_INFORMATION = 16,
        [Description("Veículos sem sinal")]
        DEVICES_WITHOUT_SIGNAL = 17,
        [Description("Histórico de utilização")]
        DEVICE_UTILIZATION_HISTORY = 18
    }

    public enum EnumRevenueNetValueCalculationType
    {
        [Description("Frete")]
        FREIGHT = 0,
        [Description("Dia")]
        DAY = 1,
        [Description("Km")]
        KM = 2,
        [Description("Distribuição")]
        DISTRIBUTION = 3,
        [Description("Volume")]
        VOLUME = 4
    }

    public enum EnumRfidFrequency
    {
        [Description("125 khz")]
        _125_KHZ = 0,
        [Description("13.56 mhz")]
        _1346_MHZ = 1
    }

    public enum EnumRfidProtocol
    {
        NORMAL = 0,
        WEIGAND = 1
    }

    public enum EnumRfidTrigger
    {
        BUZZER = 0,
        BLOCKER = 1
    }

    /// <summary>
    /// Numbering starts at 1, so the default 0 is not UNDEFINED_ROAD, which is 4.
    /// </summary>
    public enum EnumRoadType
    {
        FAST_ROAD = 1,
        UNPAVED_ROAD = 2,
        URBAN_ROAD = 3,
        UNDEFINED_ROAD = 4
    }

    public enum EnumSearchType
    {
        USER = 0,
        DEVICE = 1,
        BILL = 2,
        PAYMENT = 3,
        SUB_USER = 4,
        DEVICE_SERIAL = 5,
        SERVICE_ORDER = 6,
        Lead = 7,
    }

    public enum EnumSendCommandGS601
    {
        ALL = 0,
        OUTPUTOFF = 1,
        OUTPUTON = 2,
        RESET = 3,
    }

    /// <summary>
    /// Output commands come in high and low pairs: output n high is 2n+3 and low is 2n+4, so
    /// OUTPUT2_HIGH is 7 and OUTPUT2_LOW is 8. RESET is 1, so the default 0 is no command.
    /// </summary>
    public enum EnumSendCommandsForTheDevice
    {
        RESET = 1,
        UNLOCK = 2,
        PERIOD_OF_MOVEMENT = 3,
        TRANSPARENT_SMS = 4,
        OUTPUT1_HIGH = 5,
        OUTPUT1_LOW = 6,
        OUTPUT2_HIGH = 7,
        OUTPUT2_LOW = 8,
        OUTPUT3_HIGH = 9,
        OUTPUT3_LOW = 10,
        ACC_RESET = 11
    }

    /// <summary>
    /// Starts at 1, so the default 0 has no sensitivity level or label.
    /// </summary>
    public enum EnumSensibility
    {
        [Description("Mínimo")]
        MINIMUM = 1,
        [Description("Médio")]
        MEDIUM = 2,
        [Description("Alto")]
        HIGH = 3
    }

    public enum EnumSensorType
    {
        /// <summary>
        /// EDN2 and EDN3 have no DescriptionAttribute, unlike every later member, so a label lookup
        /// for them returns null.
        /// </summary>
        EDN2 = 0,
        EDN3 = 1,
        [Description("Temperatura")]
        TEMPERATURE = 2,
        [Description("Rosca")]
        SCREW = 3,
        [Description("Tomada de força")]
        PTO = 4,
        [Description("Botão de pânico")]
        PANIC = 5,
        [Description("Ultrassônico")]
        ULTRASONIC = 6,
        [Description("Porta")]
        DOOR = 7,
        [Description("TPMS")]
        TPMS = 8,
    }

    public enum EnumServiceOrderFinishWarningsReasons
    {
        /// <summary>
        /// Each label is a complete sentence naming the warning raised when a service order is
        /// finished in that condition.
        /// </summary>
        [Description("Finalizou OS com dispositivo sem sinal.")]
        WITHOUT_SIGNAL = 0,

        [Description("Finalizou OS com operadora diferente do rastreador.")]
        INCORRECT_PROVIDER = 1,

        [Description("Finalizou OS com identificador de motorista configurado erroneamente.")]
        INCORRECT_CONFIG_OF_IDENTIFIER = 2,

        [Description("Finalizou OS sem testar identificador no intervalo de dias definido.")]
        DIDNT_TEST_IDENTIFIER = 3,

        [Description("Finalizou OS com MAXIO não configurado.")]
        INCORRECT_CONFIG_OF_MAXIO = 4
    }

    /// <summary>
    /// Numbering skips 8: CANBUS_READER is 7 and SENSOR_TEMP is 9. Casting 8 gives a value with no
    /// name and no label.
    /// </summary>
    public enum EnumServiceOrderMaintenanceReason
    {
        [Description("Rastreador com GPS Travado")]
        GPS = 0,

        [Description("Rastreador sem sinal")]
        SIMCARD = 1,

        [Description("Problema no bloqueio")]
        BLOCKER = 2,

        [Description("Problema na Identificação via RFID")]
        RFID = 3,

        [Description("Problema na Identificação via DriverApp")]
        DRIVER_APP = 4,

        [Description("Falha na alimentação")]
        BAD_CONTACT = 5,

        [Description("Serviço de instalação")]
        SERVICE_INSTALLATION = 6,

        [Description("Problema telemetria CAN")]
        CANBUS_READER = 7,

        [Description("Problema no Sensor de Temperatura")]
        SENSOR_TEMP = 9,

        [Description("Problema no Sensor de Ar")]
        SENSOR_PTO = 10,

        [Description("Problema no Sensor de porta baú")]
        SENSOR_DOOR = 11,

        [Description("Solicitação do cliente")]
        REQUEST_CLIENT = 12,

        [Description("Problema no veiculo do cliente")]
        VEHICLE_CLIENT = 13,

        [Description("Equipamento sem configuração")]
        DEVICE_CONFIGURATION = 14,

        [Description("Solução errada")]
        WRONG_SOLUTION = 15,

        [Description("Erro Comercial")]
        SALES_ERROR = 16,

        [Description("Violação da instalação")]
        VIOLATION = 17,

        [Description("Mal uso do cliente")]
        CLIENT_ERROR = 18,

        [Description("Instabilidade no sistema")]
        SYSTEM = 19,

        [Description("Instabilidade na operadora")]
        CARRIER = 20,
    }

    public enum EnumServiceOrderReportFilter
    {
        EXPECTED_START_TIME = 0,
        START_TIME = 1,
        END_TIME = 2,
        CREATION_TIME = 3
    }
}
