/*
 * Crop kinds with explicit values 0 to 14. CORN is zero, so default(EnumCropType) reads as corn,
 * and a new crop needs 15 or higher to stay distinct.
 */
namespace _torveRen.Common.Enumerator
{
    public enum EnumCropType
    {
        CORN = 0,
        SOY = 1,
        WHEAT = 2,
        SUGAR_CANE = 3,
        BEAN = 4,
        SEED_CORN = 5,
        SEED_SOYBEAN = 6,
        SEED_BEAN = 7,
        COTTON = 8,
        BLACK_OATS = 9,
        WHITE_OATS = 10,
        BRACHIARIA = 11,
        CROTALARIA = 12,
        WATERMELON = 13,
        SORGHUM = 14
    }
}
