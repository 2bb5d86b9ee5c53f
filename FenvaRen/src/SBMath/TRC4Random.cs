/*
 * Mutable struct holding a byte table and two int indexes; a default instance leaves S null until
 * Initialize allocates it.
 */
#pragma warning disable IDE1006 // Naming Styles

namespace SBMath
{
    using System.Runtime.InteropServices;

    [ComVisible(true)]
    public struct TRC4Random
    {
        public byte[] S;
        public int I;
        public int J;
        
        /// <summary>
        /// Since this is a struct, calling it on a copy leaves the original's S null.
        /// </summary>
        public void Initialize()
        {
            this.S = new byte[256];
        }
    }
} // namespace SBMath

#pragma warning restore IDE1006 // Naming Styles
