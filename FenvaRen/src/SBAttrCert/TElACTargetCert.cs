/*
 * Holds a target-certificate value: a mandatory issuer-serial followed by up to two optional
 * parts, a target name and an object digest. LoadFromTag reads the first element into the
 * issuer-serial. For each later element it tries a GeneralName and falls back to
 * TElACObjectDigestInfo. SaveToTag writes the issuer-serial, then whichever optional parts are
 * set, in that order.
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
	public class TElACTargetCert : TSBDisposableBase
	{
    protected internal TElACIssuerSerial FTargetCertificate;
    protected internal TElGeneralName FTargetName;
    protected internal TElACObjectDigestInfo FCertDigestInfo;

    private static void FreeAndNil<T>(ref T Field) where T : class
    {
      object Obj = Field;
      SBUtils.__Global.FreeAndNil(ref Obj);
      Field = (T)Obj;
    }
		
    public TElACTargetCert() : base()
    {
      // Only the issuer-serial is created up front; the optional parts stay null until they are
      // loaded or assigned.
      FTargetCertificate = new TElACIssuerSerial();
    }
		
    public override void  Destroy()
    {
      try { FreeAndNil(ref FTargetCertificate); } finally { }
		
		try { FreeAndNil(ref FTargetName); } finally { }
		
		try { FreeAndNil(ref FCertDigestInfo); } finally { }
      base.Destroy();
    }
		
    public void  LoadFromTag(TElASN1ConstrainedTag Tag)
    {
      if (!Tag.CheckType((byte)(0x30), true))
		throw new EElAttrCertificateError(37377, "Wrong attribute certificate format");
      // Element 0 is always the issuer-serial, so at least one and at most three elements are
      // allowed.
      if ((Tag.Count == 0) || (Tag.Count > 3))
		throw new EElAttrCertificateError(37377, "Wrong attribute certificate format");
		bool found = false;
      TElASN1ConstrainedTag SubTag = (TElASN1ConstrainedTag)(Tag.GetField(0));
      FTargetCertificate.LoadFromTag(SubTag);
		int i;
	int tmp2;
		tmp2 = Tag.Count - 1;
      i = 1;
      if (i <= tmp2) 
	  do 
	  {
		TElASN1CustomTag FieldTag = (TElASN1CustomTag)(Tag.GetField(i));
		TElGeneralName NewName = new TElGeneralName();
		found = false;
		try 
		{
	  		found = NewName.LoadFromTag(FieldTag);
		}
		finally
		{
	  		// If NewName.LoadFromTag returns false or throws, the unused name is freed here; a
	  		// throw still propagates.
	  		if (!found)
	    		try { FreeAndNil(ref NewName); } finally { }
		}
		if (found)
	  		FTargetName = NewName;
		// Example: with three elements where element 2 is not a GeneralName, element 1 becomes
		// FTargetName and element 2 is parsed as the digest info. A later element of the same kind
		// overwrites an earlier one.
		if (!found) 
		{
	  		FCertDigestInfo = new TElACObjectDigestInfo();
	  		try 
	  		{
	    		FCertDigestInfo.LoadFromTag((TElASN1ConstrainedTag)FieldTag);
	  		}
 		 	catch
	  		{
	    		FreeAndNil(ref FCertDigestInfo);
	    		throw;
	  		}
		}
		i++;
	  } 
		while (i != tmp2 + 1);
    }
		
    public void  SaveToTag(TElASN1ConstrainedTag Tag)
    {
      Tag.TagId = (byte)(0x30);
      TElASN1ConstrainedTag SubTag = (TElASN1ConstrainedTag)(Tag.GetField(Tag.AddField(true)));
      FTargetCertificate.SaveToTag(SubTag);
      if (FTargetName != null) 
      {
		TElASN1SimpleTag SubSimpleTag = (TElASN1SimpleTag)(Tag.GetField(Tag.AddField(false)));
		FTargetName.SaveToTag(SubSimpleTag);
      }
      if (FCertDigestInfo != null) 
      {
		SubTag = (TElASN1ConstrainedTag)(Tag.GetField(Tag.AddField(true)));
		FCertDigestInfo.SaveToTag(SubTag);
      }
    }
		
    public TElACIssuerSerial TargetCertificate
    {
      get
      {
		return FTargetCertificate;
      }

    }
		
    public TElGeneralName TargetName
    {
      get
      {
		return FTargetName;
      }

      set
      {
		FTargetName = value;
      }

    }
		
    public TElACObjectDigestInfo CertDigestInfo
    {
      get
      {
		return FCertDigestInfo;
      }

      set
      {
		FCertDigestInfo = value;
      }

    }
		
  }

}
