/*
 * Declares harvest and seed detail types that have no fields.
 */
namespace _torveRen.Common.Domain
{
    public class PrescriptionHarvest { }
    public class PrescriptionSeed { }
}
