namespace _torveRen.Common.Enumerator
{
    /// <summary>
    /// Profile codes for named machines and implements, numbered 20 to 39 with no gaps. No member
    /// is 0, so an unset field matches none of them. The numbers must stay fixed for any stored
    /// profile to keep its meaning.
    /// </summary>
    public enum EnumXirgoProfile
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
        TATU_DIST_DCA = 39
    }
}
