namespace _torveRen.Common.Enumerator
{
    /// <summary>
    /// Soil reading types. The numbering skips 1: ALUMINUM is 0 and BORON is 2, so casting 1 gives
    /// an unnamed value. An unset field reads as ALUMINUM.
    /// </summary>
    public enum EnumSoilNutritionType
    {
        ALUMINUM            = 0,
        BORON               = 2,
        CALCIUM             = 3,
        MAGNESIUM           = 4,
        PH                  = 5, 
        PHOSPHORUS          = 6,
        PHOSPHORUS_MEHLICH  = 7,
        POTASSIUM           = 8
    }
}
