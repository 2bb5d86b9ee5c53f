/*
 * Declares the handler delegate types for collection events; each receives the sender, and all but
 * the changed handler also receive an event-args object about cleared, counted or positioned
 * items.
 */
using System;

namespace C5
{
    public delegate void CollectionChangedHandler<T>(Object sender);

    public delegate void CollectionClearedHandler<T>(Object sender, ClearedEventArgs eventArgs);

    public delegate void ItemsAddedHandler<T>(Object sender, ItemCountEventArgs<T> eventArgs);

    public delegate void ItemsRemovedHandler<T>(Object sender, ItemCountEventArgs<T> eventArgs);

    public delegate void ItemInsertedHandler<T>(Object sender, ItemAtEventArgs<T> eventArgs);

    public delegate void ItemRemovedAtHandler<T>(Object sender, ItemAtEventArgs<T> eventArgs);
}
