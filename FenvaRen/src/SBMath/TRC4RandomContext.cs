/*
 * Same fields as TRC4Random plus a RandomInit flag; default construction leaves S null, so
 * Initialize must run first.
 */
#pragma warning disable IDE1006 // Naming Styles

namespace SBMath
{
    using System.Runtime.InteropServices;

    [ComVisible(true)]
    public struct TRC4RandomContext
    {
        public byte[] S;
        public int I;
        public int J;
        public bool RandomInit;
        
        public void Initialize()
        {
            // Replaces any existing table with 256 zeroed bytes; I, J and RandomInit stay
            // unchanged.
            this.S = new byte[256];
        }
    }
} // namespace SBMath

#pragma warning restore IDE1006 // Naming Styles
