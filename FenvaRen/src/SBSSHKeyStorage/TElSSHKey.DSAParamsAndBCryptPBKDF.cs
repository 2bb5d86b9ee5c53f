/*
 * Reads a DSA private key from PKCS#8 data into the object's DSS fields and rebuilds the key blob
 * from them, and derives key bytes from a password with a bcrypt-based function.
 * ExtractDSAParamsFromPKCS8 takes X from the key material and P, Q and G from the algorithm
 * parameters, then computes Y and encodes all five into FKeyBlob. BCrypt_PBKDF hashes the password
 * once and builds each output block from the salt plus a block counter. It hashes that, runs the
 * bcrypt rounds and XORs their results together, then spreads the block's bytes across the output
 * with a fixed stride.
 */
using System;
using System.Diagnostics.Eventing.Reader;
using System.Management;
using System.Web;
using System.Web.Services;
using System.Windows.Forms;

namespace SBSSHKeyStorage
{
	public partial class TElSSHKey : SBUtils.TSBDisposableBase
	{
		/// <summary>
		/// A null array counts as length zero, so absent buffers are passed on as empty ranges.
		/// </summary>
		private static Int32 LengthOf(Byte[] Value)
		{
			return Value != null ? Value.Length : 0;
		}

		protected internal bool ExtractDSAParamsFromPKCS8(SBPKCS8.TElPKCS8PrivateKey Key)
		{
			
			Byte[] PBlob = default(Byte[]);
			Boolean Result = default(Boolean);
			Result = false;
			using (var Tag = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance())
			{
				// The key material must be exactly one INTEGER, the private value. FDSSX is set
				// here before the parameters are checked, so a later failure still leaves it
				// changed.
				if (!Tag.LoadFromBuffer(Key.KeyMaterial, 0, LengthOf(Key.KeyMaterial)))
				{
					return Result;
				}
				
				if ((Tag.Count != 1) || !Tag.GetField(0).CheckType(SBASN1Tree.__Global.SB_ASN1_INTEGER, false))
				{
					return Result;
				}
				
				FDSSX = ((SBASN1Tree.TElASN1SimpleTag)Tag.GetField(0)).Content;
			}
			using (var Seq = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance())
			{
				if (!Seq.LoadFromBuffer(Key.KeyAlgorithmParams, 0, LengthOf(Key.KeyAlgorithmParams)))
				{
					return Result;
				}
				
				// The parameters must be one SEQUENCE holding exactly three INTEGERs, read in the
				// order P, Q, G.
				if ((Seq.Count != 1) || !Seq.GetField(0).CheckType(SBASN1Tree.__Global.SB_ASN1_SEQUENCE, true))
				{
					return Result;
				}
				
				SBASN1Tree.TElASN1ConstrainedTag Params = (SBASN1Tree.TElASN1ConstrainedTag)Seq.GetField(0);
				if ((Params.Count != 3) || !Params.GetField(0).CheckType(SBASN1Tree.__Global.SB_ASN1_INTEGER, false) || !Params.GetField(1).CheckType(SBASN1Tree.__Global.SB_ASN1_INTEGER, false) || !Params.GetField(2).CheckType(SBASN1Tree.__Global.SB_ASN1_INTEGER, false))
				{
					return Result;
				}
				
				FDSSP = ((SBASN1Tree.TElASN1SimpleTag)Params.GetField(0)).Content;
				FDSSQ = ((SBASN1Tree.TElASN1SimpleTag)Params.GetField(1)).Content;
				FDSSG = ((SBASN1Tree.TElASN1SimpleTag)Params.GetField(2)).Content;
				// Y is computed from the fields just assigned, so this must follow the P, Q, G and
				// X assignments.
				FDSSY = ComputeDSSY();
			}
			
			Int32 pBlobLen = 0;
			using (var DSAKeyMaterial = new SBPublicKeyCrypto.TElDSAKeyMaterial())
			{
				// The first call gets an empty buffer and a length of zero and serves to set
				// pBlobLen. The buffer is sized to that and the second call fills it.
				DSAKeyMaterial.EncodePrivateKey(FDSSP, 0, LengthOf(FDSSP), FDSSQ, 0, LengthOf(FDSSQ), FDSSG, 0, LengthOf(FDSSG), FDSSY, 0, LengthOf(FDSSY), FDSSX, 0, LengthOf(FDSSX), ref PBlob, 0, ref pBlobLen);
				SBUtils.__Global.SetLength(ref FKeyBlob, pBlobLen);
				DSAKeyMaterial.EncodePrivateKey(FDSSP, 0, LengthOf(FDSSP), FDSSQ, 0, LengthOf(FDSSQ), FDSSG, 0, LengthOf(FDSSG), FDSSY, 0, LengthOf(FDSSY), FDSSX, 0, LengthOf(FDSSX), ref FKeyBlob, 0, ref pBlobLen);
				// Trims the blob to the length the second call reports.
				SBUtils.__Global.SetLength(ref FKeyBlob, pBlobLen);
			}
			
			return true;
		}

		protected internal Byte[] BCrypt_PBKDF(String Password, Byte[] Salt, Int32 KeyLength, Int32 Rounds)
		{
			const Int32 DigestAlgorithm = 28934;
			
			Byte[] Subkey = default(Byte[]);
			Byte[] Tmp = default(Byte[]);
			Byte[] Sum = default(Byte[]);
			Byte[] PassHash = default(Byte[]);
			Byte[] CountSalt = default(Byte[]);
			
			Byte[] OutS = default(Byte[]);
			Int32 J = default(Int32);
			Int32 I = default(Int32);
			Int32 Stride = default(Int32);
			Int32 Amt = default(Int32);
			
			SBUtils.__Global.SetLength(ref OutS, KeyLength);
			SBUtils.__Global.SetLength(ref Sum, 32);
			SBUtils.__Global.SetLength(ref Tmp, 32);
			
			Int32 amount = KeyLength;
			
			Byte[] passwordBuf = SBStrUtils.__Global.StrToUTF8(Password);
			// For KeyLength 48 and a 32-byte Sum, Stride = (48+31)/32 = 2 and Amt = (48+1)/2 = 24.
			Stride = (((amount + (LengthOf(Sum)) - 1) / LengthOf(Sum)) >> 0);
			Amt = (((amount + Stride - 1) / Stride) >> 0);
			
			PassHash = SBHashFunction.TElHashFunction.Hash(DigestAlgorithm, passwordBuf, 0, LengthOf(passwordBuf));
			SBUtils.__Global.ReleaseArray(ref passwordBuf, true);
			
			SBUtils.__Global.SetLength(ref CountSalt,  LengthOf(Salt) + 4);
			SBUtils.__Global.SBMove(Salt, 0, CountSalt, 0, LengthOf(Salt));
			// The counter starts at 1 and is written big-endian into the four bytes after the
			// salt. With 48 bytes, block 1 fills offsets 0,2,…,46 and block 2 fills 1,3,…,47.
			for (I = 1; amount > 0; I++)
			{
				// Salt. Note that we roll in the iteration count.
				CountSalt[LengthOf(Salt) + 0] = (Byte)((I >> 24) & 0xFF);
				CountSalt[LengthOf(Salt) + 1] = (Byte)((I >> 16) & 0xFF);
				CountSalt[LengthOf(Salt) + 2] = (Byte)((I >> 8) & 0xFF);
				CountSalt[LengthOf(Salt) + 3] = (Byte)((I >> 0) & 0xFF);
				
				Subkey = SBHashFunction.TElHashFunction.Hash(DigestAlgorithm, CountSalt, 0, (LengthOf(Salt) + 4));
				SBBCrypt.TElBCrypt.EncryptRaw32(PassHash, Subkey, ref Tmp);
				SBUtils.__Global.SBMove(Tmp, 0, Sum, 0, LengthOf(Sum));
				// With Rounds of 1 or less, Sum holds only the first encryption.
				for (J = 2; J <= Rounds; J++)
				{
					Subkey = SBHashFunction.TElHashFunction.Hash(DigestAlgorithm, Tmp, 0, LengthOf(Tmp));
					SBBCrypt.TElBCrypt.EncryptRaw32(PassHash, Subkey, ref Tmp);
					SBUtils.__Global.ReleaseArray(ref Subkey);
					for (int AInd = 0, loopTo = LengthOf(Sum) - 1; AInd <= loopTo; AInd++)
						Sum[AInd] ^= Tmp[AInd];
				}
				
				// The last block may need fewer than Amt bytes, so the count is capped by what
				// remains.
				Amt = (int)SBUtils.__Global.Min((long)Amt, (long)amount);
				for (int AInd1 = 0, loopTo2 = Amt - 1; AInd1 <= loopTo2; AInd1++)
					OutS[AInd1 * Stride + (I - 1)] = Sum[AInd1];
				
				amount = amount - Amt;
			}
			
			SBUtils.__Global.ReleaseArray(ref Sum, true);
			
			SBUtils.__Global.ReleaseArray(ref Tmp, true);
			
			SBUtils.__Global.ReleaseArray(ref CountSalt);
			
			return OutS;
		}
	}
}
