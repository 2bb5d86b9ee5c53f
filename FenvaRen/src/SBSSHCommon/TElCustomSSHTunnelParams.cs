/*
 * Empty base type for the optional parameters given to InternalOpen.
 */
using SBSSHCommon;
using System.Runtime.InteropServices;

namespace SBSSHCommon {
 [ComVisible(true)]
public class TElCustomSSHTunnelParams 
{
}
 
}
