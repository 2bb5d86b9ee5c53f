/*
 * Holds a key container in memory as three lists (keys, objects, attributes), a default protection
 * setting and a 16-byte random identifier, and reads and writes it as an ASN.1 tree. Loading
 * parses a stream into a tag tree and requires one sequence holding five sequences: a header with
 * magic and identifier, the default protection, then the three lists. Saving builds the same five
 * parts in the same order. Each list entry carries a chain of encapsulated layers linked by
 * InnerElement; protecting walks a chain from innermost to outermost, and unprotecting walks from
 * outermost inward. Passwords come from the caller through three events, and file access goes
 * through a replaceable file-system adapter that falls back to a disk adapter.
 */
using System;
using System.Collections;
using System.IO;
using System.Runtime.InteropServices;
using SBUtils;
using SBASN1Tree;
using SBCryptoProv;
using SBDiskFSAdapter;
using SBRandom;
using SBCustomFSAdapter;

namespace SBCryptoProvBuiltIn
{
	[ComVisible(true)]
	public class TElBuiltInCryptoKeyContainerFile : TSBDisposableBase
	{
		/// <summary>
		/// ASN.1 tag numbers: 48 (0x30) is the constructed SEQUENCE tag and 4 is OCTET STRING.
		/// </summary>
		private const byte SB_ASN1_SEQUENCE = 48;
		private const byte SB_ASN1_OCTET_STRING = 4;
		/// <summary>
		/// Algorithm identifiers passed by the parameterless AddPasswordProtection as its defaults.
		/// </summary>
		private const int S2K_ALG_SALTED_ITERATED = 29266;
		private const int ENCRYPTION_ALG_AES256 = 28679;
		private const int HASH_ALG_SHA256 = 28932;
		/// <summary>
		/// Open modes handed to the file-system adapter, read by LoadFromFile and create by
		/// SaveToFile.
		/// </summary>
		private const uint OPEN_MODE_READ = 1;
		private const uint OPEN_MODE_CREATE = 4;

		protected internal TElCustomCryptoProvider FCryptoProvider;
		/// <summary>
		/// Filled with 16 random bytes by the constructor and by every Reset, then replaced by the
		/// header value when a file is loaded.
		/// </summary>
		protected internal byte[] FContainerUID;
		/// <summary>
		/// Owned by this container and freed in Destroy; every element info gets this same object
		/// as InheritedProtection, so changes to it reach all elements that inherit it.
		/// </summary>
		protected internal TElBuiltInCryptoKeyContainerFileProtectionInfo FDefProtectionInfo;
		/// <summary>
		/// The three lists own their entries: RemoveKey, RemoveObject and RemoveAttribute free an
		/// entry before dropping it.
		/// </summary>
		protected internal ArrayList FKeys;
		protected internal ArrayList FObjects;
		protected internal ArrayList FAttributes;
		protected internal bool FAutoLockProtections;
		protected internal bool FAutoProtectChangedElements;
		protected internal TSBCKSFProtectionPasswordNeededEvent FOnProtectionPasswordNeeded;
		protected internal TSBCKSFUnprotectionPasswordNeededEvent FOnUnprotectionPasswordNeeded;
		protected internal TSBCKSFUnprotectionPasswordInvalidEvent FOnUnprotectionPasswordInvalid;
		/// <summary>
		/// FDefaultFSAdapter is created in the constructor and freed in Destroy; FFileSystemAdapter
		/// is set by the caller, is not freed here, and takes precedence whenever it is non-null.
		/// </summary>
		protected internal TElCustomFileSystemAdapter FDefaultFSAdapter;
		protected internal TElCustomFileSystemAdapter FFileSystemAdapter;

        /// <summary>
        /// The three events store their handlers in the matching fields, which the Request methods
        /// below check for null before calling.
        /// </summary>
        public event TSBCKSFProtectionPasswordNeededEvent OnProtectionPasswordNeeded
        {
            add
            {
                FOnProtectionPasswordNeeded += value;
            }
            remove
            {
                FOnProtectionPasswordNeeded -= value;
            }
        }
        public event TSBCKSFUnprotectionPasswordNeededEvent OnUnprotectionPasswordNeeded
        {
            add
            {
                FOnUnprotectionPasswordNeeded += value;
            }
            remove
            {
                FOnUnprotectionPasswordNeeded -= value;
            }
        }
        public event TSBCKSFUnprotectionPasswordInvalidEvent OnUnprotectionPasswordInvalid
        {
            add
            {
                FOnUnprotectionPasswordInvalid += value;
            }
            remove
            {
                FOnUnprotectionPasswordInvalid -= value;
            }
        }

		/// <summary>
		/// The global helper takes a ref object, so the typed reference is copied into an object
		/// temporary and whatever the helper leaves there is cast back into the caller's variable.
		/// </summary>
		private static void FreeAndNil<T>(ref T Obj) where T : class
		{
			object Temp = Obj;
			SBUtils.__Global.FreeAndNil(ref Temp);
			Obj = (T)Temp;
		}

        /// <summary>
        /// Reset runs first so that a load replaces the current contents instead of merging with
        /// them. Any root without exactly five constructed sequences is rejected before any field
        /// is read.
        /// </summary>
        protected internal void ProcessFile(TElASN1ConstrainedTag Root)
		{
			TElBuiltInCryptoKeyContainerFile self = this;
			self.Reset();

			if (Root.Count != 5 || (
			!Root.GetField(0).CheckType(SB_ASN1_SEQUENCE, true)) ||
			(!Root.GetField(1).CheckType(SB_ASN1_SEQUENCE, true)) ||
			(!Root.GetField(2).CheckType(SB_ASN1_SEQUENCE, true)) ||
			(!Root.GetField(3).CheckType(SB_ASN1_SEQUENCE, true)) ||
			(!Root.GetField(4).CheckType(SB_ASN1_SEQUENCE, true)))
				self.RaiseUnsupportedFormatException();

			// The header must be exactly two primitive octet strings: the magic bytes, then the
			// container identifier.
			TElASN1ConstrainedTag Header = (TElASN1ConstrainedTag)Root.GetField(0);
			if ((Header.Count != 2) ||
			(!Header.GetField(0).CheckType(SB_ASN1_OCTET_STRING, false)) ||
			(!Header.GetField(1).CheckType(SB_ASN1_OCTET_STRING, false)))
			self.RaiseUnsupportedFormatException();

			// The magic must equal GetMagic byte for byte; otherwise the file is rejected before
			// the identifier is taken.
			if (!SBUtils.__Global.CompareContent(((TElASN1SimpleTag)Header.GetField(0)).Content, self.GetMagic()))
				self.RaiseUnsupportedFormatException();
			FContainerUID = ((TElASN1SimpleTag)Header.GetField(1)).Content;

			// Default protection is read before the lists, because each list entry gets
			// FDefProtectionInfo as its inherited protection before it loads.
			self.ReadProtectionInfo((TElASN1ConstrainedTag)Root.GetField(1), FDefProtectionInfo);
			self.ReadKeys((TElASN1ConstrainedTag)Root.GetField(2));
			self.ReadObjects((TElASN1ConstrainedTag)Root.GetField(3));
			self.ReadAttributes((TElASN1ConstrainedTag)Root.GetField(4));
		}
		protected internal void ReadProtectionInfo(TElASN1ConstrainedTag Tag, TElBuiltInCryptoKeyContainerFileProtectionInfo ProtInfo)
		{
			// When called from ProcessFile, FDefProtectionInfo is both the object being loaded and
			// the parent protection passed to it.
			ProtInfo.LoadFromTag(Tag, FDefProtectionInfo);
		}
		protected internal void ReadKeys(TElASN1ConstrainedTag Tag)
		{
			TElBuiltInCryptoKeyContainerFile self = this;
			if (Tag.TagId != SB_ASN1_SEQUENCE)
				self.RaiseUnsupportedFormatException();
			// Entries that are not constructed sequences are skipped. An entry whose LoadFromTag
			// throws is freed and left out, and the exception does not propagate, so the readable
			// entries still load.
			for (int I = 0, stop_ = Tag.Count - 1; I <= stop_; I++)
			{
				if (Tag.GetField(I).CheckType(SB_ASN1_SEQUENCE, true))
				{
					TElBuiltInCryptoKeyContainerFileKeyInfo Info;
					Info = new TElBuiltInCryptoKeyContainerFileKeyInfo(FCryptoProvider, this);
					try
					{
						// The inherited protection is set before LoadFromTag so that loading can
						// refer to the default protection.
						Info.InheritedProtection = FDefProtectionInfo;
						Info.LoadFromTag(((TElASN1ConstrainedTag)Tag.GetField(I)));
						FKeys.Add(Info);
					}
					catch (Exception)
					{
						FreeAndNil(ref Info);
					}
				}
			}
		}
		/// <summary>
		/// Same pattern as ReadKeys, filling FObjects.
		/// </summary>
		protected internal void ReadObjects(TElASN1ConstrainedTag Tag)
		{
			TElBuiltInCryptoKeyContainerFile self = this;
			if (Tag.TagId != SB_ASN1_SEQUENCE)
				self.RaiseUnsupportedFormatException();
			for (int I = 0, stop_ = Tag.Count - 1; I <= stop_; I++)
			{
				if (Tag.GetField(I).CheckType(SB_ASN1_SEQUENCE, true))
				{
					TElBuiltInCryptoKeyContainerFileObjectInfo Info;
					Info = new TElBuiltInCryptoKeyContainerFileObjectInfo(FCryptoProvider, this);
					try
					{
						Info.InheritedProtection = FDefProtectionInfo;
						Info.LoadFromTag(((TElASN1ConstrainedTag)Tag.GetField(I)));
						FObjects.Add(Info);
					}
					catch (Exception)
					{
						FreeAndNil(ref Info);
					}
				}
			}
		}
		/// <summary>
		/// Same pattern as ReadKeys, filling FAttributes.
		/// </summary>
		protected internal void ReadAttributes(TElASN1ConstrainedTag Tag)
		{
			TElBuiltInCryptoKeyContainerFile self = this;
			if (Tag.TagId != SB_ASN1_SEQUENCE)
				self.RaiseUnsupportedFormatException();
			for (int I = 0, stop_ = Tag.Count - 1; I <= stop_; I++)
			{
				if (Tag.GetField(I).CheckType(SB_ASN1_SEQUENCE, true))
				{
					TElBuiltInCryptoKeyContainerFileAttributeInfo Info;
					Info = new TElBuiltInCryptoKeyContainerFileAttributeInfo(FCryptoProvider, this);
					try
					{
						Info.InheritedProtection = FDefProtectionInfo;
						Info.LoadFromTag(((TElASN1ConstrainedTag)Tag.GetField(I)));
						FAttributes.Add(Info);
					}
					catch (Exception)
					{
						FreeAndNil(ref Info);
					}
				}
			}
		}
		protected internal void SaveFile(TElASN1ConstrainedTag Root)
		{
			TElBuiltInCryptoKeyContainerFile self = this;
			// The root is cleared and rebuilt as five constructed children in exactly the order
			// that ProcessFile checks.
			Root.Clear();
			Root.TagId = SB_ASN1_SEQUENCE;
			TElASN1ConstrainedTag Header;
			// AddField(true) appends a constructed child and returns its index; GetField then
			// fetches it for filling.
			Header = ((TElASN1ConstrainedTag)Root.GetField(Root.AddField(true)));
			Header.TagId = SB_ASN1_SEQUENCE;
			TElASN1SimpleTag MagicTag;
			MagicTag = (TElASN1SimpleTag)((TElASN1ConstrainedTag)Header).GetField(((TElASN1ConstrainedTag)Header).AddField(false));
			MagicTag.TagId = SB_ASN1_OCTET_STRING;
			MagicTag.Content = self.GetMagic();
			// The same variable is reused for the second octet string, which carries the container
			// identifier.
			MagicTag = (TElASN1SimpleTag)((TElASN1ConstrainedTag)Header).GetField(((TElASN1ConstrainedTag)Header).AddField(false));
			MagicTag.TagId = SB_ASN1_OCTET_STRING;
			MagicTag.Content = FContainerUID;
			Header = ((TElASN1ConstrainedTag)Root.GetField(Root.AddField(true)));
			Header.TagId = SB_ASN1_SEQUENCE;
			FDefProtectionInfo.SaveToTag(Header);
			Header = ((TElASN1ConstrainedTag)Root.GetField(Root.AddField(true)));
			Header.TagId = SB_ASN1_SEQUENCE;
			// Each key is written into its own constructed child. An empty list still produces an
			// empty sequence, which ReadKeys reads back as zero entries.
			for (int I = 0, stop_ = FKeys.Count - 1; I <= stop_; I++)
			{
				TElASN1ConstrainedTag En;
				En = ((TElASN1ConstrainedTag)Header.GetField(Header.AddField(true)));
				((TElBuiltInCryptoKeyContainerFileKeyInfo)FKeys[I]).SaveToTag(En);
			}
			Header = ((TElASN1ConstrainedTag)Root.GetField(Root.AddField(true)));
			Header.TagId = SB_ASN1_SEQUENCE;
			for (int I = 0, stop_ = FObjects.Count - 1; I <= stop_; I++)
			{
				TElASN1ConstrainedTag En;
				En = ((TElASN1ConstrainedTag)Header.GetField(Header.AddField(true)));
				((TElBuiltInCryptoKeyContainerFileObjectInfo)FObjects[I]).SaveToTag(En);
			}
			Header = ((TElASN1ConstrainedTag)Root.GetField(Root.AddField(true)));
			Header.TagId = SB_ASN1_SEQUENCE;
			for (int I = 0, stop_ = FAttributes.Count - 1; I <= stop_; I++)
			{
				TElASN1ConstrainedTag En;
				En = ((TElASN1ConstrainedTag)Header.GetField(Header.AddField(true)));
				((TElBuiltInCryptoKeyContainerFileAttributeInfo)FAttributes[I]).SaveToTag(En);
			}
		}
		/// <summary>
		/// Builds a new 6-byte array on each call, so callers that compare or store it never share
		/// one buffer.
		/// </summary>
		protected internal byte[] GetMagic()
		{
			byte[] result = null;
			SBUtils.__Global.SetLength(ref result, 6);
			result[0] = 0xAA;
			result[1] = 0xDA;
			result[2] = 0xED;
			result[3] = 0xAE;
			result[4] = 1;
			result[5] = 0;
			return result;
		}
		protected internal void RaiseUnsupportedFormatException()
		{
			// Uses the same error code as the parse failure in LoadFromStream.
			throw new EElBuiltInCryptoKeyContainerFileError(88125, "Unsupported container format");
		}
		protected internal TElBuiltInCryptoKeyContainerFileKeyInfo GetKey(int Index)
		{
			// The `as` cast yields null for an entry of another type; an index outside 0..Count-1
			// throws from ArrayList.
			return FKeys[Index] as TElBuiltInCryptoKeyContainerFileKeyInfo;
		}
		protected internal TElBuiltInCryptoKeyContainerFileObjectInfo GetObject(int Index)
		{
			return FObjects[Index] as TElBuiltInCryptoKeyContainerFileObjectInfo;
		}
		protected internal TElBuiltInCryptoKeyContainerFileAttributeInfo GetAttribute(int Index)
		{
			return FAttributes[Index] as TElBuiltInCryptoKeyContainerFileAttributeInfo;
		}
		protected internal int GetKeyCount()
		{
			return FKeys.Count;
		}
		protected internal int GetObjectCount()
		{
			return FObjects.Count;
		}
		protected internal int GetAttributeCount()
		{
			return FAttributes.Count;
		}
		protected internal bool RequestProtectionPassword(TElBuiltInCryptoKeyContainerFileEncapsulatedElement Element, TElBuiltInCryptoKeyContainerFileProtectionInfo Prot, ref string Password, ref string PasswordHint)
		{
			// The outputs are cleared first, so with no handler, or with a handler that leaves
			// them alone, the caller sees empty strings.
			Password = "";
			PasswordHint = "";
			if (FOnProtectionPasswordNeeded == null)
				return false;
			// Success starts as true, so a handler has to set it to false to decline; with no
			// handler the method returns false.
			bool Success = true;
			FOnProtectionPasswordNeeded(this, Element, Prot, ref Password, ref PasswordHint, ref Success);
			return Success;
		}
		protected internal bool RequestUnprotectionPassword(TElBuiltInCryptoKeyContainerFileEncapsulatedElement Element, TElBuiltInCryptoKeyContainerFileProtectionInfo Prot, ref string Password)
		{
			Password = "";
			if (FOnUnprotectionPasswordNeeded == null)
				return false;
			bool Success = true;
			// The hint stored in Prot is passed to the handler so that it can show it while
			// asking.
			FOnUnprotectionPasswordNeeded(this, Element, Prot, Prot.FPasswordHint, ref Password, ref Success);
			return Success;
		}

		protected internal bool RequestAnotherUnprotectionAttempt(TElBuiltInCryptoKeyContainerFileEncapsulatedElement Element, TElBuiltInCryptoKeyContainerFileProtectionInfo Prot)
		{
			if (FOnUnprotectionPasswordInvalid == null)
				return false;
			// TryAgain starts as false, so a retry happens only when a handler explicitly asks for
			// one.
			bool TryAgain = false;
			FOnUnprotectionPasswordInvalid(this, Element, Prot, ref TryAgain);
			return TryAgain;
		}
		/// <summary>
		/// Collects the chain from the outermost layer inward, then processes it from the innermost
		/// layer outward. After a layer is protected, its enclosing layer is touched, because that
		/// layer wraps content that has just changed. For example, with chain A→B→C and
		/// UpdateAlreadyProtected true, C, B and A are protected in that order, and B and A are
		/// touched first.
		/// </summary>
		protected internal void ProtectElementChain(TElBuiltInCryptoKeyContainerFileEncapsulatedElement RootElem, bool UpdateAlreadyProtected)
		{
			ArrayList ChainStack;
			ChainStack = new ArrayList();
			try
			{
				TElBuiltInCryptoKeyContainerFileEncapsulatedElement E;
				E = RootElem;
				while (true)
				{
					if (E == null)
						break;
					ChainStack.Add(E);
					E = E.InnerElement;
				}
				for (int I = ChainStack.Count - 1; I >= 0; I--)
				{
					// A layer is processed only if it is marked changed, or if the caller asked
					// for every layer to be redone.
					if (((TElBuiltInCryptoKeyContainerFileEncapsulatedElement)ChainStack[I]).FChanged || UpdateAlreadyProtected)
					{
						((TElBuiltInCryptoKeyContainerFileEncapsulatedElement)ChainStack[I]).Protect(UpdateAlreadyProtected);
						if (I > 0)
							((TElBuiltInCryptoKeyContainerFileEncapsulatedElement)ChainStack[I - 1]).Touch();
					}
				}
			}
			finally
			{
				FreeAndNil(ref ChainStack);
			}
		}
		/// <summary>
		/// Walks from the outermost layer inward, the reverse of ProtectElementChain. Layers that
		/// are not protected, or are already unprotected, are passed over.
		/// </summary>
		protected internal void UnprotectElementChain(TElBuiltInCryptoKeyContainerFileEncapsulatedElement RootElem)
		{
			TElBuiltInCryptoKeyContainerFileEncapsulatedElement E;
			E = RootElem;
			while (true)
			{
				if (E == null)
					break;
				if (E.IsProtected && !E.IsUnprotected)
					E.Unprotect();
				E = E.InnerElement;
			}
		}
		/// <summary>
		/// Touches every layer across all three lists whose own protection type is 1, the type that
		/// WrapWithDefProtection gives layers using the default protection.
		/// </summary>
		protected internal void TouchAllElementsWithDefProtection()
		{
			TElBuiltInCryptoKeyContainerFile self = this;
			for (int I = 0, stop_ = FKeys.Count - 1; I <= stop_; I++)
				self.TouchDefProtectedChain(((TElBuiltInCryptoKeyContainerFileKeyInfo)FKeys[I]).FEncapsulatedElement);
			for (int I = 0, stop_ = FObjects.Count - 1; I <= stop_; I++)
				self.TouchDefProtectedChain(((TElBuiltInCryptoKeyContainerFileObjectInfo)FObjects[I]).FEncapsulatedElement);
			for (int I = 0, stop_ = FAttributes.Count - 1; I <= stop_; I++)
				self.TouchDefProtectedChain(((TElBuiltInCryptoKeyContainerFileAttributeInfo)FAttributes[I]).FEncapsulatedElement);
		}
		protected internal TElCustomFileSystemAdapter CurrentFSAdapter()
		{
			// A caller-set adapter wins; when it is null the disk adapter made in the constructor
			// is used.
			return FFileSystemAdapter == null ? FDefaultFSAdapter : FFileSystemAdapter;
		}
		protected internal void SetFileSystemAdapter(TElCustomFileSystemAdapter Value)
		{
			// Stores the reference only; Destroy frees just the default adapter, so the caller
			// keeps ownership of this one.
			FFileSystemAdapter = Value;
		}
		protected internal TElCustomFileSystemAdapter GetFileSystemAdapter()
		{
			TElBuiltInCryptoKeyContainerFile self = this;
			return self.CurrentFSAdapter();
		}

        public TElBuiltInCryptoKeyContainerFile(TElCustomCryptoProvider CryptoProv)
			: base()
		{
			// The default protection is created before the lists because new entries and loaded
			// entries take it as their inherited protection. Both auto flags start as true.
			FCryptoProvider = CryptoProv;
			FDefProtectionInfo = new TElBuiltInCryptoKeyContainerFileProtectionInfo(FCryptoProvider, this);
			FKeys = new ArrayList();
			FObjects = new ArrayList();
			FAttributes = new ArrayList();
			SBUtils.__Global.SetLength(ref FContainerUID, 16);
			SBRandom.__Global.SBRndGenerate(FContainerUID, 0, (FContainerUID != null) ? (FContainerUID.Length) : (0));
			FAutoLockProtections = true;
			FAutoProtectChangedElements = true;
			FFileSystemAdapter = null;
			FDefaultFSAdapter = new TElDiskFileSystemAdapter();
		}
		public override void Destroy()
		{
			TElBuiltInCryptoKeyContainerFile self = this;
			// Reset frees all list entries while the default protection they reference still
			// exists; only then are the owned objects released.
			self.Reset();
			FreeAndNil(ref FDefaultFSAdapter);
			FreeAndNil(ref FDefProtectionInfo);
			FreeAndNil(ref FKeys);
			FreeAndNil(ref FObjects);
			FreeAndNil(ref FAttributes);
			base.Destroy();
		}
		/// <summary>
		/// A stream that cannot be parsed throws, and so does a parsed stream whose top level is not
		/// a single sequence.
		/// </summary>
		public void LoadFromStream(Stream Stream)
		{
			TElBuiltInCryptoKeyContainerFile self = this;
			TElASN1ConstrainedTag Tag;
			Tag = new TElASN1ConstrainedTag();
			try
			{
				// The tag loaded here is a wrapper, and the top-level items of the stream become
				// its fields, so a valid container gives exactly one field, a sequence.
				if (!Tag.LoadFromStream(Stream, 0))
					throw new EElBuiltInCryptoKeyContainerFileError(88125, "Unsupported container format");
				if (Tag.Count == 1 && Tag.GetField(0).CheckType(SB_ASN1_SEQUENCE, true))
					self.ProcessFile((TElASN1ConstrainedTag)Tag.GetField(0));
				else
					self.RaiseUnsupportedFormatException();

			}
			finally
			{
				// The parsed tree is freed whether the load succeeds or throws.
				FreeAndNil(ref Tag);
			}
		}
		public void LoadFromFile(string Filename)
		{
			TElBuiltInCryptoKeyContainerFile self = this;
			Stream aStream = null;
			TElCustomFileSystemAdapter FSAdapter = self.CurrentFSAdapter();
			// The file is opened for reading while other writers are denied. A nonzero adapter
			// result is raised before the try block, so the finally block frees only a stream that
			// was actually opened.
			int tmp = FSAdapter.GetFileStream(Filename, OPEN_MODE_READ, TSBFileShareMode.ssmDenyWrite, ref aStream);

			if (tmp != 0)
			{
				SBCustomFSAdapter.__Global.RaiseVFSAdapterError(tmp, Filename);
			}

			try
			{
				self.LoadFromStream(aStream);
			}
			finally
			{
				FreeAndNil(ref aStream);
			}
		}
		public void SaveToStream(Stream Stream)
		{
			TElBuiltInCryptoKeyContainerFile self = this;
			TElASN1ConstrainedTag Tag;
			Tag = new TElASN1ConstrainedTag();
			try
			{
				// The tag itself is the root passed to SaveFile, which clears it and fills in the
				// five parts.
				Tag.TagId = SB_ASN1_SEQUENCE;
				self.SaveFile(Tag);
				Tag.SaveToStream(Stream);
			}
			finally
			{
				FreeAndNil(ref Tag);
			}
		}
		public void SaveToFile(string Filename)
		{
			TElBuiltInCryptoKeyContainerFile self = this;
			Stream aStream = null;
			TElCustomFileSystemAdapter FSAdapter = self.CurrentFSAdapter();

			// Opens in create mode with exclusive sharing; failures are raised before the try
			// block, as in LoadFromFile.
			int tmp = FSAdapter.GetFileStream(Filename, OPEN_MODE_CREATE,
											  TSBFileShareMode.ssmExclusive, ref aStream);

			if (tmp != 0)
			{
				SBCustomFSAdapter.__Global.RaiseVFSAdapterError(tmp, Filename);
			}

			try
			{
				self.SaveToStream(aStream);
			}
			finally
			{
				FreeAndNil(ref aStream);
			}
		}
		public void Reset()
		{
			TElBuiltInCryptoKeyContainerFile self = this;
			// A new random identifier is drawn, the default protection is reset, and every list
			// entry is freed.
			SBUtils.__Global.SetLength(ref FContainerUID, 16);
			SBRandom.__Global.SBRndGenerate(FContainerUID, 0, (FContainerUID != null) ? (FContainerUID.Length) : (0));
			FDefProtectionInfo.Reset();
			self.ClearKeys();
			self.ClearObjects();
			self.ClearAttributes();
		}
		public void AddPasswordProtection(int S2KAlgorithm, int EncryptionAlgorithm, int HashAlgorithm)
		{
			TElBuiltInCryptoKeyContainerFile self = this;
			TElBuiltInCryptoKeyContainerFileProtectionInfo Info;
			// A temporary protection is built and initialised with the chosen algorithms;
			// AddProtection copies it with Assign, so freeing the temporary in finally is safe for
			// the container.
			Info = new TElBuiltInCryptoKeyContainerFileProtectionInfo(FCryptoProvider, this, null);
			try
			{
				Info.InitPassword(S2KAlgorithm, EncryptionAlgorithm, HashAlgorithm);
				self.AddProtection(Info);
			}
			finally
			{
				FreeAndNil(ref Info);
			}
		}
		public void AddPasswordProtection()
		{
			TElBuiltInCryptoKeyContainerFile self = this;
			self.AddPasswordProtection(S2K_ALG_SALTED_ITERATED, ENCRYPTION_ALG_AES256, HASH_ALG_SHA256);
		}
		public void AddProtection(TElBuiltInCryptoKeyContainerFileProtectionInfo Prot)
		{
			TElBuiltInCryptoKeyContainerFile self = this;
			// Allowed only while the default protection type is 0. Requesting type 0 does nothing,
			// and of the other types only 2 is accepted; 1 and any other value throw.
			if (FDefProtectionInfo.ProtType != 0)
				throw new EElBuiltInCryptoKeyContainerFileError(88132, "Element is already protected");
			if (Prot.FProtType == 0)
				return;
			if (Prot.FProtType == 1)
				throw new EElBuiltInCryptoKeyContainerFileError(88128, "Protection information is not available");
			if (Prot.FProtType != 2)
				throw new EElBuiltInCryptoKeyContainerFileError(88126, "Unsupported protection");
			// Every entry gets a new outer layer before Assign runs. The new layers hold
			// FDefProtectionInfo by reference, so they take on the protection that is assigned
			// right after.
			for (int I = 0, stop_ = self.KeyCount - 1; I <= stop_; I++)
				self.WrapWithDefProtection(self[I]);
			for (int I = 0, stop_ = self.ObjectCount - 1; I <= stop_; I++)
				self.WrapWithDefProtection(self.get_Objects(I));
			for (int I = 0, stop_ = self.AttributeCount - 1; I <= stop_; I++)
				self.WrapWithDefProtection(self.get_Attributes(I));
			FDefProtectionInfo.Assign(Prot);
		}
		public void ChangeProtection(TElBuiltInCryptoKeyContainerFileProtectionInfo Prot, bool KeepSecurityParameters)
		{
			TElBuiltInCryptoKeyContainerFile self = this;
			// The default protection is unlocked first if it is locked and not yet unlocked, so
			// both branches work with usable parameters.
			if (FDefProtectionInfo.IsLocked() && (!FDefProtectionInfo.IsUnlocked()))
				FDefProtectionInfo.Unlock();
			if (KeepSecurityParameters)
			{
				// With KeepSecurityParameters true, moving from a real protection to a null one is
				// refused with code 88145.
				if (Prot.IsNull() && !FDefProtectionInfo.IsNull())
					throw new EElBuiltInCryptoKeyContainerFileError(88145, "Protection cannot be changed");
				FDefProtectionInfo.Init(Prot, true);
			}
			else
			{
				// UnprotectAll runs before Init, so elements are opened under the old settings.
				// Default-protected layers are then touched so that the next protection pass
				// applies the new settings.
				self.UnprotectAll();
				FDefProtectionInfo.Init(Prot, false);
				self.TouchAllElementsWithDefProtection();
			}
		}
		public void ChangeProtection()
		{
			TElBuiltInCryptoKeyContainerFile self = this;
			// Passes the default protection to itself with the parameters kept, so Init runs
			// against its own current values.
			self.ChangeProtection(FDefProtectionInfo, true);
		}
		public void RemoveProtection()
		{
			TElBuiltInCryptoKeyContainerFile self = this;
			// Does nothing when no protection is set. Otherwise it switches to a null protection
			// with KeepSecurityParameters false, which avoids the 88145 check that only the true
			// branch performs.
			if (FDefProtectionInfo.ProtType != 0)
			{
				TElBuiltInCryptoKeyContainerFileProtectionInfo Info;
				Info = new TElBuiltInCryptoKeyContainerFileProtectionInfo((TElCustomCryptoProvider)null, (TElBuiltInCryptoKeyContainerFile)null);
				try
				{
					Info.InitNull();
					self.ChangeProtection(Info, false);
				}
				finally
				{
					FreeAndNil(ref Info);
				}
			}
		}
		/// <summary>
		/// Protects the chain of every key, then every object, then every attribute.
		/// </summary>
		public void ProtectAll(bool UpdateAlreadyProtected)
		{
			TElBuiltInCryptoKeyContainerFile self = this;
			for (int I = 0, stop_ = FKeys.Count - 1; I <= stop_; I++)
				self.ProtectElementChain(((TElBuiltInCryptoKeyContainerFileKeyInfo)FKeys[I]).FEncapsulatedElement, UpdateAlreadyProtected);
			for (int I = 0, stop_ = FObjects.Count - 1; I <= stop_; I++)
				self.ProtectElementChain(((TElBuiltInCryptoKeyContainerFileObjectInfo)FObjects[I]).FEncapsulatedElement, UpdateAlreadyProtected);
			for (int I = 0, stop_ = FAttributes.Count - 1; I <= stop_; I++)
				self.ProtectElementChain(((TElBuiltInCryptoKeyContainerFileAttributeInfo)FAttributes[I]).FEncapsulatedElement, UpdateAlreadyProtected);
		}
		/// <summary>
		/// Unprotects every chain in the same list order as ProtectAll.
		/// </summary>
		public void UnprotectAll()
		{
			TElBuiltInCryptoKeyContainerFile self = this;
			for (int I = 0, stop_ = FKeys.Count - 1; I <= stop_; I++)
				self.UnprotectElementChain(((TElBuiltInCryptoKeyContainerFileKeyInfo)FKeys[I]).FEncapsulatedElement);
			for (int I = 0, stop_ = FObjects.Count - 1; I <= stop_; I++)
				self.UnprotectElementChain(((TElBuiltInCryptoKeyContainerFileObjectInfo)FObjects[I]).FEncapsulatedElement);
			for (int I = 0, stop_ = FAttributes.Count - 1; I <= stop_; I++)
				self.UnprotectElementChain(((TElBuiltInCryptoKeyContainerFileAttributeInfo)FAttributes[I]).FEncapsulatedElement);
		}
		public int AddKey()
		{
			TElBuiltInCryptoKeyContainerFileKeyInfo Info;
			Info = new TElBuiltInCryptoKeyContainerFileKeyInfo(FCryptoProvider, this);
			// The new element inherits the default protection and its innermost layer is marked
			// changed, so the first ProtectElementChain protects it even when
			// UpdateAlreadyProtected is false. The index comes from ArrayList.Add.
			Info.InheritedProtection = FDefProtectionInfo;
			Info.EncapsulatedElement.FInheritedProtection = FDefProtectionInfo;
			Info.EncapsulatedElement.FChanged = true;
			return FKeys.Add(Info);
		}
		public int AddObject()
		{
			TElBuiltInCryptoKeyContainerFileObjectInfo Info;
			Info = new TElBuiltInCryptoKeyContainerFileObjectInfo(FCryptoProvider, this);
			// Same set-up as AddKey, for the objects list.
			Info.InheritedProtection = FDefProtectionInfo;
			Info.EncapsulatedElement.FInheritedProtection = FDefProtectionInfo;
			Info.EncapsulatedElement.FChanged = true;
			return FObjects.Add(Info);
		}
		public int AddAttribute()
		{
			TElBuiltInCryptoKeyContainerFileAttributeInfo Info;
			Info = new TElBuiltInCryptoKeyContainerFileAttributeInfo(FCryptoProvider, this);
			// Same set-up as AddKey, for the attributes list.
			Info.InheritedProtection = FDefProtectionInfo;
			Info.EncapsulatedElement.FInheritedProtection = FDefProtectionInfo;
			Info.EncapsulatedElement.FChanged = true;
			return FAttributes.Add(Info);
		}
		public void RemoveKey(int Index)
		{
			try
			{
				((TElBuiltInCryptoKeyContainerFileKeyInfo)FKeys[Index]).Free();
			}
			finally
			{
				// The entry is removed in finally, so it leaves the list even when Free throws.
				FKeys.RemoveAt(Index);
			}
		}
		public void RemoveObject(int Index)
		{
			try
			{
				((TElBuiltInCryptoKeyContainerFileObjectInfo)FObjects[Index]).Free();
			}
			finally
			{
				FObjects.RemoveAt(Index);
			}
		}
		public void RemoveAttribute(int Index)
		{
			try
			{
				((TElBuiltInCryptoKeyContainerFileAttributeInfo)FAttributes[Index]).Free();
			}
			finally
			{
				FAttributes.RemoveAt(Index);
			}
		}
		public void ClearKeys()
		{
			TElBuiltInCryptoKeyContainerFile self = this;
			// Removing index 0 repeatedly frees each entry in turn until the count reaches zero.
			while (true)
			{
				if (self.KeyCount <= 0)
					break;
				self.RemoveKey(0);
			}
		}
		public void ClearObjects()
		{
			// Same loop as ClearKeys, over the objects list.
			TElBuiltInCryptoKeyContainerFile self = this;
			while (true)
			{
				if (self.ObjectCount <= 0)
					break;
				self.RemoveObject(0);
			}
		}
		public void ClearAttributes()
		{
			// Same loop as ClearKeys, over the attributes list.
			TElBuiltInCryptoKeyContainerFile self = this;
			while (true)
			{
				if (self.AttributeCount <= 0)
					break;
				self.RemoveAttribute(0);
			}
		}
		public byte[] ContainerUID
		{
			get
			{
				return FContainerUID;
			}
			set
			{
				// The array is stored as given, with no copy and no length check, and SaveFile
				// writes it into the header unchanged.
				FContainerUID = value;
			}
		}
		public TElBuiltInCryptoKeyContainerFileProtectionInfo DefProtectionInfo
		{
			get
			{
				return FDefProtectionInfo;
			}
		}
		/// <summary>
		/// IndexerName makes this indexer appear as Keys to other .NET languages; the objects and
		/// attributes are reached through the get_ methods below.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("Keys")]
		public TElBuiltInCryptoKeyContainerFileKeyInfo this[int Index]
		{
			get
			{
				TElBuiltInCryptoKeyContainerFile self = this;
				return self.GetKey(Index);
			}
		}
		/// <summary>
		/// Like the Keys indexer, but exposed as a method over the objects list.
		/// </summary>
		public TElBuiltInCryptoKeyContainerFileObjectInfo get_Objects(int Index)
		{
			TElBuiltInCryptoKeyContainerFile self = this;
			return self.GetObject(Index);
		}
		/// <summary>
		/// Like the Keys indexer, but exposed as a method over the attributes list.
		/// </summary>
		public TElBuiltInCryptoKeyContainerFileAttributeInfo get_Attributes(int Index)
		{
			TElBuiltInCryptoKeyContainerFile self = this;
			return self.GetAttribute(Index);
		}
		public int KeyCount
		{
			get
			{
				TElBuiltInCryptoKeyContainerFile self = this;
				return self.GetKeyCount();
			}
		}
		public int ObjectCount
		{
			get
			{
				TElBuiltInCryptoKeyContainerFile self = this;
				return self.GetObjectCount();
			}
		}
		public int AttributeCount
		{
			get
			{
				TElBuiltInCryptoKeyContainerFile self = this;
				return self.GetAttributeCount();
			}
		}
		public bool AutoLockProtections
		{
			get
			{
				return FAutoLockProtections;
			}
			set
			{
				FAutoLockProtections = value;
			}
		}
		public bool AutoProtectChangedElements
		{
			get
			{
				return FAutoProtectChangedElements;
			}
			set
			{
				FAutoProtectChangedElements = value;
			}
		}
		public TElCustomFileSystemAdapter FileSystemAdapter
		{
			get
			{
				TElBuiltInCryptoKeyContainerFile self = this;
				return self.GetFileSystemAdapter();
			}
			set
			{
				TElBuiltInCryptoKeyContainerFile self = this;
				self.SetFileSystemAdapter(value);
			}
		}
		/// <summary>
		/// Creates a new outermost layer around the current chain and links it both ways, to the
		/// inner layer and back as its outer layer. The layer inherits the default protection, gets
		/// protection type 1 and is touched. For example, chain [E] becomes [W→E], and the entry
		/// then points at W.
		/// </summary>
		private void WrapWithDefProtection(TElBuiltInCryptoKeyContainerFileElementInfo Info)
		{
			TElBuiltInCryptoKeyContainerFileEncapsulatedElement El;
			El = Info.EncapsulatedElement;
			TElBuiltInCryptoKeyContainerFileEncapsulatedElement EnclEl;
			EnclEl = Info.CreateEncapsulatedElement();
			EnclEl.FInnerElement = Info.EncapsulatedElement;
			EnclEl.FInheritedProtection = FDefProtectionInfo;
			EnclEl.FProtection.FProtType = 1;
			EnclEl.Touch();
			Info.FEncapsulatedElement.FOuterElement = EnclEl;
			Info.FEncapsulatedElement = EnclEl;
		}
		/// <summary>
		/// Walks a single chain inward and touches only the layers whose own protection type is 1,
		/// leaving layers with their own protection as they are.
		/// </summary>
		private void TouchDefProtectedChain(TElBuiltInCryptoKeyContainerFileEncapsulatedElement Elem)
		{
			TElBuiltInCryptoKeyContainerFileEncapsulatedElement E;
			E = Elem;
			while (true)
			{
				if (E == null)
					break;
				if (E.Protection.ProtType == 1)
					E.Touch();
				E = E.InnerElement;
			}
		}
	}
}
