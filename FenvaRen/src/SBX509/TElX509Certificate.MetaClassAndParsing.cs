/*
 * Reads X.509 certificate data from ASN.1 trees and guesses which container format a certificate
 * or key file uses. The MetaClass singleton creates certificates and runs the format probes; each
 * probe loads the bytes into a scratch certificate and treats a positive CertificateSize as
 * success. LoadCertificateBody walks the tbsCertificate fields in order, filling FtbsCertificate,
 * the issuer and subject names and the extensions, and calls GetTime and LoadSubjectPublicKeyInfo
 * along the way. The private helpers at the end derive keys from a password, compute HMACs and
 * decrypt with 3DES.
 */
namespace SBX509
{
  using System;
  using System.IO;
  using System.Runtime.InteropServices;
  using SBUtils;
  using SBASN1Tree;
  using SBHashFunction;
  
    public partial class TElX509Certificate : TSBControlBase
	{
		public new partial class MetaClass
		{
			/// <summary>
			/// Single shared instance, built once in the static constructor and returned by
			/// Instance.
			/// </summary>
			internal static readonly TElX509Certificate.MetaClass fInstance;
			public static MetaClass Instance
			{
				get { return fInstance; }
			}
			public virtual System.Type ActualType
			{
				get { return typeof(TElX509Certificate); }
			}
			static MetaClass()
			{
				fInstance = new SBX509.TElX509Certificate.MetaClass();
			}
			public object @new(TSBComponentBase Owner)
			{
				return new TElX509Certificate(Owner);
			}
			public object @new()
			{
				return new TElX509Certificate();
			}
			/// <summary>
			/// Opens the file read-only and lets other readers share it, then probes its contents
			/// through the stream overload. If the handler returns false for an error, such as a
			/// missing file, the result stays 0.
			/// </summary>
			public virtual int DetectCertFileFormat(string FileName)
			{
				int result = 0;
				try {
					FileStream FS = new FileStream(FileName, FileMode.Open, FileAccess.Read, FileShare.Read);
					try {
						result = DetectCertFileFormat(FS);
					} finally {
						FS.Close();
					}
				} catch (Exception E) {
					if (SBUtils.__Global.DefaultExceptionHandler(E)) {
						throw;
					}
				}
				return result;
			}
			/// <summary>
			/// Reads everything from the current position to the end into a temporary array, then
			/// moves the position back so the caller can still read the stream. The array is
			/// released once the buffer overload returns.
			/// </summary>
			public virtual int DetectCertFileFormat(Stream Stream)
			{
				int i = (int)(Stream.Position);
				int len = (int)(Stream.Length - Stream.Position);
				byte[] B = null;
				SBUtils.__Global.SetLength(ref B, len);
				Stream.Read(B, 0, len);
				Stream.Position = i;
				int result = DetectCertFileFormat(B, 0, len);
				SBUtils.__Global.ReleaseArray(ref B);
				return result;
			}
			/// <summary>
			/// Tries the loaders in a fixed order and returns at the first match: 1 for
			/// LoadFromBuffer, 2 for PEM, 3 for PFX, 4 for SPC, and 0 when none succeed. Each stage
			/// runs on the same scratch certificate, which is freed in the finally block on every
			/// path.
			/// </summary>
			public virtual int DetectCertFileFormat(byte[] Buffer, int Index, int Size)
			{
				int result = 0;
				TElX509Certificate Cert = new TElX509Certificate(null);
				try {
					bool Decoded = false;
					try {
						Cert.LoadFromBuffer(Buffer, Index, Size);
						// A loader can return without raising an error and still find nothing, so
						// the stored size decides whether the data was recognised.
						if (Cert.CertificateSize > 0) {
							result = 1;
							return result;
						}
					} catch (Exception exx1) {
						if (SBUtils.__Global.DefaultExceptionHandler(exx1)) {
							throw;
						}
					}
					if (!Decoded) {
						try {
							int Err = 0;
							Err = Cert.LoadFromBufferPEM(Buffer, Index, Size, "");
							// 7426 is not turned into an exception; it counts as a match only if a
							// certificate was loaded anyway. Any other nonzero code is raised, and
							// the catch below decides whether to stop or fall through to the next
							// format.
							if (Err != 0 && Err != 7426) {
								SBPEM.__Global.RaisePEMError(Err);
							}
							if (Err != 7426 || Cert.CertificateSize > 0) {
								result = 2;
								return result;
							}
						} catch (Exception exx2) {
							if (SBUtils.__Global.DefaultExceptionHandler(exx2)) {
								throw;
							}
						}
					}
					if (!Decoded) {
						try {
							int Err = 0;
							Err = Cert.LoadFromBufferPFX(Buffer, Index, Size, "");
							// Same pattern as the PEM stage, with 7955 as the code that is not
							// raised.
							if (Err != 0 && Err != 7955) {
								SBPKCS12.__Global.RaisePKCS12Error(Err);
							}
							if (Err != 7955 || Cert.CertificateSize > 0) {
								result = 3;
								return result;
							}
						} catch (Exception exx3) {
							if (SBUtils.__Global.DefaultExceptionHandler(exx3)) {
								throw;
							}
						}
					}
					if (!Decoded) {
						try {
							int Err = 0;
							Err = Cert.LoadFromBufferSPC(Buffer, Index, Size);
							// Unlike the earlier stages, any nonzero code raises, and success
							// depends only on the loaded size.
							if (Err != 0) {
								SBPKCS7.__Global.RaisePKCS7Error(Err);
							}
							if (Cert.CertificateSize > 0) {
								result = 4;
								return result;
							}
						} catch (Exception exx4) {
							if (SBUtils.__Global.DefaultExceptionHandler(exx4)) {
								throw;
							}
						}
					}
				} catch (Exception E) {
					if (SBUtils.__Global.DefaultExceptionHandler(E)) {
						throw;
					}
				} finally {
					object oCert = ((object)Cert);
					SBUtils.__Global.FreeAndNil(ref oCert);
					Cert = ((TElX509Certificate)oCert);
				}
				return result;
			}
			/// <summary>
			/// Copies the rest of the stream and restores the position, as the certificate probe
			/// does, then passes the password to the buffer overload.
			/// </summary>
			public virtual int DetectKeyFileFormat(Stream Stream, string Password)
			{
				int i = (int)(Stream.Position);
				int len = (int)(Stream.Length - Stream.Position);
				byte[] B = null;
				SBUtils.__Global.SetLength(ref B, len);
				Stream.Read(B, 0, len);
				Stream.Position = i;
				int result = DetectKeyFileFormat(B, 0, len, Password);
				SBUtils.__Global.ReleaseArray(ref B);
				return result;
			}
			/// <summary>
			/// Opens the file read-only and shared. If the handler returns false for an error, the
			/// result is 0.
			/// </summary>
			public virtual int DetectKeyFileFormat(string FileName, string Password)
			{
				int result = 0;
				try {
					FileStream FS = new FileStream(FileName, FileMode.Open, FileAccess.Read, FileShare.Read);
					try {
						result = DetectKeyFileFormat(FS, Password);
					} finally {
						FS.Close();
					}
				} catch (Exception E) {
					if (SBUtils.__Global.DefaultExceptionHandler(E)) {
						throw;
					}
				}
				return result;
			}
		}
		
		/// <summary>
		/// Accepts only ASN.1 UTCTime (tag 23) or GeneralizedTime (tag 24) and converts the tag's
		/// content bytes with the matching parser. Any other tag makes the whole certificate
		/// invalid.
		/// </summary>
		private System.DateTime GetTime(TElASN1CustomTag Tag)
		{
			if (Tag.CheckType(23, false)) {
				return SBUtils.__Global.UTCTimeToDateTime(SBUtils.__Global.StringOfBytes(((TElASN1SimpleTag)Tag).Content), false);
			}
			else if (Tag.CheckType(24, false)) {
				return SBUtils.__Global.GeneralizedTimeToDateTime(SBUtils.__Global.StringOfBytes(((TElASN1SimpleTag)Tag).Content));
			}
			else {
				throw new SBX509Ext.EElCertificateError(20493, "Invalid certificate data");
			}
		}
		
		/// <summary>
		/// Expects a SEQUENCE holding exactly two fields: an AlgorithmIdentifier SEQUENCE and a BIT
		/// STRING. It stores the full encoded structure, the raw bit string, and the key bytes in
		/// FPublicKeyBlob.
		/// </summary>
		private void LoadSubjectPublicKeyInfo(TElASN1ConstrainedTag Tag)
		{
			byte[] M = null;
			try {
				if (Tag.Count == 2 && Tag.GetField(0).CheckType(48, true) && Tag.GetField(1).CheckType(3, false)) {
					try {
						try {
							FtbsCertificate.FSubjectPublicKeyInfo.FAlgorithm = SBAlgorithmIdentifier.TElAlgorithmIdentifier.CreateFromTag(SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(Tag.GetField(0)));
						} catch (SBAlgorithmIdentifier.EElAlgorithmIdentifierError E) {
							if (SBUtils.__Global.DefaultExceptionHandler(E)) {
								throw;
							}
						}
						int Len = 0;
						// The first call is used to get the encoded length. The array is then
						// sized and the second call writes the bytes.
						Tag.SaveToBuffer(ref M, 0, ref Len);
						SBUtils.__Global.SetLength(ref M, Len);
						Tag.SaveToBuffer(ref M, 0, ref Len);
						FtbsCertificate.FSubjectPublicKeyInfo.FFullData = SBUtils.__Global.CloneArray(M);
						byte[] Data = ((TElASN1SimpleTag)(Tag.GetField(1))).Content;
						// The first byte of a BIT STRING counts its unused bits; only 0 is
						// accepted, and it is removed before the key bytes are stored.
						if (Data.Length < 1 || Data[0] != 0) {
							throw new SBX509Ext.EElCertificateError(20493, "Invalid certificate data");
						}
						FtbsCertificate.FSubjectPublicKeyInfo.FRawData = SBUtils.__Global.CloneArray(Data);
						Data = SBUtils.__Global.CloneArray(Data, 1, Data.Length - 1);
						// For algorithm 21 the key bytes are stored as they are, without checking
						// their structure.
						if (FtbsCertificate.FSubjectPublicKeyInfo.PublicKeyAlgorithm == 21) {
							SBUtils.__Global.SetLength(ref FPublicKeyBlob, Data.Length);
							SBUtils.__Global.SBMove(Data, 0, FPublicKeyBlob, 0, FPublicKeyBlob.Length);
						}
						else {
							TElASN1ConstrainedTag AnyKey = TElASN1ConstrainedTag.CreateInstance();
							try {
								// Other keys must parse as ASN.1, unless the algorithm is 65535,
								// which keeps the bytes even when they are empty or fail to parse.
								if ((Data.Length == 0 || !AnyKey.LoadFromBuffer(Data)) && FtbsCertificate.FSubjectPublicKeyInfo.PublicKeyAlgorithm != 65535) {
									throw new SBX509Ext.EElCertificateError(20493, "Invalid certificate data");
								}
								SBUtils.__Global.SetLength(ref FPublicKeyBlob, Data.Length);
								SBUtils.__Global.SBMove(Data, 0, FPublicKeyBlob, 0, FPublicKeyBlob.Length);
							} finally {
								object oAnyKey = ((object)AnyKey);
								SBUtils.__Global.FreeAndNil(ref oAnyKey);
								AnyKey = ((TElASN1ConstrainedTag)oAnyKey);
							}
						}
					} catch (Exception exx5) {
						// Errors the handler does not rethrow are replaced with the generic
						// invalid-data error, so a bad key always fails the load.
						if (SBUtils.__Global.DefaultExceptionHandler(exx5)) {
							throw;
						}
						throw new SBX509Ext.EElCertificateError(20493, "Invalid certificate data");
					}
				}
				else {
					throw new SBX509Ext.EElCertificateError(20493, "Invalid certificate data");
				}
			} finally {
				SBUtils.__Global.ReleaseArray(ref M);
			}
		}
		
		/// <summary>
		/// Walks the tbsCertificate fields in order, using i as a cursor, and checks the cursor
		/// against Tag.Count before each required field. The tag's offset and size are stored
		/// first; DetectCertFileFormat uses that size as its success signal.
		/// </summary>
		private void LoadCertificateBody(TElASN1ConstrainedTag Tag)
		{
			int i = 0;
			FtbsCertificate.Clear();
			FCertificateOffset = (int)(Tag.TagOffset);
			FCertificateSize = (int)(Tag.TagSize);
			// Optional
			if (Tag.GetField(i).CheckType(160, true) && ((TElASN1ConstrainedTag)(Tag.GetField(i))).Count == 1 && ((TElASN1ConstrainedTag)(Tag.GetField(i))).GetField(0).CheckType(2, false)) {
				byte[] M = ((TElASN1SimpleTag)(((TElASN1ConstrainedTag)(Tag.GetField(i))).GetField(0))).Content;
				if (M.Length > 0) {
					// The stored version is the encoded integer plus one, so content 02 gives
					// version 3. Only the first content byte is read.
					FtbsCertificate.FVersion = (byte)(M[0]+1);
				}
				else {
					FtbsCertificate.FVersion = 1;
				}
				i = i + 1;
			}
			else {
				FtbsCertificate.FVersion = 1;
			}
			if (i >= Tag.Count) {
				throw new SBX509Ext.EElCertificateError(20493, "Invalid certificate data");
			}
			if (!Tag.GetField(i).CheckType(2, false)) {
				throw new SBX509Ext.EElCertificateError(20493, "Invalid certificate data");
			}
			byte[] B = ((TElASN1SimpleTag)(Tag.GetField(i))).Content;
			FtbsCertificate.FSerialNumber = SBUtils.__Global.CloneArray(B);
			FNegativeSerial = false;
			// An empty serial becomes a single zero byte, so later code can always read index 0.
			if (FtbsCertificate.FSerialNumber.Length < 1) {
				SBUtils.__Global.SetLength(ref FtbsCertificate.FSerialNumber, 1);
				FtbsCertificate.FSerialNumber[0] = 0;
			}
			// With the workaround flag on, a serial whose top bit is set gets a leading zero, and
			// FNegativeSerial records the change. For example, 80 01 becomes 00 80 01.
			if (FtbsCertificate.FSerialNumber.Length >= 1 && (FtbsCertificate.FSerialNumber[0] >= 128 && __Global.NegativeSerialWorkaround)) {
				FtbsCertificate.FSerialNumber = SBUtils.__Global.SBConcatArrays((byte)0, FtbsCertificate.FSerialNumber);
				FNegativeSerial = true;
			}
			i = i + 1;
			if (i >= Tag.Count) {
				throw new SBX509Ext.EElCertificateError(20493, "Invalid certificate data");
			}
			if (!Tag.GetField(i).CheckType(48, true)) {
				throw new SBX509Ext.EElCertificateError(20493, "Invalid certificate data");
			}
			FtbsCertificate.FSignatureIdentifier = SBAlgorithmIdentifier.TElAlgorithmIdentifier.CreateFromTag(SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(Tag.GetField(i)));
			i = i + 1;
			if (i >= Tag.Count) {
				throw new SBX509Ext.EElCertificateError(20493, "Invalid certificate data");
			}
			if (!Tag.GetField(i).CheckType(48, true)) {
				throw new SBX509Ext.EElCertificateError(20493, "Invalid certificate data");
			}
			this.LoadRDN((TElASN1CustomTag)(Tag.GetField(i)), FIssuerRDN);
			// Each parsed RDN entry is also added by OID to FIssuerName.
			for (int j = 0, __for1 = FIssuerRDN.Count - 1; j <= __for1; j ++ ) {
				this.AddFieldByOID(ref FIssuerName, FIssuerRDN.get_OIDs(j), FIssuerRDN.get_Tags(j), FIssuerRDN[j]);
			}
			i = i + 1;
			if (i >= Tag.Count) {
				throw new SBX509Ext.EElCertificateError(20493, "Invalid certificate data");
			}
			if (!Tag.GetField(i).CheckType(48, true)) {
				throw new SBX509Ext.EElCertificateError(20493, "Invalid certificate data");
			}
			if (((TElASN1ConstrainedTag)(Tag.GetField(i))).Count != 2) {
				throw new SBX509Ext.EElCertificateError(20493, "Invalid certificate data");
			}
			// Validity must contain exactly two times, notBefore then notAfter.
			FtbsCertificate.FValidity.NotBefore = this.GetTime(((TElASN1CustomTag)(((TElASN1ConstrainedTag)(Tag.GetField(i))).GetField(0))));
			FtbsCertificate.FValidity.NotAfter = this.GetTime(((TElASN1CustomTag)(((TElASN1ConstrainedTag)(Tag.GetField(i))).GetField(1))));
			i = i + 1;
			if (i >= Tag.Count) {
				throw new SBX509Ext.EElCertificateError(20493, "Invalid certificate data");
			}
			if (!Tag.GetField(i).CheckType(48, true)) {
				throw new SBX509Ext.EElCertificateError(20493, "Invalid certificate data");
			}
			this.LoadRDN((TElASN1CustomTag)(Tag.GetField(i)), FSubjectRDN);
			for (int j = 0, __for2 = FSubjectRDN.Count - 1; j <= __for2; j ++ ) {
				this.AddFieldByOID(ref FSubjectName, FSubjectRDN.get_OIDs(j), FSubjectRDN.get_Tags(j), FSubjectRDN[j]);
			}
			i = i + 1;
			if (i >= Tag.Count) {
				throw new SBX509Ext.EElCertificateError(20493, "Invalid certificate data");
			}
			if (!Tag.GetField(i).CheckType(48, true)) {
				throw new SBX509Ext.EElCertificateError(20493, "Invalid certificate data");
			}
			this.LoadSubjectPublicKeyInfo((TElASN1ConstrainedTag)(Tag.GetField(i)));
			i = i + 1;
			// A version 1 certificate must end after the public key, unless FIgnoreVersion is set.
			if (FtbsCertificate.FVersion <= 1 && !FIgnoreVersion && i < Tag.Count) {
				throw new SBX509Ext.EElCertificateError(20493, "Invalid certificate data");
			}
			// Optional
			if (i >= Tag.Count) {
				return;
			}
			if (Tag.GetField(i).CheckType(129, false)) {
				FtbsCertificate.FIssuerUniqueID = ((TElASN1SimpleTag)(Tag.GetField(i))).Content;
				// A leading zero byte is dropped from the unique ID, in the same way the BIT
				// STRING prefix is dropped for the key.
				if (FtbsCertificate.FIssuerUniqueID.Length > 0 && FtbsCertificate.FIssuerUniqueID[0] == 0) {
					FtbsCertificate.FIssuerUniqueID = SBStrUtils.__Global.SBCopy(FtbsCertificate.FIssuerUniqueID, 1, FtbsCertificate.FIssuerUniqueID.Length - 1);
				}
				i = i + 1;
			}
			// Optional
			if (i >= Tag.Count) {
				return;
			}
			if (Tag.GetField(i).CheckType(130, false)) {
				FtbsCertificate.FSubjectUniqueID = ((TElASN1SimpleTag)(Tag.GetField(i))).Content;
				if (FtbsCertificate.FSubjectUniqueID.Length > 0 && FtbsCertificate.FSubjectUniqueID[0] == 0) {
					FtbsCertificate.FSubjectUniqueID = SBStrUtils.__Global.SBCopy(FtbsCertificate.FSubjectUniqueID, 1, FtbsCertificate.FSubjectUniqueID.Length - 1);
				}
				i = i + 1;
			}
			// Fields after the unique IDs, such as extensions, require version 3 unless
			// FIgnoreVersion is set.
			if (FtbsCertificate.FVersion <= 2 && !FIgnoreVersion && i < Tag.Count) {
				throw new SBX509Ext.EElCertificateError(20493, "Invalid certificate data");
			}
			// Optional
			if (i >= Tag.Count) {
				return;
			}
			// Anything left at this point must be [3] wrapping a single SEQUENCE of extensions.
			// Any other tag fails the load.
			if (((TElASN1CustomTag)(Tag.GetField(i))).CheckType(163, true)) {
				if (((TElASN1ConstrainedTag)(Tag.GetField(i))).Count == 1 && ((TElASN1ConstrainedTag)(Tag.GetField(i))).GetField(0).CheckType(48, true)) {
					SBX509Ext.TElExtensionReader Reader = new SBX509Ext.TElExtensionReader(FCertificateExtensions, FStrictMode);
					try {
						for (int j = 0, __for3 = ((TElASN1ConstrainedTag)(((TElASN1ConstrainedTag)(Tag.GetField(i))).GetField(0))).Count - 1; j <= __for3; j ++ ) {
							if (!((TElASN1ConstrainedTag)(((TElASN1ConstrainedTag)(Tag.GetField(i))).GetField(0))).GetField(j).CheckType(48, true)) {
								throw new SBX509Ext.EElCertificateError(20493, "Invalid certificate data");
							}
							int k = 0;
							TElASN1ConstrainedTag T = ((TElASN1ConstrainedTag)(((TElASN1ConstrainedTag)(((TElASN1ConstrainedTag)(Tag.GetField(i))).GetField(0))).GetField(j)));
							byte[] Identifier;
							// Each extension is a SEQUENCE of an OID, an optional BOOLEAN and an
							// OCTET STRING value, read in that order with k as the cursor.
							if (k < T.Count && T.GetField(k).CheckType(6, false)) {
								Identifier = ((TElASN1SimpleTag)(T.GetField(k))).Content;
							}
							else {
								throw new SBX509Ext.EElCertificateError(20493, "Invalid certificate data");
							}
							k = k + 1;
							bool Critical;
							if (k < T.Count && T.GetField(k).CheckType(1, false)) {
								TElASN1SimpleTag BoolTag = (TElASN1SimpleTag)(T.GetField(k));
								// Critical is true only when the boolean content is the single
								// byte FF. Any other content counts as not critical.
								Critical = BoolTag.Content.Length == 1 && BoolTag.Content[0] == 255;
								k = k + 1;
							}
							else {
								Critical = false;
							}
							byte[] Value;
							if (k < T.Count && T.GetField(k).CheckType(4, false)) {
								Value = ((TElASN1SimpleTag)(T.GetField(k))).Content;
							}
							else {
								throw new SBX509Ext.EElCertificateError(20493, "Invalid certificate data");
							}
							// The reader stores each parsed extension in FCertificateExtensions
							// and uses FStrictMode.
							Reader.ParseExtension(Identifier, Critical, Value);
						}
					} finally {
						object oReader = ((object)Reader);
						SBUtils.__Global.FreeAndNil(ref oReader);
						Reader = ((SBX509Ext.TElExtensionReader)oReader);
					}
				}
				else {
					throw new SBX509Ext.EElCertificateError(20493, "Invalid certificate data");
				}
			}
			else {
				throw new SBX509Ext.EElCertificateError(20493, "Invalid certificate data");
			}
			i = i + 1;
			// Nothing may follow the extensions block.
			if (i < Tag.Count) {
				throw new SBX509Ext.EElCertificateError(20493, "Invalid certificate data");
			}
		}
		
		private void LoadSignatureAlgorithm(TElASN1ConstrainedTag Tag)
		{
			// Frees the identifier from any earlier load before replacing it, so loading again
			// does not keep the old object.
			if (FSignatureAlgorithm != null) {
				object oSignatureAlgorithm = ((object)FSignatureAlgorithm);
				SBUtils.__Global.FreeAndNil(ref oSignatureAlgorithm);
				FSignatureAlgorithm = ((SBAlgorithmIdentifier.TElAlgorithmIdentifier)oSignatureAlgorithm);
			}
			FSignatureAlgorithm = SBAlgorithmIdentifier.TElAlgorithmIdentifier.CreateFromTag(Tag);
		}
		
		/// <summary>
		/// Returns 16 bytes from the library's random generator.
		/// </summary>
		private byte[] GenerateSalt()
		{
			byte[] Result = null;
			SBUtils.__Global.SetLength(ref Result, 16);
			SBRandom.__Global.SBRndGenerate(ref Result, Result.Length);
			return Result;
		}
		
		/// <summary>
		/// RC4-encrypts Buffer with Key into a temporary array, then copies the result back so
		/// Buffer is changed in place.
		/// </summary>
		private void Encrypt5ByteKey(byte[] Key, ref byte[] Buffer)
		{
			SBRC4.TRC4Context Context = new SBRC4.TRC4Context();
			byte[] Dummy = null;
			SBRC4.__Global.Initialize(ref Context, Key);
			SBRC4.__Global.Encrypt(ref Context, Buffer, ref Dummy, (uint)(Buffer.Length));
			SBUtils.__Global.SBMove(Dummy, 0, Buffer, 0, Buffer.Length);
		}
		
		/// <summary>
		/// Keys the HMAC, algorithm 29441, with the password's bytes and returns the MAC of the
		/// salt. Both objects are freed before returning.
		/// </summary>
		private byte[] ComputeSaltedHMAC(string Pass, byte[] Salt)
		{
			SBHashFunction.TElHMACKeyMaterial HMACKeyMaterial = new TElHMACKeyMaterial(null);
			HMACKeyMaterial.Key = SBUtils.__Global.BytesOfString(Pass);
			SBHashFunction.TElHashFunction HMAC = new SBHashFunction.TElHashFunction(29441, HMACKeyMaterial);
			HMAC.Update(Salt, 0, Salt.Length);
			byte[] Result = HMAC.Finish();
			object oHMAC = ((object)HMAC);
			SBUtils.__Global.FreeAndNil(ref oHMAC);
			HMAC = ((SBHashFunction.TElHashFunction)oHMAC);
			object oHMACKeyMaterial = ((object)HMACKeyMaterial);
			SBUtils.__Global.FreeAndNil(ref oHMACKeyMaterial);
			HMACKeyMaterial = ((SBHashFunction.TElHMACKeyMaterial)oHMACKeyMaterial);
			return Result;
		}
		
		/// <summary>
		/// Fills Key block by block. Each 20-byte block XORs every HMAC in a chain: the first HMAC
		/// is over the salt followed by the 32-bit block number i, and each later one is over the
		/// previous HMAC. For example, Size 24 gives Cnt = 23/20 + 1 = 2, so 40 bytes are produced
		/// and then cut to 24.
		/// </summary>
		private void PKCS12Decrypt(string Pass, byte[] Salt, int Iterations, int Size, ref byte[] Key)
		{
			byte[] VTemp = null;
			byte[] DSalt = null;
			int FHLen = 20;
			int Cnt = (int)(((Size - 1)/FHLen + 1));
			SBUtils.__Global.SetLength(ref Key, Cnt * FHLen);
			for (int i = 1, __for4 = Cnt; i <= __for4; i ++ ) {
				SBUtils.__Global.SetLength(ref DSalt, FHLen);
				SBUtils.__Global.FillChar(DSalt, FHLen, (byte)0, 0);
				int SaltLen = Salt.Length;
				SBUtils.__Global.SetLength(ref VTemp, SaltLen + 4);
				SBUtils.__Global.SBMove(Salt, 0, VTemp, 0, SaltLen);
				SBUtils.__Global.GetBytes32((uint)(i), ref VTemp, 0 + SaltLen);
				// Iterations sets the chain length, and with 0 the block stays all zeros. The XOR
				// loop runs over VTemp.Length, so each HMAC output is at most 20 bytes long, the
				// size of DSalt.
				for (int j = 0, __for5 = Iterations - 1; j <= __for5; j ++ ) {
					VTemp = ComputeSaltedHMAC(Pass, VTemp);
					for (int k = 0, __for6 = VTemp.Length - 1; k <= __for6; k ++ ) {
						DSalt[k] ^= VTemp[k];
					}
				}
				SBUtils.__Global.SBMove(DSalt, 0, Key, (i - 1) * FHLen + 0, FHLen);
			}
			SBUtils.__Global.SetLength(ref Key, Size);
		}
		
		/// <summary>
		/// Decrypts with 3DES in CBC mode using the given key and IV, with PKCS#5 padding or none.
		/// It returns the number of bytes written to OutBuf. Size starts at InSize and is updated
		/// by Decrypt.
		/// </summary>
		private int ProcessData(byte[] Key, byte[] IV, byte[] InBuf, int InIndex, int InSize, ref byte[] OutBuf, int OutIndex, bool UsePadding)
		{
			SBSymmetricCrypto.TElSymmetricKeyMaterial KeyMat = new SBSymmetricCrypto.TElSymmetricKeyMaterial(null);
			SBSymmetricCrypto.TEl3DESSymmetricCrypto TDes = new SBSymmetricCrypto.TEl3DESSymmetricCrypto(SBConstants.__Global.SB_OID_DES_EDE3_CBC, SBSymmetricCrypto.TSBSymmetricCryptoMode.cmDefault, null);
			try {
				KeyMat.Key = Key;
				KeyMat.IV = IV;
				TDes.KeyMaterial = KeyMat;
				if (UsePadding) {
					TDes.Padding = SBSymmetricCrypto.TSBSymmetricCipherPadding.cpPKCS5;
				}
				else {
					TDes.Padding = SBSymmetricCrypto.TSBSymmetricCipherPadding.cpNone;
				}
				int Size = (int)(InSize);
				TDes.Decrypt(InBuf, InIndex, InSize, ref OutBuf, OutIndex, ref Size);
				return Size;
			} finally {
				// Both the cipher and the key material are freed whether Decrypt succeeds or
				// throws.
				object oTDes = ((object)TDes);
				SBUtils.__Global.FreeAndNil(ref oTDes);
				TDes = ((SBSymmetricCrypto.TEl3DESSymmetricCrypto)oTDes);
				object oKeyMat = ((object)KeyMat);
				SBUtils.__Global.FreeAndNil(ref oKeyMat);
				KeyMat = ((SBSymmetricCrypto.TElSymmetricKeyMaterial)oKeyMat);
			}
		}
    }
}
