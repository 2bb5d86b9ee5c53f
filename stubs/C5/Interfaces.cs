// Stand-in for the C5 collection library's base interfaces that the bundled C5 files derive from
// (IDirectedCollectionValue.cs, ISequenced.cs) but that are not bundled with them. No code calls their
// members, so they declare none.
using System.Collections.Generic;

namespace C5
{
    public interface ICollectionValue<T> : IEnumerable<T>
    {
    }

    public interface ICollection<T> : ICollectionValue<T>
    {
    }

    public interface ISorted<T> : ISequenced<T>
    {
    }
}
