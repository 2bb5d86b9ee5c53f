/*
 * Represents one object stored on a PKCS#11 token as a generic crypto-provider object. Its state
 * is a session handle and an object handle. Most operations follow the same path: GetModule, then
 * GetSession to turn the session handle into a live session, then AcquireObject on the object
 * handle, then read or change that object and release it in a finally block. DropObject and
 * Persistentiate wrap their token writes in the provider's EnterCS/LeaveCS pair. Properties expose
 * the handles, the object type and the ID as byte buffers, and a companion exception type carries
 * numbered error codes.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

namespace SBCryptoProvPKCS11
{
	
	/// <summary>
	/// Object wrapper that the PKCS#11 provider builds through its MetaClass; it can only work with
	/// a TElPKCS11CryptoProvider, because GetModule rejects any other provider.
	/// </summary>
	[ComVisible(true)]
	public class TElPKCS11CryptoObject : SBCryptoProv.TElCustomCryptoObject
	{

		/// <summary>
		/// Must equal the Handle of one of the module's sessions, otherwise GetSession throws;
		/// Reset sets it to 0.
		/// </summary>
		protected internal uint FSessionHandle;

		/// <summary>
		/// Zero means "no object": GetObjectHandle returns an empty string, DropObject returns at
		/// once and Persistentiate throws 88120.
		/// </summary>
		protected internal uint FHandle;

		/// <summary>
		/// Reset sets this to uint.MaxValue, which equals neither the data nor the certificate
		/// class constant, so a fresh object reports SB_OBJTYPE_UNKNOWN, GetData returns an empty
		/// array and PutData throws.
		/// </summary>
		protected internal uint FObjectClass;

		/// <summary>
		/// Cache of the token's CKA_ID attribute, filled on the first SB_OBJPROP_ID read while it
		/// is empty; Reset empties it.
		/// </summary>
		protected internal byte[] FKeyID;

		/// <summary>
		/// When true, DropObject deletes the token object; when false, it only forgets the handle
		/// and the token object stays.
		/// </summary>
		protected internal bool FDisposeTokenObject;

		/// <summary>
		/// Throws 88105 both when the owning provider is not a PKCS#11 provider and when its module
		/// is null.
		/// </summary>
		[SecuritySafeCritical]
		protected internal SBPKCS11Base.TElPKCS11Module GetModule()
		{
			SBPKCS11Base.TElPKCS11Module result = null;
			if (FCryptoProvider is TElPKCS11CryptoProvider && (FCryptoProvider as TElPKCS11CryptoProvider).FModule != null)
			{
				result = (FCryptoProvider as TElPKCS11CryptoProvider).FModule;
			}
			if (result == null)
			{
				throw new EElPKCS11CryptoProviderError(88105, "PKCS#11 module not found");
			}
			return result;
		}

		/// <summary>
		/// Searches the module's sessions one by one for the one whose Handle equals
		/// FSessionHandle, and throws 88104 if none matches.
		/// </summary>
		[SecuritySafeCritical]
		protected internal SBPKCS11Base.TElPKCS11SessionInfo GetSession()
		{
			SBPKCS11Base.TElPKCS11SessionInfo result = default(SBPKCS11Base.TElPKCS11SessionInfo);

			int i = 0;
			SBPKCS11Base.TElPKCS11Module module = GetModule();
			// For SessionCount 3, count starts at 2 and is raised to 3, so the do-while visits
			// indices 0, 1 and 2. For SessionCount 0, count is -1, the loop is skipped and the
			// method throws.
			int count = module.SessionCount - 1;
			i = 0;
			if (i <= count)
			{
				count++;
				do
				{
					if (module[i].Handle == FSessionHandle)
					{
						result = module[i];
						break;
					}
					i++;
				}
				while (i != count);
			}
			if (result == null)
			{
				throw new EElPKCS11CryptoProviderError(88104, "PKCS#11 session not found");
			}
			return result;
		}

		protected internal override bool GetIsExportable()
		{
			return true;
		}

		protected internal override bool GetIsPersistent()
		{
			return true;
		}

		/// <summary>
		/// Converts the handle through GetStringFromInt64; handle 0 becomes "" and not the text of
		/// zero.
		/// </summary>
		protected internal override string GetObjectHandle()
		{
			string result = default(string);
			if (FHandle != 0)
			{
				result = SBCryptoProvUtils.__Global.GetStringFromInt64((long) FHandle);
			}
			else
			{
				result = "";
			}
			return result;
		}

		/// <summary>
		/// Returns 0 when AcquireObject finds no object, but GetSession still throws first if the
		/// session is gone.
		/// </summary>
		protected internal override long GetSize()
		{
			long result = 0;
			SBPKCS11Base.TElPKCS11Object _object = null;

			SBPKCS11Base.TElPKCS11SessionInfo session = GetSession();
			_object = session.AcquireObject(FHandle);
			if (_object != null)
			{
				try
				{
					result = _object.ObjectSize;
				}
				finally
				{
					session.ReleaseObject(ref _object);
				}
			}
			else
			{
				result = 0;
			}
			return result;
		}

		/// <summary>
		/// Deletes the token object only if this wrapper owns it; in every case the handle ends up
		/// as 0.
		/// </summary>
		[SecuritySafeCritical]
		protected internal void DropObject()
		{
			if (FHandle == 0)
			{
				return;
			}
			if (FDisposeTokenObject)
			{
				// The session lookup runs before the critical section is entered, so a missing
				// session throws without taking the lock.
				SBPKCS11Base.TElPKCS11SessionInfo session = GetSession();
				(FCryptoProvider as TElPKCS11CryptoProvider).EnterCS();
				try
				{
					SBPKCS11Base.TElPKCS11Object _object = session.AcquireObject(FHandle);
					try
					{
						session.RemoveObject(_object);
					}
					finally
					{
						// These are cleared even if RemoveObject throws, so a later DropObject
						// returns early and does not try the removal again.
						FHandle = 0;
						FDisposeTokenObject = false;
					}
				}
				finally
				{
					(FCryptoProvider as TElPKCS11CryptoProvider).LeaveCS();
				}
			}
			else
			{
				FHandle = 0;
			}
		}

		/// <summary>
		/// Sets the base class's container field directly; nothing else is checked or changed.
		/// </summary>
		protected internal void SetKeyContainer(SBCryptoProv.TElCustomCryptoKeyContainer Container)
		{
			FKeyContainer = Container;
		}

		/// <summary>
		/// Reset leaves the new object empty: no handles, class uint.MaxValue, empty ID.
		/// </summary>
		public TElPKCS11CryptoObject(SBCryptoProv.TElCustomCryptoProvider CryptoProvider) : base(CryptoProvider)
		{
			Reset();
		}

		/// <summary>
		/// The provider creates the copy and the object class is copied. For a normal session both
		/// handles go through SetObjectProp. For an on-demand session the copy first drops any
		/// token object it owns and then takes the handles directly. Neither branch copies
		/// FDisposeTokenObject or FKeyID.
		/// </summary>
		public override SBCryptoProv.TElCustomCryptoObject Clone(SBCryptoProv.TElCPParameters Params = null)
		{
			SBCryptoProv.TElCustomCryptoObject result = default(SBCryptoProv.TElCustomCryptoObject);

			SBCryptoProv.TElCustomCryptoObject _object = CryptoProvider.CreateObject(Params);
			TElPKCS11CryptoObject nObject = _object as TElPKCS11CryptoObject;
			nObject.FObjectClass = FObjectClass;
			if (!GetSession().IsOnDemandSession)
			{
				_object.SetObjectProp((byte[]) SBCryptoProv.__Global.SB_OBJPROP_PKCS11_SESSION_HANDLE, SBCryptoProvUtils.__Global.GetBufferFromInt64((long) FSessionHandle));
				_object.SetObjectProp((byte[]) SBCryptoProv.__Global.SB_OBJPROP_PKCS11_OBJ_HANDLE, SBCryptoProvUtils.__Global.GetBufferFromInt64((long) FHandle));
			}
			else
			{
				if (nObject.FDisposeTokenObject)
				{
					nObject.DropObject();
				}
				nObject.FSessionHandle = FSessionHandle;
				nObject.FHandle = FHandle;
			}
			result = _object;
			return result;
		}

		/// <summary>
		/// Only resets the fields; unlike DropObject, it never removes a token object.
		/// </summary>
		public override void Clear()
		{
			Reset();
		}

		public override void Reset()
		{
			FDisposeTokenObject = false;
			FSessionHandle = 0;
			FHandle = 0;
			FObjectClass = uint.MaxValue;
			SBUtils.__Global.SetLength(ref FKeyID, 0);
		}

		/// <summary>
		/// Copies a session object to a token object and points FHandle at the copy. It throws
		/// 88109 if the object is already on the token and 88120 if there is no handle. Both object
		/// references are released whether or not the copy succeeds.
		/// </summary>
		public override void Persistentiate(SBCryptoProv.TElCPParameters Params = null)
		{
			SBPKCS11Base.TElPKCS11Object s2 = null;
			SBPKCS11Base.TElPKCS11Object d = null;

			SBPKCS11Base.TElPKCS11SessionInfo session = GetSession();
			if (FHandle != 0)
			{
				d = null;
				s2 = session.AcquireObject(FHandle);
				try
				{
					if (s2.Token)
					{
						throw new EElPKCS11CryptoProviderError(88109, "Object is already persistent");
					}
					(FCryptoProvider as TElPKCS11CryptoProvider).EnterCS();
					try
					{
						session.CopyObject(s2, true, true, true, null, ref d);
						// From here on this wrapper refers to the new copy; the original session
						// object is no longer tracked by this wrapper.
						FHandle = d.Handle;
					}
					finally
					{
						(FCryptoProvider as TElPKCS11CryptoProvider).LeaveCS();
					}
				}
				finally
				{
					session.ReleaseObject(ref s2);
					session.ReleaseObject(ref d);
				}
			}
			else
			{
				throw new EElPKCS11CryptoProviderError(88120, "Object has not been initialized");
			}
		}

		/// <summary>
		/// Update and Commit do nothing for PKCS#11 objects.
		/// </summary>
		public override void Update(SBCryptoProv.TElCPParameters Params = null)
		{
		}

		public override void Commit(SBCryptoProv.TElCPParameters Params = null)
		{
		}

		/// <summary>
		/// PropID is matched by content against the known property IDs, and any unknown ID returns
		/// Default. Handles are returned as Int64 buffers, so handle 5 becomes the buffer for the
		/// value 5.
		/// </summary>
		public override byte[] GetObjectProp(byte[] PropID, byte[] Default = null)
		{
			byte[] result = default(byte[]);
			if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_OBJPROP_PKCS11_OBJ_HANDLE))
			{
				result = SBCryptoProvUtils.__Global.GetBufferFromInt64((long) FHandle);
			}
			else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_OBJPROP_PKCS11_SESSION_HANDLE))
			{
				result = SBCryptoProvUtils.__Global.GetBufferFromInt64((long) FSessionHandle);
			}
			else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_OBJPROP_OBJECT_TYPE))
			{
				// Only the data and certificate classes have their own type IDs; every other
				// class, including the reset value, maps to unknown.
				if (FObjectClass == SBPKCS11.__Global.CKO_DATA)
				{
					result = (byte[]) SBCryptoProv.__Global.SB_OBJTYPE_DATA;
				}
				else if (FObjectClass == SBPKCS11.__Global.CKO_CERTIFICATE)
				{
					result = (byte[]) SBCryptoProv.__Global.SB_OBJTYPE_X509CERTIFICATE;
				}
				else
				{
					result = (byte[]) SBCryptoProv.__Global.SB_OBJTYPE_UNKNOWN;
				}
			}
			else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_OBJPROP_ID))
			{
				// The ID is fetched from the token only while the cache is empty and a handle
				// exists. It is read using the provider's FModule and FSessionHandle fields, not
				// this object's session handle.
				if ((FKeyID == null ? 0 : ((System.Array) FKeyID).Length) == 0 && FHandle != 0)
				{
					try
					{
						FKeyID = SBPKCS11Base.TElPKCS11Utils.GetObjectAttribute((FCryptoProvider as TElPKCS11CryptoProvider).FModule, (FCryptoProvider as TElPKCS11CryptoProvider).FSessionHandle, FHandle, SBPKCS11.__Global.CKA_ID);
					}
					catch (Exception E)
					{
						// Exceptions for which DefaultExceptionHandler returns false are
						// swallowed; FKeyID then stays empty and an empty ID is returned.
						if (SBUtils.__Global.DefaultExceptionHandler(E))
						{
							throw;
						}
					}
				}
				result = SBUtils.__Global.CloneArray(FKeyID);
			}
			else
			{
				result = Default;
			}
			return result;
		}

		/// <summary>
		/// Only the two handle properties are stored; other IDs are ignored silently. The (uint)
		/// cast keeps the low 32 bits, so a buffer holding 0x100000005 sets the handle to 5.
		/// </summary>
		public override void SetObjectProp(byte[] PropID, byte[] Value)
		{
			if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_OBJPROP_PKCS11_OBJ_HANDLE))
			{
				FHandle = (uint) SBCryptoProvUtils.__Global.GetInt64PropFromBuffer(Value, 0);
			}
			else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_OBJPROP_PKCS11_SESSION_HANDLE))
			{
				FSessionHandle = (uint) SBCryptoProvUtils.__Global.GetInt64PropFromBuffer(Value, 0);
			}
		}

		/// <summary>
		/// Attributes are not supported: Protected is always false and the caller's Default comes
		/// back unchanged.
		/// </summary>
		public override byte[] GetObjectAttribute(byte[] AttrID, ref bool Protected, byte[] Default = null)
		{
			Protected = false;
			return Default;
		}

		public override void SetObjectAttribute(byte[] AttrID, byte[] AttrValue, bool Protected)
		{
		}

		/// <summary>
		/// For classes other than data and certificate the result is an empty array, and no lookup
		/// is made. A missing handle throws 88119. An acquired object that is neither a data object
		/// nor an X.509 certificate object also yields an empty array.
		/// </summary>
		public override byte[] GetData()
		{
			byte[] result = null;

			result = SBUtils.__Global.EmptyArray();
			if (FObjectClass == SBPKCS11.__Global.CKO_DATA || FObjectClass == SBPKCS11.__Global.CKO_CERTIFICATE)
			{
				SBPKCS11Base.TElPKCS11SessionInfo session = GetSession();
				SBPKCS11Base.TElPKCS11Object _object = session.AcquireObject(FHandle);
				if (_object == null)
				{
					throw new EElPKCS11CryptoProviderError(88119, "Object with the provided handle was not found");
				}
				try
				{
					if (_object is SBPKCS11Base.TElPKCS11DataObject)
					{
						result = (_object as SBPKCS11Base.TElPKCS11DataObject).Value;
					}
					else if (_object is SBPKCS11Base.TElPKCS11X509CertificateObject)
					{
						result = (_object as SBPKCS11Base.TElPKCS11X509CertificateObject).Value;
					}
				}
				finally
				{
					session.ReleaseObject(ref _object);
				}
			}
			return result;
		}

		public override void GetData(System.IO.Stream Stream)
		{
			// The byte array from GetData is released once it has been written to the stream.
			byte[] Data = GetData();
			try
			{
				Stream.Write(Data, 0, Data == null ? 0 : ((System.Array) Data).Length);
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref Data);
			}
		}

		public override void PutData(System.IO.Stream Data)
		{
			byte[] arr = null;

			// The buffer is sized from the stream's total Length and filled by one Read call from
			// the current position, so the stream must report its Length.
			SBUtils.__Global.SetLength(ref arr, (int) Data.Length);
			try
			{
				Data.Read(arr, 0, arr == null ? 0 : ((System.Array) arr).Length);
				PutData(arr, 0, arr == null ? 0 : ((System.Array) arr).Length);
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref arr);
			}
		}

		/// <summary>
		/// Only data-class objects can be written, and their Value is replaced by the Count bytes
		/// starting at StartIndex. Any other class throws 88124. An acquired object that is not a
		/// TElPKCS11DataObject is left unchanged, and no error is raised.
		/// </summary>
		public override void PutData(byte[] Data, int StartIndex, int Count)
		{
			SBPKCS11Base.TElPKCS11Object PKCS11Object = null;

			if (FObjectClass == SBPKCS11.__Global.CKO_DATA)
			{
				SBPKCS11Base.TElPKCS11SessionInfo session = GetSession();
				PKCS11Object = session.AcquireObject(FHandle);
				if (PKCS11Object == null)
				{
					throw new EElPKCS11CryptoProviderError(88119, "Object with the provided handle was not found");
				}
				try
				{
					if (PKCS11Object is SBPKCS11Base.TElPKCS11DataObject)
					{
						(PKCS11Object as SBPKCS11Base.TElPKCS11DataObject).Value = SBUtils.__Global.CloneArray(Data, StartIndex, Count);
					}
				}
				finally
				{
					session.ReleaseObject(ref PKCS11Object);
				}
			}
			else
			{
				throw new EElPKCS11CryptoProviderError(88124, "Cannot change object");
			}
		}

		public override SBCryptoProv.TElCustomCryptoObject.MetaClass GetMetaClass()
		{
			return MetaClass.fInstance;
		}

		public class MetaClass : SBCryptoProv.TElCustomCryptoObject.MetaClass
		{
			internal new static readonly MetaClass fInstance;

			public MetaClass()
			{
			}

			public static new MetaClass Instance
			{
				get { return fInstance; }
			}

			public override Type ActualType
			{
				get { return typeof(TElPKCS11CryptoObject); }
			}

			static MetaClass()
			{
				fInstance = new MetaClass();
			}

			public override object @new(SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				return new TElPKCS11CryptoObject(CryptoProvider);
			}
		}
	}

	/// <summary>
	/// Exception type for PKCS#11 provider errors. Each constructor passes its error codes, message
	/// format and parameters unchanged to EElCryptoProviderError.
	/// </summary>
	[ComVisible(true)]
	public class EElPKCS11CryptoProviderError : SBCryptoProv.EElCryptoProviderError
	{
		public EElPKCS11CryptoProviderError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElPKCS11CryptoProviderError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElPKCS11CryptoProviderError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElPKCS11CryptoProviderError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EElPKCS11CryptoProviderError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EElPKCS11CryptoProviderError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{
		}

		public EElPKCS11CryptoProviderError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EElPKCS11CryptoProviderError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EElPKCS11CryptoProviderError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElPKCS11CryptoProviderError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElPKCS11CryptoProviderError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElPKCS11CryptoProviderError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElPKCS11CryptoProviderError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}

		public EElPKCS11CryptoProviderError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}

		public EElPKCS11CryptoProviderError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{
		}

		public EElPKCS11CryptoProviderError(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException)
		{
		}

		public EElPKCS11CryptoProviderError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage)
		{
		}

		public EElPKCS11CryptoProviderError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
		{
		}

		public EElPKCS11CryptoProviderError(string AMessage) : base(AMessage)
		{
		}
	}
}
