/*
 * Sort direction: ascending, then descending.
 */
namespace _torveRen.Data.Framework.Criteria;

public enum EnumSortOrder
{
	ASC,
	DESC
}
