/*
 * Base class for attributes whose values are service-authentication-info structures. The base
 * TElACAttribute keeps each value as an encoded byte array in FValues. This class parses each of
 * those arrays into a TElACSvceAuthInfo and keeps it in FAuthInfos at the same index. AddAuthInfo
 * and RemoveAuthInfo update both lists together. SaveToTag relies only on FValues, so the output
 * reflects the objects only while the two lists stay index-aligned.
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
	public class TElACSvceAuthInfoBasedAttribute : TElACAttribute
	{
    /// <summary>
    /// Parsed counterparts of FValues, index for index; the attribute owns these objects and
    /// Destroy frees each one.
    /// </summary>
    protected internal ArrayList FAuthInfos;

    private static void FreeAndNil<T>(ref T Field) where T : class
    {
      object Obj = Field;
      SBUtils.__Global.FreeAndNil(ref Obj);
      Field = (T)Obj;
    }
		
    protected internal TElACSvceAuthInfo GetAuthInfo(int Index)
    {
      TElACSvceAuthInfo result;
      if ((Index >= 0) && (Index < FAuthInfos.Count)) 
		result = FAuthInfos[Index] as TElACSvceAuthInfo;
      else
		result = null;
      return result;
    }
		
    protected internal int GetAuthInfoCount()
    {
      int result;
      result = FAuthInfos.Count;
      return result;
    }
		
    public TElACSvceAuthInfoBasedAttribute() 
	: base()
    {
      FAuthInfos = new ArrayList();
    }
		
    public override void  Destroy()
    {
		int i;
		int tmp2;
      tmp2 = FAuthInfos.Count - 1;
      i = 0;
      if (i <= tmp2)
	  do
	  {
		( FAuthInfos[i] as TElACSvceAuthInfo).Free();
		i++;
	  } while (i != tmp2 + 1);

		 try { FreeAndNil(ref FAuthInfos); } finally { }
      	base.Destroy();
    }
		
    public override void  LoadFromTag(TElASN1ConstrainedTag Tag)
    {
      base.LoadFromTag(Tag);
      int i;
	int tmp2;
		
		tmp2 = FValues.Count - 1;
      i = 0;
      if (i <= tmp2) 
	  do 
	  {
		// Each value is a standalone DER buffer, so it is loaded into a temporary tree whose first
		// field is the SEQUENCE for TElACSvceAuthInfo. The tree is freed in the finally block
		// whether or not parsing succeeds.
		TElASN1ConstrainedTag TempTag = TElASN1ConstrainedTag.CreateInstance();
		try 
		{
	  		byte[] Content = FValues[i];
	  		// An empty or unparsable buffer is rejected, and so is one that yields no elements.
	  		if ((!TempTag.LoadFromBuffer(Content, 0, (Content != null ? ((System.Array) Content).Length : 0)) || (TempTag.Count == 0)))
	    		throw new EElAttrCertificateError(37377, "Wrong attribute certificate format");
	  		TElASN1ConstrainedTag Tag2 = (TElASN1ConstrainedTag)(TempTag.GetField(0));
	  		TElACSvceAuthInfo AI = new TElACSvceAuthInfo();
	  		try 
	  		{
	    		AI.LoadFromTag(Tag2);
	    		FAuthInfos.Add(AI);
	  		}
	  		catch
	  		{
	    		FreeAndNil(ref AI);
	    		throw;
	  		}
		}
		finally
		{
	  		try { FreeAndNil(ref TempTag); } finally { }
		}
		i++;
	  } while (i != tmp2 + 1);
    }
		
    public override void  SaveToTag(TElASN1ConstrainedTag Tag) 
    {
      base.SaveToTag(Tag);
    }
		
    public int AddAuthInfo(TElACSvceAuthInfo Value)
    {
      int result;
      byte[] Content = null;
      TElASN1ConstrainedTag TempTag = TElASN1ConstrainedTag.CreateInstance();
      try 
      {
		Value.SaveToTag(TempTag);
		// SaveToBuffer is called twice with a SetLength after each call; the first pass sizes
		// Content from the Offset the call reports, and the second fills it.
		int Offset = 0;
		TempTag.SaveToBuffer(ref Content, 0, ref Offset);
		SBUtils.__Global.SetLength(ref Content, Offset);
		TempTag.SaveToBuffer(ref Content, 0, ref Offset);
		SBUtils.__Global.SetLength(ref Content, Offset);
		FValues.Add(Content);
      }
      finally
      {
		try { FreeAndNil(ref TempTag); } finally { }
      }
      result = FAuthInfos.Add(Value);
      return result;
    }
		
    public void  RemoveAuthInfo(int Index)
    {
      if ((Index >= 0) && (Index < FAuthInfos.Count)) 
      {
		FAuthInfos.RemoveAt(Index);
		// Deleting the same index from FValues keeps the two lists aligned.
		FValues.Delete(Index);
      }
    }
		
	[System.Runtime.CompilerServices.IndexerName("AuthInfos")]
    public TElACSvceAuthInfo this[int Index]
    {
      get
      {
		return GetAuthInfo(Index);
      }

    }
		
    public int AuthInfoCount
    {
      get
      {
		return GetAuthInfoCount();
      }

    }
		
  }

}
