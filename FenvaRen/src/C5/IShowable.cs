using System;
using System.Text;

namespace C5
{
    /// <summary>
    /// An interface for showing the contents of collection values within a limited length.
    /// </summary>
    public interface IShowable : IFormattable
    {
        /// <summary>
        /// rest is passed by ref, so any change this call makes to it is seen by the caller.
        /// </summary>
        bool Show(StringBuilder stringbuilder, ref int rest, IFormatProvider formatProvider);
    }
}
