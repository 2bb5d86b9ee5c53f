/*
 * Holds small value types shared by the CMS code. A DirectoryString converts between a .NET string
 * and one of five ASN.1 string tags. A base class for CMS attributes keeps a raw value with
 * included, signed and recalculate flags. A hash record is read from and written to ASN.1 tag
 * trees, written as a SEQUENCE of AlgorithmIdentifier and OCTET STRING, and read from either that
 * form or a bare OCTET STRING.
 */
using System;
using System.Text;
using SBCMS;
using SBUtils;
using SBASN1;
using SBASN1Tree;
using SBConstants;
using SBPKCS7Utils;
using SBStrUtils;

namespace SBCMS
{
	[System.Runtime.InteropServices.ComVisible(true)]
	public class Unit : __Global
	{
		public Unit()
		{}
	}
[System.Runtime.InteropServices.ComVisible(true)]
public class TElASN1DirectoryString
{
	protected internal string FValue;

	protected internal TSBASN1DirectoryStringEncoding FEncoding;

	/// <summary>
	/// Returns null when FEncoding is outside 0 to 4, because no case then assigns Result. Tags 20
	/// and 19 take the string's bytes directly, 12 takes UTF-8 and 30 (BMPString) takes UTF-16
	/// big-endian.
	/// </summary>
	protected internal byte[] Encode()
	{
		byte[] Result = null;
		switch ((int)(FEncoding))
		{
			case 0: 
				Result = SBASN1.__Global.WritePrimitive(20, SBUtils.__Global.BytesOfString(FValue));
				break;
			
			case 1:
				Result = SBASN1.__Global.WritePrimitive(19, SBUtils.__Global.BytesOfString(FValue));
				break;
			
			case 2:
				// Tag 28 is UniversalString. It is written here as UTF-16 little-endian, not as
				// 4-byte characters.
				Result = SBASN1.__Global.WritePrimitive(28, System.Text.Encoding.Unicode.GetBytes(FValue));
				break;
			
			case 3:
				Result = SBASN1.__Global.WritePrimitive(12, SBStrUtils.__Global.StrToUTF8(FValue));
				break;
			
			case 4:
				Result = SBASN1.__Global.WritePrimitive(30, System.Text.Encoding.BigEndianUnicode.GetBytes(FValue));
				break;
			
		}

		return Result;
	}

	/// <summary>
	/// Chooses the text decoding from the tag read, then separately the encoding to remember. Any
	/// tag other than 12, 20, 28 or 30 is read byte-per-character and recorded as
	/// dsePrintableString. A later Encode writes only tags 19, 20, 28, 12 or 30, so such a tag is
	/// not restored.
	/// </summary>
	protected internal void Decode(byte[] Value)
	{
		byte[] Str = null;
		int Tag = 0;
		try
		{
			Str = SBASN1Tree.__Global.ASN1ReadSimpleValue(Value, ref Tag);
			switch (Tag)
			{
				// Reads tag 28 as UTF-16 little-endian, the same form Encode writes for it.
				case 28: 
					FValue = System.Text.Encoding.Unicode.GetString(Str, 0, Str.Length);
					break;

				case 30: 
					FValue = System.Text.Encoding.BigEndianUnicode.GetString(Str, 0, Str.Length);
					break;

				default:
					if (Tag == 12)
						FValue = SBStrUtils.__Global.UTF8ToStr(Str);
					else
						FValue = SBUtils.__Global.StringOfBytes(Str);
				
					break;

			}

			switch (Tag)
			{
				case 20: 
					FEncoding = TSBASN1DirectoryStringEncoding.dseTeletexString;
					break;

				case 28: 
					FEncoding = TSBASN1DirectoryStringEncoding.dseUniversalString;
					break;

				default:
					switch (Tag)
					{
						case 12: 
							FEncoding = TSBASN1DirectoryStringEncoding.dseUTF8String;
							break;

						case 30: 
							FEncoding = TSBASN1DirectoryStringEncoding.dseBMPString;
							break;

						default:
							FEncoding = TSBASN1DirectoryStringEncoding.dsePrintableString;
							break;

					}

					break;

			}

		}
		finally
		{
			// Runs even when reading throws, so the temporary content buffer is always released.
			SBUtils.__Global.ReleaseArray(ref Str);
		}
	}

	protected internal void Decode(TElASN1SimpleTag Tag)
	{
		TElASN1DirectoryString __instance = this;
		byte[] Buffer = null;
		int Size = 0;
		// SaveToBuffer is called twice with SetLength after each. The buffer is sized from the
		// Size the first call reports before the second call fills it, and the trimmed bytes go to
		// the byte-array Decode.
		Tag.SaveToBuffer(ref Buffer, ref Size);
		SBUtils.__Global.SetLength(ref Buffer, Size);
		Tag.SaveToBuffer(ref Buffer, ref Size);
		SBUtils.__Global.SetLength(ref Buffer, Size);
		__instance.Decode(Buffer);
		SBUtils.__Global.ReleaseArray(ref Buffer);
	}

	public TElASN1DirectoryString() : base()
	{
		// A new value uses dsePrintableString until Encoding is set or Decode runs.
		FEncoding = TSBASN1DirectoryStringEncoding.dsePrintableString;
	}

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

	public TSBASN1DirectoryStringEncoding Encoding
	{
		get
		{
			return FEncoding;
		}

		set
		{
			FEncoding = value;
		}
	}

}
[System.Runtime.InteropServices.ComVisible(true)]
public class TElCMSProperty : SBUtils.TSBDisposableBase
{
	protected internal bool FIncluded;

	protected internal bool FSigned;

	protected internal byte[] FValue;

	protected internal bool FRecalculateValue;

	/// <summary>
	/// The base versions return empty arrays, so a plain TElCMSProperty has no object identifier or
	/// value of its own.
	/// </summary>
	protected internal virtual byte[] GetObjectID()
	{
		return SBUtils.__Global.EmptyArray();
	}

	protected internal virtual byte[] GetValue()
	{
		return SBUtils.__Global.EmptyArray();
	}

	protected internal virtual void SetValue(byte[] Value)
	{
		FValue = SBUtils.__Global.CloneArray(Value);
	}

	public TElCMSProperty() : base()
	{
		FIncluded = false;
		FSigned = false;
		// A new property starts neither included nor signed, with its value marked for
		// recalculation.
		FRecalculateValue = true;
	}

	public override void Destroy()
	{
		SBUtils.__Global.ReleaseArray(ref FValue);
		base.Destroy();
	}

	public bool Included
	{
		get
		{
			return FIncluded;
		}

		set
		{
			FIncluded = value;
		}
	}

	public bool Signed
	{
		get
		{
			return FSigned;
		}

		set
		{
			FSigned = value;
		}
	}

	public bool RecalculateValue
	{
		get
		{
			return FRecalculateValue;
		}

		set
		{
			FRecalculateValue = value;
		}
	}

	public byte[] RawValue
	{
		get
		{
			return FValue;
		}
	}

}
[System.Runtime.InteropServices.ComVisible(true)]
public class TElCMSHash : SBUtils.TSBDisposableBase
{
	protected internal int FHashAlgorithm;

	protected internal byte[] FHashAlgorithmParams;

	protected internal byte[] FHashValue;

	protected internal void SaveToTag(TElASN1ConstrainedTag Tag)
	{
		Tag.TagId = 48;
		// AddField(true) adds a constrained child for the AlgorithmIdentifier and AddField(false)
		// a simple child for the digest. The order of these two calls fixes the field order that
		// LoadFromTag checks.
		TElASN1ConstrainedTag algId = (TElASN1ConstrainedTag)(Tag.GetField(Tag.AddField(true)));
		SBPKCS7Utils.__Global.SaveAlgorithmIdentifier(algId, SBConstants.__Global.GetOIDByAlgorithm(FHashAlgorithm), FHashAlgorithmParams, 0, true);
		TElASN1SimpleTag digest = (TElASN1SimpleTag)(Tag.GetField(Tag.AddField(false)));
		digest.TagId = 4;
		digest.Content = SBUtils.__Global.CloneArray(FHashValue);
	}

	protected internal void LoadFromTag(TElASN1CustomTag Tag)
	{
		byte[] OID = null;
		// A bare OCTET STRING carries only the digest, so the algorithm is set to the fixed value
		// 28929 and FHashAlgorithmParams is left as it was.
		if (Tag.CheckType(4, false))
		{
			FHashAlgorithm = 28929;
			FHashValue = ((TElASN1SimpleTag)(Tag)).Content;
		}
		else
		if (!(Tag.IsConstrained) || ((Tag.TagId != 48) || (((TElASN1ConstrainedTag)(Tag)).Count != 2) || !(((TElASN1ConstrainedTag)(Tag)).GetField(0).CheckType(48, true)) || !(((TElASN1ConstrainedTag)(Tag)).GetField(1).CheckType(4, false))))
		{
			// Raised unless the tag is a constrained SEQUENCE (48) with exactly two fields: a
			// constrained SEQUENCE, then an OCTET STRING (4).
			throw new EElCMSError(9225, "Invalid other hash");
		}
		else
		{
			TElASN1ConstrainedTag algId = (TElASN1ConstrainedTag)(((TElASN1ConstrainedTag)(Tag)).GetField(0));
			TElASN1SimpleTag digest = (TElASN1SimpleTag)(((TElASN1ConstrainedTag)(Tag)).GetField(1));
			// Splits the AlgorithmIdentifier into its OID and parameters. The OID is mapped to the
			// numeric algorithm and then released, and only the parameters are kept.
			SBPKCS7Utils.__Global.ProcessAlgorithmIdentifier(algId, ref OID, ref FHashAlgorithmParams, false);
			FHashAlgorithm = SBConstants.__Global.GetAlgorithmByOID(OID, false);
			SBUtils.__Global.ReleaseArray(ref OID);
			FHashValue = digest.Content;
		}
	}
	protected internal void SetHashAlgorithmParams(byte[] V)
	{
		FHashAlgorithmParams = SBUtils.__Global.CloneArray(V);
	}

	protected internal void SetHashValue(byte[] V)
	{
		FHashValue = SBUtils.__Global.CloneArray(V);
	}

	public TElCMSHash() : base()
	{}

	public override void Destroy()
	{
		SBUtils.__Global.ReleaseArrays(ref FHashAlgorithmParams, ref FHashValue);
		base.Destroy();
	}

	public void Clear()
	{
		// Resets to the fixed value 32767 and to empty arrays rather than null.
		FHashAlgorithm = 32767;
		FHashAlgorithmParams = SBUtils.__Global.EmptyArray();
		FHashValue = SBUtils.__Global.EmptyArray();
	}

	public int HashAlgorithm
	{
		get
		{
			return FHashAlgorithm;
		}

		set
		{
			FHashAlgorithm = value;
		}
	}

	/// <summary>
	/// The setters store the CloneArray result through SetHashAlgorithmParams and SetHashValue,
	/// while the getters return the stored arrays directly.
	/// </summary>
	public byte[] HashAlgorithmParams
	{
		get
		{
			return FHashAlgorithmParams;
		}

		set
		{
			TElCMSHash __instance = this;
			__instance.SetHashAlgorithmParams(value);
		}
	}

	public byte[] HashValue
	{
		get
		{
			return FHashValue;
		}

		set
		{
			TElCMSHash __instance = this;
			__instance.SetHashValue(value);
		}
	}

}
}
