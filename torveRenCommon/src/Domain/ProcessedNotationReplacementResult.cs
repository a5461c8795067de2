/*
 * Describes the outcome of a notation replacement as an immutable object holding a status, a
 * candidate count and the maximum allowed count.
 */
namespace _torveRen.Common.Domain;

public enum ProcessedNotationReplacementStatus
{
    NothingToReplace = 0,

    Replaced = 1,

    SafetyLimitExceeded = 2
}

public sealed class ProcessedNotationReplacementResult
{
    public ProcessedNotationReplacementStatus Status { get; }
    public int CandidateCount { get; }
    public int MaximumAllowed { get; }

    /// <summary>
    /// Each property is assigned only here and has no setter, so a result cannot change after it is
    /// built.
    /// </summary>
    public ProcessedNotationReplacementResult(
        ProcessedNotationReplacementStatus status,
        int candidateCount,
        int maximumAllowed)
    {
        Status = status;
        CandidateCount = candidateCount;
        MaximumAllowed = maximumAllowed;
    }
}
