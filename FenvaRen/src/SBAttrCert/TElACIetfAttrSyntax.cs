/*
 * Holds an IETF attribute-syntax value: an optional policy authority (GeneralNames) followed by a
 * SEQUENCE of values that all share one ASN.1 type. LoadFromTag reads the authority when two
 * elements are present, then decodes each value into a string in FValues according to FValuesType.
 * SaveToTag encodes FValues back using that same type. The supported types are OCTET STRING
 * (0x04), UTF8String (0x0C) and OBJECT IDENTIFIER (0x06), and UTF8String is the default.
 */
using SBUtils;
using SBASN1Tree;
using SBX509Ext;
using SBStringList;
using SBStrUtils;

using System.Runtime.InteropServices;
namespace SBAttrCert
{
	[ComVisible(true)]
	public class TElACIetfAttrSyntax : TSBDisposableBase
	{
    protected internal TElGeneralNames FPolicyAuthority;
    protected internal TElStringList FValues;
    protected internal int FValuesType;

    private static void FreeAndNil<T>(ref T Field) where T : class
    {
      object Obj = Field;
      SBUtils.__Global.FreeAndNil(ref Obj);
      Field = (T)Obj;
    }
		
    public TElACIetfAttrSyntax() : base()
    {
      FValues = new TElStringList();
      FValuesType = 0x0C;
    }
		
    public override void  Destroy()
    {
		try{ FreeAndNil(ref FPolicyAuthority); } finally { }
      	try { FreeAndNil(ref FValues); } finally { }
      	base.Destroy();
    }
		
    public void  LoadFromTag(TElASN1ConstrainedTag Tag)
    {
      if (!Tag.CheckType((byte)(0x30), true))
		throw new EElAttrCertificateError(37377, "Wrong attribute certificate format");
      if ((Tag.Count == 0) || (Tag.Count > 2))
		throw new EElAttrCertificateError(37377, "Wrong attribute certificate format");
      // hPos is the index of the next element: 0 when only values are present, 1 after a policy
      // authority.
      int hPos = 0;
      if (Tag.Count == 2) 
      {
		bool success = false;
		FPolicyAuthority = new TElGeneralNames();
		try 
		{
	  		TElASN1ConstrainedTag SubTag = (TElASN1ConstrainedTag)(Tag.GetField(hPos));
	  		hPos = hPos + 1;
	  		success = FPolicyAuthority.LoadFromTag(SubTag, false);
		}
		finally
		{
	  		// If the GeneralNames fails to load, FPolicyAuthority ends up null and parsing still
	  		// continues with the values element.
	  		if (!success)
	    		try { FreeAndNil(ref FPolicyAuthority); } finally { }
		}
      }
      TElASN1ConstrainedTag Sequence = (TElASN1ConstrainedTag)(Tag.GetField(hPos));
      hPos = hPos + 1;
		int i;
	int tmp2;
		tmp2 = Sequence.Count - 1;
      i = 0;
      if (i <= tmp2) 
	  do 
	  {
		TElASN1SimpleTag Item = (TElASN1SimpleTag)(Sequence.GetField(i));
		// The type is taken from the first item only and applied to every item; when it is not one
		// of the three handled types, nothing is added to FValues. An empty values SEQUENCE leaves
		// FValuesType unchanged.
		if (i == 0)
	  		FValuesType = Item.TagId;
		switch (FValuesType) 
		{
			case 0x04:
			FValues.Add(SBUtils.__Global.StringOfBytes(Item.Content));
			break;
			case 0x0C:
			FValues.Add(SBStrUtils.__Global.UTF8ToStr(Item.Content));
			break;
			case 0x06:
			FValues.Add(SBStrUtils.__Global.OIDToStr(Item.Content));
			break;
		}
		i++;
	  } 
	  while (i != tmp2 + 1);
    }
		
    public void  SaveToTag(TElASN1ConstrainedTag Tag)
    {
      Tag.TagId = (byte)(0x30);
      TElASN1ConstrainedTag Sequence;
      if (FPolicyAuthority != null) 
      {
		Sequence = (TElASN1ConstrainedTag)(Tag.GetField(Tag.AddField(true)));
		FPolicyAuthority.SaveToTag(Sequence);
      }
		int i;
	int tmp2;

		Sequence = (TElASN1ConstrainedTag)(Tag.GetField(Tag.AddField(true)));
		Sequence.TagId = (byte)(0x30);
		// Example: ValuesType 0x06 with the value "1.2.840" yields an item tagged 0x06 whose
		// content is StrToOID of that string. An empty FValues writes an empty inner SEQUENCE, so
		// an unsupported type throws only when there is at least one value.
		tmp2 = FValues.Count - 1;
      i = 0;
      if (i <= tmp2) 
	  do 
	  {
		// Values are added inside the nested SEQUENCE.
		TElASN1SimpleTag Item = (TElASN1SimpleTag)(Sequence.GetField(Sequence.AddField(false)));
		Item.TagId = (byte)FValuesType;
		switch (FValuesType) 
		{
			case 0x04:
			Item.Content = SBUtils.__Global.BytesOfString(FValues[i]);
			break;
			case 0x0C:
			Item.Content = SBStrUtils.__Global.StrToUTF8(FValues[i]);
			break;
			case 0x06:
			Item.Content = SBStrUtils.__Global.StrToOID(FValues[i]);
			break;
			default:
			throw new EElAttrCertificateError(37379, "Wrong certificate field value");
		}
		i++;
	  } 
	  while (i != tmp2 + 1);
    }
		
    public TElGeneralNames PolicyAuthority
    {
      get
      {
		return FPolicyAuthority;
      }

      set
      {
		FPolicyAuthority = value;
      }

    }
		
    public TElStringList Values
    {
      get
      {
		return FValues;
      }
    }
		
    public int ValuesType
    {
      get
      {
		return FValuesType;
      }

      set
      {
		FValuesType = value;
      }

    }
		
  }

}
