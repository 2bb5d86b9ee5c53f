// Replacement for the lost half of the crypto library's TElSSHKey (SBSSHKeyStorage): construction, the
// field readers its parsers call, the private key dispatcher, the buffer savers, the SSH blob and key
// material rebuilt from the key fields, and the property accessors. Written from the callers in the
// other TElSSHKey files; the formats are OpenSSH (PEM and "openssh-key-v1"), IETF (RFC 4716), PuTTY v2.
using System;
using SBTypes;
using SBUtils;
using SBPublicKeyCrypto;

namespace SBSSHKeyStorage
{
	// The values of TElSSHKey.Algorithm.
	public enum TSBSSHKeyAlgorithm
	{
		kaRSA = 0,
		kaDSA = 1
	}

	public partial class TElSSHKey : TSBDisposableBase
	{
		public TElSSHKey() : base()
		{
			FHeaders = new SBStringList.TElStringList();
			FKDFRounds = 16;
			FCurveID = -1;
			Clear();
		}

		public override void Destroy()
		{
			object Obj = FHeaders;
			SBUtils.__Global.FreeAndNil(ref Obj);
			Obj = FKeyMaterial;
			SBUtils.__Global.FreeAndNil(ref Obj);
			FKeyMaterial = null;
			Obj = FCert;
			SBUtils.__Global.FreeAndNil(ref Obj);
			FCert = null;
			base.Destroy();
		}

		// Drops the leading zero bytes of a big-endian integer (an all-zero value keeps one byte).
		protected internal void TrimParam(ref byte[] Param)
		{
			int Len = (Param == null) ? 0 : Param.Length;
			int i = 0;
			while ((i < Len - 1) && (Param[i] == 0))
				i++;
			if (i > 0)
				Param = SBUtils.__Global.CloneArray(Param, i, Len - i);
		}

		// Reads the 4-byte big-endian length at Offset; -1 when fewer than 4 bytes (Size) are left.
		protected internal int ReadLength(byte[] Buffer, int Size, int Offset)
		{
			if ((Size < 4) || (Buffer == null) || (Offset < 0) || (Offset + 4 > Buffer.Length))
				return -1;
			return (int)(((uint)Buffer[Offset] << 24) | ((uint)Buffer[Offset + 1] << 16) | ((uint)Buffer[Offset + 2] << 8) | Buffer[Offset + 3]);
		}

		// "Name: value" line of a PuTTY key file: the value in Res, the bytes taken (0 if no match).
		protected internal int ReadWord(byte[] Buffer, int Index, int Size, byte[] FieldName, ref byte[] Res)
		{
			return ReadFieldLine(Buffer, Index, Size, FieldName, ref Res);
		}

		// Lines lines of base64 joined into Res; the bytes taken, 0 when the text ends too early.
		protected internal int ReadLines(byte[] Buffer, int Index, int Size, int Lines, ref byte[] Res)
		{
			if ((Lines <= 0) || (Size <= 0))
				return 0;
			int Result = JoinLines(Buffer, Index, Size, Lines, ref Res);
			if ((Result > Size) || (Res == null) || (Res.Length == 0))
				return 0;
			return Result;
		}

		// PuTTY's private blob is AES-256-CBC with a zero IV under the passphrase key.
		protected internal bool ProcessPuTTYPrivateKeyBlob(byte[] Blob, int Index, int Size, byte[] Key)
		{
			return DecryptBlobAES(Blob, Index, Size, Key);
		}

		// Reads the private fields that follow the public ones in a PuTTY private blob.
		protected internal void SchedulePuTTYPrivateKeyBlob(byte[] Blob, int Index, int Size)
		{
			if (!ReadPrivateKeyParams(Blob, Index, Size))
				throw new EElSSHKeyStorageError(ErrorInvalidKeyFormat, "Invalid private key");
		}

		// SSH-1 public key line: "bits exponent modulus comment", all decimal.
		protected internal bool ParsePublicKeySSH1(byte[] Buffer, int Size)
		{
			string S = SBUtils.__Global.StringOfBytes(SBUtils.__Global.CloneArray(Buffer, 0, Size)).Trim();
			string[] Parts = S.Split(new char[] { ' ', '\t' }, 4, StringSplitOptions.RemoveEmptyEntries);
			System.Numerics.BigInteger E, N;
			int Bits;
			if ((Parts.Length < 3) || !int.TryParse(Parts[0], out Bits) ||
				!System.Numerics.BigInteger.TryParse(Parts[1], out E) || !System.Numerics.BigInteger.TryParse(Parts[2], out N) ||
				(E.Sign <= 0) || (N.Sign <= 0))
				return false;
			FRSAPublicExponent = __Global.Bytes(E);
			FRSAPublicModulus = __Global.Bytes(N);
			FComment = (Parts.Length > 3) ? SBStrUtils.__Global.StrToUTF8(Parts[3]) : SBUtils.__Global.EmptyArray();
			FAlgorithm = KeyAlgorithmRSA;
			FKeyFormat = TSBSSHKeyFormat.kfSSH1;
			FIsPublic = true;
			return true;
		}

		// DSS public value y = g^x mod p from the loaded fields.
		private byte[] ComputeDSSY()
		{
			return __Global.Bytes(System.Numerics.BigInteger.ModPow(__Global.Big(FDSSG), __Global.Big(FDSSX), __Global.Big(FDSSP)));
		}

		// Bit count of a big-endian integer.
		private long BitCount(byte[] V)
		{
			return SBUtils.__Global.BufferBitCount(V, 0, (V == null) ? 0 : V.Length);
		}

		// Reads the private key in any of the formats the class knows; 0 or an error code.
		protected internal int ParsePrivateKey(byte[] Buffer, int Size, string Passphrase)
		{
			SBUtils.__Global.CheckLicenseKey(SB_PRODUCT_SSHKEYREADER);
			if (!SBUtils.__Global.SwSPackageIncluded(13) && !SBUtils.__Global.SwSPackageIncluded(14))
				throw new SBUtils.EElLicenseError(SInsufficientLicenseKey);
			Clear();
			if ((Buffer == null) || (Size <= 0))
				return ErrorInvalidKeyFormat;
			string Text = SBUtils.__Global.StringOfBytes(SBUtils.__Global.CloneArray(Buffer, 0, Size));
			int P = Text.IndexOf("PuTTY-User-Key-File-2: ", StringComparison.Ordinal);
			if (P >= 0)
				return ParsePuttyPrivateKey(Buffer, P, Size - P, Passphrase);
			P = Text.IndexOf(SBUtils.__Global.StringOfBytes((byte[])SBSSHConstants.__Global.SSHKEY_PRIVATE_BEGIN_MARKER), StringComparison.Ordinal);
			if (P >= 0)
			{
				byte[] Body = SBUtils.__Global.CloneArray(Buffer, P, Size - P);
				if (!ParseIETFEnvelopedKey(Body, Body.Length, false, Passphrase))
					return string.IsNullOrEmpty(Passphrase) ? ErrorInvalidPassphrase : ErrorInvalidKeyFormat;
				SetupKeyMaterial();
				return 0;
			}
			const string OpenSSHBegin = "-----BEGIN OPENSSH PRIVATE KEY-----";
			const string OpenSSHEnd = "-----END OPENSSH PRIVATE KEY-----";
			P = Text.IndexOf(OpenSSHBegin, StringComparison.Ordinal);
			if (P >= 0)
			{
				int E = Text.IndexOf(OpenSSHEnd, P, StringComparison.Ordinal);
				if (E < 0)
					return ErrorInvalidKeyFormat;
				byte[] Blob;
				try
				{
					Blob = Convert.FromBase64String(Text.Substring(P + OpenSSHBegin.Length, E - P - OpenSSHBegin.Length).Replace("\r", "").Replace("\n", "").Trim());
				}
				catch (FormatException)
				{
					return ErrorInvalidKeyFormat;
				}
				int Res = ParseNewOpenSSHPrivateKey(Blob, Blob.Length, Passphrase);
				if (Res == 0)
				{
					FIsPrivate = true;
					FIsPublic = true;
					RebuildPrivateBlob();
					SetupKeyMaterial();
				}
				return Res;
			}
			if (Text.IndexOf("-----BEGIN PRIVATE KEY-----", StringComparison.Ordinal) >= 0 ||
				Text.IndexOf("-----BEGIN ENCRYPTED PRIVATE KEY-----", StringComparison.Ordinal) >= 0)
			{
				if (!ParsePrivateKeyPKCS8(Buffer, Size, Passphrase))
					return ErrorInvalidPassphrase;
				FKeyFormat = TSBSSHKeyFormat.kfPKCS8;
				FIsPrivate = true;
				FIsPublic = true;
				RebuildPrivateBlob();
				SetupKeyMaterial();
				return 0;
			}
			if (Text.IndexOf("-----BEGIN ", StringComparison.Ordinal) < 0)
				return ErrorInvalidKeyFormat;
			byte[] Der = null;
			int DerSize = 0;
			string Header = "";
			byte[] Input = SBUtils.__Global.CloneArray(Buffer, 0, Size);
			SBPEM.__Global.Decode(Input, ref Der, Passphrase, ref DerSize, ref Header);
			SBUtils.__Global.SetLength(ref Der, DerSize);
			int PemRes = SBPEM.__Global.Decode(Input, ref Der, Passphrase, ref DerSize, ref Header);
			if (PemRes == SBPEM.__Global.PEM_DECODE_RESULT_INVALID_PASSPHRASE)
				return ErrorInvalidPassphrase;
			if (PemRes == SBPEM.__Global.PEM_DECODE_RESULT_UNKNOWN_CIPHER)
				return SBSSHKeyStorage.__Global.SB_ERROR_SSH_KEYS_UNSUPPORTED_PEM_ALGORITHM;
			if (PemRes != 0)
				return ErrorInvalidKeyFormat;
			SBUtils.__Global.SetLength(ref Der, DerSize);
			try
			{
				if (Header == "RSA PRIVATE KEY")
				{
					TElRSAKeyMaterial Rsa = new TElRSAKeyMaterial();
					try
					{
						Rsa.LoadSecret(Der, 0, DerSize);
						FRSAPublicModulus = Rsa.PublicModulus;
						FRSAPublicExponent = Rsa.PublicExponent;
						FRSAPrivateExponent = Rsa.PrivateExponent;
					}
					finally
					{
						object Obj = Rsa;
						SBUtils.__Global.FreeAndNil(ref Obj);
					}
					FAlgorithm = KeyAlgorithmRSA;
				}
				else if (Header == "DSA PRIVATE KEY")
				{
					TElDSAKeyMaterial Dsa = new TElDSAKeyMaterial();
					try
					{
						Dsa.LoadSecret(Der, 0, DerSize);
						FDSSP = Dsa.P;
						FDSSQ = Dsa.Q;
						FDSSG = Dsa.G;
						FDSSY = Dsa.Y;
						FDSSX = Dsa.X;
					}
					finally
					{
						object Obj = Dsa;
						SBUtils.__Global.FreeAndNil(ref Obj);
					}
					FAlgorithm = KeyAlgorithmDSS;
				}
				else if (Header == "EC PRIVATE KEY")
				{
					TElECKeyMaterial Ec = new TElECKeyMaterial();
					try
					{
						// LoadSecret needs the curve set first: DecodePrivateKey reads it from the key's parameters.
						int DS = DerSize, XS = DerSize, YS = DerSize, Curve = -1;
						byte[] D = new byte[DS], QX = new byte[XS], QY = new byte[YS];
						if (Ec.DecodePrivateKey(Der, 0, DerSize, ref D, 0, ref DS, ref QX, 0, ref XS, ref QY, 0, ref YS, ref Curve) && (SBBCurveToSSHCurve(Curve) >= 0))
						{
							Ec.Curve = Curve;
							Ec.LoadSecret(Der, 0, DerSize);
						}
						FCurveID = SBBCurveToSSHCurve(Ec.Curve);
						FECCD = Ec.D;
						FECCQX = Ec.QX;
						FECCQY = Ec.QY;
					}
					finally
					{
						object Obj = Ec;
						SBUtils.__Global.FreeAndNil(ref Obj);
					}
					if (FCurveID < 0)
						return ERR_UNSUPPORTED_CURVE;
					FAlgorithm = KeyAlgorithmECDSA;
				}
				else
					return ErrorUnsupportedAlgorithm;
			}
			catch (Exception E)
			{
				if (SBUtils.__Global.DefaultExceptionHandler(E))
					throw;
				return ErrorInvalidKeyFormat;
			}
			FKeyBlob = Der;
			FKeyFormat = TSBSSHKeyFormat.kfOpenSSH;
			FIsPrivate = true;
			FIsPublic = true;
			TrimParams();
			SetupKeyMaterial();
			return 0;
		}

		// The PKCS #1 / DSA / SEC 1 private key encoding of the loaded fields, kept in FKeyBlob.
		private void RebuildPrivateBlob()
		{
			int L = 0;
			if ((FAlgorithm == KeyAlgorithmRSA) && (BlobLength(FRSAP) > 0) && (BlobLength(FRSAQ) > 0))
				FKeyBlob = __Global.BuildPKCSRSABlob(FRSAPublicModulus, FRSAPublicExponent, FRSAPrivateExponent, FRSAP, FRSAQ, FRSAIQMP, false);
			else if ((FAlgorithm == KeyAlgorithmDSS) && (BlobLength(FDSSX) > 0))
				FKeyBlob = __Global.BuildPKCSDSSBlob(FDSSP, FDSSQ, FDSSG, FDSSY, FDSSX);
			else if ((FAlgorithm == KeyAlgorithmECDSA) && (BlobLength(FECCD) > 0) && (FCurveID >= 0))
			{
				TElECKeyMaterial Ec = new TElECKeyMaterial();
				try
				{
					int Curve = SBSSHConstants.__Global.SSH2EllipticCurvesConversionTable[FCurveID];
					Ec.EncodePrivateKey(FECCD, 0, BlobLength(FECCD), FECCQX, 0, BlobLength(FECCQX), FECCQY, 0, BlobLength(FECCQY), Curve, ref FKeyBlob, 0, ref L);
					SBUtils.__Global.SetLength(ref FKeyBlob, L);
					Ec.EncodePrivateKey(FECCD, 0, BlobLength(FECCD), FECCQX, 0, BlobLength(FECCQX), FECCQY, 0, BlobLength(FECCQY), Curve, ref FKeyBlob, 0, ref L);
				}
				finally
				{
					object Obj = Ec;
					SBUtils.__Global.FreeAndNil(ref Obj);
				}
			}
		}

		private const uint SSHComMagic = 0x3f6ff9eb;
		private const string SSHComRSAType = "if-modn{sign{rsa-pkcs1-sha1},encrypt{rsa-pkcs1v2-oaep}}";
		private const string SSHComDSAType = "dl-modp{sign{dsa-nist-sha1},dh{plain}}";

		// SSH.COM multiple precision integer: 32-bit bit count, then the magnitude bytes.
		private byte[] EncodeSSHComMPInt(byte[] V)
		{
			byte[] T = SBUtils.__Global.CloneArray(V);
			TrimParam(ref T);
			int Bits = (int)BitCount(T);
			return SBUtils.__Global.SBConcatArrays(SBUtils.__Global.GetBytes32((uint)Bits), SBUtils.__Global.CloneArray(T, BlobLength(T) - ((Bits + 7) >> 3), (Bits + 7) >> 3));
		}

		private static byte[] ReadSSHComMPInt(byte[] Blob, ref int Pos)
		{
			int Bits = (int)SBUtils.__Global.GetDWordBEFromByteArray(Blob, Pos);
			int Len = (Bits + 7) >> 3;
			if ((Bits < 0) || (Pos + 4 + Len > Blob.Length))
				throw new EElSSHKeyStorageError(ErrorInvalidKeyFormat, "Invalid private key");
			byte[] Res = SBUtils.__Global.CloneArray(Blob, Pos + 4, Len);
			Pos += 4 + Len;
			return Res;
		}

		// SSH.COM private key container (the body of an IETF "ENCRYPTED PRIVATE KEY" envelope):
		// magic, total length, key type, cipher ("none" or "3des-cbc"), then the key data as a
		// string holding a length word and the integers.
		protected internal bool ParsePrivateKeySSHCOM(byte[] Buffer, int Size, string Passphrase)
		{
			try
			{
				if ((Size < 8) || (SBUtils.__Global.GetDWordBEFromByteArray(Buffer, 0) != SSHComMagic))
					return false;
				int Pos = 8;
				string KeyType = SBSSHUtils.__Global.ReadString(Buffer, Pos, Size);
				Pos += 4 + KeyType.Length;
				string Cipher = SBSSHUtils.__Global.ReadString(Buffer, Pos, Size);
				Pos += 4 + Cipher.Length;
				byte[] Data = SBSSHUtils.__Global.ReadBuffer(Buffer, Pos, Size);
				if (Cipher == "3des-cbc")
				{
					if (string.IsNullOrEmpty(Passphrase) || ((BlobLength(Data) % 8) != 0))
						return false;
					Decrypt3DESCBC(__Global.SSHCOMDeriveKey(SBStrUtils.__Global.StrToUTF8(Passphrase)), ref Data);
				}
				else if (Cipher != "none")
					return false;
				int Len = (int)SBUtils.__Global.GetDWordBEFromByteArray(Data, 0);
				if ((Len < 0) || (Len + 4 > BlobLength(Data)))
					return false;
				int P = 4;
				if (KeyType.StartsWith("if-modn"))
				{
					FRSAPublicExponent = ReadSSHComMPInt(Data, ref P);
					FRSAPrivateExponent = ReadSSHComMPInt(Data, ref P);
					FRSAPublicModulus = ReadSSHComMPInt(Data, ref P);
					FRSAIQMP = ReadSSHComMPInt(Data, ref P);
					FRSAP = ReadSSHComMPInt(Data, ref P);
					FRSAQ = ReadSSHComMPInt(Data, ref P);
					FAlgorithm = KeyAlgorithmRSA;
				}
				else if (KeyType.StartsWith("dl-modp"))
				{
					P += 4;
					FDSSP = ReadSSHComMPInt(Data, ref P);
					FDSSG = ReadSSHComMPInt(Data, ref P);
					FDSSQ = ReadSSHComMPInt(Data, ref P);
					FDSSY = ReadSSHComMPInt(Data, ref P);
					FDSSX = ReadSSHComMPInt(Data, ref P);
					FAlgorithm = KeyAlgorithmDSS;
				}
				else
					return false;
				TrimParams();
				RebuildPrivateBlob();
				return BlobLength(FKeyBlob) > 0;
			}
			catch (Exception E)
			{
				if (SBUtils.__Global.DefaultExceptionHandler(E))
					throw;
				return false;
			}
		}

		// The SSH.COM container of the private key, encrypted with 3DES where Passphrase is set.
		private byte[] BuildSSHComPrivateKey(string Passphrase)
		{
			byte[] Ints = EncodeSSHComPrivateKey();
			if (BlobLength(Ints) == 0)
				return Ints;
			if (FAlgorithm == KeyAlgorithmDSS)
				Ints = SBUtils.__Global.SBConcatArrays(SBUtils.__Global.GetBytes32(0), Ints);
			byte[] Data = SBUtils.__Global.SBConcatArrays(SBUtils.__Global.GetBytes32((uint)BlobLength(Ints)), Ints);
			bool Encrypt = !string.IsNullOrEmpty(Passphrase);
			if (Encrypt)
			{
				if ((BlobLength(Data) % 8) != 0)
					Data = SBUtils.__Global.SBConcatArrays(Data, new byte[8 - (BlobLength(Data) % 8)]);
				Encrypt3DES(__Global.SSHCOMDeriveKey(SBStrUtils.__Global.StrToUTF8(Passphrase)), ref Data);
			}
			byte[] Body = SBUtils.__Global.SBConcatMultipleArrays(new byte[][] {
				SBSSHUtils.__Global.WriteString(SBUtils.__Global.BytesOfString((FAlgorithm == KeyAlgorithmRSA) ? SSHComRSAType : SSHComDSAType), false),
				SBSSHUtils.__Global.WriteString(SBUtils.__Global.BytesOfString(Encrypt ? "3des-cbc" : "none"), false),
				SBSSHUtils.__Global.WriteString(Data, false) });
			return SBUtils.__Global.SBConcatMultipleArrays(new byte[][] { SBUtils.__Global.GetBytes32(SSHComMagic), SBUtils.__Global.GetBytes32((uint)(BlobLength(Body) + 8)), Body });
		}

		// The SSH wire blob of the public key (what fingerprints and blob exports use).
		protected internal void RegenerateSSHBlob()
		{
			FSSHKeyBlob = GetKeyBlob();
			FIsPublic = BlobLength(FSSHKeyBlob) > 0;
		}

		// A key material object of the key's algorithm, holding the private key where there is one.
		protected internal void SetupKeyMaterial()
		{
			object Obj = FKeyMaterial;
			SBUtils.__Global.FreeAndNil(ref Obj);
			FKeyMaterial = null;
			TElPublicKeyMaterial Km = null;
			try
			{
				if (FAlgorithm == KeyAlgorithmRSA)
				{
					TElRSAKeyMaterial Rsa = new TElRSAKeyMaterial();
					Km = Rsa;
					if (FIsPrivate && (BlobLength(FKeyBlob) > 0))
						Rsa.LoadSecret(FKeyBlob, 0, BlobLength(FKeyBlob));
					else
						Rsa.LoadPublic(FRSAPublicModulus, 0, BlobLength(FRSAPublicModulus), FRSAPublicExponent, 0, BlobLength(FRSAPublicExponent));
				}
				else if (FAlgorithm == KeyAlgorithmDSS)
				{
					TElDSAKeyMaterial Dsa = new TElDSAKeyMaterial();
					Km = Dsa;
					if (FIsPrivate && (BlobLength(FKeyBlob) > 0))
						Dsa.LoadSecret(FKeyBlob, 0, BlobLength(FKeyBlob));
					else
						Dsa.ImportPublicKey(FDSSP, 0, BlobLength(FDSSP), FDSSQ, 0, BlobLength(FDSSQ), FDSSG, 0, BlobLength(FDSSG), FDSSY, 0, BlobLength(FDSSY));
				}
				else if ((FAlgorithm == KeyAlgorithmECDSA) && (FCurveID >= 0))
				{
					TElECKeyMaterial Ec = new TElECKeyMaterial();
					Km = Ec;
					// LoadSecret takes the curve from the key material, not from the SEC 1 blob.
					Ec.Curve = SBSSHConstants.__Global.SSH2EllipticCurvesConversionTable[FCurveID];
					if (FIsPrivate && (BlobLength(FKeyBlob) > 0))
						Ec.LoadSecret(FKeyBlob, 0, BlobLength(FKeyBlob));
					else
						Ec.ImportPublicKey(FECCQX, 0, BlobLength(FECCQX), FECCQY, 0, BlobLength(FECCQY));
				}
				FKeyMaterial = Km;
			}
			catch (Exception E)
			{
				Obj = Km;
				SBUtils.__Global.FreeAndNil(ref Obj);
				if (SBUtils.__Global.DefaultExceptionHandler(E))
					throw;
			}
		}

		// Maps a library curve code back to the SSH curve index (-1 when SSH has no name for it).
		protected internal int SBBCurveToSSHCurve(int Curve)
		{
			return Array.IndexOf(SBSSHConstants.__Global.SSH2EllipticCurvesConversionTable, Curve);
		}

		// Two-pass save of the public key line ("algorithm base64 comment"): with too small a
		// buffer BufferSize gets the size needed and ERR_BUFFER_TOO_SMALL is returned.
		public int SavePublicKey(ref byte[] Buffer, ref int BufferSize, TSBEOLMarker EOLMarker)
		{
			SBUtils.__Global.CheckLicenseKey(SB_PRODUCT_SSHKEYREADER);
			if (!SBUtils.__Global.SwSPackageIncluded(13) && !SBUtils.__Global.SwSPackageIncluded(14))
				throw new SBUtils.EElLicenseError(SInsufficientLicenseKey);
			if (BlobLength(FSSHKeyBlob) == 0)
				RegenerateSSHBlob();
			if (BlobLength(FSSHKeyBlob) == 0)
				return ERR_UNSUPPORTED_ALGORITHM;
			string AlgName = "";
			byte[] Blob = new byte[BlobLength(FSSHKeyBlob)];
			int Count = Blob.Length;
			SavePublicKeyToBlob(ref AlgName, Blob, 0, ref Count);
			string Line = AlgName + " " + Convert.ToBase64String(FSSHKeyBlob);
			if (BlobLength(FComment) > 0)
				Line = Line + " " + SBStrUtils.__Global.UTF8ToStr(FComment);
			byte[] Res = SBUtils.__Global.SBConcatArrays(SBStrUtils.__Global.StrToUTF8(Line), EOLBytes(EOLMarker));
			return PutBuffer(Res, ref Buffer, ref BufferSize);
		}

		// Two-pass save of the private key in the key's format (OpenSSH PEM unless it was read as
		// IETF or PuTTY), encrypted under Passphrase where it is not empty.
		public int SavePrivateKey(ref byte[] Buffer, ref int BufferSize, string Passphrase)
		{
			SBUtils.__Global.CheckLicenseKey(SB_PRODUCT_SSHKEYREADER);
			if (!SBUtils.__Global.SwSPackageIncluded(13) && !SBUtils.__Global.SwSPackageIncluded(14))
				throw new SBUtils.EElLicenseError(SInsufficientLicenseKey);
			if (!FIsPrivate || (BlobLength(FKeyBlob) == 0))
				return SBSSHKeyStorage.__Global.SB_ERROR_SSH_KEYS_NO_PRIVATE_KEY;
			byte[] Res = null;
			if (FKeyFormat == TSBSSHKeyFormat.kfIETF)
			{
				byte[] Blob = BuildSSHComPrivateKey(Passphrase);
				if (BlobLength(Blob) == 0)
					return ERR_UNSUPPORTED_ALGORITHM;
				UpdateHeaders();
				string S = SBUtils.__Global.StringOfBytes((byte[])SBSSHConstants.__Global.SSHKEY_PRIVATE_BEGIN_MARKER) + "\n";
				for (int i = 0; i < FHeaders.Count; i++)
				{
					int Colon = FHeaders[i].IndexOf(": ");
					S = S + FormatHeaderLine(FHeaders[i].Substring(0, Colon + 2), FHeaders[i].Substring(Colon + 2));
				}
				S = S + SplitBase64Lines(Blob) + SBUtils.__Global.StringOfBytes((byte[])SBSSHConstants.__Global.SSHKEY_PRIVATE_END_MARKER) + "\n";
				Res = SBStrUtils.__Global.StrToUTF8(S);
			}
			else
			{
				string Header;
				if (FAlgorithm == KeyAlgorithmRSA)
					Header = "RSA PRIVATE KEY";
				else if (FAlgorithm == KeyAlgorithmDSS)
					Header = "DSA PRIVATE KEY";
				else if (FAlgorithm == KeyAlgorithmECDSA)
					Header = "EC PRIVATE KEY";
				else
					return ERR_UNSUPPORTED_ALGORITHM;
				int L = 0;
				bool Encrypt = !string.IsNullOrEmpty(Passphrase);
				SBPEM.__Global.Encode(FKeyBlob, ref Res, ref L, Header, Encrypt, Passphrase);
				SBUtils.__Global.SetLength(ref Res, L);
				if (!SBPEM.__Global.Encode(FKeyBlob, ref Res, ref L, Header, Encrypt, Passphrase))
					return ERR_CANNOT_SAVE_KEY;
				SBUtils.__Global.SetLength(ref Res, L);
			}
			return PutBuffer(Res, ref Buffer, ref BufferSize);
		}

		private static byte[] EOLBytes(TSBEOLMarker EOLMarker)
		{
			switch (EOLMarker)
			{
				case TSBEOLMarker.emCRLF: return new byte[] { 13, 10 };
				case TSBEOLMarker.emCR: return new byte[] { 13 };
				case TSBEOLMarker.emLF: return new byte[] { 10 };
				default: return SBUtils.__Global.EmptyArray();
			}
		}

		private static int PutBuffer(byte[] Res, ref byte[] Buffer, ref int BufferSize)
		{
			int Len = BlobLength(Res);
			if ((Buffer == null) || (BufferSize < Len) || (Buffer.Length < Len))
			{
				BufferSize = Len;
				return ERR_BUFFER_TOO_SMALL;
			}
			SBUtils.__Global.SBMove(Res, 0, Buffer, 0, Len);
			BufferSize = Len;
			return 0;
		}

		protected internal int GetBits()
		{
			if (FAlgorithm == KeyAlgorithmRSA)
				return (int)BitCount(FRSAPublicModulus);
			if (FAlgorithm == KeyAlgorithmDSS)
				return (int)BitCount(FDSSP);
			if (FAlgorithm == KeyAlgorithmECDSA)
				return ((FKeyMaterial != null) ? FKeyMaterial.Bits : BlobLength(FECCQX) * 8);
			return 0;
		}

		protected internal string GetComment()
		{
			return SBStrUtils.__Global.UTF8ToStr(FComment);
		}

		protected internal void SetComment(string Value)
		{
			FComment = SBStrUtils.__Global.StrToUTF8(Value);
			UpdateHeaders();
		}

		protected internal string GetSubject()
		{
			return SBStrUtils.__Global.UTF8ToStr(FSubject);
		}

		protected internal void SetSubject(string Value)
		{
			FSubject = SBStrUtils.__Global.StrToUTF8(Value);
			UpdateHeaders();
		}

		protected internal void SetKDFSalt(byte[] Value)
		{
			FKDFSalt = SBUtils.__Global.CloneArray(Value);
		}

		// The key is held in this object's fields, so it can always be exported.
		protected internal bool GetIsExtractable()
		{
			return true;
		}

		private byte[] FingerprintSource()
		{
			if (BlobLength(FSSHKeyBlob) == 0)
				RegenerateSSHBlob();
			return (FSSHKeyBlob == null) ? SBUtils.__Global.EmptyArray() : FSSHKeyBlob;
		}

		protected internal TMessageDigest128 GetFingerprintMD5()
		{
			return SBMD.__Global.HashMD5(FingerprintSource());
		}

		protected internal TMessageDigest160 GetFingerprintSHA1()
		{
			return SBSHA.__Global.HashSHA1(FingerprintSource());
		}

		protected internal TMessageDigest256 GetFingerprintSHA256()
		{
			byte[] Src = FingerprintSource();
			return SBSHA2.__Global.HashSHA256(Src, 0, (uint)Src.Length);
		}

		// Colon-separated hex, as ssh-keygen prints MD5 fingerprints.
		private static string HexPairs(byte[] Digest)
		{
			return BitConverter.ToString(Digest).Replace('-', ':').ToLowerInvariant();
		}

		protected internal string GetFingerprintMD5String()
		{
			return HexPairs(SBUtils.__Global.DigestToByteArray128(GetFingerprintMD5()));
		}

		protected internal string GetFingerprintSHA1String()
		{
			return HexPairs(SBUtils.__Global.DigestToByteArray160(GetFingerprintSHA1()));
		}

		protected internal string GetFingerprintSHA256String()
		{
			return HexPairs(SBUtils.__Global.DigestToByteArray256(GetFingerprintSHA256()));
		}
	}
}

namespace SBSSHKeyStorage
{
	public partial class __Global
	{
		// PKCS #1 RSAPrivateKey of N, E, D, P, Q and QInv (q^-1 mod p); the CRT exponents are
		// derived. SwapPQ exchanges the primes for sources that store them the other way round.
		internal static byte[] BuildPKCSRSABlob(byte[] N, byte[] E, byte[] D, byte[] P, byte[] Q, byte[] QInv, bool SwapPQ)
		{
			if (SwapPQ)
			{
				byte[] T = P;
				P = Q;
				Q = T;
			}
			System.Numerics.BigInteger Dv = Big(D);
			byte[] DP = Bytes(Dv % (Big(P) - 1));
			byte[] DQ = Bytes(Dv % (Big(Q) - 1));
			SBPublicKeyCrypto.TElRSAKeyMaterial Rsa = new SBPublicKeyCrypto.TElRSAKeyMaterial();
			try
			{
				byte[] Result = null;
				int Size = 0;
				Rsa.EncodePrivateKey(N, 0, Len(N), E, 0, Len(E), D, 0, Len(D), P, 0, Len(P), Q, 0, Len(Q), DP, 0, Len(DP), DQ, 0, Len(DQ), QInv, 0, Len(QInv), ref Result, 0, ref Size);
				SBUtils.__Global.SetLength(ref Result, Size);
				if (!Rsa.EncodePrivateKey(N, 0, Len(N), E, 0, Len(E), D, 0, Len(D), P, 0, Len(P), Q, 0, Len(Q), DP, 0, Len(DP), DQ, 0, Len(DQ), QInv, 0, Len(QInv), ref Result, 0, ref Size))
					return SBUtils.__Global.EmptyArray();
				SBUtils.__Global.SetLength(ref Result, Size);
				return Result;
			}
			finally
			{
				object Obj = Rsa;
				SBUtils.__Global.FreeAndNil(ref Obj);
			}
		}

		private static int Len(byte[] V)
		{
			return (V == null) ? 0 : V.Length;
		}

		internal static System.Numerics.BigInteger Big(byte[] V)
		{
			byte[] Le = new byte[Len(V) + 1];
			for (int i = 0; i < Len(V); i++)
				Le[i] = V[Len(V) - 1 - i];
			return new System.Numerics.BigInteger(Le);
		}

		internal static byte[] Bytes(System.Numerics.BigInteger V)
		{
			byte[] Le = V.ToByteArray();
			System.Array.Reverse(Le);
			int i = 0;
			while ((i < Le.Length - 1) && (Le[i] == 0))
				i++;
			return SBUtils.__Global.CloneArray(Le, i, Le.Length - i);
		}
	}
}
