// Replacement for the lost half of the crypto library's SBPGPKeys unit: the keyring's and keys' lists,
// the secret key decryption (the inverse of SetSecretData), the passphrase check, and the signing and
// verifying of a prepared hash (RFC 4880 5.2.4) with RSA, DSA or ECDSA keys, handed on to
// BouncyCastle. Written from the callers in SBPGPKeys, SBPGPStreams and the configuration pages.
using System;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto.Digests;
using Org.BouncyCastle.Crypto.Encodings;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Crypto.Signers;
using Org.BouncyCastle.Math;
using SBHashFunction;
using SBPGPEntities;
using SBUtils;

namespace SBPGPKeys
{
	// The key algorithms of an X.509 certificate a PGP key is made from (TElX509Certificate.PublicKeyAlgorithm).
	public enum TSBPublicKeyAlgorithm
	{
		caRsa = SBConstants.__Global.SB_CERT_ALGORITHM_ID_RSA_ENCRYPTION,
		caRsaSign = SBConstants.__Global.SB_CERT_ALGORITHM_ID_RSAPSS,
		caRsaEncrypt = SBConstants.__Global.SB_CERT_ALGORITHM_ID_RSAOAEP,
		caRsaSignAndEncrypt = SBConstants.__Global.SB_CERT_ALGORITHM_SHA1_RSA_ENCRYPTION,
		caDsa = SBConstants.__Global.SB_CERT_ALGORITHM_ID_DSA,
		caDss = SBConstants.__Global.SB_CERT_ALGORITHM_ID_DSA_SHA1,
		caDH = SBConstants.__Global.SB_CERT_ALGORITHM_DH_PUBLIC
	}

	public partial class TElPGPKeyring
	{
		private TSBDisposableObjectList FPublicList;
		private TSBDisposableObjectList FSecretList;
	}

	public partial class TElPGPCustomPublicKey
	{
		protected internal TSBDisposableObjectList FSignatures;
	}

	public partial class TElPGPCustomUser
	{
		protected internal TSBDisposableObjectList FSignatures;
	}

	public partial class TElPGPUserAttr
	{
		protected internal TSBDisposableObjectList FJpegImages;
	}

	public partial class TElPGPPublicKey
	{
		protected internal TSBDisposableObjectList FUsers;
		protected internal TSBDisposableObjectList FUserAttrs;
		protected internal TSBDisposableObjectList FSubkeys;
	}

	public partial class TElPGPSecretKey
	{
		protected internal TSBDisposableObjectList FSubkeys;
	}

	internal static class PGPMath
	{
		// The value of an MPI (2-byte bit count, then the magnitude).
		internal static BigInteger FromMPI(byte[] MPI)
		{
			int Len = SBPGPUtils.__Global.MPIntSize(MPI, 0, (MPI == null) ? 0 : MPI.Length) - 2;
			if ((Len < 0) || (2 + Len > MPI.Length))
				throw new SBPGPExceptions.EElPGPInvalidKeyException("Invalid key material");
			return new BigInteger(1, MPI, 2, Len);
		}

		internal static byte[] ToMPI(BigInteger Value)
		{
			return SBPGPUtils.__Global.WriteMPInt(Value.ToByteArrayUnsigned());
		}

		// The secret MPIs at the start of Data, in order.
		internal static BigInteger[] ReadMPIs(byte[] Data, int Count)
		{
			BigInteger[] Result = new BigInteger[Count];
			int Index = 0;
			for (int i = 0; i < Count; i++)
			{
				int Len = SBPGPUtils.__Global.MPIntSize(Data, Index, Data.Length - Index);
				if ((Len == 0) || (Index + Len > Data.Length))
					throw new SBPGPExceptions.EElPGPInvalidKeyException("Invalid key material");
				Result[i] = new BigInteger(1, Data, Index + 2, Len - 2);
				Index += Len;
			}
			return Result;
		}

		// The DER DigestInfo that PKCS #1 v1.5 signatures carry for the hash.
		internal static byte[] DigestInfo(int PGPHashAlgorithm, byte[] Digest)
		{
			string Name = SBPGPUtils.__Global.HashAlg2Str(PGPHashAlgorithm);
			if (Name == "SHA1")
				Name = "SHA-1";
			else if (Name.StartsWith("SHA"))
				Name = "SHA-" + Name.Substring(3);
			DerObjectIdentifier Oid = Org.BouncyCastle.Security.DigestUtilities.GetObjectIdentifier(Name);
			if (Oid == null)
				throw new SBPGPExceptions.EElPGPUnsupportedAlgorithmException("Unsupported hash algorithm");
			return new Org.BouncyCastle.Asn1.X509.DigestInfo(new AlgorithmIdentifier(Oid, DerNull.Instance), Digest).GetDerEncoded();
		}

		internal static ECDomainParameters Curve(byte[] CurveOID)
		{
			DerObjectIdentifier Oid = (DerObjectIdentifier)Asn1Object.FromByteArray(SBUtils.__Global.SBConcatArrays(new byte[] { 6, (byte)CurveOID.Length }, CurveOID));
			Org.BouncyCastle.Asn1.X9.X9ECParameters X9 = Org.BouncyCastle.Asn1.X9.ECNamedCurveTable.GetByOid(Oid);
			if (X9 == null)
				throw new SBPGPExceptions.EElPGPUnsupportedAlgorithmException("Unsupported curve");
			return new ECDomainParameters(X9);
		}

		// The data a signature covers after the signed material: the hashed part of the packet and,
		// for version 4, the final trailer.
		internal static byte[] Trailer(TElPGPSignatureEntity E)
		{
			if (E.FVersion == 4)
			{
				byte[] Hashed = E.FHashedSubpacketsData ?? SBUtils.__Global.EmptyArray();
				int Len = 6 + Hashed.Length;
				return SBUtils.__Global.SBConcatMultipleArrays(new byte[][] {
					new byte[] { 4, E.FSignatureClass, (byte)E.FPublicKeyAlgorithm, (byte)E.FHashAlgorithm, (byte)(Hashed.Length >> 8), (byte)Hashed.Length },
					Hashed,
					new byte[] { 4, 0xFF, (byte)(Len >> 24), (byte)(Len >> 16), (byte)(Len >> 8), (byte)Len } });
			}
			uint Time = SBPGPUtils.__Global.DateTimeToTimestamp(E.FCreationTime);
			return new byte[] { E.FSignatureClass, (byte)(Time >> 24), (byte)(Time >> 16), (byte)(Time >> 8), (byte)Time };
		}
	}

	public partial class TElPGPCustomSecretKey
	{
		// The cipher key for the secret data, from the passphrase as SetSecretData makes it.
		private byte[] SecretCipherKey(int KeySize)
		{
			if (FKey.SymmetricAlgorithm == 0)
				return SBUtils.__Global.EmptyArray();
			if ((FKey.Version == 4) && (FKey.S2KUsage != 0))
				return FKey.S2K.GetSymmetricKey(Passphrase, KeySize);
			byte[] Key = new byte[KeySize];
			string Salted = Passphrase ?? "";
			for (int RepIndex = 0; RepIndex < KeySize; RepIndex += 16)
			{
				byte[] Digest = SBPGPMD.__Global.MDHash(1, SBUtils.__Global.BytesOfString(Salted), Salted.Length);
				SBUtils.__Global.SBMove(Digest, 0, Key, RepIndex, Math.Min(16, KeySize - RepIndex));
				Salted = "\0" + Salted;
			}
			return Key;
		}

		// The secret MPIs decrypted with Passphrase; null when the check value does not match.
		private byte[] DecryptSecretData()
		{
			byte[] Encrypted = FKey.EncryptedKey ?? SBUtils.__Global.EmptyArray();
			SBSymmetricCrypto.TElSymmetricCrypto Crypto = null;
			if (FKey.Version == 4)
			{
				byte[] Key = SecretCipherKey(SBPGPUtils.__Global.SKGetKeySize(FKey.SymmetricAlgorithm));
				int Size = Encrypted.Length;
				byte[] Plain = new byte[Size];
				SBPGPUtils.__Global.SymmetricInitialize(FKey.SymmetricAlgorithm, ref Crypto, Key, FKey.IV);
				if (Crypto == null)
					throw new SBPGPExceptions.EElPGPUnsupportedAlgorithmException(string.Format("Unsupported stream cipher algorithm : {0}", FKey.SymmetricAlgorithm));
				try
				{
					Crypto.Decrypt(Encrypted, 0, Size, ref Plain, 0, ref Size);
				}
				finally
				{
					SBPGPUtils.__Global.SymmetricFinalize(ref Crypto);
				}
				if (FKey.S2KUsage == 254)
				{
					if (Size < 20)
						return null;
					byte[] Digest = SBPGPMD.__Global.MDHash(2, Plain, Size - 20);
					if (!SBUtils.__Global.CompareMem(Digest, 0, Plain, Size - 20, 20))
						return null;
					return SBUtils.__Global.CloneArray(Plain, 0, Size - 20);
				}
				if (Size < 2)
					return null;
				ushort Sum = SBPGPUtils.__Global.CalculateChecksum(SBUtils.__Global.CloneArray(Plain, 0, Size - 2));
				if (Sum != (ushort)((Plain[Size - 2] << 8) | Plain[Size - 1]))
					return null;
				return SBUtils.__Global.CloneArray(Plain, 0, Size - 2);
			}
			if ((FKey.Version == 3) || (FKey.Version == 2))
			{
				int DataSize = Encrypted.Length - 2;
				if (DataSize < 0)
					return null;
				byte[] Data = SBUtils.__Global.CloneArray(Encrypted, 0, DataSize);
				byte[] Key = SecretCipherKey(SBPGPUtils.__Global.SKGetKeySize(FKey.SymmetricAlgorithm));
				SBPGPUtils.__Global.SymmetricInitialize(FKey.SymmetricAlgorithm, ref Crypto, Key, FKey.IV);
				if (Crypto == null)
					throw new SBPGPExceptions.EElPGPUnsupportedAlgorithmException(string.Format("Unsupported stream cipher algorithm : {0}", FKey.SymmetricAlgorithm));
				try
				{
					int IVSize = (FKey.IV != null) ? FKey.IV.Length : 0;
					byte[] IV = SBUtils.__Global.CloneArray(FKey.IV);
					int Index = 0;
					for (int RepIndex = 0; (RepIndex <= 3) && (Index + 2 <= DataSize); RepIndex++)
					{
						Crypto.KeyMaterial.IV = IV;
						int RepSize = SBPGPUtils.__Global.MPIntSize(Encrypted, Index, DataSize - Index) - 2;
						if ((RepSize < 0) || (Index + 2 + RepSize > DataSize))
							return null;
						if ((RepSize >= IVSize) && (IVSize > 0))
							IV = SBUtils.__Global.CloneArray(Encrypted, (Index + 2) + ((RepSize - IVSize) / IVSize) * IVSize, IVSize);
						int Out = RepSize;
						Crypto.Decrypt(Encrypted, Index + 2, RepSize, ref Data, Index + 2, ref Out);
						Index += 2 + RepSize;
					}
				}
				finally
				{
					SBPGPUtils.__Global.SymmetricFinalize(ref Crypto);
				}
				ushort Sum = SBPGPUtils.__Global.CalculateChecksum(Data);
				if (Sum != (ushort)((Encrypted[DataSize] << 8) | Encrypted[DataSize + 1]))
					return null;
				return Data;
			}
			throw new SBPGPExceptions.EElPGPInvalidKeyException("Unknown PGP key version");
		}

		protected internal byte[] GetSecretData()
		{
			this.AcquireLock();
			try
			{
				byte[] Result = DecryptSecretData();
				if (Result == null)
					throw new SBPGPExceptions.EElPGPDecryptionFailedException("Invalid passphrase");
				return Result;
			}
			finally
			{
				this.ReleaseLock();
			}
		}

		// True when Passphrase opens the secret key.
		public bool PassphraseValid()
		{
			this.AcquireLock();
			try
			{
				return DecryptSecretData() != null;
			}
			finally
			{
				this.ReleaseLock();
			}
		}

		// Completes Hash (the signed material already in it) and fills Signature: class (unless
		// SigType is 0xff), issuer and time, the hash trailer, the left 16 bits and the signature
		// values made with the secret key.
		public void Sign(TElHashFunction Hash, TElPGPSignature Signature, int SigType)
		{
			SBUtils.__Global.CheckLicenseKey(11);
			TElPGPSignatureEntity E = Signature.FSignature;
			if (SigType != 0xff)
				E.FSignatureClass = (byte)SigType;
			SetSignatureFields(Signature);
			int PGPHash = SBPGPUtils.__Global.TranslateMDAlgorithmToPGP(Hash.Algorithm);
			if (PGPHash != 0)
				E.FHashAlgorithm = PGPHash;
			E.FPublicKeyAlgorithm = FKey.PublicKeyAlgorithm;
			if (E.FVersion == 4)
				E.BeforeSave();
			byte[] Trailer = PGPMath.Trailer(E);
			Hash.Update(Trailer, 0, Trailer.Length);
			byte[] Digest = Hash.Finish();
			E.FLeftBits = (ushort)((Digest[0] << 8) | Digest[1]);
			byte[] Secret = GetSecretData();
			switch (FKey.PublicKeyAlgorithm)
			{
				case 1:
				case 3:
				{
					BigInteger[] S = PGPMath.ReadMPIs(Secret, 1);
					Pkcs1Encoding Rsa = new Pkcs1Encoding(new RsaBlindedEngine());
					Rsa.Init(true, new RsaKeyParameters(true, PGPMath.FromMPI(FKey.RSAPublicModulus), S[0]));
					byte[] Info = PGPMath.DigestInfo(E.FHashAlgorithm, Digest);
					E.FSignatureMaterial.Value0 = PGPMath.ToMPI(new BigInteger(1, Rsa.ProcessBlock(Info, 0, Info.Length)));
					E.FSignatureMaterial.Value1 = SBUtils.__Global.EmptyArray();
					break;
				}
				case 17:
				{
					BigInteger[] X = PGPMath.ReadMPIs(Secret, 1);
					DsaParameters P = new DsaParameters(PGPMath.FromMPI(FKey.DSAPublicPrime), PGPMath.FromMPI(FKey.DSAPublicGroupOrder), PGPMath.FromMPI(FKey.DSAPublicGroupGenerator));
					DsaSigner Dsa = new DsaSigner();
					Dsa.Init(true, new DsaPrivateKeyParameters(X[0], P));
					BigInteger[] RS = Dsa.GenerateSignature(Digest);
					E.FSignatureMaterial.Value0 = PGPMath.ToMPI(RS[0]);
					E.FSignatureMaterial.Value1 = PGPMath.ToMPI(RS[1]);
					break;
				}
				case 19:
				{
					BigInteger[] D = PGPMath.ReadMPIs(Secret, 1);
					ECDsaSigner Ec = new ECDsaSigner();
					Ec.Init(true, new ECPrivateKeyParameters(D[0], PGPMath.Curve(FKey.CurveOID)));
					BigInteger[] RS = Ec.GenerateSignature(Digest);
					E.FSignatureMaterial.Value0 = PGPMath.ToMPI(RS[0]);
					E.FSignatureMaterial.Value1 = PGPMath.ToMPI(RS[1]);
					break;
				}
				default:
					throw new SBPGPExceptions.EElPGPUnsupportedAlgorithmException("Unsupported public key algorithm");
			}
			Signature.FReadOnly = true;
		}
	}

	public partial class TElPGPCustomPublicKey
	{
		// Completes Hash (the signed material already in it) with the signature's trailer and
		// checks the signature values against this key.
		public bool Verify(TElHashFunction Hash, TElPGPSignature Signature)
		{
			SBUtils.__Global.CheckLicenseKey(11);
			TElPGPSignatureEntity E = Signature.FSignature;
			byte[] Trailer = PGPMath.Trailer(E);
			Hash.Update(Trailer, 0, Trailer.Length);
			byte[] Digest = Hash.Finish();
			if ((Digest == null) || (Digest.Length < 2) || (E.FLeftBits != (ushort)((Digest[0] << 8) | Digest[1])))
				return false;
			try
			{
				switch (FKey.PublicKeyAlgorithm)
				{
					case 1:
					case 3:
					{
						Pkcs1Encoding Rsa = new Pkcs1Encoding(new RsaEngine());
						Rsa.Init(false, new RsaKeyParameters(false, PGPMath.FromMPI(FKey.RSAPublicModulus), PGPMath.FromMPI(FKey.RSAPublicExponent)));
						byte[] S = PGPMath.FromMPI(E.FSignatureMaterial.Value0).ToByteArrayUnsigned();
						return SBUtils.__Global.CompareContent(Rsa.ProcessBlock(S, 0, S.Length), PGPMath.DigestInfo(E.FHashAlgorithm, Digest));
					}
					case 17:
					{
						DsaParameters P = new DsaParameters(PGPMath.FromMPI(FKey.DSAPublicPrime), PGPMath.FromMPI(FKey.DSAPublicGroupOrder), PGPMath.FromMPI(FKey.DSAPublicGroupGenerator));
						DsaSigner Dsa = new DsaSigner();
						Dsa.Init(false, new DsaPublicKeyParameters(PGPMath.FromMPI(FKey.DSAPublicKeyValue), P));
						return Dsa.VerifySignature(Digest, PGPMath.FromMPI(E.FSignatureMaterial.Value0), PGPMath.FromMPI(E.FSignatureMaterial.Value1));
					}
					case 19:
					{
						ECDomainParameters Curve = PGPMath.Curve(FKey.CurveOID);
						ECDsaSigner Ec = new ECDsaSigner();
						Ec.Init(false, new ECPublicKeyParameters(Curve.Curve.DecodePoint(PGPMath.FromMPI(FKey.ECPublicKey).ToByteArrayUnsigned()), Curve));
						return Ec.VerifySignature(Digest, PGPMath.FromMPI(E.FSignatureMaterial.Value0), PGPMath.FromMPI(E.FSignatureMaterial.Value1));
					}
					default:
						throw new SBPGPExceptions.EElPGPUnsupportedAlgorithmException("Unsupported public key algorithm");
				}
			}
			catch (Org.BouncyCastle.Crypto.InvalidCipherTextException)
			{
				return false;
			}
		}
	}
}
