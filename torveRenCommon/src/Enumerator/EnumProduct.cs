namespace _torveRen.Common.Enumerator
{
    /// <summary>
    /// Product ids across manufacturers, as the SMS and command-name callers write them; a model
    /// that a manufacturer's EnumProductId* enum holds takes its value from there (the Suntech ones
    /// by the command header or syntax the callers give them: ST4310U the "ST419" header, ST319 the
    /// "ST390" one, STV300UMTS the numeric frames of the ST4315 builder).
    /// </summary>
    public enum EnumProduct
    {
        ST410 = EnumProductIdSuntech.ST410,
        ST319 = EnumProductIdSuntech.ST390,
        ST4310U = EnumProductIdSuntech.ST419,
        STV300UMTS = EnumProductIdSuntech.ST4315,
        MXT141 = EnumProductIdMaxtrack.MXT141,
        IX419 = 419,
    }
}
