/*
 * Empty Unit subclass exposing SBBzip2Common's __Global members under the name Unit.
 */
using System.Runtime.InteropServices;
using SBBzip2Common;
using SBConstants;
using SBUtils;

namespace SBBzip2Common
{
[ComVisible(true)]
 
public class Unit: __Global
{



}





}
