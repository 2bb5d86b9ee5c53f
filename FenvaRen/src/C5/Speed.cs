namespace C5
{
    /// <summary>
    /// Indicating the known or expected speed of a collection operation
    /// </summary>
    public enum Speed : short
    {
        /// <summary> It is not known whether the operation can be done in a finite number of steps.</summary>
        PotentiallyInfinite = 1,
        /// <summary> The operation takes a time proportional to the size of the input.</summary>
        Linear = 2,
        /// <summary> The operation takes a time proportional to the logarithm of the size of the input.</summary>
        Log = 3,
        /// <summary> The operation takes a time independent of the size of the input.</summary>
        Constant = 4
    }
}
