/*
 * Converts three CMS signed-attribute values to and from DER through the SBASN1Tree tag tree: a
 * signature policy with its list of qualifiers, content hints, and a content reference. Each
 * property class keeps its data in fields, and its setters raise FRecalculateValue. GetValue
 * rebuilds the encoding only while that flag is set, stores it in FValue, and otherwise hands back
 * a copy of FValue. SetValue parses bytes back into the fields. TElCMSSignaturePolicy owns
 * TElCMSSigPolicyQualifier objects, and each qualifier writes or reads one element of the policy's
 * qualifier sequence through SaveToTag and LoadFromTag.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;


using SBConstants;
using SBStrUtils;
using SBUtils;
using SBX509;

using SBASN1Tree;

using static SBConstants.__Global;
using static SBStrUtils.__Global;
using static SBUtils.__Global;
using static SBASN1Tree.__Global;
using static SBCMS.__Global;


namespace SBCMS {

/// <summary>
/// One policy qualifier, which is a sequence of an OID followed by one body element. The body is an
/// IA5String URI, a user notice (an optional organization with notice numbers, plus optional
/// explicit text), or, for any other OID, the raw encoded element kept as is.
/// </summary>
[ComVisible(true)]
public class TElCMSSigPolicyQualifier : TSBDisposableBase
{
/// <summary>
/// On save, FID is used only for the custom kind; the URI and user-notice branches write their
/// fixed OIDs instead. LoadFromTag sets FID for every kind.
/// </summary>
protected internal byte[] FID;
protected internal TSBSigPolicyQualifierType FQualifierType;
protected internal string FURI;
protected internal string FExplicitText;
protected internal string FOrganization;
/// <summary>
/// Holds boxed ints. A slot made by AddNoticeNumber holds null until it is assigned, and the
/// unboxing cast in GetNoticeNumber fails on null.
/// </summary>
protected internal ArrayList FNoticeNumbers;
/// <summary>
/// Holds the second element complete with its own header, as filled by LoadFromTag, and is written
/// back without an added header.
/// </summary>
protected internal byte[] FCustomData;
/// <summary>
/// Chooses between UTF8String and tag 26 for both the organization and the explicit text, so both
/// strings always share one encoding on save.
/// </summary>
protected internal bool FUseUTF8;
/// <summary>
/// Fills the caller's tag in place. The OID field goes first, and the body fields follow in the
/// order the user-notice syntax expects.
/// </summary>
protected internal void SaveToTag(TElASN1ConstrainedTag Tag)
{
byte[] StrContent = null;
try
{
Tag.TagId = SBASN1.__Global.SB_ASN1_SEQUENCE;
TElASN1SimpleTag _tag = (TElASN1SimpleTag)Tag.GetField(Tag.AddField(false));
_tag.TagId = SBASN1.__Global.SB_ASN1_OBJECT;
switch (FQualifierType)
{
  case TSBSigPolicyQualifierType.spqtURI:
    _tag.Content = SB_OID_SPQ_URI;
    _tag = (TElASN1SimpleTag)Tag.GetField(Tag.AddField(false));
    _tag.TagId = SBASN1.__Global.SB_ASN1_IA5STRING;
    {
      byte[] Content = BytesOfString(FURI);
      _tag.Content = Content;
      ReleaseArray(ref Content);
    }
    break;
  case TSBSigPolicyQualifierType.spqtUserNotice:
    _tag.Content = SB_OID_SPQ_UNOTICE;
    TElASN1ConstrainedTag UN;
    UN = (TElASN1ConstrainedTag)Tag.GetField(Tag.AddField(true));
    UN.TagId = SBASN1.__Global.SB_ASN1_SEQUENCE;
    // The notice reference is written when either part is present. Both of its fields are then
    // written: an empty organization string or an empty integer sequence stands in for the missing
    // part.
    if (((FOrganization != null) ? FOrganization.Length : 0) > 0 || NoticeNumberCount > 0)
    {
      TElASN1ConstrainedTag NRField = (TElASN1ConstrainedTag)UN.GetField(UN.AddField(true));
      NRField.TagId = SBASN1.__Global.SB_ASN1_SEQUENCE;
      _tag = (TElASN1SimpleTag)NRField.GetField(NRField.AddField(false));
      if (FUseUTF8)
      {
        _tag.TagId = SB_ASN1_UTF8STRING;
        StrContent = StrToUTF8(FOrganization);
      }
      else
      {
        _tag.TagId = 26;
        StrContent = BytesOfString(FOrganization);
      }
      _tag.Content = StrContent;
      TElASN1ConstrainedTag NSeq = (TElASN1ConstrainedTag)NRField.GetField(NRField.AddField(true));
      NSeq.TagId = SBASN1.__Global.SB_ASN1_SEQUENCE;
      // Loop idiom used across this code: with count 3, i becomes 3 and the body runs for indexes
      // 0, 1 and 2. With count 0 the body is skipped.
      int i = NoticeNumberCount - 1;
      int i1 = 0;
      if (i1 <= i)
      {
        i += 1;
        do
        {
          _tag = (TElASN1SimpleTag)NSeq.GetField(NSeq.AddField(false));
          _tag.TagId = SBASN1.__Global.SB_ASN1_INTEGER;
          // Reads through the indexer, so every notice number must have been assigned before
          // saving.
          ASN1WriteInteger(_tag, this[i1]);
          i1 += 1;
        } while (i1 != i);
      }
    }
    // When the organization, the notice numbers and the explicit text are all empty, the
    // user-notice sequence is written with no fields.
    if (((FExplicitText != null) ? FExplicitText.Length : 0) > 0)
    {
      _tag = (TElASN1SimpleTag)UN.GetField(UN.AddField(false));
      if (FUseUTF8)
      {
        _tag.TagId = SB_ASN1_UTF8STRING;
        StrContent = StrToUTF8(FExplicitText);
      }
      else
      {
        _tag.TagId = 26;
        StrContent = BytesOfString(FExplicitText);
      }
      _tag.Content = StrContent;
    }
    break;
  case TSBSigPolicyQualifierType.spqtCustom:
    _tag.Content = FID;
    _tag = (TElASN1SimpleTag)Tag.GetField(Tag.AddField(false));
    // The tag adds no header of its own around FCustomData, because FCustomData already carries
    // the element's tag and length.
    _tag.WriteHeader = false;
    _tag.Content = FCustomData;
    break;
}
}
finally
{
  // StrContent holds the last string encoding made above.
  ReleaseArray(ref StrContent);
}
}

/// <summary>
/// Clear runs first, so no notice numbers or strings survive from an earlier load. Any shape other
/// than a two-field sequence that starts with an OID raises error 9234.
/// </summary>
protected internal void LoadFromTag(TElASN1ConstrainedTag Tag)
{
TElCMSSigPolicyQualifier self = this;
self.Clear();
if (Tag.TagId != SBASN1.__Global.SB_ASN1_SEQUENCE || Tag.Count != 2 || !Tag.GetField(0).CheckType(SBASN1.__Global.SB_ASN1_OBJECT, false))
{
  throw new EElCMSError(9234, "Invalid policy qualifier");
}
FID = ((TElASN1SimpleTag)(Tag.GetField(0))).Content;
if (CompareContent(FID, SB_OID_SPQ_URI))
{
  if (!Tag.GetField(1).CheckType(SBASN1.__Global.SB_ASN1_IA5STRING, false))
  {
    throw new EElCMSError(9234, "Invalid policy qualifier");
  }
  FURI = StringOfBytes(((TElASN1SimpleTag)(Tag.GetField(1))).Content);
  FQualifierType = TSBSigPolicyQualifierType.spqtURI;
}
else if (CompareContent(FID, SB_OID_SPQ_UNOTICE))
{
  if (!Tag.GetField(1).CheckType(SBASN1.__Global.SB_ASN1_SEQUENCE, true))
  {
    throw new EElCMSError(9234, "Invalid policy qualifier");
  }
  TElASN1ConstrainedTag UN = (TElASN1ConstrainedTag)Tag.GetField(1);
  int i = 0;
  // The notice reference is optional and is recognised by being constructed. If the user notice
  // holds only a primitive string, i stays 0 and that string is read as the explicit text below.
  if (i < UN.Count && UN.GetField(i).IsConstrained)
  {
    if (!UN.GetField(i).CheckType(SBASN1.__Global.SB_ASN1_SEQUENCE, true))
    {
      throw new EElCMSError(9234, "Invalid policy qualifier");
    }
    TElASN1ConstrainedTag Seq = (TElASN1ConstrainedTag)UN.GetField(i);
    // The notice reference must hold exactly a primitive organization string followed by a
    // sequence of numbers.
    if (Seq.Count != 2 || Seq.GetField(0).IsConstrained || !Seq.GetField(1).CheckType(SBASN1.__Global.SB_ASN1_SEQUENCE, true))
    {
      throw new EElCMSError(9234, "Invalid policy qualifier");
    }
    // Any string tag other than UTF8String is read as plain bytes. If explicit text follows, its
    // tag overwrites FUseUTF8, so the flag reflects the last string read.
    if (Seq.GetField(0).TagId == SB_ASN1_UTF8STRING)
    {
      FUseUTF8 = true;
    }
    else
    {
      FUseUTF8 = false;
    }
    if (FUseUTF8)
    {
      FOrganization = UTF8ToStr(((TElASN1SimpleTag)(Seq.GetField(0))).Content);
    }
    else
    {
      FOrganization = StringOfBytes(((TElASN1SimpleTag)(Seq.GetField(0))).Content);
    }
    Seq = (TElASN1ConstrainedTag)Seq.GetField(1);
    int i1 = Seq.Count - 1;
    int i2 = 0;
    if (i2 <= i1)
    {
      i1 += 1;
      do
      {
        // Entries that are not INTEGER are skipped without error.
        if (Seq.GetField(i2).CheckType(SBASN1.__Global.SB_ASN1_INTEGER, false))
        {
          int Index = self.AddNoticeNumber();
          self[Index] = ASN1ReadInteger(((TElASN1SimpleTag)(Seq.GetField(i2))));
        }
        i2 += 1;
      } while (i2 != i1);
    }
    i += 1;
  }
  // Only the next field is considered, and only if it is primitive. Fields after it are ignored.
  if (i < UN.Count && !UN.GetField(i).IsConstrained)
  {
    if (UN.GetField(i).TagId == SB_ASN1_UTF8STRING)
    {
      FUseUTF8 = true;
    }
    else
    {
      FUseUTF8 = false;
    }
    if (FUseUTF8)
    {
      FExplicitText = UTF8ToStr(((TElASN1SimpleTag)(UN.GetField(i))).Content);
    }
    else
    {
      FExplicitText = StringOfBytes(((TElASN1SimpleTag)(UN.GetField(i))).Content);
    }
  }
  FQualifierType = TSBSigPolicyQualifierType.spqtUserNotice;
}
else
{

  // Two-pass write: the first call reports the needed size in i, the buffer is sized to it, and
  // the second call fills it. The final SetLength trims to the length actually written.
  int i = 0;
  Tag.GetField(1).SaveToBuffer(ref FCustomData, ref i);
  SetLength(ref FCustomData, i);
  Tag.GetField(1).SaveToBuffer(ref FCustomData, ref i);
  SetLength(ref FCustomData, i);
  FQualifierType = TSBSigPolicyQualifierType.spqtCustom;
}
}

protected internal int GetNoticeNumberCount()
{
	return FNoticeNumbers.Count;
}

protected internal void SetCustomData(byte[] V)
{
	FCustomData = CloneArray(V);
}

protected internal void SetID(byte[] V)
{
	FID = CloneArray(V);
}

[EditorBrowsable(EditorBrowsableState.Never)]
public int GetNoticeNumber(int Index)
{
	return (int)FNoticeNumbers[Index];
}

[EditorBrowsable(EditorBrowsableState.Never)]
public void SetNoticeNumber(int Index, int Value)
{
FNoticeNumbers[Index] = Value;
}

/// <summary>
/// Starts as the custom kind. Strings and arrays stay null until Clear or LoadFromTag runs, which
/// is why SaveToTag checks the organization and explicit-text lengths against null.
/// </summary>
public TElCMSSigPolicyQualifier()
{
FQualifierType = TSBSigPolicyQualifierType.spqtCustom;
FNoticeNumbers = new ArrayList();
FUseUTF8 = false;
}

public override void Destroy()
{
object FNoticeNumbersT = FNoticeNumbers;
	FreeAndNil(ref FNoticeNumbersT);
FNoticeNumbers = (ArrayList)FNoticeNumbersT;
	ReleaseArrays(ref FID, ref FCustomData);
	ReleaseString(ref FURI);
	ReleaseString(ref FExplicitText);
	ReleaseString(ref FOrganization);
	base.Destroy();
}

/// <summary>
/// Returns the object to the custom kind with empty arrays and strings, as LoadFromTag needs before
/// it refills the fields.
/// </summary>
public void Clear()
{
TElCMSSigPolicyQualifier self = this;
self.ClearNoticeNumbers();
FID = EmptyArray();
FQualifierType = TSBSigPolicyQualifierType.spqtCustom;
string argstr = "";
FURI = argstr;
FExplicitText = argstr;
FOrganization = argstr;
FCustomData = EmptyArray();
FUseUTF8 = false;
}

/// <summary>
/// Returns the index of the new slot. Assign it through the indexer before reading it or calling
/// SaveToTag.
/// </summary>
public int AddNoticeNumber()
{
	return FNoticeNumbers.Add(null);
}

public void RemoveNoticeNumber(int Index)
{
FNoticeNumbers.RemoveAt(Index);
}

public void ClearNoticeNumbers()
{
	FNoticeNumbers.Clear();
}

/// <summary>
/// The setter goes through SetID, while the string properties below assign their fields directly.
/// </summary>
public byte[] ID { get
{
	return FID;
	}

	set {
		TElCMSSigPolicyQualifier self = this;
	self.SetID(value); }
}

public TSBSigPolicyQualifierType QualifierType { get
{
	return FQualifierType;
	}

	set {
	FQualifierType = value; }
}

public string URI { get
{
	return FURI;
	}

	set {
	FURI = value; }
}

public string ExplicitText { get
{
	return FExplicitText;
	}

	set {
	FExplicitText = value; }
}

public string Organization { get
{
	return FOrganization;
	}

	set {
	FOrganization = value; }
}

public byte[] CustomData { get
{
	return FCustomData;
	}

	set {
		TElCMSSigPolicyQualifier self = this;
	self.SetCustomData(value); }
}

[IndexerName("NoticeNumbers")]
public int this[int Index] { get
	{
		TElCMSSigPolicyQualifier self = this;
		return self.GetNoticeNumber(Index);
	}

	set {
		TElCMSSigPolicyQualifier self = this;
		self.SetNoticeNumber(Index, value);
	}
}

public int NoticeNumberCount { get
{
	TElCMSSigPolicyQualifier self = this;
	return self.GetNoticeNumberCount();
	}
}

public bool UseUTF8 { get
{
	return FUseUTF8;
	}

	set {
	FUseUTF8 = value; }
}

}

/// <summary>
/// Signature-policy attribute value. It is either an ASN.1 NULL (implied policy) or a sequence of a
/// policy OID, a policy hash, and an optional sequence of qualifiers.
/// </summary>
[ComVisible(true)]
public class TElCMSSignaturePolicy : TElCMSProperty
{
/// <summary>
/// When true, GetValue writes only the NULL form and ignores the identifier, the hash and the
/// qualifiers.
/// </summary>
protected internal bool FImplied;
protected internal byte[] FPolicyIdentifier;
/// <summary>
/// Created in the constructor and freed in Destroy. The read-only PolicyHash property hands out
/// this same instance.
/// </summary>
protected internal TElCMSHash FPolicyHash;
/// <summary>
/// Owns its qualifier objects: RemoveQualifier, ClearQualifiers and Destroy free them.
/// </summary>
protected internal ArrayList FQualifiers;
protected internal override byte[] GetObjectID()
{
return SB_OID_SIGNATURE_POLICY;
}

/// <summary>
/// Rebuilds the encoding only while FRecalculateValue is set, caches it in FValue, and returns a
/// copy. Otherwise it returns a copy of the cached FValue.
/// </summary>
protected internal override byte[] GetValue()
{
TElCMSSignaturePolicy self = this;
byte[] bufTemp = null;
if (FRecalculateValue)
{
  if (!FImplied)
  {
    TElASN1ConstrainedTag Tag = TElASN1ConstrainedTag.CreateInstance();
    try
    {
      Tag.TagId = SBASN1.__Global.SB_ASN1_SEQUENCE;
      TElASN1SimpleTag _tag = (TElASN1SimpleTag)Tag.GetField(Tag.AddField(false));
      _tag.TagId = SBASN1.__Global.SB_ASN1_OBJECT;
      _tag.Content = FPolicyIdentifier;
      TElASN1ConstrainedTag PH;
      PH = (TElASN1ConstrainedTag)Tag.GetField(Tag.AddField(true));
      FPolicyHash.SaveToTag(PH);
      // The qualifier element is written only when at least one qualifier exists, which matches
      // SetValue accepting either two or three fields.
      if (self.QualifierCount > 0)
      {
        TElASN1ConstrainedTag Quals = (TElASN1ConstrainedTag)Tag.GetField(Tag.AddField(true));
        Quals.TagId = SBASN1.__Global.SB_ASN1_SEQUENCE;
        int i = self.QualifierCount - 1;
        int i1 = 0;
        if (i1 <= i)
        {
          i += 1;
          do
          {
            TElASN1ConstrainedTag Qual = (TElASN1ConstrainedTag)Quals.GetField(Quals.AddField(true));
            self[i1].SaveToTag(Qual);
            i1 += 1;
          } while (i1 != i);
        }
      }
      // Same size-then-fill pattern as the custom qualifier branch.
      int Size = 0;
      Tag.SaveToBuffer(ref bufTemp, ref Size);
      SetLength(ref bufTemp, Size);
      Tag.SaveToBuffer(ref bufTemp, ref Size);
      SetLength(ref bufTemp, Size);
    }
    finally
    {
      object TagT = Tag;
      FreeAndNil(ref TagT);
      Tag = (TElASN1ConstrainedTag)TagT;
    }
  }
  else
  {
    // The implied form is two bytes: the NULL tag and a zero length.
    SetLength(ref bufTemp, 2);
    bufTemp[0] = SBASN1.__Global.SB_ASN1_NULL;
    bufTemp[1] = 0;
  }
  FValue = CloneArray(bufTemp);
}
else
{
  bufTemp = CloneArray(FValue);
}
return bufTemp;
}

/// <summary>
/// Clear raises FRecalculateValue before parsing. If parsing throws, the flag stays raised and the
/// fields may be partly filled.
/// </summary>
protected internal override void SetValue(byte[] Value)
{
TElCMSSignaturePolicy self = this;
self.Clear();
base.SetValue(Value);
TElASN1ConstrainedTag Tag = TElASN1ConstrainedTag.CreateInstance();
try
{
  if (!Tag.LoadFromBuffer(Value))
  {
    throw new EElCMSError(9235, "Invalid signature policy");
  }
  // The loaded tag acts as a container, and the value must decode to exactly one top-level
  // element.
  if (Tag.Count != 1)
  {
    throw new EElCMSError(9235, "Invalid signature policy");
  }
  FImplied = Tag.GetField(0).CheckType(SBASN1.__Global.SB_ASN1_NULL, false);
  if (FImplied)
  {
    // This early return skips the flag reset at the end, so the next GetValue rebuilds the
    // two-byte NULL form.
    return;
  }
  if (!Tag.GetField(0).CheckType(SBASN1.__Global.SB_ASN1_SEQUENCE, true))
  {
    throw new EElCMSError(9235, "Invalid signature policy");
  }
  TElASN1ConstrainedTag Seq = (TElASN1ConstrainedTag)Tag.GetField(0);
  // Identifier and hash are required; the qualifier sequence is the optional third field.
  if (Seq.Count < 2 || Seq.Count > 3)
  {
    throw new EElCMSError(9235, "Invalid signature policy");
  }
  if (!Seq.GetField(0).CheckType(SBASN1.__Global.SB_ASN1_OBJECT, false) || !Seq.GetField(1).CheckType(SBASN1.__Global.SB_ASN1_SEQUENCE, true))
  {
    throw new EElCMSError(9235, "Invalid signature policy");
  }
  FPolicyIdentifier = ((TElASN1SimpleTag)(Seq.GetField(0))).Content;
  FPolicyHash.LoadFromTag((TElASN1ConstrainedTag)Seq.GetField(1));
  if (Seq.Count == 3)
  {
    if (!Seq.GetField(2).CheckType(SBASN1.__Global.SB_ASN1_SEQUENCE, true))
    {
      throw new EElCMSError(9235, "Invalid signature policy");
    }
    Seq = (TElASN1ConstrainedTag)Seq.GetField(2);
    int i = Seq.Count - 1;
    int i1 = 0;
    if (i1 <= i)
    {
      i += 1;
      do
      {
        if (!Seq.GetField(i1).CheckType(SBASN1.__Global.SB_ASN1_SEQUENCE, true))
        {
          throw new EElCMSError(9235, "Invalid signature policy");
        }
        // The qualifier is added before it is loaded. If loading fails and DefaultExceptionHandler
        // returns false, the half-built qualifier is removed and parsing carries on with the next
        // one. If it returns true, the exception propagates.
        int Index = self.AddQualifier();
        try
        {
          self[Index].LoadFromTag((TElASN1ConstrainedTag)Seq.GetField(i1));
        }
        catch (Exception  E)
        {
			if (DefaultExceptionHandler(E))
			{
				throw;
			}
          self.RemoveQualifier(Index);
        }
        i1 += 1;
      } while (i1 != i);
    }
  }
}
finally
{
  object TagT = Tag;
  FreeAndNil(ref TagT);
  Tag = (TElASN1ConstrainedTag)TagT;
}
// Reached only after a complete non-implied parse, so the parsed fields and FValue agree.
FRecalculateValue = false;
}

protected internal int GetQualifierCount()
{
	return FQualifiers.Count;
}

/// <summary>
/// Each setter raises FRecalculateValue so that the next GetValue re-encodes.
/// </summary>
protected internal void SetPolicyIdentifier(byte[] Value)
{
	FPolicyIdentifier = CloneArray(Value);
	FRecalculateValue = true;
}

protected internal void SetImplied(bool Value)
{
	FImplied = Value;
	FRecalculateValue = true;
}

[EditorBrowsable(EditorBrowsableState.Never)]
public TElCMSSigPolicyQualifier GetQualifier(int Index)
{
	return FQualifiers[Index] as TElCMSSigPolicyQualifier;
}

public TElCMSSignaturePolicy()
{
	FQualifiers = new ArrayList();
	FPolicyHash = new TElCMSHash();
}

public override void Destroy()
{
TElCMSSignaturePolicy self = this;
// Each qualifier is freed before the list itself. The temporary FQualifiersT is then reused to
// free the hash.
self.ClearQualifiers();
object FQualifiersT = FQualifiers;
	FreeAndNil(ref FQualifiersT);
FQualifiers = (ArrayList)FQualifiersT;
FQualifiersT = FPolicyHash;
	FreeAndNil(ref FQualifiersT);
FPolicyHash = (TElCMSHash)FQualifiersT;
	ReleaseArray(ref FPolicyIdentifier);
	base.Destroy();
}

/// <summary>
/// Adds a fresh qualifier of the custom kind and returns its index; configure it through the
/// indexer.
/// </summary>
public int AddQualifier()
{
	int result =  FQualifiers.Add(new TElCMSSigPolicyQualifier());
	FRecalculateValue = true;
	return result;
}

public void RemoveQualifier(int Index)
{
	(FQualifiers[Index] as TElCMSSigPolicyQualifier).Free();
	FQualifiers.RemoveAt(Index);
	FRecalculateValue = true;
}

public void ClearQualifiers()
{
int i = FQualifiers.Count - 1;
int i1 = 0;
if (i1 <= i)
{
  i++;
  do
  {
	(FQualifiers[i1] as TElCMSSigPolicyQualifier).Free();
    i1++;
  } while (i1 != i);
}
FQualifiers.Clear();
FRecalculateValue = true;
}

/// <summary>
/// Leaves a non-implied policy with an empty identifier, a cleared hash and no qualifiers.
/// </summary>
public void Clear()
{
TElCMSSignaturePolicy self = this;
self.ClearQualifiers();
FPolicyIdentifier = EmptyArray();
FImplied = false;
FPolicyHash.Clear();
FRecalculateValue = true;
}

public byte[] PolicyIdentifier { get
{
	return FPolicyIdentifier;
	}

	set {
		TElCMSSignaturePolicy self = this;
	self.SetPolicyIdentifier(value); }
}

public TElCMSHash PolicyHash { get
{
	return FPolicyHash;
	}
}

/// <summary>
/// Read-only indexer that returns the live qualifier object held in the list.
/// </summary>
[IndexerName("Qualifiers")]
public TElCMSSigPolicyQualifier this[int Index] { get
	{
		TElCMSSignaturePolicy self = this;
		return self.GetQualifier(Index);
	}
}

public int QualifierCount { get
{
TElCMSSignaturePolicy self = this;
	return self.GetQualifierCount();
	}
}

public bool Implied { get
{
	return FImplied;
	}

	set {
		TElCMSSignaturePolicy self = this;
	self.SetImplied(value); }
}

}

/// <summary>
/// Content-hints attribute value: an optional UTF8String description followed by the content-type
/// OID.
/// </summary>
[ComVisible(true)]
public class TElCMSContentHints : TElCMSProperty
{
protected internal string FContentDescription;
protected internal byte[] FContentType;
protected internal override byte[] GetObjectID()
{
	return SB_OID_CONTENT_HINTS;
}

protected internal override byte[] GetValue()
{
TElCMSContentHints self = this;
byte[] bufTemp = null;
if (FRecalculateValue)
{
  TElASN1ConstrainedTag Tag = TElASN1ConstrainedTag.CreateInstance();
  try
  {
    Tag.TagId = SBASN1.__Global.SB_ASN1_SEQUENCE;
    TElASN1SimpleTag _tag;
    // The description is left out when it is null or empty.
    if (((FContentDescription != null) ? FContentDescription.Length : 0) > 0)
    {
      _tag = (TElASN1SimpleTag)Tag.GetField(Tag.AddField(false));
      _tag.TagId = SB_ASN1_UTF8STRING;
      _tag.Content = StrToUTF8(FContentDescription);
    }
    // The content type is written even when it is empty or null.
    _tag = (TElASN1SimpleTag)Tag.GetField(Tag.AddField(false));
    _tag.TagId = SBASN1.__Global.SB_ASN1_OBJECT;
    _tag.Content = FContentType;
    int i = 0;
    Tag.SaveToBuffer(ref bufTemp, ref i);
    SetLength(ref bufTemp, i);
    Tag.SaveToBuffer(ref bufTemp, ref i);
    SetLength(ref bufTemp, i);
  }
  finally
  {
    object TagT = Tag;
    FreeAndNil(ref TagT);
    Tag = (TElASN1ConstrainedTag)TagT;
  }
  FValue = CloneArray(bufTemp);
}
else
{
  bufTemp = CloneArray(FValue);
}
return bufTemp;
}

/// <summary>
/// Fields are reset first. A buffer that fails to load is not treated as an error here: the fields
/// stay empty and the flag is still cleared.
/// </summary>
protected internal override void SetValue(byte[] Value)
{
	FContentDescription = "";
	FContentType = EmptyArray();
	base.SetValue(Value);
TElASN1ConstrainedTag Tag;
Tag = TElASN1ConstrainedTag.CreateInstance();
try
{
  if (Tag.LoadFromBuffer(Value))
  {
    if (Tag.Count != 1 || !Tag.GetField(0).CheckType(SBASN1.__Global.SB_ASN1_SEQUENCE, true))
    {
      throw new EElCMSError(9236, "Invalid content hints");
    }
    int i = 0;
    TElASN1ConstrainedTag Seq = (TElASN1ConstrainedTag)Tag.GetField(0);
    // Tolerant parse. For a sequence holding only an OID, i stays 0 and field 0 becomes the
    // content type. A missing or mistyped OID leaves an empty content type, and extra fields are
    // ignored.
    if (i < Seq.Count && Seq.GetField(i).CheckType(SB_ASN1_UTF8STRING, false))
    {
      FContentDescription = UTF8ToStr(((TElASN1SimpleTag)(Seq.GetField(i))).Content);
      i += 1;
    }
    if (i < Seq.Count && Seq.GetField(i).CheckType(SBASN1.__Global.SB_ASN1_OBJECT, false))
    {
      FContentType = ((TElASN1SimpleTag)(Seq.GetField(i))).Content;
    }
  }
}
finally
{
  object TagT = Tag;
  FreeAndNil(ref TagT);
  Tag = (TElASN1ConstrainedTag)TagT;
}
FRecalculateValue = false;
}

protected internal void SetContentDescription(string Value)
{
	FContentDescription = Value;
	FRecalculateValue = true;
}

protected internal void SetContentType(byte[] Value)
{
	FContentType = CloneArray(Value);
	FRecalculateValue = true;
}

public TElCMSContentHints()
{
}

public override void Destroy()
{
	ReleaseString(ref FContentDescription);
	ReleaseArray(ref FContentType);
	base.Destroy();
}

public string ContentDescription { get
{
	return FContentDescription;
	}

	set {
		TElCMSContentHints self = this;
	self.SetContentDescription(value); }
}

public byte[] ContentType { get
{
	return FContentType;
	}

	set {
		TElCMSContentHints self = this;
	self.SetContentType(value); }
}

}

/// <summary>
/// Content-reference attribute value: a sequence of the content-type OID, the content identifier
/// and the originator's signature value, the last two as octet strings.
/// </summary>
[ComVisible(true)]
public class TElCMSContentReference : TElCMSProperty
{
protected internal byte[] FContentType;
protected internal byte[] FContentIdentifier;
protected internal byte[] FOriginatorSignatureValue;
protected internal override byte[] GetObjectID()
{
	return SB_OID_CONTENT_REFERENCE;
}

protected internal override byte[] GetValue()
{
TElCMSContentReference self = this;
byte[] bufTemp = null;
if (FRecalculateValue)
{
  TElASN1ConstrainedTag Tag = TElASN1ConstrainedTag.CreateInstance();
  try
  {
    Tag.TagId = SBASN1.__Global.SB_ASN1_SEQUENCE;
    TElASN1SimpleTag _tag = (TElASN1SimpleTag)Tag.GetField(Tag.AddField(false));
    _tag.TagId = SBASN1.__Global.SB_ASN1_OBJECT;
    _tag.Content = FContentType;
    _tag = (TElASN1SimpleTag)Tag.GetField(Tag.AddField(false));
    _tag.TagId = SBASN1.__Global.SB_ASN1_OCTETSTRING;
    _tag.Content = FContentIdentifier;
    _tag = (TElASN1SimpleTag)Tag.GetField(Tag.AddField(false));
    _tag.TagId = SBASN1.__Global.SB_ASN1_OCTETSTRING;
    _tag.Content = FOriginatorSignatureValue;
    int i = 0;
    Tag.SaveToBuffer(ref bufTemp, ref i);
    SetLength(ref bufTemp, i);
    Tag.SaveToBuffer(ref bufTemp, ref i);
    SetLength(ref bufTemp, i);
  }
  finally
  {
    object TagT = Tag;
    FreeAndNil(ref TagT);
    Tag = (TElASN1ConstrainedTag)TagT;
  }
  FValue = CloneArray(bufTemp);
}
else
{
  bufTemp = CloneArray(FValue);
}
return bufTemp;
}

/// <summary>
/// Strict parse: anything other than exactly OID, octet string, octet string raises error 9237. The
/// fields are not reset first, so a failed parse leaves the earlier values in place.
/// </summary>
protected internal override void SetValue(byte[] Value)
{
base.SetValue(Value);
TElASN1ConstrainedTag Tag = TElASN1ConstrainedTag.CreateInstance();
try
{
  if (!Tag.LoadFromBuffer(Value))
  {
    throw new EElCMSError(9237, "Invalid content reference");
  }
  if (Tag.Count != 1 || !Tag.GetField(0).CheckType(SBASN1.__Global.SB_ASN1_SEQUENCE, true))
  {
    throw new EElCMSError(9237, "Invalid content reference");
  }
  TElASN1ConstrainedTag Seq = (TElASN1ConstrainedTag)Tag.GetField(0);
  if (Seq.Count != 3 || !Seq.GetField(0).CheckType(SBASN1.__Global.SB_ASN1_OBJECT, false) || !Seq.GetField(1).CheckType(SBASN1.__Global.SB_ASN1_OCTETSTRING, false) || !Seq.GetField(2).CheckType(SBASN1.__Global.SB_ASN1_OCTETSTRING, false))
  {
    throw new EElCMSError(9237, "Invalid content reference");
  }
  FContentType = ((TElASN1SimpleTag)(Seq.GetField(0))).Content;
  FContentIdentifier = ((TElASN1SimpleTag)(Seq.GetField(1))).Content;
  FOriginatorSignatureValue = ((TElASN1SimpleTag)(Seq.GetField(2))).Content;
}
finally
{
  object TagT = Tag;
  FreeAndNil(ref TagT);
  Tag = (TElASN1ConstrainedTag)TagT;
}
// Cleared only after all three fields are read, so GetValue then returns a copy of the stored
// value until a setter raises the flag.
FRecalculateValue = false;
}

protected internal void SetContentType(byte[] Value)
{
	FContentType = CloneArray(Value);
	FRecalculateValue = true;
}

protected internal void SetContentIdentifier(byte[] Value)
{
	FContentIdentifier = CloneArray(Value);
	FRecalculateValue = true;
}

protected internal void SetOriginatorSignatureValue(byte[] Value)
{
	FOriginatorSignatureValue = CloneArray(Value);
	FRecalculateValue = true;
}

public TElCMSContentReference()
{
}

public override void Destroy()
{
	ReleaseArrays(ref FContentType, ref FContentIdentifier, ref FOriginatorSignatureValue);
	base.Destroy();
}

public byte[] ContentType { get
{
	return FContentType;
	}

	set {
		TElCMSContentReference self = this;
	self.SetContentType(value); }
}

public byte[] ContentIdentifier { get
{
	return FContentIdentifier;
	}

	set {
		TElCMSContentReference self = this;
	self.SetContentIdentifier(value); }
}

public byte[] OriginatorSignatureValue { get
{
	return FOriginatorSignatureValue;
	}

	set {
		TElCMSContentReference self = this;
	self.SetOriginatorSignatureValue(value); }
}

}

}
