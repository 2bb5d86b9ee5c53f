/*
 * Produces signed, DER-encoded certificate revocation lists by adding save methods to
 * TElCertificateRevocationList. SaveToBuffer picks a signature algorithm from the signing
 * certificate's key type and PreferredHashAlgorithm, and copies the certificate's subject into the
 * issuer. It then builds the three-part ASN.1 CRL sequence and signs the encoded to-be-signed part
 * through SignCertList. The stream methods call the buffer methods twice, first to learn the size
 * and then to fill a buffer of that size, while the out overloads pass Size -1 so one call
 * allocates exactly. A full save leaves the signed bytes in FTBS, the signature in FSignature and
 * the whole encoding in FCRLBinary.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;
using SBTypes;
using SBUtils;
using SBX509;
using SBASN1Tree;
using SBCryptoProv;
using SBPublicKeyCrypto;
using SBCRL;
using SBAlgorithmIdentifier;
using SBPEM;

namespace SBCRLEx
{
	
	[ComVisible(true)]
    public class __Global
    {
        /// <summary>
        /// Message for the EElCRLError that SignCertList throws when no signing engine is created
        /// for the algorithm or the certificate has no key material.
        /// </summary>
        internal const string SCryptoOrKeyMaterialEmpty = "Cryptographic engine or Key Material are empty";

        public __Global()
        {
        }
    }

    [ComVisible(true)]
    public class Unit : __Global
    {
        public Unit()
        {
        }
    }
    
    [PopulateAsyncMethods(true)]
    [ComVisible(true)]
    public class TElCertificateRevocationListEx : TElCertificateRevocationList
    {
    	/// <summary>
    	/// Matched against fixed values in SaveToBuffer's switches; the constructor's 32767 matches
    	/// none of them, so each key type falls to its default algorithm until the property is set.
    	/// </summary>
    	private int FPreferredHashAlg;
    	/// <summary>
    	/// Copy of the bytes last signed by a full, non-probe SignCertList call; while it is
    	/// non-empty, GetTBS returns a clone of it instead of the inherited result.
    	/// </summary>
    	private byte[] FTBS;
    	
    	/// <summary>
    	/// Signs Buffer with the certificate's key under FSignatureAlgorithm and returns the
    	/// signature. With SizeCheck true only the length matters: the result is zero-filled and
    	/// FTBS and FSignature are left unchanged, so a size probe leaves no trace on the stored
    	/// CRL.
    	/// </summary>
    	protected byte[] SignCertList(byte[] Buffer, TElX509Certificate Certificate, bool SizeCheck)
    	{
    		TElPublicKeyCrypto CNG = default(TElPublicKeyCrypto);
    		TElPublicKeyMaterial KeyMaterial = default(TElPublicKeyMaterial);
    		object toFree;
    		
    		// The factory is needed only to create the engine and is freed straight after, whether
    		// or not creation succeeds.
    		TElPublicKeyCryptoFactory tmpFactory = new TElPublicKeyCryptoFactory((TElCustomCryptoProvider)null);
    		try
    		{
    		  CNG = tmpFactory.CreateInstance(FSignatureAlgorithm.Algorithm);
    		  KeyMaterial = Certificate.KeyMaterial;
    		}
    		finally
    		{
    		  toFree = tmpFactory;
    		  SBUtils.__Global.FreeAndNil(ref toFree);
    		  tmpFactory = null;
    		}
    		
    		if ((CNG == null) || (KeyMaterial == null))
    			throw new EElCRLError(__Global.SCryptoOrKeyMaterialEmpty);
    			
    		int n;
    		byte[] temp = default(byte[]);
    		try
    		{
    			// Parameters are loaded into both key material and engine before signing, so
    			// settings taken from the identifier, such as PSS parameters copied in
    			// SaveToBuffer, reach both.
    			KeyMaterial.LoadParameters(FSignatureAlgorithm);
    			CNG.KeyMaterial = KeyMaterial; 
    			if (CNG is TElRSAPublicKeyCrypto)
    				((TElRSAPublicKeyCrypto)CNG).UseAlgorithmPrefix = true;
    			CNG.LoadParameters(FSignatureAlgorithm);
    			// first - calculate the length of the output
    			n = 0;
    			CNG.SignDetached(Buffer, 0, (Buffer == null ? 0 : Buffer.Length), ref temp, 0, ref n);
    			SBUtils.__Global.SetLength(ref temp, n);
    			// now rewrite at full length
    			if (!SizeCheck)
    			{
    				// This second call writes the signature into temp, now n bytes long, and the
    				// array is then trimmed to the n the call reports.
    				CNG.SignDetached(Buffer, 0, (Buffer == null ? 0 : Buffer.Length), ref temp, 0, ref n);
    				SBUtils.__Global.SetLength(ref temp, n);
    				// The input and the signature are copied into the fields only on this path, so
    				// GetTBS and FSignature reflect the last real signing.
    				SBUtils.__Global.SetLength(ref FTBS, (Buffer == null ? 0 : Buffer.Length));
    				SBUtils.__Global.SetLength(ref FSignature, n);
    				SBUtils.__Global.SBMove(Buffer, 0, FTBS, 0, (FTBS == null ? 0 : FTBS.Length));
    				SBUtils.__Global.SBMove(temp, 0, FSignature, 0, (FSignature == null ? 0 : FSignature.Length));
    			}
    			else
    			{
      				// Probe result: n zero bytes, a placeholder with the signature's length,
      				// produced without a second signing call.
      				SBUtils.__Global.FillChar(temp, n, 0, 0);
    			}
    		}
    		finally
    		{
    		  // The engine is freed on every path, including when signing throws.
    		  toFree = CNG;
    		  SBUtils.__Global.FreeAndNil(ref toFree);
    		  CNG = null;
    		}		

    		return temp;
    	}
    	
        /// <summary>
        /// Falls back to the inherited encoding while no full signing has happened, for example
        /// before the first successful SaveToBuffer.
        /// </summary>
        protected internal override byte[] GetTBS()
        {
          return ((FTBS == null ? 0 : FTBS.Length) > 0)? SBUtils.__Global.CloneArray(FTBS) : base.GetTBS();
        }
    	
        public TElCertificateRevocationListEx(Component Owner)
        {
          FPreferredHashAlg = 32767;
        }

        public TElCertificateRevocationListEx()
          : this((Component)null)
        {
        }

        /// <summary>
        /// Size -1 tells the full overload to size Buffer itself to the exact encoding, so this
        /// form never returns the too-small code.
        /// </summary>
        public int SaveToBuffer(out byte[] Buffer, TElX509Certificate Certificate)
        {
          int Size = -1;
          Buffer = null;
          return SaveToBuffer(ref Buffer, ref Size, Certificate);
        }

        /// <summary>
        /// Returns 0 on success or a nonzero code. Size is in/out: -1 means allocate here; 0 means
        /// a probe, where the signature is a zero-filled placeholder and the call returns the
        /// too-small code with Size set to the needed length plus 32; any other value is the
        /// capacity of Buffer.
        /// </summary>
        public int SaveToBuffer(ref byte[] Buffer, ref int Size, TElX509Certificate Certificate)
        {
          int Result = 0;
          byte[] CertList = null;
          int algId;

          TElASN1ConstrainedTag tag = null;
          TElASN1ConstrainedTag CRLTag = null;
          TElASN1ConstrainedTag SigTag = null;
          TElASN1SimpleTag SignatureTag = null;
          int l;
          object toFree;

          // The license checks run first and throw rather than return a code.
          SBUtils.__Global.CheckLicenseKey(5);
          if (!SBUtils.__Global.SwSPackageIncluded(1))
            throw new EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");                  

          try
          {
            // A certificate without a private key cannot sign, so a code is returned before
            // FSignatureAlgorithm or FIssuer are touched.
            if (!Certificate.PrivateKeyExists)
              return 8714;
            
            // The identifier comes from the key type and PreferredHashAlgorithm; an unmatched
            // preference takes each switch's default, key types 11, 23 and 24 ignore the
            // preference, and any other key type returns a code.
            if (Certificate.PublicKeyAlgorithm == 0)
            {
              switch (FPreferredHashAlg)
              {
                case 28929:
                  algId = 3;
                  break;

                case 28930:
                  algId = 2;
                  break;

                case 28931:
                  algId = 1;
                  break;

                case 28932:
                  algId = 8;
                  break;

                case 28933:
                  algId = 9;
                  break;

                case 28934:
                  algId = 10;
                  break;

                case 28935:
                  algId = 7;
                  break;

                case 28937:
                  algId = 13;
                  break;

                case 28943:
                  algId = 48;
                  break;

                case 28944:
                  algId = 50;
                  break;

                case 28945:
                  algId = 51;
                  break;

                case 28946:
                  algId = 49;
                  break;

                case 28947:
                  algId = 62;
                  break;

                case 28948:
                  algId = 63;
                  break;

                case 28949:
                  algId = 64;
                  break;

                case 28950:
                  algId = 65;
                  break;

                case 28951:
                  algId = 66;
                  break;

                case 28952:
                  algId = 67;
                  break;

                case 28953:
                  algId = 68;
                  break;

                case 28954:
                  algId = 69;
                  break;

                default:
                  algId = 3;
                  break;
              }
            }
            else if (Certificate.PublicKeyAlgorithm == 11)
              algId = 11;
            else if (Certificate.PublicKeyAlgorithm == 4)
            {
              // The same preference values map to this key type's identifiers, but fewer of them
              // are accepted; the rest take the default.
              switch (FPreferredHashAlg)
              {
                case 28929:
                  algId = 5;
                  break;
                  
                case 28935:
                  algId = 34;
                  break;

                case 28932:
                  algId = 35;
                  break;

                case 28943:
                  algId = 60;
                  break;

                case 28946:
                  algId = 61;
                  break;

                case 28949:
                  algId = 86;
                  break;

                case 28950:
                  algId = 87;
                  break;
                  
                default:
                  algId = 5;
                  break;
              }
            }
            else if (Certificate.PublicKeyAlgorithm == 21)
            {
              switch (FPreferredHashAlg)
              {
                case 28929:
                  algId = 15;
                  break;

                case 28935:
                  algId = 17;
                  break;
                  
                case 28932:
                  algId = 18;
                  break;

                case 28933:
                  algId = 19;
                  break;

                case 28934:
                  algId = 20;
                  break;

                case 28937:
                  algId = 32;
                  break;

                case 28943:
                  algId = 56;
                  break;

                case 28944:
                  algId = 58;
                  break;

                case 28945:
                  algId = 59;
                  break;

                case 28946:
                  algId = 57;
                  break;

                case 28947:
                  algId = 78;
                  break;

                case 28948:
                  algId = 79;
                  break;

                case 28949:
                  algId = 80;
                  break;

                case 28950:
                  algId = 81;
                  break;

                case 28951:
                  algId = 82;
                  break;

                case 28952:
                  algId = 83;
                  break;

                case 28953:
                  algId = 84;
                  break;

                case 28954:
                  algId = 85;
                  break;
                  
                default:
                  algId = 15;
                  break;
              }
            }
            else if (Certificate.PublicKeyAlgorithm == 23)
              algId = 25;
            else if (Certificate.PublicKeyAlgorithm == 24)
              algId = 26;
            else
              return 8715;

            // The previous identifier is freed before replacement, so if creation then fails,
            // FSignatureAlgorithm stays null.
            if (FSignatureAlgorithm != null)
            {
              toFree = FSignatureAlgorithm;
              SBUtils.__Global.FreeAndNil(ref toFree);
              FSignatureAlgorithm = null;
            }
            try
            {
              FSignatureAlgorithm = TElAlgorithmIdentifier.CreateByAlgorithm(algId);
            }
            catch (Exception E)
            {
              // Unless the default handler asks for a rethrow, the failure becomes a return code.
              if (SBUtils.__Global.DefaultExceptionHandler(E))
                throw;
              return 8706;
            }

            // When both are RSA-PSS, the certificate's identifier is copied in so the CRL
            // signature uses the same PSS parameters as the key.
            if ((FSignatureAlgorithm is TElRSAPSSAlgorithmIdentifier) && (Certificate.PublicKeyAlgorithmIdentifier is TElRSAPSSAlgorithmIdentifier))
              FSignatureAlgorithm.Assign(Certificate.PublicKeyAlgorithmIdentifier);
              
            // The issuer becomes an element-by-element copy of the signing certificate's subject,
            // using cloned byte arrays so later changes to the certificate do not alter it.
            FIssuer.Count = Certificate.SubjectRDN.Count;
            for (int I = 0, stop_2 = Certificate.SubjectRDN.Count - 1; I <= stop_2; I++)
            {
              FIssuer.set_OIDs(I, SBUtils.__Global.CloneArray(Certificate.SubjectRDN.get_OIDs(I)));
              FIssuer[I] = SBUtils.__Global.CloneArray(Certificate.SubjectRDN[I]);
              FIssuer.set_Tags(I, Certificate.SubjectRDN.get_Tags(I));
              FIssuer.set_Groups(I, Certificate.SubjectRDN.get_Groups(I));
            }

            // The CRL is an ASN.1 SEQUENCE (tag 48) of three fields in this order: the
            // to-be-signed list filled by SaveCertList, the signature algorithm, and a BIT STRING
            // (tag 3) that receives the signature after signing.
            tag = TElASN1ConstrainedTag.CreateInstance(); 
              tag.TagId = 48;

              CRLTag = (TElASN1ConstrainedTag)tag.GetField(tag.AddField(true));
                SaveCertList(CRLTag, Certificate);

              SigTag = (TElASN1ConstrainedTag)tag.GetField(tag.AddField(true));
                FSignatureAlgorithm.SaveToTag(SigTag);

              SignatureTag = (TElASN1SimpleTag)tag.GetField(tag.AddField(false));
              SignatureTag.TagId = 3;

            // Only CRLTag is encoded here, because the signature covers just the to-be-signed
            // part.
            l = 0;
            SBUtils.__Global.SetLength(ref CertList, 0);
            // first - calculate the length of the output without signature.
            CRLTag.SaveToBuffer(ref CertList, ref l);
            SBUtils.__Global.SetLength(ref CertList, l);

            // second -- re-save the certificate list
            CRLTag.SaveToBuffer(ref CertList, ref l);
            SBUtils.__Global.SetLength(ref CertList, l);
            
            try
            {
              // The leading zero byte is the BIT STRING's unused-bits count. Size 0 marks a probe,
              // so SignCertList returns a placeholder of the right length and the encoded total
              // still matches a real save.
              SignatureTag.Content = SBUtils.__Global.SBConcatArrays((byte)0, SignCertList(CertList, Certificate, (Size == 0)));
            }
            catch (Exception E)
            {
              if (SBUtils.__Global.DefaultExceptionHandler(E))
                throw;
              return 8715;
            }

            if ((SignatureTag.Content == null ? 0 : SignatureTag.Content.Length) == 0)
              Result = 8716;
            else
            {
              // l starts at 0, so this pass only measures the full encoding, in the same two-pass
              // pattern used for CertList.
              l = 0;
              SBUtils.__Global.SetLength(ref Buffer, 0);
              tag.SaveToBuffer(ref Buffer, ref l);

              if ((l > Size) && (Size != -1))
              {
                // The 32 extra bytes are slack on the reported requirement; the caller has to
                // retry with a buffer of at least Size.
                Size = l + 32;
                Result = 8717;
              }
              else
              {
                // -1 means the caller left allocation to this method, so Buffer is sized exactly
                // to l.
                if (Size == -1)
                {
                  Size = l;
                  SBUtils.__Global.SetLength(ref Buffer, Size);
                }

                // Size becomes the real encoded length, which can be below the capacity the caller
                // passed in.
                tag.SaveToBuffer(ref Buffer, ref l);
                Size = l;
                Result = 0;

                // finally, set the CRL content
                SBUtils.__Global.SetLength(ref FCRLBinary, Size);
                // Keeps a copy so the object holds the encoding it just produced.
                SBUtils.__Global.SBMove(Buffer, 0, FCRLBinary, 0, (FCRLBinary == null ? 0 : FCRLBinary.Length));           
              }
            }
            
            toFree = tag;
            SBUtils.__Global.FreeAndNil(ref toFree);
            tag = null;
          }
          finally
          {
            // CertList is released on every path, including the early returns above.
            SBUtils.__Global.ReleaseArray(ref CertList);
          }

          return Result;          
        }

        /// <summary>
        /// Buffer starts as null and is filled by the PEM encoder; Passphrase is passed on to it.
        /// </summary>
        public int SaveToBufferPEM(out byte[] Buffer, TElX509Certificate Certificate, string Passphrase = "")
        {
          int Size = -1;
          Buffer = null;
          return SaveToBufferPEM(ref Buffer, ref Size, Certificate, Passphrase);
        }

        /// <summary>
        /// Signs in full through the out overload of SaveToBuffer regardless of Size; only the PEM
        /// encoding step uses Buffer and Size. An encoder failure returns the same code as an empty
        /// signature.
        /// </summary>
        public int SaveToBufferPEM(ref byte[] Buffer, ref int Size, TElX509Certificate Certificate, string Passphrase = "")
        {
          int Result;
          byte[] Bin = null;

          try
          {
            Result = 0;
            if ((Result = SaveToBuffer(out Bin, Certificate)) != 0)
              return Result;

            if (!SBPEM.__Global.Encode(Bin, ref Buffer, ref Size, "X509 CRL", false, Passphrase))
              Result = 8716;
          }
          finally
          {
            SBUtils.__Global.ReleaseArray(ref Bin);
          }

          return Result;
        }
        
        /// <summary>
        /// Two passes: Size 0 makes the first call a probe whose return code is ignored and which
        /// only sets Size, then Buffer is sized and the second call signs for real. Example: a
        /// 500-byte CRL gives Size 532 after the probe and 500 after the second call, and only
        /// those 500 bytes are written.
        /// </summary>
        public int SaveToStream(Stream Stream, TElX509Certificate Certificate)
        {
          int Result;
          byte[] Buffer = null;
          int Size;

          try
          {
            Size = 0;
            SBUtils.__Global.SetLength(ref Buffer, 0);
            SaveToBuffer(ref Buffer, ref Size, Certificate);
            SBUtils.__Global.SetLength(ref Buffer, Size);
            Result = SaveToBuffer(ref Buffer, ref Size, Certificate);
            if (Result == 0)
              Stream.Write(Buffer, 0, Size);
          }
          finally
          {
            SBUtils.__Global.ReleaseArray(ref Buffer);
          }

          return Result;
        }

        /// <summary>
        /// Same two-pass shape as SaveToStream, but each SaveToBufferPEM call signs the CRL in
        /// full, so the data is signed twice and only the second result is written.
        /// </summary>
        public int SaveToStreamPEM(Stream Stream, TElX509Certificate Certificate, string Passphrase = "")
        {
          int Result;
          byte[] Buffer = null;
          int Size;

          try
          {
            Size = 0;
            SaveToBufferPEM(ref Buffer, ref Size, Certificate, Passphrase);
            SBUtils.__Global.SetLength(ref Buffer, Size);
            Result = SaveToBufferPEM(ref Buffer, ref Size, Certificate, Passphrase);
            if (Result != 0)
              return Result;

            Stream.Write(Buffer, 0, Size);
          }
          finally
          {
            SBUtils.__Global.ReleaseArray(ref Buffer);
          }

          return Result;
        }
		
		/// <summary>
		/// Read only when SaveToBuffer runs, so a change affects the next save, not a CRL already
		/// stored.
		/// </summary>
		public int PreferredHashAlgorithm
    	{
    		get { return FPreferredHashAlg; }
    		set { FPreferredHashAlg = value; }
    	}
    }
}
