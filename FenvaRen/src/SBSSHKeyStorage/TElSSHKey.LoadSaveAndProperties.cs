/*
 * Moves SSH key material between files, streams, byte buffers, X.509 certificates and the
 * per-algorithm fields of TElSSHKey, and exposes those fields as properties. Loaders read the
 * whole input into a buffer and hand it to a parser; on success they call RegenerateSSHBlob, and
 * the public-key loaders also call SetupKeyMaterial. Savers run the matching encoder twice, first
 * to learn the output size and then to fill a buffer of that size. FAlgorithm, FCurveID and the
 * RSA, DSA and ECC byte-array fields are shared state: generation, import and blob parsing write
 * them, and blob export reads them. Failures come back as integer codes, while exceptions from
 * file and stream access go to DefaultExceptionHandler, which either rethrows them or lets them
 * become a code.
 */
using System;
using System.IO;
using SBTypes;
using SBUtils;
using SBStringList;
using SBX509;
using SBPublicKeyCrypto;
using SBCryptoProv;
using SBSSHConstants;
using SBStrUtils;
namespace SBSSHKeyStorage
{
    public partial class TElSSHKey : TSBDisposableBase
    {
        #region Private constants
        /// <summary>
        /// Numeric algorithm codes stored in FAlgorithm and exposed by Algorithm. UNKNOWN marks a
        /// name or blob that matched none of the three, and it makes LoadPublicKeyFromBlob return
        /// ERR_UNSUPPORTED_ALGORITHM.
        /// </summary>
        private const int SSH_KEY_ALGORITHM_RSA = 0;
        private const int SSH_KEY_ALGORITHM_DSA = 1;
        private const int SSH_KEY_ALGORITHM_ECC = 2;
        private const int SSH_KEY_ALGORITHM_UNKNOWN = 65535;

        /// <summary>
        /// Error codes returned by the public methods; 0 means success throughout.
        /// </summary>
        private const int ERR_INVALID_KEY_FORMAT = 3329;
        private const int ERR_CANNOT_READ_KEY = 3331;
        private const int ERR_CANNOT_SAVE_KEY = 3332;
        private const int ERR_UNSUPPORTED_ALGORITHM = 3333;
        private const int ERR_INVALID_PARAMETER = 3334;
        private const int ERR_BUFFER_TOO_SMALL = 3335;
        private const int ERR_UNSUPPORTED_CURVE = 3339;

        /// <summary>
        /// Identifiers passed to the license checks in GenerateEC; EC generation goes ahead only if
        /// at least one of the two packages is included.
        /// </summary>
        private const int SB_PID_TELSSHKEY = 3;
        private const int PK_SSHATTACKMITIGATIONS = 13;
        private const int PK_IPWORKSSSL = 14;

        /// <summary>
        /// Compared with TElECKeyMaterial.FieldType in GenerateEC to choose how the coordinate byte
        /// length is rounded from the bit count of P.
        /// </summary>
        private const int PUBLIC_KEY_FIELD_GFP = 24577;

        /// <summary>
        /// Algorithm names matched exactly by LoadPublicKeyFromBlob and returned by
        /// SavePublicKeyToBlob.
        /// </summary>
        private const string SSH_ALG_SIGN_RSA = "ssh-rsa";
        private const string SSH_ALG_SIGN_DSA = "ssh-dss";
        #endregion

        #region Private methods
        /// <summary>
        /// Reads the line starting at Index. If it begins with the bytes of FieldName, the rest of
        /// the line goes into Res and the result is the number of bytes consumed, line plus
        /// end-of-line. It returns 0 and leaves Res untouched when the line is shorter than
        /// FieldName or does not start with it. A null FieldName matches any line, so Res becomes
        /// the whole line. Example: a 10-byte line "Comment: x" with the 9-byte FieldName "Comment:
        /// " gives Res the single byte "x" and a result of 10 plus the end-of-line bytes SkipEOL
        /// passes over.
        /// </summary>
        private int ReadFieldLine(byte[] Buf, int Index, int Size, byte[] FieldName, ref byte[] Res)
        {
            bool LongEOL = false;
            int result = 0;
            int Length = __Global.GetLine(Buf, Index, Size, ref LongEOL);
            int StringLength = (FieldName == null) ? 0 : (FieldName as System.Array).Length;
            if ((Length < StringLength) || (!SBUtils.__Global.CompareMem(Buf, Index, FieldName, 0, StringLength)))
                return result;
            SBUtils.__Global.SetLength(ref Res, Length - StringLength);
            Index += StringLength;
            SBUtils.__Global.SBMove(Buf, Index, Res, 0, Length - StringLength);
            Index += Length - StringLength;
            // Length now counts the bytes left after the line, so once SkipEOL moves past the
            // end-of-line, Size minus what remains is the total consumed.
            Length = Size - Length;
            __Global.SkipEOL(Buf, ref Index, ref Length);
            result = Size - Length;
            return result;
        }
        
        /// <summary>
        /// Concatenates the next Lines lines into Res, dropping their end-of-line bytes, and
        /// returns how many bytes of Buf were consumed, end-of-line bytes included. Res is emptied
        /// first, so with Lines of 0 or less it comes back empty and the result is 0. Example:
        /// lines of 64 and 20 bytes, each followed by a two-byte end-of-line, give an 84-byte Res
        /// and a result of 88.
        /// </summary>
        private int JoinLines(byte[] Buf, int Index, int Size, int Lines, ref byte[] Res)
        {
            bool LongEOL = false;
            int result = Size;
            SBUtils.__Global.SetLength(ref Res, 0);
            for (int i = 1; i <= Lines; i++)
            {
                int Length = __Global.GetLine(Buf, Index, Size, ref LongEOL);
                int ResLength = (Res == null) ? 0 : (Res as System.Array).Length;
                SBUtils.__Global.SetLength(ref Res, ResLength + Length);
                SBUtils.__Global.SBMove(Buf, Index, Res, ResLength, Length);
                Index += Length;
                // Size shrinks by each line and each end-of-line so the next GetLine is bounded by
                // what is left. The starting Size kept in result, minus the final Size, is the
                // consumed count.
                Size -= Length;
                __Global.SkipEOL(Buf, ref Index, ref Size);
            }
            result = result - Size;
            return result;
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Generates a new EC key pair on the curve with SSH index Curve (0 to 12) and fills FECCD,
        /// FECCQX, FECCQY and FKeyBlob; on success it also marks the key private and rebuilds the
        /// blob and key material. Returns 0 on success, ERR_UNSUPPORTED_CURVE for an index out of
        /// range, and ERR_INVALID_PARAMETER when any step of generation or encoding throws. A
        /// license without either package makes it throw EElLicenseError instead.
        /// </summary>
        public int GenerateEC(int Curve)
        {
            SBUtils.__Global.CheckLicenseKey(SB_PID_TELSSHKEY);
            if ( !
            SBUtils.__Global.SwSPackageIncluded(PK_SSHATTACKMITIGATIONS) && 
            !SBUtils.__Global.SwSPackageIncluded(PK_IPWORKSSSL))
              throw new EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
            // Headers are cleared before the curve index is checked, so they are gone even when
            // the call returns ERR_UNSUPPORTED_CURVE.
            FHeaders.Clear();
            int result = ERR_INVALID_PARAMETER;
            if ((Curve < 0) || 
                    (Curve > 12))
                return ERR_UNSUPPORTED_CURVE;
            SBPublicKeyCrypto.TElECKeyMaterial TempKey = new SBPublicKeyCrypto.TElECKeyMaterial();
            try {
                try {
                    // The SSH curve index is mapped through the conversion table to the identifier
                    // the key material uses; FCurveID later keeps the SSH index itself.
                    TempKey.Curve = SBSSHConstants.__Global.SSH2EllipticCurvesConversionTable[Curve];
                    int NDLen;
                    {
                        byte[] Key = TempKey.P; int BufferSize;
                        if (Key == null)
                            BufferSize = 0;
                        else
                            BufferSize = (Key as System.Array).Length;
                        // NDLen is the byte width each public coordinate is padded to, taken from
                        // the bit count of P. When FieldType equals PUBLIC_KEY_FIELD_GFP it is the
                        // bits rounded up to whole bytes, e.g. a 256-bit P gives (256 + 7) >> 3 =
                        // 32. Otherwise one bit is dropped before rounding, e.g. a 164-bit P gives
                        // (164 + 6) >> 3 = 21.
                        if (TempKey.FieldType == PUBLIC_KEY_FIELD_GFP)
                            NDLen = (SBUtils.__Global.BufferBitCount(Key, 0, BufferSize) + 7) >> 3;
                        else
                            NDLen = (SBUtils.__Global.BufferBitCount(Key, 0, BufferSize) + 7 - 1) >> 3;
                    }
                    TempKey.Generate();
                    SBUtils.__Global.SetLength(ref FECCD, (TempKey.D as System.Array).Length);
                    SBUtils.__Global.SBMove(TempKey.D, 0, FECCD, 0, (TempKey.D as System.Array).Length);
                    // Each coordinate is right-aligned in an NDLen-byte array and the leading
                    // bytes are zeroed. For example, a 31-byte QX with NDLen 32 becomes one zero
                    // byte followed by QX, so EncodePrivateKey receives fixed-width coordinates.
                    SBUtils.__Global.SetLength(ref FECCQX, NDLen);
                    SBUtils.__Global.SBMove(TempKey.QX, 0, FECCQX, NDLen - (TempKey.QX as System.Array).Length, (TempKey.QX as System.Array).Length);
                    for (int i = 0,  i_ = NDLen - (TempKey.QX as System.Array).Length - 1; i <= i_; i++)
                        FECCQX[i] = 0;
                    SBUtils.__Global.SetLength(ref FECCQY, NDLen);
                    SBUtils.__Global.SBMove(TempKey.QY, 0, FECCQY, NDLen - (TempKey.QY as System.Array).Length, (TempKey.QY as System.Array).Length);
                    for (int i = 0,  i_ = NDLen - (TempKey.QY as System.Array).Length - 1; i <= i_; i++)
                        FECCQY[i] = 0;
                    // EncodePrivateKey runs twice. The first call, with L at 0, reports the size
                    // needed in L; FKeyBlob is then sized to L, and the second call writes the
                    // encoding into it.
                    int L = 0;
                    TempKey.EncodePrivateKey(FECCD, 0, (FECCD as System.Array).Length, FECCQX, 0, (FECCQX as System.Array).Length, FECCQY, 0, (FECCQY as System.Array).Length, TempKey.Curve, ref FKeyBlob, 0, ref L);
                    SBUtils.__Global.SetLength(ref FKeyBlob, L);
                    TempKey.EncodePrivateKey(FECCD, 0, (FECCD as System.Array).Length, FECCQX, 0, (FECCQX as System.Array).Length, FECCQY, 0, (FECCQY as System.Array).Length, TempKey.Curve, ref FKeyBlob, 0, ref L);
                    FCurveID = Curve;
                    FAlgorithm = SSH_KEY_ALGORITHM_ECC;
                    result = 0;
                }
                catch (System.Exception) {
                    result = ERR_INVALID_PARAMETER;
                }
            }
            finally {
                // TempKey is freed whether or not generation succeeded; the values needed were
                // already moved into the key's own arrays with SBMove.
                object KeyObject = TempKey;
                SBUtils.__Global.FreeAndNil(ref KeyObject);
            }
            // The follow-up steps run only on success and in this order: TrimParams, then
            // RegenerateSSHBlob from the new fields, then FIsPrivate, then SetupKeyMaterial.
            if (result == 0)
            {
                TrimParams();
                RegenerateSSHBlob();
                FIsPrivate = true;
                SetupKeyMaterial();
            }
            return result;
        }
        
        /// <summary>
        /// Opens the file read-only, letting other readers share it, and delegates to the stream
        /// overload; the stream is freed afterwards whatever the result. A failure to open goes to
        /// DefaultExceptionHandler, which either rethrows it or lets the method return
        /// ERR_CANNOT_READ_KEY.
        /// </summary>
        public int LoadPublicKey(System.String PublicKeyFile)
        {
            System.IO.FileStream KeyStream;
            int result;
            try 
            {
                KeyStream =
                new System.IO.FileStream(PublicKeyFile, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read);
            }
            catch (System.Exception E)
            {
                if (SBUtils.__Global.DefaultExceptionHandler(E)) throw;
                return ERR_CANNOT_READ_KEY;
            }
            try
			{
                result = LoadPublicKey(KeyStream); 
			}
            finally {
                object StreamObject = KeyStream;
                SBUtils.__Global.FreeAndNil(ref StreamObject);
            }
            return result;
        }
        
        /// <summary>
        /// Reads the stream into a buffer sized from KeyStream.Length, so the stream must support
        /// Length, and parses it with ParsePublicKey. A parse failure returns
        /// ERR_INVALID_KEY_FORMAT; otherwise RegenerateSSHBlob and SetupKeyMaterial run and 0 is
        /// returned. The finally block releases the buffer on both paths, including the early
        /// return.
        /// </summary>
        public int LoadPublicKey(System.IO.Stream KeyStream)
        {
            byte[] Buffer = default(byte[]);
            try
            {
                SBUtils.__Global.SetLength(ref Buffer, (int)KeyStream.Length);
                KeyStream.Read(Buffer, 0, (Buffer as System.Array).Length);
                if (!ParsePublicKey(Buffer, (Buffer as System.Array).Length))
                    return ERR_INVALID_KEY_FORMAT;
            }
            finally
            {
                SBUtils.__Global.ReleaseArray(ref Buffer);
            }
            RegenerateSSHBlob();
            SetupKeyMaterial();
            return 0;
        }
        
        /// <summary>
        /// Parses Size bytes of Buffer as a public key. On success the blob and key material are
        /// rebuilt; on failure ERR_INVALID_KEY_FORMAT is returned and neither step runs.
        /// </summary>
        public int LoadPublicKey(byte[] Buffer, int Size)
        {
            int result = 0;
            if (!ParsePublicKey(Buffer, Size))
                result = ERR_INVALID_KEY_FORMAT;
            else  {
                RegenerateSSHBlob();
                SetupKeyMaterial();
            }

            return result;
        }
        
        /// <summary>
        /// Opens the file and handles errors the same way as the public-key file overload;
        /// Passphrase, empty by default, is passed unchanged to the stream overload.
        /// </summary>
        public int LoadPrivateKey(System.String PrivateKeyFile, string Passphrase = "")
        {
            System.IO.FileStream KeyStream;
            int result;
            try 
            {
                KeyStream =
                new System.IO.FileStream(PrivateKeyFile, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read);
            }
            catch (System.Exception E)
            {
                if (SBUtils.__Global.DefaultExceptionHandler(E)) throw;
                return ERR_CANNOT_READ_KEY;
            }
            try
			{
                result = LoadPrivateKey(KeyStream, Passphrase); 
			}
            finally {
                object StreamObject = KeyStream;
                SBUtils.__Global.FreeAndNil(ref StreamObject);
            }
            return result;
        }

        /// <summary>
        /// Reads the whole stream into a buffer sized from KeyStream.Length, then closes the stream
        /// before parsing, so a caller's stream can no longer be used afterwards. The code from
        /// ParsePrivateKey is returned unchanged, and RegenerateSSHBlob runs only when that code is
        /// 0.
        /// </summary>
        public int LoadPrivateKey(System.IO.Stream KeyStream, string Passphrase = "")
        {
            byte[] Buffer = SBUtils.__Global.EmptyArray();
            int Res;
            int result;
            try
            {
                SBUtils.__Global.SetLength(ref Buffer, (int)KeyStream.Length);
                KeyStream.Read(Buffer, 0, (Buffer as System.Array).Length);
                KeyStream.Close();
                Res = ParsePrivateKey(Buffer, (Buffer as System.Array).Length, Passphrase);
                result = Res;
            }
            finally
            {
                SBUtils.__Global.ReleaseArray(ref Buffer);
            }
            if (result == 0)
                RegenerateSSHBlob();
            return result;
        }

        /// <summary>
        /// Parses Size bytes of Buffer with the passphrase and rebuilds the SSH blob only when
        /// parsing returns 0.
        /// </summary>
        public int LoadPrivateKey(byte[] Buffer, int Size, string Passphrase = "")
        {
            int result = ParsePrivateKey(Buffer, Size, Passphrase);
            if (result == 0)
                RegenerateSSHBlob();
            return result;
        }

        /// <summary>
        /// Creates the file, overwriting any existing one, and writes the public key through the
        /// stream overload; the file is closed in every case. Exceptions that reach this level go
        /// to DefaultExceptionHandler, which either rethrows or yields ERR_CANNOT_SAVE_KEY.
        /// </summary>
        public int SavePublicKey(System.String PublicKeyFile, TSBEOLMarker EOLMarker = TSBEOLMarker.emCRLF)
        {
            try
            {
                System.IO.FileStream KeyStream = new System.IO.FileStream(PublicKeyFile, System.IO.FileMode.Create);
                try
                {
                    return SavePublicKey(KeyStream, EOLMarker);
                }
                finally
                {
                    KeyStream.Close();
                }
            }
            catch (Exception E)
            {
                if (SBUtils.__Global.DefaultExceptionHandler(E)) throw;
                return ERR_CANNOT_SAVE_KEY;
            }
        }

        /// <summary>
        /// Encodes in two passes. The first call, with a null buffer and size 0, only learns the
        /// required size, and the buffer is allocated to that size. The second call writes into
        /// that buffer, and the BufferSize it leaves through ref is the count written to KeyStream.
        /// The sizing pass always uses CRLF, while the writing pass uses EOLMarker. Nothing is
        /// written unless the second call returns 0. A write failure goes through
        /// DefaultExceptionHandler and becomes ERR_CANNOT_SAVE_KEY unless it is rethrown.
        /// </summary>
        public int SavePublicKey(System.IO.Stream KeyStream, TSBEOLMarker EOLMarker = TSBEOLMarker.emCRLF)
        {
            byte[] Buffer = null;
            int BufferSize = 0;
            SavePublicKey(ref Buffer, ref BufferSize, TSBEOLMarker.emCRLF);
            SBUtils.__Global.SetLength(ref Buffer, BufferSize);
            int result = SavePublicKey(ref Buffer, ref BufferSize, EOLMarker);
            if (result == 0)
            {
                try
                {
                    KeyStream.Write(Buffer, 0, BufferSize);
                }
                catch (System.Exception E)
                {
                    if (SBUtils.__Global.DefaultExceptionHandler(E)) throw;
                    result = ERR_CANNOT_SAVE_KEY;
                }
                SBUtils.__Global.ReleaseArray(ref Buffer);
            }
            return result;
        }

        /// <summary>
        /// Follows the same two-pass pattern as the public-key stream overload, passing Passphrase
        /// to both the sizing call and the writing call; the stream is written only when the second
        /// call returns 0.
        /// </summary>
        public int SavePrivateKey(System.IO.Stream KeyStream, string Passphrase = "")
        {
            byte[] Buffer = null;
            int BufferSize = 0;
            SavePrivateKey(ref Buffer, ref BufferSize, Passphrase);
            SBUtils.__Global.SetLength(ref Buffer, BufferSize);
            int result = SavePrivateKey(ref Buffer, ref BufferSize, Passphrase);
            if (result == 0)
            {
                try
                {
                    KeyStream.Write(Buffer, 0, BufferSize);
                }
                catch (System.Exception E)
                {
                    if (SBUtils.__Global.DefaultExceptionHandler(E)) throw;
                    result = ERR_CANNOT_SAVE_KEY;
                }
                SBUtils.__Global.ReleaseArray(ref Buffer);
            }
            return result;
        }

        /// <summary>
        /// Creates or overwrites the file and saves the private key through the stream overload,
        /// closing the file in every case. Exceptions that reach here become ERR_CANNOT_SAVE_KEY
        /// unless DefaultExceptionHandler rethrows them.
        /// </summary>
        public int SavePrivateKey(System.String PrivateKeyFile, string Passphrase = "")
        {
            try
            {
                System.IO.FileStream KeyStream = new System.IO.FileStream(PrivateKeyFile, System.IO.FileMode.Create);
                try
                {
                    return SavePrivateKey(KeyStream, Passphrase);
                }
                finally
                {
                    KeyStream.Close();
                }
            }
            catch (Exception E)
            {
                if (SBUtils.__Global.DefaultExceptionHandler(E)) throw;
                return ERR_CANNOT_SAVE_KEY;
            }
        }
        
        /// <summary>
        /// Copies the certificate into FCert, creating FCert when it is null. It then switches the
        /// key format to X.509 and sets FIsPrivate from whether the copy holds a private key. The
        /// algorithm and its fields come from the type of the certificate's key material: EC, RSA
        /// or DSA. Any other type sets the algorithm to unknown and leaves every component field as
        /// it was.
        /// </summary>
        public void Import(SBX509.TElX509Certificate Certificate)
        {
            if (FCert == null)
                FCert = new SBX509.TElX509Certificate((TSBComponentBase)null);
            Certificate.Clone(FCert, true);
            FKeyFormat = TSBSSHKeyFormat.kfX509;
            FIsPrivate = FCert.PrivateKeyExists;
            if (FCert.KeyMaterial is SBPublicKeyCrypto.TElECKeyMaterial )
            {
                FCurveID = SBBCurveToSSHCurve(((SBPublicKeyCrypto.TElECKeyMaterial)FCert.KeyMaterial).Curve);
                FAlgorithm = SSH_KEY_ALGORITHM_ECC;
                // The EC fields take D, X and Y as the key material returns them, with no padding
                // to a fixed width as GenerateEC applies.
                FECCD = ((SBPublicKeyCrypto.TElECKeyMaterial)FCert.KeyMaterial).D;
                FECCQX = ((SBPublicKeyCrypto.TElECKeyMaterial)FCert.KeyMaterial).X;
                FECCQY = ((SBPublicKeyCrypto.TElECKeyMaterial)FCert.KeyMaterial).Y;
            }
            else if (FCert.KeyMaterial is SBPublicKeyCrypto.TElRSAKeyMaterial)
            {
                FAlgorithm = SSH_KEY_ALGORITHM_RSA;
                // Only the public exponent, modulus and private exponent are taken for RSA; FRSAP,
                // FRSAQ and FRSAIQMP are left as they were.
                FRSAPublicExponent = ((SBPublicKeyCrypto.TElRSAKeyMaterial)FCert.KeyMaterial).PublicExponent;
                FRSAPublicModulus = ((SBPublicKeyCrypto.TElRSAKeyMaterial)FCert.KeyMaterial).PublicModulus;
                FRSAPrivateExponent = ((SBPublicKeyCrypto.TElRSAKeyMaterial)FCert.KeyMaterial).PrivateExponent;
            }
            else if (FCert.KeyMaterial is SBPublicKeyCrypto.TElDSAKeyMaterial)
            {
                FAlgorithm = SSH_KEY_ALGORITHM_DSA;
                FDSSP = ((SBPublicKeyCrypto.TElDSAKeyMaterial)FCert.KeyMaterial).P;
                FDSSQ = ((SBPublicKeyCrypto.TElDSAKeyMaterial)FCert.KeyMaterial).Q;
                FDSSG = ((SBPublicKeyCrypto.TElDSAKeyMaterial)FCert.KeyMaterial).G;
                FDSSY = ((SBPublicKeyCrypto.TElDSAKeyMaterial)FCert.KeyMaterial).Y;
                FDSSX = ((SBPublicKeyCrypto.TElDSAKeyMaterial)FCert.KeyMaterial).X;
            }
            else
                FAlgorithm = SSH_KEY_ALGORITHM_UNKNOWN;
        }
        
        /// <summary>
        /// Picks the algorithm, and for ECDSA the curve, from AlgName. It then parses Count bytes
        /// of Buffer from StartIndex as a public key blob of that algorithm and keeps a copy of
        /// those bytes as FSSHKeyBlob. Returns ERR_UNSUPPORTED_ALGORITHM when no algorithm is
        /// recognized and ERR_INVALID_KEY_FORMAT when the matching parser rejects the blob.
        /// FAlgorithm and FCurveID are changed before parsing, so they keep their new values even
        /// when the call fails.
        /// </summary>
        public int LoadPublicKeyFromBlob(System.String AlgName, byte[] Buffer, int StartIndex, int Count)
        {
            byte[] TempBuf = null;

            // The algorithm is reset first, so any non-empty name that matches none of the
            // branches below leaves it unknown.
            FAlgorithm  = SSH_KEY_ALGORITHM_UNKNOWN;

            if(SBUtils.__Global.CompareStr(AlgName, SSH_ALG_SIGN_RSA) == 0)
                FAlgorithm = SSH_KEY_ALGORITHM_RSA;
            else if(SBUtils.__Global.CompareStr(AlgName, SSH_ALG_SIGN_DSA) == 0)
                FAlgorithm = SSH_KEY_ALGORITHM_DSA;
            else if(SBStrUtils.__Global.StringIndexOf(AlgName, "ecdsa-sha2-") == 0)
            {
                FCurveID = -1;
                System.String curveName = SBStrUtils.__Global.StringSubstring(AlgName, 0 + "ecdsa-sha2-".Length);
                for(int i = 0,  i_ = 12; i <= i_; i++)
                {
                    System.String CurveN = SBSSHConstants.__Global.SSH2CurveIdentifierStrings[i];
                    if(SBUtils.__Global.CompareStr(curveName, CurveN) == 0)
                    {
                        FCurveID = i;
                        break;
                    }
                }
                
                if(FCurveID == -1)
                    FAlgorithm = SSH_KEY_ALGORITHM_UNKNOWN;
                else
                    FAlgorithm = SSH_KEY_ALGORITHM_ECC;
            }
            else
            {
                // With an empty or null name, the algorithm is detected from the blob's leading
                // bytes, tested against the RSA, DSS, ECDSA and Curve25519 prefix constants in
                // that order.
                if(string.IsNullOrEmpty(AlgName))
                {
                    int RSAPrefixLength = SBUtils.__Global.ConstLength(SBSSHConstants.__Global.SSHKEY_PREFIX_RSA);
                    int DSSPrefixLength = SBUtils.__Global.ConstLength(SBSSHConstants.__Global.SSHKEY_PREFIX_DSS);
                    int ECDSAPrefixLength = SBUtils.__Global.ConstLength(SBSSHConstants.__Global.SSHKEY_PREFIX_ECDSA);
                    int Curve25519PrefixLength = SBUtils.__Global.ConstLength(SBSSHConstants.__Global.SSHKEY_PREFIX_ECDSA_CURVE25519);
                    if((Count >= RSAPrefixLength) && 
                        SBUtils.__Global.CompareMem(Buffer, StartIndex, (byte[])SBSSHConstants.__Global.SSHKEY_PREFIX_RSA, 0, RSAPrefixLength))
                        FAlgorithm = SSH_KEY_ALGORITHM_RSA;
                    else if((Count >= DSSPrefixLength) && 
                            SBUtils.__Global.CompareMem(Buffer, StartIndex, (byte[])SBSSHConstants.__Global.SSHKEY_PREFIX_DSS, 0, DSSPrefixLength))
                        FAlgorithm = SSH_KEY_ALGORITHM_DSA;
                    else if(((Count >= ECDSAPrefixLength) || 
                            (Count >= Curve25519PrefixLength)) && 
                                (SBUtils.__Global.CompareMem(Buffer, StartIndex, (byte[])SBSSHConstants.__Global.SSHKEY_PREFIX_ECDSA, 0, ECDSAPrefixLength) || 
                                SBUtils.__Global.CompareMem(Buffer, StartIndex, (byte[])SBSSHConstants.__Global.SSHKEY_PREFIX_ECDSA_CURVE25519, 0, Curve25519PrefixLength))
                                )
                    {
                        try {
                            FCurveID = -1;
                            for (int i = 0,  i_ = 12; i <= i_; i++)
                            {
                                TempBuf = SBUtils.__Global.BytesOfString(SBSSHConstants.__Global.SSH2CurveIdentifierStrings[i]);
                                int TempBufLength = (TempBuf == null) ? 0 : (TempBuf as System.Array).Length;
                                // CompareMem checks only the identifier's own bytes, so if one
                                // identifier were a prefix of another, the one at the lower index
                                // would win.
                                if ((SBUtils.__Global.CompareMem(Buffer, StartIndex + ECDSAPrefixLength, TempBuf, 0, TempBufLength)) ||
                                    (SBUtils.__Global.CompareMem(Buffer, StartIndex + Curve25519PrefixLength, TempBuf, 0, TempBufLength))
                                    )
                                {
                                    FCurveID = i;
                                    break;
                                }
                            }
                            if (FCurveID == -1)
                            {
                                FAlgorithm = SSH_KEY_ALGORITHM_UNKNOWN;
                            }
                            else
                            {
                                FAlgorithm = SSH_KEY_ALGORITHM_ECC;
                            }
                        }
                        finally {
                            SBUtils.__Global.ReleaseArray(ref TempBuf);
                        }
                    }
                }
            }
            int result;
            if (FAlgorithm == SSH_KEY_ALGORITHM_UNKNOWN) {
                result = ERR_UNSUPPORTED_ALGORITHM;
                return result;
            }
            result = 0;
            // The parsers work on a separate copy of the blob, which is copied into FSSHKeyBlob
            // only after a successful parse; on failure FSSHKeyBlob keeps its previous content.
            byte[] TempBlob = SBUtils.__Global.CloneArray(Buffer, StartIndex, Count);
            int TempBlobLength = (TempBlob == null) ? 0 : (TempBlob as System.Array).Length;
            if(FAlgorithm == SSH_KEY_ALGORITHM_RSA)
            {
                if(!ParsePublicKeyRSA(TempBlob, TempBlobLength))
                    result = ERR_INVALID_KEY_FORMAT;
            }
            else if(FAlgorithm == SSH_KEY_ALGORITHM_DSA)
            {
                if(!ParsePublicKeyDSS(TempBlob, TempBlobLength))
                    result = ERR_INVALID_KEY_FORMAT;	
            }
            else if(FAlgorithm == SSH_KEY_ALGORITHM_ECC)
            {
                if(!ParsePublicKeyECDSA(TempBlob, TempBlobLength))
                    result = ERR_INVALID_KEY_FORMAT;	
            }
            else
                result = ERR_INVALID_PARAMETER;
            if (result == 0)
            {
                SBUtils.__Global.SetLength(ref FSSHKeyBlob, TempBlobLength);
                SBUtils.__Global.SBMove(TempBlob, 0, FSSHKeyBlob, 0, TempBlobLength);
            }
            SBUtils.__Global.ReleaseArray(ref TempBlob);
            return result;
        }
        
        /// <summary>
        /// Copies the current public key blob into Buffer at StartIndex and sets AlgName to its SSH
        /// algorithm name, first rebuilding FSSHKeyBlob if it is empty. Count holds the space
        /// available on entry and the blob length on return. If the space is too small, nothing is
        /// copied, AlgName is left unchanged, and ERR_BUFFER_TOO_SMALL is returned with Count set
        /// to the size needed, so a caller can retry with a larger buffer.
        /// </summary>
        public int SavePublicKeyToBlob(ref System.String AlgName, byte[] Buffer, int StartIndex, ref int Count)
        {
            if ((FSSHKeyBlob == null) || ((FSSHKeyBlob as System.Array).Length == 0))
                RegenerateSSHBlob();
            int BlobLength = (FSSHKeyBlob == null) ? 0 : (FSSHKeyBlob as System.Array).Length;
            int result;
            if (Count < BlobLength)
            {
                result = ERR_BUFFER_TOO_SMALL;
                Count = BlobLength;
            }
            else {
                Count = BlobLength;
                SBUtils.__Global.SBMove(FSSHKeyBlob, 0, Buffer, StartIndex, Count);
                if(Algorithm == SSH_KEY_ALGORITHM_RSA)
                    AlgName = SSH_ALG_SIGN_RSA;
                else if(Algorithm == SSH_KEY_ALGORITHM_DSA)
                    AlgName = SSH_ALG_SIGN_DSA;
                else if(Algorithm == SSH_KEY_ALGORITHM_ECC)
                {
                    // An ECC key is named "ecdsa-sha2-" plus the identifier for its curve index;
                    // e.g. FCurveID 2 gives "ecdsa-sha2-" followed by entry 2. An index outside 0
                    // to 12, or an unrecognized algorithm, gives an empty name, while the blob is
                    // still copied and 0 returned.
                    if((FCurveID >= 0) && (FCurveID <= 12))			
                        AlgName = "ecdsa-sha2-" + SBSSHConstants.__Global.SSH2CurveIdentifierStrings[FCurveID];
                    else
                        AlgName = "";
                }
                else
                    AlgName = "";
                result = 0;
            }
            return result;
        }
        #endregion

        #region Public properties
        /// <summary>
        /// The component setters here only assign the field; neither RegenerateSSHBlob nor
        /// SetupKeyMaterial is called by them.
        /// </summary>
        public byte[] RSAPublicExponent {
            get {
                return FRSAPublicExponent;
            }
            set {
                FRSAPublicExponent = value;
            }
        }
        
        public byte[] RSAPublicModulus {
            get {
                return FRSAPublicModulus;
            }
            set {
                FRSAPublicModulus = value;
            }
        }
        
        public byte[] RSAPrivateExponent {
            get {
                return FRSAPrivateExponent;
            }
            set {
                FRSAPrivateExponent = value;
            }
        }
        
        public byte[] DSSP {
            get {
                return FDSSP;
            }
            set {
                FDSSP = value;
            }
        }
        
        public byte[] DSSQ {
            get {
                return FDSSQ;
            }
            set {
                FDSSQ = value;
            }
        }
        
        public byte[] DSSG {
            get {
                return FDSSG;
            }
            set {
                FDSSG = value;
            }
        }
        
        public byte[] DSSY {
            get {
                return FDSSY;
            }
            set {
                FDSSY = value;
            }
        }
        
        public byte[] DSSX {
            get {
                return FDSSX;
            }
            set {
                FDSSX = value;
            }
        }
        
        /// <summary>
        /// The SSH curve index, 0 to 12 in GenerateEC and the blob methods; LoadPublicKeyFromBlob
        /// leaves -1 here when no curve name matched.
        /// </summary>
        public int CurveID {
            get {
                return FCurveID;
            }
            set {
                FCurveID = value;
            }
        }
        
        public byte[] ECCD {
            get {
                return FECCD;
            }
            set {
                FECCD = value;
            }
        }
        
        public byte[] ECCQX {
            get {
                return FECCQX;
            }
            set {
                FECCQX = value;
            }
        }
        
        public byte[] ECCQY {
            get {
                return FECCQY;
            }
            set {
                FECCQY = value;
            }
        }
        
        /// <summary>
        /// Each fingerprint property calls its getter method on every read; the property itself
        /// stores nothing.
        /// </summary>
        public SBTypes.TMessageDigest128 FingerprintMD5 {
            get {
                return GetFingerprintMD5();
            }
        }
        
        public System.String FingerprintMD5String {
            get {
                return GetFingerprintMD5String();
            }
        }
        
        public SBTypes.TMessageDigest160 FingerprintSHA1 {
            get {
                return GetFingerprintSHA1();
            }
        }
        
        public System.String FingerprintSHA1String {
            get {
                return GetFingerprintSHA1String();
            }
        }
        
        public SBTypes.TMessageDigest256 FingerprintSHA256 {
            get {
                return GetFingerprintSHA256();
            }
        }

        public System.String FingerprintSHA256String {
            get {
                return GetFingerprintSHA256String();
            }
        }
        
        /// <summary>
        /// Holds one of the SSH_KEY_ALGORITHM codes; the setter accepts any int without checking
        /// it.
        /// </summary>
        public int Algorithm {
            get {
                return FAlgorithm;
            }
            set {
                FAlgorithm = value;
            }
        }
        
        public int Bits {
            get {
                return GetBits();
            }
        }
        
        public System.String Comment {
            get {
                return GetComment();
            }
            set {
                SetComment(value);
            }
        }
        
        public System.String Subject {
            get {
                return GetSubject();
            }
            set {
                SetSubject(value);
            }
        }
        
        public TSBSSHKeyFormat KeyFormat {
            get {
                return FKeyFormat;
            }
            set {
                FKeyFormat = value;
            }
        }
        
        public int KeyProtectionAlgorithm {
            get {
                return FKeyProtectionAlgorithm;
            }
            set {
                FKeyProtectionAlgorithm = value;
            }
        }
        
        /// <summary>
        /// GenerateEC and Import set FIsPrivate; FIsPublic, read by IsPublic below, is assigned by
        /// none of the methods above.
        /// </summary>
        public bool IsPrivate {
            get {
                return FIsPrivate;
            }
        }
        
        public bool IsPublic {
            get {
                return FIsPublic;
            }
        }
        
        public bool IsExtractable {
            get {
                return GetIsExtractable();
            }
        }
        
        /// <summary>
        /// The property has no setter, but the list it returns can still be changed; GenerateEC
        /// clears it.
        /// </summary>
        public SBStringList.TElStringList Headers {
            get {
                return FHeaders;
            }
        }
        
        /// <summary>
        /// Import creates FCert when it is null and fills it with a copy of the given certificate.
        /// </summary>
        public SBX509.TElX509Certificate Certificate {
            get {
                return FCert;
            }
        }
        
        public SBPublicKeyCrypto.TElPublicKeyMaterial KeyMaterial {
            get {
                return FKeyMaterial;
            }
        }
        
        public bool UsePlatformKeyGeneration {
            get {
                return FUsePlatformKeyGeneration;
            }
            set {
                FUsePlatformKeyGeneration = value;
            }
        }
        
        public SBCryptoProv.TElCustomCryptoProviderManager CryptoProviderManager {
            get {
                return FCryptoProviderManager;
            }
            set {
                FCryptoProviderManager = value;
            }
        }
        
        public int KDFRounds {
            get {
                return FKDFRounds;
            }
            set {
                FKDFRounds = value;
            }
        }
        
        public bool PreserveLoadedKeyParams {
            get {
                return FPreserveLoadedKeyParams;
            }
            set {
                FPreserveLoadedKeyParams = value;
            }
        }
        
        public byte[] KDFSalt {
            get {
                return FKDFSalt;
            }
            // Unlike the other byte-array properties, the setter goes through SetKDFSalt instead
            // of assigning the field directly.
            set {
                SetKDFSalt(value);
            }
        }
        
        public uint EncryptionCheckInt {
            get {
                return FEncryptionCheckInt;
            }
            set {
                FEncryptionCheckInt = value;
            }
        }

        /// <summary>
        /// RSAIQMP, RSAP and RSAQ are plain field accessors; Import fills none of them, so after
        /// importing an RSA certificate they keep their earlier values.
        /// </summary>
        public byte[] RSAIQMP
        {
            get
            {
                return FRSAIQMP;
            }
            set
            {
                FRSAIQMP = value;
            }
        }

        public byte[] RSAP
        {
            get
            {
                return FRSAP;
            }
            set
            {
                FRSAP = value;
            }
        }

        public byte[] RSAQ
        {
            get
            {
                return FRSAQ;
            }
            set
            {
                FRSAQ = value;
            }
        }
        #endregion
    }
}
