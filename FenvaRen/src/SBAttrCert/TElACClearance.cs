/*
 * Holds a clearance value and converts it to and from an ASN.1 tree. The tree is a SEQUENCE of a
 * [0] policy identifier, a [1] class list handled by TElACClassList, and an optional SET of
 * security categories, each parsed and written by TElACSecurityCategory. LoadFromTag and SaveToTag
 * mirror each other, so the third element is written only when at least one category exists. The
 * object owns the class list and every category added by loading or by AddSecurityCategory, and
 * Destroy frees them.
 */
using System;
using System.Collections;

using SBUtils;
using SBAttrCert;
using SBASN1Tree;
using SBX509Ext;
using SBStrUtils;

using System.Runtime.InteropServices;
namespace SBAttrCert
{
	[ComVisible(true)]
	public class TElACClearance : TSBDisposableBase 
	{
    protected internal byte[] FPolicyID;
    protected internal TElACClassList FClassList;
    /// <summary>
    /// Holds TElACSecurityCategory instances in encoding order; Destroy frees each one, so entries
    /// added here become owned by the clearance.
    /// </summary>
    protected internal ArrayList FSecurityCategories;

    private static void FreeAndNil<T>(ref T Field) where T : class
    {
      object Obj = Field;
      SBUtils.__Global.FreeAndNil(ref Obj);
      Field = (T)Obj;
    }
		
    protected internal TElACSecurityCategory GetSecurityCategory(int Index)
    {
      TElACSecurityCategory result;
      // An out-of-range index returns null rather than throwing, so callers of the
      // SecurityCategories indexer get null for a bad index.
      if ((Index >= 0) && (Index < FSecurityCategories.Count)) 
		result = (FSecurityCategories[Index] as TElACSecurityCategory);
      else
		result = null;
      return result;
    }
		
    protected internal int GetSecurityCategoryCount()
    {
      int result;
      result = FSecurityCategories.Count;
      return result;
    }
		
    public TElACClearance() : base()
    {
      FClassList = new TElACClassList();
      FPolicyID = SBUtils.__Global.EmptyArray();
      FSecurityCategories = new ArrayList();
    }
		
    public override void  Destroy()
    {
      int i;
	int tmp2;
		
	// With no categories tmp2 is -1 and the guard skips the loop; otherwise i runs from 0 to
	// Count-1.
	tmp2 = FSecurityCategories.Count - 1;
      i = 0;
      if (i <= tmp2) 
	  do 
	  {
		( FSecurityCategories[i] as TElACSecurityCategory).Free();
		i++;
	  } 
		while (i != tmp2 + 1);
		
		try { FreeAndNil(ref FClassList); } finally { }
		
		try { FreeAndNil(ref FSecurityCategories);} finally { }
		
		SBUtils.__Global.ReleaseArray(ref FPolicyID);
		base.Destroy();
    }
		
    public void  LoadFromTag(TElASN1ConstrainedTag Tag)
    {
      if (!Tag.CheckType((byte)(0x30), true))
		throw new EElAttrCertificateError(37377, "Wrong attribute certificate format");
      // Two elements means there are no security categories; three means the SET is present.
      if ((Tag.Count != 2) && (Tag.Count != 3))
		throw new EElAttrCertificateError(37377, "Wrong attribute certificate format");
      TElASN1SimpleTag SubTag = (TElASN1SimpleTag)(Tag.GetField(0));
      if (!SubTag.CheckType((byte)(0x80), false))
		throw new EElAttrCertificateError(37377, "Wrong attribute certificate format");
      // The policy identifier is taken as the raw content bytes of the [0] primitive tag, with no
      // further decoding.
      FPolicyID = SubTag.Content;
      SubTag = (TElASN1SimpleTag)(Tag.GetField(1));
      if (!SubTag.CheckType((byte)(0x81), false))
		throw new EElAttrCertificateError(37377, "Wrong attribute certificate format");
      FClassList.LoadFromTag(SubTag);
      if (Tag.Count == 3) 
      {
		TElASN1ConstrainedTag SubTag2 = (TElASN1ConstrainedTag)(Tag.GetField(2));
		if (!SubTag2.CheckType((byte)(0x31), true))
	  		throw new EElAttrCertificateError(37377, "Wrong attribute certificate format");
		int i;
	int tmp2;
		
		tmp2 = SubTag2.Count - 1;
		i = 0;
		if (i <= tmp2) 
	  	do 
	  	{
	    	TElASN1ConstrainedTag SetTag = (TElASN1ConstrainedTag)(SubTag2.GetField(i));
	    	TElACSecurityCategory Category = new TElACSecurityCategory();
	    	try 
	    	{
	      		Category.LoadFromTag(SetTag);
	      		FSecurityCategories.Add(Category);
	    	}
	    	catch
	    	{
	      		// A category that fails to load is freed before the rethrow; categories loaded
	      		// before it stay in the list.
	      		FreeAndNil(ref Category);
	      		throw;        
	    	}
	    	i++;
	  	} 
			while (i != tmp2 + 1);
      	}
    }
		
    public void  SaveToTag(TElASN1ConstrainedTag Tag)
    {
      Tag.TagId = (byte)(0x30);
      TElASN1SimpleTag SubTag = (TElASN1SimpleTag)(Tag.GetField(Tag.AddField(false)));
      SubTag.TagId = (byte)(0x80);
      // An empty PolicyID still produces a [0] element, because this tag is added unconditionally.
      SubTag.Content = FPolicyID;
      SubTag = (TElASN1SimpleTag)(Tag.GetField(Tag.AddField(false)));
      FClassList.SaveToTag(SubTag);
      // The SET is omitted when empty, which matches LoadFromTag accepting a two-element SEQUENCE.
      if (FSecurityCategories.Count > 0) 
      {
		TElASN1ConstrainedTag SubTag2 = (TElASN1ConstrainedTag)(Tag.GetField(Tag.AddField(true)));
		SubTag2.TagId = (byte)(0x31);
		int i;
	int tmp2;
		tmp2 = FSecurityCategories.Count - 1;
		i = 0;
		if (i <= tmp2) 
	  	do 
	  	{
	    	TElASN1ConstrainedTag SetTag = (TElASN1ConstrainedTag)(SubTag2.GetField(SubTag2.AddField(true)));
	    	TElACSecurityCategory Category = FSecurityCategories[i] as TElACSecurityCategory;
	    	Category.SaveToTag(SetTag);
	    	i++;
	  	} 
		while (i != tmp2 + 1);
      }
    }
		
    public int AddSecurityCategory(TElACSecurityCategory Value)
    {
      int result;
      // Returns the new index; the list stores the reference itself, so the clearance frees this
      // object in Destroy.
      result = FSecurityCategories.Add(Value);
      return result;
    }
		
    public void  RemoveSecurityCategory(int Index)
    {
      if ((Index >= 0) && (Index < FSecurityCategories.Count))
		FSecurityCategories.RemoveAt(Index);
    }
		
    public byte[] PolicyID
    {
      get
      {
		return FPolicyID;
      }

      set
      {
		FPolicyID = value;
      }

    }
		
    public TElACClassList ClassList
    {
      get
      {
		return FClassList;
      }

    }
		
	[System.Runtime.CompilerServices.IndexerName("SecurityCategories")]
    public TElACSecurityCategory this[int Index]
    {
      get
      {
		return GetSecurityCategory(Index);
      }

    }
		
    public int SecurityCategoriesCount
    {
      get
      {
		return GetSecurityCategoryCount();
      }

    }
		
  }

}
