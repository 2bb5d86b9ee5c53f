/*
 * Holds a service-authentication-info value: a service GeneralName, an identity GeneralName and an
 * optional authentication string. LoadFromTag reads them from a SEQUENCE of two or three elements.
 * SaveToTag writes them back in the same order and adds the third element only when AuthInfo is
 * non-empty.
 */
using SBUtils;
using SBAttrCert;
using SBASN1Tree;
using SBX509Ext;
using SBStrUtils;

using System.Runtime.InteropServices;
namespace SBAttrCert
{
	[ComVisible(true)]
	public class TElACSvceAuthInfo : TSBDisposableBase
	{
    protected internal TElGeneralName FService;
    protected internal TElGeneralName FIdent;
    protected internal string FAuthInfo;

    private static void FreeAndNil<T>(ref T Field) where T : class
    {
      object Obj = Field;
      SBUtils.__Global.FreeAndNil(ref Obj);
      Field = (T)Obj;
    }

    public TElACSvceAuthInfo() : base()
    {
      FService = new TElGeneralName();
      FIdent = new TElGeneralName();
      FAuthInfo = SBStrUtils.__Global.EmptyString;
    }
		
    public override void  Destroy()
    {
		try { FreeAndNil(ref FService); } finally { }
		try { FreeAndNil(ref FIdent); } finally { }
		SBUtils.__Global.ReleaseString(ref FAuthInfo);
      base.Destroy();
    }
		
    public void  LoadFromTag(TElASN1ConstrainedTag Tag)
    {
      if (!Tag.CheckType((byte)(0x30), true))
		throw new EElAttrCertificateError(37377, "Wrong attribute certificate format");
      if ((Tag.Count != 2) && (Tag.Count != 3))
		throw new EElAttrCertificateError(37377, "Wrong attribute certificate format");
      bool found;
      // The first two elements are positional: element 0 must load as the service name and element
      // 1 as the identity, otherwise the format error is raised.
      TElASN1ConstrainedTag SubTag = (TElASN1ConstrainedTag)(Tag.GetField(0));
      found = FService.LoadFromTag(SubTag);
      if (!found)
		throw new EElAttrCertificateError(37377, "Wrong attribute certificate format");
      SubTag = (TElASN1ConstrainedTag)(Tag.GetField(1));
      found = FIdent.LoadFromTag(SubTag);
      if (!found)
		throw new EElAttrCertificateError(37377, "Wrong attribute certificate format");
      if (Tag.Count == 3) 
      {
		TElASN1SimpleTag SimpleSubTag = (TElASN1SimpleTag)(Tag.GetField(2));
		// The third element's tag is not checked; its raw content bytes become AuthInfo through
		// StringOfBytes.
		FAuthInfo = SBUtils.__Global.StringOfBytes(SimpleSubTag.Content);
      }
    }
		
    public void  SaveToTag(TElASN1ConstrainedTag Tag)
    {
      Tag.TagId = (byte)(0x30);
      TElASN1SimpleTag SubTag = (TElASN1SimpleTag)(Tag.GetField(Tag.AddField(false)));
      FService.SaveToTag(SubTag);
      SubTag = (TElASN1SimpleTag)(Tag.GetField(Tag.AddField(false)));
      FIdent.SaveToTag(SubTag);
      // A null or empty AuthInfo writes no third element, so the value reads back in the
      // two-element form and the load does not touch AuthInfo.
      if ((FAuthInfo != null ? FAuthInfo.Length : 0) > 0)
      {
		SubTag = (TElASN1SimpleTag)(Tag.GetField(Tag.AddField(false)));
		// Written as an OCTET STRING (0x04) that holds the bytes from BytesOfString.
		SubTag.TagId = (byte)(0x04);
		SubTag.Content = SBUtils.__Global.BytesOfString(FAuthInfo);
      }
    }
		
    public TElGeneralName Service
    {
      get
      {
		return FService;
      }

    }
		
    public TElGeneralName Ident
    {
      get
      {
		return FIdent;
      }

    }
		
    public string AuthInfo
    {
      get
      {
		return FAuthInfo;
      }

      set
      {
		FAuthInfo = value;
      }

    }
		
  }

}
