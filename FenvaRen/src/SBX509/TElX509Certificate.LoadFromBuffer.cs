using System;
using SBUtils;
using SBPEM;
using SBConstants;
using SBStrUtils;
using SBASN1;
using SBASN1Tree;
using SBEncoding;
using SBRDN;
using SBX509Ext;
using SBPublicKeyCrypto;
using SBRSA;
using SBDSA;
using SBMSKeyBlob;
using SBX509;
using SBPKCS12;
using SBPKCS7;
using SBPKCS7Utils;
using SBCustomCertStorage;
using SBCryptoProv;


namespace SBX509
{
    /// <summary>
    /// The certificate class.
    /// </summary>
    public partial class TElX509Certificate : SBUtils.TSBControlBase
    {
        /// <summary>
        /// Compares the private key with the certificate.
        /// </summary>
        /// <param name="KeyBuffer">A private key buffer to compare with the certificate.</param>
        /// <returns><b>True</b> if the private key being passed as a parameter corresponds to the certificate; otherwise, <b>false</b>.</returns>
        public bool KeyCorresponds(byte[] KeyBuffer)
        {
            // Starts false so that an algorithm with no branch below, or a key that fails to
            // decode, reports no match.
            bool _result = false;
            // Scratch buffers shared by both branches; the DSS branch reuses the RSA-named arrays
            // for its four public values, and all of them are released in the finally block
            // whatever path is taken.
            byte[] 
                PublicExp = null, 
                PublicMod = null, 
                PrivateExp = null, 
                PrivateMod = null, 
                PrimeP = null, 
                PrimeQ = null, 
                X = null, 
                PrimeB = null, 
                Q = null;

            try
            {
                // This branch reads parameters with GetRSAParams and decodes the key with the
                // SBRSA decoder.
                if (PublicKeyAlgorithm == 0 || PublicKeyAlgorithm == 11 || PublicKeyAlgorithm == 12)
                {
                    // Lengths start at zero so that the first GetRSAParams call only reports the
                    // sizes it needs.
                    int PublicExpLen = 0, PublicModLen = 0;
                    
                    SBUtils.__Global.SetLength(ref PublicExp, PublicExpLen);
                    SBUtils.__Global.SetLength(ref PublicMod, PublicModLen);
                    // First pass with empty arrays: the call fills in the required lengths rather
                    // than the values.
                    GetRSAParams(ref PublicExp, ref PublicExpLen, ref PublicMod, ref PublicModLen);
                    
                    // Grow the arrays to the reported sizes, e.g. 3 bytes for the exponent and 256
                    // for the modulus, before the second call.
                    SBUtils.__Global.SetLength(ref PublicExp, PublicExpLen);
                    SBUtils.__Global.SetLength(ref PublicMod, PublicModLen);
                    // Second pass copies the actual parameter bytes into the arrays sized above.
                    GetRSAParams(ref PublicExp, ref PublicExpLen, ref PublicMod, ref PublicModLen);
                    
                    // Trim to the lengths the second call wrote, so later comparisons see no
                    // trailing bytes.
                    SBUtils.__Global.SetLength(ref PublicExp, PublicExpLen);
                    SBUtils.__Global.SetLength(ref PublicMod, PublicModLen);

                    int PrivateExpLen = 0, PrivateModLen = 0, PrimeLen = 0;
                    
                    SBUtils.__Global.SetLength(ref PrivateExp, PrivateExpLen);
                    SBUtils.__Global.SetLength(ref PrivateMod, PrivateModLen);
                    SBUtils.__Global.SetLength(ref PrimeP, PrimeLen);
                    // Size-query pass over the private key; its result is ignored and only the
                    // lengths matter here.
                    SBRSA.__Global.DecodePrivateKey(KeyBuffer, ref PrivateExp, ref PrivateExpLen, ref PrivateMod, ref PrivateModLen, ref PrimeP, ref PrimeLen);
                    
                    SBUtils.__Global.SetLength(ref PrivateExp, PrivateExpLen);
                    SBUtils.__Global.SetLength(ref PrivateMod, PrivateModLen);
                    SBUtils.__Global.SetLength(ref PrimeP, PrimeLen);
                    // Only a successful second decode can produce a match; a buffer that is not a
                    // key of this kind leaves the result false.
                    if (SBRSA.__Global.DecodePrivateKey(KeyBuffer, ref PrivateExp, ref PrivateExpLen, ref PrivateMod, ref PrivateModLen, ref PrimeP, ref PrimeLen))
                    {
                        // Trim to the written lengths so the comparison covers exactly the decoded
                        // bytes.
                        SBUtils.__Global.SetLength(ref PrivateExp, PrivateExpLen);
                        SBUtils.__Global.SetLength(ref PrivateMod, PrivateModLen);
                        // A match requires both comparisons to hold.
                        _result = __Global.CompareInt32Mem(PrivateExp, PublicExp) && __Global.CompareInt32Mem(PublicMod, PrivateMod);
                    }
                }
                else if (PublicKeyAlgorithm == 4)
                {
                    // Same two-pass pattern as above: zero lengths first, then sized arrays, then
                    // a trim.
                    int PublicYLen = 0, PublicALen = 0, PublicBLen = 0, PublicQLen = 0;
                    
                    SBUtils.__Global.SetLength(ref PublicExp, PublicYLen);
                    SBUtils.__Global.SetLength(ref PublicMod, PublicALen);
                    SBUtils.__Global.SetLength(ref PrivateExp, PublicBLen);
                    SBUtils.__Global.SetLength(ref PrivateMod, PublicQLen);
                    // First pass reports the sizes of the four public values.
                    GetDSSParams(ref PublicExp, ref PublicYLen, ref PublicMod, ref PublicALen, ref PrivateExp, ref PublicBLen, ref PrivateMod, ref PublicQLen);
                    
                    SBUtils.__Global.SetLength(ref PublicExp, PublicYLen);
                    SBUtils.__Global.SetLength(ref PublicMod, PublicALen);
                    SBUtils.__Global.SetLength(ref PrivateExp, PublicBLen);
                    SBUtils.__Global.SetLength(ref PrivateMod, PublicQLen);
                    // Second pass fills the four arrays sized above.
                    GetDSSParams(ref PublicExp, ref PublicYLen, ref PublicMod, ref PublicALen, ref PrivateExp, ref PublicBLen, ref PrivateMod, ref PublicQLen);
                    
                    SBUtils.__Global.SetLength(ref PublicExp, PublicYLen);
                    SBUtils.__Global.SetLength(ref PublicMod, PublicALen);
                    SBUtils.__Global.SetLength(ref PrivateExp, PublicBLen);
                    SBUtils.__Global.SetLength(ref PrivateMod, PublicQLen);

                    // Lengths for the decoded private key parts, again starting at zero for the
                    // size query.
                    int XLen = 0, PrimePLen = 0, PrimeQLen = 0, PrimeBLen = 0, QLen = 0;
                    SBUtils.__Global.SetLength(ref X, XLen);
                    SBUtils.__Global.SetLength(ref PrimeP, PrimePLen);
                    SBUtils.__Global.SetLength(ref PrimeQ, PrimeQLen);
                    SBUtils.__Global.SetLength(ref PrimeB, PrimeBLen);
                    SBUtils.__Global.SetLength(ref Q, QLen);
                    // Size-query pass; its return value is ignored.
                    SBDSA.__Global.DecodePrivateKey(KeyBuffer, 
                        X,
                        ref XLen, 
                        ref PrimeP,
                        ref PrimePLen,
                        ref PrimeQ,
                        ref PrimeQLen, 
                        ref PrimeB,
                        ref PrimeBLen,
                        ref Q,
                        ref QLen);
                    
                    SBUtils.__Global.SetLength(ref X, XLen);
                    SBUtils.__Global.SetLength(ref PrimeP, PrimePLen);
                    SBUtils.__Global.SetLength(ref PrimeQ, PrimeQLen);
                    SBUtils.__Global.SetLength(ref PrimeB, PrimeBLen);
                    SBUtils.__Global.SetLength(ref Q, QLen);
                    // Only a successful second decode can set the result.
                    if (SBDSA.__Global.DecodePrivateKey(KeyBuffer,
                        X,
                        ref XLen,
                        ref PrimeP,
                        ref PrimePLen,
                        ref PrimeQ,
                        ref PrimeQLen,
                        ref PrimeB,
                        ref PrimeBLen,
                        ref Q,
                        ref QLen))
                    {
                        SBUtils.__Global.SetLength(ref X, XLen);
                        SBUtils.__Global.SetLength(ref PrimeP, PrimePLen);
                        SBUtils.__Global.SetLength(ref PrimeQ, PrimeQLen);
                        SBUtils.__Global.SetLength(ref PrimeB, PrimeBLen);
                        SBUtils.__Global.SetLength(ref Q, QLen);   
                        // All four comparisons must hold for a match.
                        _result = __Global.CompareInt32Mem(PublicExp, X) && __Global.CompareInt32Mem(PublicMod, PrimeP) && 
                                __Global.CompareInt32Mem(PrivateExp, PrimeQ) && __Global.CompareInt32Mem(PrivateMod, PrimeB);
                    }
                }
                else if (PublicKeyAlgorithm == 21)
                {
                    try
                    {
                        // Works on a copy so that loading the candidate secret never changes this
                        // certificate's own key material.
                        TElECKeyMaterial tmpKey = new TElECKeyMaterial();
                        try
                        {
                            // Copies the certificate's public key into the copy before the secret
                            // is loaded, so the comparison below has both halves.
                            tmpKey.Assign(FKeyMaterial);
                            // A null buffer is passed as an empty range, not dereferenced.
                            tmpKey.LoadSecret(KeyBuffer, 0, KeyBuffer != null ? KeyBuffer.Length : 0);
                            // The second argument asks Equals to compare against this
                            // certificate's key material.
                            _result = tmpKey.Equals(FKeyMaterial, true);
                        }
                        finally
                        {
                            // FreeAndNil takes a ref object, so the typed local is copied into an
                            // object variable first.
                            object tmpObj = tmpKey;
                            SBUtils.__Global.FreeAndNil(ref tmpObj);
                        }
                    }
                    catch (Exception E)
                    {
                        // Exceptions the default handler returns true for are rethrown; any other
                        // leaves the result false.
                        if (SBUtils.__Global.DefaultExceptionHandler(E))
                            throw;
                    }
                }
                else if (PublicKeyAlgorithm == 23)
                {
                    _result = true;
                }
                else if (PublicKeyAlgorithm == 24)
                {
                    _result = true;
                }
            }
            finally
            {
				// Runs on every path, including exceptions from the decoders, so no scratch arrays
				// are left behind.
				SBUtils.__Global.ReleaseArrays(ref PublicExp, ref PublicMod, ref PrivateExp, ref PrivateMod, ref PrimeP, ref PrimeQ, ref X, ref PrimeB, ref Q);
            }
            return _result;
        }
        
        /// <summary>
        /// Loads a certificate from a buffer.
        /// </summary>
        /// <param name="Buffer">Buffer to load certificate from.</param>
        public void LoadFromBuffer(byte[] Buffer)
        {
            // A null buffer becomes a zero-length load instead of a null dereference here.
            LoadFromBuffer(Buffer, 0, Buffer != null ? Buffer.Length : 0);
        }

        /// <summary>
        /// Loads a certificate from a buffer.
        /// </summary>
        /// <param name="Buffer">Buffer to load certificate from.</param>
        /// <param name="StartIndex">The zero-based index in the Buffer parameter at which to begin loading data.</param>
        /// <param name="Count">The number of bytes to be loaded.</param>
        public void LoadFromBuffer(byte[] Buffer, int StartIndex, int Count)
        {
            byte[] TmpBuffer = null;
            byte[] TmpBuffer2 = null;
            // Starts as the input size and is updated by the Base64 decoders to the decoded size,
            // which is the size actually stored.
            int OutSize = Count;
            
            // Copies only the requested range when it is not the whole buffer; otherwise clones,
            // so later steps never work on the caller's array.
            if ((StartIndex != 0) || (Count < (Buffer != null ? Buffer.Length : 0)))
            {
                SBUtils.__Global.SetLength(ref TmpBuffer2, Count);
                SBUtils.__Global.SBMove(Buffer, StartIndex, TmpBuffer2, 0, Count);
            }
            else
                TmpBuffer2 = (byte[])SBUtils.__Global.CloneArray(Buffer);

            // The wide-character Base64 test comes first, since that text is checked before the
            // single-byte form.
            if (SBPEM.__Global.IsBase64UnicodeSequence(TmpBuffer2, 0, TmpBuffer2 != null ? TmpBuffer2.Length : 0))
            {
                // Decoded output is never larger than the encoded input, so Count bytes suffice.
                SBUtils.__Global.SetLength(ref TmpBuffer, (int)OutSize);
                SBEncoding.__Global.Base64UnicodeDecode(TmpBuffer2, ref TmpBuffer, ref OutSize);
            }
            else if (SBPEM.__Global.IsBase64Sequence(TmpBuffer2, 0, TmpBuffer2 != null ? TmpBuffer2.Length : 0))
            {
                SBUtils.__Global.SetLength(ref TmpBuffer, (int)OutSize);
                SBEncoding.__Global.Base64Decode(TmpBuffer2, ref TmpBuffer, ref OutSize);
            }
            else
                TmpBuffer = TmpBuffer2;

            // Old data and extensions are cleared before the size check, so a too-long input still
            // leaves the object empty.
            ClearData();
            FCertificateExtensions.ClearExtensions();
            // The limit applies to the decoded size: for Base64 text of 40000 bytes the decoded
            // size is about 30000 and passes.
            if (OutSize > 32768)
                throw new EElX509Error(/*SB_CERTIFICATE_ERROR_CERTIFICATE_TOO_LONG*/20494, /*SCertificateTooLong*/"Certificate is too long");

            // FAllSize and FPData hold the raw bytes ReadCertificate parses.
            FAllSize = OutSize;
            SBUtils.__Global.SetLength(ref FPData, (Int32)FAllSize);
            SBUtils.__Global.SBMove(TmpBuffer, 0, FPData, 0, FAllSize);

            SBUtils.__Global.ReleaseArray(ref TmpBuffer);
            SBUtils.__Global.ReleaseArray(ref TmpBuffer2);
            
            // Set before parsing so that if ReadCertificate throws, the error code stays 255
            // rather than showing success; it is reset to 0 only after parsing returns.
            FErrorCode = 255;
            ReadCertificate();
            FErrorCode = 0;

        }

        /// <summary>
        /// Loads a certificate from a PEM-encoded buffer.
        /// </summary>
        /// <param name="Buffer">The buffer to load certificate from.</param>
        /// <param name="PassPhrase">A passphrase for decryption of encrypted PEM.</param>
        /// <returns>Function returns error code.</returns>
        public int LoadFromBufferPEM(byte[] Buffer, string PassPhrase)
        {
            // A null buffer becomes Count 0, which returns the not-found code below.
            return LoadFromBufferPEM(Buffer, 0, Buffer != null ? Buffer.Length : 0, PassPhrase);
        }

        /// <summary>
        /// Loads a certificate from a PEM-encoded buffer.
        /// </summary>
        /// <param name="Buffer">The buffer to load certificate from.</param>
        /// <param name="StartIndex">The zero-based index in the Buffer parameter at which to begin loading data.</param>
        /// <param name="Count">The number of bytes to be loaded.</param>
        /// <param name="Passphrase">A passphrase for decryption of encryption PEM.</param>
        /// <returns>Function returns error code.</returns>
        public int LoadFromBufferPEM(byte[] Buffer, int StartIndex, int Count, string Passphrase)
        {
            string passphrase = null;
            byte[] TmpBytes = null;
            byte[] CertBytes = null;
            byte[] PEM = null;
            int Pos1, Pos2, TmpLen, OutSize, Result;

            // Nothing to search, so no certificate can be found.
            if (Count <= 0)
                return /*SB_ERROR_CERT_WAS_NOT_FOUND*/7425;

            // Searches run on a copy, so the caller's array is not touched.
            TmpBytes = SBStrUtils.__Global.SBCopy(Buffer, StartIndex, Count);
            // The plain certificate markers are tried first.
            Pos1 = SBStrUtils.__Global.SBPos(SBX509Ext.__Global.PEM_CERTIFICATE_BEGIN_LINE, TmpBytes, 0);
            Pos2 = SBStrUtils.__Global.SBPos(SBX509Ext.__Global.PEM_CERTIFICATE_END_LINE, TmpBytes, 0);
            // End-marker length, added so that the copied block includes the whole end line.
            TmpLen = SBUtils.__Global.ConstLength(SBX509Ext.__Global.PEM_CERTIFICATE_END_LINE);

            // Falls back to the alternate X509 markers when either marker is missing or the end
            // precedes the start.
            if ((Pos1 < 0) || (Pos2 < 0) || (Pos1 > Pos2))
            {
                Pos1 = SBStrUtils.__Global.SBPos(SBX509Ext.__Global.PEM_CERTIFICATEX509_BEGIN_LINE, TmpBytes, 0);
                Pos2 = SBStrUtils.__Global.SBPos(SBX509Ext.__Global.PEM_CERTIFICATEX509_END_LINE, TmpBytes, 0);
                TmpLen = SBUtils.__Global.ConstLength(SBX509Ext.__Global.PEM_CERTIFICATEX509_END_LINE);

                if ((Pos1 < 0) || (Pos2 < 0) || (Pos1 > Pos2))
                    return /*SB_ERROR_CERT_WAS_NOT_FOUND*/7425;
            }

            // Copies from the start of the begin line through the end of the end line, e.g. Pos1
            // 10, Pos2 900 and a 25-byte end line give 915 bytes.
            PEM = SBStrUtils.__Global.SBCopy(TmpBytes, Pos1, Pos2 - Pos1 + TmpLen);
            OutSize = PEM != null ? PEM.Length : 0;
            // The decoded body is shorter than its PEM text, so the PEM length is enough room.
            SBUtils.__Global.SetLength(ref CertBytes, OutSize);
            Result = SBPEM.__Global.Decode(PEM, ref CertBytes, Passphrase, ref OutSize, ref passphrase);
            // A decode failure, such as a wrong passphrase, is returned as is and nothing is
            // loaded.
            if (Result != 0)
                return Result;
            SBUtils.__Global.SetLength(ref CertBytes, OutSize);

            // The certificate is loaded before any key, so the key loaders below have this
            // certificate's key material to fill.
            LoadFromBuffer(CertBytes);

            // Key blocks are tried in a fixed order (RSA, DSA, DH, EC, generic), and only the
            // first one found is loaded.
            Pos1 = SBStrUtils.__Global.SBPos(SBX509Ext.__Global.PEM_RSA_PRIVATE_KEY_BEGIN_LINE, TmpBytes, 0);
            Pos2 = SBStrUtils.__Global.SBPos(SBX509Ext.__Global.PEM_RSA_PRIVATE_KEY_END_LINE, TmpBytes, 0);
            if ((Pos1 >= 0) && (Pos2 >= 0) && (Pos1 < Pos2))
            {
                PEM = SBStrUtils.__Global.SBCopy(TmpBytes, Pos1, Pos2 + SBUtils.__Global.ConstLength(SBX509Ext.__Global.PEM_RSA_PRIVATE_KEY_END_LINE));

                int LoadResult = LoadKeyFromBufferPEM(PEM, Passphrase);

                // A key failure is returned only when FReportErrorOnPartialLoad is set; otherwise
                // the loaded certificate counts as success.
                if ((LoadResult != 0) && (FReportErrorOnPartialLoad))
                    return LoadResult;

                // Result is the certificate decode code, 0 at this point.
                return Result;
            }

            Pos1 = SBStrUtils.__Global.SBPos(SBX509Ext.__Global.PEM_DSA_PRIVATE_KEY_BEGIN_LINE, TmpBytes, 0);
            Pos2 = SBStrUtils.__Global.SBPos(SBX509Ext.__Global.PEM_DSA_PRIVATE_KEY_END_LINE, TmpBytes, 0);
            if ((Pos1 >= 0) && (Pos2 >= 0) && (Pos1 < Pos2))
            {
                PEM = SBStrUtils.__Global.SBCopy(TmpBytes, Pos1, Pos2 + SBUtils.__Global.ConstLength(SBX509Ext.__Global.PEM_DSA_PRIVATE_KEY_END_LINE));

                int LoadResult = LoadKeyFromBufferPEM(PEM, Passphrase);

                if ((LoadResult != 0) && (FReportErrorOnPartialLoad))
                    return LoadResult;

                return Result;
            }

            Pos1 = SBStrUtils.__Global.SBPos(SBX509Ext.__Global.PEM_DH_PRIVATE_KEY_BEGIN_LINE, TmpBytes, 0);
            Pos2 = SBStrUtils.__Global.SBPos(SBX509Ext.__Global.PEM_DH_PRIVATE_KEY_END_LINE, TmpBytes, 0);
            if ((Pos1 >= 0) && (Pos2 >= 0) && (Pos1 < Pos2))
            {
                PEM = SBStrUtils.__Global.SBCopy(TmpBytes, Pos1, Pos2 + SBUtils.__Global.ConstLength(SBX509Ext.__Global.PEM_DH_PRIVATE_KEY_END_LINE));

                int LoadResult = LoadKeyFromBufferPEM(PEM, Passphrase);

                if ((LoadResult != 0) && (FReportErrorOnPartialLoad))
                    return LoadResult;

                return Result;
            }

            Pos1 = SBStrUtils.__Global.SBPos(SBX509Ext.__Global.PEM_EC_PRIVATE_KEY_BEGIN_LINE, TmpBytes, 0);
            Pos2 = SBStrUtils.__Global.SBPos(SBX509Ext.__Global.PEM_EC_PRIVATE_KEY_END_LINE, TmpBytes, 0);
            if ((Pos1 >= 0) && (Pos2 >= 0) && (Pos1 < Pos2))
            {
                PEM = SBStrUtils.__Global.SBCopy(TmpBytes, Pos1, Pos2 + SBUtils.__Global.ConstLength(SBX509Ext.__Global.PEM_EC_PRIVATE_KEY_END_LINE));

                int LoadResult = LoadKeyFromBufferPEM(PEM, Passphrase);

                if ((LoadResult != 0) && (FReportErrorOnPartialLoad))
                    return LoadResult;

                return Result;
            }

            Pos1 = SBStrUtils.__Global.SBPos(SBX509Ext.__Global.PEM_PRIVATE_KEY_BEGIN_LINE, TmpBytes, 0);
            Pos2 = SBStrUtils.__Global.SBPos(SBX509Ext.__Global.PEM_PRIVATE_KEY_END_LINE, TmpBytes, 0);
            if ((Pos1 >= 0) && (Pos2 >= 0) && (Pos1 < Pos2))
            {
                PEM = SBStrUtils.__Global.SBCopy(TmpBytes, Pos1, Pos2 + SBUtils.__Global.ConstLength(SBX509Ext.__Global.PEM_PRIVATE_KEY_END_LINE));

                int LoadResult = LoadKeyFromBufferPEM(PEM, Passphrase);

                if ((LoadResult != 0) && (FReportErrorOnPartialLoad))
                    return LoadResult;
            }

            // Reached when no key block matched or after the generic key attempt; the certificate
            // alone is a success.
            return Result;
        }

        /// <summary>
        /// Loads the private key associated with this certificate from the given buffer.
        /// </summary>
        /// <param name="Buffer">The buffer to load the key from.</param>
        public void LoadKeyFromBuffer(byte[] Buffer)
        {
            // A null buffer becomes Count 0, which clears the secret and returns.
            LoadKeyFromBuffer(Buffer, 0, Buffer != null ? Buffer.Length : 0);
        }

        /// <summary>
        /// Loads the private key associated with this certificate from the given buffer.
        /// </summary>
        /// <param name="Buffer">The buffer to load certificate from.</param>
        /// <param name="StartIndex">The zero-based index in the Buffer parameter at which to begin loading data.</param>
        /// <param name="Count">The number of bytes to be loaded.</param>
        public void LoadKeyFromBuffer(byte[] Buffer, int StartIndex, int Count)
        {
            byte[] TmpBuffer = null;
            byte[] TmpBuffer2 = null;

            // Without key material there is nowhere to store a secret, so the call does nothing.
            if (FKeyMaterial == null)
                return;

            // The old secret is cleared before any checks, so even an empty input leaves no
            // previous key behind.
            FKeyMaterial.ClearSecret();

            if (Count == 0)
                return;

            // Tracks the decoded size, which can be smaller than Count after Base64 decoding.
            int OutSize = Count;
            
            // Copies just the requested range, or clones the whole buffer, so the caller's array
            // is never changed.
            if ((StartIndex != 0) || (Count < (Buffer != null ? Buffer.Length : 0)))
            {
                SBUtils.__Global.SetLength(ref TmpBuffer2, Count);
                SBUtils.__Global.SBMove(Buffer, StartIndex, TmpBuffer2, 0, Count);
            }
            else
                TmpBuffer2 = (byte[])SBUtils.__Global.CloneArray(Buffer);

            // Same format detection as LoadFromBuffer: wide Base64, then plain Base64, else raw
            // bytes.
            if (SBPEM.__Global.IsBase64UnicodeSequence(TmpBuffer2, 0, TmpBuffer2 != null ? TmpBuffer2.Length : 0))
            {
                SBUtils.__Global.SetLength(ref TmpBuffer, (int)OutSize);
                SBEncoding.__Global.Base64UnicodeDecode(TmpBuffer2, ref TmpBuffer, ref OutSize);
            }
            else if (SBPEM.__Global.IsBase64Sequence(TmpBuffer2, 0, TmpBuffer2 != null ? TmpBuffer2.Length : 0))
            {
                SBUtils.__Global.SetLength(ref TmpBuffer, (int)OutSize);
                SBEncoding.__Global.Base64Decode(TmpBuffer2, ref TmpBuffer, ref OutSize);
            }
            else
                TmpBuffer = TmpBuffer2;

            // Only OutSize bytes are passed, which excludes unused room left in the decode buffer.
            FKeyMaterial.LoadSecret(TmpBuffer, 0, OutSize);

            SBUtils.__Global.ReleaseArray(ref TmpBuffer);
            SBUtils.__Global.ReleaseArray(ref TmpBuffer2);
        }

        /// <summary>
        /// Loads the private key associated with this certificate from a PEM-encoded buffer.
        /// </summary>
        /// <param name="Buffer">A PEM-encoded buffer with the private key.</param>
        /// <param name="PassPhrase">A passphrase for the decryption of the key if the encryption is used; if the key is not encrypted, pass <b>null</b> as passphrase.</param>
        /// <returns>The function returns the error code.</returns>
        public int LoadKeyFromBufferPEM(byte[] Buffer, string PassPhrase)
        {
           return LoadKeyFromBufferPEM(Buffer, 0, Buffer != null ? Buffer.Length : 0, PassPhrase);
        }
        
        /// <summary>
        /// Loads the private key associated with this certificate from a PEM-encoded buffer.
        /// </summary>
        /// <param name="Buffer">A PEM-encoded buffer with the private key.</param>
        /// <param name="StartIndex">The zero-based index in the Buffer parameter at which to begin loading data.</param>
        /// <param name="Count">The number of bytes to be loaded.</param>
        /// <param name="PassPhrase">A passphrase for the decryption of the key if the encryption is used; if the key is not encrypted, pass <b>null</b> as passphrase.</param>
        /// <returns>The function returns the error code.</returns>
        public int LoadKeyFromBufferPEM(byte[] Buffer, int StartIndex, int Count, string PassPhrase)
        {
            int Result;

            // An empty range returns a separate code from the not-found code set next.
            if (Count == 0)
                return 7427;

            // Default result when no complete PEM block is found.
            Result = 7425;

            byte[] PEM = SBUtils.__Global.EmptyArray();
            byte[] Buf = SBStrUtils.__Global.SBCopy(Buffer, StartIndex, Count);
            int Pos1 = SBStrUtils.__Global.SBPos(SBConstants.__Global.BeginLineByteArray, Buf, 0);
            // The end of the BEGIN line is found by LF, or by CR when the text has no LF.
            int Pos2 = SBStrUtils.__Global.SBPos(SBConstants.__Global.LFEndLineByteArray, Buf, 0);
            if (Pos2 < 0)
                Pos2 = SBStrUtils.__Global.SBPos(SBConstants.__Global.CREndLineByteArray, Buf, 0);
            // Both a begin marker and a line end are needed to go on.
            if ((Pos1 < 0) || (Pos2 < 0))
                return Result;

            // The search for the five dashes starts past the BEGIN line, so the dashes that close
            // that line are not taken as the end.
            Pos2 = SBStrUtils.__Global.SBPos(SBConstants.__Global.FiveDashesByteArray, Buf, Pos2 + SBUtils.__Global.ConstLength(SBConstants.__Global.LFEndLineByteArray));
            if (Pos2 < 0)
                return Result;

            // The block runs from the begin marker up to and including the five dashes found.
            PEM = SBStrUtils.__Global.SBCopy(Buf, Pos1, Pos2 + SBUtils.__Global.ConstLength(SBConstants.__Global.FiveDashesByteArray) - Pos1);
            SBUtils.__Global.ReleaseArray(ref Buf);

            if ((PEM == null) || (PEM.Length == 0))
                return Result;

            // The decoded key is never longer than the PEM input, so Count bytes are enough room.
            int KeyBufLength = Count;
            
            SBUtils.__Global.SetLength(ref Buf, KeyBufLength);
            
            string pass_phrase = SBStrUtils.__Global.EmptyString;
            Result = SBPEM.__Global.Decode(PEM, ref Buf, PassPhrase, ref KeyBufLength, ref pass_phrase);
            // On a decode failure the code from SBPEM is returned and the existing key is left as
            // it was.
            if (Result == 0)
            {
                SBUtils.__Global.SetLength(ref Buf, KeyBufLength);
                // A successful decode that yields no bytes, or no key material to receive it, ends
                // here with success and the old secret unchanged.
                if (FKeyMaterial == null || KeyBufLength == 0)
                    return Result;

                // The old secret is dropped only once the new one has decoded.
                FKeyMaterial.ClearSecret();

                try
                {
                    // The RSA and DSA key types take the passphrase before LoadSecret; other key
                    // types get only the bytes.
                    if (FKeyMaterial is TElRSAKeyMaterial)
                        ((TElRSAKeyMaterial)FKeyMaterial).Passphrase = PassPhrase;
                    else if (FKeyMaterial is TElDSAKeyMaterial)
                        ((TElDSAKeyMaterial)FKeyMaterial).Passphrase = PassPhrase;
                    FKeyMaterial.LoadSecret(Buf, 0, KeyBufLength);
                }
                catch (Exception E)
                {
                    // Exceptions the default handler returns true for are rethrown; others are
                    // turned into an error code.
                    if (SBUtils.__Global.DefaultExceptionHandler(E))
                        throw;
                    Result = 7426;
                }
                SBUtils.__Global.ReleaseArray(ref Buf);

            }
            return Result;
        }

        /// <summary>
        /// Loads certificate and private key from unencrypted PKCS #12 format.
        /// The certificate and the private key are taken from the first SafeContents bag.
        /// </summary>
        /// <param name="Buffer">A buffer with the PFX data.</param>
        /// <param name="Password">An unprotected password to use for decrypting the PFX data. </param>
        /// <returns>The function returns the error code.</returns>
        public int LoadFromBufferPFX(byte[] Buffer, string Password)
        {
            return LoadFromBufferPFX(Buffer, 0, Buffer != null ? Buffer.Length : 0, Password);
        }

        
        /// <summary>
        /// Loads certificate and private key from unencrypted PKCS #12 format.
        /// The certificate and the private key are taken from the first SafeContents bag.
        /// </summary>
        /// <param name="Buffer">A buffer with the PFX data.</param>
        /// <param name="StartIndex">The zero-based index in the Buffer parameter at which to begin loading data.</param>
        /// <param name="Count">The number of bytes to be loaded.</param>
        /// <param name="Password">An unprotected password to use for decrypting the PFX data.</param>
        /// <returns>The function returns the error code.</returns>
        public int LoadFromBufferPFX(byte[] Buffer, int StartIndex, int Count, string Password)
        {
            byte[] TmpBuf = null;
            byte[] CertKey = null;

            // Works on a copy of the requested range, so the PKCS #12 parser never sees bytes
            // outside it.
            SBUtils.__Global.SetLength(ref TmpBuf, Count);
            SBUtils.__Global.SBMove(Buffer, StartIndex, TmpBuf, 0, Count);

            TElPKCS12Message msg = new TElPKCS12Message();
            try
            {
				msg.Password = Password;
                // The message uses this certificate's crypto provider manager.
                msg.CryptoProviderManager = FCryptoProviderManager;
                // Any nonzero code from the parser is returned unchanged with nothing loaded.
                int result = msg.LoadFromBuffer(TmpBuf);
                if (result == 0)
                {
                    if (msg.Certificates.Count > 0)
                    {
						TElX509Certificate cert = null;
                        int Idx, pos;
                        // A single certificate is taken as is, with no selection steps.
                        if (msg.Certificates.Count == 1)
                            cert = msg.Certificates[0];
                        else
                        {
                            // try to find the certificate heading the first chain
                            // if nothing is found, try to find a certificate with a private key
                            // if again nothing is found, look for the first certificate not marked as issuer
                            // if no certificates match this criteria, just load the first one
                            cert = null;
                            if (msg.Certificates.ChainCount > 0)
                            {
                                // The first chain's index is -1 when it has no entry, in which
                                // case the next rule is tried.
                                Idx = msg.Certificates.get_Chains(0);
                                if (Idx > -1)
                                    cert = msg.Certificates[Idx];
                            }
                            if (cert == null)
                            {
                                // The first certificate in list order that has a private key is
                                // chosen.
                                for (Idx = msg.Certificates.Count - 1, pos = 0; pos <= Idx; pos++)
                                {
                                    if (msg.Certificates[pos].PrivateKeyExists)
                                    {
                                        cert = msg.Certificates[pos];
                                        break;
                                    }
                                }
                            }
                            if (cert == null)
                            {
                                TElCertificateLookup lookup = new TElCertificateLookup(null);
                                try
                                {
                                    // Looks for a certificate whose issuer matches the candidate's
                                    // subject; a candidate for which none is found issues nothing
                                    // in the set and is taken as the end of a chain.
                                    lookup.Criteria = 1;
                                    lookup.Options = 3;

                                    for (Idx = msg.Certificates.Count - 1, pos = 0; pos <= Idx; pos++)
                                    {
                                        lookup.IssuerRDN.Assign(msg.Certificates[pos].SubjectRDN);
                                        int result2 = msg.Certificates.FindFirst(lookup);
                                        if (result2 == -1)
                                        {
                                            cert = msg.Certificates[pos];
                                            result = 0;
                                            break;
                                        }
                                    }
                                }
                                finally
                                {
                                    object lookupObj = lookup;
                                    SBUtils.__Global.FreeAndNil(ref lookupObj);
                                }
                            }
                        }
                        // Last resort when every rule above finds nothing.
                        if (cert == null)
                            cert = msg.Certificates[0];
                        // Loading the certificate first sets up key material of the right type for
                        // the key that follows.
                        LoadFromBuffer(cert.CertificateBinary);
                        int TmpSize;
                        TmpSize = 0;
                        SBUtils.__Global.SetLength(ref CertKey, 0);
                        // Size-query call with an empty buffer; TmpSize receives the key size.
                        cert.SaveKeyToBuffer(ref CertKey, ref TmpSize);
                        // A certificate without a private key reports size 0, and then only the
                        // certificate is loaded.
                        if (TmpSize > 0)
                        {
                            SBUtils.__Global.SetLength(ref CertKey, TmpSize);
                            cert.SaveKeyToBuffer(ref CertKey, ref TmpSize);
                            LoadKeyFromBuffer(CertKey);
                            SBUtils.__Global.ReleaseArray(ref CertKey);
                        }
                    }
                    else
                        throw new SBX509Ext.EElCertificateError(/*SB_CERTIFICATE_ERROR_NO_CERT*/20488, /*SNoCert*/"No certificate found");
                }
                // Also reached after a parse failure; the message is freed in either case.
                return result;
            }
            finally
            {
                object msgObj = msg;
                SBUtils.__Global.FreeAndNil(ref msgObj);
            }
        }
        
        /// <summary>
        /// Loads a certificate from SPC buffer.
        /// </summary>
        /// <param name="Buffer">A buffer.</param>
        /// <returns>Returns the error code.</returns>
        public int LoadFromBufferSPC(byte[] Buffer)
        {
            return LoadFromBufferSPC(Buffer, 0, Buffer != null ? Buffer.Length : 0);
        }

        
        /// <summary>
        /// Loads a certificate from SPC buffer.
        /// </summary>
        /// <param name="Buffer">A buffer.</param>
        /// <param name="StartIndex">The zero-based index in <b>Buffer</b>.</param>
        /// <param name="Count">The number of bytes to be loaded.</param>
        /// <returns>Returns the error code.</returns>
        public int LoadFromBufferSPC(byte[] Buffer, int StartIndex, int Count)
        {
            byte[] spcBuf = null;
            byte[] outBuf = null;
            string passphrase = null;

            // Becomes the decoded length after any decoding step below.
            int outSize = Count;

            // Copies the requested range or clones the whole buffer, so the caller's array is
            // never modified.
            if ((StartIndex != 0) || (Count < (Buffer != null ? Buffer.Length : 0)))
            {
                SBUtils.__Global.SetLength(ref spcBuf, Count);
                SBUtils.__Global.SBMove(Buffer, StartIndex, spcBuf, 0, Count);
            }
            else
            {
                spcBuf = (byte[]) SBUtils.__Global.CloneArray(Buffer);
            }
	        int result;
	        // Formats are checked in order: wide Base64, plain Base64, PEM, then raw bytes.
	        if (SBPEM.__Global.IsBase64UnicodeSequence(spcBuf, 0, spcBuf != null ? spcBuf.Length : 0))
	        {
		        SBUtils.__Global.SetLength(ref outBuf, outSize);
		        SBEncoding.__Global.Base64UnicodeDecode(spcBuf, ref outBuf, ref outSize);
	        }
	        else
            {
                if (SBPEM.__Global.IsBase64Sequence(spcBuf, 0, spcBuf != null ? spcBuf.Length : 0))
                {
                    SBUtils.__Global.SetLength(ref outBuf, outSize);
                    SBEncoding.__Global.Base64Decode(spcBuf, ref outBuf, ref outSize);
                }
                else if (SBPEM.__Global.IsPEMSequence(spcBuf))
                {
                    SBUtils.__Global.SetLength(ref outBuf, outSize);
                    // A PEM decode failure is returned at once; outBuf was never set up as a
                    // message.
                    result = SBPEM.__Global.Decode(spcBuf, ref outBuf, "", ref outSize, ref passphrase);
                    if (result != 0)
                        return result;
                }
		        else
			        outBuf = (byte[])spcBuf;
            }

            // Trims the buffer to the decoded length so the PKCS #7 parser sees no trailing bytes.
            SBUtils.__Global.SetLength(ref outBuf, outSize);

            TElPKCS7Message msg = new TElPKCS7Message();
            try
            {
                result = msg.LoadFromBuffer(outBuf);

                // A parsed message starts as no certificate found until one is copied below.
                if (result == 0)
                    result = 20488 /*SB_CERTIFICATE_ERROR_NO_CERT*/;

                // A parser failure code other than this one is returned unchanged.
                if ((result == 20488) && (msg.SignedData.Certificates != null) && (msg.SignedData.Certificates.Count >= 1))
                {

                    if (msg.SignedData.Certificates.Count > 1)
                    {
						TElCertificateLookup lookup = new TElCertificateLookup(null);
                        try
                        {
                            lookup.Criteria = 1;
                            lookup.Options = 3;
                            // Picks the first certificate, in list order, that issues no other
                            // certificate in the set, taken as the end of a chain.
                            for (int Idx = msg.SignedData.Certificates.Count - 1, pos = 0; pos <= Idx; pos++)
                            {
								lookup.IssuerRDN.Assign(msg.SignedData.Certificates[pos].SubjectRDN);
                                int result2 = msg.SignedData.Certificates.FindFirst(lookup);
                                if (result2 == -1)
                                {
                                    // Copies the chosen certificate into this object.
                                    msg.SignedData.Certificates[pos].Clone(this, false);
                                    result = 0;
                                    break;
                                }
                            }

                        }
                        finally
                        {
                            object lookupObj = lookup;
                            SBUtils.__Global.FreeAndNil(ref lookupObj);
                        }

                    }
                    else
                    {
                        // With one certificate there is nothing to choose, so it is copied
                        // directly.
                        msg.SignedData.Certificates[0].Clone(this, false);
                        result = 0;
                    }
                }
                return result;
            }
            finally
            {
                // The message and both buffers are freed on every return path, including errors.
                object msgObj = msg;
                SBUtils.__Global.FreeAndNil(ref msgObj);
                SBUtils.__Global.ReleaseArray(ref outBuf);
                SBUtils.__Global.ReleaseArray(ref spcBuf);
            }

        }

        /// <summary>
        /// Loads a certificate or key in one of the following formats: Sb internal, PEM, PFX, PKCS8, PVK, and Microsoft cryptographic format.
        /// </summary>
        /// <param name="Buffer">The buffer that contains the cerificate or key in one of the supported formats: Sb internal, PEM, PFX, PKCS8, PVK, and Microsoft cryptographic format.</param>
        /// <param name="StartIndex">The zero-based index in <b>Buffer</b> at which to begin loading data.</param>
        /// <param name="Count">The number of bytes to be loaded.</param>
        /// <param name="Password">A password for the encryption / decryption of issue keys for the PKCS#8 and PVK formats.</param>
        /// <returns>Returns the error code.</returns>
        public int LoadFromBufferAuto(byte[] Buffer, int StartIndex, int Count, string Password)
        {
            // Returned unchanged when the detected format has no branch below.
            int ResultLen = /*SB_CERTIFICATE_ERROR_UNKNOWN_FORMAT*/20489;
            // Detection looks only at the bytes and needs no password.
            int format = GetMetaClass().DetectCertFileFormat(Buffer, StartIndex, Count);
            if (format == /*CF_BINARY*/1)
            {
                try
                {
                    // The binary loader throws instead of returning a code, so exceptions are
                    // mapped to the unknown-format code.
                    LoadFromBuffer(Buffer, StartIndex, Count);
                    ResultLen = 0;
                }
                catch (Exception E)
                {
                    // Exceptions the default handler returns true for are rethrown.
                    if (SBUtils.__Global.DefaultExceptionHandler(E))
                        throw;
                    ResultLen = /*SB_CERTIFICATE_ERROR_UNKNOWN_FORMAT*/20489;
                }
            }
            else if (format == 2/*CF_PEM*/)
                ResultLen = LoadFromBufferPEM(Buffer, StartIndex, Count, Password);
            else if (format == 3/*CF_PFX*/)
                ResultLen = LoadFromBufferPFX(Buffer, StartIndex, Count, Password);
            else if (format == 4/*CF_SPC*/)
                ResultLen = LoadFromBufferSPC(Buffer, StartIndex, Count);
            return ResultLen;
        }

        /// <summary>
        /// Loads a private key from a buffer in one of the following formats: SB native, PEM, PFX, PKCS8, PVK, and .NET 2.0.
        /// </summary>
        /// <param name="Buffer">A buffer that contains the cerificate or key in one of the supported formats.</param>
        /// <param name="StartIndex">The zero-based index in <b>Buffer</b> at which to begin copying bytes.</param>
        /// <param name="Count">The number of bytes to be copied.</param>
        /// <param name="Password">A password for the encryption / decryption of issue keys for the PKCS #8 and PVK formats.</param>
        /// <returns>Returns the error code.</returns>
        public int LoadKeyFromBufferAuto(byte[] Buffer, int StartIndex, int Count, string Password)
        {
            int ResultLen = /*SB_CERTIFICATE_ERROR_UNKNOWN_FORMAT*/20489;
            // The password is passed to detection as well as to the loader.
            int format = GetMetaClass().DetectKeyFileFormat(Buffer, StartIndex, Count, Password);
            if (format == /*KF_BINARY*/1)
            {
                try
                {
                    // The binary key loader returns nothing, so success is assumed unless it
                    // throws.
                    LoadKeyFromBuffer(Buffer, StartIndex, Count);
                    ResultLen = 0;
                }
                catch (Exception E)
                {
                    if (SBUtils.__Global.DefaultExceptionHandler(E))
                        throw;
                    ResultLen = /*SB_CERTIFICATE_ERROR_UNKNOWN_FORMAT*/20489;
                }
            }
            else if (format == 2/*KF_PEM*/)
                ResultLen = LoadKeyFromBufferPEM(Buffer, StartIndex, Count, Password);
            else if (format == 3/*KF_PFX*/)
                ResultLen = LoadFromBufferPFX(Buffer, StartIndex, Count,Password);
            else if (format == 4/*KF_PVK*/)
                ResultLen = LoadKeyFromBufferPVK(Buffer, StartIndex, Count, Password);
            else if (format == 5/*KF_NET*/)
                ResultLen = LoadKeyFromBufferNET(Buffer, StartIndex, Count, Password);
            else if (format == 6/*KF_PKCS8*/)
                ResultLen = LoadKeyFromBufferPKCS8(Buffer, StartIndex, Count, Password);
            return ResultLen;
        }


        /// <summary>
        /// Loads a private key from a MS KEY BLOB formatted buffer.
        /// </summary>
        /// <param name="Buffer">The buffer to load key from.</param>
        /// <returns>Function returns the error code.</returns>
        public int LoadKeyFromBufferMS(byte[] Buffer)
        {
            return LoadKeyFromBufferMS(Buffer, 0, Buffer != null ? Buffer.Length : 0);
        }

        
        /// <summary>
        /// Loads a private key from a MS KEY BLOB formatted buffer.
        /// </summary>
        /// <param name="Buffer">The buffer to load key from.</param>
        /// <param name="StartIndex">The zero-based index in the Buffer parameter at which to begin loading data.</param>
        /// <param name="Count">The number of bytes to be loaded.</param>
        /// <returns>Function returns the error code.</returns>
        public int LoadKeyFromBufferMS(byte[] Buffer, int StartIndex, int Count)
        {
            byte[] buf = null;
            byte[] keyBuf = null;
            int keyType;
            int ret;

            int keySize = 0;

            // Works on a copy of the requested range.
            SBUtils.__Global.SetLength(ref buf, Count);
            SBUtils.__Global.SBMove(Buffer, StartIndex, buf, 0, Count);

            // First pass reports the key size only; its return value is ignored.
            SBMSKeyBlob.__Global.ParseMSKeyBlob(buf, ref keyBuf, ref keySize, out keyType);

            // Sizes the output for the second pass, e.g. a reported 600 gives a 600-byte buffer.
            SBUtils.__Global.SetLength(ref keyBuf, keySize);

            // Second pass fills the buffer, and its code is the one returned.
            ret = SBMSKeyBlob.__Global.ParseMSKeyBlob(buf, ref keyBuf, ref keySize, out keyType);

            SBUtils.__Global.SetLength(ref keyBuf, keySize);
            // The key is loaded only on success; a failure leaves the current key in place.
            if (ret == 0)
                LoadKeyFromBuffer(keyBuf);
            SBUtils.__Global.ReleaseArray(ref keyBuf);
            return ret;
        }

        /// <summary>
        /// Loads a private key from a .NET formatted buffer.
        /// </summary>
        /// <param name="Buffer">The buffer to load key from.</param>
        /// <param name="Password">A password to decrypt a private key.</param>
        /// <returns>Function returns the error code.</returns>
        public int LoadKeyFromBufferNET(byte[] Buffer, string Password)
        {
            return LoadKeyFromBufferNET(Buffer, 0, Buffer != null ? Buffer.Length : 0, Password);
        }

        /// <summary>
        /// Loads a private key from a .NET formatted buffer.
        /// </summary>
        /// <param name="Buffer">The buffer to load key from.</param>
        /// <param name="StartIndex">The zero-based index in the Buffer parameter at which to begin loading data.</param>
        /// <param name="Count">The number of bytes to be loaded.</param>
        /// <param name="Password">A password to decrypt a private key.</param>
        /// <returns>Function returns the error code.</returns>
        public int LoadKeyFromBufferNET(byte[] Buffer, int StartIndex, int Count, string Password)
        {
            return -1;
        }
        
        /// <summary>
        /// Loads the key from PVK encoded buffer.
        /// </summary>
        /// <param name="Buffer">A buffer.</param>
        /// <param name="Password">A password.</param>
        /// <returns>Returns the error code.</returns>
        public int LoadKeyFromBufferPVK(byte[] Buffer, string Password)
        {
            return LoadKeyFromBufferPVK(Buffer, 0, Buffer != null ? Buffer.Length : 0, Password);
        }

    }
}
