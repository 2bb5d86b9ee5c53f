/*
 * Abstract crypto provider that checks each request, builds keys, contexts, objects and a key
 * container through abstract factory hooks, and hands the actual cryptographic work to abstract
 * Internal* methods that a subclass implements. When FOptions.StoreKeys is set, everything it
 * creates is also recorded in lists guarded by FLock, and the release, delete and Deinit paths
 * take those entries back out. Symmetric encrypt and decrypt calls reach the subclass chunk by
 * chunk. Public-key encrypt, decrypt, sign and verify input is instead collected in the context's
 * spool or a separate hash context and handed over in the Final call, except for sign contexts
 * with a special mechanism. The public-key decrypt and sign Final steps use two passes: a null
 * output buffer returns the needed size (at least 1), and a call with a large enough buffer does
 * the work. Property and class questions about algorithms this provider does not support are
 * passed to the crypto provider manager.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.ComponentModel;
using SBSharedResource;
using SBConstants;
using SBMath;
using SBStrUtils;
using SBStringList;
using SBUtils;
using SBCryptoProv;

namespace SBCryptoProvCard
{


	#region -----> TElSmartCardCryptoProvider <-----

	/// <summary>
	/// Smart card CSP
	/// </summary>
	[ComVisible(true)]
  	abstract public partial class TElSmartCardCryptoProvider : TElExternalCryptoProvider
	{
	    /// <summary>
	    /// Both constructors set this to false and the IsObsolete property reads and writes it; no
	    /// other method here touches it.
	    /// </summary>
	    protected internal bool FIsObsolete;
	    /// <summary>
	    /// Keys made by CreateKey and CloneKey, recorded only when FOptions.StoreKeys is on.
	    /// ReleaseKey and DeleteKey remove entries, ClearKeys empties the list, and every access
	    /// happens under FLock.
	    /// </summary>
	    protected internal ArrayList FKeys;
	    /// <summary>
	    /// Contexts from the init methods, recorded under the same StoreKeys rule and removed again
	    /// by ReleaseCryptoContext or ClearContexts.
	    /// </summary>
	    protected internal ArrayList FContexts;
	    /// <summary>
	    /// Objects from CreateObject and CloneObject, recorded under the StoreKeys rule and removed
	    /// by ReleaseObject, DeleteObject or ClearObjects.
	    /// </summary>
	    protected internal ArrayList FObjects;
	    /// <summary>
	    /// Write lock for the three lists and for FContainer. Every use pairs WaitToWrite with Done
	    /// inside a finally block, so an exception thrown while the lock is held still releases it.
	    /// </summary>
	    protected internal TElSharedResource FLock;
	    /// <summary>
	    /// The one container opened through OpenKeyContainer. ReleaseKeyContainer closes it and
	    /// sets this back to null, and Deinit frees whatever is still here.
	    /// </summary>
	    protected internal TElSmartCardCryptoKeyContainer FContainer;
	    /// <summary>
	    /// Returned unchanged by the read-only ReaderName property.
	    /// </summary>
	    protected internal string FReaderName;
	    /// <summary>
	    /// Destroy releases FCardData, FAppID, FModulus and FExponent with ReleaseArrays. Deinit
	    /// releases only FCardData and FAppID, so the other two stay until Destroy.
	    /// </summary>
	    protected internal byte[] FCardData;
	    protected internal byte[] FAppID;
	    protected internal byte[] FModulus;
	    protected internal byte[] FExponent;
	    /// <summary>
	    /// Returned unchanged by the read-only CardHandle property.
	    /// </summary>
	    protected internal IntPtr FCardHandle;
	    /// <summary>
	    /// Multicast delegate behind the OnAttributesPrepared event; the event accessors combine
	    /// handlers into it and remove them from it.
	    /// </summary>
	    protected internal TSBSmartCardCryptoProviderAttributesPreparedEvent FOnAttributesPrepared;

	    /// <summary>
	    /// Factory for crypto objects. CreateObject calls it and registers the result when
	    /// StoreKeys is on.
	    /// </summary>
	    protected internal abstract TElSmartCardCryptoObject InternalCreateCryptoObject(TElSmartCardCryptoProvider CryptoProvider);

	    /// <summary>
	    /// Factory for the key container. OpenKeyContainer calls it, opens the result and stores it
	    /// in FContainer.
	    /// </summary>
	    protected internal abstract TElSmartCardCryptoKeyContainer InternalCreateKeyContainer(TElSmartCardCryptoProvider CryptoProvider);

	    /// <summary>
	    /// Factory for keys. Both CreateKey overloads call it and then set the new key's
	    /// FAlgorithm, so the factory does not need to know the algorithm.
	    /// </summary>
	    protected internal abstract TElSmartCardCryptoKey InternalCreateCryptoKey(TElSmartCardCryptoProvider CryptoProvider);

	    /// <summary>
	    /// Integer-algorithm context factory, used by the encrypt, decrypt, hash, sign and verify
	    /// paths that take an algorithm number. The Operation value tells the new context which
	    /// kind of work it is for.
	    /// </summary>
	    protected internal abstract TElSmartCardCryptoContext InternalCreateCryptoContext(int Algorithm, 
		int Mode, TElCustomCryptoKey Key, TSBSmartCardCryptoContextOperation Operation,
		TElCustomCryptoProvider Prov, TElCPParameters Params);

	    /// <summary>
	    /// OID-based context factory, used by DecryptInit, SignInit and VerifyInit when these are
	    /// given an algorithm OID and parameters.
	    /// </summary>
	    protected internal abstract TElSmartCardCryptoContext InternalCreateCryptoContext(byte[] AlgOID,
		byte[] AlgParams, int Mode, TElCustomCryptoKey Key, TSBSmartCardCryptoContextOperation Operation,
		TElCustomCryptoProvider Prov, TElCPParameters Params);

	    /// <summary>
	    /// Called by HashInitInt under FLock, after the context has been created and, if StoreKeys
	    /// is on, registered.
	    /// </summary>
	    protected internal abstract void InternalHashInit(TElSmartCardCryptoContext Context, int Algorithm, TElCustomCryptoKey Key, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, object ProgressData = null);

	    /// <summary>
	    /// HashUpdateInt forwards every hash chunk here without buffering.
	    /// </summary>
	    protected internal abstract void InternalHashUpdate(TElSmartCardCryptoContext Context, byte[] Buffer, int StartIndex, int Size, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, object ProgressData = null);

	    /// <summary>
	    /// EncryptInitInt calls this under FLock and discards the returned context; if it throws,
	    /// EncryptInitInt releases the new context.
	    /// </summary>
	    protected internal abstract TElCustomCryptoContext InternalEncryptInit(TElSmartCardCryptoContext Context, int Algorithm, int Mode, TElCustomCryptoKey Key, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, object ProgressData = null);

	    /// <summary>
	    /// DecryptInitInt calls this only for symmetric algorithms; public-key decrypt contexts are
	    /// not initialised here.
	    /// </summary>
	    protected internal abstract TElCustomCryptoContext InternalDecryptInit(TElSmartCardCryptoContext Context, int Algorithm, int Mode, TElCustomCryptoKey Key, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, object ProgressData = null);

	    /// <summary>
	    /// The integer VerifyInit overload calls this after creating the context. It receives the
	    /// public key when GetPublic returned one, and the raw signature bytes.
	    /// </summary>
	    protected internal abstract TElCustomCryptoContext InternalVerifyInit(TElSmartCardCryptoContext Context, int Algorithm, TElCustomCryptoKey Key, byte[] Buffer, int StartIndex, int Size, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, object ProgressData = null);

	    /// <summary>
	    /// OID counterpart of the hook above, called by the OID VerifyInit overload with the same
	    /// key and signature arguments.
	    /// </summary>
	    protected internal abstract TElCustomCryptoContext InternalVerifyInit(TElSmartCardCryptoContext Context, byte[] AlgOID, byte[] AlgParams, TElCustomCryptoKey Key, byte[] Buffer, int StartIndex, int Size, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, object ProgressData = null);

	    /// <summary>
	    /// Per-chunk symmetric encryption; EncryptUpdateInt calls it only for scctSymCrypto
	    /// contexts.
	    /// </summary>
	    protected internal abstract void InternalEncryptUpdate(TElSmartCardCryptoContext Context, byte[] InBuffer, int InStartIndex, int InSize, ref byte[] OutBuffer, int OutStartIndex, ref int OutSize, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, object ProgressData = null);

	    /// <summary>
	    /// Per-chunk symmetric decryption; DecryptUpdateInt calls it only for scctSymCrypto
	    /// contexts.
	    /// </summary>
	    protected internal abstract void InternalDecryptUpdate(TElSmartCardCryptoContext Context, byte[] InBuffer, int InStartIndex, int InSize, ref byte[] OutBuffer, int OutStartIndex, ref int OutSize, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, object ProgressData = null);

	    /// <summary>
	    /// SignUpdate calls this only when the input is not a hash and the context's
	    /// FSpecSignMechanism is not -1.
	    /// </summary>
	    protected internal abstract void InternalSignUpdate(TElSmartCardCryptoContext Context, byte[] InBuffer, int InStartIndex, int InSize, ref byte[] OutBuffer, int OutStartIndex, ref int OutSize, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, object ProgressData = null);

	    /// <summary>
	    /// EncryptFinalInt uses this for scctSymCrypto contexts.
	    /// </summary>
	    protected internal abstract void InternalEncryptFinalSym(TElSmartCardCryptoContext Context, ref byte[] Buffer, int StartIndex, ref int Size, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, object ProgressData = null);

	    /// <summary>
	    /// EncryptFinalInt uses this for scctPKICrypto contexts, which by then hold all their input
	    /// in FSpool.
	    /// </summary>
	    protected internal abstract void InternalEncryptFinalPKI(TElSmartCardCryptoContext Context, ref byte[] Buffer, int StartIndex, ref int Size, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, object ProgressData = null);

	    /// <summary>
	    /// DecryptFinalInt uses this only for symmetric contexts; public-key decryption finishes
	    /// through InternalDecryptPKI instead.
	    /// </summary>
	    protected internal abstract void InternalDecryptFinalSym(TElSmartCardCryptoContext Context, ref byte[] Buffer, int StartIndex, ref int Size, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, object ProgressData = null);

	    /// <summary>
	    /// VerifyFinalInt returns this result to the caller unchanged.
	    /// </summary>
	    protected internal abstract int InternalVerifyFinal(TElSmartCardCryptoContext Context, ref byte[] Buffer, int StartIndex, ref int Size, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, object ProgressData = null);

	    /// <summary>
	    /// HashFinalInt returns this digest to the caller unchanged.
	    /// </summary>
	    protected internal abstract byte[] InternalHashFinal(TElSmartCardCryptoContext Context, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, object ProgressData = null);

	    /// <summary>
	    /// DeleteKey calls this after removing the key from FKeys and before freeing the key
	    /// object.
	    /// </summary>
	    protected internal abstract void InternalDeleteKey(TElCustomCryptoKey Key);

	    /// <summary>
	    /// DeleteObject calls this after removing the object from FObjects and before freeing it.
	    /// </summary>
	    protected internal abstract void InternalDeleteObject(TElCustomCryptoObject Obj);

	    /// <summary>
	    /// Reached through DecryptPKI. DecryptFinalInt calls it twice: once with a null output
	    /// buffer to learn the length, then with the caller's buffer.
	    /// </summary>
	    [SecurityCritical]
	    protected internal abstract bool InternalDecryptPKI(TElSmartCardCryptoContext Context, byte[] Buffer, int StartIndex, int Size, ref byte[] OutBuffer, int OutStartIndex, ref int OutSize);

	    /// <summary>
	    /// Reached through SignPKI. SignFinal makes the same two calls, and a false result on the
	    /// second call becomes a "Signing failed" error.
	    /// </summary>
	    [SecurityCritical]
	    protected internal abstract bool InternalSignPKI(TElSmartCardCryptoContext Context, byte[] Buffer, int StartIndex, int Size, ref byte[] OutBuffer, int OutStartIndex, ref int OutSize);

	    /// <summary>
	    /// Drops the references held in FKeys under the write lock; the key objects themselves are
	    /// not freed here.
	    /// </summary>
	    protected internal void ClearKeys()
	    {
		FLock.WaitToWrite();
		try
		{
		    FKeys.Clear();
		}
		finally
		{
		    FLock.Done();
		}
	    }

	    /// <summary>
	    /// Empties FContexts under the write lock without freeing the contexts.
	    /// </summary>
	    protected internal void ClearContexts()
	    {
		FLock.WaitToWrite();
		try
		{
		    FContexts.Clear();
		}
		finally
		{
		    FLock.Done();
		}
	    }

	    /// <summary>
	    /// Empties FObjects under the write lock without freeing the objects.
	    /// </summary>
	    protected internal void ClearObjects()
	    {
		FLock.WaitToWrite();
		try
		{
		    FObjects.Clear();
		}
		finally
		{
		    FLock.Done();
		}
	    }

	    /// <summary>
	    /// Builds a DER DigestInfo around a hash: SEQUENCE { SEQUENCE { OID, NULL }, OCTET STRING
	    /// hash }. Each length is written as one byte, the DER short form. Example: a 9-byte OID
	    /// and a 32-byte hash give 06 09 OID (11 bytes), plus 05 00 (13), wrapped as 30 0D (15),
	    /// plus 04 20 hash (49), wrapped as 30 31 for 51 bytes in all. A null OID or hash counts as
	    /// length 0.
	    /// </summary>
	    protected internal byte[] AddAlgorithmPrefix(byte[] OID, byte[] Hash)
	    {
		byte[] Result;
		
		// The OID, with object-identifier tag 0x06 and its length in front.
		Result = SBUtils.__Global.SBConcatArrays((byte)(0x6), (byte)(((System.Array)OID)!=null?((System.Array)OID).Length:0), OID);
		// Appends an encoded NULL as the algorithm parameters.
		Result = SBUtils.__Global.SBConcatArrays(Result, SBUtils.__Global.BytesOfString("\x05\x00"));
		// Wraps OID and NULL in a SEQUENCE (tag 0x30) to form the algorithm identifier.
		Result = SBUtils.__Global.SBConcatArrays((byte)(0x30), (byte)(((System.Array)Result)!=null?((System.Array)Result).Length:0), Result);
		// Appends the hash as an OCTET STRING (tag 0x04) with its length.
		Result = SBUtils.__Global.SBConcatArrays(Result, SBUtils.__Global.SBConcatArrays((byte)(0x4), (byte)(((System.Array)Hash)!=null?((System.Array)Hash).Length:0), Hash));
		// Outer SEQUENCE around the algorithm identifier and the hash; this is what SignFinal
		// signs when the prefix is used.
		Result = SBUtils.__Global.SBConcatArrays((byte)(0x30), (byte)(((System.Array)Result)!=null?((System.Array)Result).Length:0), Result);
		return Result;
	    }

	    /// <summary>
	    /// Gives the manager assigned to this provider, falling back to the global default manager
	    /// when none is set. Every delegation to a manager in this class goes through here.
	    /// </summary>
	    protected internal TElCustomCryptoProviderManager ReturnCryptoProviderManager()
	    {
		TElCustomCryptoProviderManager Result;
		
		if (FCryptoProviderManager != null)
		    Result = FCryptoProviderManager;
		else
		    Result = SBCryptoProvManager.__Global.DefaultCryptoProviderManager();
		return Result;
	    }

	    /// <summary>
	    /// Fills an 8-byte buffer from SBRndGenerate, turns it into a string with BinaryToString
	    /// and returns that string's UTF-8 bytes.
	    /// </summary>
	    protected internal virtual byte[] GenerateKeyID()
	    {
		byte[] rndbuf = null;
		
		SBUtils.__Global.SetLength(ref rndbuf, ((int)8));
		try
		{
		    SBRandom.__Global.SBRndGenerate(rndbuf, (int)(0), ((System.Array)rndbuf) != null ? ((System.Array)rndbuf).Length : 0);
		    return SBStrUtils.__Global.StrToUTF8(SBUtils.__Global.BinaryToString(rndbuf));
		}
		finally
		{
		    // The finally block runs after the return expression has been evaluated, so the result
		    // is built before the random bytes are released. The release also happens if
		    // generation throws.
		    SBUtils.__Global.ReleaseArray(ref rndbuf);
		}
	    }

	    /// <summary>
	    /// Makes the options this provider creates for itself a TElSmartCardCryptoProviderOptions
	    /// instance.
	    /// </summary>
	    protected override TElCustomCryptoProviderOptions CreateOptions()
	    {
		return new TElSmartCardCryptoProviderOptions();
	    }

	    /// <summary>
	    /// Type guard in front of InternalDecryptPKI. Contexts from any other provider class fail
	    /// with error 88074 before the downcast can throw.
	    /// </summary>
	    [SecurityCritical]
	    protected internal bool DecryptPKI(TElCustomCryptoContext Context, byte[] Buffer, int StartIndex, int Size,
		ref byte[] OutBuffer, int OutStartIndex, ref int OutSize)
	    {
		if (!(Context is TElSmartCardCryptoContext))
		    throw new EElSmartCardCryptoProviderError(88074, "Invalid context");
		return InternalDecryptPKI((TElSmartCardCryptoContext)(Context), Buffer, StartIndex, Size, ref OutBuffer, OutStartIndex, ref OutSize);
	    }

	    /// <summary>
	    /// Type guard in front of InternalSignPKI; a false result is passed straight back to the
	    /// caller.
	    /// </summary>
	    [SecurityCritical]
	    protected internal bool SignPKI(TElCustomCryptoContext Context, byte[] Buffer, int StartIndex, int Size,
		ref byte[] OutBuffer, int OutStartIndex, ref int OutSize)
	    {
		if (!(Context is TElSmartCardCryptoContext))
		    throw new EElSmartCardCryptoProviderError(88074, "Invalid context");
		return InternalSignPKI((TElSmartCardCryptoContext)(Context), Buffer, StartIndex, Size, ref OutBuffer, OutStartIndex, ref OutSize);
	    }

	    /// <summary>
	    /// Creates and initialises an encryption context. The support check comes first, so an
	    /// unsupported algorithm, mode or key throws 88067 before anything is allocated.
	    /// </summary>
	    [SecurityCritical]
	    protected internal TElCustomCryptoContext EncryptInitInt(int Algorithm, int Mode, TElCustomCryptoKey Key,
		TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, object ProgressData = null)
	    {
		TElCustomCryptoContext Context;

		// Operation code 1 is the one this encrypt path passes to the support check.
		if (IsOperationSupported(1, Algorithm, Mode, Key, Params))
		{
		    Context = InternalCreateCryptoContext(Algorithm, Mode, Key, TSBSmartCardCryptoContextOperation.sccoEncrypt, this, Params);
		    // The lock is held across InternalEncryptInit as well, so subclass initialisation runs
		    // while the lists are locked.
		    FLock.WaitToWrite();
		    try
		    {
			// The context is registered before initialisation, so a failed initialisation can find
			// it and remove it from FContexts through ReleaseCryptoContext.
			if (FOptions.StoreKeys)
			    FContexts.Add(Context);
			try
			{
			    InternalEncryptInit((TElSmartCardCryptoContext)(Context), Algorithm, Mode, Key, Params, ProgressFunc, ProgressData);
			}
			catch (Exception)
			{
			    // Frees the half-built context and rethrows, so the caller never receives a
			    // context whose initialisation failed.
			    ReleaseCryptoContext(ref Context);
			    throw;
			}
		    }
		    finally
		    {
			FLock.Done();
		    }
		}
		else
		    throw new EElSmartCardCryptoProviderError(88067, "Unsupported operation");
		return Context;
	    }

	    /// <summary>
	    /// Decryption counterpart of EncryptInitInt, using operation code 2. It has no cleanup path
	    /// if initialisation throws.
	    /// </summary>
	    [SecurityCritical]
	    protected internal TElCustomCryptoContext DecryptInitInt(int Algorithm, int Mode, TElCustomCryptoKey Key,
		TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, object ProgressData = null)
	    {
		TElCustomCryptoContext Context;

		if (IsOperationSupported(2, Algorithm, Mode, Key, Params))
		{
		    Context = InternalCreateCryptoContext(Algorithm, Mode, Key, TSBSmartCardCryptoContextOperation.sccoDecrypt, this, Params);
		    FLock.WaitToWrite();
		    try
		    {
			if (FOptions.StoreKeys)
			    FContexts.Add(Context);
			// Only symmetric contexts are initialised now. Public-key decrypt contexts just spool
			// input in DecryptUpdateInt and do all their work in DecryptFinalInt.
			if (SBConstants.__Global.IsSymmetricKeyAlgorithm(Algorithm))
			    InternalDecryptInit((TElSmartCardCryptoContext)(Context), Algorithm, Mode, Key, Params, ProgressFunc, ProgressData);
		    }
		    finally
		    {
			FLock.Done();
		    }
		}
		else
		    throw new EElSmartCardCryptoProviderError(88067, "Unsupported operation");
		return Context;
	    }

	    /// <summary>
	    /// Symmetric contexts encrypt each chunk straight away; public-key contexts only append the
	    /// chunk to FSpool for EncryptFinalInt. A smart-card context of any other type falls
	    /// through both branches and leaves OutBuffer and OutSize unchanged.
	    /// </summary>
	    [SecurityCritical]
	    protected internal void EncryptUpdateInt(TElCustomCryptoContext Context, byte[] InBuffer, int InStartIndex,
		int InSize, ref byte[] OutBuffer, int OutStartIndex, ref int OutSize, TElCPParameters Params = null,
		TSBProgressFunc ProgressFunc = null, object ProgressData = null)
	    {
		if (Context is TElSmartCardCryptoContext)
		{
		    int Idx;
		    TElSmartCardCryptoContext _Context;

		    _Context = Context as TElSmartCardCryptoContext;

		    if (_Context.FContextType == TSBSmartCardCryptoContextType.scctSymCrypto)
		        InternalEncryptUpdate(_Context, InBuffer, InStartIndex, InSize, ref OutBuffer, OutStartIndex, ref OutSize, 
			    Params, ProgressFunc, ProgressData );
		    else if (_Context.FContextType == TSBSmartCardCryptoContextType.scctPKICrypto)
		    {
		        // A null OutBuffer is a size probe and is answered with 1, not 0, so a two-pass
		        // caller still allocates a buffer; nothing is spooled on that call.
		        if (OutBuffer != null)
		    	{
			    Idx = ((System.Array)_Context.FSpool)!=null?((System.Array)_Context.FSpool).Length:0;

		    	    // Grows the spool by InSize and copies the chunk to its end. Example: a
		    	    // 10-byte spool and a 5-byte chunk give 15 bytes, with the chunk at indexes 10
		    	    // to 14.
		    	    SBUtils.__Global.SetLength(ref _Context.FSpool, ( (Idx) + ( InSize )));
		    	    SBUtils.__Global.SBMove(InBuffer, InStartIndex, _Context.FSpool, Idx, InSize);

		    	    // No ciphertext exists until the final step, so each update reports zero
		    	    // output bytes.
		    	    OutSize = (int)0;
		    	}
		    	else
		    	    OutSize = (int)1;
		    }
		}
		else
		    throw new EElSmartCardCryptoProviderError(88074, "Invalid context");
	    }

	    /// <summary>
	    /// Same spooling rules as EncryptUpdateInt with the branches in the other order; here a
	    /// smart-card context that is neither symmetric nor public-key throws 88067 instead of
	    /// being ignored.
	    /// </summary>
	    [SecurityCritical]
	    protected internal void DecryptUpdateInt(TElCustomCryptoContext Context, byte[] InBuffer, int InStartIndex,
		int InSize, ref byte[] OutBuffer, int OutStartIndex, ref int OutSize, TElCPParameters Params = null,
		TSBProgressFunc ProgressFunc = null, object ProgressData = null)
	    {
		int Idx;
		TElSmartCardCryptoContext _Context;

		if (!(Context is TElSmartCardCryptoContext))
		    throw new EElSmartCardCryptoProviderError(88074, "Invalid context");
		_Context = Context as TElSmartCardCryptoContext;
		if (_Context.FContextType == TSBSmartCardCryptoContextType.scctPKICrypto)
		{
		    if (OutBuffer != null)
		    {
			Idx = ((System.Array)_Context.FSpool)!=null?((System.Array)_Context.FSpool).Length:0;

		        SBUtils.__Global.SetLength(ref _Context.FSpool, (int)( ( (Idx) + ( InSize ) )));
		        SBUtils.__Global.SBMove(InBuffer, InStartIndex, _Context.FSpool, Idx, InSize);
		        // Decryption output appears only in DecryptFinalInt, so updates report zero bytes.
		        OutSize = (int)0;
		    }
		    else
		        OutSize = (int)1;
		}
		else if (_Context.FContextType == TSBSmartCardCryptoContextType.scctSymCrypto)
		    InternalDecryptUpdate(_Context, InBuffer, InStartIndex, InSize, ref OutBuffer, OutStartIndex, ref OutSize, Params, ProgressFunc, ProgressData);
		else
		    throw new EElSmartCardCryptoProviderError(88067, "Unsupported operation");
	    }

	    /// <summary>
	    /// Picks the symmetric or public-key final hook by context type; a context of any other
	    /// type is silently left as it is.
	    /// </summary>
	    [SecurityCritical]
	    protected internal void EncryptFinalInt(TElCustomCryptoContext Context, ref byte[] Buffer, int StartIndex,
		ref int Size, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, object ProgressData = null)
	    {
		if (Context is TElSmartCardCryptoContext)
		{
		    TElSmartCardCryptoContext _Context = Context as TElSmartCardCryptoContext;

		    if (_Context.FContextType == TSBSmartCardCryptoContextType.scctSymCrypto)
		        InternalEncryptFinalSym(_Context, ref Buffer, StartIndex, ref Size, Params, ProgressFunc, ProgressData);
		    else if (_Context.FContextType == TSBSmartCardCryptoContextType.scctPKICrypto)
		        InternalEncryptFinalPKI(_Context, ref Buffer, StartIndex, ref Size, Params, ProgressFunc, ProgressData);
		}
		else
		    throw new EElSmartCardCryptoProviderError(88074, "Invalid context");
	    }

	    /// <summary>
	    /// For public-key contexts, the whole spool is decrypted through DecryptPKI. A null Buffer
	    /// only asks for the length; otherwise Size must hold at least the plaintext length.
	    /// Symmetric contexts go to InternalDecryptFinalSym, and any other smart-card context type
	    /// sets Size to 0.
	    /// </summary>
	    [SecurityCritical]
	    protected internal void DecryptFinalInt(TElCustomCryptoContext Context, ref byte[] Buffer, int StartIndex,
		ref int Size, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, object ProgressData = null)
	    {
		byte[] _Buffer = null;

		if (!(Context is TElSmartCardCryptoContext))
		    throw new EElSmartCardCryptoProviderError(88074, "Invalid context");
		TElSmartCardCryptoContext _Context = Context as TElSmartCardCryptoContext;

		if (_Context.FContextType == TSBSmartCardCryptoContextType.scctPKICrypto)
		{
		    // First pass with a null output array and length 0, used only to learn the plaintext
		    // length in TmpLen.
		    int TmpLen = 0;
		    DecryptPKI(_Context, _Context.FSpool, 0, ((System.Array)_Context.FSpool)!=null?((System.Array)_Context.FSpool).Length:0,
		    	ref _Buffer, 0, ref TmpLen);
		    if (Buffer == null)
		    {
		        // A probe result of 0 is reported as 1, the same probe convention the update
		        // methods use.
		        Size = (int)TmpLen;
		        if (Size == 0) Size = 1;
		    }
		    else
		    {
		        // The caller's Size is the buffer room; fewer bytes than the probed length raises
		        // 88080 before the spool is decrypted a second time.
		        if (Size < TmpLen)
		            throw new EElSmartCardCryptoProviderError(88080, "Buffer too small");
		        // Second pass decrypts the same spool again, this time into the caller's buffer,
		        // and updates Size through the ref parameter.
		        DecryptPKI(_Context, _Context.FSpool, 0, ((System.Array)_Context.FSpool)!=null?((System.Array)_Context.FSpool).Length:0,
		    	    ref Buffer, StartIndex, ref Size);
		    }
		}
		else if (_Context.FContextType == TSBSmartCardCryptoContextType.scctSymCrypto)
		    InternalDecryptFinalSym(_Context, ref Buffer, StartIndex, ref Size, Params, ProgressFunc,ProgressData);
		else
		    Size = (int)0;
	    }

	    /// <summary>
	    /// Checks the context type and returns InternalVerifyFinal's integer result unchanged.
	    /// </summary>
	    [SecurityCritical]
	    protected internal int VerifyFinalInt(TElCustomCryptoContext Context, ref byte[] Buffer, int StartIndex, ref int Size,
		TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, object ProgressData = null)
	    {
		if (!(Context is TElSmartCardCryptoContext))
		    throw new EElSmartCardCryptoProviderError(88074, "Invalid context");
		return InternalVerifyFinal((TElSmartCardCryptoContext)(Context), ref Buffer, StartIndex, ref Size, Params, ProgressFunc, ProgressData);
	    }

	    /// <summary>
	    /// Hash contexts use operation code 7 and mode 0. They are registered and initialised under
	    /// one hold of the write lock.
	    /// </summary>
	    [SecurityCritical]
	    protected internal TElCustomCryptoContext HashInitInt(int Algorithm, TElCustomCryptoKey Key,
		TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, object ProgressData = null)
	    {
		TElCustomCryptoContext Context;

		if (IsOperationSupported(7, Algorithm, 0, Key, Params))
		{
		    Context = InternalCreateCryptoContext(Algorithm, 0, Key, TSBSmartCardCryptoContextOperation.sccoHash, this, Params);
		    FLock.WaitToWrite();
		    try
		    {
			if (FOptions.StoreKeys)
			    FContexts.Add(Context);
			InternalHashInit((TElSmartCardCryptoContext)(Context), Algorithm, Key, Params, ProgressFunc, ProgressData);
		    }
		    finally
		    {
			FLock.Done();
		    }
		}
		else
		    throw new EElSmartCardCryptoProviderError(88067, "Unsupported operation");
		return Context;
	    }

	    /// <summary>
	    /// Maps the OID to a hash algorithm number and re-enters through the virtual HashInit(int).
	    /// A subclass override of HashInit therefore also applies to OID-based calls.
	    /// </summary>
	    [SecurityCritical]
	    protected internal TElCustomCryptoContext HashInitInt(byte[] AlgOID, byte[] AlgParams,
		TElCustomCryptoKey Key, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null,
		object ProgressData = null)
	    {
		int HashAlg = SBConstants.__Global.GetHashAlgorithmByOID(AlgOID);
		
		// GetHashAlgorithmByOID returns 32767 when the OID is not recognised; the OID is converted
		// to text for the error message.
		if (HashAlg == 32767)
		    throw new EElSmartCardCryptoProviderError(88081, "Unsupported algorithm ({0})", SBStrUtils.__Global.OIDToStr(AlgOID));
		return HashInit(HashAlg, Key, Params, ProgressFunc, ProgressData);
	    }

	    /// <summary>
	    /// Unlike the other Int methods, this one has no type guard; a context of another class
	    /// fails at the cast itself.
	    /// </summary>
	    [SecurityCritical]
	    protected internal void HashUpdateInt(TElCustomCryptoContext Context, byte[] Buffer, int StartIndex, int Size,
		TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, object ProgressData = null)
	    {
		InternalHashUpdate((TElSmartCardCryptoContext)(Context), Buffer, StartIndex, Size, Params, ProgressFunc, ProgressData);
	    }

	    /// <summary>
	    /// Guards the context type and returns the subclass digest.
	    /// </summary>
	    [SecurityCritical]
	    protected internal byte[] HashFinalInt(TElCustomCryptoContext Context, 
		TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, object ProgressData = null)
	    {
		if (!(Context is TElSmartCardCryptoContext))
		    throw new EElSmartCardCryptoProviderError(88074, "Invalid context");
		return InternalHashFinal(Context as TElSmartCardCryptoContext, Params, ProgressFunc, ProgressData);
	    }

	    /// <summary>
	    /// The lists, lock and container are not created in this constructor.
	    /// </summary>
	    public TElSmartCardCryptoProvider() : base()
	    {
		FIsObsolete = false;
	    }

	    /// <summary>
	    /// Metaclass used by the provider framework to describe this type and create instances of
	    /// it.
	    /// </summary>
	    public new class MetaClass : TElExternalCryptoProvider.MetaClass
	    {
		/// <summary>
		/// One shared instance, returned by Instance and by GetMetaClass.
		/// </summary>
		internal static readonly MetaClass fInstance = new MetaClass();

		public static new MetaClass Instance
		{
		    get { return fInstance; }
		}

		public override Type ActualType
		{
		    get { return typeof(TElSmartCardCryptoProvider); }
		}

		/// <summary>
		/// The class is abstract, so both factory methods throw instead of creating an instance;
		/// concrete subclasses need their own metaclass.
		/// </summary>
		public override Object @new()
		{
		    throw new Exception("abstract method");
		}

		public override Object @new(TElCustomCryptoProviderOptions Options)
		{
		    throw new Exception("abstract method");
		}
	    }

	    /// <summary>
	    /// Same as the default constructor, but passes the given options to the base class.
	    /// </summary>
	    public TElSmartCardCryptoProvider(TElCustomCryptoProviderOptions Options)
		: base(Options)
	    {
		FIsObsolete = false;
	    }

	    /// <summary>
	    /// Releases the four byte buffers, including FModulus and FExponent, which Deinit leaves,
	    /// and then lets the base class finish.
	    /// </summary>
	    public override void Destroy()
	    {
		SBUtils.__Global.ReleaseArrays(ref FCardData,
                 ref FAppID,
                 ref FModulus,
                 ref FExponent);

		base.Destroy();
	    }

	    /// <summary>
	    /// Tears down tracked state in dependency order. The Clear methods take FLock, so they have
	    /// to run while the lock still exists, and the lock is freed only after the container and
	    /// all three lists.
	    /// </summary>
	    [SecuritySafeCritical]
	    override public void Deinit()
	    {
		ClearKeys();
		ClearContexts();
		ClearObjects();
		{
		    // FreeAndNil takes an object by ref, so the field is copied to a temporary, freed, and
		    // the nulled temporary is written back. Each block below follows the same pattern.
		    object TempObj = FContainer;
		    SBUtils.__Global.FreeAndNil(ref TempObj);
		    FContainer = (TElSmartCardCryptoKeyContainer)(TempObj);
		}
		{
		    object TempObj = FKeys;
		    SBUtils.__Global.FreeAndNil(ref TempObj);
		    FKeys = (ArrayList)(TempObj);
		}
		{
		    object TempObj = FContexts;
		    SBUtils.__Global.FreeAndNil(ref TempObj);
		    FContexts = (ArrayList)(TempObj);
		}
		{
		    object TempObj = FObjects;
		    SBUtils.__Global.FreeAndNil(ref TempObj);
		    FObjects = (ArrayList)(TempObj);
		}
		{
		    // The lock is freed last among these fields; using the provider's tracking methods
		    // after this point would find FLock null.
		    object TempObj = FLock;
		    SBUtils.__Global.FreeAndNil(ref TempObj);
		    FLock = (TElSharedResource)(TempObj);
		}
		// Only FCardData and FAppID are released here; FModulus and FExponent remain until
		// Destroy.
		SBUtils.__Global.ReleaseArrays(ref FCardData,
                        ref FAppID);

	    }

	    /// <summary>
	    /// AlgParams is ignored; only the algorithm number mapped from the OID and the mode decide
	    /// support.
	    /// </summary>
	    [SecuritySafeCritical]
	    override public bool IsAlgorithmSupported(byte[] AlgOID, byte[] AlgParams, int Mode)
	    {
		return IsAlgorithmSupported(SBConstants.__Global.GetAlgorithmByOID(AlgOID, true), Mode);
	    }

	    /// <summary>
	    /// The Mode argument is not used: the integer check always receives mode 0, and AlgParams
	    /// is dropped as well.
	    /// </summary>
	    [SecuritySafeCritical]
	    override public bool IsOperationSupported(int Operation, byte[] AlgOID, byte[] AlgParams, int Mode,
		TElCustomCryptoKey Key, TElCPParameters Params)
	    {
		return IsOperationSupported(Operation, SBConstants.__Global.GetAlgorithmByOID(AlgOID, true), 0, Key, Params);
	    }

	    /// <summary>
	    /// For a supported symmetric algorithm, answers the default-key-size and block-size
	    /// properties in bytes from the tables below. A supported algorithm asked for any other
	    /// property, or a non-symmetric one, gets an empty array. Unsupported algorithms are passed
	    /// to the crypto provider manager.
	    /// </summary>
	    [SecuritySafeCritical]
	    override public byte[] GetAlgorithmProperty(int Algorithm, int Mode, byte[] PropID)
	    {
		// Starts at 0, so a symmetric algorithm missing from a table yields 0 instead of an
		// undefined value.
		int TmpLen = 0;
		byte[] Result;

		if (IsAlgorithmSupported(Algorithm, Mode))
		{
		    Result = SBUtils.__Global.EmptyArray();
		    if (SBConstants.__Global.IsSymmetricKeyAlgorithm(Algorithm) 
		    			&& SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_ALGPROP_DEFAULT_KEY_SIZE))
		    {
			// Default key size in bytes by algorithm number; for example, 28679 gives 32 and 28674
			// gives 8.
			switch (Algorithm)
			{
			    case 28677:
			        TmpLen = ((int)16);
			        break;
			    case 28678:
			        TmpLen = ((int)24);
			        break;
			    case 28679:
			        TmpLen = ((int)32);
			        break;
			    case 28674:
			        TmpLen = ((int)8);
			        break;
			    case 28675:
			        TmpLen = ((int)24);
			        break;
			    case 28688:
			        TmpLen = ((int)16);
			        break;
			    case 28673:
			        TmpLen = ((int)16);
			        break;
			}
			// Encodes the chosen byte count as the property value buffer.
			Result = SBCryptoProvUtils.__Global.GetBufferFromInteger(TmpLen);
		    }
		    else if (SBConstants.__Global.IsSymmetricKeyAlgorithm(Algorithm) 
		    			&& SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_ALGPROP_BLOCK_SIZE))
		    {
			 // Block size in bytes; 28673 is listed with an explicit 0.
			 switch (Algorithm)
			 {
			    case 28677:
			    case 28678:
			    case 28679:
			        TmpLen = ((int)16);
			        break;
			    case 28674:
			    case 28675:
			    case 28688:
			        TmpLen = ((int)8);
			        break;
			    case 28673:
			        TmpLen = ((int)0);
			        break;
			}
			Result = SBCryptoProvUtils.__Global.GetBufferFromInteger(TmpLen);
		    }
		}
		else
		    Result = ReturnCryptoProviderManager().GetAlgorithmProperty(Algorithm, Mode, PropID);
		return Result;
	    }

	    /// <summary>
	    /// OID version of the property lookup with the same tables. Here a supported but
	    /// non-symmetric algorithm throws 88081 instead of returning an empty array.
	    /// </summary>
	    [SecuritySafeCritical]
	    override public byte[] GetAlgorithmProperty(byte[] AlgOID, byte[] AlgParams, int Mode, byte[] PropID)
	    {
		// Not initialised here, so each switch needs a default branch before TmpLen can be read.
		int TmpLen;
		byte[] Result;

		if (IsAlgorithmSupported(AlgOID, AlgParams, Mode))
		{
		    Result = SBUtils.__Global.EmptyArray();
		    // Uses the same OID mapping flag, true, as the IsAlgorithmSupported call above, so the
		    // tables see the algorithm number that passed the check.
		    int Alg = SBConstants.__Global.GetAlgorithmByOID(AlgOID, true);
		    if (SBConstants.__Global.IsSymmetricKeyAlgorithm(Alg))
		    {
		        if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_ALGPROP_DEFAULT_KEY_SIZE))
		        {
				switch (Alg)
				{
					case 28677:
						TmpLen = ((int)16);
						break;
					case 28678:
						TmpLen = ((int)24);
						break;
					case 28679:
						TmpLen = ((int)32);
						break;
					case 28674:
						TmpLen = ((int)8);
						break;
					case 28675:
						TmpLen = ((int)24);
						break;
					case 28688:
						TmpLen = ((int)16);
						break;
					case 28673:
						TmpLen = ((int)16);
						break;
					default:
						TmpLen = ((int)0);
						break;
				}
				Result = SBCryptoProvUtils.__Global.GetBufferFromInteger(TmpLen);
		        }
		        else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_ALGPROP_BLOCK_SIZE))
		        {
				switch (Alg)
				{
					case 28677:
					case 28678:
					case 28679:
						TmpLen = ((int)16);
						break;
					case 28674:
					case 28675:
					case 28688:
						TmpLen = ((int)8);
						break;
					case 28673:
						TmpLen = ((int)0);
						break;
					default:
						TmpLen = ((int)0);
						break;
				}
				Result = SBCryptoProvUtils.__Global.GetBufferFromInteger(TmpLen);
		        }
		    }
		    else
		        throw new EElSmartCardCryptoProviderError(88081, "Unsupported algorithm ({0})", SBStrUtils.__Global.OIDToStr(AlgOID));
		}
		else
		    Result = ReturnCryptoProviderManager().GetAlgorithmProperty(AlgOID, AlgParams, Mode, PropID);
		return Result;
	    }

	    /// <summary>
	    /// Every algorithm this provider supports at mode 0 is reported as class 3; all others get
	    /// the manager's answer.
	    /// </summary>
	    [SecuritySafeCritical]
	    override public int GetAlgorithmClass(int Algorithm)
	    {
		int Result;
		
		if (IsAlgorithmSupported(Algorithm, 0))
		    Result = 3;
		else
		    Result = ReturnCryptoProviderManager().GetAlgorithmClass(Algorithm);
		return Result;
	    }

	    /// <summary>
	    /// OID counterpart: class 3 when supported at mode 0, otherwise the manager's answer.
	    /// </summary>
	    [SecuritySafeCritical]
	    override public int GetAlgorithmClass(byte[] AlgOID, byte[] AlgParams)
	    {
		int Result;
		
		if (IsAlgorithmSupported(AlgOID, AlgParams, 0))
		    Result = 3;
		else
		    Result = ReturnCryptoProviderManager().GetAlgorithmClass(AlgOID, AlgParams);
		return Result;
	    }

	    /// <summary>
	    /// Makes an empty key object for a supported algorithm and mode; an unsupported one throws
	    /// 88081 with the algorithm number.
	    /// </summary>
	    [SecuritySafeCritical]
	    override public TElCustomCryptoKey CreateKey(int Algorithm, int Mode,
		TElCPParameters Params = null)
	    {
		TElCustomCryptoKey Result;

		// Normalised first, so the support check and the stored FAlgorithm use the same number.
		Algorithm = SBConstants.__Global.NormalizeAlgorithmConstant(Algorithm);
		if (IsAlgorithmSupported(Algorithm, Mode))
		{
		    Result = InternalCreateCryptoKey(this);
		    (Result as TElSmartCardCryptoKey).FAlgorithm = Algorithm;
		    // The lock is taken only when there is something to record.
		    if (FOptions.StoreKeys)
		    {
		        FLock.WaitToWrite();
		        try
		        {
		            FKeys.Add(Result);
		        }
		        finally
		        {
		            FLock.Done();
		        }
		    }
		}
		else
		    throw new EElSmartCardCryptoProviderError(88081, Algorithm, "Unsupported algorithm ({0})", Algorithm);
		return Result;
	    }

	    /// <summary>
	    /// Support is checked at mode 0 through the OID mapping with flag true, while FAlgorithm is
	    /// set from the mapping with flag false.
	    /// </summary>
	    [SecuritySafeCritical]
	    override public TElCustomCryptoKey CreateKey(byte[] AlgOID, byte[] AlgParams,
		TElCPParameters Params = null)
	    {
		TElCustomCryptoKey Result;

		if (IsAlgorithmSupported(AlgOID, AlgParams, 0))
		{
		    Result = InternalCreateCryptoKey(this);
		    (Result as TElSmartCardCryptoKey).FAlgorithm = SBConstants.__Global.GetAlgorithmByOID(AlgOID, false);
		    if (FOptions.StoreKeys)
		    {
		        FLock.WaitToWrite();
		        try
		        {
		            FKeys.Add(Result);
		        }
		        finally
		        {
		            FLock.Done();
		        }
		    }
		}
		else
		    throw new EElSmartCardCryptoProviderError(88081, "Unsupported algorithm ({0})", SBStrUtils.__Global.OIDToStr(AlgOID));
		return Result;
	    }

	    /// <summary>
	    /// Clones only keys this provider owns (88070 otherwise) and records the clone when
	    /// StoreKeys is on.
	    /// </summary>
	    [SecuritySafeCritical]
	    override public TElCustomCryptoKey CloneKey(TElCustomCryptoKey Key)
	    {
		TElCustomCryptoKey Result;

		if (!OwnsObject(Key))
		    throw new EElSmartCardCryptoProviderError(88070, "Invalid key material");
		Result = Key.Clone(null);
		if (FOptions.StoreKeys)
		{
		    FLock.WaitToWrite();
		    try
		    {
		        // IndexOf keeps FKeys free of duplicates if Clone hands back an instance that is
		        // already listed.
		        if (FKeys.IndexOf(Result) < 0)
		   	    FKeys.Add(Result);
		    }
		    finally
		    {
		        FLock.Done();
		    }
		}
		return Result;
	    }

	    /// <summary>
	    /// Frees an owned key and clears the caller's reference; a key this provider does not own
	    /// is left untouched and the call does nothing.
	    /// </summary>
	    [SecuritySafeCritical]
	    override public void ReleaseKey(ref TElCustomCryptoKey Key)
	    {
		if (OwnsObject(Key))
		{
		    int IdxOf;

		    FLock.WaitToWrite();
		    try
		    {
		        // A key that was never registered, for example one created with StoreKeys off, has
		        // index -1 and is simply skipped.
		        IdxOf = FKeys.IndexOf(Key);
		        if (IdxOf >= 0)
		            FKeys.RemoveAt(IdxOf);
		    }
		    finally
		    {
		        FLock.Done();
		    }
		    ((TElSmartCardCryptoKey)(Key)).DropObject();
		    {
		        // FreeAndNil through the ref parameter sets the caller's variable to null after
		        // freeing.
		        object TempObj = Key;
		        SBUtils.__Global.FreeAndNil(ref TempObj);
		        Key = (TElCustomCryptoKey)(TempObj);
		    }
		}
	    }

	    /// <summary>
	    /// Like ReleaseKey, but the key goes to InternalDeleteKey instead of DropObject before it
	    /// is freed.
	    /// </summary>
	    [SecuritySafeCritical]
	    override public void DeleteKey(ref TElCustomCryptoKey Key)
	    {
		if (OwnsObject(Key))
		{
		    int IdxOf;

		    FLock.WaitToWrite();
		    try
		    {
		        IdxOf = FKeys.IndexOf(Key);
		        if (IdxOf >= 0)
		            FKeys.RemoveAt(IdxOf);
		    }
		    finally
		    {
		        FLock.Done();
		    }
		    // Runs after the list entry is gone and before the key is freed, so the hook still
		    // gets a live key.
		    InternalDeleteKey(Key);
		    {
		        object TempObj = Key;
		        SBUtils.__Global.FreeAndNil(ref TempObj);
		        Key = (TElCustomCryptoKey)(TempObj);
		    }
		}
	    }

	    /// <summary>
	    /// Decrypts wrapped key material with Key and the KeyAlgOID algorithm, then loads the
	    /// plaintext into a new key for EncKeyAlgOID. The new key comes from whichever provider the
	    /// manager picks, so it is not recorded in FKeys.
	    /// </summary>
	    [SecuritySafeCritical]
	    override public TElCustomCryptoKey DecryptKey(byte[] EncKey, int EncKeyStartIndex, int EncKeySize,
		byte[] EncKeyAlgOID, byte[] EncKeyAlgParams, TElCustomCryptoKey Key,
		byte[] KeyAlgOID, byte[] KeyAlgParams, TElCPParameters Params = null,
		TSBProgressFunc ProgressFunc = null, object ProgressData = null)
	    {
		byte[] Buffer = null;
		TElCustomCryptoKey Result;
		TElCustomCryptoProvider Prov;
		int Idx = 0;

		// Only this provider's key class is accepted for the unwrapping; others fail with 88085.
		if (!(Key is TElSmartCardCryptoKey))
		    throw new EElSmartCardCryptoProviderError(88085, "Unsupported key material");
		// First pass with a null buffer and Idx 0, used to learn the output length.
		Decrypt(KeyAlgOID, KeyAlgParams, 0, Key, EncKey, EncKeyStartIndex, EncKeySize,
                                ref Buffer, (int)(0), ref Idx);

		// Allocates the length the probe reported.
		SBUtils.__Global.SetLength(ref Buffer, (int)(Idx));
		// Second pass writes the plaintext; only this pass receives Params and the progress
		// callback.
		Decrypt(KeyAlgOID, KeyAlgParams, 0, Key, EncKey, EncKeyStartIndex, EncKeySize,
                                ref Buffer, (int)(0), ref Idx, Params, ProgressFunc, ProgressData);
		// Trims the buffer to the length actually written, which can be shorter than the probed
		// size.
		SBUtils.__Global.SetLength(ref Buffer, (int)(Idx));

		// The manager chooses a provider that supports EncKeyAlgOID at mode 0, and that provider
		// creates the key that receives the bytes.
		Prov = ReturnCryptoProviderManager().GetSuitableProvider(EncKeyAlgOID, EncKeyAlgParams, 0);
		Result = Prov.CreateKey(EncKeyAlgOID, EncKeyAlgParams, Params);
		Result.Value = Buffer;
		return Result;
	    }

	    /// <summary>
	    /// Makes an object through the factory and records it under the StoreKeys rule; no
	    /// parameters reach the factory.
	    /// </summary>
	    override public TElCustomCryptoObject CreateObject(TElCPParameters Params = null)
	    {
		TElCustomCryptoObject Result;
		
		Result = InternalCreateCryptoObject(this);
		if (FOptions.StoreKeys)
		{
		    FLock.WaitToWrite();
		    try
		    {
		        FObjects.Add(Result);
		    }
		    finally
		    {
		        FLock.Done();
		    }
		}
		return Result;
	    }

	    /// <summary>
	    /// Clones only owned objects (88070 otherwise) and records the clone without duplicates
	    /// when StoreKeys is on.
	    /// </summary>
	    override public TElCustomCryptoObject CloneObject(TElCustomCryptoObject Obj)
	    {
		TElCustomCryptoObject Result;

		if (!OwnsObject(Obj))
		    throw new EElSmartCardCryptoProviderError(88070, "Invalid key material");
		Result = Obj.Clone(null);
		if (FOptions.StoreKeys)
		{
		    FLock.WaitToWrite();
		    try
		    {
		        if (FObjects.IndexOf(Result) < 0)
			    FObjects.Add(Result);
		    }
		    finally
		    {
		        FLock.Done();
		    }
		}
		return Result;
	    }

	    /// <summary>
	    /// Same flow as ReleaseKey for crypto objects: untrack, DropObject, free, and null the
	    /// caller's variable. Objects owned elsewhere are ignored.
	    /// </summary>
	    override public void ReleaseObject(ref TElCustomCryptoObject Obj)
	    {
		if (OwnsObject(Obj))
		{
		    int IdxOf;

		    FLock.WaitToWrite();
		    try
		    {
		        IdxOf = FObjects.IndexOf(Obj);
		        if (IdxOf >= 0)
		            FObjects.RemoveAt(IdxOf);
		    }
		    finally
		    {
		        FLock.Done();
		    }
		    ((TElSmartCardCryptoObject)(Obj)).DropObject();
		    {
		        object TempObj = Obj;
		        SBUtils.__Global.FreeAndNil(ref TempObj);
		        Obj = (TElCustomCryptoObject)(TempObj);
		    }
		}
	    }

	    /// <summary>
	    /// Same flow as DeleteKey for crypto objects, with InternalDeleteObject before the free.
	    /// </summary>
	    override public void DeleteObject(ref TElCustomCryptoObject Obj)
	    {
		if (OwnsObject(Obj))
		{
		    int IdxOf;

		    FLock.WaitToWrite();
		    try
		    {
		        IdxOf = FObjects.IndexOf(Obj);
		        if (IdxOf >= 0)
		            FObjects.RemoveAt(IdxOf);
		    }
		    finally
		    {
		        FLock.Done();
		    }
		    InternalDeleteObject(Obj);
		    {
		        object TempObj = Obj;
		        SBUtils.__Global.FreeAndNil(ref TempObj);
		        Obj = (TElCustomCryptoObject)(TempObj);
		    }
		}
	    }

	    /// <summary>
	    /// Thin public wrapper around EncryptInitInt.
	    /// </summary>
	    [SecuritySafeCritical]
	    override public TElCustomCryptoContext EncryptInit(int Algorithm, 
		int Mode, TElCustomCryptoKey Key, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null,
		object ProgressData = null)
	    {
		return EncryptInitInt(Algorithm, Mode, Key, Params, ProgressFunc, ProgressData);
	    }

	    /// <summary>
	    /// Maps the OID with flag false and goes through the virtual integer overload; AlgParams is
	    /// not used.
	    /// </summary>
	    [SecuritySafeCritical]
	    override public TElCustomCryptoContext EncryptInit(byte[] AlgOID, 
		byte[] AlgParams, int Mode, TElCustomCryptoKey Key, TElCPParameters Params = null,
		TSBProgressFunc ProgressFunc = null, object ProgressData = null)
	    {
		return EncryptInit(SBConstants.__Global.GetAlgorithmByOID(AlgOID, false), Mode, Key, Params, ProgressFunc, ProgressData);
	    }

	    /// <summary>
	    /// Thin public wrapper around DecryptInitInt.
	    /// </summary>
	    [SecuritySafeCritical]
	    override public TElCustomCryptoContext DecryptInit(int Algorithm,
		int Mode, TElCustomCryptoKey Key, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null,
		object ProgressData = null)
	    {
		return DecryptInitInt(Algorithm, Mode, Key, Params, ProgressFunc, ProgressData);
	    }

	    /// <summary>
	    /// Unlike the integer path, this overload calls no init hook and holds the lock only around
	    /// the list insert; the context comes straight from the OID factory.
	    /// </summary>
	    [SecuritySafeCritical]
	    override public TElCustomCryptoContext DecryptInit(byte[] AlgOID,
		byte[] AlgParams, int Mode, TElCustomCryptoKey Key, TElCPParameters Params = null,
		TSBProgressFunc ProgressFunc = null, object ProgressData = null)
	    {
		TElCustomCryptoContext Context;

		// The Mode given here reaches IsOperationSupported(OID), which replaces it with 0.
		if (IsOperationSupported(2, AlgOID, AlgParams, Mode, Key, Params))
		{
		    Context = InternalCreateCryptoContext(AlgOID, AlgParams, Mode, Key, TSBSmartCardCryptoContextOperation.sccoDecrypt, this, Params);
		    if (FOptions.StoreKeys)
		    {
		        FLock.WaitToWrite();
		        try
		        {
		            FContexts.Add(Context);
		        }
		        finally
		        {
		            FLock.Done();
		        }
		    }
		}
		else
		    throw new EElSmartCardCryptoProviderError(88067, "Unsupported operation");
		return Context;
	    }

	    /// <summary>
	    /// Sets up a detached signing context with operation code 4. The support check runs before
	    /// the Detached check, so an unsupported request reports 88067 even when Detached is false.
	    /// </summary>
	    [SecuritySafeCritical]
	    override public TElCustomCryptoContext SignInit(int Algorithm,
		TElCustomCryptoKey Key, bool Detached, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null,
		object ProgressData = null)
	    {
		TElCustomCryptoContext Context;

		if (IsOperationSupported(4, Algorithm, 0, Key, Params))
		{
		    // Only detached signatures are possible; anything else throws 88066.
		    if (!Detached)
		        throw new EElSmartCardCryptoProviderError(88066, "Feature not available");
		    // No subclass init hook runs here; the data arrives through SignUpdate and is signed
		    // in SignFinal.
		    Context = InternalCreateCryptoContext(Algorithm, 0, Key, TSBSmartCardCryptoContextOperation.sccoSignDetached, this, Params);
		    if (FOptions.StoreKeys)
		    {
		        FLock.WaitToWrite();
		        try
		        {
		            FContexts.Add(Context);
		        }
		        finally
		        {
		            FLock.Done();
		        }
		    }
		}
		else
		    throw new EElSmartCardCryptoProviderError(88067, "Unsupported operation");
		return Context;
	    }

	    /// <summary>
	    /// OID version with the same order of checks and the same detached-only rule.
	    /// </summary>
	    [SecuritySafeCritical]
	    override public TElCustomCryptoContext SignInit(byte[] AlgOID,
		byte[] AlgParams, TElCustomCryptoKey Key, bool Detached, TElCPParameters Params = null,
		TSBProgressFunc ProgressFunc = null, object ProgressData = null)
	    {
		TElCustomCryptoContext Context;

		if (IsOperationSupported(4, AlgOID, AlgParams, 0, Key, Params))
		{
		    if (!Detached)
		        throw new EElSmartCardCryptoProviderError(88066, "Feature not available");
		    Context = InternalCreateCryptoContext(AlgOID, AlgParams, 0, Key, TSBSmartCardCryptoContextOperation.sccoSignDetached, this, Params);
		    if (FOptions.StoreKeys)
		    {
		        FLock.WaitToWrite();
		        try
		        {
		            FContexts.Add(Context);
		        }
		        finally
		        {
		            FLock.Done();
		        }
		    }
		}
		else
		    throw new EElSmartCardCryptoProviderError(88067, "Unsupported operation");
		return Context;
	    }

	    /// <summary>
	    /// Sets up detached verification with operation code 6. The context keeps its own copy of
	    /// the signature bytes and uses the key's public part when GetPublic returns one.
	    /// </summary>
	    [SecuritySafeCritical]
	    override public TElCustomCryptoContext VerifyInit(int Algorithm,
		TElCustomCryptoKey Key, byte[] SigBuffer, int SigStartIndex, int SigSize, TElCPParameters Params = null,
		TSBProgressFunc ProgressFunc = null, object ProgressData = null)
	    {
		TElCustomCryptoContext Result = null;
		TElCustomCryptoKey lKey;

		if (IsOperationSupported(6, Algorithm, 0, Key, Params))
		{
		    // A null result from GetPublic means the given key itself is used.
		    lKey = (Key as TElSmartCardCryptoKey).GetPublic();
		    if (lKey == null)
		        lKey = Key;
		    try
		    {
		        Result = InternalCreateCryptoContext(Algorithm, 0, lKey,
		    	    TSBSmartCardCryptoContextOperation.sccoVerifyDetached, this, Params);
		        (Result as TElSmartCardCryptoContext).FSignature = SBUtils.__Global.CloneArray(SigBuffer, SigStartIndex, SigSize);
		        // The flag is set only when the public key is a separate object from the caller's
		        // key.
		        if (lKey != Key)
		            (Result as TElSmartCardCryptoContext).FReleaseKeyObject = true;
		        if (FOptions.StoreKeys)
		        {
		            FLock.WaitToWrite();
		            try
		            {
		                FContexts.Add(Result);
		            }
		            finally
		            {
		                FLock.Done();
		            }
		        }
		    }
		    catch (Exception E)
		    {
		        // DefaultExceptionHandler decides whether the error is rethrown. When it returns
		        // false the error is swallowed, and a separately obtained public key is released
		        // through its own provider.
		        if (SBUtils.__Global.DefaultExceptionHandler(E))
			    throw;
		        if (lKey != Key)
		            lKey.CryptoProvider.ReleaseKey(ref lKey);
		    }
		    // Subclass initialisation runs after the lock is released and receives the same key
		    // the context was created with.
		    InternalVerifyInit((TElSmartCardCryptoContext)(Result), Algorithm, lKey, SigBuffer, SigStartIndex,
		    	SigSize, Params, ProgressFunc, ProgressData);
		}
		else
		    throw new EElSmartCardCryptoProviderError(88067, "Unsupported operation");
		return Result;
	    }

	    [SecuritySafeCritical]
	    override public TElCustomCryptoContext VerifyInit(byte[] AlgOID,
		byte[] AlgParams, TElCustomCryptoKey Key, byte[] SigBuffer, int SigStartIndex, int SigSize, TElCPParameters Params = null,
		TSBProgressFunc ProgressFunc = null, object ProgressData = null)
	    {
		// Same flow as the integer overload, keyed by OID and parameters.
		TElCustomCryptoContext Result = null;
		TElCustomCryptoKey lKey;

		if (IsOperationSupported(6, AlgOID, AlgParams, 0, Key, Params))
		{
		    lKey = (Key as TElSmartCardCryptoKey).GetPublic();
		    if (lKey == null)
		        lKey = Key;
		    try
		    {
		        // This overload passes lKey when creating the context, and lKey also goes to
		        // InternalVerifyInit below.
		        Result = InternalCreateCryptoContext(AlgOID, AlgParams, 0, lKey,
		    	    TSBSmartCardCryptoContextOperation.sccoVerifyDetached, this, Params);
		        (Result as TElSmartCardCryptoContext).FSignature = SBUtils.__Global.CloneArray(SigBuffer, SigStartIndex, SigSize);
		        if (lKey != Key)
		            (Result as TElSmartCardCryptoContext).FReleaseKeyObject = true;
		        if (FOptions.StoreKeys)
		        {
		            FLock.WaitToWrite();
		            try
		            {
		                FContexts.Add(Result);
		            }
		            finally
		            {
		                FLock.Done();
		            }
		        }
		   }
		    catch (Exception E)
		    {
		        // Same exception handling as the integer overload.
		        if (SBUtils.__Global.DefaultExceptionHandler(E))
			    throw;
		        if (lKey != Key)
		            lKey.CryptoProvider.ReleaseKey(ref lKey);
		    }
		    InternalVerifyInit((TElSmartCardCryptoContext)(Result), AlgOID, AlgParams, lKey, SigBuffer, SigStartIndex,
		    	SigSize, Params, ProgressFunc, ProgressData);
		}
		else
		    throw new EElSmartCardCryptoProviderError(88067, "Unsupported operation");
		return Result;
	    }

	    /// <summary>
	    /// Thin public wrapper around EncryptUpdateInt.
	    /// </summary>
	    [SecuritySafeCritical]
	    override public void EncryptUpdate(TElCustomCryptoContext Context, byte[] InBuffer, int InStartIndex,
		int InSize, ref byte[] OutBuffer, int OutStartIndex, ref int OutSize, TElCPParameters Params = null,
		TSBProgressFunc ProgressFunc = null, object ProgressData = null)
	    {
		EncryptUpdateInt(Context, InBuffer, InStartIndex, InSize,
                    ref OutBuffer, (int)(OutStartIndex), ref OutSize, Params, ProgressFunc, ProgressData);
	    }

	    /// <summary>
	    /// Thin public wrapper around DecryptUpdateInt.
	    /// </summary>
	    [SecuritySafeCritical]
	    override public void DecryptUpdate(TElCustomCryptoContext Context, byte[] InBuffer, int InStartIndex,
		int InSize, ref byte[] OutBuffer, int OutStartIndex, ref int OutSize, TElCPParameters Params = null,
		TSBProgressFunc ProgressFunc = null, object ProgressData = null)
	    {
		DecryptUpdateInt(Context, InBuffer, InStartIndex, InSize,
                    ref OutBuffer, (int)(OutStartIndex), ref OutSize, Params, ProgressFunc, ProgressData);
	    }

	    /// <summary>
	    /// Only public-key contexts are handled; any other smart-card context is ignored without
	    /// touching OutSize.
	    /// </summary>
	    [SecuritySafeCritical]
	    override public void SignUpdate(TElCustomCryptoContext Context, byte[] InBuffer, int InStartIndex, int InSize,
		ref byte[] OutBuffer, int OutStartIndex, ref int OutSize, TElCPParameters Params = null,
		TSBProgressFunc ProgressFunc = null, object ProgressData = null)
	    {
		if (!(Context is TElSmartCardCryptoContext))
		    throw new EElSmartCardCryptoProviderError(88074, "Invalid context");
		if ((Context as TElSmartCardCryptoContext).FContextType == TSBSmartCardCryptoContextType.scctPKICrypto)
		{
		    // A null OutBuffer is the size probe and gets 1; the input is not consumed on that
		    // call.
		    if (OutBuffer != null)
		    {
		        TElSmartCardCryptoContext _Context = Context as TElSmartCardCryptoContext;

		        // When the caller supplies the hash itself, its bytes are appended to FSpool and
		        // later signed as given.
		        if (_Context.FInputIsHash)
		        {
			    int Idx;

			    Idx = ((System.Array)_Context.FSpool)!=null?((System.Array)_Context.FSpool).Length:0;

		    	    SBUtils.__Global.SetLength(ref _Context.FSpool, ( (Idx) + ( InSize )));
		    	    SBUtils.__Global.SBMove(InBuffer, InStartIndex, _Context.FSpool, Idx, InSize);
		    	    OutSize = (int)0;
		        }
		        else
		        {
		    	    // A context with a special mechanism (not -1) streams the data to
		    	    // InternalSignUpdate; otherwise the data goes into the context's own hash
		    	    // context, whose digest SignFinal signs.
		    	    if (_Context.FSpecSignMechanism != -1)
				InternalSignUpdate(_Context, InBuffer, InStartIndex, InSize, ref OutBuffer, OutStartIndex, ref OutSize, 
				    Params, ProgressFunc, ProgressData);
		    	    else
			        _Context.FHashContext.CryptoProvider.HashUpdate(_Context.FHashContext, InBuffer, InStartIndex, InSize, Params);
		    	    // Signing output appears only in SignFinal, so updates report zero bytes.
		    	    OutSize = (int)0;
		        }
		    }
		    else
		        OutSize = (int)1;
		}
	    }

	    /// <summary>
	    /// Mirrors SignUpdate without the special-mechanism branch: a pre-hashed input is spooled,
	    /// and anything else goes into the hash context.
	    /// </summary>
	    [SecuritySafeCritical]
	    override public void VerifyUpdate(TElCustomCryptoContext Context, byte[] InBuffer, int InStartIndex, int InSize,
		ref byte[] OutBuffer, int OutStartIndex, ref int OutSize, TElCPParameters Params = null,
		TSBProgressFunc ProgressFunc = null, object ProgressData = null)
	    {
		if (!(Context is TElSmartCardCryptoContext))
		    throw new EElSmartCardCryptoProviderError(88074, "Invalid context");
		if ((Context as TElSmartCardCryptoContext).FContextType == TSBSmartCardCryptoContextType.scctPKICrypto)
		{
		    if (OutBuffer != null)
		    {
		        TElSmartCardCryptoContext _Context = Context as TElSmartCardCryptoContext;

		        if (_Context.FInputIsHash)
		        {
			    int Idx;

			    Idx = ((System.Array)_Context.FSpool)!=null?((System.Array)_Context.FSpool).Length:0;

		    	    SBUtils.__Global.SetLength(ref _Context.FSpool, ( (Idx) + ( InSize )));
		    	    SBUtils.__Global.SBMove(InBuffer, InStartIndex, _Context.FSpool, Idx, InSize);
		    	    OutSize = (int)0;
		        }
		        else
		        {
		    	    _Context.FHashContext.CryptoProvider.HashUpdate(_Context.FHashContext, InBuffer, InStartIndex, InSize, Params);
		    	    OutSize = (int)0;
		        }
		    }
		    else
		        OutSize = (int)1;
		}
	    }

	    /// <summary>
	    /// Thin public wrapper around EncryptFinalInt.
	    /// </summary>
	    [SecuritySafeCritical]
	    override public void EncryptFinal(TElCustomCryptoContext Context, ref byte[] Buffer, int StartIndex,
		ref int Size, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, object ProgressData = null)
	    {
		EncryptFinalInt(Context, ref Buffer, StartIndex, ref Size, Params, ProgressFunc, ProgressData);
	    }

	    /// <summary>
	    /// Thin public wrapper around DecryptFinalInt.
	    /// </summary>
	    [SecuritySafeCritical]
	    override public void DecryptFinal(TElCustomCryptoContext Context, ref byte[] Buffer, int StartIndex,
		ref int Size, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, object ProgressData = null)
	    {
		DecryptFinalInt(Context, ref Buffer, StartIndex, ref Size, Params, ProgressFunc, ProgressData);
	    }

	    /// <summary>
	    /// Signs a public-key context's data in two passes: a null Buffer returns the signature
	    /// length (at least 1), and a buffer of at least that Size receives the signature. Contexts
	    /// that are not public-key are ignored.
	    /// </summary>
	    [SecuritySafeCritical]
	    override public void SignFinal(TElCustomCryptoContext Context, ref byte[] Buffer, int StartIndex,
		ref int Size, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, object ProgressData = null)
	    {
		byte[] TmpBuf = null;

		if (!(Context is TElSmartCardCryptoContext))
		    throw new EElSmartCardCryptoProviderError(88074, "Invalid context");
		if ((Context as TElSmartCardCryptoContext).FContextType == TSBSmartCardCryptoContextType.scctPKICrypto)
		{
		    TElSmartCardCryptoContext _Context = Context as TElSmartCardCryptoContext;

		    // FSignSource is computed only once. The first pass releases the hash context, so the
		    // second pass depends on this cached value to sign the same bytes.
		    if (((System.Array)_Context.FSignSource)==null||((System.Array)_Context.FSignSource).Length == 0)
		    {
		        // Pre-hashed input is signed exactly as it was spooled.
		        if (_Context.FInputIsHash)
		            _Context.FSignSource = SBUtils.__Global.CloneArray(_Context.FSpool);
		        else
		        {
		            if (_Context.FHashContext != null)
			    {
				// Finishes the digest and releases the hash context, which is why this branch can
				// only run once per context.
				TmpBuf = SBUtils.__Global.CloneArray(_Context.FHashContext.CryptoProvider.HashFinal(
			    	    _Context.FHashContext));
				if (_Context.FHashContext.CryptoProvider != null)
			    	    _Context.FHashContext.CryptoProvider.ReleaseCryptoContext(ref _Context.FHashContext);
			    }
		            else
			        TmpBuf = SBUtils.__Global.EmptyArray();
		            _Context.FSignSource = SBUtils.__Global.CloneArray(TmpBuf);
		        }
		        // Wraps the digest in a DigestInfo via AddAlgorithmPrefix when the context asks
		        // for it and its algorithm is not 29698, 29701 or 29702.
		        if (_Context.FUseAlgorithmPrefix &&
		            _Context.Algorithm != 29698
		            && _Context.Algorithm != 29701
		            && _Context.Algorithm != 29702)
		            _Context.FSignSource = AddAlgorithmPrefix(_Context.GetUsedHashFunctionOID(), _Context.FSignSource);
		    }
		    // Probe call into a scratch array, used only to learn the signature length.
		    int TmpLen = 0;
		    SignPKI(_Context, _Context.FSignSource, 0, ((System.Array)_Context.FSignSource)!=null?((System.Array)_Context.FSignSource).Length:0, ref TmpBuf, 0, ref TmpLen);
		    if (Buffer == null)
		    {
		        Size = (int)(TmpLen);
		        // A length of 0 is reported as 1, as in the other size probes.
		        if (Size == 0) Size = 1;
		    }
		    else
		    {
		        // A buffer smaller than the probed length raises 88080 before the card is asked to
		        // sign again.
		        if (Size < TmpLen)
		            throw new EElSmartCardCryptoProviderError(88080, "Buffer too small");
		        bool Result = SignPKI(_Context, _Context.FSignSource, 0, ((System.Array)_Context.FSignSource)!=null?((System.Array)_Context.FSignSource).Length:0,
		    	    ref Buffer, StartIndex, ref Size);

		        // A false result from the subclass turns into error 88094 instead of a silent
		        // empty signature.
		        if (!Result)
		            throw new EElSmartCardCryptoProviderError(88094, "Signing failed");
		    }
		}
	    }

	    /// <summary>
	    /// Thin public wrapper around VerifyFinalInt.
	    /// </summary>
	    [SecuritySafeCritical]
	    override public int VerifyFinal(TElCustomCryptoContext Context, ref byte[] Buffer, int StartIndex, ref int Size,
		TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, object ProgressData = null)
	    {
		return VerifyFinalInt(Context, ref Buffer, StartIndex, ref Size, Params, ProgressFunc, ProgressData);
	    }

	    /// <summary>
	    /// Integer hash init entry point; the OID overload also comes back through here.
	    /// </summary>
	    [SecuritySafeCritical]
	    override public TElCustomCryptoContext HashInit(int Algorithm, TElCustomCryptoKey Key,
		TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, object ProgressData = null)
	    {
		return HashInitInt(Algorithm, Key, Params, ProgressFunc, ProgressData);
	    }

	    /// <summary>
	    /// Thin public wrapper around the OID-based HashInitInt.
	    /// </summary>
	    [SecuritySafeCritical]
	    override public TElCustomCryptoContext HashInit(byte[] AlgOID, byte[] AlgParams,
		TElCustomCryptoKey Key, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null,
		object ProgressData = null)
	    {
		return HashInitInt(AlgOID, AlgParams, Key, Params, ProgressFunc, ProgressData);
	    }

	    /// <summary>
	    /// Thin public wrapper around HashUpdateInt.
	    /// </summary>
	    [SecuritySafeCritical]
	    override public void HashUpdate(TElCustomCryptoContext Context, byte[] Buffer, int StartIndex, int Size,
		TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, object ProgressData = null)
	    {
		HashUpdateInt(Context, Buffer, StartIndex, Size, Params, ProgressFunc, ProgressData);
	    }

	    /// <summary>
	    /// Thin public wrapper; the cast runs before HashFinalInt's own type check.
	    /// </summary>
	    [SecuritySafeCritical]
	    override public byte[] HashFinal(TElCustomCryptoContext Context, TElCPParameters Params = null,
		TSBProgressFunc ProgressFunc = null, object ProgressData = null)
	    {
		return HashFinalInt((TElSmartCardCryptoContext)(Context), Params, ProgressFunc, ProgressData);
	    }

	    /// <summary>
	    /// Releases only smart-card contexts that belong to this provider instance. It untracks the
	    /// context, frees it and nulls the caller's variable.
	    /// </summary>
	    [SecuritySafeCritical]
	    override public void ReleaseCryptoContext(ref TElCustomCryptoContext Context)
	    {
		// Rejects contexts from other providers too, so a context can't be freed through the wrong
		// owner.
		if (!(Context is TElSmartCardCryptoContext) || Context.CryptoProvider != this)
		    throw new EElSmartCardCryptoProviderError(88074, "Invalid context");
		int IdxOf;

		FLock.WaitToWrite();
		try
		{
		    // Contexts never recorded, for example with StoreKeys off, are not in the list and are
		    // skipped.
		    IdxOf = FContexts.IndexOf(Context);
		    if (IdxOf >= 0)
		        FContexts.RemoveAt(IdxOf);
		}
		finally
		{
		    FLock.Done();
		}
		{
		    object TempObj = Context;
		    SBUtils.__Global.FreeAndNil(ref TempObj);
		    Context = (TElCustomCryptoContext)(TempObj);
		}
	    }

	    /// <summary>
	    /// Creating containers is not possible; this always throws 88066.
	    /// </summary>
	    [SecuritySafeCritical]
	    override public TElCustomCryptoKeyContainer CreateKeyContainer(bool Persistent, string ID,
		TSBKeyContainerAccessMode AccessMode, TElCPParameters Params = null)
	    {
		throw new EElSmartCardCryptoProviderError(88066, "Feature not available");
	    }

	    /// <summary>
	    /// Only the single unnamed container can be opened: a null or empty ID, with the default or
	    /// instant access mode. The new container is opened before the lock is taken and then
	    /// replaces the FContainer reference.
	    /// </summary>
	    [SecuritySafeCritical]
	    override public TElCustomCryptoKeyContainer OpenKeyContainer(string ID,
		TSBKeyContainerAccessMode AccessMode, bool ReadOnly, TElCPParameters Params = null)
	    {
		TElCustomCryptoKeyContainer Result;

		// Any non-empty ID throws 88114, matching ListKeyContainers, which reports only an empty
		// ID.
		if (ID != null && ID.Length != 0)
		    throw new EElSmartCardCryptoProviderError(88114, "Key container not found");
		// Access modes other than default and instant throw 88115 before anything is created.
		switch (AccessMode)
		{
		    case TSBKeyContainerAccessMode.kcamDefault:
		    case TSBKeyContainerAccessMode.kcamInstant: break;
		    default: throw new EElSmartCardCryptoProviderError(88115, "Unsupported key container access mode");
		}
		Result = InternalCreateKeyContainer(this);
		(Result as TElSmartCardCryptoKeyContainer).Open(ID, AccessMode, ReadOnly, Params);
		FLock.WaitToWrite();
		try
		{
		    FContainer = Result as TElSmartCardCryptoKeyContainer;
		}
		finally
		{
		    FLock.Done();
		}
		return Result;
	    }

	    /// <summary>
	    /// Closes and frees the container only if it is the one held in FContainer; any other
	    /// container passed in is left untouched and the call does nothing.
	    /// </summary>
	    [SecuritySafeCritical]
	    override public void ReleaseKeyContainer(ref TElCustomCryptoKeyContainer KeyContainer)
	    {
		if (KeyContainer == FContainer)
		{
		    FLock.WaitToWrite();
		    try
		    {
		        (KeyContainer as TElSmartCardCryptoKeyContainer).Close(null);
		        {
		            object TempObj = KeyContainer;
		            SBUtils.__Global.FreeAndNil(ref TempObj);
		            KeyContainer = (TElCustomCryptoKeyContainer)(TempObj);
		        }
		        // Clears the field under the same lock, so FContainer never points at a freed
		        // container.
		        FContainer = null;
		    }
		    finally
		    {
		        FLock.Done();
		    }
		}
	    }

	    /// <summary>
	    /// Deleting containers is not possible; this always throws 88066.
	    /// </summary>
	    [SecuritySafeCritical]
	    override public void DeleteKeyContainer(ref TElCustomCryptoKeyContainer KeyContainer)
	    {
		throw new EElSmartCardCryptoProviderError(88066, "Feature not available");
	    }

	    /// <summary>
	    /// Always reports one container and adds an empty ID when a list is given; the empty ID is
	    /// the only one OpenKeyContainer accepts.
	    /// </summary>
	    override public int ListKeyContainers(TElStringList IDList, TElCPParameters Params = null)
	    {
		int Result;
		
		Result = 1;
		if (IDList != null)
		    IDList.Add("");
		return Result;
	    }

	    /// <summary>
	    /// Paged form of the same single-entry list: only StartIndex 0 with MaxCount above 0
	    /// returns 1 and the empty ID. Any other page returns 0 and adds nothing.
	    /// </summary>
	    override public int ListKeyContainers(TElStringList IDList, int StartIndex,
		int MaxCount, TElCPParameters Params = null)
	    {
		int Result;
		
		if (StartIndex == 0 && MaxCount > 0)
		{
		    Result = 1;
		    if (IDList != null)
		        IDList.Add("");
		}
		else
		    Result = 0;
		return Result;
	    }

	    /// <summary>
	    /// Returns the shared metaclass instance.
	    /// </summary>
	    override public TElCustomCryptoProvider.MetaClass GetMetaClass()
	    {
		return MetaClass.fInstance;
	    }

	    /// <summary>
	    /// Plain read-write access to FIsObsolete with no side effects.
	    /// </summary>
	    public bool IsObsolete
	    {
		get
		{
		    return FIsObsolete;
		}
		set
		{
		    FIsObsolete = value;
		}
	    }

	    /// <summary>
	    /// Handlers are added with Delegate.Combine and removed with Delegate.Remove on
	    /// FOnAttributesPrepared.
	    /// </summary>
	    public event TSBSmartCardCryptoProviderAttributesPreparedEvent OnAttributesPrepared
	    {
		add { FOnAttributesPrepared = (TSBSmartCardCryptoProviderAttributesPreparedEvent)Delegate.Combine(FOnAttributesPrepared, value); }
		remove { FOnAttributesPrepared = (TSBSmartCardCryptoProviderAttributesPreparedEvent)Delegate.Remove(FOnAttributesPrepared, value); }
	    }

	    /// <summary>
	    /// Read-only view of FReaderName.
	    /// </summary>
	    public string ReaderName
	    {
		get { return FReaderName; }
	    }

	    /// <summary>
	    /// Read-only view of FCardHandle.
	    /// </summary>
	    public IntPtr CardHandle
	    {
		get { return FCardHandle; }
	    }
	}

	#endregion
}
