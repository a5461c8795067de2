namespace _torveRen.Common.Enumerator
{
    /// <summary>
    /// These strings are stored and compared as product identifiers, so changing a value breaks
    /// matching with records and devices already using it.
    /// </summary>
    public static class DriverIdProduct
    {
        public const string SGBras = "SGBras";
        public const string _TORVEREN = "TORVEREN";
        public const string _7Tronic = "7Tronic";
        public const string DriverApp = "DriverApp";
        /// <summary>
        /// The constant Effortech holds "Effortech_MXT" and Effortech_MXT holds "Effortech"; the
        /// names are crossed on purpose, so keep both values as they are.
        /// </summary>
        public const string Effortech = "Effortech_MXT";

        //Nome correto, mas como em produção já instalaram com o nome errado esse nome mudou para os dispositivos antigos.
        public const string Effortech_MXT = "Effortech";
        public const string SGBrasWiegand = "SGBrasW";
        public const string GS601 = "GS601";
        public const string GetScale = "GetScale";
        public const string Drexia = "Drexia";
    }
}
