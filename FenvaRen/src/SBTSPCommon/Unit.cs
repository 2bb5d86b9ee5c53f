/*
 * Derives from __Global without adding members, so it exposes the same TSP constants.
 */
using System.Runtime.InteropServices;
using SBUtils;
using SBConstants;
using SBRandom;
using SBX509;
using SBASN1Tree;
using SBX509Ext;
namespace SBTSPCommon
{
[ComVisible(true)]
public class Unit : __Global
{
    public Unit()
    {
    }
}
}
