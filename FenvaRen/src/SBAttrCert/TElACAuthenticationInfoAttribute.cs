/*
 * Attribute that inherits all encoding and decoding from TElACSvceAuthInfoBasedAttribute; the
 * constructor only sets FType to the authentication-info OID.
 */
using SBUtils;
using SBAttrCert;
using SBASN1Tree;
using SBStrUtils;

using System.Runtime.InteropServices;
namespace SBAttrCert
{
	[ComVisible(true)]
	public class TElACAuthenticationInfoAttribute : TElACSvceAuthInfoBasedAttribute
	{
    public TElACAuthenticationInfoAttribute() 
	: base()
    {
      FType = (byte[]) __Global.SB_OID_AC_AUTHENTICATION_INFO;
    }
  }

}
