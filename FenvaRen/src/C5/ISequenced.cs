using System;

namespace C5
{
    /// <summary>
    /// A collection with a sequenced item order.
    /// </summary>
    /// <typeparam name="T">The item type</typeparam>
    public interface ISequenced<T> : ICollection<T>, IDirectedCollectionValue<T>
    {
        /// <summary>
        /// A hash code for this sequenced collection.
        /// </summary>
        int GetSequencedHashCode();

        /// <summary>
        /// Check if this colleection is sequenced equal to another sequenced collection.
        /// </summary>
        /// <param name="otherCollection">The other sequenced collection</param>
        /// <returns>True if sequenced equal</returns>
        bool SequencedEquals(ISequenced<T> otherCollection);
    }

    /// <summary>
    /// This interface is not public. Being IDisposable, instances should be disposed by whoever
    /// holds them.
    /// </summary>
    interface IPersistentSorted<T> : ISorted<T>, IDisposable
    {
        /// <summary>
        /// Returns ISorted rather than IPersistentSorted, so a snapshot cannot itself be
        /// snapshotted through this interface.
        /// </summary>
        ISorted<T> Snapshot();
    }
}
