/*
 * Models one element of a key-container file as a chain of wrapper elements. Each wrapper holds a
 * protection descriptor and either encrypted bytes or a plain inner element, and each inner
 * element points back through FOuterElement. LoadFromTag and SaveToTag read and write the ASN.1
 * form. Unprotect decrypts stored data into an inner element built by CreateElement, which
 * subclasses must override, and Protect serializes that inner element and encrypts it again. Touch
 * marks the element and every outer element as changed, and SaveToTag refuses to write a changed
 * element unless the owner's auto-protect clears the flag first. ID, subject, issuer and label
 * live in FAttributes, keyed by object identifiers.
 */
using System;
using System.Runtime.InteropServices;

using SBUtils;
using SBASN1Tree;
using SBCryptoProv;
using SBRDN;

namespace SBCryptoProvBuiltIn
{
	/// <summary>
	/// Subclasses supply the concrete payload through CreateElement, LoadElementData and
	/// SaveElementData; this base class handles only wrapping, protection and attributes.
	/// </summary>
	[ComVisible(true)]
	public class TElBuiltInCryptoKeyContainerFileEncapsulatedElement : TSBDisposableBase
	{
		/// <summary>
		/// Passed on to every protection descriptor this element creates.
		/// </summary>
		protected internal TElCustomCryptoProvider FCryptoProvider;
		/// <summary>
		/// Owner container, consulted by SaveToTag for its auto-protect setting and its
		/// ProtectElementChain call.
		/// </summary>
		protected internal TElBuiltInCryptoKeyContainerFile FOwner;
		/// <summary>
		/// Owned by this element and freed in Destroy; AddProtection and ChangeProtection copy new
		/// settings into it rather than replacing it.
		/// </summary>
		protected internal TElBuiltInCryptoKeyContainerFileProtectionInfo FProtection;
		/// <summary>
		/// Salt and ciphertext produced by Protect and read back by InternalUnprotect.
		/// </summary>
		protected internal TElBuiltInCryptoKeyContainerFileProtectedData FProtectedData;
		protected internal TElRelativeDistinguishedName FAttributes;
		/// <summary>
		/// Borrowed reference shared with outer or sibling elements: it is copied by reference in
		/// Assign, InternalUnprotect and LoadFromTag, and Destroy never frees it. It must be set
		/// before any ptInherited protection is resolved.
		/// </summary>
		protected internal TElBuiltInCryptoKeyContainerFileProtectionInfo FInheritedProtection;
		/// <summary>
		/// Owned decrypted or unwrapped content; Reset and Forget free it, and a null value on a
		/// protected element means it has not been decrypted yet.
		/// </summary>
		protected internal TElBuiltInCryptoKeyContainerFileEncapsulatedElement FInnerElement;
		/// <summary>
		/// Back-link only, never freed here; Touch follows it upward and Reset clears it.
		/// </summary>
		protected internal TElBuiltInCryptoKeyContainerFileEncapsulatedElement FOuterElement;
		/// <summary>
		/// Set by Touch and cleared by Protect or Reset; SaveToTag will not write while it is true.
		/// </summary>
		protected internal bool FChanged;
		/// <summary>
		/// Hook for the plain form (tag 161), empty here; subclasses read their own fields from
		/// Tag.
		/// </summary>
		protected internal virtual void LoadElementData(TElASN1ConstrainedTag Tag)
		{
		}

		/// <summary>
		/// Counterpart of LoadElementData, called by SaveToTag for elements with no wrapper.
		/// </summary>
		protected internal virtual void SaveElementData(TElASN1ConstrainedTag Tag)
		{
		}

		/// <summary>
		/// Resolves ptInherited through GetActualProtection, so an inherited none counts as
		/// unprotected.
		/// </summary>
		protected internal bool GetIsProtected()
		{
			TElBuiltInCryptoKeyContainerFileEncapsulatedElement self = this;
			return (self.GetActualProtection().FProtType != TElBuiltInCryptoKeyContainerFileProtectionType.ptNoProtection);
		}

		/// <summary>
		/// True either when there is no effective protection or when the protected content has
		/// already been decrypted into FInnerElement. A decrypted protected element is therefore
		/// both protected and unprotected at once.
		/// </summary>
		protected internal bool GetIsUnprotected()
		{
			TElBuiltInCryptoKeyContainerFileEncapsulatedElement self = this;
			bool result;
			if (self.GetActualProtection().FProtType != TElBuiltInCryptoKeyContainerFileProtectionType.ptNoProtection)
			{
				result = (FInnerElement != null);
			}
			else
			{
				result = true;
			}
			return result;
		}

		/// <summary>
		/// Resolves one level only: an element of type ptInherited gets FInheritedProtection
		/// exactly as stored. This requires FInheritedProtection to be set whenever the type is
		/// ptInherited.
		/// </summary>
		protected internal TElBuiltInCryptoKeyContainerFileProtectionInfo GetActualProtection()
		{
			TElBuiltInCryptoKeyContainerFileProtectionInfo result;
			if (!(FProtection.FProtType == TElBuiltInCryptoKeyContainerFileProtectionType.ptInherited))
			{
				result = FProtection;
			}
			else
			{
				result = FInheritedProtection;
			}
			return result;
		}

		/// <summary>
		/// Each caller (Unprotect, LoadFromTag, Assign, AddProtection and RemoveProtection) relies
		/// on an override that returns a fresh element of the same concrete kind.
		/// </summary>
		protected internal virtual TElBuiltInCryptoKeyContainerFileEncapsulatedElement CreateElement()
		{
			throw new EElBuiltInCryptoKeyContainerFileError(88068, "Method not implemented");
		}

		/// <summary>
		/// Does nothing when the element has no effective protection or is already decrypted.
		/// Otherwise it unlocks the protection, derives the key from the stored salt, decrypts, and
		/// parses the result into a new inner element.
		/// </summary>
		protected internal void InternalUnprotect(string ImplicitPassword, bool TryImplicit)
		{
			TElBuiltInCryptoKeyContainerFileEncapsulatedElement self = this;
			byte[] keyParam1 = null;
			byte[] keyParam2 = null;
			byte[] keyParam3 = null;
			TElBuiltInCryptoKeyContainerFileProtectionInfo protection = self.GetActualProtection();
			if (protection.FProtType == TElBuiltInCryptoKeyContainerFileProtectionType.ptNoProtection)
			{
				return;
			}
			if (FInnerElement != null)
			{
				return;
			}
			// Unlock is attempted only when needed; TryImplicit selects between the password
			// overload and the overload with no arguments.
			if (!protection.IsUnlocked())
			{
				if (TryImplicit)
				{
					protection.Unlock(ImplicitPassword);
				}
				else
				{
					protection.Unlock();
				}
			}
			// A failed unlock is reported by checking the state again, not through Unlock's return
			// value.
			if (!protection.IsUnlocked())
			{
				throw new EElBuiltInCryptoKeyContainerFileError(88130, "Element unprotection failed");
			}
			// The salt saved by Protect is reused here, so the key derived matches the one used
			// for encryption.
			protection.GetKey(FProtectedData.FSalt, ref keyParam1, ref keyParam2, ref keyParam3);
			byte[] content = protection.DecryptContent(FProtectedData.FEncryptedData, keyParam1, keyParam2, keyParam3);
			TElBuiltInCryptoKeyContainerFileEncapsulatedElement finnerElement = CreateElement();
			try
			{
				// Set before LoadFromTag because the inner element's load reads
				// FInheritedProtection to resolve ptInherited.
				finnerElement.FInheritedProtection = FInheritedProtection;
				TElASN1ConstrainedTag tag = new TElASN1ConstrainedTag();
				try
				{
					if (tag.LoadFromBuffer(content, 0, (null != content) ? content.Length : 0))
					{
						// The decrypted buffer must decode to exactly one constrained tag;
						// anything else is treated as a failed unprotection.
						if ((tag.Count == 1) && (tag.GetField(0).IsConstrained))
						{
							finnerElement.LoadFromTag(SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(tag.GetField(0)));
						}
						else
						{
							throw new EElBuiltInCryptoKeyContainerFileError(88130, "Element unprotection failed");
						}
						// The links are set only after a successful load, so a failure leaves
						// FInnerElement null.
						finnerElement.FOuterElement = this;
						FInnerElement = finnerElement;
					}
					else
					{
						throw new EElBuiltInCryptoKeyContainerFileError(88130, "Element unprotection failed");
					}
				}
				finally
				{
					object tempVar = tag;
					SBUtils.__Global.FreeAndNil(ref tempVar);
					tag = (TElASN1ConstrainedTag)tempVar;
				}
			}
			catch (Exception)
			{
				object tempVar2 = finnerElement;
				SBUtils.__Global.FreeAndNil(ref tempVar2);
				finnerElement = (TElBuiltInCryptoKeyContainerFileEncapsulatedElement)tempVar2;
				throw;
			}
		}

		/// <summary>
		/// Linear search of FAttributes for the ID object identifier; the first match wins. Returns
		/// an empty array when none is found or when FAttributes is empty. With Count 3, last
		/// becomes 3 and the indices 0, 1 and 2 are checked.
		/// </summary>
		protected internal byte[] GetID()
		{
			byte[] result = SBUtils.__Global.EmptyArray();
			int last = FAttributes.Count - 1;
			int index = 0;
			if (index <= last)
			{
				last++;
				do
				{
					if (SBUtils.__Global.CompareContent(FAttributes.get_OIDs(index), __Global.SB_OID_ELDOS_KS_OBJPROP_ID))
					{
						result = FAttributes[index];
						break;
					}
					index++;
				} while (index != last);
			}
			return result;
		}

		/// <summary>
		/// Overwrites the first matching attribute with a copy of Value, or appends a new attribute
		/// when none matches. It does not call Touch.
		/// </summary>
		protected internal void SetID(byte[] Value)
		{
			int found = -1;
			int last = FAttributes.Count - 1;
			int index = 0;
			if (index <= last)
			{
				last++;
				do
				{
					if (SBUtils.__Global.CompareContent(FAttributes.get_OIDs(index), __Global.SB_OID_ELDOS_KS_OBJPROP_ID))
					{
						found = index;
						break;
					}
					index++;
				} while (index != last);
			}
			if (found >= 0)
			{
				FAttributes[found] = SBUtils.__Global.CloneArray(Value);
			}
			else
			{
				FAttributes.Add(__Global.SB_OID_ELDOS_KS_OBJPROP_ID, Value, 0);
			}
		}

		/// <summary>
		/// Same search as GetID, keyed by the subject object identifier.
		/// </summary>
		protected internal byte[] GetSubject()
		{
			byte[] result = SBUtils.__Global.EmptyArray();
			int last = FAttributes.Count - 1;
			int index = 0;
			if (index <= last)
			{
				last++;
				do
				{
					if (SBUtils.__Global.CompareContent(FAttributes.get_OIDs(index), __Global.SB_OID_ELDOS_KS_OBJPROP_SUBJECT))
					{
						result = FAttributes[index];
						break;
					}
					index++;
				} while (index != last);
			}
			return result;
		}

		/// <summary>
		/// Replace-or-append pattern of SetID, applied to the subject attribute.
		/// </summary>
		protected internal void SetSubject(byte[] Value)
		{
			int found = -1;
			int last = FAttributes.Count - 1;
			int index = 0;
			if (index <= last)
			{
				last++;
				do
				{
					if (SBUtils.__Global.CompareContent(FAttributes.get_OIDs(index), __Global.SB_OID_ELDOS_KS_OBJPROP_SUBJECT))
					{
						found = index;
						break;
					}
					index++;
				} while (index != last);
			}
			if (found >= 0)
			{
				FAttributes[found] = SBUtils.__Global.CloneArray(Value);
			}
			else
			{
				FAttributes.Add(__Global.SB_OID_ELDOS_KS_OBJPROP_SUBJECT, Value, 0);
			}
		}

		/// <summary>
		/// Same search as GetID, keyed by the issuer object identifier.
		/// </summary>
		protected internal byte[] GetIssuer()
		{
			byte[] result = SBUtils.__Global.EmptyArray();
			int last = FAttributes.Count - 1;
			int index = 0;
			if (index <= last)
			{
				last++;
				do
				{
					if (SBUtils.__Global.CompareContent(FAttributes.get_OIDs(index), __Global.SB_OID_ELDOS_KS_OBJPROP_ISSUER))
					{
						result = FAttributes[index];
						break;
					}
					index++;
				} while (index != last);
			}
			return result;
		}

		/// <summary>
		/// Replace-or-append pattern of SetID, applied to the issuer attribute.
		/// </summary>
		protected internal void SetIssuer(byte[] Value)
		{
			int found = -1;
			int last = FAttributes.Count - 1;
			int index = 0;
			if (index <= last)
			{
				last++;
				do
				{
					if (SBUtils.__Global.CompareContent(FAttributes.get_OIDs(index), __Global.SB_OID_ELDOS_KS_OBJPROP_ISSUER))
					{
						found = index;
						break;
					}
					index++;
				} while (index != last);
			}
			if (found >= 0)
			{
				FAttributes[found] = SBUtils.__Global.CloneArray(Value);
			}
			else
			{
				FAttributes.Add(__Global.SB_OID_ELDOS_KS_OBJPROP_ISSUER, Value, 0);
			}
		}

		/// <summary>
		/// Same search as GetID, keyed by the label object identifier.
		/// </summary>
		protected internal byte[] GetObjLabel()
		{
			byte[] result = SBUtils.__Global.EmptyArray();
			int last = FAttributes.Count - 1;
			int index = 0;
			if (index <= last)
			{
				last++;
				do
				{
					if (SBUtils.__Global.CompareContent(FAttributes.get_OIDs(index), __Global.SB_OID_ELDOS_KS_OBJPROP_LABEL))
					{
						result = FAttributes[index];
						break;
					}
					index++;
				} while (index != last);
			}
			return result;
		}

		/// <summary>
		/// Replace-or-append pattern of SetID, applied to the label attribute.
		/// </summary>
		protected internal void SetObjLabel(byte[] Value)
		{
			int found = -1;
			int last = FAttributes.Count - 1;
			int index = 0;
			if (index <= last)
			{
				last++;
				do
				{
					if (SBUtils.__Global.CompareContent(FAttributes.get_OIDs(index), __Global.SB_OID_ELDOS_KS_OBJPROP_LABEL))
					{
						found = index;
						break;
					}
					index++;
				} while (index != last);
			}
			if (found >= 0)
			{
				FAttributes[found] = SBUtils.__Global.CloneArray(Value);
			}
			else
			{
				FAttributes.Add(__Global.SB_OID_ELDOS_KS_OBJPROP_LABEL, Value, 0);
			}
		}

		/// <summary>
		/// FInheritedProtection stays null here; the owner or the outer element sets it later.
		/// </summary>
		public TElBuiltInCryptoKeyContainerFileEncapsulatedElement(TElCustomCryptoProvider CryptoProv, TElBuiltInCryptoKeyContainerFile Owner)
		{
			FCryptoProvider = CryptoProv;
			FOwner = Owner;
			FProtectedData = new TElBuiltInCryptoKeyContainerFileProtectedData();
			FProtection = new TElBuiltInCryptoKeyContainerFileProtectionInfo(FCryptoProvider, Owner);
			// Back-reference so the descriptor can reach the element it protects.
			FProtection.FOwnerElement = this;
			FAttributes = new TElRelativeDistinguishedName();
			FInnerElement = null;
			FOuterElement = null;
			// Reset runs last because it calls methods on FProtection and FProtectedData, which
			// must already exist.
			Reset();
		}

		/// <summary>
		/// Reset runs first so the owned inner chain is freed before the parts it may refer to; the
		/// borrowed FInheritedProtection is left alone.
		/// </summary>
		public override void Destroy()
		{
			Reset();
			object tempVar = FProtectedData;
			SBUtils.__Global.FreeAndNil(ref tempVar);
			FProtectedData = (TElBuiltInCryptoKeyContainerFileProtectedData)tempVar;
			tempVar = FProtection;
			SBUtils.__Global.FreeAndNil(ref tempVar);
			FProtection = (TElBuiltInCryptoKeyContainerFileProtectionInfo)tempVar;
			tempVar = FAttributes;
			SBUtils.__Global.FreeAndNil(ref tempVar);
			FAttributes = (TElRelativeDistinguishedName)tempVar;
			base.Destroy();
		}

		/// <summary>
		/// Accepts tag 160, a wrapper with a protection field and a content field, or tag 161,
		/// plain element data; any other tag is rejected.
		/// </summary>
		public virtual void LoadFromTag(TElASN1ConstrainedTag Tag)
		{
			Reset();
			if ((Tag.TagId != 160) && (Tag.TagId != 161))
			{
				throw new EElBuiltInCryptoKeyContainerFileError(88127, "Unsupported element format");
			}
			// The wrapper form needs exactly two fields: a first field passing CheckType(48, true)
			// and a constrained second field.
			if ((Tag.TagId == 160) && (Tag.Count == 2) && (Tag.GetField(0).CheckType(48, true)) && (Tag.GetField(1).IsConstrained))
			{
				FProtection.LoadFromTag(SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(Tag.GetField(0)), FInheritedProtection);
				// With no effective protection, the content field holds a plain nested element,
				// which is parsed recursively. Otherwise it is kept as encrypted data until
				// Unprotect.
				if ((FProtection.FProtType == TElBuiltInCryptoKeyContainerFileProtectionType.ptNoProtection) || ((FProtection.FProtType == TElBuiltInCryptoKeyContainerFileProtectionType.ptInherited) && (FInheritedProtection.FProtType == TElBuiltInCryptoKeyContainerFileProtectionType.ptNoProtection)))
				{
					TElBuiltInCryptoKeyContainerFileEncapsulatedElement innerElement = CreateElement();
					try
					{
						innerElement.FInheritedProtection = FInheritedProtection;
						innerElement.LoadFromTag(SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(Tag.GetField(1)));
						innerElement.FOuterElement = this;
						FInnerElement = innerElement;
					}
					catch (Exception)
					{
						// Frees the partly built inner element and rethrows, so FInnerElement
						// never points at an element that failed to load.
						object tempVar = innerElement;
						SBUtils.__Global.FreeAndNil(ref tempVar);
						innerElement = (TElBuiltInCryptoKeyContainerFileEncapsulatedElement)tempVar;
						throw;
					}
				}
				else
				{
					FProtectedData.LoadFromTag(Tag.GetField(1));
				}
			}
			else if (Tag.TagId == 161)
			{
				LoadElementData(Tag);
			}
			else
			{
				throw new EElBuiltInCryptoKeyContainerFileError(88127, "Unsupported element format");
			}
		}

		public virtual void SaveToTag(TElASN1ConstrainedTag Tag)
		{
			TElBuiltInCryptoKeyContainerFileEncapsulatedElement self = this;
			// Auto-protect may re-encrypt the chain and clear FChanged, which is why the flag is
			// checked a second time.
			if (FChanged)
			{
				if (FOwner.FAutoProtectChangedElements)
				{
					FOwner.ProtectElementChain(this, false);
				}
				if (FChanged)
				{
					throw new EElBuiltInCryptoKeyContainerFileError(88137, "Element has changed and needs to be re-protected before saving");
				}
			}
			Tag.Clear();
			// The wrapper form is used when there is an inner element or effective protection. A
			// protected element that was never decrypted writes its stored ciphertext unchanged.
			if (FInnerElement != null || self.IsProtected)
			{
				FProtection.SaveToTag(SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(Tag.GetField(Tag.AddField(true))));
				TElASN1ConstrainedTag contentTag = SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(Tag.GetField(Tag.AddField(true)));
				// Mirrors the test in LoadFromTag, so a round trip keeps unprotected content in
				// plain form and protected content as ciphertext.
				if (FProtection.FProtType == TElBuiltInCryptoKeyContainerFileProtectionType.ptNoProtection || ((FProtection.FProtType == TElBuiltInCryptoKeyContainerFileProtectionType.ptInherited) && (FInheritedProtection.FProtType == TElBuiltInCryptoKeyContainerFileProtectionType.ptNoProtection)))
				{
					FInnerElement.SaveToTag(contentTag);
				}
				else
				{
					FProtectedData.SaveToTag(contentTag);
				}
				// The tag id is set after Clear and the added fields, so it describes the final
				// content.
				Tag.TagId = 160;
			}
			else
			{
				SaveElementData(Tag);
				Tag.TagId = 161;
			}
		}

		/// <summary>
		/// FInheritedProtection is kept because it is borrowed, not owned.
		/// </summary>
		public virtual void Reset()
		{
			FProtection.Reset();
			FProtectedData.Reset();
			FAttributes.Clear();
			if (FInnerElement != null)
			{
				object tempVar = FInnerElement;
				SBUtils.__Global.FreeAndNil(ref tempVar);
				FInnerElement = (TElBuiltInCryptoKeyContainerFileEncapsulatedElement)tempVar;
			}
			FOuterElement = null;
			FChanged = false;
		}

		/// <summary>
		/// Deep-copies the inner chain through the source inner element's own CreateElement, which
		/// preserves its concrete type. FInheritedProtection is shared by reference.
		/// </summary>
		public virtual void Assign(TElBuiltInCryptoKeyContainerFileEncapsulatedElement Source)
		{
			Reset();
			FProtection.Assign(Source.FProtection);
			FProtectedData.Assign(Source.FProtectedData);
			FAttributes.Assign(Source.FAttributes);
			if (Source.FInnerElement != null)
			{
				FInnerElement = Source.FInnerElement.CreateElement();
				try
				{
					FInnerElement.Assign(Source.FInnerElement);
					FInnerElement.FOuterElement = this;
				}
				catch (Exception)
				{
					object tempVar = FInnerElement;
					SBUtils.__Global.FreeAndNil(ref tempVar);
					FInnerElement = (TElBuiltInCryptoKeyContainerFileEncapsulatedElement)tempVar;
				}
			}
			FChanged = Source.FChanged;
			FInheritedProtection = Source.FInheritedProtection;
		}

		/// <summary>
		/// Builds a temporary ptInherited descriptor. AddProtection copies it into FProtection, so
		/// the temporary is freed afterwards.
		/// </summary>
		public void AddDefaultProtection()
		{
			TElBuiltInCryptoKeyContainerFileEncapsulatedElement self = this;
			TElBuiltInCryptoKeyContainerFileProtectionInfo protection = new TElBuiltInCryptoKeyContainerFileProtectionInfo(FCryptoProvider, FOwner, FInheritedProtection);
			try
			{
				protection.FProtType = TElBuiltInCryptoKeyContainerFileProtectionType.ptInherited;
				self.AddProtection(protection);
			}
			finally
			{
				object tempVar = protection;
				SBUtils.__Global.FreeAndNil(ref tempVar);
				protection = (TElBuiltInCryptoKeyContainerFileProtectionInfo)tempVar;
			}
		}

		/// <summary>
		/// AddProtection returns early for ptNoProtection, so this changes nothing, but it still
		/// throws when the element is already protected.
		/// </summary>
		public void AddNullProtection()
		{
			TElBuiltInCryptoKeyContainerFileEncapsulatedElement self = this;
			TElBuiltInCryptoKeyContainerFileProtectionInfo protection = new TElBuiltInCryptoKeyContainerFileProtectionInfo(FCryptoProvider, FOwner, FInheritedProtection);
			try
			{
				protection.FProtType = TElBuiltInCryptoKeyContainerFileProtectionType.ptNoProtection;
				self.AddProtection(protection);
			}
			finally
			{
				object tempVar = protection;
				SBUtils.__Global.FreeAndNil(ref tempVar);
				protection = (TElBuiltInCryptoKeyContainerFileProtectionInfo)tempVar;
			}
		}

		/// <summary>
		/// The three algorithm identifiers are passed to InitPassword without checks here.
		/// </summary>
		public void AddPasswordProtection(int S2KAlgorithm, int EncryptionAlgorithm, int HashAlgorithm)
		{
			TElBuiltInCryptoKeyContainerFileEncapsulatedElement self = this;
			TElBuiltInCryptoKeyContainerFileProtectionInfo protection = new TElBuiltInCryptoKeyContainerFileProtectionInfo(FCryptoProvider, FOwner, FInheritedProtection);
			try
			{
				protection.InitPassword(S2KAlgorithm, EncryptionAlgorithm, HashAlgorithm);
				self.AddProtection(protection);
			}
			finally
			{
				object tempVar = protection;
				SBUtils.__Global.FreeAndNil(ref tempVar);
				protection = (TElBuiltInCryptoKeyContainerFileProtectionInfo)tempVar;
			}
		}

		/// <summary>
		/// Wraps the current content: a copy of this element becomes the inner element, and this
		/// element becomes the protected wrapper. It throws if already protected and returns
		/// without change for none or for an inherited none. Only ptPassword and ptInherited are
		/// accepted.
		/// </summary>
		public void AddProtection(TElBuiltInCryptoKeyContainerFileProtectionInfo Prot)
		{
			TElBuiltInCryptoKeyContainerFileEncapsulatedElement self = this;
			if (self.IsProtected)
			{
				throw new EElBuiltInCryptoKeyContainerFileError(88132, "Element is already protected");
			}
			if (Prot.FProtType == TElBuiltInCryptoKeyContainerFileProtectionType.ptNoProtection)
			{
				return;
			}
			if ((Prot.FProtType == TElBuiltInCryptoKeyContainerFileProtectionType.ptInherited))
			{
				TElBuiltInCryptoKeyContainerFileProtectionInfo actual;
				// An inherited chain stored on Prot itself takes precedence over this element's
				// own inherited protection.
				if (Prot.FInheritedProtection != null)
				{
					actual = Prot.FInheritedProtection;
				}
				else
				{
					actual = FInheritedProtection;
				}
				if (actual == null)
				{
					throw new EElBuiltInCryptoKeyContainerFileError(88128, "Protection information is not available");
				}
				if (actual.FProtType == TElBuiltInCryptoKeyContainerFileProtectionType.ptNoProtection)
				{
					return;
				}
			}
			else if ((Prot.FProtType != TElBuiltInCryptoKeyContainerFileProtectionType.ptPassword))
			{
				throw new EElBuiltInCryptoKeyContainerFileError(88126, "Unsupported protection");
			}
			TElBuiltInCryptoKeyContainerFileEncapsulatedElement innerElement = CreateElement();
			// The copy's FOuterElement is null after Assign, so Touch here marks only the copy;
			// self.Touch then marks this element and its outer chain.
			innerElement.Assign(this);
			innerElement.Touch();
			self.Touch();
			FInnerElement = innerElement;
			FInnerElement.FOuterElement = this;
			FProtection.Assign(Prot);
			// Old ciphertext is discarded; the wrapper is now changed, so Protect must run before
			// SaveToTag will succeed.
			FProtectedData.Reset();
		}

		/// <summary>
		/// Unlocks the current protection first, then reinitializes it from Prot and touches the
		/// element so the next Protect re-encrypts. When security parameters are kept, switching
		/// from a real protection to a null one is refused.
		/// </summary>
		public void ChangeProtection(TElBuiltInCryptoKeyContainerFileProtectionInfo Prot, bool KeepSecurityParameters)
		{
			TElBuiltInCryptoKeyContainerFileEncapsulatedElement self = this;
			if (FProtection.IsLocked() && !FProtection.IsUnlocked())
			{
				FProtection.Unlock();
			}
			if (KeepSecurityParameters)
			{
				if (Prot.IsNull() && (!FProtection.IsNull()))
				{
					throw new EElBuiltInCryptoKeyContainerFileError(88145, "Protection cannot be changed");
				}
				FProtection.Init(Prot, true);
			}
			else
			{
				FProtection.Init(Prot, false);
			}
			self.Touch();
		}

		/// <summary>
		/// Reapplies the current protection to itself with its parameters kept, which marks the
		/// element changed and forces encryption again.
		/// </summary>
		public void ChangeProtection()
		{
			TElBuiltInCryptoKeyContainerFileEncapsulatedElement self = this;
			self.ChangeProtection(FProtection, true);
		}

		/// <summary>
		/// Replaces this wrapper with its decrypted inner content; it needs the element decrypted
		/// first.
		/// </summary>
		public void RemoveProtection()
		{
			TElBuiltInCryptoKeyContainerFileEncapsulatedElement self = this;
			if (!self.IsProtected)
			{
				return;
			}
			if (!self.IsUnprotected)
			{
				throw new EElBuiltInCryptoKeyContainerFileError(88136, "Element is protected");
			}
			TElBuiltInCryptoKeyContainerFileEncapsulatedElement outer = FOuterElement;
			// The inner element is copied first because Assign begins with Reset, which frees
			// FInnerElement while it would still be read.
			TElBuiltInCryptoKeyContainerFileEncapsulatedElement copy = CreateElement();
			try
			{
				copy.Assign(FInnerElement);
				Assign(copy);
				// Restored because Reset inside Assign cleared the link to the outer element.
				FOuterElement = outer;
			}
			finally
			{
				object tempVar = copy;
				SBUtils.__Global.FreeAndNil(ref tempVar);
				copy = (TElBuiltInCryptoKeyContainerFileEncapsulatedElement)tempVar;
			}
			self.Touch();
		}

		/// <summary>
		/// Skips unchanged elements unless forced, and clears the flag without encrypting when
		/// there is no effective protection. Otherwise it serializes the inner element, encrypts it
		/// with a key derived from a fresh salt, and stores both.
		/// </summary>
		public void Protect(bool ForceReprotection)
		{
			TElBuiltInCryptoKeyContainerFileEncapsulatedElement self = this;
			byte[] salt = null;
			byte[] keyParam1 = null;
			byte[] keyParam2 = null;
			byte[] keyParam3 = null;
			byte[] content = null;
			if ((!FChanged) && (!ForceReprotection))
			{
				return;
			}
			if (FProtection.ProtType == TElBuiltInCryptoKeyContainerFileProtectionType.ptNoProtection || ((FProtection.ProtType == TElBuiltInCryptoKeyContainerFileProtectionType.ptInherited) && (FInheritedProtection.ProtType == TElBuiltInCryptoKeyContainerFileProtectionType.ptNoProtection)))
			{
				FChanged = false;
				return;
			}
			TElBuiltInCryptoKeyContainerFileProtectionInfo protection;
			if (FProtection.ProtType == TElBuiltInCryptoKeyContainerFileProtectionType.ptInherited)
			{
				protection = self.GetActualProtection();
			}
			else
			{
				protection = FProtection;
			}
			// A protected element must be decrypted (or newly wrapped) before it can be encrypted
			// again.
			if (FInnerElement == null)
			{
				throw new EElBuiltInCryptoKeyContainerFileError(88133, "Internal error");
			}
			if (!protection.IsUnlocked())
			{
				protection.Unlock();
			}
			if (!protection.IsUnlocked())
			{
				throw new EElBuiltInCryptoKeyContainerFileError(88134, "Element protection failed");
			}
			if (protection.ProtType != TElBuiltInCryptoKeyContainerFileProtectionType.ptNoProtection)
			{
				// A new 16-byte random salt on every call, so each encryption derives a different
				// key.
				SBUtils.__Global.SetLength(ref salt, 16);
				SBRandom.__Global.SBRndGenerate(salt, 0, (null != salt) ? salt.Length : 0);
				protection.GetKey(salt, ref keyParam1, ref keyParam2, ref keyParam3);
				TElASN1ConstrainedTag tag = new TElASN1ConstrainedTag();
				try
				{
					FInnerElement.SaveToTag(tag);
					int size = 0;
					// Two passes: the first call is made with an empty buffer and size 0, the
					// buffer is sized from the returned size, and the second call writes; the
					// buffer is then trimmed to the written length.
					tag.SaveToBuffer(ref content, 0, ref size);
					SBUtils.__Global.SetLength(ref content, size);
					tag.SaveToBuffer(ref content, 0, ref size);
					SBUtils.__Global.SetLength(ref content, size);
				}
				finally
				{
					object tempVar = tag;
					SBUtils.__Global.FreeAndNil(ref tempVar);
					tag = (TElASN1ConstrainedTag)tempVar;
				}
				FProtectedData.FEncryptedData = protection.EncryptContent(content, keyParam1, keyParam2, keyParam3);
				// Stored next to the ciphertext so InternalUnprotect can derive the same key.
				FProtectedData.FSalt = salt;
			}
			FChanged = false;
		}

		/// <summary>
		/// Unlocks through the protection's own Unlock overload with no password.
		/// </summary>
		public void Unprotect()
		{
			TElBuiltInCryptoKeyContainerFileEncapsulatedElement self = this;
			self.InternalUnprotect("", false);
		}

		/// <summary>
		/// Tries Password through the Unlock overload when the protection is locked.
		/// </summary>
		public void Unprotect(string Password)
		{
			TElBuiltInCryptoKeyContainerFileEncapsulatedElement self = this;
			self.InternalUnprotect(Password, true);
		}

		/// <summary>
		/// Drops the decrypted inner element; the stored ciphertext stays, so the element can be
		/// decrypted again later.
		/// </summary>
		public void Forget()
		{
			if (FInnerElement != null)
			{
				object tempVar = FInnerElement;
				SBUtils.__Global.FreeAndNil(ref tempVar);
				FInnerElement = (TElBuiltInCryptoKeyContainerFileEncapsulatedElement)tempVar;
			}
		}

		/// <summary>
		/// Walks FOuterElement links upward; touching the innermost of three nested elements marks
		/// all three as changed.
		/// </summary>
		public void Touch()
		{
			FChanged = true;
			if (FOuterElement != null)
			{
				FOuterElement.Touch();
			}
		}

		/// <summary>
		/// Reads and writes the ID attribute; the setter does not call Touch.
		/// </summary>
		public byte[] ID
		{
			get
			{
				TElBuiltInCryptoKeyContainerFileEncapsulatedElement self = this;
				return self.GetID();
			}

			set
			{
				TElBuiltInCryptoKeyContainerFileEncapsulatedElement self = this;
				self.SetID(value);
			}
		}

		public byte[] Subject
		{
			get
			{
				TElBuiltInCryptoKeyContainerFileEncapsulatedElement self = this;
				return self.GetSubject();
			}

			set
			{
				TElBuiltInCryptoKeyContainerFileEncapsulatedElement self = this;
				self.SetSubject(value);
			}
		}

		public byte[] Issuer
		{
			get
			{
				TElBuiltInCryptoKeyContainerFileEncapsulatedElement self = this;
				return self.GetIssuer();
			}

			set
			{
				TElBuiltInCryptoKeyContainerFileEncapsulatedElement self = this;
				self.SetIssuer(value);
			}
		}

		public byte[] ObjLabel
		{
			get
			{
				TElBuiltInCryptoKeyContainerFileEncapsulatedElement self = this;
				return self.GetObjLabel();
			}

			set
			{
				TElBuiltInCryptoKeyContainerFileEncapsulatedElement self = this;
				self.SetObjLabel(value);
			}
		}

		public TElBuiltInCryptoKeyContainerFileProtectionInfo Protection
		{
			get
			{
				return FProtection;
			}
		}

		public bool IsProtected
		{
			get
			{
				TElBuiltInCryptoKeyContainerFileEncapsulatedElement self = this;
				return self.GetIsProtected();
			}
		}

		public bool IsUnprotected
		{
			get
			{
				TElBuiltInCryptoKeyContainerFileEncapsulatedElement self = this;
				return self.GetIsUnprotected();
			}
		}

		public TElBuiltInCryptoKeyContainerFileEncapsulatedElement InnerElement
		{
			get
			{
				return FInnerElement;
			}
		}

		public TElBuiltInCryptoKeyContainerFileEncapsulatedElement OuterElement
		{
			get
			{
				return FOuterElement;
			}
		}

		/// <summary>
		/// Stored by reference; an inner element that already exists keeps the value it was given
		/// earlier.
		/// </summary>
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

		public TElRelativeDistinguishedName Attributes
		{
			get
			{
				return FAttributes;
			}
		}

		public bool Changed
		{
			get
			{
				return FChanged;
			}
		}
	}
}
