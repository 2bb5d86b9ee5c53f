/*
 * Defines a GSS-API mechanism base class and a binding that forwards to native GSS functions
 * supplied as delegates. The base class keeps a list of mechanism OIDs and, at the same indexes,
 * the MD5 hashes of their encoded form, so a mechanism can be found by either. It also records the
 * last major and minor status and passes failures to an OnError handler. The concrete mechanism
 * copies managed byte arrays into unmanaged GSSBufferDesc blocks, calls the native delegate and
 * stores the returned status. It then frees the blocks and, on failure, turns the status codes
 * into text through display_status before raising OnError.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Runtime.InteropServices;
using SBUtils;
using SBConstants;
using SBTypes;
using SBMD;

namespace SBGSSAPI
{
    /// <summary>
    /// Error type for this unit; every constructor only passes its arguments to the matching
    /// ESecureBlackboxError constructor and adds no state.
    /// </summary>
    [ComVisible(true)]
	public class EElGSSError : ESecureBlackboxError
	{


        public EElGSSError(string AMessage)
            : base(AMessage)
        {
        }
        public EElGSSError(int AErrorCode, string AMessage)
            : base(AErrorCode, AMessage)
        {
        }
        public EElGSSError(int AErrorCode, int ASupplErrorCode, string AMessage)
            : base(AErrorCode, ASupplErrorCode, AMessage)
        {
        }
        public EElGSSError(int AErrorCode, string AMessage, System.Exception InnerException)
            : base(AErrorCode, AMessage, InnerException)
        {
        }
        public EElGSSError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage)
            : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
        {
        }
        public EElGSSError(int AErrorCode, string AMessageFormat, string Param1)
            : base(AErrorCode, AMessageFormat, Param1)
        {
        }
        public EElGSSError(int AErrorCode, string AMessageFormat, int Param1)
            : base(AErrorCode, AMessageFormat, Param1)
        {
        }
        public EElGSSError(int AErrorCode, string AMessageFormat, string Param1, int Param2)
            : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }
        public EElGSSError(int AErrorCode, string AMessageFormat, int Param1, string Param2)
            : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }
        public EElGSSError(int AErrorCode, string AMessageFormat, int Param1, int Param2)
            : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }
        public EElGSSError(int AErrorCode, string AMessageFormat, string Param1, string Param2)
            : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }
        public EElGSSError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3)
            : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
        {
        }
        public EElGSSError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3)
            : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
        {
        }
        public EElGSSError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4)
            : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
        {
        }
        public EElGSSError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1)
            : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
        {
        }
        public EElGSSError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1)
            : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
        {
        }
        public EElGSSError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2)
            : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }
        public EElGSSError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2)
            : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }
        public EElGSSError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2)
            : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }
    }

    [ComVisible(true)]
	public abstract class TElGSSBaseMechanism 
	{
        /// <summary>
        /// Flag bits tested against a context's ResponseFlags: 2 for mutual authentication and 32
        /// for integrity, so a value such as 34 reports both.
        /// </summary>
        protected const uint GSS_C_MUTUAL_FLAG = 2;
        protected const uint GSS_C_INTEG_FLAG = 32;

        /// <summary>
        /// Status of the most recent operation, read back through GetLastMajorStatus and
        /// GetLastMinorStatus; derived classes overwrite these fields as they call the native
        /// layer.
        /// </summary>
        protected internal uint FMajorStatus;
        protected internal uint FMinorStatus;
        /// <summary>
        /// Raw mechanism OIDs; FMechHashes holds, at the same index, the 16-byte MD5 of each OID's
        /// encoded form, built by RecalculateMechHashes.
        /// </summary>
        protected internal TElByteArrayList FMechOIDs;
        protected internal TElByteArrayList FMechHashes;

        /// <summary>
        /// Backing field of OnError; null means no handler, and both DoError overloads then return
        /// without doing anything.
        /// </summary>
        protected internal TSBGSSErrorEvent FOnError;

        unsafe protected internal void* FData;

        public abstract bool Initialize();

        /// <summary>
        /// Count and the Mechs indexer read through these virtual getters, so a subclass can
        /// present a different list.
        /// </summary>
        protected virtual int GetCount()
        {
            {
                return FMechOIDs.Count;
            }
        }
        
        /// <summary>
        /// Returns a copy so a caller who edits the array cannot alter the stored OID or make it
        /// disagree with its hash.
        /// </summary>
        protected virtual byte[] GetMechs(int Index)
        {
            {
                return SBUtils.__Global.CloneArray(FMechOIDs[Index]);
            }
        }

        /// <summary>
        /// Rebuilds FMechHashes from scratch so that index i in both lists refers to the same
        /// mechanism; each entry is MD5 over EncodeMechOID of the OID, converted to a 16-byte
        /// array.
        /// </summary>
        protected void RecalculateMechHashes()
        {
            FMechHashes.Clear();
            int i;
            // Pascal-style loop: stop is Count-1, so an empty list gives stop -1, the i <= stop
            // test fails and the body is skipped; otherwise stop is raised to Count and the body
            // runs for i = 0 .. Count-1.
            int stop = FMechOIDs.Count - 1;
            i = 0;
            if (i <= stop) { stop++; do
            {
                TMessageDigest128 Dig = SBMD.__Global.HashMD5(SBGSSAPIBase.__Global.EncodeMechOID(FMechOIDs[i]));
                FMechHashes.Add(SBUtils.__Global.DigestToByteArray128(Dig));
            }
            while (++i != stop); }

        }

        public abstract uint AcquireCred(byte[] MechOID, ref TElGSSCustomContext Ctx);

        public abstract uint AcceptSecContext(TElGSSCustomContext Ctx, TElGSSCustomName SourceName, byte[] InputToken,
                               ref byte[] OutputToken);

        public abstract uint InitSecContext(TElGSSCustomContext Ctx, TElGSSCustomName TargetName, bool DelegateCred, 
                               byte[] InputToken, ref byte[] OutputToken);

        public abstract uint ReleaseContext(ref TElGSSCustomContext Ctx);

        public abstract uint ImportName(byte[] MechOID, string InputName, ref TElGSSCustomName OutputName);

        public abstract uint ReleaseName(ref TElGSSCustomName Name);

        public abstract uint GetMIC(TElGSSCustomContext Ctx, byte[] MessageBuffer, ref byte[] MessageToken);

        public abstract uint VerifyMIC(TElGSSCustomContext Ctx, byte[] MessageBuffer, byte[] MessageToken);

        /// <summary>
        /// Base reporting path with no message text: it passes empty strings for both messages and
        /// ignores MechOID, which only overrides that can translate codes use.
        /// </summary>
        protected virtual void DoError(string Operation, uint MajorStatus, uint MinorStatus, byte[] MechOID)
        {
            if (FOnError != null)
                FOnError(this, Operation, MajorStatus, MinorStatus, "", "");
        }

        /// <summary>
        /// Non-virtual overload that delivers already-formatted text; the override in
        /// TElGSSAPIMechanism ends by calling it.
        /// </summary>
        protected void DoError(string Operation, uint MajorStatus, uint MinorStatus, string MajorErrorMsg,
            string MinorErrorMsg)
        {
            if (FOnError != null)
                FOnError(this, Operation, MajorStatus, MinorStatus, MajorErrorMsg, MinorErrorMsg);
        }

        /// <summary>
        /// Both lists start empty, so Count is 0 and lookups find nothing until a subclass fills
        /// FMechOIDs.
        /// </summary>
        public TElGSSBaseMechanism()
            : base()
        {
            FMechOIDs = new TElByteArrayList();
            FMechHashes = new TElByteArrayList();
        }

        public uint GetLastMajorStatus()
        {
            {
                return FMajorStatus;
            }
        }

        public uint GetLastMinorStatus()
        {
            {
                return FMinorStatus;
            }
        }

        /// <summary>
        /// Accepts a mechanism given either as its raw OID or as the MD5 hash of its encoded form;
        /// raw OIDs are compared first, and the hash pass runs only when none of them matched.
        /// </summary>
        public virtual bool IsMechSupported(byte[] OID)
        {
            {
                bool Result;
                int i;
                int stop_1;
                Result = false;
                stop_1 = FMechOIDs.Count - 1;
                i = 0;
                if (i <= stop_1) { stop_1++; do
                {
                    if (SBUtils.__Global.CompareContent(OID, FMechOIDs[i]))
                    {
                        Result = true;
                        return Result;
                    }
                }
                while (++i != stop_1); }

                // Hashes are rebuilt lazily, and only when the two counts differ, so replacing an
                // OID in place without changing the count keeps the old hash at that index.
                if (FMechHashes.Count != FMechOIDs.Count)
                    RecalculateMechHashes();
                int stop_2;
                stop_2 = FMechHashes.Count - 1;
                i = 0;
                if (i <= stop_2) { stop_2++; do
                {
                    if (SBUtils.__Global.CompareContent(OID, FMechHashes[i]))
                    {
                        Result = true;
                        return Result;
                    }
                }
                while (++i != stop_2); }

                return Result;
            }
        }

        /// <summary>
        /// A null context gives false rather than an exception; otherwise only the integrity bit of
        /// ResponseFlags decides.
        /// </summary>
        public virtual bool IsIntegrityAvailable(TElGSSCustomContext Ctx)
        {
            {
                return Ctx != null && (Ctx.ResponseFlags & GSS_C_INTEG_FLAG) != 0;
            }
        }

        public virtual bool IsMutualAvailable(TElGSSCustomContext Ctx)
        {
            {
                return Ctx != null && ((Ctx.ResponseFlags & GSS_C_MUTUAL_FLAG) != 0);
            }
        }

        /// <summary>
        /// Maps a 16-byte hash back to a copy of the raw OID at the same index. With no match, or
        /// an empty list, the result is an empty array, which ImportName treats as a sign that the
        /// value was not a hash.
        /// </summary>
        public byte[] GetMechOIDByHash(byte[] Hash)
        {
            {
                int i;
                int stop;
                byte[] Result;
                Result = new byte[] { };
                SBUtils.__Global.SetLength(ref Result, (int)(0));
                if (FMechHashes.Count != FMechOIDs.Count)
                    RecalculateMechHashes();
                stop = FMechHashes.Count - 1;
                i = 0;
                if (i <= stop) { stop++; do
                {
                    if (SBUtils.__Global.CompareContent(Hash, FMechHashes[i]))
                    {
                        Result = SBUtils.__Global.CloneArray(FMechOIDs[i]);
                        break;
                    }
                }
                while (++i != stop); }

                return Result;
            }
        }

        public int Count
        {
            get
            {
                {
                    return GetCount();
                }
            }
        }

        [System.Runtime.CompilerServices.IndexerName("Mechs")]
        public byte[] this[int Index] { get { return GetMechs(Index); } }

        /// <summary>
        /// Handlers are combined into FOnError, so several can subscribe; DoError invokes all of
        /// them in order.
        /// </summary>
        public event TSBGSSErrorEvent OnError
        {
        	add
        	{ FOnError = (TSBGSSErrorEvent) Delegate.Combine(FOnError, value);}
        	remove
        	{ FOnError = (TSBGSSErrorEvent) Delegate.Remove(FOnError, value);}
        }

        /// <summary>
        /// Returns the shared MetaClass instance that describes this type; subclasses override it
        /// to return their own MetaClass.
        /// </summary>
        public virtual MetaClass GetMetaClass()
        {
            return MetaClass.fInstance;
        }

        public class MetaClass
        {
            internal static readonly MetaClass fInstance;
    
            #region AutoGenerated

            public MetaClass()
            {
            }

            public static MetaClass Instance
            {
                get
                {
                    return fInstance;
                }
            }

            public virtual System.Type ActualType
            {
                get
                {
                    return typeof(TElGSSBaseMechanism);
                }
            }
    
            static MetaClass()
            {
                fInstance = new MetaClass();
            }

            virtual public object @new()
            {
                throw new Exception("abstract method");
            }
    
            #endregion
        }
	}

    /// <summary>
    /// Managed view of a length and pointer pair that is passed by ref to the native functions. The
    /// memory it allocates comes from AllocHGlobal. Because it is a struct, copies share the same
    /// pointer, and Dispose clears only the copy it is called on.
    /// </summary>
    [ComVisible(true)]
    public struct GSSBufferDesc : IDisposable
    {
        public int len;

        public System.IntPtr value;

        [System.Security.SecuritySafeCritical]
        public GSSBufferDesc(int BufferSize)
        {
            this.len = BufferSize;
            if (len > 0)
                this.value = System.Runtime.InteropServices.Marshal.AllocHGlobal(len);
            else
                this.value = System.IntPtr.Zero;
        }

        [System.Security.SecuritySafeCritical]
        public GSSBufferDesc(byte[] Buffer)
        {
            this.len = Buffer != null ? Buffer.Length : 0;
            if (len > 0)
            {
                this.value = System.Runtime.InteropServices.Marshal.AllocHGlobal(len);
                System.Runtime.InteropServices.Marshal.Copy(Buffer, 0, value, len);
            }
            else
                this.value = System.IntPtr.Zero;
        }

        #region IDisposable Members

        [System.Security.SecuritySafeCritical]
        public void Dispose()
        {
            if (value != System.IntPtr.Zero)
            {
                System.Runtime.InteropServices.Marshal.FreeHGlobal(value);
                value = System.IntPtr.Zero;
                len = 0;
            }
            System.GC.SuppressFinalize(this);
        }

        [System.Security.SecuritySafeCritical]
        public byte[] GetBuffer()
        {
            byte[] result;
            result = new byte[] { };
            SBUtils.__Global.SetLength(ref result, (int)(0));
            if (len > 0)
            {
                SBUtils.__Global.SetLength(ref result, (int)(len));
                System.Runtime.InteropServices.Marshal.Copy(value, result, 0, len);
            };
            return result;
        }

        #endregion
    }

    /// <summary>
    /// Wraps a context handle from the native layer; GetMIC and VerifyMIC accept only contexts of
    /// this type.
    /// </summary>
    [ComVisible(true)]
    public class TElGSSAPIContext : TElGSSCustomContext
    {
        public System.IntPtr Context;
    }

    /// <summary>
    /// Holds the native name handle returned by import_name; ReleaseName passes it back to
    /// release_name.
    /// </summary>
    [ComVisible(true)]
    public class TElGSSAPIName : TElGSSCustomName
    {
        public System.IntPtr ServiceName;
    }
    
    [ComVisible(true)]
	public partial class TElGSSAPIMechanism : TElGSSBaseMechanism, IDisposable

    {
        /// <summary>
        /// GSS major status values: 0 means success, and the others set a routine error in bits 16
        /// and above (8 for no context, 13 for failure), which is why they are compared as whole
        /// values.
        /// </summary>
        private const uint GSS_S_COMPLETE = 0;
        private const uint GSS_S_NO_CONTEXT = 0x80000;
        private const uint GSS_S_FAILURE = 0xD0000;
        /// <summary>
        /// Status type passed to display_status: 1 asks for the text of a major code, 2 for the
        /// text of a mechanism-specific minor code.
        /// </summary>
        private const uint GSS_C_GSS_CODE = 1;
        private const uint GSS_C_MECH_CODE = 2;

        /// <summary>
        /// Native entry points, filled through the events below; ImportName, ReleaseName, GetMIC
        /// and VerifyMIC call them only after ValidateFunctions succeeds.
        /// </summary>
        private GSSAcceptSecContextMethod FAcceptSecContext;
        private GSSAcquireCredMethod FAcquireCred;
        private GSSDeleteSecContextMethod FDeleteSecContext;
        private GSSDisplayStatusMethod FDisplayStatus;
        private GSSGetMicMethod FGetMic;
        private GSSIndicateMechsMethod FIndicateMechs;
        private GSSInitSecContextMethod FInitSecContext;
        private GSSImportNameMethod FImportName;
        private GSSKRB5CCacheNameMethod FKRB5CCacheName;
        private GSSReleaseArrayMethod FReleaseArray;
        private GSSReleaseCredMethod FReleaseCred;
        private GSSReleaseNameMethod FReleaseName;
        private GSSReleaseOIDSetMethod FReleaseOIDSet;
        private GSSVerifyMicMethod FVerifyMic;

        private string FKRB5CredentialCacheName;
        private uint FRequestFlags;

        private System.IntPtr FLibraryHandle = System.IntPtr.Zero;
        private string FLibraryName = "";

        /// <summary>
        /// Each event stores its handler in the matching field; if several handlers are added to
        /// one event, all of them run and the return value of the last becomes the status.
        /// </summary>
        public event GSSAcceptSecContextMethod accept_sec_context
        {
        	add
        	{ FAcceptSecContext = (GSSAcceptSecContextMethod) Delegate.Combine(FAcceptSecContext, value);}
        	remove
        	{ FAcceptSecContext = (GSSAcceptSecContextMethod) Delegate.Remove(FAcceptSecContext, value);}
        }
        public event GSSAcquireCredMethod acquire_cred
        {
        	add
        	{ FAcquireCred = (GSSAcquireCredMethod) Delegate.Combine(FAcquireCred, value);}
        	remove
        	{ FAcquireCred = (GSSAcquireCredMethod) Delegate.Remove(FAcquireCred, value);}
        }
        public event GSSDeleteSecContextMethod delete_sec_context
        {
        	add
        	{ FDeleteSecContext = (GSSDeleteSecContextMethod) Delegate.Combine(FDeleteSecContext, value);}
        	remove
        	{ FDeleteSecContext = (GSSDeleteSecContextMethod) Delegate.Remove(FDeleteSecContext, value);}
        }
        public event GSSDisplayStatusMethod display_status
        {
        	add
        	{ FDisplayStatus = (GSSDisplayStatusMethod) Delegate.Combine(FDisplayStatus, value);}
        	remove
        	{ FDisplayStatus = (GSSDisplayStatusMethod) Delegate.Remove(FDisplayStatus, value);}
        }
        public event GSSGetMicMethod get_mic
        {
        	add
        	{ FGetMic = (GSSGetMicMethod) Delegate.Combine(FGetMic, value);}
        	remove
        	{ FGetMic = (GSSGetMicMethod) Delegate.Remove(FGetMic, value);}
        }
        public event GSSIndicateMechsMethod indicate_mechs
        {
        	add
        	{ FIndicateMechs = (GSSIndicateMechsMethod) Delegate.Combine(FIndicateMechs, value);}
        	remove
        	{ FIndicateMechs = (GSSIndicateMechsMethod) Delegate.Remove(FIndicateMechs, value);}
        }
        public event GSSInitSecContextMethod init_sec_context
        {
        	add
        	{ FInitSecContext = (GSSInitSecContextMethod) Delegate.Combine(FInitSecContext, value);}
        	remove
        	{ FInitSecContext = (GSSInitSecContextMethod) Delegate.Remove(FInitSecContext, value);}
        }
        public event GSSImportNameMethod import_name
        {
        	add
        	{ FImportName = (GSSImportNameMethod) Delegate.Combine(FImportName, value);}
        	remove
        	{ FImportName = (GSSImportNameMethod) Delegate.Remove(FImportName, value);}
        }
        public event GSSKRB5CCacheNameMethod krb5_ccache_name
        {
        	add
        	{ FKRB5CCacheName = (GSSKRB5CCacheNameMethod) Delegate.Combine(FKRB5CCacheName, value);}
        	remove
        	{ FKRB5CCacheName = (GSSKRB5CCacheNameMethod) Delegate.Remove(FKRB5CCacheName, value);}
        }
        public event GSSReleaseArrayMethod release_buffer
        {
        	add
        	{ FReleaseArray = (GSSReleaseArrayMethod) Delegate.Combine(FReleaseArray, value);}
        	remove
        	{ FReleaseArray = (GSSReleaseArrayMethod) Delegate.Remove(FReleaseArray, value);}
        }
        public event GSSReleaseCredMethod release_cred
        {
        	add
        	{ FReleaseCred = (GSSReleaseCredMethod) Delegate.Combine(FReleaseCred, value);}
        	remove
        	{ FReleaseCred = (GSSReleaseCredMethod) Delegate.Remove(FReleaseCred, value);}
        }
        public event GSSReleaseNameMethod release_name
        {
        	add
        	{ FReleaseName = (GSSReleaseNameMethod) Delegate.Combine(FReleaseName, value);}
        	remove
        	{ FReleaseName = (GSSReleaseNameMethod) Delegate.Remove(FReleaseName, value);}
        }
        public event GSSReleaseOIDSetMethod release_oid_set
        {
        	add
        	{ FReleaseOIDSet = (GSSReleaseOIDSetMethod) Delegate.Combine(FReleaseOIDSet, value);}
        	remove
        	{ FReleaseOIDSet = (GSSReleaseOIDSetMethod) Delegate.Remove(FReleaseOIDSet, value);}
        }

        public event GSSVerifyMicMethod verify_mic
        {
        	add
        	{ FVerifyMic = (GSSVerifyMicMethod) Delegate.Combine(FVerifyMic, value);}
        	remove
        	{ FVerifyMic = (GSSVerifyMicMethod) Delegate.Remove(FVerifyMic, value);}
        }

        /// <summary>
        /// Ignores an unchanged value, so KRB5CCacheName is called once per distinct name rather
        /// than on every assignment.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        private void SetKRB5CredentialCacheName(string Value)
        {
            {
                if (FKRB5CredentialCacheName == Value)
                    return;
                FKRB5CredentialCacheName = Value;
                KRB5CCacheName(FKRB5CredentialCacheName);
            }
        }

        /// <summary>
        /// Records both codes as the last status and returns the major code, so callers can write
        /// Result = SetStatus(...).
        /// </summary>
        [System.Security.SecuritySafeCritical]
        private uint SetStatus(uint Major, uint Minor)
        {
            {
                FMajorStatus = Major;
                FMinorStatus = Minor;
                return FMajorStatus;
            }
        }

        /// <summary>
        /// Checks the ten entry points the methods rely on; acquire_cred, release_cred,
        /// display_status and krb5_ccache_name may stay unset. If any of the ten is missing, it
        /// sets GSS_S_FAILURE with minor 0 and reports it before returning false.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        private bool ValidateFunctions()
        {
            {
                bool Result;
                Result = true;

                if (FAcceptSecContext == null || FDeleteSecContext == null || FGetMic == null || 
                    FIndicateMechs == null || FInitSecContext == null || FImportName == null || 
                    FReleaseArray == null || FReleaseName == null || FReleaseOIDSet == null || 
                    FVerifyMic == null)
                {
                    SetStatus(GSS_S_FAILURE, 0);
                    DoError("ValidateFunctions", FMajorStatus, FMinorStatus, SBUtils.__Global.EmptyArray());
                    Result = false;
                }

                return Result;
            }
        }

        [System.Security.SecuritySafeCritical]
        protected override void DoError(string Operation, uint MajorStatus, uint MinorStatus, byte[] MechOID)
        {
            {
                if (FOnError == null)
                    return;
                
                uint MessageContext;
                string MajorErrorMsg;
                string MinorErrorMsg;
                MessageContext = 0;
                MajorErrorMsg = "";
                MinorErrorMsg = "";
                if (FDisplayStatus != null)
                {
                    uint MsgCtx;
                    GSSBufferDesc MechDesc;
                    uint Status;
                    // The mechanism OID is copied into unmanaged memory once, reused by both
                    // display loops and freed at the end.
                    MechDesc = new GSSBufferDesc(MechOID);

                    MsgCtx = 0;
                    // display_status may return one status as several messages; MsgCtx stays
                    // nonzero while more remain, so the loop repeats until it comes back zero. Two
                    // lines "A" and "B" give "A\r\nB"; an empty line adds no separator.
                    do
                    {
                        GSSBufferDesc StatDesc = new GSSBufferDesc();
                        Status = FDisplayStatus(ref MessageContext, MajorStatus, GSS_C_GSS_CODE, ref MechDesc, ref MsgCtx, ref StatDesc);
                        // A failed display or release call ends the loop and keeps whatever text
                        // was collected so far.
                        if (Status != GSS_S_COMPLETE)
                            break;
                        string TempMsg = SBUtils.__Global.StringOfBytes(StatDesc.GetBuffer());
                        if (MajorErrorMsg.Length > 0 && TempMsg.Length > 0)
                            MajorErrorMsg += "\r\n";
                        MajorErrorMsg += TempMsg;

                        // The text buffer was filled by the native side, so it is handed to
                        // release_buffer before the managed Dispose.
                        Status = FReleaseArray(ref MessageContext, ref StatDesc);
                        StatDesc.Dispose();
                        if (Status != GSS_S_COMPLETE)
                            break;
                    }
                    while (MsgCtx != 0);

                    // Same pass for the minor code, this time asking for mechanism-specific text
                    // with GSS_C_MECH_CODE; MsgCtx is reset so the loop starts from the first
                    // message.
                    MsgCtx = 0;
                    do
                    {
                        GSSBufferDesc StatDesc = new GSSBufferDesc();
                        Status = FDisplayStatus(ref MessageContext, MinorStatus, GSS_C_MECH_CODE, ref MechDesc, ref MsgCtx, ref StatDesc);
                        if (Status != GSS_S_COMPLETE)
                            break;
                        string TempMsg = SBUtils.__Global.StringOfBytes(StatDesc.GetBuffer());
                        if (MinorErrorMsg.Length > 0 && TempMsg.Length > 0)
                            MinorErrorMsg += "\r\n";
                        MinorErrorMsg += TempMsg;

                        Status = FReleaseArray(ref MessageContext, ref StatDesc);
                        StatDesc.Dispose();
                        if (Status != GSS_S_COMPLETE)
                            break;
                    }
                    while (MsgCtx != 0);

                    MechDesc.Dispose();
                }
                
                // Always delivers the error, even when both strings are empty, so the handler
                // still receives the numeric codes.
                DoError(Operation, MajorStatus, MinorStatus, MajorErrorMsg, MinorErrorMsg);
            }
        }

        [System.Security.SecuritySafeCritical]
        public override uint AcceptSecContext(TElGSSCustomContext Ctx, TElGSSCustomName SourceName, byte[] InputToken,
                               ref byte[] OutputToken)
        {
            {                
                uint Result;
                Result = SetStatus(GSS_S_FAILURE, 0);
                if (FMajorStatus == GSS_S_FAILURE)
                    DoError("gss_accept_sec_context", FMajorStatus, FMinorStatus, Ctx.MechOID);

                return Result;
            }
        }

        /// <summary>
        /// Builds the name buffer, picks the name type and calls import_name; only on success does
        /// it wrap the returned handle in a new TElGSSAPIName.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        public override uint ImportName(byte[] MechOID, string InputName, ref TElGSSCustomName OutputName)
        {
            {
                System.IntPtr Name = new System.IntPtr();
                if (!ValidateFunctions())
                    return FMajorStatus;
                string TempName;
                // A name without '@' is treated as a host, so "alpha" becomes "host@alpha", while
                // "svc@alpha" is passed unchanged.
                if (InputName.IndexOf('@') < 0) //if no service specified
                    TempName = "host@" + InputName;
                else
                    TempName = InputName;
                GSSBufferDesc NameDesc = new GSSBufferDesc(SBUtils.__Global.BytesOfString(TempName));
                
                GSSBufferDesc TypeDesc;
                // Names longer than six characters that start with "krbtgt" are imported as
                // Kerberos principal names, and all others use the host-based service name type;
                // "krbtgt/R@R" selects the principal type, while "host@alpha" does not.
                if (TempName.Length > 6 && TempName.Substring(0, 6) == "krbtgt")
                    TypeDesc = new GSSBufferDesc(__Global.GSS_KRB5_NT_PRINCIPAL_NAME_OID);
                else
                    TypeDesc = new GSSBufferDesc(__Global.GSS_C_NT_HOSTBASED_SERVICE_OID);
                // The status and minor code go straight into the stored fields; the unmanaged
                // buffers are freed right after, whatever the result.
                FMajorStatus = FImportName(ref FMinorStatus, ref NameDesc, ref TypeDesc, ref Name);
                NameDesc.Dispose();
                TypeDesc.Dispose();
                
                // MechOID may be a hash from the mechanism list. It is mapped back to the raw OID,
                // and when no hash matches, the given value is used as the OID itself.
                byte[] Mech = GetMechOIDByHash(MechOID);
                if (Mech == null || Mech.Length == 0)
                    Mech = MechOID;
                uint Result = FMajorStatus;
                // On failure OutputName is left as it was, and the error is reported with the
                // resolved OID.
                if (FMajorStatus != GSS_S_COMPLETE)
                {
                    {
                        DoError("gss_import_name", FMajorStatus, FMinorStatus, Mech);
                        return Result;
                    }
                }
                OutputName = new TElGSSAPIName();
                // The stored OID is a copy, so later changes to Mech or to the list do not reach
                // the name.
                OutputName.MechOID = SBUtils.__Global.CloneArray(Mech);
                (OutputName as TElGSSAPIName).ServiceName = Name;
                return Result;
            }
        }

        /// <summary>
        /// Requires a TElGSSAPIName; any other type, including null, yields GSS_S_FAILURE without
        /// calling the native function.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        public override uint ReleaseName(ref TElGSSCustomName Name)
        {
            {
                if (!ValidateFunctions())
                    return FMajorStatus;
                if (!((Name is TElGSSAPIName)))
                {
                    {
                        uint Result = SetStatus(GSS_S_FAILURE, 0);
                        DoError("ReleaseName", FMajorStatus, FMinorStatus, SBUtils.__Global.EmptyArray());
                        return Result;
                    }
                }
                // The handle is passed by ref so release_name can update it inside the name
                // object.
                FMajorStatus = FReleaseName(ref FMinorStatus, ref (Name as TElGSSAPIName).ServiceName);
                // Only GSS_S_FAILURE is reported; other nonzero statuses are still returned but
                // raise no OnError.
                if (FMajorStatus == GSS_S_FAILURE)
                    DoError("gss_release_name", FMajorStatus, FMinorStatus, Name.MechOID);
                // FreeAndNil takes a ref object, which a ref TElGSSCustomName cannot bind to, so
                // the name goes through an object temporary and the result is written back to the
                // caller's variable.
                object TempObj = Name; SBUtils.__Global.FreeAndNil(ref TempObj); Name = (TElGSSCustomName) TempObj;
                return FMajorStatus;
            }
        }

        /// <summary>
        /// Signs MessageBuffer through get_mic with QOP 0 and returns the token as a managed array;
        /// with a wrong context type or a missing entry point, the token is set to empty.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        public override uint GetMIC(TElGSSCustomContext Ctx, byte[] MessageBuffer, ref byte[] MessageToken)
        {
            {
                uint ReleaseMinor = 0;
                uint Result;
                // The context check comes before ValidateFunctions, so a bad context reports
                // GSS_S_NO_CONTEXT even when entry points are also missing.
                if (!((Ctx is TElGSSAPIContext)))
                {
                    {
                        SBUtils.__Global.SetLength(ref MessageToken, 0);
                        Result = SetStatus(GSS_S_NO_CONTEXT, 0);
                        DoError("GetMic", FMajorStatus, FMinorStatus, SBUtils.__Global.EmptyArray());
                        return Result;
                    }
                }
                if (!ValidateFunctions())
                {
                    SBUtils.__Global.SetLength(ref MessageToken, 0);
                    return FMajorStatus;
                }
                TElGSSAPIContext TempCtx = (Ctx as TElGSSAPIContext);
                GSSBufferDesc MsgDesc = new GSSBufferDesc(MessageBuffer);
                GSSBufferDesc TokenDesc = new GSSBufferDesc();
                FMajorStatus = FGetMic(ref FMinorStatus, TempCtx.Context, 0, ref MsgDesc, ref TokenDesc);
                if (FMajorStatus == GSS_S_FAILURE)
                    DoError("gss_get_mic", FMajorStatus, FMinorStatus, TempCtx.MechOID);
                MsgDesc.Dispose();

                // The token is copied out before release_buffer runs, so MessageToken stays valid
                // after the native buffer is released.
                MessageToken = TokenDesc.GetBuffer();
                if (TokenDesc.len > 0)
                {
                    // A separate minor variable keeps the get_mic minor code in FMinorStatus
                    // unless the release result replaces it below.
                    uint Status = FReleaseArray(ref ReleaseMinor, ref TokenDesc);
                    if (Status == GSS_S_FAILURE)
                        DoError("gss_release_buffer", Status, ReleaseMinor, TempCtx.MechOID);
                    // A release failure overrides the result only when get_mic itself succeeded;
                    // get_mic 0 with release 0xD0000 returns 0xD0000, while an earlier get_mic
                    // failure keeps its own code.
                    if (FMajorStatus == GSS_S_COMPLETE && Status == GSS_S_FAILURE)
                    {
                        {
                            Result = SetStatus(Status, ReleaseMinor);
                            return Result;
                        }
                    }
                }
                return FMajorStatus;
            }
        }

        /// <summary>
        /// Checks a token against MessageBuffer through verify_mic and returns the major status;
        /// the quality of protection written back by the native call is discarded.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        public override uint VerifyMIC(TElGSSCustomContext Ctx, byte[] MessageBuffer, byte[] MessageToken)
        {
            {
                uint QopState = 0;
                uint Result;
                if (!((Ctx is TElGSSAPIContext)))
                {
                    {
                        Result = SetStatus(GSS_S_NO_CONTEXT, 0);
                        DoError("VerifyMIC", FMajorStatus, FMinorStatus, SBUtils.__Global.EmptyArray());
                        return Result;
                    }
                }
                if (!ValidateFunctions())
                    return FMajorStatus;
                TElGSSAPIContext TempCtx = (Ctx as TElGSSAPIContext);
                GSSBufferDesc MsgDesc = new GSSBufferDesc(MessageBuffer);
                GSSBufferDesc TokDesc = new GSSBufferDesc(MessageToken);
                FMajorStatus = FVerifyMic(ref FMinorStatus, TempCtx.Context, ref MsgDesc, ref TokDesc, ref QopState);
                // Both buffers are freed before any error is reported, so they are released on
                // success and failure alike.
                TokDesc.Dispose();
                MsgDesc.Dispose();
                // As in the other methods, only GSS_S_FAILURE triggers OnError; other nonzero
                // codes are only returned.
                if (FMajorStatus == GSS_S_FAILURE)
                    DoError("gss_verify_mic", FMajorStatus, FMinorStatus, TempCtx.MechOID);
                return FMajorStatus;
            }
        }

        public string LibraryName
        {
            get
            {
                {
                    return FLibraryName;
                }
            }
            set
            {
                {
                    SetLibraryName(value);
                }
            }
        }

        public string KRB5CredentialCacheName
        {
            get
            {
                {
                    return FKRB5CredentialCacheName;
                }
            }
            set
            {
                {
                    // Setting the same name again does nothing; a new name is passed to
                    // KRB5CCacheName at once.
                    SetKRB5CredentialCacheName(value);
                }
            }
        }

        public uint RequestFlags
        {
            get
            {
                {
                    return FRequestFlags;
                }
            }
            set
            {
                {
                    FRequestFlags = value;
                }
            }
        }

        public override TElGSSBaseMechanism.MetaClass GetMetaClass()
        {
            return MetaClass.fInstance;
        }

        public new class MetaClass : TElGSSBaseMechanism.MetaClass
        {
            internal new static readonly MetaClass fInstance;
    
            #region AutoGenerated

            public MetaClass()
            {
            }

            public static new MetaClass Instance
            {
                get
                {
                    return fInstance;
                }
            }

            public override System.Type ActualType
            {
                get
                {
                    return typeof(TElGSSAPIMechanism);
                }
            }
    
            static MetaClass()
            {
                fInstance = new MetaClass();
            }

            override public object @new()
            {
                return new TElGSSAPIMechanism();
            }
    
            #endregion
        }
    } /* TElGSSAPIMechanism */
}
