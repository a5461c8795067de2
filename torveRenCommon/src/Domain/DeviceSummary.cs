/*
 * A lightweight view of a device with its identity, plate, vehicle description, axle count and
 * active flag. Only Name, Axes and Active are non-nullable.
 */
namespace _torveRen.Common.Domain;

public class DeviceSummary {
    public string? Id { get; set; }
    public string Name { get; set; }
    public string? Plate { get; set; }
    public string? Brand { get; set; }
    public string? Model { get; set; }
    public string? Color { get; set; }
    public string? Type { get; set; }
    public int Axes { get; set; }
    public bool Active { get; set; }
}
