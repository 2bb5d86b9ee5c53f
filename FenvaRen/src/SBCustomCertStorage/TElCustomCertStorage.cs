using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using SBTypes;
using SBUtils;
using SBX509;
using SBCRL;
using SBSharedResource;
using SBCryptoProv;
using SBPKCS7;
using SBPKCS12;
using SBJKS;
using SBASN1Tree;

namespace SBCustomCertStorage
{
    [PopulateAsyncMethods(true)]
    [ToolboxItem(false)]
    [ComVisible(true)]
    public abstract partial class TElCustomCertStorage : TElBaseCertStorage
    {
        private short FOptions;

        protected internal bool FRebuildChains;
        protected internal int[] FChains;
        protected internal TElAbstractCRL FCRL;
        protected internal TElSharedResource FSharedResource;
        protected internal TElCustomCryptoProviderManager FCryptoProviderManager;

        #region Private routines

        protected bool Equal(TName N1, TName N2)
        {
            if (N1.Country == N2.Country &&
                N1.StateOrProvince == N2.StateOrProvince &&
                N1.Locality == N2.Locality &&
                N1.Organization == N2.Organization &&
                N1.OrganizationUnit == N2.OrganizationUnit &&
                N1.CommonName == N2.CommonName )
                return true;
            else
                return false;
        }

        /// <summary>
        /// Returns the start of the first five-dash run at or after Start within the first Size
        /// bytes of Buf, or -1 if there is none.
        /// </summary>
        private int als(int Start, int Size, byte[] Buf)
        {
            int Result = -1;
            // The last start index checked is Size - 5, so Buf[i+4] stays inside the first Size
            // bytes. For example, with Size = 10 the scan stops at index 5.
            int j = Size - 5;

            for (int i = Start; i <= j; i++)
            {
                // Scans for the first run of five consecutive '-' bytes (byte 45), which is how
                // PEM boundary lines begin and end. Returns the index of the first dash, or -1 if
                // none is found.
                if (
                    (Buf[i] == 45) && 
                    (Buf[i+1] == 45) && 
                    (Buf[i+2] == 45) && 
                    (Buf[i+3] == 45) && 
                    (Buf[i+4] == 45))
                {
                    Result = i;

                    break;
                }
            }

            return Result;
        }

        /// <summary>
        /// Locates one PEM block at or after Start: a BEGIN line framed by two dash runs, then an
        /// END line framed by two more. On success, Start is moved to the first dash of the BEGIN
        /// line, MessageLen covers the block up to the end of the closing dash run, and Header
        /// holds the label after "BEGIN ". On failure MessageLen stays 0.
        /// </summary>
        private bool alt(ref int Start, ref int MessageLen, ref string Header, byte[] Buf, int Size)
        {
            bool Result = true;
            MessageLen = 0;

            int h1 = als(Start, Size, Buf);
            if (h1 < 0) 
            {
                Result = false;

                return Result;
            }

            // Each search starts one byte past the previous hit. A run of ten dashes still yields
            // two separate boundaries, because the next run is sought after the first dash of the
            // previous one.
            int f1 = als(h1 + 1, Size, Buf);
            if (f1 < 0) 
            {
                Result = false;

                return Result;
            }

            int h2 = als(f1 + 1, Size, Buf);
            if (h2 < 0) 
            {
                Result = false;

                return Result;
            }

            int f2 = als(h2 + 1, Size, Buf);
            if (f2 < 0) 
            {
                Result = false;

                return Result;
            }

            byte[] Buff = null;
            // The label text lies between the end of the opening five-dash run (h1 + 5) and the
            // start of the closing run (f1). For "-----BEGIN CERTIFICATE-----" this gives "BEGIN
            // CERTIFICATE".
            SBUtils.__Global.SetLength(ref Buff, (f1 - h1 - 5));
            SBUtils.__Global.SBMove(Buf, (h1 + 5), Buff, 0, (Buff != null) ? Buff.Length : 0);

            string BeginStr = SBUtils.__Global.StringOfBytes(Buff);

            SBUtils.__Global.SetLength(ref Buff, (f2 - h2 - 5));
            SBUtils.__Global.SBMove(Buf, (h2 + 5), Buff, 0, (Buff != null) ? Buff.Length : 0);

            string EndStr = SBUtils.__Global.StringOfBytes(Buff);

            int BeginLen = (BeginStr != null) ? BeginStr.Length : 0;
            int EndLen = (EndStr != null) ? EndStr.Length : 0;

            // The block is accepted only if the begin text starts with "BEGIN ", the end text
            // starts with "END ", and the label parts compare equal. The length guards (7 and 5)
            // ensure each prefix has room for at least one label character.
            if
            (
                (
                    (
                        (BeginLen >= 7) 
                        && 
                        (EndLen >= 5) 
                        && 
                        (SBUtils.__Global.CompareStr(SBStrUtils.__Global.StringSubstring(BeginStr, 0, 6), @"BEGIN ") == 0) 
                        && 
                        (SBUtils.__Global.CompareStr(SBStrUtils.__Global.StringSubstring(EndStr, 0, 4), @"END ") == 0)
                        && 
                        (SBUtils.__Global.CompareStr(SBStrUtils.__Global.StringSubstring(BeginStr, 6, BeginLen - 6), SBStrUtils.__Global.StringSubstring(EndStr, 4, BeginLen - 4)) == 0)
                    )
                ) ==
                false
            )
            {
                Result = false;

                return Result;
            }

            Header = SBStrUtils.__Global.StringSubstring(BeginStr, 6, (BeginLen - 6));

            Start = h1;

            // The length is measured from the first dash of the BEGIN line through the five dashes
            // that close the END line. The caller advances startPos by this amount to reach the
            // next block.
            MessageLen = f2 - h1 + 5;

            return Result;
        }

        /// <summary>
        /// Alias callback that always reports success after setting Alias to length 64. The sizing
        /// pass in SaveToStreamJKSEx passes this in place of the caller's handler.
        /// </summary>
        protected bool AliasNeededInt(TElX509Certificate Cert, ref string Alias)
        {
            SBUtils.__Global.SetLength(ref Alias, 64);
            return true;
        }

        /// <summary>
        /// Picks the JKS alias for one entry. The handler's alias is used only when the handler
        /// exists and returns true; otherwise a numbered "aliasN" is used. The counter advances on
        /// every call either way, so numbers follow entry order even when the handler supplies some
        /// aliases.
        /// </summary>
        private string alu(TElX509Certificate Cert, TElJKSAliasNeededEvent OnAliasNeeded, ref int CurrAliasIndex)
        {
            string Alias = @"";
            bool AliasOk = false;

            if (OnAliasNeeded != null)
            {
                AliasOk = OnAliasNeeded(Cert, ref Alias);
            }

            if (AliasOk == false)
            {
                Alias = @"alias" + SBStrUtils.__Global.IntToStr(CurrAliasIndex);
            }

            CurrAliasIndex++;

            return Alias;
        }
        #endregion

        /// <summary>
        /// Recomputes FChains as the indexes of certificates that no other stored certificate names
        /// as its issuer, that is, the ends of chains. The whole pass runs under the shared read
        /// lock, and FRebuildChains is cleared before the lock is released.
        /// </summary>
        protected void BuildAllChains()
        {
            FSharedResource.WaitToRead();
            
            bool[] Used = null;
            SBUtils.__Global.SetLength(ref Used, Count);
            for (int i = 0, j = Count - 1; i <= j; i++)
            {
                Used[i] = false;
            }

            // A certificate found as the issuer of another is marked used. A self-signed
            // certificate does not mark itself, because GetIssuerCertificate skips a candidate
            // whose MD5 equals that of the certificate.
            for (int i = 0, j = Count - 1; i <= j; i++)
            {
                int I = GetIssuerCertificate(this[i]);
                if (I >= 0)
                {
                    Used[I] = true;
                }
            }

            // The array is emptied and then grown one slot per chain end, so it always ends up
            // with exactly one entry per unmarked certificate. With no certificates it stays
            // empty.
            SBUtils.__Global.SetLength(ref FChains, 0);
            
            for (int i = 0, j = Count - 1; i <= j; i++)
            {
                if (!Used[i])
                {
                    int index = (FChains != null) ? FChains.Length : 0;
                    SBUtils.__Global.SetLength(ref FChains, index + 1);
                    FChains[index] = i;
                }
            }

            FRebuildChains = false;
            FSharedResource.Done();
        }

        #region Abstract routines to be implemented in derived classes

        /// <summary>
        /// Adds certificate to storage.
        /// </summary>
        /// <param name="Certificate"></param>
        /// <param name="CopyPrivateKey"></param>
        public abstract void Add(TElX509Certificate Certificate, bool CopyPrivateKey = true);

        /// <summary>
        /// Removes the certificate at the specified index.
        /// </summary>
        /// <param name="Index">Index of a certificate to remove.</param>
        public abstract void Remove(int Index);

        /// <summary>
        /// Gets the certificate from storage.
        /// </summary>
        /// <param name="Index">Certificate index to return.</param>
        /// <returns></returns>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public virtual TElX509Certificate GetCertificates(int Index)
        {
            return null;
        }

        protected virtual int GetCount()
        {
            return 0;
        }

        /// <summary>
        /// Chains are rebuilt lazily on first access after FRebuildChains is set, for example after
        /// Clear.
        /// </summary>
        protected int GetChainCount()
        {
            if (FRebuildChains)
                BuildAllChains();

            return (FChains != null) ? FChains.Length : 0;
        }

        /// <summary>
        /// Gets the zero-based index of certificates in chains.
        /// </summary>
        /// <param name="Index"></param>
        /// <returns></returns>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public int GetChain(int Index)
        {
            if (FRebuildChains)
                BuildAllChains();

            // An out-of-range index yields -1 instead of throwing.
            if (Index >= 0 && Index < ((FChains != null) ? FChains.Length : 0))
                return FChains[Index];
            else return -1;
        }

        protected void SetCRL(TElAbstractCRL Value)
        {
            if (FCRL != Value)
                FCRL = Value;
        }

        protected void SetCryptoProviderManager(TElCustomCryptoProviderManager Value)
        {
            if (FCryptoProviderManager != Value)
                FCryptoProviderManager = Value;
        }
        #endregion

        public TElCustomCertStorage(System.ComponentModel.Component Owner)
        {
            FRebuildChains = true;
            FSharedResource = new TElSharedResource();
            FOptions = 3;
        }

        public TElCustomCertStorage() : this((System.ComponentModel.Component)null)
        {
        }

        /// <summary>
        /// Destroys an instance of the object and releases all allocated resources.
        /// </summary>
        public override void Destroy()
        {
            // FreeAndNil needs a ref object, so the field is copied out, freed, and the cleared
            // reference is stored back into the field.
            object SharedResource = FSharedResource;
            SBUtils.__Global.FreeAndNil(ref SharedResource);
            FSharedResource = (TElSharedResource)SharedResource;
            // The CRL and provider manager are only dropped, not freed; this storage does not own
            // them.
            FCRL = null;
            FCryptoProviderManager = null;
            base.Destroy();
        }

        /// <summary>
        /// Check certificate with CA certificate(s).
        /// </summary>
        /// <param name="Certificate">Certificate to check.</param>
        /// <param name="Reason">Validation reason.</param>
        /// <param name="ValidityMoment">Date of validation.</param>
        /// <returns></returns>
        public virtual TSBCertificateValidity Validate(TElX509Certificate Certificate, ref int Reason, 
            DateTime ValidityMoment)
        {
            return Validate(Certificate, ref Reason, false, ValidityMoment);
        }

        /// <summary>
        /// Check certificate with CA certificate(s).
        /// </summary>
        /// <param name="Certificate">Certificate to check.</param>
        /// <param name="Reason">Validation reason.</param>
        /// <param name="CheckCACertDates">Whether validation should check that CA certificate is valid for 
        /// specified date.</param>
        /// <param name="ValidityMoment"></param>
        /// <returns></returns>
        public virtual TSBCertificateValidity Validate(TElX509Certificate Certificate, ref int Reason,
            bool CheckCACertDates, DateTime ValidityMoment)
        {
            TSBCertificateValidity CertValid = TSBCertificateValidity.cvOk;

            SBUtils.__Global.CheckLicenseKey();

            try
            {

                // Bit 32 is set up front and is cleared only when a self-signed check runs or a
                // stored issuer or identical copy is found. If it survives the loop, the result
                // becomes cvInvalid.
                Reason = 32; //not in valid CA certificates list;

                double dateTime = ValidityMoment.ToOADate();
                // A ValidityMoment whose OLE date is 0.0 (the OLE epoch, including a default
                // DateTime) means "now", taken in UTC.
                if (dateTime == 0.0)
                {
                    dateTime = DateTime.Now.ToUniversalTime().ToOADate();
                }

                if (Certificate.ValidFrom.ToOADate() > dateTime)
                {
                    Reason |= 4;
                    CertValid = TSBCertificateValidity.cvInvalid;
                }

                if (Certificate.ValidTo.ToOADate() < dateTime)
                {
                    Reason |= 8;
                    CertValid = TSBCertificateValidity.cvInvalid;
                }


                // A self-signed certificate whose own signature verifies returns here without
                // consulting the CRL or the store, so an expired one still comes back as cvInvalid
                // with bits 4 or 8. If its signature fails, the search continues through the CRL
                // and stored certificates.
                if (Certificate.SelfSigned)
                {
                    // cvSelfSigned must not hide a date failure that was already recorded.
                    if (CertValid != TSBCertificateValidity.cvInvalid)
                        CertValid = TSBCertificateValidity.cvSelfSigned;

                    Reason &= ~32;
                    if (Certificate.Validate())
                    {
                        return CertValid;
                    }
                    else
                    {
                        CertValid = TSBCertificateValidity.cvInvalid;
                        Reason |= 16;
                    }
                }

                if ((FCRL != null) && (FCRL.IsPresent(Certificate)))
                {
                    CertValid = TSBCertificateValidity.cvInvalid;
                    Reason |= 2;
                }

                // The store is read under the shared read lock, which the finally block releases
                // even on the early returns below.
                FSharedResource.WaitToRead();
                try
                {
                    for (int i = 0, j = GetCount() - 1; i <= j; i++)
                    {
                        TElX509Certificate C = GetCertificates(i);
                        // CA dates are checked for every stored certificate, not only issuers. Any
                        // expired certificate in the store therefore marks the result invalid when
                        // this option is on, although a later matching issuer can still return
                        // early with that invalid status.
                        if (CheckCACertDates)
                        {
                            if (C.ValidFrom.ToOADate() > dateTime)
                            {
                                Reason |= 4;
                                CertValid = TSBCertificateValidity.cvInvalid;
                            }

                            if (C.ValidTo.ToOADate() < dateTime)
                            {
                                Reason |= 8;
                                CertValid = TSBCertificateValidity.cvInvalid;
                            }
                        }

                        // Bit 0 of Options is passed to the issuer test. The first stored issuer
                        // whose signature verifies ends the search with the current status.
                        if (__Global.IsIssuerCertificate(Certificate, C, (Options & 1) == 1))
                        {
                            if (Certificate.ValidateWithCA(C))
                            {
                                Reason &= ~16;
                                Reason &= ~32;
                                return CertValid;
                            }
                            else
                            {
                                // A failed signature against one issuer does not stop the loop, so
                                // a later issuer that verifies still returns, but CertValid keeps
                                // the cvInvalid set here.
                                Reason |= 16;
                                Reason &= ~32;
                                CertValid = TSBCertificateValidity.cvInvalid;
                            }
                        }
                        else
                        {	// certificate itself is in the store, e.g. root CA cert
                            // An exact binary copy of the certificate in the store counts as
                            // trusted, for example a root added directly. The size check comes
                            // first so the byte comparison runs only on equal lengths.
                            if ((Certificate.CertificateSize == C.CertificateSize) &&
                                SBUtils.__Global.CompareMem(Certificate.CertificateBinary, C.CertificateBinary))
                            {
                                Reason &= ~16;
                                Reason &= ~32;
                                return CertValid;
                            }
                        }
                    }
                }
                finally
                {
                    FSharedResource.Done();
                }

                if ((32 & Reason) == 32)
                {
                    CertValid = TSBCertificateValidity.cvInvalid;
                }
            }
            catch (Exception E)
            {
                // If the global handler asks for it, the exception is rethrown; otherwise it
                // becomes cvStorageError.
                if (SBUtils.__Global.DefaultExceptionHandler(E))
                    throw;

                CertValid = TSBCertificateValidity.cvStorageError;
            }

            return CertValid;
        }

        /// <summary>
        /// Export all certificates to another storage
        /// </summary>
        /// <param name="Storage">Storage to export to.</param>
        public virtual void ExportTo(TElCustomCertStorage Storage)
        {
            // Adds every certificate with its private key to the target. Duplicates are not
            // filtered here, and the target's Add decides what to keep.
            SBUtils.__Global.CheckLicenseKey();

            int j = GetCount();

            for (int i = 0, j1 = j - 1; i <= j1; i++)
            {
                Storage.Add(this[i], true);
            }
        }

        /// <summary>
        /// Import certificates from a buffer as a PKCS#7 SignedData message.
        /// </summary>
        /// <param name="Buffer">Buffer containing data (binary, Base64 or PEM encoded).</param>
        /// <returns>SB_CERT_NO_ERROR when succeeded, otherwise a non-zero error code.</returns>
        public int LoadFromBufferPKCS7(byte[] Buffer)
        {
            // TempBuf starts at the input size, which the decoded data cannot exceed. Size is
            // updated to the decoded length by each decode branch.
            byte[] TempBuf = null;
            int Size = (Buffer != null) ? Buffer.Length : 0;
            SBUtils.__Global.SetLength(ref TempBuf, Size);

            // Encodings are tested in order: UTF-16 Base64, plain Base64, PEM, and otherwise raw
            // DER. The order matters because PEM text would not pass the plain Base64 test, but
            // Base64 must be tried before the raw copy.
            if (SBPEM.__Global.IsBase64UnicodeSequence(Buffer, 0, ((Buffer != null) ? Buffer.Length : 0)))
                SBEncoding.__Global.Base64UnicodeDecode(Buffer, ref TempBuf, ref Size);
            else if (SBPEM.__Global.IsBase64Sequence(Buffer, 0, ((Buffer != null) ? Buffer.Length : 0)))
                SBEncoding.__Global.Base64Decode(Buffer, ref TempBuf, ref Size);
            else if (SBPEM.__Global.IsPEMSequence(Buffer))
            {
                SBUtils.__Global.SBMove(Buffer, 0, TempBuf, 0, Size);
                // The PEM body is taken by cutting the fixed BEGIN and END certificate line
                // lengths from the two ends, so only the certificate label is handled correctly
                // here.
                byte[] Body = SBStrUtils.__Global.SBCopy(TempBuf, SBUtils.__Global.ConstLength(SBPEM.__Global.PEM_BEGIN_CERTIFICATE_LINE),
                    Size - SBUtils.__Global.ConstLength(SBPEM.__Global.PEM_BEGIN_CERTIFICATE_LINE) - SBUtils.__Global.ConstLength(SBPEM.__Global.PEM_END_CERTIFICATE_LINE));
                SBEncoding.__Global.Base64Decode(Body, ref TempBuf, ref Size);
            }
            else
                SBUtils.__Global.SBMove(Buffer, 0, TempBuf, 0, Size);

            try
            {
                TElPKCS7Message PKCSMessage = new TElPKCS7Message();

                try
                {
                    int Result = PKCSMessage.LoadFromBuffer(TempBuf);

                    // A nonzero parse code is returned as is and nothing is added to the store.
                    if (Result != 0)
                        return Result;

                    // A well-formed message of any other content type throws instead of returning
                    // a code.
                    if (PKCSMessage.ContentType != TSBPKCS7ContentType.ctSignedData)
                        throw new EElCertStorageError(@"No signed data found");

                    // fill in the storage with certificates
                    FSharedResource.WaitToWrite();
                    try
                    {
                        for (int i = 0; i <= PKCSMessage.SignedData.Certificates.Count - 1; i++)
                        {
                            Add(PKCSMessage.SignedData.Certificates[i], true);
                        }
                    }
                    finally
                    {
                        FSharedResource.Done();
                    }

                    return Result;
                }
                finally
                {
                    object Message = PKCSMessage;
                    SBUtils.__Global.FreeAndNil(ref Message);
                }
            }
            finally
            {
                SBUtils.__Global.ReleaseArray(ref TempBuf);
            }
        }

        /// <summary>
        /// Save certificates to buffer as PKCS#7 SignedData message.
        /// </summary>
        /// <param name="Buffer">Buffer to save to.</param>
        /// <param name="Size">Buffer size.</param>
        /// <returns>true if successful, false otherwise.</returns>
        public bool SaveToBufferPKCS7(ref byte[] Buffer, ref int Size)
        {
            SBUtils.__Global.CheckLicenseKey();

            // The read lock is held through ExportTo and serialization, so the set of certificates
            // cannot change mid-save.
            FSharedResource.WaitToRead();

            TElPKCS7Message PKCSMessage = new TElPKCS7Message();
            PKCSMessage.ContentType = TSBPKCS7ContentType.ctSignedData;

            try
            {
                PKCSMessage.SignedData.Version = 1;

                // Certificates are exported into the message's certificate store together with
                // their private keys.
                this.ExportTo(PKCSMessage.SignedData.Certificates);

                return PKCSMessage.SaveToBuffer(ref Buffer, ref Size);
            }
            finally
            {
                FSharedResource.Done();
                object Message = PKCSMessage;
                SBUtils.__Global.FreeAndNil(ref Message);
            }
        }

        /// <summary>
        /// Import certificates from stream containing data in PKCS#7 SignedData format.
        /// </summary>
        /// <param name="Stream">Stream to load certificates from.</param>
        /// <param name="Count">Number of bytes to process. Use 0 to read the whole stream.</param>
        /// <returns>SB_CERT_NO_ERROR when succeeded, otherwise a non-zero error code.</returns>
        public int LoadFromStreamPKCS7(System.IO.Stream Stream, int Count = 0)
        {
            byte[] Buffer = null;

            if (Count == 0)
                Count = (int)(Stream.Length - Stream.Position);
            else
                Count = (int)SBUtils.__Global.Min((long)Count, Stream.Length - Stream.Position);

            SBUtils.__Global.SetLength(ref Buffer, Count);
            // A single Read call is assumed to fill the buffer.
            Stream.Read(Buffer, 0, Count);
            int Result = LoadFromBufferPKCS7(Buffer);
            SBUtils.__Global.ReleaseArray(ref Buffer);

            return Result;
        }

        /// <summary>
        /// Save certificates to a stream in PKCS#7 SignedData message.
        /// </summary>
        /// <param name="Stream">Stream to save certificates to.</param>
        /// <returns>true if operation was successful, false otherwise.</returns>
        public bool SaveToStreamPKCS7(System.IO.Stream Stream)
        {
            byte[] Buffer = null;
            int Size = 0;
            SBUtils.__Global.SetLength(ref Buffer, 0);

            // The first call only learns the required size. The buffer is then sized to that and
            // the real save follows.
            this.SaveToBufferPKCS7(ref Buffer, ref Size);

            SBUtils.__Global.SetLength(ref Buffer, Size);

            bool Result = this.SaveToBufferPKCS7(ref Buffer, ref Size);

            if (Result)
                Stream.Write(Buffer, 0, Size);

            SBUtils.__Global.ReleaseArray(ref Buffer);

            return Result;
        }

        /// <summary>
        /// Import certificates from a buffer in the PEM format.
        /// </summary>
        /// <param name="Buffer">Buffer containing data.</param>
        /// <param name="Password">Password for PEM file when storing private keys.</param>
        /// <returns>0 if successful, otherwise an error code.</returns>
        /// Note that PKCS#7 container is not supported.
        public int LoadFromBufferPEM(byte[] Buffer, string Password)
        {
            string PEMHeader = null;
            string KeyHeader = null;
            byte[] PEMBody = null;
            byte[] DERBody = null;

            int PEMBodyLen = ((Buffer != null) ? Buffer.Length : 0);
            byte[] TempPEMBody = Buffer;
            int EncapsulatedLen = 0;
            int startPos = 0;

            var StopOnError = (2 & Options) == 0;

            System.Collections.ArrayList FCertificates = new System.Collections.ArrayList();
            System.Collections.ArrayList FPrivateKeys = new System.Collections.ArrayList();

            try
            {
                while (true)
                {
                    if (EncapsulatedLen == 0)
                    {
                        // A missing first block gives 7425 only when nothing has been collected
                        // yet and errors stop the load. Otherwise a failed search leaves
                        // EncapsulatedLen at 0, which ends the loop below.
                        if (!alt(ref startPos, ref EncapsulatedLen, ref PEMHeader, TempPEMBody, PEMBodyLen) &&
                            StopOnError && FCertificates.Count == 0 && FPrivateKeys.Count == 0)
                            return 7425;

                        if (EncapsulatedLen == 0)
                            break;
                    }

                    if ((SBUtils.__Global.CompareStr(PEMHeader, @"CERTIFICATE") == 0) ||
                        (SBUtils.__Global.CompareStr(PEMHeader, @"X509 CERTIFICATE") == 0)
                    )
                    {
                        // The whole block, BEGIN and END lines included, is stored as is, since
                        // Cert.LoadFromBufferPEM decodes it later.
                        SBUtils.__Global.SetLength(ref DERBody, EncapsulatedLen);
                        SBUtils.__Global.SBMove(TempPEMBody, startPos, DERBody, 0, EncapsulatedLen);

                        FCertificates.Add(DERBody);

                        startPos += EncapsulatedLen;
                        EncapsulatedLen = 0;
                        SBUtils.__Global.ReleaseArray(ref DERBody);
                    }
                    else if (SBUtils.__Global.CompareStr(SBStrUtils.__Global.StringSubstring(PEMHeader, ((PEMHeader != null) ? PEMHeader.Length : 0) - 11, 11), @"PRIVATE KEY") == 0)
                    {
                        SBUtils.__Global.SetLength(ref DERBody, EncapsulatedLen);
                        SBUtils.__Global.SBMove(TempPEMBody, startPos, DERBody, 0, EncapsulatedLen);

                        int KeyLen = (DERBody != null) ? DERBody.Length : 0;
                        //fill in array of private keys
                        SBUtils.__Global.SetLength(ref PEMBody, KeyLen);
                        // The key is decoded now with the load password. The decoded length cannot
                        // exceed the PEM length used to size PEMBody, and it is trimmed to KeyLen
                        // on success.
                        int result = SBPEM.__Global.Decode(DERBody, ref PEMBody, Password, ref KeyLen, ref KeyHeader);

                        if (result == 0)
                        {
                            SBUtils.__Global.SetLength(ref PEMBody, KeyLen);
                            FPrivateKeys.Add(PEMBody);
                        }
                        else
                        {
                            if (StopOnError)
                                return result;
                        }
                        startPos += EncapsulatedLen;
                        EncapsulatedLen = 0;
                        SBUtils.__Global.ReleaseArray(ref DERBody);
                        SBUtils.__Global.ReleaseArray(ref PEMBody);
                    }
                    else
                    {
                        // Unknown blocks abort only when errors stop the load; otherwise they are
                        // stepped over.
                        if (StopOnError)
                        {
                            // it is not PEM certificate.
                            return 7425;
                        }
                        startPos += EncapsulatedLen;
                        EncapsulatedLen = 0;
                    }
                }

                for (int i = 0, j = FCertificates.Count - 1; i <= j; i++)
                {
                    TElX509Certificate Cert = new TElX509Certificate((TSBComponentBase)null);
                    try
                    {
                        int result = Cert.LoadFromBufferPEM(FCertificates[i] as byte[], 0,
                                                            ((FCertificates[i] as byte[]) != null)
                                                                 ? (FCertificates[i] as byte[]).Length
                                                                 : 0,
                                                            Password);
                        if (result == 0)
                        {
                            // Each certificate takes the first key that corresponds to it. A key
                            // is not removed after use, so two certificates with the same public
                            // key both receive it.
                            for (int l = 0, m = FPrivateKeys.Count - 1; l <= m; l++)
                            {
                                if (Cert.KeyCorresponds(FPrivateKeys[l] as byte[]))
                                {
                                    Cert.LoadKeyFromBuffer(FPrivateKeys[l] as byte[]);

                                    break;
                                }
                            }

                            // add to store
                            Add(Cert, true);
                        }
                        else
                        {
                            if (StopOnError)
                                return result;
                        }
                    }
                    finally
                    {
                        object CertObj = Cert;
                        SBUtils.__Global.FreeAndNil(ref CertObj);
                    }
                }

                return 0;
            }
            finally
            {
                object ListObj = FCertificates;
                SBUtils.__Global.FreeAndNil(ref ListObj);
                ListObj = FPrivateKeys;
                SBUtils.__Global.FreeAndNil(ref ListObj);
            }
        }

        /// <summary>
        /// Save certificates to a buffer in PEM format.
        /// </summary>
        /// <param name="Buffer">Buffer containing data.</param>
        /// <param name="Size">Buffer size.</param>
        /// <param name="Password">Encryption password.</param>
        /// <returns>true if successful, false otherwise.</returns>
        public bool SaveToBufferPEM(ref byte[] Buffer, ref int Size, string Password)
        {
            return this.SaveToBufferPEM(ref Buffer, ref Size, Password, 28675, SBSymmetricCrypto.TSBSymmetricCryptoMode.cmCBC);
        }

        /// <summary>
        /// Save certificates to a buffer in PEM format.
        /// </summary>
        /// <param name="Buffer">Buffer containing data.</param>
        /// <param name="Size">Buffer size.</param>
        /// <param name="Password">Encryption password.</param>
        /// <param name="EncryptionAlgorithm">Encryption algorithm to use when encrypting private keys.</param>
        /// <param name="EncryptionMode">Encryption mode to use when encrypting private keys.</param>
        /// <returns>true if successful, false otherwise.</returns>
        public bool SaveToBufferPEM(ref byte[] Buffer, ref int Size, string Password, int EncryptionAlgorithm, SBSymmetricCrypto.TSBSymmetricCryptoMode EncryptionMode)
        {
            byte[] TempBuf = null;
            byte[] EmptyBuf = SBUtils.__Global.EmptyArray();

            try
            {
                // Size 0 or a null buffer is a size query. Every certificate and extractable key
                // is rendered to measure its length, Size is set, and the result is false.
                if ((Size == 0) || (Buffer == null))
                {
                    // if a call is used to get buffer size required - generate data to get exact length required,
                    // because all certificates and keys may be encrypted with differen passwords and have
                    // different size when encrypted
                    int Length = 0;

                    for (int l = 0, h = Count - 1; l <= h; l++)
                    {
                        int Len = 0;
                        this[l].SaveToBufferPEM(ref EmptyBuf, ref Len, Password);
                        Length += Len;

                        if (this[l].PrivateKeyExists &&
                            this[l].PrivateKeyExtractable)
                        {
                            Len = 0;
                            this[l].SaveKeyToBufferPEM(ref EmptyBuf, ref Len,
                                EncryptionAlgorithm, EncryptionMode, Password);
                            Length += Len;
                        }
                    }

                    Size = Length;

                    return false;
                }

                else
                {
                    int BufferLength = 0;
                    for (int i = 0, h = Count - 1; i <= h; i++)
                    {
                        int Len = 0;
                        this[i].SaveToBufferPEM(ref EmptyBuf, ref Len, Password);
                        // EmptyBuf serves both as the size-query target and as the growing output
                        // accumulator. It is grown by the measured length before each piece is
                        // appended at BufferLength.
                        SBUtils.__Global.SetLength(ref EmptyBuf, BufferLength + Len);

                        SBUtils.__Global.SetLength(ref TempBuf, Len);
                        if (this[i].SaveToBufferPEM(ref TempBuf, ref Len, Password))
                        {
                            SBUtils.__Global.SBMove(TempBuf, 0, EmptyBuf, BufferLength, Len);
                            BufferLength += Len;
                        }

                        // Keys that exist but cannot be extracted are left out of the output
                        // without error.
                        if (this[i].PrivateKeyExists &&
                            this[i].PrivateKeyExtractable)
                        {
                            Len = 0;
                            this[i].SaveKeyToBufferPEM(ref EmptyBuf, ref Len, EncryptionAlgorithm, EncryptionMode,
                                Password);
                            SBUtils.__Global.SetLength(ref EmptyBuf, BufferLength + Len);

                            SBUtils.__Global.SetLength(ref TempBuf, Len);
                            if (this[i].SaveKeyToBufferPEM(ref TempBuf, ref Len, EncryptionAlgorithm, EncryptionMode,
                                Password))
                            {
                                SBUtils.__Global.SBMove(TempBuf, 0, EmptyBuf, BufferLength, Len);
                                BufferLength += Len;
                            }
                        }
                    }
                    
                    // Output is built in full before the caller's capacity is checked. If it does
                    // not fit, Size reports the need and nothing is copied.
                    if (Size < BufferLength)
                    {
                        Size = BufferLength;
                        return false;
                    }
                    else
                    {
                        SBUtils.__Global.SBMove(EmptyBuf, 0, Buffer, 0, BufferLength);
                        Size = BufferLength;
                    }

                    return true;
                }
            }
            finally
            {
                SBUtils.__Global.ReleaseArray(ref EmptyBuf);
            }
        }

        /// <summary>
        /// Import certificates from a stream in PEM format.
        /// </summary>
        /// <param name="Stream">Stream to import from.</param>
        /// <param name="Password">Password to use when importing from PEM buffer.</param>
        /// <param name="Count">Number of bytes to read from the stream.</param>
        /// <returns>0 if successful, otherwise an error code.</returns>
        public int LoadFromStreamPEM(System.IO.Stream Stream, string Password, int Count = 0)
        {
            byte[] Buffer = null;
            // Count 0 means the rest of the stream. A nonzero Count is not clamped here, unlike
            // the other stream loaders.
            if (Count == 0)
                Count = (int)(Stream.Length - Stream.Position);

            SBUtils.__Global.SetLength(ref Buffer, Count);
            Stream.Read(Buffer, 0, Count);
            int Result = LoadFromBufferPEM(Buffer, Password);
            SBUtils.__Global.ReleaseArray(ref Buffer);

            return Result;
        }

        /// <summary>
        /// Save certificates to a stream in PEM format.
        /// </summary>
        /// <param name="Stream">Stream to save certificates to.</param>
        /// <param name="Password">Encryption password.</param>
        /// <returns>true if successful, false otherwise.</returns>
        public bool SaveToStreamPEM(System.IO.Stream Stream, string Password)
        {
            return this.SaveToStreamPEM(Stream, Password, 28675, SBSymmetricCrypto.TSBSymmetricCryptoMode.cmCBC);
        }

        /// <summary>
        /// Save certificates to a stream in PEM format.
        /// </summary>
        /// <param name="Stream">Stream to save certificates to.</param>
        /// <param name="Password">Encryption password.</param>
        /// <param name="EncryptionAlgorithm">Encryption algorithm to use when encrypting private keys.</param>
        /// <param name="EncryptionMode">Encryption mode to use when encrypting private keys.</param>
        /// <returns>true if successful, false otherwise.</returns>
        public bool SaveToStreamPEM(System.IO.Stream Stream, string Password, int EncryptionAlgorithm, SBSymmetricCrypto.TSBSymmetricCryptoMode EncryptionMode)
        {
            byte[] Buffer = null;
            int Size = 0;
            SBUtils.__Global.SetLength(ref Buffer, 0);

            // A sizing call is made first, then the real save into a buffer of that size.
            this.SaveToBufferPEM(ref Buffer, ref Size, Password, EncryptionAlgorithm, EncryptionMode);

            SBUtils.__Global.SetLength(ref Buffer, Size);
            bool Result = this.SaveToBufferPEM(ref Buffer, ref Size, Password, EncryptionAlgorithm, EncryptionMode);
            if (Result)
                Stream.Write(Buffer, 0, Size);

            SBUtils.__Global.ReleaseArray(ref Buffer);
            return Result;
        }

        /// <summary>
        /// Import certificates from a buffer as a Java Key Store.
        /// </summary>
        /// <param name="Buffer">Buffer containing data.</param>
        /// <param name="Pass">Password for JKS file/buffer.</param>
        /// <param name="OnPasswordNeeded">Called to obtain a key password when the given one does not fit.</param>
        /// <returns>true if successful, false otherwise.</returns>
        public bool LoadFromBufferJKS(byte[] Buffer, string Pass, TElJKSPasswordEvent OnPasswordNeeded = null)
        {
            byte[] PrivateKey = null;

            SBUtils.__Global.CheckLicenseKey();

            bool Result = true;

            TElJKS JKSMessage = new TElJKS();

            try
            {
                int Position = 0;
                int Len = (Buffer != null) ? Buffer.Length : 0;
                if (JKSMessage.LoadFromBuffer(Buffer, Len, ref Position, Pass) == 0)
                {
                    for (int i = 0, h = JKSMessage.Entries_Count - 1; i <= h; i++)
                    {
                        // Trusted-certificate entries are added as is. A key entry with at least
                        // one certificate attaches its key to the first certificate, and the rest
                        // of that entry's chain is added without keys.
                        if (!JKSMessage.get_IsPrivateKey(i))
                            Add(JKSMessage.GetTrustedCertificate(i), true);
                        else if (JKSMessage[i] > 0)
                        {
                            TElX509Certificate C = JKSMessage.GetKeyCertificate(i, 0);

                            string Alias = JKSMessage.GetAlias(i);
                            bool PasswordOk = true;
                            string CurrPass = Pass;

                            // The store password is tried first. Then the handler is asked
                            // repeatedly until a password opens the key or the handler declines,
                            // in which case the certificate is still added without its key and the
                            // result is false.
                            while (!JKSMessage.GetPrivateKey(i, CurrPass, ref PrivateKey))
                            {
                                CurrPass = @"";

                                if (OnPasswordNeeded == null || !OnPasswordNeeded(Alias, ref CurrPass))
                                {
                                    PasswordOk = false;
                                    break;
                                }
                            }
                            if (PasswordOk)
                            {
                                try
                                {
                                    C.LoadKeyFromBuffer(PrivateKey);
                                }
                                catch (Exception E)
                                {
                                    if (SBUtils.__Global.DefaultExceptionHandler(E))
                                        throw;

                                    Result = false;
                                }
                            }
                            else
                                Result = false;
                            // The certificate is added even when its key could not be loaded.
                            Add(C, true);

                            for (int j = 1, h1 = JKSMessage[i] - 1; j <= h1; j++)
                            {
                                Add(JKSMessage.GetKeyCertificate(i, j), true);
                            }
                        }
                    }
                }
                else
                    Result = false;
            }
            finally
            {
                object JKSObj = JKSMessage;
                SBUtils.__Global.FreeAndNil(ref JKSObj);
            }

            return Result;
        }

        /// <summary>
        /// Save certificates to buffer as a Java Key Store.
        /// </summary>
        /// <param name="Buffer">Buffer to save to.</param>
        /// <param name="Pass">Password for the JKS file/buffer.</param>
        /// <param name="Size">Buffer size.</param>
        /// <returns>true if successful, false otherwise.</returns>
        public bool SaveToBufferJKS(ref byte[] Buffer, string Pass, ref int Size)
        {
            return this.SaveToBufferJKSEx(ref Buffer, Pass, ref Size, null);
        }

        /// <summary>
        /// Save certificates to buffer as a Java Key Store.
        /// </summary>
        /// <param name="Buffer">Buffer to save to.</param>
        /// <param name="Pass">Password for the JKS file/buffer.</param>
        /// <param name="Size">Buffer size.</param>
        /// <param name="OnAliasNeeded">Called to obtain an alias for each certificate.</param>
        /// <returns>true if successful, false otherwise.</returns>
        /// If OnAliasNeeded event handler is assigned and succeeds, it supplies the alias; otherwise, 
        /// a numbered alias is used.
        public bool SaveToBufferJKSEx(ref byte[] Buffer, string Pass, ref int Size, TElJKSAliasNeededEvent OnAliasNeeded)
        {
            byte[] PrivateKey = null;

            SBUtils.__Global.CheckLicenseKey();

            bool Result = false;
            // Generated aliases start at "alias1".
            int CurrAliasIndex = 1;

            TElJKS JKSMessage = new TElJKS();

            try
            {
                for (int i = 0, h = Count - 1; i <= h; i++)
                {
                    int j;

                    if (!this[i].PrivateKeyExists)
                    {
                        j = JKSMessage.AddTrustedCertificate(this[i]);
                        // The add methods return a count, so the new entry index is j - 1.
                        JKSMessage.SetAlias(j - 1, alu(this[i], OnAliasNeeded, ref CurrAliasIndex));
                    }
                    else
                    {
                        SBUtils.__Global.SetLength(ref PrivateKey, 0);
                        this[i].SaveKeyToBuffer(out PrivateKey);
                        // Every private key is protected with the store password.
                        j = JKSMessage.AddPrivateKey(Pass, PrivateKey);
                        JKSMessage.AddKeyCertificate(j - 1, this[i]);
                        JKSMessage.SetAlias(j - 1, alu(this[i], OnAliasNeeded, ref CurrAliasIndex));
                    }
                }

                // An empty buffer or a too-small Size is a size query. Size is set to the needed
                // length and false is returned, after the whole JKS has been assembled in memory.
                if ((Buffer == null || ((Buffer != null) ? Buffer.Length : 0) == 0) ||
                    ((Size < (int)(JKSMessage.GetSaveBufferSize()))))
                {
                    Size = (int)JKSMessage.GetSaveBufferSize();
                    return false;
                }
                else
                {
                    int Pos = 0;
                    
                    Result = JKSMessage.SaveToBuffer(ref Buffer, Size, ref Pos, Pass) == 0;
                    if (Result)
                        Size = Pos;
                }
            }
            finally
            {
                object JKSObj = JKSMessage;
                SBUtils.__Global.FreeAndNil(ref JKSObj);
            }

            return Result;
        }

        /// <summary>
        /// Import certificates from a stream as a Java Key Store.
        /// </summary>
        /// <param name="Stream">Stream to import from.</param>
        /// <param name="Pass">Password for the JKS file.</param>
        /// <param name="Count">Number of bytes to process.</param>
        /// <param name="OnPasswordNeeded">Called to obtain a key password when the given one does not fit.</param>
        /// <returns>true if successful, false otherwise.</returns>
        public bool LoadFromStreamJKS(System.IO.Stream Stream, string Pass, int Count = 0, TElJKSPasswordEvent OnPasswordNeeded = null)
        {
            byte[] Buffer = null;
            if (Count == 0)
                Count = (int)(Stream.Length - Stream.Position);
            else
                Count = (int)SBUtils.__Global.Min((long)Count, Stream.Length - Stream.Position);

            SBUtils.__Global.SetLength(ref Buffer, Count);
            Stream.Read(Buffer, 0, Count);
            bool Result = LoadFromBufferJKS(Buffer, Pass, OnPasswordNeeded);
            SBUtils.__Global.ReleaseArray(ref Buffer);

            return Result;
        }

        /// <summary>
        /// Save certificates to a stream as a Java Key Store.
        /// </summary>
        /// <param name="Stream">Stream to save to.</param>
        /// <param name="Pass">Password for the JKS file.</param>
        /// <returns>true if successful, false otherwise.</returns>
        public bool SaveToStreamJKS(System.IO.Stream Stream, string Pass)
        {
            return this.SaveToStreamJKSEx(Stream, Pass, null);
        }

        /// <summary>
        /// Save certificates to a stream as a Java Key Store.
        /// </summary>
        /// <param name="Stream">Stream to save to.</param>
        /// <param name="Pass">Password for the JKS file.</param>
        /// <param name="OnAliasNeeded">Called to obtain an alias for each certificate.</param>
        /// <returns>true if successful, false otherwise.</returns>
        public bool SaveToStreamJKSEx(System.IO.Stream Stream, string Pass, TElJKSAliasNeededEvent OnAliasNeeded)
        {
            byte[] Buffer = null;
            int Size = 0;
            SBUtils.__Global.SetLength(ref Buffer, 0);

            // Sizing pass. AliasNeededInt is passed in place of the caller's handler.
            this.SaveToBufferJKSEx(ref Buffer, Pass, ref Size, AliasNeededInt);
            SBUtils.__Global.SetLength(ref Buffer, Size);
            bool Result = this.SaveToBufferJKSEx(ref Buffer, Pass, ref Size, OnAliasNeeded);

            if (Result)
                Stream.Write(Buffer, 0, Size);

            SBUtils.__Global.ReleaseArray(ref Buffer);
            return Result;
        }

        /// <summary>
        /// Import certificates from a buffer in the PFX format.
        /// </summary>
        /// <param name="Buffer">Buffer containing data.</param>
        /// <param name="Password">Password for the PFX file/buffer.</param>
        /// <returns>SB_CERT_NO_ERROR if successful, otherwise an error code.</returns>
        public int LoadFromBufferPFX(byte[] Buffer, string Password)
        {
            SBUtils.__Global.CheckLicenseKey();

            TElPKCS12Message PKCSMessage = new TElPKCS12Message();
            // The provider manager is passed on only when one is set, leaving the message default
            // otherwise.
            if (FCryptoProviderManager != null)
                PKCSMessage.CryptoProviderManager = FCryptoProviderManager;
            PKCSMessage.Password = Password;
            // On a nonzero result nothing is added, and the code is returned.
            int Result = PKCSMessage.LoadFromBuffer(Buffer);

            if (Result == 0)
            {
                int j = PKCSMessage.Certificates.Count - 1;
                for (int i = 0; i <= j; i++)
                {
                    Add(PKCSMessage.Certificates[i], true);
                }
            }
            object Message = PKCSMessage;
            SBUtils.__Global.FreeAndNil(ref Message);
            return Result;
        }

        /// <summary>
        /// Save certificates to a buffer in the PFX format.
        /// </summary>
        /// <param name="Buffer">Buffer to save to.</param>
        /// <param name="Size">Size of buffer.</param>
        /// <param name="Password">Password to use when saving (for encryption).</param>
        /// <param name="KeyEncryptionAlgorithm">Encryption algorithm to use when encrypting private keys.</param>
        /// <param name="CertEncryptionAlgorithm">Encryption algorithm to use when encrypting certificates.</param>
        /// <returns>SB_CERT_NO_ERROR if successful, otherwise an error code.</returns>
        public int SaveToBufferPFX(ref byte[] Buffer, ref int Size, string Password,
            int KeyEncryptionAlgorithm, int CertEncryptionAlgorithm)
        {
            SBUtils.__Global.CheckLicenseKey();

            TElPKCS12Message PKCSMessage = new TElPKCS12Message();
            PKCSMessage.Password = Password;
            PKCSMessage.KeyEncryptionAlgorithm = KeyEncryptionAlgorithm;
            PKCSMessage.CertEncryptionAlgorithm = CertEncryptionAlgorithm;
            // 2048 iterations are used for key derivation from the password.
            PKCSMessage.Iterations = 2048;

            for (int i = 0, f = this.Count - 1; i <= f; i++)
            {
                PKCSMessage.Certificates.Add(this[i], true);
            }
            int Result = PKCSMessage.SaveToBuffer(ref Buffer, ref Size);
            object Message = PKCSMessage;
            SBUtils.__Global.FreeAndNil(ref Message);
            return Result;
        }

        /// <summary>
        /// Save certificates to a buffer in the PFX format.
        /// </summary>
        /// <param name="Buffer">Buffer to save to.</param>
        /// <param name="StartIndex">Starting index to save to.</param>
        /// <param name="Size">Size of buffer.</param>
        /// <param name="Password">Password to use when saving (for encryption).</param>
        /// <returns>SB_CERT_NO_ERROR if successful, otherwise an error code.</returns>
        public int SaveToBufferPFX(ref byte[] Buffer, int StartIndex, ref int Size, string Password)
        {
            byte[] TempBuf = null;
            SBUtils.__Global.SetLength(ref TempBuf, Size);

            // Default key and certificate encryption algorithm identifiers, shared with
            // SaveToStreamPFX.
            int Result = this.SaveToBufferPFX(ref TempBuf, ref Size , Password, 29187, 29189);
            if (Result == 0)
            {
                SBUtils.__Global.SBMove(TempBuf, 0, Buffer, StartIndex, Size);
            }

            SBUtils.__Global.ReleaseArray(ref TempBuf);
            return Result;
        }

        /// <summary>
        /// Import certificates from a stream in the PFX format.
        /// </summary>
        /// <param name="Stream">Stream to import from.</param>
        /// <param name="Password">Password for the PFX file/stream.</param>
        /// <param name="Count">The number of bytes to process.</param>
        /// <returns>SB_CERT_NO_ERROR if successful, otherwise an error code.</returns>
        public int LoadFromStreamPFX(System.IO.Stream Stream, string Password, int Count = 0)
        {
            byte[] Buffer = null;
            if (Count == 0)
                Count = (int)(Stream.Length - Stream.Position);
            else
                Count = (int)SBUtils.__Global.Min((long)Count, Stream.Length - Stream.Position);

            SBUtils.__Global.SetLength(ref Buffer, Count);
            Stream.Read(Buffer, 0, Count);
            int Result = LoadFromBufferPFX(Buffer, Password);
            SBUtils.__Global.ReleaseArray(ref Buffer);

            return Result;
        }

        /// <summary>
        /// Save certificates to a stream in the PFX format.
        /// </summary>
        /// <param name="Stream">Stream to save to.</param>
        /// <param name="Password">Password to use when saving (for encryption).</param>
        /// <param name="KeyEncryptionAlgorithm">Encryption algorithm to use when encrypting private keys.</param>
        /// <param name="CertEncryptionAlgorithm">Encryption algorithm to use when encrypting certificates.</param>
        /// <returns>SB_CERT_NO_ERROR if successful, otherwise an error code.</returns>
        public int SaveToStreamPFX(System.IO.Stream Stream, string Password,
            int KeyEncryptionAlgorithm, int CertEncryptionAlgorithm)
        {
           byte[] Buffer = null;
            int Size = 0;

            SBUtils.__Global.SetLength(ref Buffer, 0);

            // Sizing call first; the second call writes into a buffer of the reported size.
            this.SaveToBufferPFX(ref Buffer, ref Size, Password, KeyEncryptionAlgorithm, CertEncryptionAlgorithm);
            SBUtils.__Global.SetLength(ref Buffer, Size);
            int Result = this.SaveToBufferPFX(ref Buffer, ref Size, Password, KeyEncryptionAlgorithm, CertEncryptionAlgorithm);
            if (Result == 0)
                Stream.Write(Buffer, 0, Size);

            SBUtils.__Global.ReleaseArray(ref Buffer);
            return Result;
        }

        /// <summary>
        /// Save certificates in the PFX format.
        /// </summary>
        /// <param name="Stream">Stream to save to.</param>
        /// <param name="Password">Password to use when saving (for encryption).</param>
        /// <returns>SB_CERT_NO_ERROR if successful, otherwise an error code.</returns>
        public int SaveToStreamPFX(System.IO.Stream Stream, string Password)
        {
            return this.SaveToStreamPFX(Stream, Password, 29187, 29189);
        }



        /// <summary>
        /// Import certificates from a buffer in the PKI Path format.
        /// </summary>
        /// <param name="Buffer">Buffer containing data.</param>
        /// <returns>true if successful, false otherwise.</returns>
        /// Note that this function does not clear the storage.
        public bool LoadFromBufferPkiPath(byte[] Buffer)
        {
            byte[] RawCert = null;
            TElASN1ConstrainedTag CertList = TElASN1ConstrainedTag.CreateInstance();
            try
            {
                bool Err = CertList.LoadFromBuffer(Buffer);
                if (!Err)
                    return Err;

                if (CertList.Count != 1)
                    return Err;

                // The outer wrapper is replaced by its inner sequence. The finally block then
                // frees the inner reference rather than the object created above.
                CertList = CertList.GetField(0) as TElASN1ConstrainedTag;

                if (!CertList.CheckType(48, true))
                    return Err;

                for (int i = 0, j = CertList.Count - 1; i <= j; i++)
                {
                    TElASN1ConstrainedTag Tag = CertList.GetField(i) as TElASN1ConstrainedTag;

                    int RawCertSize = 0;
                    // The first save with size 0 only reports the needed size; the second fills
                    // the buffer.
                    SBUtils.__Global.SetLength(ref RawCert, RawCertSize);
                    Tag.SaveToBuffer(ref RawCert, ref RawCertSize);

                    SBUtils.__Global.SetLength(ref RawCert, RawCertSize);
                    Err = Tag.SaveToBuffer(ref RawCert, ref RawCertSize);
                    SBUtils.__Global.SetLength(ref RawCert, RawCertSize);

                    if (!Err)
                        return Err;

                    TElX509Certificate Cert = new TElX509Certificate((TSBComponentBase)null);
                    try
                    {
                        Cert.LoadFromBuffer(RawCert);
                        Add(Cert, true);
                    }
                    finally
                    {
                        object CertObj = Cert;
                        SBUtils.__Global.FreeAndNil(ref CertObj);
                    }
                }

                return true;
            }
            finally
            {
                object ListObj = CertList;
                SBUtils.__Global.FreeAndNil(ref ListObj);
                SBUtils.__Global.ReleaseArray(ref RawCert);
            }
        }

        /// <summary>
        /// Save certificates to a buffer in the PKI Path format.
        /// </summary>
        /// <param name="Buffer">Buffer to save to.</param>
        /// <param name="StartIndex">Starting index to save to.</param>
        /// <param name="Size">Buffer size.</param>
        /// <returns>true if successful, false otherwise.</returns>
        public bool SaveToBufferPkiPath(ref byte[] Buffer, int StartIndex, ref int Size)
        {
            TElASN1ConstrainedTag CertList = TElASN1ConstrainedTag.CreateInstance();
            try
            {
                CertList.TagId = 48;

                for (int i = 0, j = Count - 1; i <= j; i++)
                {
                    TElX509Certificate Cert = this[i];
                    TElASN1SimpleTag Tag = CertList.GetField(CertList.AddField(false)) as TElASN1SimpleTag;
                    // Each certificate's DER already carries its own tag and length, so the field
                    // writes only the raw bytes with no extra header.
                    Tag.WriteHeader = false;
                    Tag.Content = Cert.CertificateBinary;
                }

                return CertList.SaveToBuffer(ref Buffer, StartIndex, ref Size);
            }
            finally
            {
                object ListObj = CertList;
                SBUtils.__Global.FreeAndNil(ref ListObj);
            }
        }

        /// <summary>
        /// Import certificates from a stream in the PKI Path format.
        /// </summary>
        /// <param name="Stream">Buffer to load from.</param>
        /// <param name="Count">Number of bytes to process. Use 0 to read all.</param>
        /// <returns>true if successful, false otherwise.</returns>
        /// Note that this function does not clear the storage.
        public bool LoadFromStreamPkiPath(System.IO.Stream Stream, int Count = 0)
        {
            byte[] Buffer = null;
            bool Result = false;
            if (Count == 0)
                Count = (int)(Stream.Length - Stream.Position);
            else
                Count = (int)SBUtils.__Global.Min((long)Count, Stream.Length - Stream.Position);

            SBUtils.__Global.SetLength(ref Buffer, Count);
            Stream.Read(Buffer, 0, Count);
            Result = LoadFromBufferPkiPath(Buffer);
            SBUtils.__Global.ReleaseArray(ref Buffer);

            return Result;
        }

        /// <summary>
        /// Save certificates to a stream in the PKI Path format.
        /// </summary>
        /// <param name="Stream">Stream to save to.</param>
        /// <returns>true if successful, false otherwise.</returns>
        public bool SaveToStreamPkiPath(System.IO.Stream Stream)
        {
            byte[] Buffer = null;
            int Size = 0;
            SBUtils.__Global.SetLength(ref Buffer, 0);

            // Sizing call, then the real save.
            this.SaveToBufferPkiPath(ref Buffer, 0, ref Size);
            SBUtils.__Global.SetLength(ref Buffer, Size);
            bool Result = this.SaveToBufferPkiPath(ref Buffer, 0, ref Size);

            if (Result)
                Stream.Write(Buffer, 0, Size);

            SBUtils.__Global.ReleaseArray(ref Buffer);
            return Result;
        }

        /// <summary>
        /// Build a certificate chain for the given certificate.
        /// </summary>
        /// <param name="Certificate">Certificate to build chain of.</param>
        /// <returns>Result of building</returns>
        public TElX509CertificateChain BuildChain(TElX509Certificate Certificate)
        {
            // The chain starts with the given certificate and follows issuer names through the
            // store using the first certificate whose subject matches. It stops when no issuer is
            // found, or when a certificate already in the chain comes up again, which ends
            // self-signed roots and loops.
            TElX509CertificateChain Result = new TElX509CertificateChain((TSBComponentBase)null);

            TElX509Certificate Cert = Certificate;

            if (Cert != null)
            {
                System.Collections.ArrayList Added = new System.Collections.ArrayList();
                try
                {
                    TElX509Certificate Previous = Cert;

                    AddToChain(Result, Cert);
                    Added.Add(Cert);

                    TElCertificateLookup Lookup = new TElCertificateLookup((System.ComponentModel.Component)null);
                    try
                    {
                        Lookup.SubjectRDN.Assign(Cert.IssuerRDN);
                        Lookup.Criteria = TSBLookupCriteria.lcSubject;
                        Lookup.Options = TSBLookupOptions.loSearchCA | TSBLookupOptions.loNoLinkSearch;

                        int Pos = FindFirst(Lookup);

                        while (Pos != -1)
                        {
                            Cert = this[Pos];

                            if (Added.IndexOf(Cert) >= 0)
                                break;

                            // Guards against adding the same object twice in a row. The IndexOf
                            // check above already stops on repeats.
                            if (Cert != Previous)
                            {
                                AddToChain(Result, Cert);
                                Added.Add(Cert);
                            }

                            Previous = Cert;
                            Lookup.SubjectRDN.Assign(Cert.IssuerRDN);
                            Pos = FindFirst(Lookup);
                        }
                    }
                    finally
                    {
                        object LookupObj = Lookup;
                        SBUtils.__Global.FreeAndNil(ref LookupObj);
                    }
                }
                finally
                {
                    object AddedObj = Added;
                    SBUtils.__Global.FreeAndNil(ref AddedObj);
                }
            }

            return Result;
        }

        /// <summary>
        /// Build a certificate chain identified by the index.
        /// </summary>
        /// <param name="ChainIndex">Index to build chain of.</param>
        /// <returns>Result of building, or null if the index is beyond ChainCount.</returns>
        public TElX509CertificateChain BuildChain(int ChainIndex)
        {
            TElX509CertificateChain Result;

            // A negative ChainIndex is not caught here, but get_Chains then returns -1.
            if (ChainIndex > ChainCount - 1)
                Result = null;
            else
                Result = BuildChain(this[this.get_Chains(ChainIndex)]);

            return Result;
        }

        /// <summary>
        /// Find a certificate in the storage.
        /// </summary>
        /// <param name="Certificate">Certificate to find.</param>
        /// <returns>Certificate index if found, -1 otherwise.</returns>
        /// The certificates are compared by their binary contents. The routine returns the first
        /// certificate found.
        public virtual int IndexOf(TElX509Certificate Certificate)
        {
            for (int i = 0, h = Count - 1; i <= h; i++)
            {
                TElX509Certificate c = this[i];
                if (SBUtils.__Global.CompareMem(c.CertificateBinary, Certificate.CertificateBinary))
                    return i;
            }

            return -1;
        }

        /// <summary>
        /// Determines whether the certificate is in the storage
        /// </summary>
        /// <param name="Certificate">Certificate to find in the storage</param>
        /// <returns>true if the certificate is found, false otherwise.</returns>
        public bool IsPresent(TElX509Certificate Certificate)
        {
            int Index = IndexOf(Certificate);
            return Index >= 0;
        }

        /// <summary>
        /// Clear all certificates in the storage.
        /// </summary>
        /// Call this routine to wipe the entire storage.
        public virtual void Clear()
        {
            while (Count > 0)
            {
                // Removes from the end, so indexes of the remaining entries stay valid on each
                // step.
                Remove(Count - 1);
            }
            FRebuildChains = true;
        }

        /// <summary>
        /// Finds a certificate in this storage by SHA-1 Digest.
        /// </summary>
        /// <param name="Digest">Certificate to find in the storage.</param>
        /// <returns>Returns index or -1 if fails.</returns>
        public int FindByHashSHA1(TMessageDigest160 Digest)
        {
            int result = -1;
            for (int i = 0, j = GetCount() - 1; i <= j; i++)
            {
                TElX509Certificate C = GetCertificates(i);
                TMessageDigest160 Hash = SBSHA.__Global.HashSHA1(C.CertificateBinary, (uint)((C.CertificateBinary != null) ? C.CertificateBinary.Length : 0));
                if (SBUtils.__Global.CompareMD160(Hash, Digest))
                {
                    result = i;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Finds a certificate in this storage by MD5 Digest.
        /// </summary>
        /// <param name="Digest">Certificate to find in the storage.</param>
        /// <returns>Returns index or -1 if fails.</returns>
        public int FindByHashMD5(TMessageDigest128 Digest)
        {
            int result = -1;
            // The local Count hides the property inside this loop.
            for (int nCnt = 0, Count = GetCount() - 1; nCnt <= Count; nCnt++)
            {
                // compare for the same hash
                TElX509Certificate C = GetCertificates(nCnt);
                TMessageDigest128 Hash = SBMD.__Global.HashMD5(C.CertificateBinary, (uint)((C.CertificateBinary != null) ? C.CertificateBinary.Length : 0));
                if (SBUtils.__Global.CompareMD128(Hash, Digest))
                {
                    result = nCnt;

                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Get index of certificate issuer.
        /// </summary>
        /// <param name="Certificate">Certificate to get certificate issuer of.</param>
        /// <returns>
        /// Returns index of storage's certificate which is issuer for this certificate.
        /// </returns>
        public virtual int GetIssuerCertificate(TElX509Certificate Certificate)
        {
            int result = -1;
            for (int nCnt = 0, Count = GetCount() - 1; nCnt <= Count; nCnt++)
            {
                TElX509Certificate C = GetCertificates(nCnt);

                // The first stored issuer that is not the certificate itself, compared by MD5, is
                // returned. A self-signed certificate does not find itself.
                if (__Global.IsIssuerCertificate(Certificate, C, (Options & 1) == 1))
                {
                    TMessageDigest128 h1 = Certificate.GetHashMD5();
                    TMessageDigest128 h2 = C.GetHashMD5();

                    if (!SBUtils.__Global.CompareMD128(h1, h2))
                    {
                        result = nCnt;
                        return result;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Get all certificates from this storage that are potential issuers for the certificate.
        /// </summary>
        /// <param name="Certificate">Certificate to get issuers for.</param>
        /// <param name="List">List to store issuer certificates in.</param>
        /// <param name="ExcludeDuplicates">If true, the routine does not add a certificate to the List if it is already there.</param>
        public virtual void GetIssuerCertificates(TElX509Certificate Certificate, System.Collections.ArrayList List, bool ExcludeDuplicates)
        {
            for (int i = 0, h = GetCount() - 1; i <= h; i++)
            {
                TElX509Certificate C = GetCertificates(i);
                // SameCertificate excludes the certificate itself, so a self-signed certificate is
                // not listed as its own issuer.
                if (__Global.IsIssuerCertificate(Certificate, C, (Options & 1) == 1) && !Certificate.SameCertificate(C))
                {
                    if (ExcludeDuplicates)
                    {
                        bool found = false;

                        for (int l = 0, h1 = List.Count - 1; l <= h1; l++)
                        {
                            if ((List[l] as TElX509Certificate).SameCertificate(C))
                            {
                                found = true;
                                break;
                            }
                        }
                        if (!found)
                            List.Add(C);
                    }
                    else
                        List.Add(C);
                }
            }
        }

        // intended to be implemented at the child classes
        /// <summary>
        /// Returns metaclass of storage (TElMemoryCertStorage, TElFileCertStorage etc.)
        /// </summary>
        public virtual TElCustomCertStorage.MetaClass GetMetaClass()
        {
            return MetaClass.fInstance;
        }

        public static bool IsReadOnly()
        {
            return MetaClass.fInstance.IsReadOnly();
        }

        /// <summary>
        /// Find first matching certificate in the storage.
        /// </summary>
        /// <param name="Lookup">Lookup object determines the search criteria.</param>
        /// <returns>Index of the found certificate.</returns>
        /// See TElCertificateLookup.
        public int FindFirst(TElCertificateLookup Lookup)
        {
            // Resetting the lookup's position makes FindNext start from the first certificate.
            Lookup.FLastIndex = -1;
            return FindNext(Lookup);
        }

        /// <summary>
        /// Find next matching certificate in the storage.
        /// </summary>
        /// <param name="Lookup">Lookup object determines the search criteria.</param>
        /// <returns>Index of the found certificate.</returns>
        /// See TElCertificateLookup.
        public int FindNext(TElCertificateLookup Lookup)
        {
            return Lookup.FindNext(this);
        }

        /// <summary>
        /// Import certificates from the certificate chain.
        /// </summary>
        /// <param name="Chain">Chain to import certificates from.</param>
        public virtual void ImportFrom(TElX509CertificateChain Chain)
        {
            ImportFrom(Chain, true);
        }

        /// <summary>
        /// Import certificates from the certificate chain.
        /// </summary>
        /// <param name="Chain">Chain to import certificates from.</param>
        /// <param name="ImportEndEntity">If true, the routine will import end-entity certificate.</param>
        public virtual void ImportFrom(TElX509CertificateChain Chain, bool ImportEndEntity)
        {
            // Chain index 0 is treated as the end-entity certificate, so starting at 1 skips it.
            int first = ImportEndEntity ? 0 : 1;

            for (int i = first, h = Chain.Count - 1; i <= h; i++)
            {
                // Certificates already present, found by SHA-1 and then equality, are not added
                // again.
                if (!this.Contains(Chain[i]))
                    Add(Chain[i], true);
            }
        }

        /// <summary>
        /// Enters a critical section for accessing certificate storage.
        /// </summary>
        public void BeginRead()
        {
            FSharedResource.WaitToRead();
        }

        /// <summary>
        /// Determines whether the storage contains the certificate.
        /// </summary>
        public bool Contains(TElX509Certificate Certificate)
        {
            bool Result = false;
            // The SHA-1 lookup finds the first candidate, and Equals then confirms it.
            int j = FindByHashSHA1(Certificate.GetHashSHA1());
            if (j != -1)
            {
                Result = Certificate.Equals(this[j]);
            }
            return Result;
        }

        /// <summary>
        /// Leaves a critical section for accessing certificate storage.
        /// </summary>
        public void EndRead()
        {
            FSharedResource.Done();
        }

        /// <summary>
        /// Returns count of certificates in the storage.
        /// </summary>
        public int Count { get { return GetCount(); } }

        /// <summary>
        /// Returns count of chains in the storage.
        /// </summary>
        public int ChainCount { get { return GetChainCount(); } }

        /// <summary>
        /// Contains a list of the certificates in this store.
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("Certificates")]
        public TElX509Certificate this[int Index] { get { return GetCertificates(Index); } }

        /// <summary>
        /// Contains a list of the zero-based indexes for certificates in chains.
        /// </summary>
        public int get_Chains(int Index)
        {
            return GetChain(Index);
        }

        /// <summary>
        /// Reference to CRL object used to check certificates.
        /// </summary>
        public TElAbstractCRL CRL { get { return FCRL; } set { this.SetCRL(value); } }

        /// <summary>
        /// Crypto provider manager, containing a set of known crypto providers.
        /// </summary>
        public TElCustomCryptoProviderManager CryptoProviderManager { get { return FCryptoProviderManager; } set { this.SetCryptoProviderManager(value); } }

        /// <summary>
        /// The set of storage options.
        /// </summary>
        public short Options { get { return FOptions; } set { FOptions = value; } }

        #region MetaClass class

        /// <summary>
        /// Class containing methods and constants for access to class methods.
        /// </summary>
        public class MetaClass
        {
            internal static readonly MetaClass fInstance = new MetaClass();

            /// <summary>
            /// Public default constructor for MetaClass
            /// </summary>
            public MetaClass()
            {
            }

            /// <summary>
            /// The singletone static instance of this class.
            /// </summary>
            public static MetaClass Instance { get { return fInstance; } }

            /// <summary>
            /// The actual type defined by the MetaClass' instance. 
            /// </summary>
            public virtual Type ActualType { get { return typeof(TElCustomCertStorage); } }

            /// <summary>
            /// Creates an instance of the actual type; not available for the abstract storage.
            /// </summary>
            public object @new(System.ComponentModel.Component Owner)
            {
                throw new System.Exception(@"abstract method");
            }

            // Same as above, just creating nil-owned instance
            public object @new()
            {
                throw new System.Exception(@"abstract method");
            }

            public virtual bool IsReadOnly()
            {
                return false;
            }
        }

        #endregion
    }
}
