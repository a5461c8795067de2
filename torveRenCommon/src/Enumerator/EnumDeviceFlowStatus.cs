/*
 * Device flow states 1 to 3; the default zero has no member.
 */
namespace _torveRen.Common.Enumerator
{
    public enum EnumDeviceFlowStatus
    {
        SUBMITTED = 1,
        IN_PROGRESS = 2,
        FINISHED = 3
    }
}
