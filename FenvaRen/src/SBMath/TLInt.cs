/*
 * Plain data holder with public fields and no behavior: each instance allocates its own
 * 768-element uint array, zero-filled, beside a length, a sign flag and a disposed flag.
 */
#pragma warning disable IDE1006 // Naming Styles

namespace SBMath
{
    using System.Runtime.InteropServices;

    [ComVisible(true)]
    public class TLInt
    {
        public uint[] Digits = new uint[768];
        public int Length;
        public bool Sign;
        public bool Disposed;
    }
} // namespace SBMath

#pragma warning restore IDE1006 // Naming Styles
