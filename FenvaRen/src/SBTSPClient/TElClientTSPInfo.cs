/*
 * Parses and optionally verifies a time-stamp token, exposing the decoded token info fields
 * alongside the CMS verification outcome. ParseCMS either runs the embedded message verifier over
 * CMS data or takes the bytes as raw content. It then walks the ASN.1 tree field by field, filling
 * the inherited serial, time, accuracy, nonce and TSA name fields plus the message imprint, which
 * ProcessMessageImprint splits into a hash algorithm and a digest. The verifier created in the
 * constructor belongs to the instance, backs Certificates and GetSignerCertificate, and is freed
 * in Destroy. The __Global constants are option and format flags for callers.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using SBASN1Tree;
using SBCustomCertStorage;
using SBMessages;
using SBPKCS7Utils;
using SBX509;
using SBX509Ext;

namespace SBTSPClient
{
  [ComVisible(true)]
  public class __Global
  {
    /// <summary>
    /// Option values are distinct powers of two, so they can be combined with bitwise OR into one
    /// flag set.
    /// </summary>
    public const int tsoIncludeReqPolicy = 1;
    public const int tsoIgnoreBadSignature = 2;
    public const int tsoIgnoreBadNonce = 4;

    public const int tsfRFC3161 = 1;
    public const int tsfCMS = 2;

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

  [ToolboxItem(false)]
  [SBTypes.PopulateAsyncMethods(true)]
  [ComVisible(true)]
  public class TElClientTSPInfo : SBTSPCommon.TElTSPInfo
  {
    /// <summary>
    /// FOwner is read only as a TElCustomTSPClient to check IncludeCertificates, and a null owner
    /// counts as one that does not include certificates.
    /// </summary>
    protected internal object FOwner;
    protected internal object FVerifier;
    protected internal byte[] FMessageImprint;
    protected internal byte[] FResponseNonce;
    protected internal byte[] FCMS;
    protected internal bool FIgnoreBadSignature;
    /// <summary>
    /// Holds the verifier result from the last ParseCMS. It is set to 81921 at the start of each
    /// parse and keeps that value if a parse without verification fails.
    /// </summary>
    protected internal int FLastValidationResult;
    protected internal int FHashAlgorithm;
    protected internal byte[] FHashedData;

    /// <summary>
    /// Splits a message imprint SEQUENCE into its hash algorithm and digest. Any shape mismatch
    /// leaves the defaults set at the top, so callers must check HashAlgorithm and HashedData
    /// rather than expect an exception.
    /// </summary>
    protected internal void ProcessMessageImprint(TElASN1ConstrainedTag Tag)
    {
      FHashAlgorithm = 32767;
      FHashedData = SBUtils.__Global.EmptyArray();

      if (Tag.Count < 2)
        return;

      if (!Tag.GetField(0).CheckType(0x30, true))
        return;

      TElASN1ConstrainedTag AlgorithmTag = (TElASN1ConstrainedTag)Tag.GetField(0);
      // The algorithm identifier may carry just the OID, or the OID plus one parameters field.
      // Example: SEQUENCE { SEQUENCE { OID, NULL }, OCTET STRING of 32 bytes } yields the OID's
      // algorithm and a 32-byte copy of the digest.
      if ((AlgorithmTag.Count != 1) && (AlgorithmTag.Count != 2))
        return;

      if (!AlgorithmTag.GetField(0).CheckType(0x06, false))
        return;

      TElASN1SimpleTag SimpleTag = (TElASN1SimpleTag)AlgorithmTag.GetField(0);
      // The algorithm is stored before the digest is checked, so an imprint whose second field is
      // not an OCTET STRING still reports its hash algorithm, with empty hashed data.
      FHashAlgorithm = SBConstants.__Global.GetAlgorithmByOID(SimpleTag.Content, false);

      if (!Tag.GetField(1).CheckType(0x04, false))
        return;

      SimpleTag = (TElASN1SimpleTag)Tag.GetField(1);
      FHashedData = SBUtils.__Global.CloneArray(SimpleTag.Content);
    }

    protected internal TElCustomCertStorage GetCertificates()
    {
      return (FVerifier as TElMessageVerifier).Certificates;
    }

    /// <summary>
    /// The verifier is created without an owning component, and Destroy is the one place it is
    /// freed.
    /// </summary>
    public TElClientTSPInfo()
    {
      FVerifier = new TElMessageVerifier((Component)null);
      FIgnoreBadSignature = false;
      FLastValidationResult = 0;
    }

    /// <summary>
    /// The local copy lets FreeAndNil take the field by reference as an object; the field itself is
    /// cleared again further down.
    /// </summary>
    public override void Destroy()
    {
      object VerifierObj = FVerifier;
      SBUtils.__Global.FreeAndNil(ref VerifierObj);
      FVerifier = VerifierObj;

      SBUtils.__Global.ReleaseArrays(ref FMessageImprint, ref FResponseNonce, ref FCMS, ref FHashedData);

      FOwner = null;
      FVerifier = null;

      base.Destroy();
    }

    public int ParseCMS(byte[] CMSData)
    {
      return ParseCMS(CMSData, false);
    }

    /// <summary>
    /// Returns 0 on success, the verifier's code when verification stops the parse, or -1 when the
    /// content is not the expected structure. With NoOuterInfo set, CMSData must already be the
    /// encoded info SEQUENCE, and no signature check runs.
    /// </summary>
    public int ParseCMS(byte[] CMSData, bool NoOuterInfo)
    {
      byte[] Content = null;
      int Size;
      int Result;

      try
      {
        FCMS = SBUtils.__Global.CloneArray(CMSData);
        FLastValidationResult = 81921;

        if (!NoOuterInfo)
        {
          TElMessageVerifier Verifier = FVerifier as TElMessageVerifier;

          // Verify is first called with an empty buffer. Any result other than 8196 ends the
          // parse; otherwise the reported Size is used to allocate the buffer for the second, real
          // call.
          Size = 0;
          SBUtils.__Global.SetLength(ref Content, 0);
          Result = Verifier.Verify(CMSData, ref Content, ref Size);

          if (Result != 8196)
          {
            FLastValidationResult = Result;
            return Result;
          }

          SBUtils.__Global.SetLength(ref Content, Size);
          Result = Verifier.Verify(CMSData, ref Content, ref Size);
          FLastValidationResult = Result;

          // A failed signature is tolerated when IgnoreBadSignature is set. It is also tolerated
          // when the result is 8194 and there is no owner or the owner did not ask for
          // certificates. In both cases the content is still parsed.
          if (!FIgnoreBadSignature && (Result != 0))
          {
            bool NoOwnerCertificates = (FOwner == null) || !(FOwner as TElCustomTSPClient).IncludeCertificates;
            if (!(NoOwnerCertificates && (Result == 8194)))
              return Result;
          }

          // Trims the buffer to the size the second Verify reported before parsing.
          SBUtils.__Global.SetLength(ref Content, Size);
        }
        else
          Content = SBUtils.__Global.CloneArray(CMSData);

        // From here on, every early return reports -1 and leaves LastValidationResult as the
        // verifier set it.
        Result = -1;

        try
        {
          TElASN1ConstrainedTag Root = TElASN1ConstrainedTag.CreateInstance();
          try
          {
            try
            {
              if (!Root.LoadFromBuffer(Content))
                return Result;
            }
            catch (Exception LoadError)
            {
              // Exceptions that the default handler declines to rethrow become a -1 result.
              if (SBUtils.__Global.DefaultExceptionHandler(LoadError))
                throw;
              return Result;
            }

            if (Root.Count == 0)
              return Result;

            if (!Root.GetField(0).CheckType(0x30, true))
              return Result;

            TElASN1ConstrainedTag InfoTag = (TElASN1ConstrainedTag)Root.GetField(0);
            // The first five fields are mandatory and are checked in order: a version INTEGER
            // equal to 1, a policy OID, a message imprint SEQUENCE, a serial INTEGER and a
            // GeneralizedTime.
            if (InfoTag.Count < 5)
              return Result;

            // version
            if (!InfoTag.GetField(0).CheckType(0x02, false))
              return Result;

            TElASN1SimpleTag SimpleTag = (TElASN1SimpleTag)InfoTag.GetField(0);
            if (SBASN1Tree.__Global.ASN1ReadInteger(SimpleTag) != 1)
              return Result;

            // policy
            if (!InfoTag.GetField(1).CheckType(0x06, false))
              return Result;

            // message imprint
            if (!InfoTag.GetField(2).CheckType(0x30, true))
              return Result;

            TElASN1ConstrainedTag ConstrainedTag = (TElASN1ConstrainedTag)InfoTag.GetField(2);
            // SaveToBuffer is used the same way as Verify. The first pass, with an empty buffer,
            // learns the size; the second fills the resized buffer; the final SetLength trims it
            // to the written length.
            Size = 0;
            SBUtils.__Global.SetLength(ref FMessageImprint, Size);
            ConstrainedTag.SaveToBuffer(ref FMessageImprint, ref Size);
            SBUtils.__Global.SetLength(ref FMessageImprint, Size);
            ConstrainedTag.SaveToBuffer(ref FMessageImprint, ref Size);
            SBUtils.__Global.SetLength(ref FMessageImprint, Size);
            ProcessMessageImprint(ConstrainedTag);

            // serial number
            if (!InfoTag.GetField(3).CheckType(0x02, false))
              return Result;

            SimpleTag = (TElASN1SimpleTag)InfoTag.GetField(3);
            FSerialNumber = SimpleTag.Content;

            // generation time
            if (!InfoTag.GetField(4).CheckType(0x18, false))
              return Result;

            SimpleTag = (TElASN1SimpleTag)InfoTag.GetField(4);
            FTime = SBUtils.__Global.GeneralizedTimeToDateTime(SBUtils.__Global.StringOfBytes(SimpleTag.Content));

            // The remaining fields are optional and are taken in a fixed order, each only if the
            // next field has the expected tag: accuracy SEQUENCE, ordering BOOLEAN (skipped),
            // nonce INTEGER, then context tag 0xA0 holding the TSA name. Nothing after the TSA
            // name is read. The defaults are reset first so that values from an earlier parse do
            // not survive.
            int Index = 5;
            FResponseNonce = SBUtils.__Global.EmptyArray();
            FAccuracySet = false;
            FAccuracySec = 0;
            FAccuracyMilli = 0;
            FAccuracyMicro = 0;

            // accuracy
            if ((Index < InfoTag.Count) && InfoTag.GetField(Index).CheckType(0x30, true))
            {
              ConstrainedTag = (TElASN1ConstrainedTag)InfoTag.GetField(Index);
              FAccuracySet = true;
              // Within accuracy, the seconds INTEGER, context tag 0x80 for milliseconds and 0x81
              // for microseconds are each optional. The index advances only past a matched part,
              // so an accuracy holding only milliseconds is still read.
              int AccuracyIndex = 0;

              if ((AccuracyIndex < ConstrainedTag.Count) && ConstrainedTag.GetField(AccuracyIndex).CheckType(0x02, false))
              {
                SimpleTag = (TElASN1SimpleTag)ConstrainedTag.GetField(AccuracyIndex);
                FAccuracySec = SBASN1Tree.__Global.ASN1ReadInteger(SimpleTag);
                AccuracyIndex++;
              }

              if ((AccuracyIndex < ConstrainedTag.Count) && ConstrainedTag.GetField(AccuracyIndex).CheckType(0x80, false))
              {
                SimpleTag = (TElASN1SimpleTag)ConstrainedTag.GetField(AccuracyIndex);
                FAccuracyMilli = SBASN1Tree.__Global.ASN1ReadInteger(SimpleTag);
                AccuracyIndex++;
              }

              if ((AccuracyIndex < ConstrainedTag.Count) && ConstrainedTag.GetField(AccuracyIndex).CheckType(0x81, false))
              {
                SimpleTag = (TElASN1SimpleTag)ConstrainedTag.GetField(AccuracyIndex);
                FAccuracyMicro = SBASN1Tree.__Global.ASN1ReadInteger(SimpleTag);
              }

              Index++;
            }

            // ordering
            if ((Index < InfoTag.Count) && InfoTag.GetField(Index).CheckType(0x01, false))
              Index++;

            // nonce
            if ((Index < InfoTag.Count) && InfoTag.GetField(Index).CheckType(0x02, false))
            {
              SimpleTag = (TElASN1SimpleTag)InfoTag.GetField(Index);
              FResponseNonce = SimpleTag.Content;
              Index++;
            }

            // TSA name
            if ((Index < InfoTag.Count) && InfoTag.GetField(Index).CheckType(0xA0, true))
            {
              ConstrainedTag = (TElASN1ConstrainedTag)InfoTag.GetField(Index);
              // A TSA name from a previous parse is freed before the new one is loaded from the
              // first field of the tagged element.
              if (FTSAName != null)
              {
                object NameObj = FTSAName;
                SBUtils.__Global.FreeAndNil(ref NameObj);
                FTSAName = (TElGeneralName)NameObj;
              }
              FTSAName = new TElGeneralName();
              FTSAName.LoadFromTag(ConstrainedTag.GetField(0));
              FTSANameSet = true;
            }
          }
          finally
          {
            object RootObj = Root;
            SBUtils.__Global.FreeAndNil(ref RootObj);
          }
        }
        catch (Exception ParseError)
        {
          if (SBUtils.__Global.DefaultExceptionHandler(ParseError))
            throw;
          return Result;
        }

        // Success is reported only after the whole structure is parsed; the signature result is
        // kept in LastValidationResult when verification ran.
        Result = 0;
        // Without verification there is no signature result, so on success the start-of-parse
        // marker is replaced by 0.
        if (NoOuterInfo)
          FLastValidationResult = 0;
      }
      finally
      {
        // Runs on every exit path, including the early returns after verification.
        SBUtils.__Global.ReleaseArray(ref Content);
      }

      return Result;
    }

    /// <summary>
    /// Also clears IgnoreBadSignature, so a caller that resets and parses again must set it again.
    /// </summary>
    public override void Reset()
    {
      base.Reset();

      FMessageImprint = SBUtils.__Global.EmptyArray();
      FResponseNonce = SBUtils.__Global.EmptyArray();
      FCMS = SBUtils.__Global.EmptyArray();
      FIgnoreBadSignature = false;
      FLastValidationResult = 0;
    }

    /// <summary>
    /// Looks up the first signer's certificate in the verifier's certificate storage. Returns null
    /// if there are no certificates or signer IDs, or if no certificate matches.
    /// </summary>
    public TElX509Certificate GetSignerCertificate()
    {
      TElX509Certificate Result = null;
      TElMessageVerifier Verifier = FVerifier as TElMessageVerifier;

      if ((Verifier.Certificates.Count == 0) || (Verifier.CertIDCount == 0))
        return Result;

      TElPKCS7Issuer Issuer = Verifier[0];
      TElCertificateLookup Lookup = new TElCertificateLookup();
      try
      {
        Lookup.Criteria = 0;
        Lookup.Options = 0;

        // A signer identified by subject key identifier is matched on that value alone. Otherwise
        // the lookup combines issuer name and serial number, using the criteria and option values
        // as given.
        if (Issuer.IssuerType == TSBPKCS7IssuerType.itSubjectKeyIdentifier)
        {
          Lookup.SubjectKeyIdentifier = Issuer.SubjectKeyIdentifier;
          Lookup.Criteria = 128;
        }
        else
        {
          Lookup.IssuerRDN.Assign(Issuer.Issuer);
          Lookup.SerialNumber = Issuer.SerialNumber;
          Lookup.Criteria = 1025;
          Lookup.Options = 3;
        }

        int CertIndex = Verifier.Certificates.FindFirst(Lookup);
        if (CertIndex != -1)
          Result = Verifier.Certificates[CertIndex];
      }
      finally
      {
        object LookupObj = Lookup;
        SBUtils.__Global.FreeAndNil(ref LookupObj);
      }

      return Result;
    }

    /// <summary>
    /// The setter goes through SetNonce in the base class instead of writing FNonce directly.
    /// </summary>
    public override byte[] Nonce
    {
      get
      {
        return FNonce;
      }
      set
      {
        SetNonce(value);
      }
    }

    /// <summary>
    /// Holds certificates only after a ParseCMS call that ran verification.
    /// </summary>
    public TElCustomCertStorage Certificates
    {
      get
      {
        return GetCertificates();
      }
    }

    public byte[] MessageImprint
    {
      get
      {
        return FMessageImprint;
      }
    }

    public byte[] ResponseNonce
    {
      get
      {
        return FResponseNonce;
      }
    }

    public byte[] CMS
    {
      get
      {
        return FCMS;
      }
    }

    public bool IgnoreBadSignature
    {
      get
      {
        return FIgnoreBadSignature;
      }
      set
      {
        FIgnoreBadSignature = value;
      }
    }

    public int LastValidationResult
    {
      get
      {
        return FLastValidationResult;
      }
    }

    public int HashAlgorithm
    {
      get
      {
        return FHashAlgorithm;
      }
    }

    public byte[] HashedData
    {
      get
      {
        return FHashedData;
      }
    }

    public override SBTSPCommon.TElTSPInfo.MetaClass GetMetaClass()
    {
      return MetaClass.fInstance;
    }

    new public class MetaClass : SBTSPCommon.TElTSPInfo.MetaClass
    {
      internal new static readonly MetaClass fInstance = new MetaClass();

      public MetaClass() : base() { }

      public static new MetaClass Instance
      {
        get
        {
          return fInstance;
        }
      }

      public override Type ActualType
      {
        get
        {
          return typeof(TElClientTSPInfo);
        }
      }

      public override object @new()
      {
        return new TElClientTSPInfo();
      }
    }
  }
}
