namespace C5
{
    /// <summary>
    /// Specifies the event types observable from a collection. The integer
    /// values are so that <code>et0.subsetof(et1) == (enum(et0) &amp; enum(et1)) === enum(et0)</code>.
    /// </summary>
    [System.Flags]
    public enum EventTypeEnum
    {
        /// <summary>
        /// No events
        /// </summary>
        None = 0,

        Changed = 1,

        Cleared = 2,

        Added = 4,

        Removed = 8,

        /// <summary>
        /// Basic is 15, the union of the four bits above. Inserted and RemovedAt lie outside it.
        /// </summary>
        Basic = Cleared | Added | Removed | Changed,

        Inserted = 16,

        RemovedAt = 32,

        /// <summary>
        /// All is 63, with every bit from 1 through 32 set. A new flag would also need All widened.
        /// </summary>
        All = 63
    }

    /// <summary>
    /// The direction of an enumeration
    /// </summary>
    public enum EnumerationDirection
    {
        Forwards = 0,
        Backwards = 1
    }

    struct RecConst
    {
        public const int HASHFACTOR = 387281;
    }
}
