/*
 * Wraps one entry of a crypto key container, found by its ID, either as a key context or as a
 * data-object context for the universal key storage. Each context asks the container for the entry
 * when it is needed and releases it after use. Key material, object data and the ID property are
 * read once and cached until Invalidate clears the cache. Attribute reads and writes are never
 * cached and always go to the container. A missing entry raises a not-found storage error.
 */
#pragma warning disable RCS1036 // Remove unnecessary blank line.
#pragma warning disable IDE1005 // Delegate invocation can be simplified
using System;
using System.Runtime;
using System.ComponentModel;
using SBConstants;
using SBPublicKeyCrypto;
using SBStrUtils;
using SBSymmetricCrypto;
using SBUtils;
using SBCryptoProv;
using SBSharedResource;
using SBCustomCrypto;
using static SBConstants.__Global;
using static SBUtils.__Global;
using static SBCryptoProv.__Global;
#pragma warning restore RCS1036 // Remove unnecessary blank line.

namespace SBUniversalKeyStorage
{
    #region Classes
	internal class TElUniversalKeyStorageContext : TSBDisposableBase
	{
		protected internal TElCustomCryptoKeyContainer FContainer;
		protected internal string FKeyID;
		/// <summary>
		/// Null until GetKeyMaterial first builds it; null is the not-yet-loaded marker.
		/// </summary>
		protected internal TElKeyMaterial FKeyMaterial;
		protected internal byte[] FKeyKeyID;
		/// <summary>
		/// This separate flag is needed because an empty FKeyKeyID is also a valid cached result.
		/// The flag alone decides whether GetKeyKeyID reads the container again.
		/// </summary>
		protected internal bool FKeyKeyIDRetrieved;
		/// <summary>
		/// Builds the key material the first time it is needed. The key is acquired, and its
		/// algorithm picks a symmetric, public-key (made through a factory) or generic material
		/// class. Later calls return the cached instance.
		/// </summary>
		protected internal TElKeyMaterial GetKeyMaterial()
		{
			if (FKeyMaterial == null)
			{
				TElCustomCryptoKey key = FContainer.AcquireKey(FKeyID, null);
				if (key == null)
					throw new EElUniversalKeyStorageError(151553, @"Key not found");
				// On success the acquired key is passed to the new material and is not released
				// here. Only when building the material throws is the key given back to the
				// container, and then the exception is rethrown.
				try
				{
					if (IsSymmetricKeyAlgorithm(key.Algorithm))
						FKeyMaterial = new TElSymmetricKeyMaterial(key, FContainer.CryptoProvider);
					else
					{
						if (IsPublicKeyAlgorithm(key.Algorithm))
						{
							TElPublicKeyCryptoFactory factory = new TElPublicKeyCryptoFactory(FContainer.CryptoProvider);
							try
							{
								FKeyMaterial = factory.CreateKeyInstance(key);
							}
							finally
							{
								// The factory is only needed to create the instance, so it is
								// freed whether or not creation succeeded.
								object factoryObject = factory;
								FreeAndNil(ref factoryObject);
								factory = (TElPublicKeyCryptoFactory)factoryObject;
							}
						}
						else
							FKeyMaterial = new TElKeyMaterial(key, FContainer.CryptoProvider);
					}
				}
				catch (System.Exception)
				{
					FContainer.ReleaseKey(ref key);
					throw;
				}
			}
			return FKeyMaterial;
		}

		protected internal byte[] GetKeyKeyID()
		{
			if (!FKeyKeyIDRetrieved)
			{
				// The object is acquired just long enough to read one property and is always
				// released in the outer finally.
				TElCustomCryptoObject ob = FContainer.AcquireObject(FKeyID, null);
				if (ob == null)
					throw new EElUniversalKeyStorageError(151553, @"Key not found");
				try
				{
					try
					{
						// An empty array is passed as the default for the ID property.
						FKeyKeyID = ob.GetObjectProp((byte[])SB_OBJPROP_ID, EmptyArray());
					}
					finally
					{
						// The flag is set even when the read throws, so a failed read is not
						// retried. Later calls then return whatever was cached before, which is an
						// empty array unless a value was read.
						FKeyKeyIDRetrieved = true;
					}
				}
				finally
				{
					FContainer.ReleaseObject(ref ob);
				}
			}
			return FKeyKeyID;
		}

		/// <summary>
		/// Drops cached state so the next access reads the container again. The key material object
		/// itself is kept and only told to invalidate, so KeyMaterial goes on returning the same
		/// instance.
		/// </summary>
		protected internal void Invalidate()
		{
			if (FKeyMaterial != null)
				FKeyMaterial.Invalidate();
			FKeyKeyID = EmptyArray();
			FKeyKeyIDRetrieved = false;
		}

		/// <summary>
		/// Nothing is read from the container here; the material and the ID are fetched on first
		/// use.
		/// </summary>
		public TElUniversalKeyStorageContext(TElCustomCryptoKeyContainer Container, string KeyID) : base()
		{
			FContainer = Container;
			FKeyID = KeyID;
			FKeyMaterial = null;
			FKeyKeyID = EmptyArray();
			FKeyKeyIDRetrieved = false;
		}

		/// <summary>
		/// Frees the cached key material, if any was built, before the base class teardown.
		/// </summary>
		public override void Destroy()
		{
			object keyMaterial = FKeyMaterial;
			FreeAndNil(ref keyMaterial);
			FKeyMaterial = (TElKeyMaterial)keyMaterial;
			base.Destroy();
		}

		/// <summary>
		/// Acquires the key for this one call and releases it in finally, so the attribute is read
		/// fresh each time. Protected is passed through by reference and set by the key.
		/// </summary>
		public byte[] GetAttribute(byte[] AttrID, ref bool Protected, byte[] Default)
		{
			TElCustomCryptoKey key = FContainer.AcquireKey(FKeyID, null);
			if (key == null)
				throw new EElUniversalKeyStorageError(151553, @"Key not found");
			try
			{
				return key.GetKeyAttribute(AttrID, ref Protected, Default);
			}
			finally
			{
				FContainer.ReleaseKey(ref key);
			}
		}

		/// <summary>
		/// Writes through to the key at once; the cached key material is not rebuilt by this call.
		/// </summary>
		public void SetAttribute(byte[] AttrID, byte[] AttrValue, bool Protected)
		{
			TElCustomCryptoKey key = FContainer.AcquireKey(FKeyID, null);
			if (key == null)
				throw new EElUniversalKeyStorageError(151553, @"Key not found");
			try
			{
				key.SetKeyAttribute(AttrID, AttrValue, Protected);
			}
			finally
			{
				FContainer.ReleaseKey(ref key);
			}
		}

		public string KeyID
		{
			get
			{
				return FKeyID;
			}
		}

		public TElKeyMaterial KeyMaterial
		{
			get
			{
				return GetKeyMaterial();
			}
		}

		public byte[] KeyKeyID
		{
			get
			{
				return GetKeyKeyID();
			}
		}
	}

	/// <summary>
	/// Object counterpart of the key context. It caches the object's data bytes and its ID property
	/// under the same load-once and release-after-use rules.
	/// </summary>
	internal class TElUniversalObjectStorageContext : TSBDisposableBase
	{
		protected internal TElUniversalKeyStorage FOwner;
		protected internal TElCustomCryptoKeyContainer FContainer;
		protected internal string FObjectID;
		protected internal byte[] FObject;
		protected internal byte[] FObjectKeyID;
		protected internal bool FObjectKeyIDRetrieved;
		/// <summary>
		/// Null in FObject means not yet loaded, so the object is acquired only on the first call
		/// and released right after its data is taken.
		/// </summary>
		protected internal byte[] GetObject()
		{
			if (FObject == null)
			{
				TElCustomCryptoObject ob = FContainer.AcquireObject(FObjectID, null);
				if (ob == null)
					throw new EElUniversalKeyStorageError(151555, @"Object not found");
				try
				{
					FObject = ob.GetData();
				}
				finally
				{
					FContainer.ReleaseObject(ref ob);
				}
			}
			return FObject;
		}

		protected internal byte[] GetObjectKeyID()
		{
			// Same once-only rule as the key ID: the retrieved flag is set in finally, so a
			// failing read is not repeated.
			if (!FObjectKeyIDRetrieved)
			{
				TElCustomCryptoObject ob = FContainer.AcquireObject(FObjectID, null);
				if (ob == null)
					throw new EElUniversalKeyStorageError(151555, @"Object not found");
				try
				{
					try
					{
						FObjectKeyID = ob.GetObjectProp((byte[])SB_OBJPROP_ID, EmptyArray());
					}
					finally
					{
						FObjectKeyIDRetrieved = true;
					}
				}
				finally
				{
					FContainer.ReleaseObject(ref ob);
				}
			}
			return FObjectKeyID;
		}

		/// <summary>
		/// Clears both caches, so the next ObjectValue or ObjectKeyID access goes back to the
		/// container.
		/// </summary>
		protected internal void Invalidate()
		{
			FObject = null;
			FObjectKeyID = EmptyArray();
			FObjectKeyIDRetrieved = false;
		}

		public TElUniversalObjectStorageContext(TElUniversalKeyStorage Owner, TElCustomCryptoKeyContainer Container, string ObjectID) : base()
		{
			FOwner = Owner;
			FContainer = Container;
			FObjectID = ObjectID;
			FObjectKeyID = EmptyArray();
			FObjectKeyIDRetrieved = false;
			FObject = null;
		}

		public override void Destroy()
		{
			object objectValue = FObject;
			FreeAndNil(ref objectValue);
			FObject = (byte[])objectValue;
			base.Destroy();
		}

		/// <summary>
		/// Acquires the object per call and releases it in finally, so attributes are never cached.
		/// </summary>
		public byte[] GetAttribute(byte[] AttrID, ref bool Protected, byte[] Default)
		{
			TElCustomCryptoObject ob = FContainer.AcquireObject(FObjectID, null);
			if (ob == null)
				throw new EElUniversalKeyStorageError(151555, @"Object not found");
			try
			{
				return ob.GetObjectAttribute(AttrID, ref Protected, Default);
			}
			finally
			{
				FContainer.ReleaseObject(ref ob);
			}
		}

		/// <summary>
		/// The write goes straight to the object; the cached data bytes are left as they are.
		/// </summary>
		public void SetAttribute(byte[] AttrID, byte[] AttrValue, bool Protected)
		{
			TElCustomCryptoObject ob = FContainer.AcquireObject(FObjectID, null);
			if (ob == null)
				throw new EElUniversalKeyStorageError(151555, @"Object not found");
			try
			{
				ob.SetObjectAttribute(AttrID, AttrValue, Protected);
			}
			finally
			{
				FContainer.ReleaseObject(ref ob);
			}
		}

		public string ObjectID
		{
			get
			{
				return FObjectID;
			}
		}

		public byte[] ObjectValue
		{
			get
			{
				return GetObject();
			}
		}

		public byte[] ObjectKeyID
		{
			get
			{
				return GetObjectKeyID();
			}
		}
	}
    #endregion
}
#pragma warning restore
