/*
 * Attribute that inherits all of its encoding and decoding from its base; the constructor only
 * fixes its type OID.
 */
using SBUtils;
using SBAttrCert;
using SBASN1Tree;
using SBStrUtils;

using System.Runtime.InteropServices;
namespace SBAttrCert
{
	[ComVisible(true)]
	public class TElACAccessIndentityAttribute : TElACSvceAuthInfoBasedAttribute
	{
    public TElACAccessIndentityAttribute() 
	: base()
    {
      FType = (byte[])__Global.SB_OID_AC_ACCESS_IDENTITY;
    }
  }

}
