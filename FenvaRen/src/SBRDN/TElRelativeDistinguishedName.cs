/*
 * Holds an ordered list of name attributes, each made of an OID, raw value bytes, an ASN.1 tag,
 * cached normalized text and a group number. These are kept in five parallel lists that the
 * mutators grow, shrink or clear together. LoadFromBuffer and LoadFromTag read a SEQUENCE of SETs
 * of OID/value pairs and record each SET's index as the group. SaveToTag and SaveToBuffer write
 * the same shape back, opening a new SET whenever the group changes. Text conversion goes through
 * TElRDNConverter, lookups compare OIDs by byte content, and setting a value or tag clears that
 * entry's cached text.
 */
using System;

namespace SBRDN
{
using SBUtils;
using SBConstants;
using SBASN1Tree;
using SBASN1;
using SBStrUtils;
using SBPKCS7Utils;
using SBStringList;


	[System.Runtime.InteropServices.ComVisible(true)]
	public class TElRelativeDistinguishedName : TSBDisposableBase
	{

		/// <summary>
		/// Entry n is FTypes[n] (OID bytes), FValues[n], FNormValues[n], FTags[n] (a boxed byte)
		/// and FGroups[n] (a boxed int). Any code that adds or removes in one list must do the same
		/// in all five.
		/// </summary>
		private TElByteArrayList FTypes;
		private TElByteArrayList FValues;
		private TElStringList FNormValues;
    private System.Collections.ArrayList FTags;
    private System.Collections.ArrayList FGroups;

    private Int32 GetCount()
    { 
	    return FTypes.Count;
    }

    /// <summary>
    /// Growing appends placeholder entries: null OID and value, empty cached text, tag 4, and a
    /// group one above the previous entry's (0 for the first), so each new entry starts its own
    /// SET. Shrinking drops entries from the end. Example: raising Count from 1 (group 0) to 3 adds
    /// groups 1 and 2.
    /// </summary>
    private void SetCount(Int32 Value)
    {
	    while (FTypes.Count < Value)
	    {
		    int  G;
		    if (FTypes.Count == 0)
		    {
			    G = 0;
		    }
		    else
		    {
			    G = (int)(get_Groups(FTypes.Count - 1)) + 1;
		    }
		    FTypes.Add(null);
		    FValues.Add(null);
		    FNormValues.Add("");
		    FTags.Add((byte)4);
		    FGroups.Add(G);
	    }
	    // Zero clears every list at once instead of deleting entries one by one.
	    if (Value == 0 && FTypes.Count > 0)
	    {
		    FTypes.Clear();
		    FValues.Clear();
		    FTags.Clear();
		    FGroups.Clear();
		    FNormValues.Clear();
	    }
	    else
	    {
		    while (FTypes.Count > Value)
		    {
			    FTypes.Delete(FTypes.Count - 1);
			    FValues.Delete(FValues.Count - 1);
			    FNormValues.RemoveAt(FNormValues.Count - 1);
			    FGroups.RemoveAt(FGroups.Count - 1);
			    FTags.RemoveAt(FTags.Count - 1);
		    }
	    }
    }


		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public byte[] GetValues(int Index)
		{
			return FValues[Index];
		}

		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public string GetNormValues(int Index)
		{
			return FNormValues[Index];
		}

		/// <summary>
		/// Changing the value invalidates the cached normalized text.
		/// </summary>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public void SetValues(int Index, byte[] Value)
		{
			FValues[Index] = Value;
			FNormValues[Index] = "";
		}

		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public void SetNormValues(int Index, string Value)
		{
			FNormValues[Index] = Value;
		}

		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public byte[] GetOIDs(int Index)
		{
			return FTypes[Index];
		}

		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public void SetOIDs(int Index, byte[] Value)
		{
			FTypes[Index] = Value;
		}

		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public byte GetTags(int Index)
		{
			return (byte)FTags[Index];
		}

		/// <summary>
		/// A new tag also changes how the value decodes, so the cache is cleared here too.
		/// </summary>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public void SetTags(int Index, byte Value)
		{
			FTags[Index] = Value;
			FNormValues[Index] = "";
		}

		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public int GetGroup(int Index)
		{
			return (int)FGroups[Index];
		}

		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public void SetGroup(int Index, int Value)
		{
			FGroups[Index] = Value;
		}

		public TElRelativeDistinguishedName() : base()
		{
			FTypes = new TElByteArrayList();
			FValues = new TElByteArrayList();
			FNormValues = new TElStringList();
      FGroups = new System.Collections.ArrayList();
			FTags = new System.Collections.ArrayList();
		}

		public override void Destroy()
		{
      {
		object _ = FTypes; SBUtils.__Global.FreeAndNil(ref _); FTypes = (TElByteArrayList)_;
	}
	      {
		object _ = FValues; SBUtils.__Global.FreeAndNil(ref _); FValues = (TElByteArrayList)_;
	}
	      {
		object _ = FNormValues; SBUtils.__Global.FreeAndNil(ref _); FNormValues = (TElStringList)_;
	}
	      {
		object _ = FGroups; SBUtils.__Global.FreeAndNil(ref _); FGroups = (System.Collections.ArrayList)_;
	}
	      {
		object _ = FTags; SBUtils.__Global.FreeAndNil(ref _); FTags = (System.Collections.ArrayList)_;
	}
			base.Destroy();
			}

		/// <summary>
		/// Replaces this name's contents with Source's. Tags and Groups are ArrayLists, so their
		/// boxed items are copied one by one after clearing.
		/// </summary>
		public void Assign(TElRelativeDistinguishedName Source)
		{
      FTypes.Clear();
      FValues.Clear();
	    FNormValues.Clear();
      FGroups.Clear();
      FTags.Clear();

      FTypes.Assign(Source.FTypes);
      FValues.Assign(Source.FValues);
	    FNormValues.Assign(Source.FNormValues);

      int stop07 = Source.FTags.Count - 1;
      for (int k = 0; k <= stop07; k++)
      {
		  FTags.Add(Source.FTags[k]);
	  }


      stop07 = Source.FGroups.Count - 1;
      for (int k = 0; k <= stop07; k++)
      {
		  FGroups.Add(Source.FGroups[k]);
	  }
		}

	/// <summary>
	/// Appends this name's entries to Dest without clearing Dest. Group numbers are copied as they
	/// are, so they can repeat numbers Dest already holds.
	/// </summary>
	public void CopyTo(TElRelativeDistinguishedName Dest)
	{
    int stop04 = Count - 1;
    for (int k = 0; k <= stop04; k++)
    {
		Dest.FTypes.Add(FTypes[k]);
		Dest.FValues.Add(FValues[k]);
		Dest.FNormValues.Add(FNormValues[k]);
		Dest.FTags.Add(FTags[k]);
		Dest.FGroups.Add(FGroups[k]);
	}
	}

		/// <summary>
		/// Expects a SEQUENCE (0x30) of SETs (0x31), each holding SEQUENCE {OID (tag 6), value};
		/// with IgnoreTopSequence the outer tag is not checked. Returns false at the first element
		/// of another shape, and entries added before it stay in the lists. Returns true otherwise,
		/// including for an empty sequence.
		/// </summary>
		public bool LoadFromTag(TElASN1ConstrainedTag Tag, bool IgnoreTopSequence = false)
		{
			byte[]  Temp = null;
			bool  result = false;
			if (!IgnoreTopSequence && (Tag.TagId != 0x30))
			{
				return result;
			}
      // Earlier contents are cleared before parsing.
      SetCount(0);
			TElASN1ConstrainedTag  Tag2 = TElASN1ConstrainedTag.CreateInstance();
			try
			{
				int stop06 = Tag.Count - 1;
				for (int k = 0; k <= stop06; k++)
				{
					if (!Tag.GetField(k).IsConstrained || (Tag.GetField(k).TagId != 0x31))
					{
						return result;
					}
					TElASN1ConstrainedTag  ChildTag = SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(Tag.GetField(k));
					int stop05 = ChildTag.Count - 1;
					for (int j = 0; j <= stop05; j++)
					{
						if (!ChildTag.GetField(j).IsConstrained || (ChildTag.GetField(j).TagId != 0x30))
						{
							return result;
						}
						TElASN1ConstrainedTag  Value = SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(ChildTag.GetField(j));
						if (Value.Count != 2)
						{
							return result;
						}
						if (Value.GetField(0).IsConstrained || Value.GetField(0).TagId != 6)
						{
							return result;
						}
						byte[] OID = SBASN1Tree.TElASN1CustomTag.AsSimpleTag(Value.GetField(0)).Content;

						// The value field is encoded with its header. The first save into an empty
						// Temp gives the needed length in Offset, then Temp is sized, written and
						// trimmed.
						int Offset = 0;
						
						SBUtils.__Global.SetLength(ref Temp, Offset);
						Value.GetField(1).SaveToBuffer(ref Temp, ref Offset);

						SBUtils.__Global.SetLength(ref Temp, Offset);
						Value.GetField(1).SaveToBuffer(ref Temp, ref Offset);
						SBUtils.__Global.SetLength(ref Temp, Offset);

						// This is the fallback tag when the bytes cannot be parsed back; in that
						// case Temp keeps the full encoding, header included.
						byte NormTag = Value.GetField(1).TagId;
						Tag2.Clear();
						// When the encoding parses, NormTag takes its first identifier byte and
						// Temp is rewritten without the header, so only the content bytes are
						// stored. Temp is sized for the length with header, which the headerless
						// write never exceeds, and the last SetLength trims it.
						if (Tag2.LoadFromBuffer(Temp) && (Tag2.Count > 0))
						{
							NormTag = Temp[0];
							
							Offset = 0;
							SBUtils.__Global.SetLength(ref Temp, Offset);
							Tag2.GetField(0).SaveToBuffer(ref Temp, ref Offset);

							SBUtils.__Global.SetLength(ref Temp, Offset);
							Tag2.GetField(0).WriteHeader = false;
							Tag2.GetField(0).SaveToBuffer(ref Temp, ref Offset);
							SBUtils.__Global.SetLength(ref Temp, Offset);
						}
						
						FValues.Add(Temp);
						FNormValues.Add("");
						FTypes.Add(OID);
						// The group is the index of the enclosing SET, so all pairs of one SET
						// share it.
						FGroups.Add(k);
						FTags.Add(NormTag);
					}
				}
			}
			finally
			{
				object _ = Tag2; SBUtils.__Global.FreeAndNil(ref _); Tag2 = (TElASN1ConstrainedTag)_;
				Temp = null;
			}
			return true;
		}

		/// <summary>
		/// Parses "/"-separated text through TElRDNConverter. An exception is rethrown when
		/// DefaultExceptionHandler returns true; otherwise it becomes a false result.
		/// </summary>
		public bool LoadFromDNString(string S, bool LiberalMode)
		{
			bool  result = true;
			try
			{
				TElRDNConverter  RDNConverter = new TElRDNConverter();
				try
				{
					RDNConverter.FSeparator = "/";
					RDNConverter.LoadFromDNString(this, S, LiberalMode);
				}
				finally
				{
					object _ = RDNConverter; SBUtils.__Global.FreeAndNil(ref _); RDNConverter = (TElRDNConverter)_;
				}
			}
			catch (Exception E)
			{
				if (SBUtils.__Global.DefaultExceptionHandler(E))
					throw;
				result = false;
			}
			return result;
		}

	/// <summary>
	/// The buffer must begin with a constructed element, which is passed to LoadFromTag. False
	/// comes back on a parse failure, a primitive first element, or any shape LoadFromTag rejects.
	/// </summary>
	public bool LoadFromBuffer(byte[] Buf, int StartIndex, int Count, bool IgnoreTopSequence = false)
	{
		bool  result = false;
		TElASN1ConstrainedTag  Tag = new TElASN1ConstrainedTag();
		try
		{
			if (!Tag.LoadFromBuffer(Buf, StartIndex, Count))
				return result;
			if ((Tag.Count < 1) || (!Tag.GetField(0).IsConstrained))
				return result;
			result = LoadFromTag(SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(Tag.GetField(0)), IgnoreTopSequence);
		}
		finally
		{
			object _ = Tag; SBUtils.__Global.FreeAndNil(ref _); Tag = (TElASN1ConstrainedTag)_;
		}
		return result;
	}

		/// <summary>
		/// Sets Tag to SEQUENCE and appends to its existing fields. A new SET starts whenever an
		/// entry's group differs from the entry before, so only adjacent entries with equal groups
		/// share a SET. Example: groups 0,0,1 give two SETs, holding two pairs and one pair.
		/// Returns true in every case.
		/// </summary>
		public bool SaveToTag(TElASN1ConstrainedTag Tag)
		{
			TElASN1ConstrainedTag  ChildTag = null;
			Int32  G = -1;
			Tag.TagId = 0x30;
			int stop08 = FTypes.Count - 1;
			for (int k = 0; k <= stop08; k++)
			{
				if ((get_Groups(k) != G) || (ChildTag == null))
				{
					ChildTag = ((TElASN1ConstrainedTag)(Tag.GetField(Tag.AddField(true))));
					ChildTag.TagId = 0x31;
					G = get_Groups(k);
				}
				TElASN1ConstrainedTag  Value = ((TElASN1ConstrainedTag)(ChildTag.GetField(ChildTag.AddField(true))));
				Value.TagId = 0x30;
				TElASN1SimpleTag  A = ((TElASN1SimpleTag)(Value.GetField(Value.AddField(false))));
				A.TagId = 6;
				A.Content = FTypes[k];
				A = ((TElASN1SimpleTag)(Value.GetField(Value.AddField(false))));
				A.TagId = (byte)FTags[k];
				A.Content = FValues[k];
			}
			return true;
		}

	/// <summary>
	/// Uses a fresh converter with default settings, so the output starts with "/" and uses "/"
	/// between pairs.
	/// </summary>
	public string SaveToDNString()
	{
		TElRDNConverter  RDNConverter = new TElRDNConverter();
		try
		{
			return RDNConverter.SaveToDNString(this);
		}
		finally
		{
			object _ = RDNConverter; SBUtils.__Global.FreeAndNil(ref _); RDNConverter = (TElRDNConverter)_;
		}
	}

		public byte[] SaveToBuffer()
		{
      byte[] result = null;
			TElASN1ConstrainedTag  Tag = new TElASN1ConstrainedTag();
			try
			{
				SaveToTag(Tag);
				int  Offset = 0;
				// Same size-then-write pattern as above; when the second write fails, the result
				// is an empty array rather than a partial encoding.
				Tag.SaveToBuffer(ref result, 0, ref Offset);
				SBUtils.__Global.SetLength(ref result, Offset);
				if (Tag.SaveToBuffer(ref result, 0, ref Offset))
					SBUtils.__Global.SetLength(ref result, Offset);
				else
					SBUtils.__Global.SetLength(ref result, 0);
			}
			finally
			{
				object _ = Tag; SBUtils.__Global.FreeAndNil(ref _); Tag = (TElASN1ConstrainedTag)_;
			}
			return result;
		}

		/// <summary>
		/// Returns the new index. Count is raised first so the slot exists, then the OID and value
		/// are stored as clones. The group is set one above the previous entry's, so each added
		/// attribute becomes its own SET. A Tag of 0 means the default tag 4.
		/// </summary>
		public int Add(byte[] OID, byte[] Value, byte Tag = 0)
		{

			int  result = Count;
			Count = Count + 1;
			set_OIDs(result, SBUtils.__Global.CloneArray(OID));
			this[result] = SBUtils.__Global.CloneArray(Value);
			int G;
			if (result == 0)
			{
				G = 0;
			}
			else
			{
				G = (int)(get_Groups(result - 1)) + 1;
			}
			set_Groups(result, G);
			if (Tag != 0)
			{
				set_Tags(result, Tag);
			}
			else
			{
				set_Tags(result, 4);
			}
			return result;
		}

		/// <summary>
		/// Out-of-range indexes are ignored, and the groups of the remaining entries are not
		/// renumbered.
		/// </summary>
		public void Remove(int Index)
		{
			if ((Index >= 0) && (Index < FTypes.Count))
			{
        FTypes.Delete(Index);
        FValues.Delete(Index);
        FNormValues.RemoveAt(Index);      
        FGroups.RemoveAt(Index);
		FTags.RemoveAt(Index);
			}
		}

		/// <summary>
		/// Returns the first index whose OID bytes equal OID by content, or -1 if none match.
		/// </summary>
		public int IndexOf(byte[] OID)
		{
			int  result = -1;
			int stop09 = FTypes.Count - 1;
			for (int k = 0; k <= stop09; k++)
			{
				if (SBUtils.__Global.CompareContent(FTypes[k], OID))
				{
					result = k;
					break;
				}
			}
			return result;
		}

		public void Clear()
		{
      FTypes.Clear();
      FValues.Clear();
	    FNormValues.Clear();
      FGroups.Clear();
	  FTags.Clear();
		}

		/// <summary>
		/// A null list is skipped; otherwise the list is cleared and filled with the matching
		/// values in entry order.
		/// </summary>
		public void GetValuesByOID(byte[] OID, TElByteArrayList Values)
		{
			if (Values == null)
			{
				return;
			}
			Values.Clear();
			int stop10 = FTypes.Count - 1;
			for (int k = 0; k <= stop10; k++)
			{
				if (SBUtils.__Global.CompareContent(FTypes[k], OID))
				{
					Values.Add(FValues[k]);
				}
			}
		}

		/// <summary>
		/// No match yields EmptyArray rather than null.
		/// </summary>
		public byte[] GetFirstValueByOID(byte[] OID)
		{
			byte[] result = null;
			TElByteArrayList  Values = new TElByteArrayList();
			try
			{
				GetValuesByOID(OID, Values);
				if (Values.Count > 0)
				{
					result = Values[0];
				}
				else
				{
					result = SBUtils.__Global.EmptyArray();
				}
			}
			finally
			{
				object _ = Values; SBUtils.__Global.FreeAndNil(ref _); Values = (TElByteArrayList)_;
			}
			return result;
		}

		public string GetStringValuesByOID(byte[] OID)
		{
			return GetStringValuesByOID(OID, ",", false);
		}

		/// <summary>
		/// Decodes each matching value by its tag and joins them with ValueSeparator. The separator
		/// is added only once result is non-empty, so an empty first value adds none. Optional
		/// escaping applies RDNEncodeSpecialCharacters to each value.
		/// </summary>
		public string GetStringValuesByOID(byte[] OID, string ValueSeparator, bool EncodeSpecialChars)
		{
			string  result = SBStrUtils.__Global.EmptyString;
			int stop12 = FTypes.Count - 1;
			for (int k = 0; k <= stop12; k++)
			{
				if (SBUtils.__Global.CompareContent(FTypes[k], OID))
				{
					if ((result == null ? 0 : result.Length) > 0)
						result = result + ValueSeparator;
					var V = SBASN1Tree.__Global.ASN1ReadString((byte[])this[k], get_Tags(k));
					
					if (EncodeSpecialChars)
						V = __Global.RDNEncodeSpecialCharacters(V);

					result = result + V;
				}
			}
			return result;
		}

		public string GetFirstStringValueByOID(byte[] OID)
		{
			return GetFirstStringValueByOID(OID, false);
		}

	/// <summary>
	/// Only the first matching entry is decoded; no match gives EmptyString.
	/// </summary>
	public string GetFirstStringValueByOID(byte[] OID, bool EncodeSpecialChars)
	{
		string  result = SBStrUtils.__Global.EmptyString;
		int stop11 = FTypes.Count - 1;
		for (int k = 0; k <= stop11; k++)
		{
			if (SBUtils.__Global.CompareContent(FTypes[k], OID))
			{
				result = SBASN1Tree.__Global.ASN1ReadString((byte[])this[k], get_Tags(k));
				if (EncodeSpecialChars)
				    result = __Global.RDNEncodeSpecialCharacters(result);

				return result;
			}
		}
		return result;
	}

		/// <summary>
		/// True when every entry of RDN finds some entry here with equal OID and value bytes, and
		/// an equal tag unless IgnoreTags. Matches are not consumed, so two identical entries in
		/// RDN can both match one entry here. An empty RDN gives true.
		/// </summary>
		public bool Contains(TElRelativeDistinguishedName RDN, bool IgnoreTags)
		{
			bool  result = true;
			int stop13 = RDN.Count - 1;
			for (int k = 0; k <= stop13; k++)
			{
				byte[]  OID = RDN.get_OIDs(k);
				byte[]  Value = RDN[k];
				int  Tag = RDN.get_Tags(k);
				bool  Next = false;
				int stop14 = Count - 1;
				for (int j = 0; j <= stop14; j++)
				{
					if ((SBUtils.__Global.CompareContent(get_OIDs(j), OID) && SBUtils.__Global.CompareContent(this[j], Value)) && (IgnoreTags || ( (int)(get_Tags(j)) == Tag )))
					{
						Next = true;
						break;
					}
				}
				if (!Next)
				{
					result = false;
					break;
				}
			}
			return result;
		}

	/// <summary>
	/// The indexer is exposed under the name Values; setting through it also clears the cached
	/// normalized text.
	/// </summary>
	[System.Runtime.CompilerServices.IndexerName("Values")]
	public byte[] this[int Index]
	{
		get
		{
			return GetValues(Index);
		}
		set
		{
			SetValues(Index, value);
		}
	}

	public string get_NormValues(int Index)
	{
		return GetNormValues(Index);
	}

	public void set_NormValues(int Index, string value)
	{
		SetNormValues(Index, value);
	}

	public byte[] get_OIDs(int Index)
	{
		return GetOIDs(Index);
	}

	public void set_OIDs(int Index, byte[] value)
	{
		SetOIDs(Index, value);
	}

	public byte get_Tags(int Index)
	{
		return GetTags(Index);
	}

	public void set_Tags(int Index, byte value)
	{
		SetTags(Index, value);
	}

	public int get_Groups(int Index)
	{
		return GetGroup(Index);
	}

	public void set_Groups(int Index, int value)
	{
		SetGroup(Index, value);
	}

	/// <summary>
	/// Setting Count pads or trims all five lists through SetCount.
	/// </summary>
	public Int32 Count
	{
		get
		{
			return GetCount();
		}
		set
		{
			SetCount(value);
		}
	}
	}
}
