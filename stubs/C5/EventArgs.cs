// Stand-in for the C5 collection library's event argument types that the bundled C5 files name
// (ICollection.cs) but that are not bundled with them.
using System;

namespace C5
{
    public class ClearedEventArgs : EventArgs
    {
        public readonly bool Full;
        public readonly int Count;

        public ClearedEventArgs(bool full, int count) { Full = full; Count = count; }
    }

    public class ItemCountEventArgs<T> : EventArgs
    {
        public readonly T Item;
        public readonly int Count;

        public ItemCountEventArgs(T item, int count) { Item = item; Count = count; }
    }

    public class ItemAtEventArgs<T> : EventArgs
    {
        public readonly T Item;
        public readonly int Index;

        public ItemAtEventArgs(T item, int index) { Item = item; Index = index; }
    }
}
