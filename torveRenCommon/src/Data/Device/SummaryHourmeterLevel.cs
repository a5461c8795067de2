namespace _torveRen.Common.Data.Device;

/// <summary>
/// A node of the hourmeter summary tree, linked to its parent by Id.
/// </summary>
public class SummaryHourmeterLevel
{
    public string Id { get; set; }
    public string Parent { get; set; }
    public string Name { get; set; }
    public double? Value { get; set; }
}
