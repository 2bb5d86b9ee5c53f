/*
 * Holds a role value made of a mandatory role name and an optional role authority. LoadFromTag
 * accepts each of them in one of two forms: an implicitly tagged element (0x80 for the authority,
 * 0x81 for the name) or an explicit wrapper (0xA0, 0xA1) around a single inner element. It fails
 * unless a role name was read. SaveToTag always writes the implicit form, with the authority first
 * when it is set.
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
	public class TElACRoleSyntax : TSBDisposableBase
	{
    protected internal TElGeneralNames FRoleAuthority;
    protected internal TElGeneralName FRoleName;

    private static void FreeAndNil<T>(ref T Field) where T : class
    {
      object Obj = Field;
      SBUtils.__Global.FreeAndNil(ref Obj);
      Field = (T)Obj;
    }
		
    public TElACRoleSyntax() : base()
    {
      // The role name always exists and is owned by this object; the authority is created only
      // while loading or is assigned through RoleAuthority.
      FRoleName = new TElGeneralName();
    }
		
    public override void  Destroy()
    {
      try { FreeAndNil(ref FRoleName); } finally{ }
		
		try { FreeAndNil(ref FRoleAuthority); } finally{ }
      base.Destroy();
    }
		
    public void  LoadFromTag(TElASN1ConstrainedTag Tag)
    {
      if (!Tag.CheckType((byte)(0x30), true))
		throw new EElAttrCertificateError(37377, "Wrong attribute certificate format");
      if ((Tag.Count != 1) && (Tag.Count != 2))
		throw new EElAttrCertificateError(37377, "Wrong attribute certificate format");
      // found records whether a role name was read; it is checked after the loop because the name
      // is mandatory but its position varies.
      bool found = false;
		int i;

	int tmp2;
		tmp2 = Tag.Count - 1;
      i = 0;
      if (i <= tmp2) 
	  do 
	  {
		TElASN1ConstrainedTag TempTag = (TElASN1ConstrainedTag)(Tag.GetField(i));
		switch (TempTag.TagId)
		{
			case 0x80:
			FRoleAuthority = new TElGeneralNames();
			if (!FRoleAuthority.LoadFromTag(TempTag, false))
			{
  				try { FreeAndNil(ref FRoleAuthority); } finally { }
  				throw new EElAttrCertificateError(37377, "Wrong attribute certificate format");
			}
			break;

			case 0x81:
			found = FRoleName.LoadFromTag(TempTag);
			if (!found)
	  			throw new EElAttrCertificateError(37377, "Wrong attribute certificate format");

			break;

			// Explicit form: the 0xA0 wrapper must hold exactly one element, which is the
			// GeneralNames itself.
			case 0xA0: // A0
			if (TempTag.Count != 1)
	  			throw new EElAttrCertificateError(37377, "Wrong attribute certificate format");
			TempTag = (TElASN1ConstrainedTag)(TempTag.GetField(0));
			FRoleAuthority = new TElGeneralNames();
			if (!FRoleAuthority.LoadFromTag(TempTag, false))
			{
  				try { FreeAndNil(ref FRoleAuthority); } finally { }
  				throw new EElAttrCertificateError(37377, "Wrong attribute certificate format");
			}
			break;

			case 0xA1: // A1
			if (TempTag.Count != 1)
	  			throw new EElAttrCertificateError(37377, "Wrong attribute certificate format");
			TempTag = (TElASN1ConstrainedTag)(TempTag.GetField(0));
			found = FRoleName.LoadFromTag(TempTag);
			if (!found)
	  			throw new EElAttrCertificateError(37377, "Wrong attribute certificate format");
			break;
			default:
			throw new EElAttrCertificateError(37377, "Wrong attribute certificate format");
		}

		i++;
	  } 
		while (i != tmp2 + 1);
      // Example: a SEQUENCE holding only an 0x80 authority passes the switch but leaves found
      // false, so it is rejected here.
      if (!found)
			throw new EElAttrCertificateError(37377, "Wrong attribute certificate format");
    }
		
    public void  SaveToTag(TElASN1ConstrainedTag Tag)
    {
      Tag.TagId = (byte)(0x30);
      TElASN1ConstrainedTag SubTag;
      if (FRoleAuthority != null) 
      {
		SubTag = (TElASN1ConstrainedTag)(Tag.GetField(Tag.AddField(true)));
		FRoleAuthority.SaveToTag(SubTag);
		// The context tag is assigned after the nested SaveToTag, so it replaces any tag that call
		// set.
		SubTag.TagId = 0x80;
      }
      TElASN1SimpleTag SimpleSubTag = (TElASN1SimpleTag)(Tag.GetField(Tag.AddField(false)));
      FRoleName.SaveToTag(SimpleSubTag);
      SimpleSubTag.TagId = 0x81;
    }
		
    public TElGeneralNames RoleAuthority
    {
      get
      {
		return FRoleAuthority;
      }

      set
      {
		FRoleAuthority = value;
      }

    }
		
    public TElGeneralName RoleName
    {
      get
      {
		return FRoleName;
      }

    }
		
  }

}
