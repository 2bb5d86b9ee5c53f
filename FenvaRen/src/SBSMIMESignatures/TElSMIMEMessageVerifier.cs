/*
 * Adds an S/MIME-specific check to the base message verifier: after base verification succeeds, it
 * looks in the signed Attributes for the message-digest value and the signing time. It hashes the
 * verified content with HashAlgorithm and requires the digest attribute, which is held as an
 * encoded OCTET STRING, to match. Verify works on the OutBuffer that the base class produced. If
 * that output is a DER SEQUENCE, Verify first replaces it in place with its children's contents
 * joined together, and then hashes it. VerifyDetached hashes the caller's Buffer instead, and it
 * checks the digest only when attributes are present.
 */
using System;
using System.Security.Cryptography;

using SBASN1;
using SBASN1Tree;
using SBBlowfish;
using SBCMS;
using SBConstants;
using SBCustomCertStorage;
using SBCryptoProv;
using SBDES;
using SBMessages;
using SBPKCS12;
using SBPKCS7;
using SBPKCS8;
using SBRC2;
using SBRC4;
using SBRSA;
using SBSMIMESignatures;
using SBTypes;
using SBUtils;
using SBWinCertStorage;
using SBX509;
using SBX509Ext;

using System.Runtime.InteropServices;

namespace SBSMIMESignatures
{
	[PopulateAsyncMethods(true /* InNamespace */)] 
	[ComVisible(true)]
	public class TElSMIMEMessageVerifier : TElMessageVerifier
	{
		/// <summary>
		/// Time is an encoded ASN.1 time element: a tag byte, one length byte, then the text. Tag
		/// 23 is read as UTCTime and tag 24 as GeneralizedTime; a null or empty input, or any other
		/// tag, gives DateTime(0).
		/// </summary>
		private DateTime ProcessTime(byte[] Time)
		{
			DateTime result;
			byte[] Temp = null;
			byte Tag;
			if (Time == null || ((System.Array)Time).Length == 0)
			{
				result = new DateTime(0);
				return result;
			}
			Tag = Time[0];
			// Skipping exactly two bytes assumes a short-form length byte, which holds for these
			// short time strings.
			SBUtils.__Global.SetLength(ref Temp, ((System.Array)Time).Length - 2);
			SBUtils.__Global.SBMove(Time, 2, Temp, 0, ((System.Array)Temp).Length);
			if (Tag == 23)
				result = SBUtils.__Global.UTCTimeToDateTime(SBUtils.__Global.StringOfBytes(Temp), false);
			else if (Tag == 24)
				result = SBUtils.__Global.GeneralizedTimeToDateTime(SBUtils.__Global.StringOfBytes(Temp));
			else
				result = new DateTime(0);
			SBUtils.__Global.ReleaseArray(ref Temp);
			return result;
		}
		
		public override int Verify(byte[] InBuffer, ref byte[] OutBuffer, ref int OutSize)
		{
			int Verify = base.Verify(InBuffer, ref OutBuffer, ref OutSize);
			if (Verify != 0)
				return Verify;
			// 48 is 0x30, the DER SEQUENCE tag byte; only output that starts with it is unwrapped.
			if (OutSize != 0 && OutBuffer[0] == 48)
			{
				SBASN1Tree.TElASN1ConstrainedTag Tag = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
				try
				{
					if (Tag.LoadFromBuffer(OutBuffer))
					{
						if (Tag.Count > 0 && Tag.GetField(0).IsConstrained)
						{
							SBASN1Tree.TElASN1ConstrainedTag Cast = SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(Tag.GetField(0));
							int LenSum = 0;
							int Len;
							// Writes each child back into OutBuffer from offset 0 with WriteHeader
							// off, advancing LenSum by the bytes written. Len enters as the
							// remaining room and comes back as the written size. A child whose
							// save fails is skipped, and OutSize becomes the total written.
							for (int i = 0; i <= Cast.Count - 1; i++)
							{
								Len = OutSize - LenSum;
								SBASN1Tree.TElASN1CustomTag Field = Cast.GetField(i);
								Field.WriteHeader = false;
								if (Field.SaveToBuffer(ref OutBuffer, LenSum, ref Len))
									LenSum +=  Len;
							}
							OutSize = LenSum;
						}
					}
				}
				finally
				{
					object __temp_object = Tag;
					SBUtils.__Global.FreeAndNil(ref __temp_object);
					Tag = (SBASN1Tree.TElASN1ConstrainedTag)__temp_object;
				}
			}
			byte[] EncryptedMD = SBUtils.__Global.EmptyArray();
			if (Attributes.Count > 0)
			{
				for (int i = 0; i <= Attributes.Count - 1; i++)
				{
					// If several message-digest attributes appear, the last one wins. The signing
					// time is taken from the first value of its attribute.
					if (SBUtils.__Global.CompareContent(Attributes[i], __Global.OID_MESSAGE_DIGEST))
						EncryptedMD = SBUtils.__Global.CloneArray(Attributes.get_Values(i)[0]);
					else if (SBUtils.__Global.CompareContent(Attributes[i], __Global.OID_SIGNING_TIME) && Attributes.get_Values(i).Count > 0)
						FSigningTime = ProcessTime(Attributes.get_Values(i)[0]);
				}
			}
			// A missing or empty digest attribute gives result 8273 before any hashing is done.
			if (Attributes.Count == 0 || EncryptedMD == null || ((System.Array)EncryptedMD).Length == 0)
			{
				Verify = 8273;
				SBUtils.__Global.ReleaseArray(ref EncryptedMD);
				return Verify;
			}
			SBHashFunction.TElHashFunction HashFunction;
            try
            {
				HashFunction = new SBHashFunction.TElHashFunction(HashAlgorithm, (SBCryptoProv.TElCustomCryptoProvider)null);
            }
            catch (Exception E)
            {
                // Exceptions that DefaultExceptionHandler selects are rethrown; any others, when
                // creating the hash, give result 8200.
                if (SBUtils.__Global.DefaultExceptionHandler(E))
                    throw;
				Verify = 8200;
				SBUtils.__Global.ReleaseArray(ref EncryptedMD);
				return Verify;
            }
			byte[] MessageDigest;
			try
			{
				// Only the first OutSize bytes are hashed, which covers the unwrapped length when
				// the SEQUENCE branch ran.
				HashFunction.Update(OutBuffer, 0, OutSize);
				MessageDigest = HashFunction.Finish();
			}
			finally
			{
				object __temp_object1 = HashFunction;
				SBUtils.__Global.FreeAndNil(ref __temp_object1);
				HashFunction = (SBHashFunction.TElHashFunction)__temp_object1;
			}
			Verify = 8272;
			int DigestLength = MessageDigest == null ? 0 : MessageDigest.Length;
			// The attribute must be an OCTET STRING that holds exactly the digest. Example: a
			// 32-byte digest requires 34 bytes, laid out as 04 20 followed by the digest; anything
			// else leaves 8272.
			if (((System.Array)EncryptedMD).Length == DigestLength + 2 && EncryptedMD[0] == 4 && EncryptedMD[1] == (byte)DigestLength && SBUtils.__Global.CompareMem(EncryptedMD, 2, MessageDigest, 0, DigestLength))
					Verify = 0;
			SBUtils.__Global.ReleaseArray(ref EncryptedMD);
			SBUtils.__Global.ReleaseArray(ref MessageDigest);
			return Verify;
		}

		/// <summary>
		/// Verifies a detached signature through the base class, then checks the signed digest
		/// against a hash of Buffer. With no attributes, the base result of 0 is returned
		/// unchanged. An exception while creating the hash is not caught here, so it propagates.
		/// </summary>
		public override int VerifyDetached(byte[] Buffer, byte[] Signature)
		{
			int Verify;
			byte[] EncryptedMD = null;
			byte[] MessageDigest = null;
			byte[] CalcMD = SBUtils.__Global.EmptyArray();
			try
			{
				SBUtils.__Global.SetLength(ref EncryptedMD, Signature == null ? 0 : Signature.Length);
				Verify = base.VerifyDetached(Buffer, Signature);
				if (Verify != 0)
					return Verify;
				for (int i = 0; i <= Attributes.Count - 1; i++)
				{
					if (SBUtils.__Global.CompareContent(Attributes[i], __Global.OID_MESSAGE_DIGEST))
					{
						// Keeps a reference to the attribute's first value rather than a copy.
						MessageDigest = Attributes.get_Values(i)[0];
					}
					else if (SBUtils.__Global.CompareContent(Attributes[i], __Global.OID_SIGNING_TIME) && Attributes.get_Values(i).Count > 0)
					{
						FSigningTime = ProcessTime(Attributes.get_Values(i)[0]);
					}
				}
				if (Attributes.Count > 0)
				{
					SBHashFunction.TElHashFunction HashFunction = new SBHashFunction.TElHashFunction(HashAlgorithm, (SBCryptoProv.TElCustomCryptoProvider)null);
					try
					{
						HashFunction.Update(Buffer, 0, Buffer == null ? 0 : Buffer.Length);
						CalcMD = HashFunction.Finish();
					}
					finally
					{
						object __temp_object1 = HashFunction;
						SBUtils.__Global.FreeAndNil(ref __temp_object1);
						HashFunction = (SBHashFunction.TElHashFunction)__temp_object1;
					}
					// A digest attribute that was not found leaves MessageDigest null, so the
					// result stays 8272. An empty computed hash gives 8200.
					if (CalcMD != null && ((System.Array)CalcMD).Length > 0)
					{
						Verify = 8272;
						// The same rule as in Verify: tag 4, a length byte equal to the digest
						// size, then the digest bytes.
						if (MessageDigest != null && ((System.Array)MessageDigest).Length == ((System.Array)CalcMD).Length + 2 && MessageDigest[0] == 4 && MessageDigest[1] == (byte)CalcMD.Length && SBUtils.__Global.CompareMem(MessageDigest, 2, CalcMD, 0, ((System.Array)CalcMD).Length))
								Verify = 0;
					}
					else
					{
						Verify = 8200;
					}
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref MessageDigest);
				SBUtils.__Global.ReleaseArray(ref CalcMD);
				SBUtils.__Global.ReleaseArray(ref EncryptedMD);
			}
			return Verify;
		}

		public TElSMIMEMessageVerifier(System.ComponentModel.Component AOwner) : base(AOwner)
		{
		}
		
		public TElSMIMEMessageVerifier() : base()
		{
		}
	}
}
