/*
 * Campaign status codes; NONE is zero, the default, and AFTER_SALES is one.
 */
namespace _torveRen.Common.Enumerator;

public enum EnumCampaignStatus
{
    NONE = 0,
    AFTER_SALES = 1
}
