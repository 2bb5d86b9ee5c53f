using System;
using System.Collections;
using System.Linq;
using System.Runtime.InteropServices;
using SBUtils;
using SBASN1;
using SBASN1Tree;
using SBRDN;
using static SBUtils.__Global;
namespace SBPKCS7Utils
{
	//****************************************************************************
	// Module containing PKCS#7 classes and utils.............
	//****************************************************************************
	//---------------------------------------------------------------------------
	// Common
	//---------------------------------------------------------------------------
	[ComVisibleAttribute(true)]
	public class __Global
	{
		#region Constants

/// <summary>
/// Error facility for PKCS#7 errors.
/// </summary>
public const int ERROR_FACILITY_PKCS7 = 0x1e00;

/// <summary>
/// Invalid ASN.1 data.
/// </summary>
public const int SB_PKCS7_ERROR_INVALID_ASN_DATA = 0x1e01;

/// <summary>
/// No data (optional element missing).
/// </summary>
public const int SB_PKCS7_ERROR_NO_DATA = 0x1e02;

/// <summary>
/// Invalid content info SEQUENCE.
/// </summary>
public const int SB_PKCS7_ERROR_INVALID_CONTENT_INFO = 0x1e03;

/// <summary>
/// Unknown data type.
/// </summary>
public const int SB_PKCS7_ERROR_UNKNOWN_DATA_TYPE = 0x1e04;

/// <summary>
/// Invalid data.
/// </summary>
public const int SB_PKCS7_ERROR_INVALID_DATA = 0x1e05;

/// <summary>
/// Invalid Enveloped-Data.
/// </summary>
public const int SB_PKCS7_ERROR_INVALID_ENVELOPED_DATA = 0x1e06;

/// <summary>
/// Invalid Enveloped-Data version.
/// </summary>
public const int SB_PKCS7_ERROR_INVALID_ENVELOPED_DATA_VERSION = 0x1e07;

/// <summary>
/// Invalid Enveloped-Data content.
/// </summary>
public const int SB_PKCS7_ERROR_INVALID_ENVELOPED_DATA_CONTENT = 0x1e08;

/// <summary>
/// Invalid recipient infos.
/// </summary>
public const int SB_PKCS7_ERROR_INVALID_RECIPIENT_INFOS = 0x1e09;

/// <summary>
/// Invalid recipient info.
/// </summary>
public const int SB_PKCS7_ERROR_INVALID_RECIPIENT_INFO = 0x1e0a;

/// <summary>
/// Invalid recipient info version.
/// </summary>
public const int SB_PKCS7_ERROR_INVALID_RECIPIENT_INFO_VERSION = 0x1e0b;

/// <summary>
/// Invalid recipient info key.
/// </summary>
public const int SB_PKCS7_ERROR_INVALID_RECIPIENT_INFO_KEY = 0x1e0c;

/// <summary>
/// Invalid issuer.
/// </summary>
public const int SB_PKCS7_ERROR_INVALID_ISSUER = 0x1e0d;

/// <summary>
/// Invalid algorithm identifier.
/// </summary>
public const int SB_PKCS7_ERROR_INVALID_ALGORITHM = 0x1e0e;

/// <summary>
/// Invalid Signed-Data.
/// </summary>
public const int SB_PKCS7_ERROR_INVALID_SIGNED_DATA = 0x1e0f;

/// <summary>
/// Invalid Signed-Data version.
/// </summary>
public const int SB_PKCS7_ERROR_INVALID_SIGNED_DATA_VERSION = 0x1e10;

/// <summary>
/// Invalid signer infos.
/// </summary>
public const int SB_PKCS7_ERROR_INVALID_SIGNER_INFOS = 0x1e11;

/// <summary>
/// Invalid signer info version.
/// </summary>
public const int SB_PKCS7_ERROR_INVALID_SIGNER_INFO_VERSION = 0x1e12;

/// <summary>
/// Invalid signer info.
/// </summary>
public const int SB_PKCS7_ERROR_INVALID_SIGNER_INFO = 0x1e13;

/// <summary>
/// Internal error.
/// </summary>
public const int SB_PKCS7_ERROR_INTERNAL_ERROR = 0x1e14;

/// <summary>
/// Invalid attributes.
/// </summary>
public const int SB_PKCS7_ERROR_INVALID_ATTRIBUTES = 0x1e15;

/// <summary>
/// Invalid digested data.
/// </summary>
public const int SB_PKCS7_ERROR_INVALID_DIGESTED_DATA = 0x1E16;

/// <summary>
/// Invalid digested data version.
/// </summary>
public const int SB_PKCS7_ERROR_INVALID_DIGESTED_DATA_VERSION = 0x1E17;

/// <summary>
/// Invalid encrypted data.
/// </summary>
public const int SB_PKCS7_ERROR_INVALID_ENCRYPTED_DATA = 0x1E18;

/// <summary>
/// Invalid encrypted data version.
/// </summary>
public const int SB_PKCS7_ERROR_INVALID_ENCRYPTED_DATA_VERSION = 0x1E19;

/// <summary>
/// Invalid signed-and-enveloped data.
/// </summary>
public const int SB_PKCS7_ERROR_INVALID_SIGNED_AND_ENVELOPED_DATA = 0x1E1A;

/// <summary>
/// Invalid signed-and-enveloped data version.
/// </summary>
public const int SB_PKCS7_ERROR_INVALID_SIGNED_AND_ENVELOPED_DATA_VERSION = 0x1E1B;

/// <summary>
/// Invalid authenticated data.
/// </summary>
public const int SB_PKCS7_ERROR_INVALID_AUTHENTICATED_DATA = 0x1E1C;

/// <summary>
/// Invalid authenticated data version.
/// </summary>
public const int SB_PKCS7_ERROR_INVALID_AUTHENTICATED_DATA_VERSION = 0x1E1D;

/// <summary>
/// Invalid compressed data.
/// </summary>
public const int SB_PKCS7_ERROR_INVALID_COMPRESSED_DATA = 0x1E1E;

/// <summary>
/// Invalid compressed data content.
/// </summary>
public const int SB_PKCS7_ERROR_INVALID_COMPRESSED_DATA_CONTENT = 0x1E1F;

/// <summary>
/// Invalid timestamped data.
/// </summary>
public const int SB_PKCS7_ERROR_INVALID_TIMESTAMPED_DATA = 0x1E20;

/// <summary>
/// Invalid timestamped data version.
/// </summary>
public const int SB_PKCS7_ERROR_INVALID_TIMESTAMPED_DATA_VERSION = 0x1E21;

/// <summary>
/// Invalid timestamped data content.
/// </summary>
public const int SB_PKCS7_ERROR_INVALID_TIMESTAMPED_DATA_CONTENT = 0x1E22;

/// <summary>
/// Data encoded with indefinite length is too large.
/// </summary>
public const int SB_PKCS7_ERROR_ASN_LIMIT_EXCEEDED = 0x1E23;

/// <summary>
/// Invalid auth enveloped data.
/// </summary>
public const int SB_PKCS7_ERROR_INVALID_AUTH_ENVELOPED_DATA = 0x1E24;

/// <summary>
/// Invalid auth enveloped data version.
/// </summary>
public const int SB_PKCS7_ERROR_INVALID_AUTH_ENVELOPED_DATA_VERSION = 0x1E25;

/// <summary>
/// Invalid originator info
/// </summary>
public const int SB_PKCS7_ERROR_INVALID_ORIGINATOR_INFO = 0x1E26;

#endregion

		#region Functions

/// <summary>
/// 
/// 
/// Saves attributes to ASN.1 tree.
/// 
/// Parameters:
/// 
/// Tag The tag to fill.
/// 
/// Attributes Attributes to save.
/// 
/// 
/// TagID ID of the tag to use.
/// 
/// 
/// </summary>
public static void SaveAttributes(TElASN1ConstrainedTag Tag, TElPKCS7Attributes Attributes, byte TagID = 49)
{
	// Writes each attribute as SEQUENCE { OID, SET { values } } under Tag. The default TagID 49
	// (0x31) makes Tag a SET OF; a caller can pass another ID to give the outer tag an implicit
	// tag instead. The values and raw sequences are not touched, so the attributes are written in
	// their current order; call SortLexicographically first when canonical order is needed.
	int i;
	int ii;
	TElASN1ConstrainedTag attrSeq;
	TElASN1SimpleTag attrType;
	TElASN1SimpleTag attrValue;
	Tag.TagId = TagID;
	ii = Attributes.Count - 1;
	var stop = ii;
	for (i = 0; i <= stop; i++)
	{
		attrSeq = (TElASN1ConstrainedTag)Tag.GetField(Tag.AddField(true));
		attrSeq.TagId = 0x30;
		attrType = (TElASN1SimpleTag)attrSeq.GetField(attrSeq.AddField(false));
		attrType.TagId = 0x06;
		// The attribute type is written as an OBJECT IDENTIFIER (0x06) whose content is the stored
		// OID bytes.
		attrType.Content = Attributes.FAttributes[i];
		attrSeq = (TElASN1ConstrainedTag)attrSeq.GetField(attrSeq.AddField(true));
		attrSeq.TagId = 0x31;
		int ii2 = Attributes.get_Values(i).Count - 1;
		var stop2 = ii2;
		for (var j = 0; j <= stop2; j++)
		{
			// WriteHeader is false because each stored value already holds a complete encoded
			// element with its own tag and length. This matches how ProcessAttributes stores them.
			// Writing a header here would wrap every value a second time.
			attrValue = (TElASN1SimpleTag)attrSeq.GetField(attrSeq.AddField(false));
			attrValue.WriteHeader = false;
			attrValue.Content = Attributes.get_Values(i)[j];
		}
	}
}

/// <summary>
/// 
/// Parses the ASN.1 attribute tree.
/// 
/// Parameters:
/// 
/// Tag The parsed tag.
/// 
/// Attributes Attributes to fill.
/// 
/// </summary>
public static int ProcessAttributes(TElASN1CustomTag Tag, TElPKCS7Attributes Attributes)
{
	// Returns 0 on success or SB_PKCS7_ERROR_INVALID_ATTRIBUTES. The collection is emptied first,
	// so on an error it holds only the attributes parsed before the bad one. An empty constrained
	// tag gives 0 and an empty collection.
	int result = default;
	TElASN1ConstrainedTag attrSeq;
	int temppos;
	int ii;
	int i;
	byte[] attrTypeTempValue = null;
	byte[] rawData = null;
	Attributes.Count = 0;
	if (!Tag.IsConstrained)
	{
		result = SB_PKCS7_ERROR_INVALID_ATTRIBUTES;
		return result;
	}

	ii = ((TElASN1ConstrainedTag)Tag).Count - 1;
	var stop = ii;
	for (i = 0; i <= stop; i++)
	{
		// Every child must be a constructed SEQUENCE (0x30); any other element rejects the whole
		// set.
		if (!((TElASN1ConstrainedTag)Tag).GetField(i).IsConstrained || ((TElASN1ConstrainedTag)Tag).GetField(i).TagId != 0x30)
		{
			result = SB_PKCS7_ERROR_INVALID_ATTRIBUTES;
			return result;
		}

		attrSeq = (TElASN1ConstrainedTag)((TElASN1ConstrainedTag)Tag).GetField(i);
		// Encoding runs twice on purpose. The first SaveToBuffer, into an empty buffer, only
		// advances temppos to the size needed; the buffer is then resized and the second call
		// writes the bytes. The result is the full encoding of this attribute SEQUENCE, kept as
		// its raw sequence for sorting.
		temppos = 0;
		SetLength(ref rawData, temppos);
		attrSeq.SaveToBuffer(ref rawData, ref temppos);
		SetLength(ref rawData, temppos);
		attrSeq.SaveToBuffer(ref rawData, ref temppos);
		// Field 0 must be a primitive OID (0x06) and field 1 a constructed SET (0x31).
		if (attrSeq.Count < 2 || attrSeq.GetField(0).IsConstrained || attrSeq.GetField(0).TagId != 0x06)
		{
			result = SB_PKCS7_ERROR_INVALID_ATTRIBUTES;
			return result;
		}

		if (!attrSeq.GetField(1).IsConstrained || attrSeq.GetField(1).TagId != 0x31)
		{
			result = SB_PKCS7_ERROR_INVALID_ATTRIBUTES;
			return result;
		}

		// The count grows one attribute at a time, so the OID, raw sequence and value lists stay
		// the same length when parsing stops early.
		Attributes.Count = i + 1;
		Attributes[i] = CloneArray(((TElASN1SimpleTag)attrSeq.GetField(0)).Content);
		Attributes.set_RawAttributeSequences(i, CloneArray(rawData));
		attrSeq = (TElASN1ConstrainedTag)attrSeq.GetField(1);
		int ii2 = attrSeq.Count - 1;
		var stop2 = ii2;
		for (var j = 0; j <= stop2; j++)
		{
			// Each value is stored as its whole encoding, tag and length included, using the same
			// size-then-write pattern. SaveAttributes relies on this when it writes values with
			// WriteHeader set to false.
			temppos = 0;
			SetLength(ref attrTypeTempValue, temppos);
			attrSeq.GetField(j).SaveToBuffer(ref attrTypeTempValue, ref temppos);
			SetLength(ref attrTypeTempValue, temppos);
			attrSeq.GetField(j).SaveToBuffer(ref attrTypeTempValue, ref temppos);
			Attributes.get_Values(i).Add(attrTypeTempValue);
		}
	}
	ReleaseArrays(ref attrTypeTempValue, ref rawData);
	return result;
}

/// <summary>
/// Parses algorithm identifier
/// </summary>
/// <param name="Tag">The tag to parse</param>
/// <param name="Algorithm">Resulting algorithm</param>
/// <param name="Params">Resulting parameters</param>
/// <param name="ImplicitTagging">Indicates if we allowed that the tag passed in "Tag" param had machine generated tag id.</param>
public static int ProcessAlgorithmIdentifier(TElASN1CustomTag Tag, ref byte[] Algorithm, ref byte[] Params, bool ImplicitTagging = false)
{
	// Returns 0 on success or SB_PKCS7_ERROR_INVALID_ALGORITHM. With ImplicitTagging the outer tag
	// ID is not checked, but the tag must still be constructed.
	int result = default;
	int tempBufSize;
	if (!Tag.IsConstrained || !ImplicitTagging && Tag.TagId != 0x30)
	{
		result = SB_PKCS7_ERROR_INVALID_ALGORITHM;
		return result;
	}

	// An AlgorithmIdentifier holds an OID and at most one parameters element, so only 1 or 2
	// fields are accepted.
	if (((TElASN1ConstrainedTag)Tag).Count > 2 || ((TElASN1ConstrainedTag)Tag).Count < 1)
	{
		result = SB_PKCS7_ERROR_INVALID_ALGORITHM;
		return result;
	}

	if (((TElASN1ConstrainedTag)Tag).GetField(0).IsConstrained || ((TElASN1ConstrainedTag)Tag).GetField(0).TagId != 0x06)
	{
		result = SB_PKCS7_ERROR_INVALID_ALGORITHM;
		return result;
	}

	Algorithm = ((TElASN1SimpleTag)((TElASN1ConstrainedTag)Tag).GetField(0)).Content;
	// Params receives the complete encoding of the second field, header included, whatever its
	// type. When there is no second field, Params is set to an empty array, which
	// SaveAlgorithmIdentifier treats as having no parameters.
	if (((TElASN1ConstrainedTag)Tag).Count == 2)
	{
		if (((TElASN1ConstrainedTag)Tag).GetField(1).IsConstrained)
		{
			// This is the size-then-write pattern again: the first call measures, the buffer is
			// resized, then the second call writes.
			tempBufSize = 0;
			SetLength(ref Params, tempBufSize);
			((TElASN1ConstrainedTag)((TElASN1ConstrainedTag)Tag).GetField(1)).SaveToBuffer(ref Params, ref tempBufSize);
			SetLength(ref Params, tempBufSize);
			((TElASN1ConstrainedTag)((TElASN1ConstrainedTag)Tag).GetField(1)).SaveToBuffer(ref Params, ref tempBufSize);
			SetLength(ref Params, tempBufSize);
		}
		else
		{
			tempBufSize = 0;
			SetLength(ref Params, tempBufSize);
			((TElASN1SimpleTag)((TElASN1ConstrainedTag)Tag).GetField(1)).SaveToBuffer(ref Params, ref tempBufSize);
			SetLength(ref Params, tempBufSize);
			((TElASN1SimpleTag)((TElASN1ConstrainedTag)Tag).GetField(1)).SaveToBuffer(ref Params, ref tempBufSize);
			SetLength(ref Params, tempBufSize);
		}
	}
	else
		Params = EmptyArray();
	return result;
}

/// <summary>
/// Saves algorithm identifier to ASN.1 tree.
/// </summary>
/// <param name="Tag">Tag to save identifier to.</param>
/// <param name="Algorithm">Algorithm to save.</param>
/// <param name="Params">Algorithm params.</param>
/// <param name="ImplicitTag">Implicit tag ID.</param>
/// <param name="WriteNullIfParamsAreEmpty">Indicates if we should write NULL AlgID parameter if we actually do not have algorithm parameters.</param>
public static void SaveAlgorithmIdentifier(TElASN1ConstrainedTag Tag, byte[] Algorithm, byte[] Params, byte ImplicitTag = 0, bool WriteNullIfParamsAreEmpty = true)
{
	// An ImplicitTag of 0 means use the universal SEQUENCE tag (0x30). Any other value replaces
	// it.
	if (ImplicitTag == 0)
		Tag.TagId = 0x30;
	else
		Tag.TagId = ImplicitTag;
	var Val = (TElASN1SimpleTag)Tag.GetField(Tag.AddField(false));
	Val.TagId = 0x06;
	Val.Content = CloneArray(Algorithm);
	// Empty or null Params with WriteNullIfParamsAreEmpty set to true produces an explicit NULL
	// (0x05, no content). With it set to false, only the OID is written. Non-empty Params is
	// already a full encoding, so it is written without an added header.
	if ((Params != null && Params.Length > 0) || WriteNullIfParamsAreEmpty)
	{
		Val = (TElASN1SimpleTag)Tag.GetField(Tag.AddField(false));
		Val.Content = CloneArray(Params);
		if (Params == null || Params.Length == 0)
			Val.TagId = 0x05;
		else
			Val.WriteHeader = false;
	}
}

		#endregion

	}

	[ComVisibleAttribute(true)]
	public class Unit : __Global
	{
		public Unit()
		{
		}
	}
	//---------------------------------------------------------------------------
	// TElPKCS7Attributes
	//---------------------------------------------------------------------------
	[ComVisibleAttribute(true)]
	public class TElPKCS7Attributes : TSBDisposableBase
	{
		#region Fields

/// <summary>
/// The three lists are parallel: index i in each describes the same attribute. SetCount, Remove and
/// QuickSort change all three together to keep them aligned.
/// </summary>
internal TElByteArrayList FAttributes;
internal TElByteArrayList FRawAttributeSequences;
internal ArrayList FValues;
#endregion


		#region Methods
/// <summary>
/// This is a Hoare-style quicksort over [L, R] keyed on the raw encoded sequences. Each swap moves
/// the raw sequence, the OID and the value list together. It recurses on the left part and loops on
/// the right part, which limits recursion depth. Callers must pass a valid, non-empty range.
/// </summary>
internal void QuickSort(int L, int R)
{
	int I;
	int J;
	int P;
	byte[] T = null;
	SetLength(ref T, 0);

	do
	{
		I = L;
		J = R;
		P = (L + R) >> 1;
		// The pivot value is copied before the loop because swaps may move the element that sits
		// at P.
		var tVal = get_RawAttributeSequences(P);
		while (true)
		{
			while (anm(get_RawAttributeSequences(I), tVal) < 0)
				I++;

			while (anm(get_RawAttributeSequences(J), tVal) > 0)
				J--;

			if (I <= J)
			{
				if (I != J)
				{
					T = get_RawAttributeSequences(I);
					set_RawAttributeSequences(I, get_RawAttributeSequences(J));
					set_RawAttributeSequences(J, CloneArray(T));
					T = this[I];
					this[I] = this[J];
					this[J] = CloneArray(T);
					// The value lists are swapped as object references rather than copied, so each
					// list stays owned by exactly one slot.
					object TT = FValues[I];
					FValues[I] = FValues[J];
					FValues[J] = TT;
				}
				I++;
				J--;
			}

			if (I > J)
				break;
		}

		if (L < J)
			QuickSort(L, J);

		L = I;
	}
	while (!(I >= R));
}

/// <summary>
/// This resizes all three lists to Value. Shrinking frees nothing in the removed value lists.
/// Growing adds empty OIDs, empty raw sequences and new empty value lists.
/// </summary>
internal void SetCount(int Value)
{
	if (Value < FAttributes.Count)
	{
		while (FAttributes.Count > Value)
			FAttributes.Delete(FAttributes.Count - 1);

		while (FRawAttributeSequences.Count > Value)
			FRawAttributeSequences.Delete(FRawAttributeSequences.Count - 1);

		FValues.RemoveRange(Value, FValues.Count - Value);
	}
	else if (Value > FAttributes.Count)
	{
		while (FAttributes.Count < Value)
			FAttributes.Add(EmptyArray());

		while (FRawAttributeSequences.Count < Value)
			FRawAttributeSequences.Add(EmptyArray());

		while (FValues.Count < Value)
			FValues.Add(new TElByteArrayList());
	}
}

internal int GetCount()
{
	return FAttributes.Count;
}
/// <summary>

///  Get or set an attribute.

///  Parameters:

///   Index Attribute index.

///  

/// </summary>
[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
public byte[] GetAttribute(int Index)
{
	// Returns a copy of the OID, so changing the result does not alter the collection. An index
	// past the end gives an empty array.
	byte[] result = default;
	if (Index < FAttributes.Count)
		result = CloneArray(FAttributes[Index]);
	else
		SetLength(ref result, 0);
	return result;
}

/// <summary>

/// 

/// Get or set an attribute.

/// 

/// Parameters:

/// 

/// Index Attribute index.

/// 

/// </summary>
[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
public void SetAttribute(int Index, byte[] Value)
{
	if (Index < FAttributes.Count)
		FAttributes[Index] = CloneArray(Value);
}

/// <summary>

/// 

/// Get or set attribute values list.

/// 

/// Parameters:

/// 

/// Index Attribute index.

/// 

/// </summary>
[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
public TElByteArrayList GetValues(int Index)
{
	// Returns the live list, not a copy, so adding to it changes the attribute directly. An index
	// past the end gives null.
	TElByteArrayList result;
	if (Index < FValues.Count)
		result = FValues[Index] as SBUtils.TElByteArrayList;
	else
		result = null;
	return result;
}

/// <summary>

/// 

/// Get or set raw attribute value sequence.

/// 

/// Parameters:

/// 

/// Index Attribute index.

/// 

/// </summary>
[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
public byte[] GetRawAttributeSequence(int Index)
{
	// Returns a copy of the raw sequence. An index past the end gives an empty array. An empty
	// result means the sequence has not been built yet.
	byte[] result = default;
	if (Index < FRawAttributeSequences.Count)
		result = CloneArray(FRawAttributeSequences[Index]);
	else
		SetLength(ref result, 0);
	return result;
}

/// <summary>

/// 

/// Get or set raw attribute value sequence.

/// 

/// Parameters:

/// 

/// Index Attribute index.

/// 

/// </summary>
[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
public void SetRawAttributeSequence(int Index, byte[] Value)
{
	if (Index < FRawAttributeSequences.Count)
		FRawAttributeSequences[Index] = CloneArray(Value);
}

/// <summary>
/// 
/// Creates and initializes a new, empty attribute collection.
/// 
/// </summary>
public TElPKCS7Attributes()
{
	FAttributes = new TElByteArrayList();
	FRawAttributeSequences = new TElByteArrayList();
	FValues = new ArrayList();
}

/// <summary>
/// 
/// Releases the attributes, their raw sequences and value lists.
/// 
/// </summary>
public override void Destroy()
{
	object TempObject = FAttributes;
	FreeAndNil(ref TempObject);
	FAttributes = (TElByteArrayList)TempObject;
	TempObject = FRawAttributeSequences;
	FreeAndNil(ref TempObject);
	FRawAttributeSequences = (TElByteArrayList)TempObject;
	// Each value list is freed before the list that holds them.
	while (FValues.Count > 0)
	{
		TempObject = FValues[0] as TElByteArrayList;
		FValues.RemoveAt(0);
		FreeAndNil(ref TempObject);
	}
	TempObject = FValues;
	FreeAndNil(ref TempObject);
	FValues = (ArrayList)TempObject;
	base.Destroy();
}

/// <summary>

/// 

/// Removes an attribute by index.

/// 

/// 

/// Parameters:

/// 

/// Index The index of the attribute.

/// 

/// </summary>
public bool Remove(int Index)
{
	TElByteArrayList TempValues;
	object TempObject;
	bool result;
	if (Index < FAttributes.Count)
	{
		// The same index is deleted from all three lists, and the removed value list is freed.
		// Returns false when the index is past the end.
		FAttributes.Delete(Index);
		FRawAttributeSequences.Delete(Index);
		TempValues = FValues[Index] as SBUtils.TElByteArrayList;
		FValues.RemoveAt(Index);
		TempObject = TempValues;
		FreeAndNil(ref TempObject);
		TempValues = (TElByteArrayList)TempObject;
		result = true;
	}
	else
		result = false;
	return result;
}

/// <summary>

/// 

/// Copies all custom attributes of the current collection to the specified collection.

/// 

/// 

/// Parameters:

/// 

/// Dest The collection to copy the values to.

/// 

/// </summary>
public void Copy(TElPKCS7Attributes Dest)
{
	int DestIndex;
	int ii;
	int I;
	int ii2;
	int J;
	if (Dest == null)
		return;
	// Appends to Dest rather than replacing its contents. If Dest already holds 2 attributes and
	// this holds 3, Dest ends with 5, and the copies land at indices 2 to 4. Every array is
	// cloned, so the two collections share no buffers.
	DestIndex = Dest.Count;
	Dest.Count = DestIndex + FAttributes.Count;
	ii = FAttributes.Count - 1;
	var stop = ii;
	for (I = 0; I <= stop; I++)
	{
		Dest.FAttributes[DestIndex + I] = CloneArray(FAttributes[I]);
		Dest.FRawAttributeSequences[DestIndex + I] = CloneArray(FRawAttributeSequences[I]);
		ii2 = get_Values(I).Count - 1;
		var stop2 = ii2;
		for (J = 0; J <= stop2; J++)
			Dest.get_Values(DestIndex + I).Add(CloneArray(get_Values(I)[J]));
	}
}

/// <summary>
///
/// Saves the attribute list into a buffer.
///
/// Parameters:
///
/// buffer The buffer to save the attributes to.
///
/// Size The size of the buffer.
///
/// Returns: TRUE if the operation succeeds, FALSE if the given buffer is too
/// small to accommodate the result.
///
/// </summary>
public bool SaveToBuffer(ref byte[] Buffer, ref int Size)
{
	bool result;
	TElASN1ConstrainedTag Tag = default;
	result = default;
	try
	{
		// The attributes are written as a SET (49) into a temporary tree. That tree is always
		// freed, even if saving throws.
		Tag = TElASN1ConstrainedTag.CreateInstance();
		__Global.SaveAttributes(Tag, this, 49);
		result = Tag.SaveToBuffer(ref Buffer, ref Size);
		return result;
	}
	finally
	{
		object TempObject = Tag;
		FreeAndNil(ref TempObject);
		Tag = (TElASN1ConstrainedTag)TempObject;
	}
}

/// <summary>
///
/// Loads the attributes from a buffer.
///
/// Parameters:
///
/// buffer The buffer to load the attributes from.
///
/// StartIndex The position in the buffer to start parsing at.
///
/// Size The number of bytes to parse.
///
/// Returns: TRUE if the operation succeeds, FALSE otherwise.
///
/// </summary>
public bool LoadFromBuffer(byte[] Buffer, int StartIndex, int Size)
{
	bool result = default;
	TElASN1ConstrainedTag Tag = default;
	result = false;
	try
	{
		Tag = TElASN1ConstrainedTag.CreateInstance();
		// The buffer must decode to exactly one top-level element, and it must be a constructed
		// SET (0x31). Any other input leaves the result false.
		if (Tag.LoadFromBuffer(Buffer, StartIndex, Size))
			if (Tag.Count == 1 && Tag.GetField(0).CheckType(0x31, true))
				result = __Global.ProcessAttributes(Tag.GetField(0), this) == 0;
		return result;
	}
	finally
	{
		object TempObject = Tag;
		FreeAndNil(ref TempObject);
		Tag = (TElASN1ConstrainedTag)TempObject;
	}
}

/// <summary>
/// 
/// Searches the attributes for the specified name.
/// 
/// Parameters:
/// 
/// Name The name to search for.
/// 
/// Returns: The index of the attribute if found, -1 otherwise.
/// 
/// </summary>
public int FindAttribute(byte[] Name)
{
	// Returns the first index whose OID bytes match Name exactly, or -1.
	int result = default;
	int ii;
	int I;
	result = -1;
	ii = FAttributes.Count - 1;
	var stop = ii;
	for (I = 0; I <= stop; I++)
		if (CompareContent(FAttributes[I], Name))
		{
			result = I;
			break;
		}
	return result;
}

/// <summary>
/// 
/// Sorts the attributes in lexicographical order.
/// 
/// Parameters:
/// 
/// 
/// </summary>
public void SortLexicographically()
{
	int i;
	int ii;
	TElASN1ConstrainedTag Attr;
	TElASN1SimpleTag attrType;
	TElASN1ConstrainedTag attrValueBuf;
	TElASN1SimpleTag attrValue;
	int tempPos;
	byte[] tempBuf = null;
	if (Count == 0)
		return;

	// Raw sequences are built only for attributes that lack one, because the sort compares raw
	// encodings. Attributes loaded by ProcessAttributes keep their original bytes.
	ii = Count - 1;
	var stop = ii;
	for (i = 0; i <= stop; i++)
		if ((get_RawAttributeSequences(i) ?? new byte[0]).Length == 0)
		{
			Attr = TElASN1ConstrainedTag.CreateInstance();
			try
			{
				Attr.TagId = 0x30;
				attrType = (TElASN1SimpleTag)Attr.GetField(Attr.AddField(false));
				attrType.TagId = 0x06;
				attrType.Content = FAttributes[i];
				attrValueBuf = (TElASN1ConstrainedTag)Attr.GetField(Attr.AddField(true));
				attrValueBuf.TagId = 0x31;
				int ii2 = get_Values(i).Count - 1;
				var stop2 = ii2;
				for (var j = 0; j <= stop2; j++)
				{
					attrValue = (TElASN1SimpleTag)attrValueBuf.GetField(attrValueBuf.AddField(false));
					attrValue.WriteHeader = false;
					attrValue.Content = get_Values(i)[j];
				}
				tempPos = 0;
				Attr.SaveToBuffer(ref tempBuf, ref tempPos);
				SetLength(ref tempBuf, tempPos);
				Attr.SaveToBuffer(ref tempBuf, ref tempPos);
				SetLength(ref tempBuf, tempPos);
				set_RawAttributeSequences(i, CloneArray(tempBuf));
			}
			finally
			{
				object TempObject = Attr;
				FreeAndNil(ref TempObject);
				Attr = (TElASN1ConstrainedTag)TempObject;
			}
		}

	// The sort uses byte-wise order of the full encodings, which suits a DER SET OF. QuickSort is
	// only reached when Count is at least 1.
	QuickSort(0, Count - 1);
	SBUtils.__Global.ReleaseArray(ref tempBuf);
}

/// <summary>
/// 
/// Recalculates raw attribute sequences.
/// 
/// Parameters:
/// 
/// 
/// </summary>
public void RecalculateRawAttributeSequences()
{
	int i;
	int ii;
	TElASN1ConstrainedTag Attr;
	TElASN1SimpleTag attrType;
	TElASN1ConstrainedTag attrValueBuf;
	TElASN1SimpleTag attrValue;
	int tempPos;
	byte[] tempBuf = null;

	// Only empty raw sequences are rebuilt. After changing an OID or its values, clear that
	// attribute's raw sequence first, or the old encoding is kept.
	ii = Count - 1;
	var stop = ii;
	for (i = 0; i <= stop; i++)
		if ((get_RawAttributeSequences(i) ?? new byte[0]).Length == 0)
		{
			Attr = TElASN1ConstrainedTag.CreateInstance();
			try
			{
				Attr.TagId = 0x30;
				attrType = (TElASN1SimpleTag)Attr.GetField(Attr.AddField(false));
				attrType.TagId = 0x06;
				attrType.Content = FAttributes[i];
				attrValueBuf = (TElASN1ConstrainedTag)Attr.GetField(Attr.AddField(true));
				attrValueBuf.TagId = 0x31;
				int ii2 = get_Values(i).Count - 1;
				var stop2 = ii2;
				for (var j = 0; j <= stop2; j++)
				{
					attrValue = (TElASN1SimpleTag)attrValueBuf.GetField(attrValueBuf.AddField(false));
					attrValue.WriteHeader = false;
					attrValue.Content = get_Values(i)[j];
				}
				tempPos = 0;
				Attr.SaveToBuffer(ref tempBuf, ref tempPos);
				SetLength(ref tempBuf, tempPos);
				Attr.SaveToBuffer(ref tempBuf, ref tempPos);
				SetLength(ref tempBuf, tempPos);
				set_RawAttributeSequences(i, CloneArray(tempBuf));
			}
			finally
			{
				object TempObject = Attr;
				FreeAndNil(ref TempObject);
				Attr = (TElASN1ConstrainedTag)TempObject;
			}
		}
}

/// <summary>
/// 
/// Removes all attributes.
/// 
/// Parameters:
/// 
/// 
/// </summary>
public void Clear()
{
	FAttributes.Clear();
	FRawAttributeSequences.Clear();
	while (FValues.Count > 0)
	{
		var temp = FValues[0] as TElByteArrayList;
		FValues.RemoveAt(0);
		object tmp = temp;
		SBUtils.__Global.FreeAndNil(ref tmp);
		temp = (TElByteArrayList)tmp;
	}
}

		#endregion

		#region Properties

/// <summary>
/// 
/// Returns the attribute with the specified index.
/// 
/// Parameters:
/// 
/// Index The attribute index.
/// 
/// 
/// </summary>
[System.Runtime.CompilerServices.IndexerName("Attributes")]
public byte[] this[int Index]
{
	get
	{
		return GetAttribute(Index);
	}
	set
	{
		SetAttribute(Index, value);
	}
}

public TElByteArrayList get_Values(int Index)
{
	return GetValues(Index);
}

public byte[] get_RawAttributeSequences(int Index)
{
	return GetRawAttributeSequence(Index);
}

public void set_RawAttributeSequences(int Index, byte[] value)
{
	SetRawAttributeSequence(Index, value);
}

/// <summary>
/// 
/// Retrieves the number of attributes that are currently present in this collection.
/// 
/// Parameters:
/// 
/// 
/// </summary>
public int Count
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
		#endregion

		#region Native

        /// <summary>
        /// Compares the byte arrays as unsigned bytes after right-padding the shorter one with
        /// zeros; null counts as empty. For example, {0x31, 0x05} against {0x31} compares 0x05 with
        /// a padding 0 and returns 5. A shorter array that differs from the longer one only by
        /// trailing zeros compares equal to it. The sign of the result gives the order.
        /// </summary>
        int anm(byte[] A, byte[] B)
        {
	byte[] ATemp = null;
	byte[] BTemp = null;
	int ALen;
	int BLen;
	int MaxLen;
	int I;
	int K;
	int result;
	ALen = A == null? 0: A.Length;
	BLen = B == null? 0: B.Length;
	MaxLen = (int)SBUtils.__Global.Max(ALen, BLen);
	SBUtils.__Global.SetLength(ref ATemp, MaxLen);
	SBUtils.__Global.SetLength(ref BTemp, MaxLen);
	SBMove(A, 0, ATemp, 0, ALen);
	SBMove(B, 0, BTemp, 0, BLen);
	SBUtils.__Global.FillChar(ATemp, MaxLen - ALen, 0x0, 0);
	SBUtils.__Global.FillChar(BTemp, MaxLen - BLen, 0x0, 0);
	K = 0;
	var stop = MaxLen - 1;
	for (I = 0; I <= stop; I++)
	{
		K = ATemp[I] - BTemp[I];
		if (K != 0)
			break;
	}
	SBUtils.__Global.ReleaseArray(ref ATemp);
	SBUtils.__Global.ReleaseArray(ref BTemp);
	result = K;
	return result;
}
#endregion

	}
	//---------------------------------------------------------------------------
	// TElPKCS7Issuer
	//---------------------------------------------------------------------------
	[ComVisibleAttribute(true)]
	public class TElPKCS7Issuer : TSBDisposableBase
	{
		#region Fields

protected internal TElRelativeDistinguishedName FIssuer;
protected internal byte[] FSerialNumber;
protected internal byte[] FSubjectKeyIdentifier;
protected internal TSBPKCS7IssuerType FIssuerType;
#endregion


		#region Methods

// setters
protected internal void SetSerialNumber(byte[] V)
{
	FSerialNumber = SBUtils.__Global.CloneArray(V);
}

protected internal void SetSubjectKeyIdentifier(byte[] V)
{
	FSubjectKeyIdentifier = SBUtils.__Global.CloneArray(V);
}

public TElPKCS7Issuer()
{
	FIssuer = new TElRelativeDistinguishedName();
	FIssuerType = TSBPKCS7IssuerType.itIssuerAndSerialNumber;
}

public override void Destroy()
{
	object temp = FIssuer;
	FreeAndNil(ref temp);
	FIssuer = (TElRelativeDistinguishedName)temp;
	ReleaseArrays(ref FSerialNumber, ref FSubjectKeyIdentifier);
	base.Destroy();
}

/// <summary>
/// The serial number and key identifier are copied as new arrays. The issuer name is copied into
/// the existing FIssuer object, so references to Issuer stay valid.
/// </summary>
public void Assign(TElPKCS7Issuer Source)
{
	FSerialNumber = CloneArray(Source.FSerialNumber);
	FIssuer.Assign(Source.FIssuer);
	FIssuerType = Source.IssuerType;
	FSubjectKeyIdentifier = CloneArray(Source.SubjectKeyIdentifier);
}

/// <summary>
/// Restores the state of a new object: empty arrays, an empty name, and the
/// issuer-and-serial-number type.
/// </summary>
public void Reset()
{
	FSerialNumber = EmptyArray();
	FIssuer.Clear();
	FIssuerType = TSBPKCS7IssuerType.itIssuerAndSerialNumber;
	FSubjectKeyIdentifier = EmptyArray();
}

		#endregion

		#region Properties

/// <summary>
/// 
/// Specifies the issuer of recipient's certificate.
/// 
/// 
/// </summary>
public TElRelativeDistinguishedName Issuer
{
	get
	{
		return FIssuer;
	}
}

/// <summary>
/// 
/// Specifies the serial number of recipient's certificate.
/// 
/// 
/// </summary>
public byte[] SerialNumber
{
	// Returns the stored array itself, not a copy. The setter, by contrast, stores a copy of what
	// it is given.
	get
	{
		return FSerialNumber;
	}
	set
	{
		SetSerialNumber(value);
	}
}

/// <summary>
/// 
/// Specifies the subject key identifier of recipient's certificate.
/// 
/// 
/// </summary>
public byte[] SubjectKeyIdentifier
{
	get
	{
		return FSubjectKeyIdentifier;
	}
	set
	{
		SetSubjectKeyIdentifier(value);
	}
}

/// <summary>
/// 
/// Specifies the type of the issuer.
/// 
/// 
/// </summary>
public TSBPKCS7IssuerType IssuerType
{
	get
	{
		return FIssuerType;
	}
	set
	{
		FIssuerType = value;
	}
}
		#endregion

	}
}
