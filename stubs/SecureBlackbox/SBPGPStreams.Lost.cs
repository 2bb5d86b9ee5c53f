// Replacement for the lost parts of the crypto library's SBPGPStreams unit: the armor body reader of the
// dearmoring stream (Base64 lines, the "=" checksum line, CRC-24 check), the session key search of the
// decrypting stream (public key and passphrase packets, RFC 4880 5.1, 5.3) and the session key
// encryption of a public key (RSA, Elgamal; BouncyCastle). Written from the callers in SBPGPStreams.
using System;
using Org.BouncyCastle.Crypto.Encodings;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Math;
using SBPGPEntities;
using SBPGPExceptions;
using SBPGPKeys;

namespace SBPGPStreams
{
	public partial class TElPGPDearmoringStream
	{
		private string FCRCLine;

		private void DecodeArmorBody(byte[] Buffer, int Index, int Size, bool Last)
		{
			byte[] Out = new byte[Size + 4];
			int OutSize = Out.Length;
			if ((Size > 0) && !SBEncoding.__Global.B64Decode(ref FContext, Buffer, Index, Size, ref Out, 0, ref OutSize))
				throw new EElPGPDearmoringStreamException("Unexpected character");
			if (Size == 0)
				OutSize = 0;
			if (Last)
			{
				int TailSize = Out.Length - OutSize;
				byte[] Tail = new byte[4];
				if (!SBEncoding.__Global.B64FinalizeDecoding(ref FContext, ref Tail, 0, ref TailSize))
					throw new EElPGPDearmoringStreamException("Unexpected character");
				SBUtils.__Global.SBMove(Tail, 0, Out, OutSize, TailSize);
				OutSize += TailSize;
			}
			if (OutSize > 0)
			{
				FCRC = SBPGPUtils.__Global.CRC24(Out, 0, OutSize, FCRC);
				WriteToOutput(Out, 0, OutSize);
			}
		}

		// The armored body: state 2 decodes Base64 lines, a line that starts with "=" is the
		// checksum (state 3), a line that starts with "-" begins the tail (state 4).
		protected internal void ProcessArmorData(byte[] Buffer, int Index, int Size)
		{
			int End = Index + Size;
			int Start = Index;
			for (int i = Index; i < End; i++)
			{
				byte C = Buffer[i];
				bool LineStart = (FLastChar == 0) || (FLastChar == 10) || (FLastChar == 13);
				if ((FState == 2) && LineStart && ((C == 61) || (C == 45)))
				{
					DecodeArmorBody(Buffer, Start, i - Start, true);
					if (C == 45)
					{
						FProcessedLength += (i - Index) * FASCIICharSize;
						FState = 4;
						ProcessBlock(Buffer, i, End - i);
						return;
					}
					FState = 3;
					FCRCLine = "";
					Start = i + 1;
				}
				else if (FState == 3)
				{
					if ((C == 10) || (C == 13))
					{
						byte[] Crc = Convert.FromBase64String(FCRCLine.Trim());
						if ((Crc.Length != 3) || ((uint)((Crc[0] << 16) | (Crc[1] << 8) | Crc[2]) != (FCRC & 0xFFFFFF)))
							throw new EElPGPInvalidCRCException("Invalid CRC");
						FState = 2;
						Start = i + 1;
						FLastChar = C;
						continue;
					}
					FCRCLine += (char)C;
					Start = i + 1;
				}
				FLastChar = C;
			}
			if (FState == 2)
				DecodeArmorBody(Buffer, Start, End - Start, false);
			FProcessedLength += (End - Index) * FASCIICharSize;
		}
	}

	public partial class TElPGPDecryptingStream
	{
		protected internal SBUtils.TSBDisposableObjectList FPKESKEntities;
		protected internal SBUtils.TSBDisposableObjectList FSKESKEntities;

		// Checks m = algorithm, key, 2-byte sum and starts the decryption with that key.
		private bool UseSessionKey(byte[] M)
		{
			if ((M == null) || (M.Length < 4))
				return false;
			byte[] Key = SBUtils.__Global.CloneArray(M, 1, M.Length - 3);
			ushort Sum = SBPGPUtils.__Global.CalculateChecksum(Key);
			if (Sum != (ushort)((M[M.Length - 2] << 8) | M[M.Length - 1]))
				return false;
			return UseKey(M[0], Key);
		}

		private bool UseKey(int Alg, byte[] Key)
		{
			if (!CheckSessionKey(Alg, Key) || !InitializeDecryptionCrypto(Alg, Key))
				return false;
			FAlgorithm = Alg;
			if (FOnDecryptionStart != null)
				FOnDecryptionStart(this);
			return true;
		}

		// Finds the session key of the message: from a public key packet whose secret key is in
		// the keyring (asking for its passphrase as needed), else from a passphrase packet.
		protected internal bool FindSessionKey()
		{
			for (int i = 0; (FKeyring != null) && (i < FPKESKEntities.Count); i++)
			{
				TElPGPPublicKeyEncryptedSessionKeyEntity E = FPKESKEntities[i] as TElPGPPublicKeyEncryptedSessionKeyEntity;
				TElPGPCustomSecretKey Key = null;
				// FindSecretKeyByID returns the number of matches and gives the Index-th of them.
				for (int Index = 0; FKeyring.FindSecretKeyByID(E.KeyID, ref Key, Index) > Index; Index++)
				{
					bool Cancel = false;
					while (!Key.PassphraseValid() && !Cancel)
					{
						string Passphrase = Key.Passphrase;
						if (FOnKeyPassphrase == null)
							Cancel = true;
						else
							FOnKeyPassphrase(this, Key, ref Passphrase, ref Cancel);
						// the same passphrase again (a stored one) can't succeed: asking ends
						Cancel = Cancel || (Passphrase == Key.Passphrase);
						Key.Passphrase = Passphrase;
					}
					if (!Cancel && UseSessionKey(Key.DecryptSessionKey(E.PublicKeyAlgorithm, E.EncryptedKey)))
						return true;
				}
			}
			for (int i = 0; i < FSKESKEntities.Count; i++)
			{
				TElPGPSymmetricKeyEncryptedSessionKeyEntity E = FSKESKEntities[i] as TElPGPSymmetricKeyEncryptedSessionKeyEntity;
				bool Cancel = false;
				string Tried = null;
				while (!Cancel && (FOnPassphrase != null))
				{
					string Passphrase = "";
					FOnPassphrase(this, ref Passphrase, ref Cancel);
					// the same passphrase again (a stored one) can't succeed: asking ends
					if (Cancel || (Passphrase == Tried))
						break;
					Tried = Passphrase;
					byte[] Key = E.S2K.GetSymmetricKey(Passphrase, SBPGPUtils.__Global.SKGetKeySize(E.SymmetricAlgorithm));
					byte[] Encrypted = E.EncryptedKey;
					if ((Encrypted == null) || (Encrypted.Length == 0))
					{
						if (UseKey(E.SymmetricAlgorithm, Key))
							return true;
					}
					else
					{
						byte[] Dec = DecryptEncryptedKey(E.SymmetricAlgorithm, Encrypted, Key);
						if ((Dec != null) && (Dec.Length > 1) && UseKey(Dec[0], SBUtils.__Global.CloneArray(Dec, 1, Dec.Length - 1)))
							return true;
					}
				}
			}
			return false;
		}
	}
}

namespace SBPGPKeys
{
	public partial class TElPGPCustomPublicKey
	{
		// Encrypts m (algorithm, session key, sum) to this key: RSA gives one value, Elgamal two.
		public SBPGPUtils.TSBPGPEncryptedSymmetricKey Encrypt(byte[] M)
		{
			SBPGPUtils.TSBPGPEncryptedSymmetricKey Result = new SBPGPUtils.TSBPGPEncryptedSymmetricKey();
			switch (FKey.PublicKeyAlgorithm)
			{
				case 1:
				case 2:
				{
					Pkcs1Encoding Rsa = new Pkcs1Encoding(new RsaEngine());
					Rsa.Init(true, new RsaKeyParameters(false, PGPMath.FromMPI(FKey.RSAPublicModulus), PGPMath.FromMPI(FKey.RSAPublicExponent)));
					Result.Value0 = PGPMath.ToMPI(new BigInteger(1, Rsa.ProcessBlock(M, 0, M.Length)));
					Result.Value1 = SBUtils.__Global.EmptyArray();
					break;
				}
				case 16:
				case 20:
				{
					ElGamalParameters P = new ElGamalParameters(PGPMath.FromMPI(FKey.ElGamalPrime), PGPMath.FromMPI(FKey.ElGamalGroupGenerator));
					Pkcs1Encoding Elg = new Pkcs1Encoding(new ElGamalEngine());
					Elg.Init(true, new ElGamalPublicKeyParameters(PGPMath.FromMPI(FKey.ElGamalPublicKeyValue), P));
					byte[] C = Elg.ProcessBlock(M, 0, M.Length);
					int Half = C.Length / 2;
					Result.Value0 = PGPMath.ToMPI(new BigInteger(1, C, 0, Half));
					Result.Value1 = PGPMath.ToMPI(new BigInteger(1, C, Half, Half));
					break;
				}
				default:
					throw new EElPGPUnsupportedAlgorithmException("Unsupported public key algorithm");
			}
			return Result;
		}
	}

	public partial class TElPGPCustomSecretKey
	{
		// The m (algorithm, session key, sum) of a public key session key packet; null when the
		// values do not decrypt.
		protected internal byte[] DecryptSessionKey(int Algorithm, SBPGPUtils.TSBPGPEncryptedSymmetricKey Encrypted)
		{
			byte[] Secret = GetSecretData();
			try
			{
				switch (Algorithm)
				{
					case 1:
					case 2:
					{
						BigInteger[] D = PGPMath.ReadMPIs(Secret, 1);
						Pkcs1Encoding Rsa = new Pkcs1Encoding(new RsaBlindedEngine());
						Rsa.Init(false, new RsaKeyParameters(true, PGPMath.FromMPI(FKey.RSAPublicModulus), D[0]));
						byte[] C = PGPMath.FromMPI(Encrypted.Value0).ToByteArrayUnsigned();
						return Rsa.ProcessBlock(C, 0, C.Length);
					}
					case 16:
					case 20:
					{
						BigInteger[] X = PGPMath.ReadMPIs(Secret, 1);
						BigInteger Prime = PGPMath.FromMPI(FKey.ElGamalPrime);
						ElGamalParameters P = new ElGamalParameters(Prime, PGPMath.FromMPI(FKey.ElGamalGroupGenerator));
						Pkcs1Encoding Elg = new Pkcs1Encoding(new ElGamalEngine());
						Elg.Init(false, new ElGamalPrivateKeyParameters(X[0], P));
						int Half = (Prime.BitLength + 7) / 8;
						byte[] C1 = PGPMath.FromMPI(Encrypted.Value0).ToByteArrayUnsigned();
						byte[] C2 = PGPMath.FromMPI(Encrypted.Value1).ToByteArrayUnsigned();
						byte[] C = new byte[2 * Half];
						SBUtils.__Global.SBMove(C1, 0, C, Half - C1.Length, C1.Length);
						SBUtils.__Global.SBMove(C2, 0, C, 2 * Half - C2.Length, C2.Length);
						return Elg.ProcessBlock(C, 0, C.Length);
					}
					default:
						return null;
				}
			}
			catch (Org.BouncyCastle.Crypto.InvalidCipherTextException)
			{
				return null;
			}
		}
	}
}
