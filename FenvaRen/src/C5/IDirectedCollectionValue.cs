namespace C5
{
    /// <summary>
    /// A collection value that also implements IDirectedEnumerable.
    /// </summary>
    /// <typeparam name="T">The item type</typeparam>
    public interface IDirectedCollectionValue<T> : ICollectionValue<T>, IDirectedEnumerable<T>
    {
        /// <summary>
        /// Create a collection containing the same items as this collection, but whose enumerator
        /// will enumerate the items backwards.
        /// </summary>
        /// 
        /// <returns>The backwards collection.</returns>
        new IDirectedCollectionValue<T> Backwards();

        /// <summary>
        /// Find the last item of the collection satisfying a predicate, if any.
        /// </summary>
        /// <param name="predicate">The predicate to test</param>
        /// <param name="item">On exit: the item if any, of the collection satisfying the predicate, else the default value for the item type.</param>
        /// <returns>True if an matching item is found.</returns>
        bool FindLast(Fun<T, bool> predicate, out T item);
    }
}
