/*
 * Declares an empty COM-visible class that adds nothing to what it inherits from __Global.
 */
#pragma warning disable IDE1006 // Naming Styles

namespace SBMath
{
    using System.Runtime.InteropServices;

    [ComVisible(true)]
    public class Unit : __Global
    {
    }
} // namespace SBMath

#pragma warning restore IDE1006 // Naming Styles
