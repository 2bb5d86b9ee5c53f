// Replacement for three lost pieces of the built-in key container file (SBCryptoProvBuiltIn):
// the protection type codes, the string-to-key parameters of a password protection (PBKDF2-style
// algorithm, salt, iteration count, HMAC algorithm) and the protected-data record (salt and
// ciphertext). They are read and written as ASN.1 by TElBuiltInCryptoKeyContainerFileProtectionInfo
// and TElBuiltInCryptoKeyContainerFileEncapsulatedElement; their own layouts are
// SEQUENCE { INTEGER algorithm, OCTET STRING salt, INTEGER iterations, INTEGER prf } and
// SEQUENCE { OCTET STRING salt, OCTET STRING data }.
using System;
using SBASN1Tree;

namespace SBCryptoProvBuiltIn
{
	/// <summary>
	/// The FProtType codes of a protection: none, inherited from the enclosing element, password.
	/// </summary>
	internal static class TElBuiltInCryptoKeyContainerFileProtectionType
	{
		public const int ptNoProtection = 0;
		public const int ptInherited = 1;
		public const int ptPassword = 2;
	}

	[System.Runtime.InteropServices.ComVisible(true)]
	public class TElBuiltInCryptoKeyContainerFileProtectionS2KParams
	{
		private const int BUILTIN_CKCF_ERROR_WRONG_CONTAINER_ELEMENT = 88125;

		internal int FS2KAlgorithm;
		internal byte[] FS2KSalt;
		internal int FS2KIterationCount;
		internal int FS2KPRF;

		public TElBuiltInCryptoKeyContainerFileProtectionS2KParams()
		{
			Reset();
		}

		public void Reset()
		{
			FS2KAlgorithm = 0;
			FS2KSalt = SBUtils.__Global.EmptyArray();
			FS2KIterationCount = 0;
			FS2KPRF = 0;
		}

		public void Assign(TElBuiltInCryptoKeyContainerFileProtectionS2KParams Source)
		{
			FS2KAlgorithm = Source.FS2KAlgorithm;
			FS2KSalt = SBUtils.__Global.CloneArray(Source.FS2KSalt);
			FS2KIterationCount = Source.FS2KIterationCount;
			FS2KPRF = Source.FS2KPRF;
		}

		/// <summary>
		/// Sets the parameters and draws a new random salt of SaltSize bytes.
		/// </summary>
		public void Init(int S2KAlgorithm, int SaltSize, int IterationCount, int PRF)
		{
			FS2KAlgorithm = S2KAlgorithm;
			FS2KIterationCount = IterationCount;
			FS2KPRF = PRF;
			FS2KSalt = new byte[SaltSize];
			RegenerateSalt();
		}

		/// <summary>
		/// A new random salt of the same length.
		/// </summary>
		public void RegenerateSalt()
		{
			SBRandom.__Global.SBRndGenerate(FS2KSalt, 0, FS2KSalt == null ? 0 : FS2KSalt.Length);
		}

		public void LoadS2KParams(TElASN1ConstrainedTag Tag)
		{
			if ((Tag.Count != 4) || !Tag.GetField(0).CheckType(2, false) || !Tag.GetField(1).CheckType(4, false)
				|| !Tag.GetField(2).CheckType(2, false) || !Tag.GetField(3).CheckType(2, false))
				throw new EElBuiltInCryptoKeyContainerFileError(BUILTIN_CKCF_ERROR_WRONG_CONTAINER_ELEMENT, "Unsupported container format");
			FS2KAlgorithm = SBASN1Tree.__Global.ASN1ReadInteger(Tag.GetField(0));
			FS2KSalt = SBUtils.__Global.CloneArray(TElASN1CustomTag.AsSimpleTag(Tag.GetField(1)).Content);
			FS2KIterationCount = SBASN1Tree.__Global.ASN1ReadInteger(Tag.GetField(2));
			FS2KPRF = SBASN1Tree.__Global.ASN1ReadInteger(Tag.GetField(3));
		}

		public void SaveS2KParams(TElASN1ConstrainedTag Tag)
		{
			SBASN1Tree.__Global.ASN1WriteInteger(TElASN1CustomTag.AsSimpleTag(Tag.GetField(Tag.AddField(false))), FS2KAlgorithm);
			TElASN1SimpleTag Salt = TElASN1CustomTag.AsSimpleTag(Tag.GetField(Tag.AddField(false)));
			Salt.TagId = 4;
			Salt.Content = SBUtils.__Global.CloneArray(FS2KSalt);
			SBASN1Tree.__Global.ASN1WriteInteger(TElASN1CustomTag.AsSimpleTag(Tag.GetField(Tag.AddField(false))), FS2KIterationCount);
			SBASN1Tree.__Global.ASN1WriteInteger(TElASN1CustomTag.AsSimpleTag(Tag.GetField(Tag.AddField(false))), FS2KPRF);
		}
	}

	[System.Runtime.InteropServices.ComVisible(true)]
	public class TElBuiltInCryptoKeyContainerFileProtectedData
	{
		private const int BUILTIN_CKCF_ERROR_WRONG_CONTAINER_ELEMENT = 88125;

		internal byte[] FSalt;
		internal byte[] FEncryptedData;

		public TElBuiltInCryptoKeyContainerFileProtectedData()
		{
			Reset();
		}

		public void Reset()
		{
			FSalt = SBUtils.__Global.EmptyArray();
			FEncryptedData = SBUtils.__Global.EmptyArray();
		}

		public void Assign(TElBuiltInCryptoKeyContainerFileProtectedData Source)
		{
			FSalt = SBUtils.__Global.CloneArray(Source.FSalt);
			FEncryptedData = SBUtils.__Global.CloneArray(Source.FEncryptedData);
		}

		public void LoadFromTag(TElASN1CustomTag Tag)
		{
			if (!Tag.CheckType(48, true))
				throw new EElBuiltInCryptoKeyContainerFileError(BUILTIN_CKCF_ERROR_WRONG_CONTAINER_ELEMENT, "Unsupported container format");
			TElASN1ConstrainedTag Seq = TElASN1CustomTag.AsConstrainedTag(Tag);
			if ((Seq.Count != 2) || !Seq.GetField(0).CheckType(4, false) || !Seq.GetField(1).CheckType(4, false))
				throw new EElBuiltInCryptoKeyContainerFileError(BUILTIN_CKCF_ERROR_WRONG_CONTAINER_ELEMENT, "Unsupported container format");
			FSalt = SBUtils.__Global.CloneArray(TElASN1CustomTag.AsSimpleTag(Seq.GetField(0)).Content);
			FEncryptedData = SBUtils.__Global.CloneArray(TElASN1CustomTag.AsSimpleTag(Seq.GetField(1)).Content);
		}

		public void SaveToTag(TElASN1ConstrainedTag Tag)
		{
			Tag.TagId = 48;
			TElASN1SimpleTag Field = TElASN1CustomTag.AsSimpleTag(Tag.GetField(Tag.AddField(false)));
			Field.TagId = 4;
			Field.Content = SBUtils.__Global.CloneArray(FSalt);
			Field = TElASN1CustomTag.AsSimpleTag(Tag.GetField(Tag.AddField(false)));
			Field.TagId = 4;
			Field.Content = SBUtils.__Global.CloneArray(FEncryptedData);
		}
	}
}
