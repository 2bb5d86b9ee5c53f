/*
 * Holds the option flags for a built-in crypto provider, plus a base key class and a stored-object
 * class that read and write data kept in a key container. Keys and objects reach their stored
 * element through FContext, which is cast to TElBuiltInCryptoKeyContainerObjectContext; its
 * FObject yields an innermost element via GetInnermostElement. Property and attribute reads and
 * writes go ahead only when that element exists and reports IsUnprotected. Property IDs are
 * matched by byte content against the SB_KEYPROP_ and SB_OBJPROP_ constants, and unmatched IDs
 * fall back to the caller's default. An object's Reset refuses to detach while its context still
 * lists acquired objects.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.IO;
using SBUtils;
using SBConstants;
using SBRandom;
using SBPKCS8;
using SBRSA;
using SBPublicKeyCrypto;
using SBASN1Tree;
using SBAES;
using SBDSA;
using SBRDN;
using SBPKCS5;
using SBECDSA;
using SBPKCS7Utils;

namespace SBCryptoProvBuiltIn
{
	/// <summary>
	/// Six boolean settings layered on the base provider options; Init gives their starting values
	/// and Assign copies them between instances.
	/// </summary>
	[ComVisible(true)]
	public class TElBuiltInCryptoProviderOptions : SBCryptoProv.TElCustomCryptoProviderOptions
	{
		protected internal bool FUsePlatformKeyGeneration;
		
		protected internal bool FRollbackToBuiltInKeyGeneration;
		
		protected internal bool FUseTimingAttackProtection;
		
		protected internal bool FAutoVerifyCreatedSignatures;
		
		protected internal bool FAlignEncryptedDataToKeyLength;
		
		protected internal bool FUseShortenedDHKeys;

		/// <summary>
		/// base.Init runs first so inherited defaults exist before these six flags are set; a fresh
		/// options object has only timing protection, signature auto-verification, data alignment
		/// and rollback turned on.
		/// </summary>
		protected override void Init()
		{
			base.Init();
			FUsePlatformKeyGeneration = false;
			FRollbackToBuiltInKeyGeneration = true;
			FUseTimingAttackProtection = true;
			FAutoVerifyCreatedSignatures = true;
			FAlignEncryptedDataToKeyLength = true;
			FUseShortenedDHKeys = false;
		}

		/// <summary>
		/// The base part is copied before the type test, so a plain base options object still
		/// transfers its shared settings while the six flags here keep their current values; a null
		/// Options also fails the is test, leaving the flags untouched.
		/// </summary>
		public override void Assign(SBCryptoProv.TElCustomCryptoProviderOptions Options)
		{
			base.Assign(Options);
			if (Options is TElBuiltInCryptoProviderOptions)
			{
				FUsePlatformKeyGeneration = (Options as TElBuiltInCryptoProviderOptions).FUsePlatformKeyGeneration;
				FUseTimingAttackProtection = (Options as TElBuiltInCryptoProviderOptions).FUseTimingAttackProtection;
				FRollbackToBuiltInKeyGeneration = (Options as TElBuiltInCryptoProviderOptions).FRollbackToBuiltInKeyGeneration;
				FAutoVerifyCreatedSignatures = (Options as TElBuiltInCryptoProviderOptions).FAutoVerifyCreatedSignatures;
				FAlignEncryptedDataToKeyLength = (Options as TElBuiltInCryptoProviderOptions).FAlignEncryptedDataToKeyLength;
				FUseShortenedDHKeys = (Options as TElBuiltInCryptoProviderOptions).FUseShortenedDHKeys;
			}
		}

		/// <summary>
		/// The six properties read and write their backing fields directly, with no validation and
		/// no side effects on any provider.
		/// </summary>
		public bool UsePlatformKeyGeneration
		{
			get
			{
				return FUsePlatformKeyGeneration;
			}
			set
			{
				FUsePlatformKeyGeneration = value;
			}
		}

		public bool RollbackToBuiltInKeyGeneration
		{
			get
			{
				return FRollbackToBuiltInKeyGeneration;
			}
			set
			{
				FRollbackToBuiltInKeyGeneration = value;
			}
		}

		public bool UseTimingAttackProtection
		{
			get
			{
				return FUseTimingAttackProtection;
			}
			set
			{
				FUseTimingAttackProtection = value;
			}
		}

		public bool AutoVerifyCreatedSignatures
		{
			get
			{
				return FAutoVerifyCreatedSignatures;
			}
			set
			{
				FAutoVerifyCreatedSignatures = value;
			}
		}

		public bool AlignEncryptedDataToKeyLength
		{
			get
			{
				return FAlignEncryptedDataToKeyLength;
			}
			set
			{
				FAlignEncryptedDataToKeyLength = value;
			}
		}

		public bool UseShortenedDHKeys
		{
			get
			{
				return FUseShortenedDHKeys;
			}
			set
			{
				FUseShortenedDHKeys = value;
			}
		}
	}

	/// <summary>
	/// Abstract base for keys of this provider: it stores mode, IV, key value, handle and a
	/// container context, and implements property and attribute access over the context's innermost
	/// element.
	/// </summary>
	[ComVisible(true)]
	public abstract class TElBuiltInCryptoKey : SBCryptoProv.TElCustomCryptoKey
	{
		protected internal int FMode;
		
		/// <summary>
		/// GetIV and GetValue hand back this field reference itself, so a caller holding the
		/// returned array shares it with the key.
		/// </summary>
		protected internal byte[] FIV;
		
		protected internal byte[] FValue;
		
		protected internal SBCryptoProv.TElCustomCryptoKeyContainer FKeyContainer;
		
		/// <summary>
		/// When not null this must be a TElBuiltInCryptoKeyContainerObjectContext, because the
		/// property and attribute methods cast it with as and dereference FObject straight away.
		/// </summary>
		protected internal object FContext;
		
		/// <summary>
		/// Zero marks a key with no handle; unlike the object class, GetKeyHandle formats the value
		/// even when it is zero.
		/// </summary>
		protected internal long FHandle;

		protected override int GetMode()
		{
			return FMode;
		}

		protected override void SetMode(int Value)
		{
			FMode = Value;
		}

		protected override byte[] GetIV()
		{
			return FIV;
		}

		protected override void SetIV(byte[] Value)
		{
			FIV = SBUtils.__Global.CloneArray(Value);
		}

		protected override byte[] GetValue()
		{
			return FValue;
		}

		protected override void SetValue(byte[] Value)
		{
			FValue = SBUtils.__Global.CloneArray(Value);
		}

		protected override string GetKeyHandle()
		{
			return SBCryptoProvUtils.__Global.GetStringFromInt64(FHandle);
		}

		/// <summary>
		/// The IV and value arrays are released before base.Destroy runs.
		/// </summary>
		public override void Destroy()
		{
			SBUtils.__Global.ReleaseArray(ref FIV);
			SBUtils.__Global.ReleaseArray(ref FValue);
			base.Destroy();
		}

		/// <summary>
		/// Only the handle is cleared; mode, IV, value and context stay as they were.
		/// </summary>
		public override void Reset()
		{
			FHandle = 0L;
		}

		/// <summary>
		/// The algorithm of a built-in key is fixed, so every call fails with error 88089.
		/// </summary>
		public override void ChangeAlgorithm(int Algorithm)
		{
			throw new SBCryptoProv.EElCryptoProviderError(88089, "The algorithm cannot be changed");
		}

		/// <summary>
		/// Preparation is not offered by this base key, so both prepare calls throw 88067;
		/// CancelPreparation does nothing and AsyncOperationFinished reports false, as no operation
		/// ever starts.
		/// </summary>
		public override void PrepareForEncryption(bool MultiUse = false)
		{
			throw new EElBuiltInCryptoProviderError(88067, "Unsupported operation");
		}

		public override void PrepareForSigning(bool MultiUse = false)
		{
			throw new EElBuiltInCryptoProviderError(88067, "Unsupported operation");
		}

		public override void CancelPreparation()
		{
		}

		public override bool AsyncOperationFinished()
		{
			return false;
		}

		/// <summary>
		/// Returns Default when there is no context, no innermost element, a protected element, or
		/// an unrecognised PropID. A recognised ID returns the stored array of the element, cast to
		/// TElBuiltInCryptoKeyContainerFileEncapsulatedKey, which may itself be null.
		/// </summary>
		public override byte[] GetKeyProp(byte[] PropID, byte[] Default = null)
		{
			byte[] result = Default;
			if (FContext != null)
			{
				TElBuiltInCryptoKeyContainerFileEncapsulatedElement cryptoKeyElement = (FContext as TElBuiltInCryptoKeyContainerObjectContext).FObject.GetInnermostElement();
				if (cryptoKeyElement != null && cryptoKeyElement.IsUnprotected)
				{
					if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_ID))
					{
						result = (cryptoKeyElement as TElBuiltInCryptoKeyContainerFileEncapsulatedKey).ID;
					}
					else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_LABEL))
					{
						result = (cryptoKeyElement as TElBuiltInCryptoKeyContainerFileEncapsulatedKey).ObjLabel;
					}
					else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_SUBJECT))
					{
						result = (cryptoKeyElement as TElBuiltInCryptoKeyContainerFileEncapsulatedKey).Subject;
					}
					else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_ISSUER))
					{
						result = (cryptoKeyElement as TElBuiltInCryptoKeyContainerFileEncapsulatedKey).Issuer;
					}
					else
					{
						result = Default;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// With no context the call returns quietly; with a missing or protected element it throws
		/// 88124; an unrecognised PropID on an unprotected element is ignored without error.
		/// </summary>
		public override void SetKeyProp(byte[] PropID, byte[] Value)
		{
			if (FContext == null)
			{
				return;
			}
			TElBuiltInCryptoKeyContainerFileEncapsulatedElement cryptoKeyElement = (FContext as TElBuiltInCryptoKeyContainerObjectContext).FObject.GetInnermostElement();
			if (cryptoKeyElement != null && cryptoKeyElement.IsUnprotected)
			{
				if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_ID))
				{
					(cryptoKeyElement as TElBuiltInCryptoKeyContainerFileEncapsulatedKey).ID = SBUtils.__Global.CloneArray(Value);
				}
				else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_LABEL))
				{
					(cryptoKeyElement as TElBuiltInCryptoKeyContainerFileEncapsulatedKey).ObjLabel = SBUtils.__Global.CloneArray(Value);
				}
				else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_SUBJECT))
				{
					(cryptoKeyElement as TElBuiltInCryptoKeyContainerFileEncapsulatedKey).Subject = SBUtils.__Global.CloneArray(Value);
				}
				else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_ISSUER))
				{
					(cryptoKeyElement as TElBuiltInCryptoKeyContainerFileEncapsulatedKey).Issuer = SBUtils.__Global.CloneArray(Value);
				}
			}
			else
			{
				throw new EElBuiltInCryptoProviderError(88124, "Cannot change object");
			}
		}

		/// <summary>
		/// Protected is reset to false on entry and set to true only when the attribute is found in
		/// an unprotected element, so a caller receiving Default also sees false.
		/// </summary>
		public override byte[] GetKeyAttribute(byte[] AttrID, ref bool Protected, byte[] Default = null)
		{
			byte[] result = Default;
			Protected = false;
			TElBuiltInCryptoKeyContainerFileEncapsulatedElement cryptoKeyElement = FContext != null ? (FContext as TElBuiltInCryptoKeyContainerObjectContext).FObject.GetInnermostElement() : null;
			if (cryptoKeyElement != null && cryptoKeyElement.IsUnprotected)
			{
				int attributeIndex = cryptoKeyElement.Attributes.IndexOf(AttrID);
				if (attributeIndex >= 0)
				{
					result = cryptoKeyElement.Attributes[attributeIndex];
					Protected = true;
				}
			}
			return result;
		}

		/// <summary>
		/// An existing attribute is overwritten in place, otherwise it is appended with 0 as the
		/// third argument; the Protected parameter is not consulted. With no context or a protected
		/// element nothing changes and nothing is thrown.
		/// </summary>
		public override void SetKeyAttribute(byte[] AttrID, byte[] AttrValue, bool Protected)
		{
			TElBuiltInCryptoKeyContainerFileEncapsulatedElement cryptoKeyElement = FContext != null ? (FContext as TElBuiltInCryptoKeyContainerObjectContext).FObject.GetInnermostElement() : null;
			if (cryptoKeyElement != null && cryptoKeyElement.IsUnprotected)
			{
				int attributeIndex = cryptoKeyElement.Attributes.IndexOf(AttrID);
				if (attributeIndex >= 0)
				{
					cryptoKeyElement.Attributes[attributeIndex] = AttrValue;
				}
				else
				{
					cryptoKeyElement.Attributes.Add(AttrID, AttrValue, 0);
				}
			}
		}

		/// <summary>
		/// Comparison is not available on this base key; Equals and Matches both throw 88068.
		/// </summary>
		public override bool Equals(SBCryptoProv.TElCustomCryptoKey Source, bool PublicOnly, SBCryptoProv.TElCPParameters Params = null)
		{
			throw new EElBuiltInCryptoProviderError(88068, "Method not implemented");
		}

		public override bool Matches(SBCryptoProv.TElCustomCryptoKey Source, SBCryptoProv.TElCPParameters Params = null)
		{
			throw new EElBuiltInCryptoProviderError(88068, "Method not implemented");
		}

		/// <summary>
		/// Persistentiate, Update and Commit do nothing here, so changes made through the setters
		/// are not pushed anywhere by these calls.
		/// </summary>
		public override void Persistentiate(SBCryptoProv.TElCPParameters Params = null)
		{
		}

		public override void Update(SBCryptoProv.TElCPParameters Params = null)
		{
		}

		public override void Commit(SBCryptoProv.TElCPParameters Params = null)
		{
		}

		public override SBCryptoProv.TElCustomCryptoKey.MetaClass GetMetaClass()
		{
			return MetaClass.Instance;
		}

		protected internal TElBuiltInCryptoKey(SBCryptoProv.TElCustomCryptoProvider CryptoProvider) : base(CryptoProvider)
		{
		}

		public class MetaClass : SBCryptoProv.TElCustomCryptoKey.MetaClass
		{
			internal static readonly MetaClass fInstance = new MetaClass();

			public MetaClass()
			{
			}

			public static new MetaClass Instance { get { return fInstance; } }
			
			public override Type ActualType { get {return typeof(TElBuiltInCryptoKey); } }
			
			public override object @new(SBCryptoProv.TElCustomCryptoProvider CryptoProvider) 
			{
				throw new Exception("abstract method");
			}
		}
	}

	/// <summary>
	/// A data object held in a key container: its handle, context and container link are cleared
	/// together by Reset, and its data and properties come from the context's innermost element.
	/// </summary>
	[ComVisible(true)]
	public class TElBuiltInCryptoObject : SBCryptoProv.TElCustomCryptoObject
	{
		protected internal long FHandle;
		
		protected internal object FContext;

		/// <summary>
		/// Every built-in object reports itself as exportable.
		/// </summary>
		protected internal override bool GetIsExportable()
		{
			return true;
		}

		/// <summary>
		/// Persistence follows the owning container; an object with no container is not persistent.
		/// </summary>
		protected internal override bool GetIsPersistent()
		{
			bool result;
			if (FKeyContainer != null)
			{
				result = FKeyContainer.IsPersistent;
			}
			else
			{
				result = false;
			}
			return result;
		}

		/// <summary>
		/// A zero handle yields an empty string rather than a formatted zero.
		/// </summary>
		protected internal override string GetObjectHandle()
		{
			string result;
			if (FHandle != 0L)
			{
				result = SBCryptoProvUtils.__Global.GetStringFromInt64(FHandle);
			}
			else
			{
				result = "";
			}
			return result;
		}

		/// <summary>
		/// Returns -1 when there is no readable element, 0 when the element holds no data, and
		/// otherwise the data length; for example 32 stored bytes give 32.
		/// </summary>
		protected internal override long GetSize()
		{
			long result = (long)(-1);
			if (FContext != null)
			{
				TElBuiltInCryptoKeyContainerFileEncapsulatedElement cryptoObjElement = (FContext as TElBuiltInCryptoKeyContainerObjectContext).FObject.GetInnermostElement();
				if (cryptoObjElement != null && cryptoObjElement.IsUnprotected)
				{
					byte[] _data = (cryptoObjElement as TElBuiltInCryptoKeyContainerFileEncapsulatedObject).FObjectData;
					int count;
					if (_data != null)
					{
						count = _data.Length;
					}
					else
					{
						count = 0;
					}
					result = (long)(count);
				}
			}
			return result;
		}

		/// <summary>
		/// Only links the container; GetIsPersistent reads it, and Reset clears it again.
		/// </summary>
		protected internal void SetKeyContainer(SBCryptoProv.TElCustomCryptoKeyContainer @Container)
		{
			FKeyContainer = @Container;
		}

		/// <summary>
		/// Reset here finds FContext still null, so it cannot throw and leaves handle, context and
		/// container cleared.
		/// </summary>
		public TElBuiltInCryptoObject(SBCryptoProv.TElCustomCryptoProvider CryptoProvider) : base(CryptoProvider)
		{
			Reset();
		}

		public override SBCryptoProv.TElCustomCryptoObject Clone(SBCryptoProv.TElCPParameters Params = null)
		{
			SBCryptoProv.TElCustomCryptoObject result = default(SBCryptoProv.TElCustomCryptoObject);
			return result;
		}

		/// <summary>
		/// Clear is Reset, so it throws 88147 under the same condition.
		/// </summary>
		public override void Clear()
		{
			Reset();
		}

		/// <summary>
		/// When the context still has acquired objects the exception is raised before any field
		/// changes, so the object stays attached; otherwise context, handle and container are all
		/// detached together.
		/// </summary>
		public override void Reset()
		{
			if (FContext != null && (FContext as TElBuiltInCryptoKeyContainerObjectContext).FAcquiredObjects.Count > 0)
			{
				throw new EElBuiltInCryptoProviderError(88147, "There exist unreleased references to the object");
			}
			FContext = null;
			FHandle = 0L;
			FKeyContainer = null;
		}

		public override void Persistentiate(SBCryptoProv.TElCPParameters Params = null)
		{
		}

		public override void Update(SBCryptoProv.TElCPParameters Params = null)
		{
		}

		public override void Commit(SBCryptoProv.TElCPParameters Params = null)
		{
		}

		/// <summary>
		/// A stored object type that is null or of length zero is reported as SB_OBJTYPE_UNKNOWN,
		/// so callers asking for the type get a value instead of an empty array; the other
		/// recognised IDs return the stored array, which may be null.
		/// </summary>
		public override byte[] GetObjectProp(byte[] PropID, byte[] Default = null)
		{
			byte[] result = Default;
			if (FContext != null)
			{
				TElBuiltInCryptoKeyContainerFileEncapsulatedElement cryptoObjElement = (FContext as TElBuiltInCryptoKeyContainerObjectContext).FObject.GetInnermostElement();
				if (cryptoObjElement != null && cryptoObjElement.IsUnprotected)
				{
					if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_OBJPROP_OBJECT_TYPE))
					{
						result = (cryptoObjElement as TElBuiltInCryptoKeyContainerFileEncapsulatedObject).FObjectType;
						int count;
						if (result != null)
						{
							count = result.Length;
						}
						else
						{
							count = 0;
						}
						if (count == 0)
						{
							result = (byte[])SBCryptoProv.__Global.SB_OBJTYPE_UNKNOWN;
						}
					}
					else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_OBJPROP_ID))
					{
						result = (cryptoObjElement as TElBuiltInCryptoKeyContainerFileEncapsulatedObject).ID;
					}
					else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_OBJPROP_LABEL))
					{
						result = (cryptoObjElement as TElBuiltInCryptoKeyContainerFileEncapsulatedObject).ObjLabel;
					}
					else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_OBJPROP_SUBJECT))
					{
						result = (cryptoObjElement as TElBuiltInCryptoKeyContainerFileEncapsulatedObject).Subject;
					}
					else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_OBJPROP_ISSUER))
					{
						result = (cryptoObjElement as TElBuiltInCryptoKeyContainerFileEncapsulatedObject).Issuer;
					}
					else
					{
						result = Default;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Unlike SetKeyProp, a missing context also throws 88124 here, because the element lookup
		/// yields null and falls into the same error branch; an unrecognised PropID is still
		/// ignored.
		/// </summary>
		public override void SetObjectProp(byte[] PropID, byte[] Value)
		{
			TElBuiltInCryptoKeyContainerFileEncapsulatedElement cryptoObjElement = FContext != null ? (FContext as TElBuiltInCryptoKeyContainerObjectContext).FObject.GetInnermostElement() : null;
			if (cryptoObjElement != null && cryptoObjElement.IsUnprotected)
			{
				if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_OBJPROP_OBJECT_TYPE))
				{
					(cryptoObjElement as TElBuiltInCryptoKeyContainerFileEncapsulatedObject).FObjectType = SBUtils.__Global.CloneArray(Value);
				}
				else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_OBJPROP_ID))
				{
					(cryptoObjElement as TElBuiltInCryptoKeyContainerFileEncapsulatedObject).ID = SBUtils.__Global.CloneArray(Value);
				}
				else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_OBJPROP_LABEL))
				{
					(cryptoObjElement as TElBuiltInCryptoKeyContainerFileEncapsulatedObject).ObjLabel = SBUtils.__Global.CloneArray(Value);
				}
				else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_OBJPROP_SUBJECT))
				{
					(cryptoObjElement as TElBuiltInCryptoKeyContainerFileEncapsulatedObject).Subject = SBUtils.__Global.CloneArray(Value);
				}
				else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_OBJPROP_ISSUER))
				{
					(cryptoObjElement as TElBuiltInCryptoKeyContainerFileEncapsulatedObject).Issuer = SBUtils.__Global.CloneArray(Value);
				}
			}
			else
			{
				throw new EElBuiltInCryptoProviderError(88124, "Cannot change object");
			}
		}

		/// <summary>
		/// Protected becomes true only when the attribute is found; otherwise it stays false and
		/// Default is returned.
		/// </summary>
		public override byte[] GetObjectAttribute(byte[] AttrID, ref bool Protected, byte[] Default = null)
		{
			byte[] result = Default;
			Protected = false;
			TElBuiltInCryptoKeyContainerFileEncapsulatedElement cryptoObjElement = FContext != null ? (FContext as TElBuiltInCryptoKeyContainerObjectContext).FObject.GetInnermostElement() : null;
			if (cryptoObjElement != null && cryptoObjElement.IsUnprotected)
			{
				int attributeIndex = cryptoObjElement.Attributes.IndexOf(AttrID);
				if (attributeIndex >= 0)
				{
					result = cryptoObjElement.Attributes[attributeIndex];
					Protected = true;
				}
			}
			return result;
		}

		/// <summary>
		/// Overwrites an existing attribute or appends a new one with 0 as the third argument;
		/// Protected is unused, and with no context or a protected element the call does nothing.
		/// </summary>
		public override void SetObjectAttribute(byte[] AttrID, byte[] AttrValue, bool Protected)
		{
			TElBuiltInCryptoKeyContainerFileEncapsulatedElement cryptoObjElement = FContext != null ? (FContext as TElBuiltInCryptoKeyContainerObjectContext).FObject.GetInnermostElement() : null;
			if (cryptoObjElement != null && cryptoObjElement.IsUnprotected)
			{
				int attributeIndex = cryptoObjElement.Attributes.IndexOf(AttrID);
				if (attributeIndex >= 0)
				{
					cryptoObjElement.Attributes[attributeIndex] = AttrValue;
				}
				else
				{
					cryptoObjElement.Attributes.Add(AttrID, AttrValue, 0);
				}
			}
		}

		/// <summary>
		/// An unreadable element gives an empty array, while a readable one returns the stored
		/// FObjectData field itself, which may be null.
		/// </summary>
		public override byte[] GetData()
		{
			byte[] result = SBUtils.__Global.EmptyArray();
			if (FContext != null)
			{
				TElBuiltInCryptoKeyContainerFileEncapsulatedElement cryptoObjElement = (FContext as TElBuiltInCryptoKeyContainerObjectContext).FObject.GetInnermostElement();
				if (cryptoObjElement != null && cryptoObjElement.IsUnprotected)
				{
					result = (cryptoObjElement as TElBuiltInCryptoKeyContainerFileEncapsulatedObject).FObjectData;
				}
			}
			return result;
		}

		/// <summary>
		/// A null data array writes zero bytes to the stream.
		/// </summary>
		public override void GetData(Stream Stream)
		{
			byte[] temp = GetData();
			try
			{
				Stream.Write(temp, 0, (temp != null ? temp.Length : 0));
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref temp);
			}
		}

		/// <summary>
		/// The buffer is sized to the full Data.Length, cast to int, and filled with a single Read
		/// starting at the stream's current position before being passed to the range overload.
		/// </summary>
		public override void PutData(Stream Data)
		{
			byte[] temp = null;
			SBUtils.__Global.SetLength(ref temp, (int)Data.Length);
			try
			{
				Data.Read(temp, 0, (temp != null ? temp.Length : 0));
				PutData(temp, 0, (temp != null ? temp.Length : 0));
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref temp);
			}
		}

		/// <summary>
		/// The copied range is stored through the ObjectData property rather than the field; a
		/// missing context, a missing element or a protected element each throw 88124.
		/// </summary>
		public override void PutData(byte[] Data, int StartIndex, int Count)
		{
			if (FContext != null)
			{
				TElBuiltInCryptoKeyContainerFileEncapsulatedElement cryptoObjElement = (FContext as TElBuiltInCryptoKeyContainerObjectContext).FObject.GetInnermostElement();
				if (cryptoObjElement != null && cryptoObjElement.IsUnprotected)
				{
					(cryptoObjElement as TElBuiltInCryptoKeyContainerFileEncapsulatedObject).ObjectData = SBUtils.__Global.CloneArray(Data, StartIndex, Count);
				}
				else
				{
					throw new EElBuiltInCryptoProviderError(88124, "Cannot change object");
				}
			}
			else
			{
				throw new EElBuiltInCryptoProviderError(88124, "Cannot change object");
			}
		}

		public override SBCryptoProv.TElCustomCryptoObject.MetaClass GetMetaClass()
		{
			return MetaClass.Instance;
		}

		public class MetaClass : SBCryptoProv.TElCustomCryptoObject.MetaClass
		{
			internal static readonly MetaClass fInstance = new MetaClass();

			public MetaClass()
			{
			}

			public static new MetaClass Instance { get { return fInstance; } }
			
			public override Type ActualType { get {return typeof(TElBuiltInCryptoObject); } }
			
			public override object @new(SBCryptoProv.TElCustomCryptoProvider CryptoProvider) 
			{
				return new TElBuiltInCryptoObject(CryptoProvider);
			}
		}
	}
}
