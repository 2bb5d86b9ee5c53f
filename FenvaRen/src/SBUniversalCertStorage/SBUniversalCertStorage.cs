/*
 * Keeps a list of X.509 certificates stored as objects in the key storage's container, with one
 * context per stored certificate object. RefreshContent reconciles FCertContexts with the
 * container's current listing: contexts whose objects disappeared are invalidated and parked in
 * FCertOrphanage until InternalClose frees both lists. Add first stores the certificate's key
 * through AddKey, then saves the encoded certificate with ID, label, subject, issuer and serial
 * number properties, and appends a context for it. The Find methods ask the container for matching
 * object IDs and map them back to indices in FCertContexts, which all index-based members use.
 */
using System.Runtime.InteropServices;
using SBX509;
using System;
using SBCustomCrypto;
using SBUtils;
using System.Collections;
using SBCryptoProv;
using SBStringList;
using SBRDN;
using SBUniversalKeyStorage;
using static SBUtils.__Global;
using static SBCryptoProv.__Global;
using static SBStrUtils.__Global;
using static SBUniversalCertStorage.__Global;

namespace SBUniversalCertStorage
{
	/// <summary>
	/// Error codes and messages for certificate storage failures; Add raises
	/// ERROR_KS_FAILED_TO_ADD_KEY and ERROR_KS_FAILED_TO_ADD_CERT with the matching messages.
	/// </summary>
	[ComVisible(true)]
	public class __Global
	{
		public const int ERROR_KS_MOD_CERTSTORAGE = 0x200;
		public const int ERROR_KS_CERT_NOT_FOUND = 152065;
		public const int ERROR_KS_OBJECT_NOT_A_CERT = 152066;
		public const int ERROR_KS_FAILED_TO_ADD_KEY = 152067;
		public const int ERROR_KS_FAILED_TO_ADD_CERT = 152068;
		public const int ERROR_KS_UNSUPPORTED_CERT_ALGORITHM = 152069;
		public const string SCertNotFound = "Certificate with the provided ID not found in the storage";
		public const string SObjectNotACert = "Object is not a certificate";
		public const string SFailedToAddKey = "Failed to add key";
		public const string SFailedToAddCert = "Failed to add certificate";
	}

	[ComVisible(true)]
	public class Unit : __Global
	{
	}

	[ComVisible(true)]
	public class TElUniversalCertStorage : TElUniversalKeyStorage
	{
		[ComVisible(true)]
		new public class MetaClass : TElUniversalKeyStorage.MetaClass
		{
			internal static readonly MetaClass fInstance;

			public MetaClass() : base()
			{
			}

			static MetaClass()
			{
				fInstance = new MetaClass();
			}

			public override object @new()
			{
				return new TElUniversalCertStorage();
			}

			public static new MetaClass Instance {
				get { return fInstance; }
			}

			public override Type ActualType { get { return typeof(TElUniversalCertStorage); } }
		}

		/// <summary>
		/// Live contexts, one per certificate object; public indices refer to positions in this
		/// list.
		/// </summary>
		protected internal ArrayList FCertContexts;
		/// <summary>
		/// Contexts invalidated by RefreshContent; they are only freed in InternalClose.
		/// </summary>
		protected internal ArrayList FCertOrphanage;

		protected internal override void InternalOpen(string ID)
		{
			base.InternalOpen(ID);
		}

		/// <summary>
		/// Frees every context in both lists; the finally block clears the lists and closes the
		/// base storage even if a Free throws, so no freed context stays listed.
		/// </summary>
		protected internal override void InternalClose()
		{
			try
			{
				{
					// The t/i do-while runs i from 0 to Count-1 and is skipped entirely when the
					// list is empty.
					int t = FCertContexts.Count - 1;
					int i = 0;
					if (i <= t)
					{
						t ++;
						do
						{
							(FCertContexts[i] as TElUniversalCertStorageContext).Free();
							i++;
						} while (i != t);
					}
				}

				{
					int t = FCertOrphanage.Count - 1;
					int i = 0;
					if (i <= t)
					{
						t ++;
						do
						{
							(FCertOrphanage[i] as TElUniversalCertStorageContext).Free();
							i++;
						} while (i != t);
					}
				}
			}
			finally
			{
				FCertContexts.Clear();
				FCertOrphanage.Clear();
				base.InternalClose();
			}
		}

		/// <summary>
		/// Reconciles contexts with the container: contexts for A and B checked against a listing
		/// of B and C keep B, orphan A and add a new context for C.
		/// </summary>
		protected internal override void RefreshContent()
		{
			base.RefreshContent();
			TElStringList KeyIDs = new TElStringList();
			try
			{
				// Lists every certificate object, with no property filter.
				FContainer.ListObjects(KeyIDs, (byte[])SB_OBJTYPE_X509CERTIFICATE, "", (TElCPParameters)null);
				int i = 0;
				TElUniversalCertStorageContext Context;
				int p;
				// i advances only on a match, because RemoveAt shifts the next context into slot
				// i.
				while (true)
				{
					if (i >= FCertContexts.Count)
					break;
					Context = FCertContexts[i] as TElUniversalCertStorageContext;
					p = KeyIDs.IndexOf(Context.ObjectID);
					if (p < 0)
					{
						Context.Invalidate();
						FCertOrphanage.Add(Context);
						FCertContexts.RemoveAt(i);
					}
					else
					{
						// Matched IDs are removed, so KeyIDs ends up holding only objects that
						// have no context yet.
						KeyIDs.RemoveAt(p);
						i++;
					}
				}
				int t = KeyIDs.Count - 1;
				i = 0;

				if (i <= t)
				{
					t ++;
					do
					{
						Context = new TElUniversalCertStorageContext(this, FContainer, KeyIDs[i]);
						FCertContexts.Add(Context);
						i++;
					} while (i != t);
				}
			}
			finally
			{
				// KeyIDs is freed even if listing or context creation throws.
				object _copy_ = KeyIDs; FreeAndNil(ref _copy_); KeyIDs = (TElStringList)_copy_;
			}
		}

		protected internal TElX509Certificate GetCertificate(int Index)
		{
			return (FCertContexts[Index] as TElUniversalCertStorageContext).Certificate;
		}

		protected internal byte[] GetCertificateID(int Index)
		{
			return (FCertContexts[Index] as TElUniversalCertStorageContext).CertificateKeyID;
		}

		protected internal int GetCertificateCount()
		{
			return FCertContexts.Count;
		}

		/// <summary>
		/// Returns the new context's position from ArrayList.Add, the same index the Certificates
		/// indexer uses.
		/// </summary>
		protected internal int CreateAndAddCertificateContext(string CertID)
		{
			TElUniversalCertStorageContext Ctx = new TElUniversalCertStorageContext(this, FContainer, CertID);
			return FCertContexts.Add(Ctx);
		}

		public TElUniversalCertStorage() : base()
		{
			FCertContexts = new ArrayList();
			FCertOrphanage = new ArrayList();
		}

		/// <summary>
		/// Closes first when a container is open, so the contexts are freed before the lists
		/// themselves; base.Destroy runs even if that fails.
		/// </summary>
		public override void Destroy()
		{
			TElUniversalCertStorage __self = this;
			try
			{
				if (FContainer != null)
				__self.Close();
				object _copy_ = FCertContexts; FreeAndNil(ref _copy_); FCertContexts = (ArrayList)_copy_;
				_copy_ = FCertOrphanage; FreeAndNil(ref _copy_); FCertOrphanage = (ArrayList)_copy_;
			}
			finally
			{
				base.Destroy();
			}
		}

		/// <summary>
		/// Defaults to copying the private key and passing an empty KeyID to AddKey.
		/// </summary>
		public int Add(TElX509Certificate Cert)
		{
			TElUniversalCertStorage __self = this;
			return __self.Add(Cert, true, EmptyArray());
		}

		public int Add(TElX509Certificate Cert, bool CopyPrivateKey)
		{
			TElUniversalCertStorage __self = this;
			return __self.Add(Cert, CopyPrivateKey, EmptyArray());
		}

		public int Add(TElX509Certificate Cert, bool CopyPrivateKey, byte[] KeyID)
		{
			TElUniversalCertStorage __self = this;
			byte[] Buffer = null;
			int InternalIndex = -1;

			// The key is stored first; a negative index means AddKey failed and nothing for the
			// certificate is stored.
			int KeyIndex = __self.AddKey(Cert.KeyMaterial, CopyPrivateKey, KeyID);
			if (KeyIndex < 0)
			throw new EElUniversalCertStorageError(ERROR_KS_FAILED_TO_ADD_KEY, SFailedToAddKey);

			// The stored key's ID is attached to the certificate object so Find(KeyID) can match
			// it.
			byte[] KeyCertID = __self.get_KeyIDs(KeyIndex);
			TElCPParameters Params = new TElCPParameters();
			try
			{
				// An empty key ID is left out of the properties.
				if ((KeyCertID != null ? (int)(KeyCertID).Length : 0) > 0)
				Params.Add((byte[])SB_KEYPROP_ID, KeyCertID, 0);
				// Buffer starts null with Len 0; after each SaveToBuffer call the array is resized
				// to the Len it reports, and the second call saves into the sized buffer.
				int Len = 0;
				Cert.SaveToBuffer(ref Buffer, ref Len);
				SetLength(ref Buffer, Len);

				Cert.SaveToBuffer(ref Buffer, ref Len);
				SetLength(ref Buffer, Len);

				// The label is the issuer and subject common names joined by " | ", for example
				// "Root CA | Server".
				Params.Add((byte[])SB_KEYPROP_LABEL, StrToUTF8(Cert.IssuerName.CommonName + " | " + Cert.SubjectName.CommonName), 0);

				Params.Add((byte[])SB_KEYPROP_SUBJECT, Cert.WriteSubject(), 0);
				Params.Add((byte[])SB_KEYPROP_ISSUER, Cert.WriteIssuer(), 0);
				Params.Add((byte[])SB_KEYPROP_SERIAL_NUMBER, Cert.WriteSerialNumber(), 0);
				// An empty returned ID counts as failure and raises ERROR_KS_FAILED_TO_ADD_CERT.
				string AdditionalID = FContainer.AddObject((byte[])SB_OBJTYPE_X509CERTIFICATE, Buffer, 0, (Buffer != null ? (int)(Buffer).Length : 0), Params);
				if ((AdditionalID != null ? (int)(AdditionalID).Length : 0) > 0)
				{
					TElUniversalCertStorageContext Ctx = new TElUniversalCertStorageContext(this, FContainer, AdditionalID);
					// The returned index is the new certificate's position in FCertContexts.
					InternalIndex = FCertContexts.Add(Ctx);
				}
				else
				throw new EElUniversalCertStorageError(ERROR_KS_FAILED_TO_ADD_CERT, SFailedToAddCert);
			}
			finally
			{
				// Params is freed on both success and failure.
				object _copy_ = Params; FreeAndNil(ref _copy_); Params = (TElCPParameters)_copy_;
			}

			return InternalIndex;
		}

		/// <summary>
		/// Deletes the container object first, so if that throws the context stays listed; the
		/// finally drops the list entry even if Free throws, and later indices shift down by one.
		/// </summary>
		public void Remove(int Index)
		{
			FContainer.RemoveObject((FCertContexts[Index] as TElUniversalCertStorageContext).FObjectID, (TElCPParameters)null);
			try
			{
				(FCertContexts[Index] as TElUniversalCertStorageContext).Free();
			}
			finally
			{
				FCertContexts.RemoveAt(Index);
			}
		}

		/// <summary>
		/// Always removes index 0, so the shifting done by Remove cannot skip entries; each removal
		/// also deletes the container object.
		/// </summary>
		public void Clear()
		{
			TElUniversalCertStorage __self = this;
			while (true)
			{
				if (!(FCertContexts.Count > 0))
				break;
				__self.Remove(0);
			}
		}

		/// <summary>
		/// Asks the container for certificate objects whose ID property equals KeyID, then returns
		/// the first index from StartFrom on whose context's object ID is in that set, or -1; a
		/// StartFrom at or past Count returns -1.
		/// </summary>
		public int Find(byte[] KeyID, int StartFrom)
		{
			TElUniversalCertStorage __self = this;
			int Result = -1;
			TElStringList IDs = new TElStringList();
			try
			{
				TElCPParameters Params;
				Params = new TElCPParameters();
				try
				{
					Params.Add((byte[])SB_KEYPROP_ID, KeyID, 0);
					int ctr = FContainer.ListObjects(IDs, (byte[])SB_OBJTYPE_X509CERTIFICATE, "", Params);
					int t = __self.Count - 1;
					int i = StartFrom;
					if (i <= t)
					{
						t ++;
						do
						{
							int t1 = IDs.Count - 1;
							int j = 0;
							if (j <= t1)
							{
								t1++;
								do
								{
									if (StringEquals((FCertContexts[i] as TElUniversalCertStorageContext).FObjectID, IDs[j]))
									{
										Result = i;
										// This break leaves only the inner loop; the Result check
										// below ends the outer one.
										break;
									}
									j++;
								} while (j != t1);
							}
							if (Result >= 0)
							break;
							i++;
						} while (i != t);
					}
				}
				finally
				{
					object _copy_ = Params; FreeAndNil(ref _copy_); Params = (TElCPParameters)_copy_;
				}
			}
			finally
			{
				object _copy_ = IDs; FreeAndNil(ref _copy_); IDs = (TElStringList)_copy_;
			}
			return Result;
		}

		public int Find(byte[] KeyID)
		{
			TElUniversalCertStorage __self = this;
			return __self.Find(KeyID, 0);
		}

		/// <summary>
		/// Same index scan as Find(KeyID), with the container filtered on the subject property set
		/// to Subject.SaveToBuffer().
		/// </summary>
		public int Find(TElRelativeDistinguishedName Subject, int StartFrom)
		{
			TElUniversalCertStorage __self = this;
			int Result = -1;
			byte[] SubjBuf = Subject.SaveToBuffer();
			TElStringList IDs = new TElStringList();
			try
			{
				TElCPParameters Params;
				Params = new TElCPParameters();
				try
				{
					Params.Add((byte[])SB_KEYPROP_SUBJECT, SubjBuf, 0);
					int ctr = FContainer.ListObjects(IDs, (byte[])SB_OBJTYPE_X509CERTIFICATE, "", Params);
					int t = __self.Count - 1;
					int i = StartFrom;
					if (i <= t)
					{
						t ++;
						do
						{
							int t1 = IDs.Count - 1;
							int j = 0;
							if (j <= t1)
							{
								t1++;
								do
								{
									if (StringEquals((FCertContexts[i] as TElUniversalCertStorageContext).FObjectID, IDs[j]))
									{
										Result = i;
										break;
									}
									j++;
								} while (j != t1);
							}
							if (Result >= 0)
							break;
							i++;
						} while (i != t);
					}
				}
				finally
				{
					object _copy_ = Params; FreeAndNil(ref _copy_); Params = (TElCPParameters)_copy_;
				}
			}
			finally
			{
				object _copy_ = IDs; FreeAndNil(ref _copy_); IDs = (TElStringList)_copy_;
			}
			return Result;
		}

		public int Find(TElRelativeDistinguishedName Subject)
		{
			TElUniversalCertStorage __self = this;
			return __self.Find(Subject, 0);
		}

		/// <summary>
		/// Unlike the Find methods, reads the attribute from each context in turn and compares the
		/// bytes locally; dummy receives the protected flag, which is ignored.
		/// </summary>
		public int FindCertByAttribute(byte[] AttrID, byte[] AttrValue, int StartFrom = 0)
		{
			TElUniversalCertStorage __self = this;
			bool dummy = false;
			int Result = -1;
			int t = __self.Count - 1;
			int i = StartFrom;
			if (i <= t)
			{
				t ++;
				do
				{
					if (CompareContent((FCertContexts[i] as TElUniversalCertStorageContext).GetAttribute(AttrID, ref dummy, EmptyArray()), AttrValue))
					{
						Result = i;
						break;
					}
					i++;
				} while (i != t);
			}
			return Result;
		}

		/// <summary>
		/// Protected returns the attribute's protected flag, and Default is passed through to the
		/// context's GetAttribute.
		/// </summary>
		public byte[] GetCertAttribute(int Index, byte[] AttrID, ref bool Protected, byte[] Default = null)
		{
			return (FCertContexts[Index] as TElUniversalCertStorageContext).GetAttribute(AttrID, ref Protected, Default);
		}

		public void SetCertAttribute(int Index, byte[] AttrID, byte[] AttrValue, bool Protected)
		{
			(FCertContexts[Index] as TElUniversalCertStorageContext).SetAttribute(AttrID, AttrValue, Protected);
		}

		/// <summary>
		/// IndexerName exposes the indexer as Certificates to languages that use named indexed
		/// properties.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("Certificates")] 
		public TElX509Certificate this[int Index]
		{
			get { TElUniversalCertStorage __self = this; return __self.GetCertificate(Index); }
		}

		/// <summary>
		/// SpecialName marks this as the accessor of an indexed CertificateIDs property; it returns
		/// the key ID held by the context at Index.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public byte[] get_CertificateIDs(int Index)
		{
			TElUniversalCertStorage __self = this;
			return __self.GetCertificateID(Index);
		}

		public int Count { get { TElUniversalCertStorage __self = this; return __self.GetCertificateCount(); } }

		public override TElUniversalKeyStorage.MetaClass GetMetaClass()
		{
			return TElUniversalCertStorage.MetaClass.fInstance;
		}
	}

	/// <summary>
	/// Every constructor forwards its arguments unchanged to EElUniversalKeyStorageError.
	/// </summary>
	[ComVisible(true)]
	public class EElUniversalCertStorageError : EElUniversalKeyStorageError
	{
		public EElUniversalCertStorageError(string AMessage) : base(AMessage)
		{
		}

		public EElUniversalCertStorageError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
		{
		}

		public EElUniversalCertStorageError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage)
		{
		}

		public EElUniversalCertStorageError(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException)
		{
		}

		public EElUniversalCertStorageError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{
		}

		public EElUniversalCertStorageError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}

		public EElUniversalCertStorageError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}

		public EElUniversalCertStorageError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElUniversalCertStorageError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElUniversalCertStorageError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElUniversalCertStorageError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElUniversalCertStorageError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EElUniversalCertStorageError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EElUniversalCertStorageError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{
		}

		public EElUniversalCertStorageError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EElUniversalCertStorageError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EElUniversalCertStorageError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElUniversalCertStorageError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElUniversalCertStorageError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
	}

} // namespace SBUniversalCertStorage
