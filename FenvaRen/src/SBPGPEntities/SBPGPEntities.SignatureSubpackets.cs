namespace SBPGPEntities {
using System;

using SBPGPExceptions;
using SBStrUtils;
using SBUtils;
using SBPGPConstants;

/// <summary>
///  TElPGPExportableCertificationSignatureSubpacket class implements signature subpacket
///  that is used to specify if the certification is exportable.
/// </summary>
[System.Runtime.InteropServices.ComVisible(true)]
public class TElPGPExportableCertificationSignatureSubpacket : TElPGPSignatureSubpacket
{
internal bool FExportable;
        
internal override byte GetPacketType()
{
	return 4;
}

/// <summary>
/// Only a one-byte body is valid. Any nonzero byte reads as true, and a save always writes 1 or 0.
/// </summary>
protected internal override void LoadFromBuffer(byte[] Buffer, int Size)
{
	if (Size != 1)
		throw new EElPGPInvalidSignatureSubpacketException("Invalid signature subpacket");
	FExportable = Buffer[0] != 0;
}
        
protected internal override void SaveToBuffer(ref byte[] Buffer, ref int Size)
{
	// A null buffer or one that is too small acts as a size query: Size is set to the required
	// length and nothing is written.
	if ((Buffer == null) || (Size < 1))
	{
		Size = 1;
		return;
	}
	if (FExportable)
		Buffer[0] = 1;
	else
		Buffer[0] = 0;
	Size = 1;
}
        
public override void Assign(object Source)
{
	// The base fields are copied before the type check, so a source of the wrong type can leave
	// this object partly updated before the exception is thrown.
	base.Assign(Source);
	if (!(Source is TElPGPExportableCertificationSignatureSubpacket))
		throw new EElPGPInvalidTypeCastException("Invalid type cast");
	FExportable = (Source as TElPGPExportableCertificationSignatureSubpacket).FExportable;
}
        
public override void AssignTo(object Dest)
{
	if (!(Dest is TElPGPExportableCertificationSignatureSubpacket))
		throw new EElPGPInvalidTypeCastException("Invalid type cast");
	((Dest as TElPGPExportableCertificationSignatureSubpacket)).Assign(this);
}

/// <summary>
///  Determines if the signature is exportable.
/// </summary>
public bool Exportable
{
	get
	{
		return FExportable;
	}
	set
	{
		FExportable = value;
	}
}
}

/// <summary>
///  TElPGPTrustSignatureSubpacket class implements signature subpacket
///  that is used to specify trust level and amount.
/// </summary>
[System.Runtime.InteropServices.ComVisible(true)]
public class TElPGPTrustSignatureSubpacket : TElPGPSignatureSubpacket
{
internal byte FLevel;
internal byte FAmount;
        
internal override byte GetPacketType()
{
	return 5;
}

protected internal override void LoadFromBuffer(byte[] Buffer, int Size)
{
	// The body must be exactly two bytes, level then amount.
	if (Size != 2)
		throw new EElPGPInvalidSignatureSubpacketException("Invalid signature subpacket");
	FLevel = Buffer[0];
	FAmount = Buffer[1];
}
        
protected internal override void SaveToBuffer(ref byte[] Buffer, ref int Size)
{
	if ((Buffer == null) || (Size < 2))
	{
		Size = 2;
		return;
	}
	Buffer[0] = FLevel;
	Buffer[1] = FAmount;
	Size = 2;
}
        
public override void Assign(object Source)
{
	base.Assign(Source);
	if (!(Source is TElPGPTrustSignatureSubpacket))
		throw new EElPGPInvalidTypeCastException("Invalid type cast");
	FLevel = (Source as TElPGPTrustSignatureSubpacket).FLevel;
	FAmount = (Source as TElPGPTrustSignatureSubpacket).FAmount;
}
        
public override void AssignTo(object Dest)
{
	if (!(Dest is TElPGPTrustSignatureSubpacket))
		throw new EElPGPInvalidTypeCastException("Invalid type cast");
	((Dest as TElPGPTrustSignatureSubpacket)).Assign(this);
}

/// <summary>
///  Specifies the trust level, [0-255].
/// </summary>
public byte Level
{
	get
	{
		return FLevel;
	}
	set
	{
		FLevel = value;
	}
}

/// <summary>
///  Specifies the trust amount, [0-255].
/// </summary>
public byte Amount
{
	get
	{
		return FAmount;
	}
	set
	{
		FAmount = value;
	}
}
}

/// <summary>
///  TElPGPRegularExpressionSignatureSubpacket class implements signature subpacket
///  that is used to specify a regular expression constraint on the signature.
/// </summary>
[System.Runtime.InteropServices.ComVisible(true)]
public class TElPGPRegularExpressionSignatureSubpacket : TElPGPSignatureSubpacket
{
internal string FExpression;
        
internal override byte GetPacketType()
{
	return 6;
}

protected internal override void LoadFromBuffer(byte[] Buffer, int Size)
{
	// No length check is made and Size is not used; the whole of Buffer is decoded, so the caller
	// must pass an array whose length is exactly the subpacket body.
	FExpression = SBStrUtils.__Global.UTF8ToStr(Buffer);
}
        
protected internal override void SaveToBuffer(ref byte[] Buffer, ref int Size)
{
	byte[] tmp;
	int len;
	
	tmp = SBStrUtils.__Global.StrToUTF8(FExpression);
	// A null result from the encoder counts as an empty expression, so the needed size is 0.
	len = tmp != null ? tmp.Length : 0;

	if ((Buffer == null) || (Size < len))
	{
		Size = len;
		return;
	}
	// This replaces the caller's array reference with a new array instead of filling the one
	// passed in. The caller must therefore read the result from the ref parameter.
	Buffer = SBStrUtils.__Global.StrToUTF8(FExpression);
	Size = len;
}
        
public TElPGPRegularExpressionSignatureSubpacket(): base()
{
	FExpression = "";
}

public override void Assign(object Source)
{
	base.Assign(Source);
	if (!(Source is TElPGPRegularExpressionSignatureSubpacket))
		throw new EElPGPInvalidTypeCastException("Invalid type cast");
	FExpression = (Source as TElPGPRegularExpressionSignatureSubpacket).FExpression;
}
        
public override void AssignTo(object Dest)
{
	if (!(Dest is TElPGPRegularExpressionSignatureSubpacket))
		throw new EElPGPInvalidTypeCastException("Invalid type cast");
	((Dest as TElPGPRegularExpressionSignatureSubpacket)).Assign(this);
}

/// <summary>
///  Specifies a regular expression that constrains on the signature.
/// </summary>
public string Expression
{
	get
	{
		return FExpression;
	}
	set
	{
		FExpression = value;
	}
}
}

/// <summary>
///  TElPGPRevocableSignatureSubpacket class implements signature subpacket
///  that is used to specify if the certification key is revocable.
/// </summary>
[System.Runtime.InteropServices.ComVisible(true)]
public class TElPGPRevocableSignatureSubpacket : TElPGPSignatureSubpacket
{
internal bool FRevocable;
        
internal override byte GetPacketType()
{
	return 7;
}

/// <summary>
/// Exactly one byte; any nonzero value means revocable.
/// </summary>
protected internal override void LoadFromBuffer(byte[] Buffer, int Size)
{
	if (Size != 1)
		throw new EElPGPInvalidSignatureSubpacketException("Invalid signature subpacket");
	FRevocable = Buffer[0] != 0;
}
        
protected internal override void SaveToBuffer(ref byte[] Buffer, ref int Size)
{
	if ((Buffer == null) || (Size < 1))
	{
		Size = 1;
		return;
	}
	if (FRevocable)
		Buffer[0] = 1;
	else
		Buffer[0] = 0;
	Size = 1;
}
        
public override void Assign(object Source)
{
	base.Assign(Source);
	if (!(Source is TElPGPRevocableSignatureSubpacket))
		throw new EElPGPInvalidTypeCastException("Invalid type cast");
	FRevocable = (Source as TElPGPRevocableSignatureSubpacket).FRevocable;
}
        
public override void AssignTo(object Dest)
{
	if (!(Dest is TElPGPRevocableSignatureSubpacket))
		throw new EElPGPInvalidTypeCastException("Invalid type cast");
	((Dest as TElPGPRevocableSignatureSubpacket)).Assign(this);
}

/// <summary>
///  Indicates if the signature key is revocable.
/// </summary>
public bool Revocable
{
	get
	{
		return FRevocable;
	}
	set
	{
		FRevocable = value;
	}
}
}

/// <summary>
///  TElPGPKeyExpirationTimeSignatureSubpacket class implements signature subpacket
///  that is used to specify key expiration time in seconds relative to key
///  creation time.
/// </summary>
[System.Runtime.InteropServices.ComVisible(true)]
public class TElPGPKeyExpirationTimeSignatureSubpacket : TElPGPSignatureSubpacket
{
internal int FExpires;
        
internal override byte GetPacketType()
{
	return 9;
}

/// <summary>
/// There is no LoadFromBuffer override in this class, so reading this subpacket relies on the base
/// class behaviour.
/// </summary>
protected internal override void SaveToBuffer(ref byte[] Buffer, ref int Size)
{
	if ((Buffer == null) || (Size < 4))
	{
		Size = 4;
		return;
	}
	// Stored as four bytes in big-endian order. For example, 86400 (one day) is written as 00 01
	// 51 80.
	Buffer[0] = (byte)(FExpires >> 24);
	Buffer[1] = (byte)((FExpires >> 16) & 0xFF);
	Buffer[2] = (byte)((FExpires >> 8) & 0xFF);
	Buffer[3] = (byte)(FExpires & 0xFF);
	Size = 4;
}
        
public override void Assign(object Source)
{
	base.Assign(Source);
	if (!(Source is TElPGPKeyExpirationTimeSignatureSubpacket))
		throw new EElPGPInvalidTypeCastException("Invalid type cast");
	FExpires = (Source as TElPGPKeyExpirationTimeSignatureSubpacket).FExpires;
}
        
public override void AssignTo(object Dest)
{
	if (!(Dest is TElPGPKeyExpirationTimeSignatureSubpacket))
		throw new EElPGPInvalidTypeCastException("Invalid type cast");
	((Dest as TElPGPKeyExpirationTimeSignatureSubpacket)).Assign(this);
}

/// <summary>
///  Specifies the duration of key validity, in seconds, since its creation.
/// </summary>
public int Expires
{
	get
	{
		return FExpires;
	}
	set
	{
		FExpires = value;
	}
}
}

/// <summary>
///  TElPGPPreferredSymmetricAlgorithmsSignatureSubpacket class implements signature subpacket
///  that is used to specify a list of preferred symmetric encryption algorithms.
/// </summary>
[System.Runtime.InteropServices.ComVisible(true)]
public class TElPGPPreferredSymmetricAlgorithmsSignatureSubpacket : TElPGPSignatureSubpacket
{
internal byte[] FPreferred;
        
internal override byte GetPacketType()
{
	return 11;
}

/// <summary>
/// Grows or shrinks the list to exactly Value entries. Entries added by growing are zeroed, and
/// entries past the new end are dropped.
/// </summary>
protected internal void SetPreferredCount(int Value)
{
	int sz; //- only for C#
	int I; //- only for C#
	sz = (FPreferred != null ? FPreferred.Length : 0);
	SBUtils.__Global.SetLength(ref FPreferred, Value);
	if (Value > sz)
	{
		for (I = 0; I < (Value - sz); I++)
			FPreferred[sz + I] = 0;
	}
}

protected internal int GetPreferredCount()
{
	return FPreferred != null ? FPreferred.Length : 0;
}

/// <summary>
/// The whole body is the list, with one byte per algorithm and no count prefix, so any size,
/// including zero, is accepted.
/// </summary>
protected internal override void LoadFromBuffer(byte[] Buffer, int Size)
{
	SBUtils.__Global.SetLength(ref FPreferred, Size);
	SBUtils.__Global.SBMove(Buffer, 0, FPreferred, 0, Size);
}
        
protected internal override void SaveToBuffer(ref byte[] Buffer, ref int Size)
{
	int len;

	len = FPreferred != null ? FPreferred.Length : 0;

	if ((Buffer == null) || (Size < len))
	{
		Size = len;
		return;
	}
	SBUtils.__Global.SBMove(FPreferred, 0, Buffer, 0, len);
	Size = len;
}

/// <summary>
///  Specifies a value of preferred symmetric encryption algorithm 
///  with the specified index.
/// </summary>
[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
public void SetPreferred(int Index, byte Value)
{
	// An index at or past the end is ignored silently, so the list never grows through the
	// indexer; set PreferredCount first to make room.
	if (Index < (FPreferred != null ? FPreferred.Length : 0))
		FPreferred[Index] = Value;
}

/// <summary>
///  Returns a value of preferred symmetric encryption algorithm 
///  with the specified index.
/// </summary>
[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
public byte GetPreferred(int Index)
{
	// An index out of range reads as 0 instead of throwing.
	return Index < (FPreferred != null ? FPreferred.Length : 0) ? FPreferred[Index] : (byte)0;
}
        
public override void Destroy()
{
    SBUtils.__Global.ReleaseArray(ref FPreferred);
	base.Destroy();
}
        
public override void Assign(object Source)
{
	base.Assign(Source);
	if (!(Source is TElPGPPreferredSymmetricAlgorithmsSignatureSubpacket))
		throw new EElPGPInvalidTypeCastException("Invalid type cast");
	// The array is copied so the two subpackets do not share the same list.
	FPreferred = SBStrUtils.__Global.Copy(((Source as TElPGPPreferredSymmetricAlgorithmsSignatureSubpacket).FPreferred));
}
        
public override void AssignTo(object Dest)
{
	if (!(Dest is TElPGPPreferredSymmetricAlgorithmsSignatureSubpacket))
		throw new EElPGPInvalidTypeCastException("Invalid type cast");
	(Dest as TElPGPPreferredSymmetricAlgorithmsSignatureSubpacket).Assign(this);
}

/// <summary>
///  Returns a value of preferred symmetric encryption algorithm 
///  with the specified index.
/// </summary>
[System.Runtime.CompilerServices.IndexerName("Preferred")]
public byte this[int Index]
{
	get
	{
		return this.GetPreferred(Index);
	}
	set
	{
		this.SetPreferred(Index, value);
	}
}

/// <summary>
///  Determines the number of preferred symmetric encryption algorithms in the list.
/// </summary>
public int PreferredCount
{
	get
	{
		return this.GetPreferredCount();
	}
	set
	{
		this.SetPreferredCount(value);
	}
}
}

/// <summary>
///  TElPGPRevocationKeySignatureSubpacket class implements signature subpacket
///  that is used to specify revocation key parameters.
/// </summary>
[System.Runtime.InteropServices.ComVisible(true)]
public class TElPGPRevocationKeySignatureSubpacket : TElPGPSignatureSubpacket
{
internal byte FRevClass;
internal byte FAlgID;
internal byte[] FFingerprint;
        
internal override byte GetPacketType()
{
	return 12;
}

/// <summary>
/// The body is fixed at 22 bytes: the revocation class, the algorithm id, then a 20-byte
/// fingerprint starting at offset 2.
/// </summary>
protected internal override void LoadFromBuffer(byte[] Buffer, int Size)
{
	if (Size != 22)
		throw new EElPGPInvalidSignatureSubpacketException("Invalid signature subpacket");
	FRevClass = Buffer[0];
	FAlgID = Buffer[1];
	SBUtils.__Global.SetLength(ref FFingerprint, 20);
	SBUtils.__Global.SBMove(Buffer, 2, FFingerprint, 0, 20);
}
        
protected internal override void SaveToBuffer(ref byte[] Buffer, ref int Size)
{
	if ((Buffer == null) || (Size < 22))
	{
		Size = 22;
		return;
	}
	Buffer[0] = FRevClass;
	Buffer[1] = FAlgID;
	// This always copies 20 bytes, so Fingerprint must hold at least 20 bytes when the subpacket
	// is saved.
	SBUtils.__Global.SBMove(FFingerprint, 0, Buffer, 2, 20);
	Size = 22;
}
        
public override void Assign(object Source)
{
	base.Assign(Source);
	if (!(Source is TElPGPRevocationKeySignatureSubpacket))
		throw new EElPGPInvalidTypeCastException("Invalid type cast");
	FRevClass = (Source as TElPGPRevocationKeySignatureSubpacket).FRevClass;
	FAlgID = (Source as TElPGPRevocationKeySignatureSubpacket).FAlgID;
	// The fingerprint array is copied, so a later load into either subpacket leaves the other
	// unchanged.
	FFingerprint = SBUtils.__Global.CloneArray((Source as TElPGPRevocationKeySignatureSubpacket).FFingerprint);
}
        
public override void AssignTo(object Dest)
{
	if (!(Dest is TElPGPRevocationKeySignatureSubpacket))
		throw new EElPGPInvalidTypeCastException("Invalid type cast");
	((Dest as TElPGPRevocationKeySignatureSubpacket)).Assign(this);
}

/// <summary>
///  Specifies signature revocation class.
/// </summary>
public byte RevClass
{
	get
	{
		return FRevClass;
	}
	set
	{
		FRevClass = value;
	}
}

/// <summary>
///  Specifies a public key algorithm of the revocation key.
/// </summary>
public byte AlgID
{
	get
	{
		return FAlgID;
	}
	set
	{
		FAlgID = value;
	}
}

/// <summary>
///  Specifies a fingerprint of the signature revocation key.
/// </summary>
public byte[] Fingerprint
{
	get
	{
		return FFingerprint;
	}
	set
	{
		FFingerprint = value;
	}
}
}

/// <summary>
///  TElPGPIssuerKeyIDSignatureSubpacket class implements signature subpacket
///  that is used to specify Issuer identifier from which this signature is created.
/// </summary>
[System.Runtime.InteropServices.ComVisible(true)]
public class TElPGPIssuerKeyIDSignatureSubpacket : TElPGPSignatureSubpacket
{
        
internal override byte GetPacketType()
{
	return 16;
}

protected internal override void LoadFromBuffer(byte[] Buffer, int Size)
{
	if (Size != 8)
		throw new EElPGPInvalidSignatureSubpacketException("Invalid signature subpacket");
	// Copies into the existing 8-byte FKeyID array instead of allocating a new one, so any object
	// holding that array reference also sees the new ID.
	SBUtils.__Global.SBMove(Buffer, 0, FKeyID, 0, 8);
}
        
protected internal override void SaveToBuffer(ref byte[] Buffer, ref int Size)
{
	if ((Buffer == null) || (Size < 8))
	{
		Size = 8;
		return;
	}
	// Exactly 8 bytes are written, so KeyID must hold at least 8 bytes when the subpacket is
	// saved.
	SBUtils.__Global.SBMove(FKeyID, 0, Buffer, 0, 8);
	Size = 8;
}
        
public override void Assign(object Source)
{
	base.Assign(Source);
	if (!(Source is TElPGPIssuerKeyIDSignatureSubpacket))
		throw new EElPGPInvalidTypeCastException("Invalid type cast");
	// The key ID array is copied, so a later load into either subpacket leaves the other unchanged.
	FKeyID = SBUtils.__Global.CloneArray((Source as TElPGPIssuerKeyIDSignatureSubpacket).FKeyID);
}
        
public override void AssignTo(object Dest)
{
	if (!(Dest is TElPGPIssuerKeyIDSignatureSubpacket))
		throw new EElPGPInvalidTypeCastException("Invalid type cast");
	((Dest as TElPGPIssuerKeyIDSignatureSubpacket)).Assign(this);
}

/// <summary>
///  KeyID from which the signature is created.
/// </summary>
public byte[] KeyID
{
	get
	{
        return FKeyID;
	}
	set
	{
		FKeyID = value;
	}
}

/// <summary>
/// Starts as 8 zero bytes so that a save works before any key ID has been set.
/// </summary>
internal byte[] FKeyID = new byte[8];
}

/// <summary>
///  TElPGPNotationDataSignatureSubpacket class implements signature subpacket
///  that is used to specify signature notation string.
/// </summary>
[System.Runtime.InteropServices.ComVisible(true)]
public class TElPGPNotationDataSignatureSubpacket : TElPGPSignatureSubpacket
{
internal string FName;
internal string FValue;
internal bool FHumanReadable;
        
internal override byte GetPacketType()
{
	return 20;
}
        
protected internal override void SaveToBuffer(ref byte[] Buffer, ref int Size)
{
	byte[] TempArrayA = null;

    try
    {
        TempArrayA = SBStrUtils.__Global.StrToUTF8(FName);
        int NameLen = (TempArrayA != null ? TempArrayA.Length : 0);
        TempArrayA = SBStrUtils.__Global.StrToUTF8(FValue);
        int ValueLen = (TempArrayA != null ? TempArrayA.Length : 0);
        // The fixed header is 8 bytes: one flags byte, three zero bytes, then the name length and
        // the value length as two big-endian 16-bit counts. For example, a 4-byte name and a
        // 10-byte value give 8 + 4 + 10 = 22.
        int Len = 8 + NameLen + ValueLen;
        // The size probe happens before the 65535 checks, so a too-long name or value is only
        // rejected when a real buffer of sufficient size is passed.
        if ((Buffer == null) || (Size < Len))
        {
            Size = Len;
            return;
        }
    	// Each length has to fit in the two-byte field it is written to; 65535 is the largest such
    	// value.
    	if (NameLen > 65535)
    		throw new EElPGPInvalidSignatureSubpacketException("Invalid signature subpacket");
    	if (ValueLen > 65535)
    		throw new EElPGPInvalidSignatureSubpacketException("Invalid signature subpacket");

    	// 0x80 in the first flags byte marks the notation as human readable; every other flag bit
    	// is written as zero.
    	if (FHumanReadable)
    		Buffer[0] = 0x80;
    	else
    		Buffer[0] = 0;
    	Buffer[1] = 0;
    	Buffer[2] = 0;
    	Buffer[3] = 0;
    	Buffer[4] = (byte)(NameLen >> 8);
    	Buffer[5] = (byte)(NameLen & 0xFF);
    	Buffer[6] = (byte)(ValueLen >> 8);
    	Buffer[7] = (byte)(ValueLen & 0xFF);
    	// The strings are encoded a second time because TempArrayA was overwritten by the value
    	// encoding above. The name goes right after the header, and the value follows the name.
    	TempArrayA = SBStrUtils.__Global.StrToUTF8(FName);
	    SBUtils.__Global.SBMove(TempArrayA, 0, Buffer, 8, NameLen);
    	TempArrayA = SBStrUtils.__Global.StrToUTF8(FValue);
	    SBUtils.__Global.SBMove(TempArrayA, 0, Buffer, 8 + NameLen, ValueLen);

	    Size = Len;
    }
    finally
    {
        // TempArrayA holds only the last encoding made, so only that array is released here.
        SBUtils.__Global.ReleaseArray(ref TempArrayA);
    }
}

public TElPGPNotationDataSignatureSubpacket() : base()
{
	FName = "";
	FValue = "";
}

public override void Destroy()
{
	SBUtils.__Global.ReleaseString(ref FName);
	SBUtils.__Global.ReleaseString(ref FValue);
	base.Destroy();
}
public override void Assign(object Source)
{
	base.Assign(Source);
	if (!(Source is TElPGPNotationDataSignatureSubpacket))
		throw new EElPGPInvalidTypeCastException("Invalid type cast");
	FHumanReadable = (Source as TElPGPNotationDataSignatureSubpacket).FHumanReadable;
	FName = (Source as TElPGPNotationDataSignatureSubpacket).FName;
	FValue = (Source as TElPGPNotationDataSignatureSubpacket).FValue;
}
        
public override void AssignTo(object Dest)
{
	if (!(Dest is TElPGPNotationDataSignatureSubpacket))
		throw new EElPGPInvalidTypeCastException("Invalid type cast");
	((Dest as TElPGPNotationDataSignatureSubpacket)).Assign(this);
}

/// <summary>
///  Determines if the signature notation string data is human readable.
/// </summary>
public bool HumanReadable
{
	get
	{
		return FHumanReadable;
	}
	set
	{
		FHumanReadable = value;
	}
}

/// <summary>
///  Specifies name of the signature notation string.
/// </summary>
public string Name
{
	get
	{
		return FName;
	}
	set
	{
		FName = value;
	}
}

/// <summary>
///  Specifies value of the signature notation string.
/// </summary>
public string Value
{
	get
	{
		return FValue;
	}
	set
	{
		FValue = value;
	}
}
}

/// <summary>
///  TElPGPPreferredHashAlgorithmsSignatureSubpacket class implements signature subpacket
///  that is used to specify a list of preferred hash algorithms associated with the user ID.
/// </summary>
[System.Runtime.InteropServices.ComVisible(true)]
public class TElPGPPreferredHashAlgorithmsSignatureSubpacket : TElPGPSignatureSubpacket
{
internal byte[] FPreferred;
        
internal override byte GetPacketType()
{
	return 21;
}
        
/// <summary>
/// Same resizing rule as in the symmetric list: new entries are filled with zeros starting at the
/// old length.
/// </summary>
protected void SetPreferredCount(int Value)
{
	int sz; //- only for C#
	sz = (FPreferred != null ? FPreferred.Length : 0);
	SBUtils.__Global.SetLength(ref FPreferred, Value);
	if (Value > sz)
	SBUtils.__Global.FillChar(FPreferred, Value - sz, 0, sz);
}

protected int GetPreferredCount()
{
	return FPreferred != null ? FPreferred.Length : 0;
}

/// <summary>
///  Specifies a value of preferred hash algorithm 
///  with the specified index.
/// </summary>
[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
public void SetPreferred(int Index, byte Value)
{
	if (Index < (FPreferred != null ? FPreferred.Length : 0))
		FPreferred[Index] = Value;
}

/// <summary>
///  Returns a value of preferred hash algorithm 
///  with the specified index.
/// </summary>
[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
public byte GetPreferred(int Index)
{
	return Index < (FPreferred != null ? FPreferred.Length : 0) ? FPreferred[Index] : (byte)0;
}
        
protected internal override void LoadFromBuffer(byte[] Buffer, int Size)
{
	SBUtils.__Global.SetLength(ref FPreferred, Size);
	SBUtils.__Global.SBMove(Buffer, 0, FPreferred, 0, Size);
}
        
protected internal override void SaveToBuffer(ref byte[] Buffer, ref int Size)
{
	int len;

	len = FPreferred != null ? FPreferred.Length : 0;

	if ((Buffer == null) || (Size < len))
	{
		Size = len;
		return;
	}
	SBUtils.__Global.SBMove(FPreferred, 0, Buffer, 0, len);
	Size = len;
}
        
public override void Destroy()
{
	SBUtils.__Global.ReleaseArray(ref FPreferred);
	base.Destroy();
}
        
public override void Assign(object Source)
{
	base.Assign(Source);
	if (!(Source is TElPGPPreferredHashAlgorithmsSignatureSubpacket))
		throw new EElPGPInvalidTypeCastException("Invalid type cast");
	FPreferred = SBStrUtils.__Global.Copy(((Source as TElPGPPreferredHashAlgorithmsSignatureSubpacket).FPreferred));
}
        
public override void AssignTo(object Dest)
{
	if (!(Dest is TElPGPPreferredHashAlgorithmsSignatureSubpacket))
		throw new EElPGPInvalidTypeCastException("Invalid type cast");
	((Dest as TElPGPPreferredHashAlgorithmsSignatureSubpacket)).Assign(this);
}

/// <summary>
///  Returns a value of preferred hash algorithm 
///  with the specified index.
/// </summary>
[System.Runtime.CompilerServices.IndexerName("Preferred")]
public byte this[int Index]
{
	get
	{
		return this.GetPreferred(Index);
	}
	set
	{
		this.SetPreferred(Index, value);
	}
}

/// <summary>
///  Determines the number of preferred hash algorithms in the list.
/// </summary>
public int PreferredCount
{
	get
	{
		return this.GetPreferredCount();
	}
	set
	{
		this.SetPreferredCount(value);
	}
}
}

/// <summary>
///  TElPGPPreferredCompressionAlgorithmsSignatureSubpacket class implements signature subpacket
///  that is used to specify a list of preferred compression algorithms associated with the user ID.
/// </summary>
[System.Runtime.InteropServices.ComVisible(true)]
public class TElPGPPreferredCompressionAlgorithmsSignatureSubpacket : TElPGPSignatureSubpacket
{
internal byte[] FPreferred;
        
internal override byte GetPacketType()
{
	return 22;
}
        
/// <summary>
/// New entries beyond the old length are zeroed, and shrinking drops the entries past Value.
/// </summary>
protected void SetPreferredCount(int Value)
{
	int sz; //- only for C#
	int I; //- only for C#
	sz = (FPreferred != null ? FPreferred.Length : 0);
	SBUtils.__Global.SetLength(ref FPreferred, Value);
	if (Value > sz)
	{
		for (I = 0; I < (Value - sz); I++)
			FPreferred[sz + I] = 0;
	}
}

protected int GetPreferredCount()
{
	return FPreferred != null ? FPreferred.Length : 0;
}

/// <summary>
///  Specifies a value of preferred compression algorithm 
///  with the specified index.
/// </summary>
[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
public void SetPreferred(int Index, byte Value)
{
	if (Index < (FPreferred != null ? FPreferred.Length : 0))
		FPreferred[Index] = Value;
}

/// <summary>
///  Returns a value of preferred compression algorithm 
///  with the specified index.
/// </summary>
[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
public byte GetPreferred(int Index)
{
	return Index < (FPreferred != null ? FPreferred.Length : 0) ? FPreferred[Index] : (byte)0;
}
        
protected internal override void LoadFromBuffer(byte[] Buffer, int Size)
{
	SBUtils.__Global.SetLength(ref FPreferred, Size);
	SBUtils.__Global.SBMove(Buffer, 0, FPreferred, 0, Size);
}
        
protected internal override void SaveToBuffer(ref byte[] Buffer, ref int Size)
{
	int len;

	len = FPreferred != null ? FPreferred.Length : 0;

	if ((Buffer == null) || (Size < len))
	{
		Size = len;
		return;
	}
	SBUtils.__Global.SBMove(FPreferred, 0, Buffer, 0, len);
	Size = len;
}
        
public override void Destroy()
{
	SBUtils.__Global.ReleaseArray(ref FPreferred);
	base.Destroy();
}
        
public override void Assign(object Source)
{
	base.Assign(Source);
	if (!(Source is TElPGPPreferredCompressionAlgorithmsSignatureSubpacket))
		throw new EElPGPInvalidTypeCastException("Invalid type cast");
	FPreferred = SBStrUtils.__Global.Copy(((Source as TElPGPPreferredCompressionAlgorithmsSignatureSubpacket).FPreferred));
}
        
public override void AssignTo(object Dest)
{
	if (!(Dest is TElPGPPreferredCompressionAlgorithmsSignatureSubpacket))
		throw new EElPGPInvalidTypeCastException("Invalid type cast");
	((Dest as TElPGPPreferredCompressionAlgorithmsSignatureSubpacket)).Assign(this);
}

/// <summary>
///  Returns a value of preferred compresion algorithm 
///  with the specified index.
/// </summary>
[System.Runtime.CompilerServices.IndexerName("Preferred")]
public byte this[int Index]
{
	get
	{
		return this.GetPreferred(Index);
	}
	set
	{
		this.SetPreferred(Index, value);
	}
}

/// <summary>
///  Determines the number of preferred compression algorithms in the list.
/// </summary>
public int PreferredCount
{
	get
	{
		return this.GetPreferredCount();
	}
	set
	{
		this.SetPreferredCount(value);
	}
}
}

/// <summary>
///  TElPGPKeyServerPreferencesSignatureSubpacket class implements signature subpacket
///  that is used to specify various key server preferences.
/// </summary>
[System.Runtime.InteropServices.ComVisible(true)]
public class TElPGPKeyServerPreferencesSignatureSubpacket : TElPGPSignatureSubpacket
{
internal bool FNoModify;
internal int FOctets;
        
internal override byte GetPacketType()
{
	return 23;
}
        
/// <summary>
/// Accepts any length of at least one byte, but every byte after the first must be zero, so unknown
/// preference bits are rejected rather than kept. Only the top bit of the first byte is read.
/// FOctets is not updated here, so a later save writes the length set by the constructor or copied
/// by Assign, not the length that was loaded.
/// </summary>
protected internal override void LoadFromBuffer(byte[] Buffer, int Size)
{
    if (Size < 1)
        throw new EElPGPInvalidSignatureSubpacketException("Invalid signature subpacket");

    for (int i = 1; i < Size; i++)
    {
        if (Buffer[i] != 0)
            throw new EElPGPInvalidSignatureSubpacketException("Invalid signature subpacket");
    }
	// Bit 0x80 of the first byte is the no-modify flag.
	FNoModify = (Buffer[0] & 0x80) == 0x80;
}
        
protected internal override void SaveToBuffer(ref byte[] Buffer, ref int Size)
{
	// The output length comes from FOctets, which starts at 1 and is changed only by Assign. A
	// buffer shorter than FOctets, or a null one, gets no bytes written; Size is set to the needed
	// length so the caller can allocate and call again.
	if ((Buffer == null) || (Size < FOctets))
	{
		Size = FOctets;
		return;
	}
	if (FNoModify)
		Buffer[0] = 0x80;
	else
		Buffer[0] = 0;
    // Bytes after the first are always written as zero, which matches what LoadFromBuffer accepts.
    for (int i = 1; i < FOctets; i++)
        Buffer[i] = 0;
	Size = FOctets;
}
        
    /// <summary>
    ///  Creates new TElPGPKeyServerPreferencesSignatureSubpacket object.
    /// </summary>
public TElPGPKeyServerPreferencesSignatureSubpacket() : base()
{
	// By default the preferences are one byte long.
	FOctets = 1;
}
        
public override void Assign(object Source)
{
	base.Assign(Source);
	if (!(Source is TElPGPKeyServerPreferencesSignatureSubpacket))
		throw new EElPGPInvalidTypeCastException("Invalid type cast");
	FNoModify = (Source as TElPGPKeyServerPreferencesSignatureSubpacket).FNoModify;
	// Copying FOctets keeps the saved length the same as the source's.
	FOctets = (Source as TElPGPKeyServerPreferencesSignatureSubpacket).FOctets;
}
        
public override void AssignTo(object Dest)
{
	if (!(Dest is TElPGPKeyServerPreferencesSignatureSubpacket))
		throw new EElPGPInvalidTypeCastException("Invalid type cast");
	((Dest as TElPGPKeyServerPreferencesSignatureSubpacket)).Assign(this);
}

/// <summary>
///  Specifies the no-modify key server preference flag.
/// </summary>
public bool NoModify
{
	get
	{
		return FNoModify;
	}
	set
	{
		FNoModify = value;
	}
}
}

}
