/*
 * Wraps each element of a key container file in an info record: a SEQUENCE holding unprotected
 * attributes followed by the encapsulated element. Subclasses choose, through the
 * CreateEncapsulatedElement factory, whether that element is a key, an object or an attribute set.
 * Loading hands the inherited protection to the element before it parses itself, and
 * GetInnermostElement follows the inner-element chain to the payload.
 * TElBuiltInCryptoKeyContainerObjectContext ties a handle to one record and answers queries by
 * having the owning file unprotect the chain. It reads the innermost element only if that element
 * ended up unprotected; otherwise the queries report false or an empty array.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;

using SBAES;
using SBASN1;
using SBASN1Tree;
using SBBlowfish;
using SBConstants;
using SBCryptoProv;
using SBDES;
using SBDSA;
using SBHMAC;
using SBMD;
using SBPEM;
using SBPKCS5;
using SBRC2;
using SBRC4;
using SBRDN;
using SBRSA;
using SBSymmetricCrypto;
using SBTwofish;
using SBUtils;
using TypInfo = System.Type;
using TypeInfo = System.Type;

#pragma warning disable 1591 // disable the xml-doc warnings

#pragma warning disable 1691

namespace SBCryptoProvBuiltIn
{
	/// <summary>
	/// Base record; constructing it directly raises an error, because its CreateEncapsulatedElement
	/// throws unless a subclass overrides it.
	/// </summary>
	[ComVisible(true)]
	public class TElBuiltInCryptoKeyContainerFileElementInfo : TSBDisposableBase
	{
		protected internal TElCustomCryptoProvider FCryptoProvider;

		protected internal TElBuiltInCryptoKeyContainerFile FOwner;

		protected internal TElRelativeDistinguishedName FUnprotAttributes;

		protected internal TElBuiltInCryptoKeyContainerFileEncapsulatedElement FEncapsulatedElement;

		/// <summary>
		/// Passed to the encapsulated element on load; Reset does not clear it.
		/// </summary>
		protected internal TElBuiltInCryptoKeyContainerFileProtectionInfo FInheritedProtection;

		/// <summary>
		/// Set to 0 by Reset; no other code in this file reads it.
		/// </summary>
		protected internal int FTag;

		/// <summary>
		/// Called from the constructor, so overrides run before the subclass constructor body and
		/// can rely only on FCryptoProvider and FOwner, which are assigned first.
		/// </summary>
		protected internal virtual TElBuiltInCryptoKeyContainerFileEncapsulatedElement CreateEncapsulatedElement()
		{
			throw new EElBuiltInCryptoKeyContainerFileError((int)(88068), @"Method not implemented");
		}

		public TElBuiltInCryptoKeyContainerFileElementInfo(TElCustomCryptoProvider CryptoProv, TElBuiltInCryptoKeyContainerFile Owner)
		{
			// Provider and owner must be set before the factory call, because the overrides pass
			// them to the new element.
			FCryptoProvider = CryptoProv;
			FOwner = Owner;
			FUnprotAttributes = new TElRelativeDistinguishedName();
			FEncapsulatedElement = CreateEncapsulatedElement();
			// Must follow both creations, since Reset calls into the attribute set and the
			// element.
			Reset();
		}

		public override void Destroy()
		{
			// Runs before the two owned objects are freed because it uses both.
			Reset();
			object tmp1 = FUnprotAttributes;
			SBUtils.__Global.FreeAndNil(ref tmp1);
			FUnprotAttributes = ((TElRelativeDistinguishedName)(tmp1));
			object tmp2 = FEncapsulatedElement;
			SBUtils.__Global.FreeAndNil(ref tmp2);
			FEncapsulatedElement = ((TElBuiltInCryptoKeyContainerFileEncapsulatedElement)(tmp2));
			base.Destroy();
		}

		public void LoadFromTag(TElASN1ConstrainedTag Tag)
		{
			// Expects a SEQUENCE of exactly two fields: a SEQUENCE of unprotected attributes and a
			// constructed encapsulated element; anything else raises the container format error.
			if ((Tag.TagId != (Byte)(48)) || (Tag.Count != (Int32)(2)) || !Tag.GetField(0).CheckType((byte)(48), true) || !Tag.GetField(1).IsConstrained)
			{
				throw new EElBuiltInCryptoKeyContainerFileError((int)(88125), ((String)(@"Unsupported container format")));
			}
			FUnprotAttributes.LoadFromTag(((TElASN1ConstrainedTag)(Tag.GetField(0))), false);
			// Set before loading so the element already has the inherited protection while it
			// parses.
			FEncapsulatedElement.InheritedProtection = FInheritedProtection;
			FEncapsulatedElement.LoadFromTag(((TElASN1ConstrainedTag)(Tag.GetField(1))));
		}

		public void SaveToTag(TElASN1ConstrainedTag Tag)
		{
			// Produces the two-field layout LoadFromTag accepts, both fields tagged as SEQUENCE.
			Tag.Clear();
			Tag.TagId = (Byte)(48);
			TElASN1ConstrainedTag V1 = ((TElASN1ConstrainedTag)(((TElASN1CustomTag)(Tag.GetField(Tag.AddField(true))))));
			V1.TagId = (Byte)(48);
			FUnprotAttributes.SaveToTag(V1);
			V1 = ((TElASN1ConstrainedTag)(((TElASN1CustomTag)(Tag.GetField(Tag.AddField(true))))));
			V1.TagId = (Byte)(48);
			FEncapsulatedElement.SaveToTag(V1);
		}

		public void Reset()
		{
			FUnprotAttributes.Clear();
			FEncapsulatedElement.Reset();
			FTag = 0;
		}

		public TElBuiltInCryptoKeyContainerFileEncapsulatedElement GetInnermostElement()
		{
			// Walks FInnerElement links to the last element; with no inner element the outer
			// element itself is returned.
			TElBuiltInCryptoKeyContainerFileEncapsulatedElement Result;
			Result = FEncapsulatedElement;
			while (Result.FInnerElement != null)
			{
				Result = Result.FInnerElement;
			}
			return Result;
		}

		public TElBuiltInCryptoKeyContainerFileProtectionInfo InheritedProtection
		{
			get
			{
				return FInheritedProtection;
			}

			set
			{
				FInheritedProtection = value;
			}
		}

		public TElRelativeDistinguishedName UnprotAttributes
		{
			get
			{
				return FUnprotAttributes;
			}
		}

		public TElBuiltInCryptoKeyContainerFileEncapsulatedElement EncapsulatedElement
		{
			get
			{
				return FEncapsulatedElement;
			}
		}

		public int Tag
		{
			get
			{
				return FTag;
			}

			set
			{
				FTag = value;
			}
		}
	}

	[ComVisible(true)]
	public class TElBuiltInCryptoKeyContainerFileKeyInfo : TElBuiltInCryptoKeyContainerFileElementInfo
	{
		protected internal override TElBuiltInCryptoKeyContainerFileEncapsulatedElement CreateEncapsulatedElement()
		{
			return new TElBuiltInCryptoKeyContainerFileEncapsulatedKey(FCryptoProvider, FOwner);
		}

		/// <summary>
		/// Cast of the element made by the factory above, which is always an encapsulated key.
		/// </summary>
		protected internal TElBuiltInCryptoKeyContainerFileEncapsulatedKey GetEncapsulatedElement()
		{
			return FEncapsulatedElement as TElBuiltInCryptoKeyContainerFileEncapsulatedKey;
		}

		public TElBuiltInCryptoKeyContainerFileEncapsulatedKey EncapsulatedKey
		{
			get
			{
				return this.GetEncapsulatedElement();
			}
		}

		public TElBuiltInCryptoKeyContainerFileKeyInfo(TElCustomCryptoProvider CryptoProv, TElBuiltInCryptoKeyContainerFile Owner) : base(CryptoProv, Owner)
		{
		}
	}

	[ComVisible(true)]
	public class TElBuiltInCryptoKeyContainerFileObjectInfo : TElBuiltInCryptoKeyContainerFileElementInfo
	{
		protected internal override TElBuiltInCryptoKeyContainerFileEncapsulatedElement CreateEncapsulatedElement()
		{
			return new TElBuiltInCryptoKeyContainerFileEncapsulatedObject(FCryptoProvider, FOwner);
		}

		/// <summary>
		/// Cast of the element made by the factory above, which is always an encapsulated object.
		/// </summary>
		protected internal TElBuiltInCryptoKeyContainerFileEncapsulatedObject GetEncapsulatedElement()
		{
			return FEncapsulatedElement as TElBuiltInCryptoKeyContainerFileEncapsulatedObject;
		}

		public TElBuiltInCryptoKeyContainerFileEncapsulatedObject EncapsulatedObject
		{
			get
			{
				return this.GetEncapsulatedElement();
			}
		}

		public TElBuiltInCryptoKeyContainerFileObjectInfo(TElCustomCryptoProvider CryptoProv, TElBuiltInCryptoKeyContainerFile Owner) : base(CryptoProv, Owner)
		{
		}
	}

	[ComVisible(true)]
	public class TElBuiltInCryptoKeyContainerFileAttributeInfo : TElBuiltInCryptoKeyContainerFileElementInfo
	{
		protected internal override TElBuiltInCryptoKeyContainerFileEncapsulatedElement CreateEncapsulatedElement()
		{
			return new TElBuiltInCryptoKeyContainerFileEncapsulatedAttribute(FCryptoProvider, FOwner);
		}

		/// <summary>
		/// Cast of the element made by the factory above, which is always an encapsulated
		/// attribute.
		/// </summary>
		protected internal TElBuiltInCryptoKeyContainerFileEncapsulatedAttribute GetEncapsulatedElement()
		{
			return FEncapsulatedElement as TElBuiltInCryptoKeyContainerFileEncapsulatedAttribute;
		}

		public TElBuiltInCryptoKeyContainerFileEncapsulatedAttribute EncapsulatedAttribute
		{
			get
			{
				return this.GetEncapsulatedElement();
			}
		}

		public TElBuiltInCryptoKeyContainerFileAttributeInfo(TElCustomCryptoProvider CryptoProv, TElBuiltInCryptoKeyContainerFile Owner) : base(CryptoProv, Owner)
		{
		}
	}

	/// <summary>
	/// Per-handle view of one element record; Destroy frees only the acquired-objects list, not the
	/// record in FObject.
	/// </summary>
	[ComVisible(true)]
	public class TElBuiltInCryptoKeyContainerObjectContext : TSBDisposableBase
	{
		protected internal long FHandle;

		protected internal TElBuiltInCryptoKeyContainerFileElementInfo FObject;

		protected internal bool FTouched;

		protected internal ArrayList FAcquiredObjects;

		/// <summary>
		/// Asks the owning file to unprotect the whole chain, then walks to the innermost element
		/// and returns it only if IsUnprotected, else null. Every query below calls this, so each
		/// call repeats the unprotect request.
		/// </summary>
		protected internal TElBuiltInCryptoKeyContainerFileEncapsulatedElement TryUnprotect(TElBuiltInCryptoKeyContainerFileElementInfo Obj)
		{
			TElBuiltInCryptoKeyContainerFileEncapsulatedElement Result;
			Obj.FOwner.UnprotectElementChain(Obj.EncapsulatedElement);
			Result = Obj.EncapsulatedElement;
			while (Result.InnerElement != null)
			{
				Result = Result.InnerElement;
			}
			if ((Result != null) && Result.IsUnprotected)
			{
				return Result;
			}
			else
			{
				return null;
			}
		}

		public TElBuiltInCryptoKeyContainerObjectContext(long Handle, TElBuiltInCryptoKeyContainerFileElementInfo Obj, bool Touched)
		{
			FHandle = Handle;
			FObject = Obj;
			FTouched = Touched;
			FAcquiredObjects = new ArrayList();
		}

		public override void Destroy()
		{
			object tmp1 = FAcquiredObjects;
			SBUtils.__Global.FreeAndNil(ref tmp1);
			FAcquiredObjects = ((ArrayList)(tmp1));
			base.Destroy();
		}

		public bool IsKeyObject()
		{
			return FObject is TElBuiltInCryptoKeyContainerFileKeyInfo;
		}

		/// <summary>
		/// Key types 1, 2 and 3 give true; a record that is not a key, or whose key stays
		/// protected, gives false.
		/// </summary>
		public bool IsAsymmetricKeyObject()
		{
			bool Result;
			TElBuiltInCryptoKeyContainerFileEncapsulatedKey Key;
			Result = false;
			if (FObject is TElBuiltInCryptoKeyContainerFileKeyInfo)
			{
				Key = (TElBuiltInCryptoKeyContainerFileEncapsulatedKey)(this.TryUnprotect(FObject));
				if (Key != null)
				{
					Result = (Key.FKeyType == (Int32)(1)) || (Key.FKeyType == (Int32)(2)) || (Key.FKeyType == (Int32)(3));
				}
			}
			return Result;
		}

		/// <summary>
		/// Only key type 4 gives true; non-key records and keys that stay protected give false.
		/// </summary>
		public bool IsSymmetricKeyObject()
		{
			bool Result;
			TElBuiltInCryptoKeyContainerFileEncapsulatedKey Key;
			Result = false;
			if (FObject is TElBuiltInCryptoKeyContainerFileKeyInfo)
			{
				Key = (TElBuiltInCryptoKeyContainerFileEncapsulatedKey)(this.TryUnprotect(FObject));
				if (Key != null)
				{
					Result = Key.FKeyType == (Int32)(4);
				}
			}
			return Result;
		}

		/// <summary>
		/// The innermost element is cast to the object class; false when the record is not an
		/// object record or the object cannot be unprotected.
		/// </summary>
		public bool IsCertificateObject()
		{
			bool Result;
			TElBuiltInCryptoKeyContainerFileEncapsulatedObject Obj;
			Result = false;
			if (FObject is TElBuiltInCryptoKeyContainerFileObjectInfo)
			{
				Obj = (TElBuiltInCryptoKeyContainerFileEncapsulatedObject)(this.TryUnprotect(FObject));
				if (Obj != null)
				{
					Result = Obj.IsCertificateObject();
				}
			}
			return Result;
		}

		public bool IsDataObject()
		{
			bool Result;
			TElBuiltInCryptoKeyContainerFileEncapsulatedObject Obj;
			Result = false;
			if (FObject is TElBuiltInCryptoKeyContainerFileObjectInfo)
			{
				Obj = (TElBuiltInCryptoKeyContainerFileEncapsulatedObject)(this.TryUnprotect(FObject));
				if (Obj != null)
				{
					Result = Obj.IsDataObject();
				}
			}
			return Result;
		}

		/// <summary>
		/// Gives an empty array when the element stays protected; Subject, Issuer and ObjLabel
		/// below use the same fallback.
		/// </summary>
		public byte[] KeyID()
		{
			byte[] Result;
			TElBuiltInCryptoKeyContainerFileEncapsulatedElement Elem;
			Elem = this.TryUnprotect(FObject);
			if (Elem != null)
			{
				Result = Elem.ID;
			}
			else
			{
				Result = SBUtils.__Global.EmptyArray();
			}
			return Result;
		}

		public byte[] Subject()
		{
			byte[] Result;
			TElBuiltInCryptoKeyContainerFileEncapsulatedElement Elem;
			Elem = this.TryUnprotect(FObject);
			if (Elem != null)
			{
				Result = Elem.Subject;
			}
			else
			{
				Result = SBUtils.__Global.EmptyArray();
			}
			return Result;
		}

		public byte[] Issuer()
		{
			byte[] Result;
			TElBuiltInCryptoKeyContainerFileEncapsulatedElement Elem;
			Elem = this.TryUnprotect(FObject);
			if (Elem != null)
			{
				Result = Elem.Issuer;
			}
			else
			{
				Result = SBUtils.__Global.EmptyArray();
			}
			return Result;
		}

		public byte[] ObjLabel()
		{
			byte[] Result;
			TElBuiltInCryptoKeyContainerFileEncapsulatedElement Elem;
			Elem = this.TryUnprotect(FObject);
			if (Elem != null)
			{
				Result = Elem.ObjLabel;
			}
			else
			{
				Result = SBUtils.__Global.EmptyArray();
			}
			return Result;
		}
	}
}
