/*
 * Finds smart card readers whose cards accept the PIV application select, and keeps one
 * TElCryptoCardReader per reader name and card ID inside TElCryptoCardManager. Refresh takes the
 * manager's write lock and marks every known reader obsolete. It then walks the readers that have
 * a card, reads each card's CHUID, and either revives the matching reader or creates one that
 * takes over the new card handle and its context. Readers still obsolete afterwards are freed, or
 * parked in a second list while a crypto provider uses them, until DiscardReader frees them. Count
 * and the indexer read the active list under the read lock, and the file also declares a protocol
 * error type for the U2F HID unit.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Security;

namespace SBU2FHID
{
	using System.Runtime.InteropServices;
	using System;

	/// <summary>
	/// Raised when the security key protocol reports an error.
	/// </summary>
	[ComVisible(true)]
	public class EElU2FHIDProtocolError : EElU2FHIDError
	{
		/// <summary>
		/// Every constructor only forwards its arguments to the EElU2FHIDError constructor of the
		/// same shape, and the type adds no state, so a catch for EElU2FHIDProtocolError selects
		/// these errors alone.
		/// </summary>
		public EElU2FHIDProtocolError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElU2FHIDProtocolError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElU2FHIDProtocolError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElU2FHIDProtocolError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EElU2FHIDProtocolError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EElU2FHIDProtocolError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{
		}

		public EElU2FHIDProtocolError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EElU2FHIDProtocolError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EElU2FHIDProtocolError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElU2FHIDProtocolError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElU2FHIDProtocolError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElU2FHIDProtocolError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElU2FHIDProtocolError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}

		public EElU2FHIDProtocolError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}

		public EElU2FHIDProtocolError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{
		}

		public EElU2FHIDProtocolError(int AErrorCode, string AMessage, System.Exception InnerException) : base(AErrorCode, AMessage, InnerException)
		{
		}

		public EElU2FHIDProtocolError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage)
		{
		}

		public EElU2FHIDProtocolError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
		{
		}

		public EElU2FHIDProtocolError(string AMessage) : base(AMessage)
		{
		}
	}
}

namespace SBCardCommon
{
	using System.Runtime.InteropServices;
	using SBUtils;
	using System;

	/// <summary>
	/// The global unit that holds global types and methods used by other smart card units.
	/// </summary>
	[ComVisible(true)]
	public class __Global
	{
		/// <summary>
		/// A status counts as success only when it equals zero, SCARD_S_SUCCESS; any other value,
		/// including warnings, is treated as failure by callers.
		/// </summary>
		internal static bool SCSuccess(uint status)
		{
			const uint SCARD_S_SUCCESS = 0;
			return status >= SCARD_S_SUCCESS && status == SCARD_S_SUCCESS;
		}
	}

	/// <summary>
	/// Adds no members; it exposes the helpers of __Global under the name Unit.
	/// </summary>
	[ComVisible(true)]
	public class Unit : __Global
	{
	}
}

namespace SBCardCommon
{
	using System.Runtime.InteropServices;
	using System;

	/// <summary>
	/// This is the root class for all classes representing internal smart card objects.
	/// </summary>
	[ComVisible(true)]
	public class TElSmartCardObject : SBUtils.TSBDisposableBase 
	{
	}
}

namespace SBCardManager
{
	using System.Runtime.InteropServices;
	using SBUtils;
	using System;

	/// <summary>
	/// The global unit that holds global types and methods used by other smart card units.
	/// </summary>
	[ComVisible(true)]
	public class __Global
	{
	}

	[ComVisible(true)]
	public class Unit : __Global
	{
	}
}

namespace SBCardManager
{
	using System.Runtime.InteropServices;
	using SBUtils;
	using System;
	using SBStrUtils;
	using SBCardCommon;

	/// <summary>
	/// This class represents a Smart Card reader device.
	/// </summary>
	[ToolboxItem(false)]
	[ComVisible(true)]
	public partial class TElCryptoCardReader : TSBDisposableBase 
	{
		/// <summary>
		/// Bytes read from the card with PivGetCHUID during Refresh; GetCardID and the reader
		/// matching in Refresh compare against them.
		/// </summary>
		protected internal byte[] FCardID;
		protected internal byte[] FAID;
		protected internal byte[] FCardData;
		protected internal byte[] FModulus;
		protected internal byte[] FExponent;
		/// <summary>
		/// Context the card was connected under; it belongs to this reader and is released in
		/// Destroy.
		/// </summary>
		protected internal IntPtr FCardCtx;
		/// <summary>
		/// Connection to the card, created by Refresh; GetCardType sends commands over it on every
		/// call.
		/// </summary>
		protected internal IntPtr FCardHandle;
		protected internal string FReaderName;
		/// <summary>
		/// Set by Refresh on every reader at the start of a pass and cleared only when the same
		/// card is found again in the same reader.
		/// </summary>
		protected internal bool FObsolete;
		/// <summary>
		/// Created on first use by GetCertStorage and freed in Destroy.
		/// </summary>
		protected internal SBUniversalKeyStorage.TElUniversalKeyStorage FStorage;
		/// <summary>
		/// While this is set, Refresh does not free an obsolete reader but moves it to the
		/// manager's obsolete list.
		/// </summary>
		protected internal SBCryptoProvCard.TElSmartCardCryptoProvider FCryptoProv;
		
		/// <summary>
		/// Sends the PIV select to the card each time, so the result reflects the card now in the
		/// reader: ctPIV on success, ctUnknown otherwise.
		/// </summary>
		protected internal SBCardCommon.TSBCryptoCardType GetCardType()
		{
			byte[] hBuffer = null;
			SBCardCommon.TSBCryptoCardType Result = SBCardCommon.TSBCryptoCardType.ctUnknown;
			if(SBSCWin.__Global.SCSuccess((uint)SBPIVKey.__Global.PivSelectDefaultApplication(FCardHandle)))
			{
				Result = SBCardCommon.TSBCryptoCardType.ctPIV;
			}
			else
			{
				Result = SBCardCommon.TSBCryptoCardType.ctUnknown;
			}
			SBUtils.__Global.ReleaseArray(ref hBuffer);
			return Result;
		}
		
		/// <summary>
		/// Returns the string representation of the Card ID.
		/// </summary>
		protected internal string GetCardID()
		{
			// Converts the stored CHUID bytes to a string; before Refresh fills FCardID this is
			// the conversion of an empty array.
			return SBUtils.__Global.BinaryToString(FCardID);
		}

        [SecuritySafeCritical]
		public override void  Destroy()
		{
			// The card is disconnected before its context is released, because the handle belongs
			// to that context. Each reader holds a context of its own, which is released here.
			SBSCWin.__Global.SCCardDisconnect(FCardHandle);
			SBSCWin.__Global.SCReleaseContext(FCardCtx);
			// FreeAndNil takes a ref object, so the field is copied into an object variable and
			// the result copied back, leaving the field as FreeAndNil left it.
			if(FStorage != null)
			{
				object __tempObject2 = FStorage;
				SBUtils.__Global.FreeAndNil(ref __tempObject2);
				FStorage = (SBUniversalKeyStorage.TElUniversalKeyStorage)(__tempObject2);
			}
			if(FCryptoProv != null)
			{
				object __tempObject3 = FCryptoProv;
				SBUtils.__Global.FreeAndNil(ref __tempObject3);
				FCryptoProv = (SBCryptoProvCard.TElSmartCardCryptoProvider)(__tempObject3);
			}
			SBUtils.__Global.ReleaseArrays(ref FCardID, ref FAID, ref FCardData, ref FModulus, ref FExponent);
			SBUtils.__Global.SetLength(ref FReaderName, 0);
			// Base cleanup runs last, after all resources of this reader are gone.
			base.Destroy();
		}

		/// <summary>
		/// Empty arrays and an empty name give a reader built here defined fields; Refresh replaces
		/// them for readers it creates.
		/// </summary>
		public TElCryptoCardReader() : base()
		{
			FCardID = SBUtils.__Global.EmptyArray();
			FAID = SBUtils.__Global.EmptyArray();
			FReaderName = SBStrUtils.__Global.EmptyString;
			FCardData = SBUtils.__Global.EmptyArray();
			FModulus = SBUtils.__Global.EmptyArray();
			FExponent = SBUtils.__Global.EmptyArray();
		}

		/// <summary>
		/// Returns the reader's key storage when it is also a certificate storage, otherwise null.
		/// </summary>
		public SBUniversalCertStorage.TElUniversalCertStorage GetCertStorage()
		{
			TElCryptoCardReader __self = this;
			SBUniversalCertStorage.TElUniversalCertStorage tempResult = null;
			// The storage is built once and kept; a later call calls GetKeyStorage again only if
			// the earlier call returned null.
			if(FStorage == null)
			{
				FStorage = __self.GetKeyStorage();
			}
			// A storage that is not a TElUniversalCertStorage stays in FStorage but is not
			// returned.
			if(FStorage != null && (object)FStorage is SBUniversalCertStorage.TElUniversalCertStorage)
			{
				tempResult = (object)FStorage as SBUniversalCertStorage.TElUniversalCertStorage;
			}
			return tempResult;
		}
		
		/// <summary>
		/// Used to pass the PIN to the card reader.
		/// </summary>
		/// <param name="PIN"> The PIN to be used for operations on the card. </param>
		public void  Login(string PIN)
		{
			(FCryptoProv.Options as SBCryptoProvCardPIV.TElPIVCardCryptoProviderOptions).OperationPIN = PIN;
		}
		
		/// <summary>
		/// This property returns the type of card in the reader.
		/// </summary>
		/// <returns>One of the TSBCryptoCardType values defined in the SBCardCommon unit</returns>
		public SBCardCommon.TSBCryptoCardType CardType
		{
			// Not cached: each read talks to the card through GetCardType.
			get
			{
				TElCryptoCardReader __self = this;
				return __self.GetCardType();
			}
		}
		
		/// <summary>
		/// Name of the reader connected to the workstation.
		/// </summary>
		public string Name
		{
			get { return FReaderName; }
		}
		
		/// <summary>
		/// This property returns the card ID of the card in the reader.
		/// </summary>
		/// <returns>String representation of the card ID</returns>
		public string CardID
		{
			get
			{
				TElCryptoCardReader __self = this;
				return __self.GetCardID();
			}
		}
	
	} 

	/// <summary>
	/// This class keeps track of the card readers holding PIV cards.
	/// </summary>
	[ToolboxItem(true)]
	[SBTypes.PopulateAsyncMethods(true)]
	[ComVisible(true)]
	public class TElCryptoCardManager : TSBComponentBase 
	{
		/// <summary>
		/// Readers removed from the active list while their crypto provider still existed; they
		/// stay here until DiscardReader or Destroy frees them.
		/// </summary>
		protected internal System.Collections.ArrayList FObsoleteReaders;
		/// <summary>
		/// Readers whose card was seen in the latest Refresh; only these are visible through Count
		/// and the indexer.
		/// </summary>
		protected internal System.Collections.ArrayList FCardReaders;
		/// <summary>
		/// Read/write lock for the reader lists: Refresh and ClearInfo write, GetCount and
		/// GetReaders read.
		/// </summary>
		protected internal SBSharedResource.TElSharedResource FSharedResource;

		public TElCryptoCardManager() : base()
		{
			FSharedResource = new SBSharedResource.TElSharedResource();
			FCardReaders = new System.Collections.ArrayList();
			FObsoleteReaders = new System.Collections.ArrayList();
		}

		/// <summary>
		/// Both lists are cleared before they are freed, and the lock is freed last because
		/// ClearInfo still needs it.
		/// </summary>
		public override void  Destroy()
		{
			{
				ClearInfo(FCardReaders);
				ClearInfo(FObsoleteReaders);
				object __tempObject1 = FCardReaders;
				SBUtils.__Global.FreeAndNil(ref __tempObject1);
				FCardReaders = (System.Collections.ArrayList)(__tempObject1);
				__tempObject1 = FObsoleteReaders;
				SBUtils.__Global.FreeAndNil(ref __tempObject1);
				FObsoleteReaders = (System.Collections.ArrayList)(__tempObject1);
				__tempObject1 = FSharedResource;
				SBUtils.__Global.FreeAndNil(ref __tempObject1);
				FSharedResource = (SBSharedResource.TElSharedResource)(__tempObject1);
			}
			base.Destroy();
		}
		
		/// <summary>
		/// Frees every reader in List under the write lock but leaves the now-freed entries in the
		/// list, so the caller must drop or free the list afterwards, as Destroy does.
		/// </summary>
		protected internal void  ClearInfo(System.Collections.ArrayList List)
		{
			FSharedResource.WaitToWrite();
			try
			{
				// Non-reader entries are skipped; assigning tempInfo changes only the local copy,
				// not the list entry.
				for(int i = 0; i < List.Count; i++)
				{
					TElCryptoCardReader tempInfo = List[i] as TElCryptoCardReader;
					if(tempInfo != null)
					{
						object __tempObject2 = tempInfo;
						SBUtils.__Global.FreeAndNil(ref __tempObject2);
						tempInfo = (TElCryptoCardReader)(__tempObject2);
					}
				}
			}
			finally
			{
				FSharedResource.Done();
			}
		}
		
		/// <summary>
		/// The count is taken under the read lock, so it never sees a Refresh half done; it can
		/// change as soon as the lock is released.
		/// </summary>
		protected internal int GetCount()
		{
			FSharedResource.WaitToRead();
			try
			{
				return FCardReaders.Count;
			}
			finally
			{
				FSharedResource.Done();
			}
		}
		
		/// <summary>
		/// Index is not checked here; an index outside 0 to Count-1 raises the ArrayList's range
		/// exception, and the finally still releases the lock. The returned reader is not locked
		/// and may be freed by a later Refresh if its card is gone and it has no crypto provider.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public TElCryptoCardReader GetReaders(int Index)
		{
			FSharedResource.WaitToRead();
			try
			{
				return FCardReaders[Index] as TElCryptoCardReader;
			}
			finally
			{
				FSharedResource.Done();
			}
		}
		
		/// <summary>
		/// This property returns the number of reader objects known to the card manager.
		/// </summary>
		public int Count
		{
			get
			{
				TElCryptoCardManager __self = this;
				return __self.GetCount();
			}
		}
		
		/// <summary>
		/// Objects representing reader devices.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("CardReaders")]
		public TElCryptoCardReader this[int Index]
		{
			get
			{
				TElCryptoCardManager __self = this;
				return __self.GetReaders(Index);
			}
		}
		
		/// <summary>
		/// This method refreshes the list of card readers - e.g. creates new readers if some
		/// new cards have been inserted and removes the reader objects for the card that has been removed.
		/// </summary>
        [SecuritySafeCritical]
		public void  Refresh()
		{
			IntPtr hContext = new IntPtr();
			byte[] CardID = null;
			byte[] OID = null;
			byte[] CardData = null;
			byte[] FModulus = null;
			byte[] FExponent = null;
			bool CallRelease;
			IntPtr hCard = new IntPtr();
			SBSCWin.SCARD_READERSTATE rgReaderStates = new SBSCWin.SCARD_READERSTATE();
			// The write lock is held for the whole pass, so readers of Count and the indexer wait
			// until the list is consistent again.
			FSharedResource.WaitToWrite();
			SBStringList.TElStringList Readers = null;
			try
			{
				// Every reader starts the pass as obsolete; only readers matched below are
				// cleared, and the sweep after the loop removes the rest.
				for(int i = 0; i < FCardReaders.Count; i++)
				{
					TElCryptoCardReader tempCR = FCardReaders[i] as TElCryptoCardReader;
					tempCR.FObsolete = true;
				}
				CallRelease = false;
				// If no context can be established, no reader is matched, so the sweep removes
				// every active reader.
				if(SBSCWin.__Global.SCSuccess(SBSCWin.__Global.SCEstablishContext(ref hContext)))
				{
					if(SBSCWin.__Global.SCSuccess(SBSCWin.__Global.SCListReaders(hContext, ref Readers)))
					{
						string tempReaderName;
						for(int i = 0; i < Readers.Count; i++)
						{
							tempReaderName = Readers[i];
							// A reader whose status cannot be read or that holds no card is
							// skipped, so its earlier reader object, if any, stays obsolete.
							if(!SBSCWin.__Global.SCSuccess(SBSCWin.__Global.SCGetReaderStatus(hContext, Readers[i], ref rgReaderStates)))
							{
								continue;
							}
							if(!SBSCWin.__Global.SCIsCardInserted(ref rgReaderStates))
							{
								continue;
							}
							// A new handle is opened for each card even when a reader object
							// already exists for it; for known cards it is closed again below.
							if(SBSCWin.__Global.SCSuccess(SBSCWin.__Global.SCCardConnect(hContext, ref rgReaderStates, ref hCard)))
							{
								// Cards that reject the PIV select or whose CHUID cannot be read
								// are disconnected and treated like an empty slot.
								if(SBSCWin.__Global.SCSuccess((uint)SBPIVKey.__Global.PivSelectDefaultApplication(hCard)))
								{
									if(!SBSCWin.__Global.SCSuccess(SBPIVKey.__Global.PivGetCHUID(hCard, ref CardID)))
									{
										SBSCWin.__Global.SCCardDisconnect(hCard);
										continue;
									}
								}
								else
								{
									SBSCWin.__Global.SCCardDisconnect(hCard);
									continue;
								}
								int CardReaderIndex;
								TElCryptoCardReader tempReader = null;
								// A match needs the same CHUID bytes and the same reader name, and
								// only a still-obsolete reader can match, so one reader object is
								// claimed at most once per pass. Example: the same card moved from
								// reader A to reader B matches nothing and gets a new object,
								// while the one for A is swept.
								for(int j = 0; j < FCardReaders.Count; j++)
								{
									CardReaderIndex = j;
									tempReader = FCardReaders[CardReaderIndex] as TElCryptoCardReader;
									if(tempReader.FObsolete && SBUtils.__Global.CompareMem(tempReader.FCardID, CardID) && tempReader.FReaderName == tempReaderName)
									{
										tempReader.FObsolete = false;
										break;
									}
									tempReader = null;
								}
								// A new reader takes the current handle and context, so neither is
								// closed here.
								if(tempReader == null)
								{
									tempReader = new TElCryptoCardReader();
									tempReader.FCardID = CardID;
									tempReader.FCardData = CardData;
									tempReader.FAID = OID;
									tempReader.FCardCtx = hContext;
									tempReader.FCardHandle = hCard;
									tempReader.FReaderName = tempReaderName;
									tempReader.FModulus = FModulus;
									tempReader.FExponent = FExponent;
									tempReader.FObsolete = false;
									FCardReaders.Add(tempReader);
									// The reader keeps this context; later cards on this pass use a context of their own.
									hContext = IntPtr.Zero;
									SBSCWin.__Global.SCEstablishContext(ref hContext);
								}
								else
								{
									// The existing reader already has its data, so the freshly
									// read arrays are released.
									SBUtils.__Global.ReleaseArrays(ref CardID, ref CardData, ref OID, ref FModulus, ref FExponent);
								}
								// Only a reader that took hCard keeps it; for a matched reader the
								// old connection stays and the new one is closed.
								if(tempReader.FCardHandle != hCard)
								{
									SBSCWin.__Global.SCCardDisconnect(hCard);
								}
								// When the reader holds a different context, CallRelease is set
								// and the current context is released after the loop. Each new
								// reader keeps the context it was connected with, and hContext is
								// replaced after it, so no reader holds the released context.
								if(tempReader.FCardCtx != hContext)
								{
									CallRelease = true;
								}
							}
						}
					}
					Readers.Clear();
					{
						object __tempObject3 = Readers;
						SBUtils.__Global.FreeAndNil(ref __tempObject3);
						Readers = (SBStringList.TElStringList)(__tempObject3);
					}
					if(CallRelease)
					{
						SBSCWin.__Global.SCReleaseContext(hContext);
					}
				}
				int i1 = 0;
				TElCryptoCardReader tempCryptoReader;
				// The index advances only when nothing is removed, because RemoveAt shifts later
				// entries down. Example: [A obsolete, B kept, C obsolete with a provider] removes
				// A at 0, keeps B and moves to 1, then moves C to FObsoleteReaders, leaving [B].
				while(i1 < FCardReaders.Count)
				{
					tempCryptoReader = FCardReaders[i1] as TElCryptoCardReader;
					if(tempCryptoReader == null)
					{
						FCardReaders.RemoveAt(i1);
					}
					else
					{
						if(tempCryptoReader != null && tempCryptoReader.FObsolete)
						{
							FCardReaders.RemoveAt(i1);
							// A reader with no crypto provider is freed at once; otherwise the
							// provider is flagged IsObsolete and the reader waits in
							// FObsoleteReaders.
							if(tempCryptoReader.FCryptoProv == null)
							{
								object __tempObject4 = tempCryptoReader;
								SBUtils.__Global.FreeAndNil(ref __tempObject4);
								tempCryptoReader = (TElCryptoCardReader)(__tempObject4);
							}
							else
							{
								FObsoleteReaders.Add(tempCryptoReader);
								tempCryptoReader.FCryptoProv.IsObsolete = true;
							}
						}
						else
						{
							i1++;
						}
					}
				}
			}
			finally
			{
				{
					// Runs on every exit, so the lock is released even if a call inside the pass
					// throws.
					object __tempObject5 = Readers;
					SBUtils.__Global.FreeAndNil(ref __tempObject5);
					Readers = (SBStringList.TElStringList)(__tempObject5);
				}
				FSharedResource.Done();
			}
		}
		
		/// <summary>
		/// Frees a reader only if Refresh moved it to FObsoleteReaders; readers in the active list
		/// and unknown readers are left as they are.
		/// </summary>
		public void  DiscardReader(TElCryptoCardReader Reader)
		{
			int rIndex = FObsoleteReaders.IndexOf(Reader);
			if(rIndex >= 0)
			{
				FObsoleteReaders.RemoveAt(rIndex);
				{
					object __tempObject1 = Reader;
					SBUtils.__Global.FreeAndNil(ref __tempObject1);
					Reader = (TElCryptoCardReader)(__tempObject1);
				}
			}
			else
			{
				if(FCardReaders.IndexOf(Reader) > 0)
				{
				}
			}
		}

		/// <summary>
		/// Every manager returns the one shared MetaClass instance.
		/// </summary>
		public virtual TElCryptoCardManager.MetaClass GetMetaClass()
		{
			return TElCryptoCardManager.MetaClass.fInstance;
		}

		/// <summary>
		/// Describes the manager type and creates instances of it without naming the class
		/// directly.
		/// </summary>
		public class MetaClass
		{
			internal static readonly TElCryptoCardManager.MetaClass fInstance;

			/// <summary>
			/// The single instance is built in the static constructor, before Instance or
			/// GetMetaClass can return it.
			/// </summary>
			static MetaClass()
			{
				fInstance = new TElCryptoCardManager.MetaClass();
			}

			public MetaClass()
			{
			}

			public static TElCryptoCardManager.MetaClass Instance
			{
				get { return fInstance; }
			}

			public virtual System.Type ActualType
			{
				get { return typeof(TElCryptoCardManager); }
			}

			/// <summary>
			/// Each call builds a new manager with empty reader lists.
			/// </summary>
			public virtual object @new()
			{
				return new TElCryptoCardManager();
			}
		}
	}
}
