/*
 * Unit here re-exposes SBBzip2's static __Global routines and adds no members.
 */
using System.Runtime.InteropServices;
using SBBzip2;

namespace SBBzip2BaseTypes
{

    [ComVisible(true)]
    public class Unit : __Global
    {

    }
}
