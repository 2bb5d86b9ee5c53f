/*
 * Four relations between two ranges: containing, contained, disjoint, overlapping.
 */
namespace C5
{
    enum MutualViewPosition
    {
        Contains,
        ContainedIn,
        NonOverlapping,
        Overlapping
    }
}
