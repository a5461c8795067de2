namespace _torveRen.Data.Framework.Criteria;

/// <summary>
/// One page of a result: PageIndex is one-based, so page 3 of 20 skips 40 records.
/// </summary>
public class Paging
{
    public Paging(int pageIndex, int pageSize)
    {
        PageIndex = pageIndex;
        PageSize = pageSize;
    }

    public int PageIndex { get; set; }
    public int PageSize { get; set; }
}
