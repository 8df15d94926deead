namespace EvdaZo.Models;

/// <summary>Average, maximum and minimum blocks for a set of channels.</summary>
internal sealed class AvgMaxMin
{
    /// <summary>
    /// All three arrays follow the same channel order, so index i is the same channel in each
    /// block.
    /// </summary>
    public required float[] Avg { get; init; }
    public required float[] Max { get; init; }
    public required float[] Min { get; init; }
}
