/*
 * Declares two empty COM-visible classes, with Unit inheriting from __Global.
 */
using System.Runtime.InteropServices;

using SBUtils;

namespace SBCMSUtils
{
    [ComVisible(true)]
    public class __Global
    {
    }

    [ComVisible(true)]
    public class Unit : __Global
    {
    }
}
