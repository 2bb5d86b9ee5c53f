// Replacement for the lost members of the crypto library's TElWinCertStorage (SBWinCertStorage unit): opening the
// Windows system stores, adding a certificate (with its key put in a CryptoAPI key container, or bound to a
// container that holds it), comparing a CryptoAPI key with an RSA modulus and exponent, and the import wizard.
// All of it is Windows' crypt32/advapi32/cryptui through the library's SBWinCrypt declarations.
using System;
using System.Runtime.InteropServices;
using W = SBWinCrypt.__Global;

namespace SBWinCertStorage
{
	public partial class TElWinCertStorage
	{
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
		private struct CRYPT_KEY_PROV_INFO
		{
			public string pwszContainerName;
			public string pwszProvName;
			public uint dwProvType;
			public uint dwFlags;
			public uint cProvParam;
			public IntPtr rgProvParam;
			public uint dwKeySpec;
		}

		private IntPtr OpenSystemStore(string StoreName, uint Flags)
		{
			IntPtr Name = Marshal.StringToHGlobalUni(StoreName);
			try
			{
				return W.CertOpenStore(W.sz_CERT_STORE_PROV_SYSTEM, 0, IntPtr.Zero, SetupAccessRights(FAccessType) | Flags, Name);
			}
			finally
			{
				Marshal.FreeHGlobal(Name);
			}
		}

		/// <summary>Reads every certificate of the listed stores; a store that cannot be opened is an error.</summary>
		[System.Security.SecurityCritical]
		protected void Open()
		{
			ClearInfo();
			FSharedResource.WaitToWrite();
			try
			{
				FSystemStoresCtx = new IntPtr[FStores.Count];
				for (int I = 0; I < FStores.Count; I++)
				{
					IntPtr Store = OpenSystemStore(FStores[I], FReadOnly ? (uint)W.CERT_STORE_READONLY_FLAG : 0);
					if (Store == IntPtr.Zero)
						throw new SBCustomCertStorage.EElCertStorageError("Unable to open store " + FStores[I]);
					FSystemStoresCtx[I] = Store;
					IntPtr Ctx = W.CertEnumCertificatesInStore(Store, IntPtr.Zero);
					while (Ctx != IntPtr.Zero)
					{
						FCtxList.Add(W.CertDuplicateCertificateContext(Ctx));
						FList.Add(null);
						FStoreIndexes.Add(I);
						Ctx = W.CertEnumCertificatesInStore(Store, Ctx);
					}
				}
				FRebuildChains = true;
			}
			finally
			{
				FSharedResource.Done();
			}
		}

		/// <summary>
		/// Adds Certificate to the system store StoreName. With CopyPrivateKey its private key is imported into a new
		/// key container of the storage's provider; with BindToExistingPrivateKey it is bound to the container that
		/// holds its key (PrivateKeyContainerName is tried first).
		/// </summary>
		[System.Security.SecurityCritical]
		protected void InternalAdd(SBX509.TElX509Certificate Certificate, string StoreName, bool CopyPrivateKey, bool Exportable, bool Protected, bool BindToExistingPrivateKey, string PrivateKeyContainerName)
		{
			SBUtils.__Global.CheckLicenseKey();
			IntPtr Store = OpenSystemStore(StoreName, 0);
			if (Store == IntPtr.Zero)
				throw new SBCustomCertStorage.EElCertStorageError("Unable to open store " + StoreName);
			try
			{
				byte[] Der = Certificate.CertificateBinary;
				IntPtr Buf = Marshal.AllocHGlobal(Der.Length);
				IntPtr Ctx = IntPtr.Zero;
				try
				{
					Marshal.Copy(Der, 0, Buf, Der.Length);
					if (W.CertAddEncodedCertificateToStore(Store, W.X509_ASN_ENCODING | W.PKCS_7_ASN_ENCODING, Buf, (uint)Der.Length, W.CERT_STORE_ADD_REPLACE_EXISTING, ref Ctx) == 0)
						throw new SBCustomCertStorage.EElCertStorageError("Unable to add certificate");
					CRYPT_KEY_PROV_INFO Info = new CRYPT_KEY_PROV_INFO();
					bool HasKey = false;
					if (BindToExistingPrivateKey)
					{
						string Container = "";
						string ProvName = "";
						uint ProvType = 0;
						uint KeySpec = 0;
						if (!FindMatchingPrivateKey(Certificate, PrivateKeyContainerName, ref Container, ref ProvName, ref ProvType, ref KeySpec))
							throw new SBCustomCertStorage.EElCertStorageError("Matching private key not found");
						Info.pwszContainerName = Container;
						Info.pwszProvName = ProvName;
						Info.dwProvType = ProvType;
						Info.dwKeySpec = KeySpec;
						HasKey = true;
					}
					else if (CopyPrivateKey && Certificate.PrivateKeyExists)
					{
						Info.pwszContainerName = Guid.NewGuid().ToString();
						Info.pwszProvName = ((MetaClass)GetMetaClass()).GetProviderString(FProvider);
						Info.dwProvType = ((MetaClass)GetMetaClass()).GetProviderType(FProvider, Certificate.PublicKeyAlgorithm);
						Info.dwKeySpec = (uint)W.AT_KEYEXCHANGE;
						switch (FAccessType)
						{
							case TSBStorageAccessType.atLocalMachine: case TSBStorageAccessType.atLocalMachineEnterprise: case TSBStorageAccessType.atLocalMachineGroupPolicy: case TSBStorageAccessType.atServices: case TSBStorageAccessType.atUsers:
								Info.dwFlags = W.CRYPT_MACHINE_KEYSET;
								break;
						}
						ImportKey(Certificate, Info, Exportable, Protected);
						HasKey = true;
					}
					if (HasKey)
					{
						IntPtr InfoPtr = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(CRYPT_KEY_PROV_INFO)));
						try
						{
							Marshal.StructureToPtr(Info, InfoPtr, false);
							W.CertSetCertificateContextProperty(Ctx, W.CERT_KEY_PROV_INFO_PROP_ID, 0, InfoPtr);
						}
						finally
						{
							Marshal.DestroyStructure(InfoPtr, typeof(CRYPT_KEY_PROV_INFO));
							Marshal.FreeHGlobal(InfoPtr);
						}
					}
				}
				finally
				{
					if (Ctx != IntPtr.Zero)
						W.CertFreeCertificateContext(Ctx);
					Marshal.FreeHGlobal(Buf);
				}
			}
			finally
			{
				W.CertCloseStore(Store, 0);
			}
			Open();
		}

		private void ImportKey(SBX509.TElX509Certificate Certificate, CRYPT_KEY_PROV_INFO Info, bool Exportable, bool Protected)
		{
			byte[] Blob;
			if (Certificate.SaveKeyToBufferMS(out Blob) != 0)
				throw new SBCustomCertStorage.EElCertStorageError("Unable to export private key");
			IntPtr Prov = IntPtr.Zero;
			if (W.CryptAcquireContext(ref Prov, Info.pwszContainerName, Info.pwszProvName, Info.dwProvType, W.CRYPT_NEWKEYSET | Info.dwFlags) == 0)
				throw new SBCustomCertStorage.EElCertStorageError("Unable to create key container");
			IntPtr BlobPtr = Marshal.AllocHGlobal(Blob.Length);
			try
			{
				Marshal.Copy(Blob, 0, BlobPtr, Blob.Length);
				IntPtr Key = IntPtr.Zero;
				uint Flags = (Exportable ? (uint)W.CRYPT_EXPORTABLE : 0) | (Protected ? (uint)W.CRYPT_USER_PROTECTED : 0);
				if (W.CryptImportKey(Prov, BlobPtr, (uint)Blob.Length, IntPtr.Zero, Flags, ref Key) == 0)
					throw new SBCustomCertStorage.EElCertStorageError("Unable to import private key");
				W.CryptDestroyKey(Key);
			}
			finally
			{
				Marshal.FreeHGlobal(BlobPtr);
				W.CryptReleaseContext(Prov, 0);
			}
		}

		/// <summary>Whether the CryptoAPI key's public part (a PUBLICKEYBLOB) has this RSA modulus and exponent.</summary>
		[System.Security.SecurityCritical]
		protected bool KeyMatches(IntPtr Key, uint KeySpec, byte[] Modulus, byte[] Exponent)
		{
			uint Len = 0;
			if (W.CryptExportKey(Key, IntPtr.Zero, W.PUBLICKEYBLOB, 0, IntPtr.Zero, ref Len) == 0)
				return false;
			IntPtr Buf = Marshal.AllocHGlobal((int)Len);
			byte[] Blob = new byte[Len];
			try
			{
				if (W.CryptExportKey(Key, IntPtr.Zero, W.PUBLICKEYBLOB, 0, Buf, ref Len) == 0)
					return false;
				Marshal.Copy(Buf, Blob, 0, (int)Len);
			}
			finally
			{
				Marshal.FreeHGlobal(Buf);
			}
			// BLOBHEADER (8 bytes), RSAPUBKEY (magic, bit length, public exponent), then the modulus little-endian.
			int Bits = BitConverter.ToInt32(Blob, 12);
			byte[] Mod = new byte[Bits / 8];
			Array.Copy(Blob, 20, Mod, 0, Mod.Length);
			Array.Reverse(Mod);
			byte[] Exp = SBUtils.__Global.TrimLeadingZeros(new byte[] { Blob[19], Blob[18], Blob[17], Blob[16] });
			return SBUtils.__Global.CompareContent(SBUtils.__Global.TrimLeadingZeros(Mod), Modulus) && SBUtils.__Global.CompareContent(Exp, Exponent);
		}

		public partial class MetaClass
		{
			/// <summary>Windows' certificate import wizard; true when the user completed it.</summary>
			public virtual bool ImportWizard(IntPtr Owner)
			{
				return W.CryptUIWizImport(0, Owner, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero) != 0;
			}
		}
	}
}
