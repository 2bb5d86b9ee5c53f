/*
 * Holds a public-key object whose key lives in a crypto provider (FCryptoKey). The stream
 * Load/Save methods hand bytes to buffer overloads, which throw "Unsupported operation" here and
 * must be overridden. Handles and PINs are kept as key properties on FCryptoKey. Key generation
 * runs either in the caller (Generate) or on a worker thread (BeginGenerate, then EndGenerate or
 * CancelAsyncOperation). The async flags are shared between the caller and OnThreadTerminate.
 * FBusy stays set until EndGenerate or CancelAsyncOperation runs; while it is set, Generate does
 * nothing and PrepareForEncryption and PrepareForSigning throw.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using SBCryptoProv;
using SBConstants;
using SBUtils;
using SBThreading;

using TypeName = System.String;

namespace SBPublicKeyCrypto
{
[SBTypes.PopulateAsyncMethods(true)]
[ComVisible(true)]
public partial class TElPublicKeyMaterial : SBCustomCrypto.TElKeyMaterial
{
    /// <summary>
    /// Set by BeginGenerate and cleared only by EndGenerate or CancelAsyncOperation, not by the
    /// thread finishing. While set, Generate returns at once, SetOnAsyncOperationFinished ignores
    /// changes and the Prepare methods throw.
    /// </summary>
    protected internal bool FBusy;
    /// <summary>
    /// Assigned only by the two-argument constructor; it stays null there when a provider is given
    /// without a manager. Destroy clears it.
    /// </summary>
    protected internal TElCustomCryptoProviderManager FProviderManager;
    /// <summary>
    /// Starts as ksfRaw and is only read and written through StoreFormat in this class.
    /// </summary>
    protected internal TSBKeyStoreFormat FStoreFormat;
    /// <summary>
    /// Polled by EndGenerate and CancelAsyncOperation; OnThreadTerminate sets it after copying the
    /// result, and BeginGenerate resets it.
    /// </summary>
    protected internal bool FAsyncOperationFinished;
    protected internal bool FAsyncOperationSucceeded;
    /// <summary>
    /// Holds the worker's error text, but EndGenerate throws a generic message. BeginGenerate does
    /// not reset it, so it keeps the last text until the next thread ends.
    /// </summary>
    protected internal string FAsyncOperationError;
    /// <summary>
    /// Called by OnThreadTerminate with the success flag. The event accessors combine into it,
    /// while SetOnAsyncOperationFinished replaces it outright.
    /// </summary>
    protected internal TSBAsyncOperationFinishedEvent FOnAsyncOperationFinished;
    /// <summary>
    /// Typed as TElThread, but BeginGenerate always stores a TElPublicKeyMaterialWorkingThread,
    /// which OnThreadTerminate casts back before setting it to null.
    /// </summary>
    protected internal SBThreading.TElThread FWorkingThread;

    /// <summary>
    /// Forwards to the shared MetaClass instance; a null Prov means the default provider of the
    /// global default manager.
    /// </summary>
    public static int GetMaxPublicKeySize(SBCryptoProv.TElCustomCryptoProvider Prov)
    {
        return MetaClass.Instance.GetMaxPublicKeySize(Prov);
    }


    public class MetaClass
    {
        /// <summary>
        /// Created once by the static constructor and returned by Instance.
        /// </summary>
        internal static readonly TElPublicKeyMaterial.MetaClass fInstance;
        public MetaClass() { }

        public static TElPublicKeyMaterial.MetaClass Instance
        {
            get { return fInstance; }
        }

        public virtual System.Type ActualType { get { return typeof(TElPublicKeyMaterial); } }
        public virtual Object@new(TElCustomCryptoProvider Prov)
        {
            return new TElPublicKeyMaterial(Prov);
        }


        public virtual Object@new(TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider Prov)
        {
            return new TElPublicKeyMaterial(Manager, Prov);
        }


        public virtual Object@new()
        {
            return new TElPublicKeyMaterial();
        }

        /// <summary>
        /// The result is the provider's Options.MaxPublicKeySize; a null Prov is swapped for the
        /// default provider before it is read.
        /// </summary>
        public virtual int GetMaxPublicKeySize(TElCustomCryptoProvider Prov)
        {
            if (Prov == null)
                Prov = SBCryptoProvManager.__Global.DefaultCryptoProviderManager().DefaultCryptoProvider;

            return Prov.Options.MaxPublicKeySize;
        }
        static MetaClass()
        {
            fInstance = new MetaClass();
        }
    }

    /// <summary>
    /// Skips tab (9), CR (13), LF (10) and space (32) bytes inside [Start, Start+Size), then
    /// compares the bytes there with FiveDashesByteArray. The bound check is strict: two spaces and
    /// then the marker of length L, in a buffer of 2+L bytes, gives 2+L &lt; 2+L, which is false,
    /// so at least one byte must follow the marker.
    /// </summary>
    protected internal bool IsPEM(byte [] Buffer, int Start, int Size)
    {
        int Index;

        Index = Start;
        while (Index < Start + Size && (Buffer[Index] == 9 || Buffer[Index] == 13 || Buffer[Index] == 10 || Buffer[Index] == 32))
        {
            Index += 1;
        }

        return (Index + SBUtils.__Global.ConstLength(SBConstants.__Global.FiveDashesByteArray) < Start + Size) && SBUtils.__Global.CompareMem(SBConstants.__Global.FiveDashesByteArray, 0, Buffer, Index, SBUtils.__Global.ConstLength(SBConstants.__Global.FiveDashesByteArray));
    }


    /// <summary>
    /// Generate calls this synchronously; subclasses override it, because this version only throws.
    /// </summary>
    protected internal virtual void InternalGenerate(int Bits)
    {
        throw new EElPublicKeyCryptoError("Unsupported operation");
    }


    /// <summary>
    /// Runs when the worker thread ends. The result is copied from the thread before FWorkingThread
    /// is cleared. FAsyncOperationFinished is set before the handler runs, so a handler may call
    /// EndGenerate to complete the operation.
    /// </summary>
    protected internal void OnThreadTerminate(Object Sender)
    {
        FAsyncOperationSucceeded = ((TElPublicKeyMaterialWorkingThread)FWorkingThread).Success;
        FAsyncOperationError = ((TElPublicKeyMaterialWorkingThread)FWorkingThread).ErrorMessage;
        FWorkingThread = null;
        FAsyncOperationFinished = true;
        // Runs after FAsyncOperationFinished is set, so any thread still polling in EndGenerate
        // may already have gone on.
        if (FOnAsyncOperationFinished != null)
            FOnAsyncOperationFinished(this, FAsyncOperationSucceeded);
    }


    /// <summary>
    /// Each handle and PIN accessor turns a property buffer on FCryptoKey to or from a value, so a
    /// key must be assigned or loaded first. An absent property is read through the EmptyArray
    /// default.
    /// </summary>
    protected internal IntPtr GetCertHandle()
    {
        return SBCryptoProvUtils.__Global.GetPointerFromBuffer(FCryptoKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_WIN32_CERTCONTEXT, SBUtils.__Global.EmptyArray()));
    }


    protected internal void SetCertHandle(IntPtr Value)
    {
        FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_WIN32_CERTCONTEXT, SBCryptoProvUtils.__Global.GetBufferFromPointer(Value));
    }


    /// <summary>
    /// The PINs are stored as UTF-8 bytes and decoded back to a string on read.
    /// </summary>
    protected internal String GetKeyExchangePIN()
    {
        return SBStrUtils.__Global.UTF8ToStr(FCryptoKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_WIN32_KEYEXCHANGEPIN, SBUtils.__Global.EmptyArray()));
    }


    protected internal void SetKeyExchangePIN(String Value)
    {
        FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_WIN32_KEYEXCHANGEPIN, SBStrUtils.__Global.StrToUTF8(Value));
    }


    protected internal String GetSignaturePIN()
    {
        return SBStrUtils.__Global.UTF8ToStr(FCryptoKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_WIN32_SIGNATUREPIN, SBUtils.__Global.EmptyArray()));
    }


    protected internal void SetSignaturePIN(String Value)
    {
        FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_WIN32_SIGNATUREPIN, SBStrUtils.__Global.StrToUTF8(Value));
    }


    /// <summary>
    /// The PKCS#11 handles are stored as 64-bit buffers, read from offset 0 and cut to uint on the
    /// way out.
    /// </summary>
    protected internal uint GetKeyHandle()
    {
        return (uint)SBCryptoProvUtils.__Global.GetInt64PropFromBuffer(FCryptoKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_PKCS11_KEY_HANDLE, SBUtils.__Global.EmptyArray()), 0);
    }


    protected internal void SetKeyHandle(uint Value)
    {
        FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_PKCS11_KEY_HANDLE, SBCryptoProvUtils.__Global.GetBufferFromInt64(Value));
    }


    protected internal uint GetPublicKeyHandle()
    {
        return (uint)(SBCryptoProvUtils.__Global.GetInt64PropFromBuffer(FCryptoKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_PKCS11_PUBKEY_HANDLE, SBUtils.__Global.EmptyArray()), 0));
    }


    protected internal void SetPublicKeyHandle(uint Value)
    {
        FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_PKCS11_PUBKEY_HANDLE, SBCryptoProvUtils.__Global.GetBufferFromInt64(Value));
    }


    protected internal uint GetSessionHandle()
    {
        return (uint)(SBCryptoProvUtils.__Global.GetInt64PropFromBuffer(FCryptoKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_PKCS11_SESSION_HANDLE, SBUtils.__Global.EmptyArray()), 0));
    }


    protected internal void SetSessionHandle(uint Value)
    {
        FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_PKCS11_SESSION_HANDLE, SBCryptoProvUtils.__Global.GetBufferFromInt64(Value));
    }


    /// <summary>
    /// Reads back the handle SetCNGKeyHandle stored as a 64-bit property; absent, it is zero.
    /// </summary>
    protected internal IntPtr GetCNGKeyHandle()
    {
        return new IntPtr(SBCryptoProvUtils.__Global.GetInt64PropFromBuffer(FCryptoKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_WIN32_CNG_KEY_HANDLE, SBUtils.__Global.EmptyArray()), 0));
    }


    protected internal IntPtr GetCNGProvHandle()
    {
        return new IntPtr(SBCryptoProvUtils.__Global.GetInt64PropFromBuffer(FCryptoKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_WIN32_CNG_PROV_HANDLE, SBUtils.__Global.EmptyArray()), 0));
    }


    /// <summary>
    /// The pointer is narrowed to int and then to uint before widening to 64 bits. An int value of
    /// -1 is stored as 4294967295, and GetCNGKeyHandle reads it back as that positive value.
    /// </summary>
    protected internal void SetCNGKeyHandle(IntPtr Value)
    {
        FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_WIN32_CNG_KEY_HANDLE, SBCryptoProvUtils.__Global.GetBufferFromInt64(((uint)(int)(Value))));
    }


    protected internal void SetCNGProvHandle(IntPtr Value)
    {
        FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_WIN32_CNG_PROV_HANDLE, SBCryptoProvUtils.__Global.GetBufferFromInt64(((uint)(int)(Value))));
    }


    /// <summary>
    /// Subclasses report validity; this version always says false.
    /// </summary>
    protected override bool GetValid()
    {
        return false;
    }


    /// <summary>
    /// With no key assigned, both flags and Exportable report false instead of touching FCryptoKey.
    /// </summary>
    protected internal bool GetIsPublicKey()
    {
        return FCryptoKey != null ? FCryptoKey.IsPublic : false;
    }


    protected internal bool GetIsSecretKey()
    {
        return FCryptoKey != null ? FCryptoKey.IsSecret : false;
    }


    protected override bool GetExportable()
    {
        return FCryptoKey != null ? FCryptoKey.IsExportable : false;
    }


    /// <summary>
    /// While an operation is pending, the new handler is dropped without an error.
    /// </summary>
    protected internal void SetOnAsyncOperationFinished(TSBAsyncOperationFinishedEvent Value)
    {
        if (FBusy)
            return;

        FOnAsyncOperationFinished = Value;
    }


    /// <summary>
    /// Beyond the worker-thread flag, this asks the key itself, which covers key-level preparation.
    /// It reads FCryptoKey whenever the flag is false.
    /// </summary>
    protected internal virtual bool GetAsyncOperationFinished()
    {
        bool Result;

        Result = FAsyncOperationFinished;

        if (!Result)
            Result = FCryptoKey.AsyncOperationFinished();

        return Result;
    }


    /// <summary>
    /// Uses the default provider of the global default manager.
    /// </summary>
    public TElPublicKeyMaterial() : this((SBCryptoProv.TElCustomCryptoProvider)null)
    {
    }

    /// <summary>
    /// FProviderManager keeps its default (null) here; only the provider is resolved.
    /// </summary>
    public TElPublicKeyMaterial(TElCustomCryptoProvider Prov) : base()
    {
        if (Prov == null)
            Prov = SBCryptoProvManager.__Global.DefaultCryptoProviderManager().DefaultCryptoProvider;

        FProvider = Prov;
        FCryptoKey = null;

        FBusy = false;
        FAsyncOperationFinished = false;
        FAsyncOperationSucceeded = false;
        FOnAsyncOperationFinished = null;
        FAsyncOperationError = "";
        FWorkingThread = null;

        FStoreFormat = TSBKeyStoreFormat.ksfRaw;
    }


    /// <summary>
    /// Manager is consulted only when Prov is null. A given Prov is used as is, with Manager stored
    /// even if it does not own that provider.
    /// </summary>
    public TElPublicKeyMaterial(TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider Prov) : base()
    {
        if (Prov == null)
        {
            if (Manager == null)
                Manager = SBCryptoProvManager.__Global.DefaultCryptoProviderManager();

            Prov = Manager.DefaultCryptoProvider;
        }

        FProvider = Prov;
        FProviderManager = Manager;
        FCryptoKey = null;

        FBusy = false;
        FAsyncOperationFinished = false;
        FAsyncOperationSucceeded = false;
        FOnAsyncOperationFinished = null;
        FAsyncOperationError = "";
        FWorkingThread = null;

        FStoreFormat = TSBKeyStoreFormat.ksfRaw;
    }


    /// <summary>
    /// The key is released through FProvider before FProvider is cleared, since the release needs
    /// it. A running worker thread is only dereferenced, not stopped.
    /// </summary>
    public override void Destroy()
    {
        if (FCryptoKey != null)
            FProvider.ReleaseKey(ref FCryptoKey);

        FProvider = null;
        FProviderManager = null;
        FWorkingThread = null;

        base.Destroy();
    }


    /// <summary>
    /// The old key is released through the old provider. Then Key is cloned by its own provider,
    /// which becomes FProvider, so the caller keeps ownership of Key. A null Key fails only after
    /// the old key is already gone.
    /// </summary>
    public override void AssignCryptoKey(SBCryptoProv.TElCustomCryptoKey Key)
    {
        if (FProvider != null && FCryptoKey != null)
            FProvider.ReleaseKey(ref FCryptoKey);

        FCryptoKey = Key.CryptoProvider.CloneKey(Key);
        FProvider = Key.CryptoProvider;
    }


    /// <summary>
    /// Unlike BeginGenerate, this returns silently when busy instead of throwing.
    /// </summary>
    public override void Generate(int Bits)
    {
        if (FBusy)
            return;

        InternalGenerate(Bits);
    }


    public virtual void LoadPublic(byte[] Buffer, int Index, int Size)
    {
        throw new EElPublicKeyCryptoError("Unsupported operation");
    }


    /// <summary>
    /// Count 0 means the rest of the stream: Length 100 at Position 40 reads up to 60 bytes, so the
    /// stream must support Length. A single Read call is made, and only the bytes it actually
    /// returned are parsed.
    /// </summary>
    public void LoadPublic(System.IO.Stream Stream, int Count = 0)
    {
        byte[] Buffer = null;
        try
        {
            if (Count == 0)
                Count = (int)(Stream.Length - Stream.Position);

            SBUtils.__Global.SetLength(ref Buffer, Count);
            Count = Stream.Read(Buffer, 0, Count);
            LoadPublic(Buffer, 0, Count);
        }
        finally
        {
            SBUtils.__Global.ReleaseArray(ref Buffer);
        }
    }


    public virtual void LoadSecret(byte[] Buffer, int Index, int Size)
    {
        throw new EElPublicKeyCryptoError("Unsupported operation");
    }


    /// <summary>
    /// Same flow as LoadPublic, but the buffer is released with the extra true argument.
    /// </summary>
    public void LoadSecret(System.IO.Stream Stream, int Count = 0)
    {
        byte[] Buffer = null;
        try
        {
            if (Count == 0)
                Count = (int)(Stream.Length - Stream.Position);

            SBUtils.__Global.SetLength(ref Buffer, Count);
            Count = Stream.Read(Buffer, 0, Count);
            LoadSecret(Buffer, 0, Count);
        }
        finally
        {
            SBUtils.__Global.ReleaseArray(ref Buffer, true);
        }
    }


    public virtual void SavePublic(ref byte[] Buffer, int Index, ref int Size)
    {
        throw new EElPublicKeyCryptoError("Unsupported operation");
    }


    /// <summary>
    /// Two passes: with a null buffer and Size 0 the override reports the size it needs, then the
    /// buffer is allocated and filled, and exactly Size bytes are written.
    /// </summary>
    public virtual void SavePublic(System.IO.Stream Stream)
    {
        byte[] Buffer = null;
        int Size = 0;

        SavePublic(ref Buffer, 0, ref Size);
        SBUtils.__Global.SetLength(ref Buffer, Size);
        SavePublic(ref Buffer, 0, ref Size);
        Stream.Write(Buffer, 0, Size);
        SBUtils.__Global.ReleaseArray(ref Buffer);
    }


    public virtual void SaveSecret(ref byte[] Buffer, int Index, ref int Size)
    {
        throw new EElPublicKeyCryptoError("Unsupported operation");
    }


    /// <summary>
    /// Same two-pass sizing as SavePublic, with the buffer released with the extra true argument.
    /// </summary>
    public virtual void SaveSecret(System.IO.Stream Stream)
    {
        byte[] Buffer = null;
        int Size = 0;

        SaveSecret(ref Buffer, 0, ref Size);
        SBUtils.__Global.SetLength(ref Buffer, Size);
        SaveSecret(ref Buffer, 0, ref Size);
        Stream.Write(Buffer, 0, Size);
        SBUtils.__Global.ReleaseArray(ref Buffer, true);
    }


    public virtual void LoadParameters(SBAlgorithmIdentifier.TElAlgorithmIdentifier AlgorithmIdentifier)
    {
        throw new EElPublicKeyCryptoError("Unsupported operation");
    }


    public virtual void SaveParameters(SBAlgorithmIdentifier.TElAlgorithmIdentifier AlgorithmIdentifier)
    {
        throw new EElPublicKeyCryptoError("Unsupported operation");
    }


    /// <summary>
    /// A key with a secret part is written in secret form; otherwise only the public part is
    /// written.
    /// </summary>
    public override void Save(System.IO.Stream Stream)
    {
        if (this.SecretKey)
            SaveSecret(Stream);
        else
            SavePublic(Stream);
    }


    /// <summary>
    /// Tries the secret form first. If it fails and DefaultExceptionHandler does not ask for a
    /// rethrow, the stream is rewound to the saved position and read again as public. The position
    /// is cut to int, so streams past int range cannot be rewound correctly.
    /// </summary>
    public override void Load(System.IO.Stream Stream, int Count = 0)
    {
        int StreamPos;
        bool Success;

        StreamPos = (int)(Stream.Position);

        Success = true;
        try
        {
            this.LoadSecret(Stream, Count);
        }
        catch (System.Exception e)
        {
            if (SBUtils.__Global.DefaultExceptionHandler(e))
                throw;

            Success = false;
        }

        if (!Success)
        {
            Stream.Position = StreamPos;
            this.LoadPublic(Stream, Count);
        }
    }


    public virtual void LoadFromXML(TypeName Str)
    {
        throw new EElPublicKeyCryptoError("Unsupported operation");
    }


    public virtual TypeName SaveToXML(bool IncludePrivateKey = false)
    {
        throw new EElPublicKeyCryptoError("Unsupported operation");
    }


    public override SBCustomCrypto.TElKeyMaterial Clone()
    {
        throw new EElPublicKeyCryptoError("Unsupported operation");
    }


    public override bool Equals(SBCustomCrypto.TElKeyMaterial Source, bool PublicOnly)
    {
        throw new EElPublicKeyCryptoError("Unsupported operation");
    }


    public virtual bool Matches(SBCustomCrypto.TElKeyMaterial Source)
    {
        throw new EElPublicKeyCryptoError("Unsupported operation");
    }


    /// <summary>
    /// Empty hooks; Clear calls the public one and then the secret one.
    /// </summary>
    public virtual void ClearSecret()
    {
    }


    public virtual void ClearPublic()
    {
    }


    public void Clear()
    {
        ClearPublic();
        ClearSecret();
    }


    /// <summary>
    /// Throws if already busy. The flags are reset before the thread exists, so a stale "finished"
    /// from the last run cannot end EndGenerate early. FreeOnTerminate lets the thread free itself,
    /// and Resume starts it.
    /// </summary>
    public void BeginGenerate(int Bits)
    {
        if (FBusy)
            throw new EElPublicKeyCryptoError("Async operation pending");

        FAsyncOperationFinished = false;
        FAsyncOperationSucceeded = false;
        FBusy = true;
        FWorkingThread = new TElPublicKeyMaterialWorkingThread(this);
        ((TElPublicKeyMaterialWorkingThread)FWorkingThread).Bits = Bits;
        FWorkingThread.FreeOnTerminate = true;
        FWorkingThread.Resume();
    }


    /// <summary>
    /// Blocks, polling every 50 ms, until OnThreadTerminate sets the finished flag. FBusy is
    /// cleared before the failure check, so the object can be used again after the exception.
    /// </summary>
    public void EndGenerate()
    {
        if (!FBusy)
            throw new EElPublicKeyCryptoError("No async operation pending");

        while (!FAsyncOperationFinished)
        {
            SBThreading.__Global.Sleep(50);
        }
        FBusy = false;

        if (!FAsyncOperationSucceeded)
            throw new EElPublicKeyCryptoError("Async operation failed");
    }


    /// <summary>
    /// With a worker running, this asks it to terminate and waits for OnThreadTerminate. Otherwise
    /// it cancels the key's own preparation. FBusy is cleared on both paths.
    /// </summary>
    public void CancelAsyncOperation()
    {
        if (FBusy && FWorkingThread != null)
        {
            FWorkingThread.Terminate();
            while (!FAsyncOperationFinished)
            {
                SBThreading.__Global.Sleep(50);
            }
        }
        else
            FCryptoKey.CancelPreparation();
        FBusy = false;
    }


    /// <summary>
    /// Refused while generating, since the key may be replaced by the worker.
    /// </summary>
    public virtual void PrepareForEncryption(bool MultiUse = false)
    {
        if (FBusy)
            throw new EElPublicKeyCryptoError("Async operation pending");
        
        FCryptoKey.PrepareForEncryption(MultiUse);
    }


    public virtual void PrepareForSigning(bool MultiUse = false)
    {
        if (FBusy)
            throw new EElPublicKeyCryptoError("Async operation pending");

        FCryptoKey.PrepareForSigning(MultiUse);
    }

    public bool PublicKey { get { return GetIsPublicKey(); } }

    public bool SecretKey { get { return GetIsSecretKey(); } }
    public System.IntPtr CertHandle { get { return GetCertHandle(); } set { SetCertHandle(value); } }
    public String KeyExchangePIN { get { return GetKeyExchangePIN(); } set { SetKeyExchangePIN(value); } }
    public String SignaturePIN { get { return GetSignaturePIN(); } set { SetSignaturePIN(value); } }
    public uint KeyHandle { get { return GetKeyHandle(); } set { SetKeyHandle(value); } }
    public uint PublicKeyHandle { get { return GetPublicKeyHandle(); } set { SetPublicKeyHandle(value); } }
    public uint SessionHandle { get { return GetSessionHandle(); } set { SetSessionHandle(value); } }
    public System.IntPtr CNGKeyHandle { get { return GetCNGKeyHandle(); } set { SetCNGKeyHandle(value); } }
    public System.IntPtr CNGProvHandle { get { return GetCNGProvHandle(); } set { SetCNGProvHandle(value); } }

    public bool Busy { get { return FBusy; } }

    public TSBKeyStoreFormat StoreFormat { get { return FStoreFormat; } set { FStoreFormat = value; } }

    public bool AsyncOperationFinished { get { return GetAsyncOperationFinished(); } }
    /// <summary>
    /// Unlike SetOnAsyncOperationFinished, these accessors are not blocked while busy.
    /// </summary>
    public event TSBAsyncOperationFinishedEvent OnAsyncOperationFinished
	{
        add
        {
            FOnAsyncOperationFinished = (TSBAsyncOperationFinishedEvent)(Delegate.Combine(FOnAsyncOperationFinished, value));
        }
        remove
        {
            FOnAsyncOperationFinished = (TSBAsyncOperationFinishedEvent)(Delegate.Remove(FOnAsyncOperationFinished, value));
        }
	}
    /// <summary>
    /// Returns the shared base MetaClass instance.
    /// </summary>
    public virtual TElPublicKeyMaterial.MetaClass GetMetaClass()
    {
        return MetaClass.Instance;
    }
}
}
