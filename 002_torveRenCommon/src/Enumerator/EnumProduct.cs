namespace _torveRen.Common.Enumerator
{
    /// <summary>
    /// Product ids across manufacturers, as the SMS and command-name callers write them; a model
    /// that a manufacturer's EnumProductId* enum holds takes its value from there.
    /// </summary>
    public enum EnumProduct
    {
        ST410 = EnumProductIdSuntech.ST410,
        ST319 = 319,
        ST4310U = 4310,
        STV300UMTS = 300,
        MXT141 = EnumProductIdMaxtrack.MXT141,
        IX419 = 419,
    }
}
