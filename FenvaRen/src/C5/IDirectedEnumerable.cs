using System.Collections.Generic;

namespace C5
{
    /// <summary>
    /// An enumerable that can generate directed enumerators.
    /// </summary>
    /// <typeparam name="T">The item type</typeparam>
    public interface IDirectedEnumerable<T> : IEnumerable<T>
    {
        /// <summary>
        /// Create a directed enumerable with the same items as this one, but whose
        /// enumerator will produce the items in the opposite order.
        /// </summary>
        /// 
        /// <returns>The backwards enumerable</returns>
        IDirectedEnumerable<T> Backwards();

        /// <summary>
        /// The direction this enumerable runs in.
        /// </summary>
        EnumerationDirection Direction { get; }
    }
}
