namespace _torveRen.Common.Data.Device;

/// <summary>
/// A product line of a proposal (Proposal.Products); no member of it is read yet.
/// </summary>
public class DeviceProposalData
{
}
