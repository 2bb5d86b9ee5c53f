/*
 * Holds one target entry, which is a choice of a target name ([0], 0xA0), a target group ([1],
 * 0xA1) or a target certificate ([2], 0xA2). LoadFromTag fills only the member that matches the
 * tag. SaveToTag writes the first non-null member in the order name, group, certificate.
 */
using System;

using SBUtils;
using SBAttrCert;
using SBASN1Tree;
using SBX509Ext;
using SBStrUtils;

using System.Runtime.InteropServices;
namespace SBAttrCert
{
	[ComVisible(true)]
	public class TElACTarget : TSBDisposableBase
	{
    protected internal TElGeneralName FTargetName;
    protected internal TElGeneralName FTargetGroup;
    protected internal TElACTargetCert FTargetCert;

    private static void FreeAndNil<T>(ref T Field) where T : class
    {
      object Obj = Field;
      SBUtils.__Global.FreeAndNil(ref Obj);
      Field = (T)Obj;
    }

    public TElACTarget() : base()
    {
      FTargetName = null;
      FTargetGroup = null;
      FTargetCert = null;
    }
		
    public override void  Destroy()
    {
		try { FreeAndNil(ref FTargetName); } finally { }
		try { FreeAndNil(ref FTargetGroup); } finally { }
		try { FreeAndNil(ref FTargetCert); } finally { }
      base.Destroy();
    }
		

    public void  LoadFromTag(TElASN1CustomTag Tag)
    {
      // The offset from 0xA0 picks the case. For example, 0xA1 gives 1 and loads the target group,
      // while any tag outside 0xA0 to 0xA2 throws.
      switch (Tag.TagId - (byte)(0xA0)) 
      {
		case (0):
	  		FTargetName = new TElGeneralName();
	  		try 
	  		{
	    		FTargetName.LoadFromTag((TElASN1ConstrainedTag)Tag);
	  		}
	  		catch
	  		{
	    		FreeAndNil(ref FTargetName);
	    		throw;
	  		}
	  		break;
		case (1):
	  		FTargetGroup = new TElGeneralName();
	  		try 
	  		{
	    		FTargetGroup.LoadFromTag((TElASN1ConstrainedTag)Tag);      
	  		}
	  		catch
	  		{
	    		FreeAndNil(ref FTargetGroup);
	    		throw;
	  		}
	  		break;
		case (2):
	  		FTargetCert = new TElACTargetCert();
	  		try 
	  		{
	    		// TElACTargetCert.LoadFromTag checks for a SEQUENCE (0x30), so the tag is retagged
	    		// for that call. The finally block restores it to 0xA2, leaving the caller's tree
	    		// unchanged on both success and failure.
	    		Tag.TagId = (byte)(0x30);
	    		FTargetCert.LoadFromTag((TElASN1ConstrainedTag)Tag);
	  		}
	  		catch
	  		{
	    		FreeAndNil(ref FTargetCert);
	    		throw;
	  		}
	  		finally
	  		{
	    		Tag.TagId = (byte)(0xA2);
	  		}
	  		break;
		default:
	  		throw new EElAttrCertificateError(37377, "Wrong attribute certificate format");
      }
    }
		
    public void  SaveToTag(TElASN1SimpleTag Tag)
    {
      byte[] Buffer = null;
      int Offset = 0;
      // Only one member is written even if several are set; a non-null TargetName hides
      // TargetGroup and TargetCert.
      if (FTargetName != null) 
      {
		Tag.TagId = (byte)(0xA0);
		FTargetName.SaveToTag(Tag);
      }
      else if (FTargetGroup != null) 
      {
		Tag.TagId = (byte)(0xA1);
		FTargetGroup.SaveToTag(Tag);
      }
      else if (FTargetCert != null) 
      {
		// The certificate is encoded into a separate tree retagged as 0xA2 and serialized to
		// bytes. Those bytes become Tag's content with WriteHeader off, so Tag contributes the
		// prebuilt bytes instead of its own header.
		TElASN1ConstrainedTag TempTag = TElASN1ConstrainedTag.CreateInstance();
		try 
		{
	  		FTargetCert.SaveToTag(TempTag);
	  		TempTag.TagId = (byte)(0xA2);
	  		TempTag.SaveToBuffer(ref Buffer, ref Offset);
	  		SBUtils.__Global.SetLength(ref Buffer, Offset);
	  		TempTag.SaveToBuffer(ref Buffer, ref Offset);
	  		SBUtils.__Global.SetLength(ref Buffer, Offset);
	  		Tag.WriteHeader = false;
	  		Tag.Content = Buffer;
		}
		finally
		{
			try { FreeAndNil(ref TempTag); } finally { }
		}
      }
      else
		throw new EElAttrCertificateError(37378, "Mandatory certificate field is missing");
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
		
    public TElGeneralName TargetGroup
    {
      get
      {
		return FTargetGroup;
      }

      set
      {
		FTargetGroup = value;
      }

    }
		
    public TElACTargetCert TargetCert
    {
      get
      {
		return FTargetCert;
      }

      set
      {
		FTargetCert = value;
      }

    }
		
  }

}
