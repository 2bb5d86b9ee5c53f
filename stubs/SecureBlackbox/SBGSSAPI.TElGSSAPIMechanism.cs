// Lost half of SBGSSAPI.TElGSSAPIMechanism (GSS-API through a native GSS library): loading the
// library named by LibraryName and binding its entry points (gss_* names of RFC 2744), listing its
// mechanisms, credentials, the initiator's security context, and release. The library (and Kernel32's
// LoadLibrary the unit declares) is Windows'; elsewhere the first call fails, and nothing the programs do calls it there.
using System;
using System.Runtime.InteropServices;

namespace SBGSSAPI
{
	public partial class TElGSSAPIMechanism
	{
		[StructLayout(LayoutKind.Sequential)]
		struct GSSOIDDescNative
		{
			public uint length;
			public IntPtr elements;
		}

		T Bind<T>(string Name) where T : class
		{
			IntPtr P = __Global.GetProcAddress(FLibraryHandle, Name);
			return P == IntPtr.Zero ? null : Marshal.GetDelegateForFunctionPointer(P, typeof(T)) as T;
		}

		[System.Security.SecuritySafeCritical]
		private void SetLibraryName(string Value)
		{
			if (FLibraryName == Value)
				return;
			FreeLibraryHandle();
			FLibraryName = Value;
		}

		[System.Security.SecuritySafeCritical]
		private void FreeLibraryHandle()
		{
			if (FLibraryHandle != IntPtr.Zero)
				__Global.FreeLibrary(FLibraryHandle);
			FLibraryHandle = IntPtr.Zero;
			FAcceptSecContext = null; FAcquireCred = null; FDeleteSecContext = null; FDisplayStatus = null;
			FGetMic = null; FIndicateMechs = null; FInitSecContext = null; FImportName = null; FKRB5CCacheName = null;
			FReleaseArray = null; FReleaseCred = null; FReleaseName = null; FReleaseOIDSet = null; FVerifyMic = null;
		}

		/// <summary>Passes the Kerberos credential cache name to gss_krb5_ccache_name, when the library has it.</summary>
		[System.Security.SecuritySafeCritical]
		private void KRB5CCacheName(string Name)
		{
			if (FKRB5CCacheName == null)
				return;
			IntPtr P = Marshal.StringToHGlobalAnsi(Name ?? "");
			try
			{
				uint Minor = 0;
				SetStatus(FKRB5CCacheName(ref Minor, P, IntPtr.Zero), Minor);
			}
			finally
			{
				Marshal.FreeHGlobal(P);
			}
		}

		/// <summary>Loads the library, binds the entry points and lists the mechanisms it supports.</summary>
		[System.Security.SecuritySafeCritical]
		public override bool Initialize()
		{
			if (FLibraryHandle == IntPtr.Zero)
			{
				if (SBStrUtils.__Global.StringIsEmpty(FLibraryName))
					return false;
				FLibraryHandle = __Global.LoadLibrary(FLibraryName);
				if (FLibraryHandle == IntPtr.Zero)
					return false;
				FAcceptSecContext = Bind<GSSAcceptSecContextMethod>("gss_accept_sec_context");
				FAcquireCred = Bind<GSSAcquireCredMethod>("gss_acquire_cred");
				FDeleteSecContext = Bind<GSSDeleteSecContextMethod>("gss_delete_sec_context");
				FDisplayStatus = Bind<GSSDisplayStatusMethod>("gss_display_status");
				FGetMic = Bind<GSSGetMicMethod>("gss_get_mic");
				FIndicateMechs = Bind<GSSIndicateMechsMethod>("gss_indicate_mechs");
				FInitSecContext = Bind<GSSInitSecContextMethod>("gss_init_sec_context");
				FImportName = Bind<GSSImportNameMethod>("gss_import_name");
				FKRB5CCacheName = Bind<GSSKRB5CCacheNameMethod>("gss_krb5_ccache_name");
				FReleaseArray = Bind<GSSReleaseArrayMethod>("gss_release_buffer");
				FReleaseCred = Bind<GSSReleaseCredMethod>("gss_release_cred");
				FReleaseName = Bind<GSSReleaseNameMethod>("gss_release_name");
				FReleaseOIDSet = Bind<GSSReleaseOIDSetMethod>("gss_release_oid_set");
				FVerifyMic = Bind<GSSVerifyMicMethod>("gss_verify_mic");
				if (!SBStrUtils.__Global.StringIsEmpty(FKRB5CredentialCacheName))
					KRB5CCacheName(FKRB5CredentialCacheName);
			}
			if (!ValidateFunctions())
				return false;

			IntPtr Set = IntPtr.Zero;
			FMajorStatus = FIndicateMechs(ref FMinorStatus, ref Set);
			if (FMajorStatus != GSS_S_COMPLETE)
			{
				DoError("gss_indicate_mechs", FMajorStatus, FMinorStatus, SBUtils.__Global.EmptyArray());
				return false;
			}
			FMechOIDs.Clear();
			GSSOIDSetDesc Desc = (GSSOIDSetDesc)Marshal.PtrToStructure(Set, typeof(GSSOIDSetDesc));
			int Size = Marshal.SizeOf(typeof(GSSOIDDescNative));
			for (int i = 0; i < Desc.count; i++)
			{
				GSSOIDDescNative Oid = (GSSOIDDescNative)Marshal.PtrToStructure(new IntPtr(Desc.elements.ToInt64() + i * Size), typeof(GSSOIDDescNative));
				byte[] Bytes = new byte[Oid.length];
				Marshal.Copy(Oid.elements, Bytes, 0, Bytes.Length);
				FMechOIDs.Add(Bytes);
			}
			uint Minor = 0;
			FReleaseOIDSet(ref Minor, ref Set);
			RecalculateMechHashes();
			return true;
		}

		/// <summary>A new context for the mechanism (by OID or its hash); default credentials are used.</summary>
		[System.Security.SecuritySafeCritical]
		public override uint AcquireCred(byte[] MechOID, ref TElGSSCustomContext Ctx)
		{
			byte[] Mech = GetMechOIDByHash(MechOID);
			if (Mech == null || Mech.Length == 0)
				Mech = MechOID;
			TElGSSAPIContext Result = new TElGSSAPIContext();
			Result.Context = IntPtr.Zero;
			Result.MechOID = SBUtils.__Global.CloneArray(Mech);
			Result.RequestFlags = FRequestFlags;
			Ctx = Result;
			return SetStatus(GSS_S_COMPLETE, 0);
		}

		/// <summary>One step of gss_init_sec_context: InputToken from the acceptor (empty at first), OutputToken to send.</summary>
		[System.Security.SecuritySafeCritical]
		public override uint InitSecContext(TElGSSCustomContext Ctx, TElGSSCustomName TargetName, bool DelegateCred, byte[] InputToken, ref byte[] OutputToken)
		{
			SBUtils.__Global.SetLength(ref OutputToken, 0);
			if (!(Ctx is TElGSSAPIContext) || !(TargetName is TElGSSAPIName))
			{
				uint Result = SetStatus(GSS_S_NO_CONTEXT, 0);
				DoError("InitSecContext", FMajorStatus, FMinorStatus, SBUtils.__Global.EmptyArray());
				return Result;
			}
			if (!ValidateFunctions())
				return FMajorStatus;
			TElGSSAPIContext C = Ctx as TElGSSAPIContext;
			uint Flags = C.RequestFlags | (DelegateCred ? 1u : 0u);
			GSSBufferDesc MechDesc = new GSSBufferDesc(C.MechOID);
			GSSBufferDesc InDesc = new GSSBufferDesc(InputToken);
			GSSBufferDesc OutDesc = new GSSBufferDesc();
			uint RetFlags = 0, TimeRec = 0;
			FMajorStatus = FInitSecContext(ref FMinorStatus, IntPtr.Zero, ref C.Context, (TargetName as TElGSSAPIName).ServiceName, ref MechDesc,
				Flags, 0, IntPtr.Zero, ref InDesc, IntPtr.Zero, ref OutDesc, ref RetFlags, ref TimeRec);
			MechDesc.Dispose();
			InDesc.Dispose();
			C.ResponseFlags = RetFlags;
			if ((FMajorStatus & 0xFFFF0000) != 0)
				DoError("gss_init_sec_context", FMajorStatus, FMinorStatus, C.MechOID);
			OutputToken = OutDesc.GetBuffer();
			if (OutDesc.len > 0)
			{
				uint Minor = 0;
				FReleaseArray(ref Minor, ref OutDesc);
			}
			return FMajorStatus;
		}

		[System.Security.SecuritySafeCritical]
		public override uint ReleaseContext(ref TElGSSCustomContext Ctx)
		{
			if (!(Ctx is TElGSSAPIContext))
			{
				uint Result = SetStatus(GSS_S_NO_CONTEXT, 0);
				DoError("ReleaseContext", FMajorStatus, FMinorStatus, SBUtils.__Global.EmptyArray());
				return Result;
			}
			if (!ValidateFunctions())
				return FMajorStatus;
			TElGSSAPIContext C = Ctx as TElGSSAPIContext;
			FMajorStatus = GSS_S_COMPLETE;
			FMinorStatus = 0;
			if (C.Context != IntPtr.Zero)
			{
				FMajorStatus = FDeleteSecContext(ref FMinorStatus, ref C.Context, IntPtr.Zero);
				if (FMajorStatus == GSS_S_FAILURE)
					DoError("gss_delete_sec_context", FMajorStatus, FMinorStatus, C.MechOID);
			}
			object TempObj = Ctx;
			SBUtils.__Global.FreeAndNil(ref TempObj);
			Ctx = null;
			return FMajorStatus;
		}

		[System.Security.SecuritySafeCritical]
		public void Dispose()
		{
			FreeLibraryHandle();
		}
	}
}
