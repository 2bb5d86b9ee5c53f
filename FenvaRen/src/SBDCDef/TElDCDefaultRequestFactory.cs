/*
 * Builds client-side requests for remote signing and unpacks the server's answers, all carried as
 * a list of messages inside a TElDCAsyncState. A create call fills a new state with an operation
 * request and optional data and parameter messages. When UseMDC is on, it then adds MDC messages
 * computed over the request and the data with MDCKey and the current tick count. Last, it signs
 * the whole message set if the security parameters ask for authenticated requests. On the way
 * back, ProcessPKCS1SignResponse first runs VerifyResponseMDC and only then reads the signature,
 * keys and data. Both stages read the same MDCKey, UseMDC and RequestExpirationTime fields, so
 * changing them between creating a state and processing its response changes how the response is
 * checked.
 */
using System;
using System.Collections;
using System.IO;
using SBRandom;
using SBHashFunction;
using SBDCSec;
using SBDCStateStorage;
using SBDC;
using SBUtils;
using SBDCPKIConstants;
using SBStrUtils;
using SBConstants;
using SBDCCanonEnc;

using SBDCDef;


using System.Runtime.InteropServices;	
namespace SBDCDef
{
////////////////////////////////////////////////////////////////////////////////
//  TElDCDefaultRequestFactory
////////////////////////////////////////////////////////////////////////////////
[ComVisible(true)]
public class TElDCDefaultRequestFactory
	: TSBDisposableBase
{

  
  /// <summary>
  /// Stored and returned only through StateStorage; nothing in this class reads it, and Destroy
  /// does not free it.
  /// </summary>
  protected TElCustomDCStateStorage FStateStorage;


  /// <summary>
  /// Used by every create call that receives null parameters; it is created in the constructor and
  /// freed in Destroy.
  /// </summary>
  protected TElDCParameters FDefaultParameters;

  /// <summary>
  /// Handed to the MDC verifier, cast to uint; it is 0 after construction.
  /// </summary>
  protected int FRequestExpirationTime;

  /// <summary>
  /// Key used both for computing request MDCs and for verifying response MDCs; null until it is
  /// set.
  /// </summary>
  protected byte[] FMDCKey;


  /// <summary>
  /// Switches MDC creation and verification together and is true after construction. When it is
  /// false, VerifyResponseMDC reports success without looking at any MDC message.
  /// </summary>
  protected bool FUseMDC;


  /// <summary>
  /// Passes the reference through an object local because the SBUtils helper takes a ref object.
  /// Afterwards it writes back whatever the helper left in that local, cast to T.
  /// </summary>
  private static void FreeAndNil<T>(ref T Obj) where T : class
  {
    object vObj = Obj;
    SBUtils.__Global.FreeAndNil(ref vObj);
    Obj = (T)vObj;
  }


  /// <summary>
  /// Returns a new MDC message over TargetMsg, stamped with the current epoch and MDCKey, which the
  /// callers add to the state. The TElDCMDC helper is freed here even when the calculation throws.
  /// </summary>
  protected TElDCBaseMessage ComposeMDCMessage(TElDCBaseMessage TargetMsg)
  {
    TElDCMDC vMDC = new TElDCMDC();
    try
    {
      return vMDC.CalculateMDC(TargetMsg, GetCurrentDCEpoch(), FMDCKey);
    }
    finally
    {
      FreeAndNil(ref vMDC);
    }
  }


  /// <summary>
  /// An MDC only counts for the message whose ID equals its TargetID; on a mismatch the result is
  /// bad signature and the verifier never runs. Verifier outcomes collapse to three: success,
  /// expired, and bad signature for every other result.
  /// </summary>
  protected TSBDCResponseVerificationResult VerifyMDCMessage(TElDCBaseMessage TargetMsg, TElDCMessageMDCMessage MDCMsg)
  {
    TSBDCMDCVerificationResult R;
    TSBDCResponseVerificationResult Result;
    TElDCMDC vMDC;
    if (TargetMsg.ID == MDCMsg.TargetID)
    {
      vMDC = new TElDCMDC();
      try
      {
        R = vMDC.VerifyMDC(TargetMsg, MDCMsg, GetCurrentDCEpoch(), (uint) FRequestExpirationTime, FMDCKey);
        switch (R)
        {
          case TSBDCMDCVerificationResult.mdcSuccess: Result = TSBDCResponseVerificationResult.rvrSuccess; break;
          case TSBDCMDCVerificationResult.mdcExpired: Result = TSBDCResponseVerificationResult.rvrExpired; break;
          default: Result = TSBDCResponseVerificationResult.rvrBadSignature; break;
        }
      }
      finally
      {
        FreeAndNil(ref vMDC);
      }
    }
    else
      Result = TSBDCResponseVerificationResult.rvrBadSignature;

    return Result;
  }


  /// <summary>
  /// The epoch is the SBUtils tick count, read anew at each call, so creation and verification each
  /// use the value current at their own moment.
  /// </summary>
  protected uint GetCurrentDCEpoch()
  {
    return SBUtils.__Global.GetTickCount();
  }


  /// <summary>
  /// Builds the ID from the tick count as 8 hex digits, followed by 12 random bytes converted with
  /// BinaryToString; callers seed the generator first. Two IDs made within the same tick differ
  /// only in the random part.
  /// </summary>
  protected string GenerateTransactionID()
  {
    byte[] vRnd = null;
    string Result = SBUtils.__Global.IntToHex((int)SBUtils.__Global.GetTickCount(), 8);
    // vRnd starts null, so SetLength allocates the 12-byte buffer that SBRndGenerate then fills
    // over its whole length.
    SBUtils.__Global.SetLength(ref vRnd, 12);
    SBRandom.__Global.SBRndGenerate(vRnd, 0, vRnd != null ? vRnd.Length : 0);
    return Result + SBUtils.__Global.BinaryToString(vRnd, 0, vRnd != null ? vRnd.Length : 0);
  }


  /// <summary>
  /// Signs every message already in the state, so the signature covers the request, data, parameter
  /// and MDC messages added before it. A sorted copy of the list fixes the order. For each message,
  /// its ID in UTF-8 and then its canonical serialization go into one running hash, and its ID is
  /// appended to Targets in that same order. The signature message is added last and is not part of
  /// its own hash.
  /// </summary>
  protected void SignRequest(TElDCAsyncState State, TElDCParameters Pars)
  {
    TElDCSignatureMessage vSignatureMessage = new TElDCSignatureMessage();
    ArrayList vMessages;
    int i;
    byte[] vHashValue;
    TElDCSigMessageSortComparer comparer;
    try
    {
      vMessages = new ArrayList();
      try
      {
        // Copies into a separate list so that sorting leaves the order of State.Messages
        // unchanged.
        for (i = 0; i <= State.Messages.Count - 1; i++) 
          vMessages.Add(State.Messages[i]);

        comparer = new TElDCSigMessageSortComparer();

        try
        {
          vMessages.Sort(comparer);
        }
        finally
        {
          FreeAndNil(ref comparer);
        }

        MemoryStream vMessageStream = new MemoryStream();
        try
        {
          // The hash algorithm comes from the security parameters; the same algorithm is named in
          // SignatureParams below.
          TElHashFunction vHash = new TElHashFunction(Pars.SecurityParameters.HashAlgorithm, (SBCryptoProv.TElCustomCryptoProvider)null);
          try
          {
            for (i = 0; i <= vMessages.Count - 1; i++) 
            {
              vSignatureMessage.Targets.Add((vMessages[i] as TElDCBaseMessage).ID);
              // The stream is reused, so it is emptied before each message is serialized into it.
              vMessageStream.SetLength(0);
              (vMessages[i] as TElDCBaseMessage).SaveToStream(vMessageStream, SBDCCanonEnc.__Global.DCCanonEncoding(), "");
              byte[] vStrValue = SBStrUtils.__Global.StrToUTF8((vMessages[i] as TElDCBaseMessage).ID);
              vHash.Update(vStrValue); 
              // vStrValue is reused as the read buffer. It is resized to the serialized length,
              // filled from the rewound stream, and then hashed after the ID bytes.
              SBUtils.__Global.SetLength(ref vStrValue, (int)vMessageStream.Length);
              vMessageStream.Position = 0;
              vMessageStream.Read(vStrValue, 0, vStrValue != null ? vStrValue.Length : 0);
              vHash.Update(vStrValue);
            }
            vHashValue = vHash.Finish();
          }
          finally
          {
            FreeAndNil(ref vHash);
          }

          // HashAlg is added before SignHash runs, so the handler receives it among the signature
          // parameters.
          vSignatureMessage.SignatureParams.Add("HashAlg=" + SBStrUtils.__Global.OIDToStr(SBConstants.__Global.GetOIDByAlgorithm(Pars.SecurityParameters.HashAlgorithm)));
          // The handler chosen by the security parameters signs the digest and supplies the name
          // stored as SignatureType.
          TElDCClientRequestSignatureHandler Handler = Pars.SecurityParameters.GetAppropriateSignatureHandler();
          vHashValue = Handler.SignHash(vHashValue, Pars, vSignatureMessage.SignatureParams);
          string Target = Handler.GetName();
          vSignatureMessage.SignatureType = Target;
          vSignatureMessage.Signature = vHashValue;
          State.Messages.Add(vSignatureMessage, false);
        }
        finally
        {
          FreeAndNil(ref vMessageStream);
        }
      }
      finally
      {
        FreeAndNil(ref vMessages);
      }
    }
    catch
    {
      // The signature message is freed here only on failure; on success it stays in the state.
      FreeAndNil(ref vSignatureMessage);
      throw;
    }
  }



  /// <summary>
  /// Frees only the default parameters; the storage set through StateStorage is left alone.
  /// </summary>
  public override void  Destroy()
  {
    FreeAndNil(ref FDefaultParameters);
    base.Destroy();
  }




  /// <summary>
  /// Starts with fresh default parameters, MDC enabled and an expiration time of 0, while MDCKey
  /// stays null.
  /// </summary>
  public TElDCDefaultRequestFactory()
	:base()
  {
  
    FDefaultParameters = new TElDCParameters();
    FUseMDC = true;
    FRequestExpirationTime = 0;
  }

  /// <summary>
  /// Shortcut with no additional data and null parameters, which the full overload replaces with
  /// DefaultParameters.
  /// </summary>
  public TElDCAsyncState CreatePKCS1SignRequest(string OpName, byte[] Source, int HashAlgorithm, bool IncludeKeysInResponse, ref string TransactionID)
  {
    return CreatePKCS1SignRequest(OpName, Source, HashAlgorithm, 
      IncludeKeysInResponse, SBUtils.__Global.EmptyArray(), null, ref TransactionID);
  }


  /// <summary>
  /// Messages in the returned state come in this order. First the request, then data only when
  /// AdditionalData is non-empty, and parameters only when DCPars has entries. Next come the MDC
  /// for the request and, if data was added, the MDC for the data. The signature comes last, when
  /// UseAuthenticatedRequests is set. TransactionID receives the newly generated ID.
  /// </summary>
  public TElDCAsyncState CreatePKCS1SignRequest(string OpName, byte[] Source, int HashAlgorithm, 
  bool IncludeKeysInResponse, byte[] AdditionalData, TElDCParameters DCPars, ref string TransactionID) 
  {
    if (DCPars == null)
      DCPars = FDefaultParameters;

    // Seeds the random generator with an empty array before the transaction ID draws its random
    // bytes.
    SBRandom.__Global.SBRndSeed(SBUtils.__Global.EmptyArray());

    TransactionID = GenerateTransactionID();
    TElDCAsyncState Result = new TElDCAsyncState();
    Result.StateType = "standard";
    Result.StateSubtypes.Add("pkcs1sig");
    TElDCOperationRequestMessage vReq = new TElDCOperationRequestMessage();
    // A null or empty OpName falls back to MainOperation.
    if ((OpName != null ? OpName.Length : 0) > 0)
      vReq.Name = OpName;
    else
      vReq.Name = "MainOperation";

    vReq.Operation = TSBDCOperation.dcRawSign;
    vReq.Source = Source;
    // The int hash algorithm is stored as its OID; ProcessPKCS1SignResponse maps it back with
    // GetHashAlgorithmByOID.
    vReq.HashAlgorithm = SBConstants.__Global.GetOIDByHashAlgorithm(HashAlgorithm);
    vReq.TransactionID = TransactionID;
    // Without IncludeKeysInResponse, no certificates are requested, whatever DCPars holds.
    if (IncludeKeysInResponse)
    {
      if (DCPars != null)
        vReq.RequestedCertificates = DCPars.RequestedCertificates;
      else
        vReq.RequestedCertificates = TSBDCRequestedCertificatesOption.rcoSigningOnly;
    }
    else
      vReq.RequestedCertificates = TSBDCRequestedCertificatesOption.rcoNone;

    if (DCPars != null)
      vReq.SigningCertInfo.Assign(DCPars.SigningCertInfo);

    Result.Messages.Add(vReq, false);
    TElDCDataMessage vData;
    if ((AdditionalData != null ? AdditionalData.Length : 0) > 0)
    {
      vData = new TElDCDataMessage();
      vData.Data = AdditionalData;
      Result.Messages.Add(vData, false);
    }
    else
      vData = null;

    if (DCPars != null && DCPars.Parameters.Count > 0)
    {
      TElDCParametersMessage vParsMsg = new TElDCParametersMessage();
      vParsMsg.Pars.Assign(DCPars.Parameters);
      Result.Messages.Add(vParsMsg, false);
    }

    if (FUseMDC)
    {
      TElDCBaseMessage vMDC = ComposeMDCMessage(vReq);
      Result.Messages.Add(vMDC, false);
      if (vData != null)
      {
        vMDC = ComposeMDCMessage(vData);
        Result.Messages.Add(vMDC, false);
      }
    }

    if (DCPars != null && DCPars.SecurityParameters.UseAuthenticatedRequests)
      SignRequest(Result, DCPars);

    return Result;
  }
  

  /// <summary>
  /// Same message layout as the PKCS#1 request, but with the dcPKCS7Sign operation and the pkcs7sig
  /// subtype. Pars is saved into the request's RDN, and the requested certificates come from
  /// DCPars, since there is no IncludeKeysInResponse switch.
  /// </summary>
  public TElDCAsyncState CreatePKCS7SignRequest(string OpName, byte[] Source, int HashAlgorithm, 
  TElDCPKCS7SignParameters Pars, byte[] AdditionalData, TElDCParameters DCPars, ref string TransactionID) 
  {
    if (DCPars == null)
      DCPars = FDefaultParameters;

    SBRandom.__Global.SBRndSeed(SBUtils.__Global.EmptyArray());

    TransactionID = GenerateTransactionID();

    bool vNeedToFreePars;

    // A temporary TElDCPKCS7SignParameters stands in when Pars is null and is freed in the finally
    // block; a Pars passed in by the caller is not freed here.
    if (Pars == null)
    {
      Pars = new TElDCPKCS7SignParameters();
      vNeedToFreePars = true;
    }
    else
      vNeedToFreePars = false;

    TElDCAsyncState Result;
    try
    {
      Result = new TElDCAsyncState();
      Result.StateType = "standard";
      Result.StateSubtypes.Add("pkcs7sig");
      TElDCOperationRequestMessage vReq = new TElDCOperationRequestMessage();
      if ((OpName != null ? OpName.Length : 0) > 0)
        vReq.Name = OpName;
      else
        vReq.Name = "MainOperation";

      vReq.Operation = TSBDCOperation.dcPKCS7Sign;
      vReq.Source = Source;
      vReq.HashAlgorithm = SBConstants.__Global.GetOIDByHashAlgorithm(HashAlgorithm);
      vReq.TransactionID = TransactionID;
      Pars.SaveToRDN(vReq.Pars);
      if (DCPars != null)
        vReq.RequestedCertificates = DCPars.RequestedCertificates;
      else
        vReq.RequestedCertificates = TSBDCRequestedCertificatesOption.rcoSigningOnly;

      if (DCPars != null)
        vReq.SigningCertInfo.Assign(DCPars.SigningCertInfo);

      Result.Messages.Add(vReq, false);
      TElDCDataMessage vData;
      if ((AdditionalData != null ? AdditionalData.Length : 0) > 0)
      {
        vData = new TElDCDataMessage();
        vData.Data = AdditionalData;
        Result.Messages.Add(vData, false);
      }
      else
        vData = null;

      if (DCPars != null && DCPars.Parameters.Count > 0)
      {
        TElDCParametersMessage vParsMsg = new TElDCParametersMessage();
        vParsMsg.Pars.Assign(DCPars.Parameters);
        Result.Messages.Add(vParsMsg, false);
      }

      if (FUseMDC)
      {
        TElDCBaseMessage vMDC = ComposeMDCMessage(vReq);
        Result.Messages.Add(vMDC, false);
        if (vData != null)
        {
          vMDC = ComposeMDCMessage(vData);
          Result.Messages.Add(vMDC, false);
        }
      }

      if (DCPars != null && DCPars.SecurityParameters.UseAuthenticatedRequests)
        SignRequest(Result, DCPars);
    }
    finally
    {
      if (vNeedToFreePars)
        FreeAndNil(ref Pars);
    }

    return Result;
  }


  /// <summary>
  /// Checks run in this order: the state type must be standard (compared case-insensitively), the
  /// pkcs1sig subtype must be present, and the MDC check must succeed. Any failure throws before an
  /// output is touched. With UseMDC on, a response that lacks an MDC yields rvrUnsigned and is
  /// rejected as unauthenticated.
  /// </summary>
  public void ProcessPKCS1SignResponse(TElDCAsyncState State, ref byte[] Source, ref int HashAlgorithm, 
  ref byte[] Signature, ref byte[] AdditionalData, TElByteArrayList Keys, TElByteArrayList SigningKeys) 
  {
    if (!SBStrUtils.__Global.StringEquals(SBStrUtils.__Global.StringToLower(State.StateType), SBStrUtils.__Global.StringToLower("standard")))
      throw new EElDCProcessingError((int)TSBDCErrorType.deBadState, "Bad or unsupported async state");

    if (!State.SubtypePresent("pkcs1sig"))
      throw new EElDCProcessingError((int)TSBDCErrorType.deBadState, "Bad or unsupported async state");

    if (VerifyResponseMDC(State) != TSBDCResponseVerificationResult.rvrSuccess) 
      throw new EElDCProcessingError((int)TSBDCErrorType.deOperationNotAuthenticated, "Request unauthenticated");


    SBRandom.__Global.SBRndSeed(SBUtils.__Global.EmptyArray());
    TElDCOperationResponseMessage vOpResponse = null;
    TElDCDataMessage vData = null;

    // One pass keeps the last dcRawSign response and the last data message, and throws at the
    // first error message it meets; messages after that error are not inspected.
    for (int i = 0; i <= State.Messages.Count - 1; i++) 
    {
      if (State.Messages[i] is TElDCOperationResponseMessage &&
        ((State.Messages[i] as TElDCOperationResponseMessage).Operation ==
        TSBDCOperation.dcRawSign))  
        vOpResponse = State.Messages[i] as TElDCOperationResponseMessage;
      else
        if (State.Messages[i] is TElDCDataMessage)
          vData = State.Messages[i] as TElDCDataMessage;
        else
          if (State.Messages[i] is TElDCErrorMessage)
          {
            string vErrorMsg = (State.Messages[i] as TElDCErrorMessage).ErrorMessage;
            int vErrorType = (State.Messages[i] as TElDCErrorMessage).Code;
            // An error message whose code is deNone still fails, but it is reported as
            // deBadResponse.
            if (vErrorType == (int)TSBDCErrorType.deNone)
              vErrorType = (int)TSBDCErrorType.deBadResponse;

            throw new EElDCProcessingError(vErrorType, vErrorMsg);
          }
    }

    // Throws unless a response was found and its original message is an operation request; for
    // example, a state holding only a data message ends here.
    if (!(vOpResponse != null ? vOpResponse.OriginalMessage == null : true) 
      ? !(vOpResponse.OriginalMessage is TElDCOperationRequestMessage) : true) 
      throw new EElDCProcessingError((int)TSBDCErrorType.deBadState, "Bad or unsupported async state");

    // Source and hash algorithm are read back from the request kept with the response, not from
    // the response itself, and every returned array is a clone.
    Source = SBUtils.__Global.CloneArray((vOpResponse.OriginalMessage as TElDCOperationRequestMessage).Source);

    HashAlgorithm = SBConstants.__Global.GetHashAlgorithmByOID((vOpResponse.OriginalMessage as TElDCOperationRequestMessage).HashAlgorithm);
    Signature = SBUtils.__Global.CloneArray(vOpResponse.OperationResult);
    // A key entry goes to Keys when its OID is the certificate OID, or else to SigningKeys when it
    // is the signing-certificate OID. Entries with other OIDs are skipped, and passing a null list
    // drops that kind of entry.
    if (Keys != null || SigningKeys != null)
    {
      for (int i = 0; i <= vOpResponse.KeysRDN.Count - 1; i++) 
      {
        if (Keys != null && SBUtils.__Global.CompareContent(vOpResponse.KeysRDN.get_OIDs(i), SBDCPKIConstants.__Global.SB_OID_DC_CERTIFICATE))
          Keys.Add(vOpResponse.KeysRDN[i]);
        else
          if (SigningKeys != null && SBUtils.__Global.CompareContent(vOpResponse.KeysRDN.get_OIDs(i), SBDCPKIConstants.__Global.SB_OID_DC_SIGNING_CERTIFICATE))
            SigningKeys.Add(vOpResponse.KeysRDN[i]);
      }
    }

    // When there is no data message, AdditionalData comes back as an empty array, not null.
    if (vData != null)
      AdditionalData = SBUtils.__Global.CloneArray(vData.Data);
    else
      AdditionalData = SBUtils.__Global.EmptyArray();
  }


  /// <summary>
  /// Checks every operation response, through its original request, and every data message. Each
  /// target starts as rvrUnsigned and takes the result of each MDC message whose TargetID equals
  /// its ID, and the first non-success ends the scan and is returned. With no response or data
  /// message at all, the result stays rvrUnsupported. Example: request R with a valid MDC gives
  /// success, then data D with no MDC gives rvrUnsigned, which is returned.
  /// </summary>
  public TSBDCResponseVerificationResult VerifyResponseMDC(TElDCAsyncState AsyncState)
  {
    if (!SBStrUtils.__Global.StringEquals(SBStrUtils.__Global.StringToLower(AsyncState.StateType), SBStrUtils.__Global.StringToLower("standard")))
      return TSBDCResponseVerificationResult.rvrUnsupported;

    if (!AsyncState.SubtypePresent("pkcs1sig") && !AsyncState.SubtypePresent("pkcs7sig"))
      return TSBDCResponseVerificationResult.rvrUnsupported;

    if (UseMDC)
    {
      TSBDCResponseVerificationResult Result = TSBDCResponseVerificationResult.rvrUnsupported;
      for (int i = 0; i <= AsyncState.Messages.Count - 1; i++) 
      {
        if (!(AsyncState.Messages[i] is TElDCOperationResponseMessage) 
          ? (AsyncState.Messages[i] is TElDCDataMessage) : true) 
        {
          TElDCBaseMessage vTargetMsg;
          if (AsyncState.Messages[i] is TElDCOperationResponseMessage)
            vTargetMsg = (AsyncState.Messages[i] as TElDCOperationResponseMessage).OriginalMessage;
          else
            vTargetMsg = AsyncState.Messages[i];

          // A response with no original message cannot be checked, so the scan ends with
          // rvrUnsupported.
          if (vTargetMsg == null)
          {
            Result = TSBDCResponseVerificationResult.rvrUnsupported;
            break;
          }
          else
          {
            Result = TSBDCResponseVerificationResult.rvrUnsigned;
            for (int j = 0; j <= AsyncState.Messages.Count - 1; j++) 
            {
              if (AsyncState.Messages[j] is TElDCMessageMDCMessage && 
                (AsyncState.Messages[j] as TElDCMessageMDCMessage).TargetID == vTargetMsg.ID)
              {
                Result = VerifyMDCMessage(vTargetMsg, AsyncState.Messages[j] as TElDCMessageMDCMessage);
                if (Result != TSBDCResponseVerificationResult.rvrSuccess)
                  break;
              }
            }

            if (Result != TSBDCResponseVerificationResult.rvrSuccess)
              break;
          }
        }
      }

      return Result;
    }
    else
      return TSBDCResponseVerificationResult.rvrSuccess;
  }


  /// <summary>
  /// Returns a clone of the first data message's data, or an empty array if there is none. It
  /// checks only the state type, not the subtype or the MDCs.
  /// </summary>
  public byte[] ExtractAdditionalData(TElDCAsyncState AsyncState)
  {
    if (!SBStrUtils.__Global.StringEquals(SBStrUtils.__Global.StringToLower(AsyncState.StateType), SBStrUtils.__Global.StringToLower("standard")))
      throw new EElDCProcessingError((int)TSBDCErrorType.deBadState, "Bad or unsupported async state");

    byte[] Result = SBUtils.__Global.EmptyArray();
    for (int i = 0; i <= AsyncState.Messages.Count - 1; i++) 
    {
      if (AsyncState.Messages[i] is TElDCDataMessage)
      {
        Result = SBUtils.__Global.CloneArray((AsyncState.Messages[i] as TElDCDataMessage).Data);
        break;
      }
    }
    return Result;
  }


  public TElCustomDCStateStorage StateStorage
	{
	  get
	  {
		return this.FStateStorage;
	  }
	  set
	  {
      this.FStateStorage = value;
	  }
	}


  /// <summary>
  /// Read-only reference; callers change the instance in place, and the factory frees it in
  /// Destroy.
  /// </summary>
  public TElDCParameters DefaultParameters
	{
	  get
	  {
		return this.FDefaultParameters;
	  }
	}


  /// <summary>
  /// Passed as uint to each MDC check in VerifyMDCMessage.
  /// </summary>
  public int RequestExpirationTime
	{
	  get
	  {
		return this.FRequestExpirationTime;
	  }
	  set
	  {
      this.FRequestExpirationTime = value;
	  }
	}


  /// <summary>
  /// The getter and setter hand the same array reference in and out, with no copy made.
  /// </summary>
  public byte[] MDCKey
	{
	  get
	  {
		return this.FMDCKey;
	  }
	  set
	  {
      this.FMDCKey = value;
	  }
	}


  /// <summary>
  /// Read when requests are created and again when responses are verified.
  /// </summary>
  public bool UseMDC
	{
	  get
	  {
		return this.FUseMDC;
	  }
	  set
	  {
      this.FUseMDC = value;
	  }
    }
  }

}
