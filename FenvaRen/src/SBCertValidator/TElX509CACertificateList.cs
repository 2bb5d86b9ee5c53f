/*
 * Keeps a list of certificates, each wrapped in an entry with a trusted flag, in an ArrayList. Add
 * can first look for an equal certificate using SameCertificate; on a match it only raises that
 * entry's flag, and otherwise it appends a new entry. Remove and Clear dispose each entry before
 * dropping it from the list. Destroy clears the list and then frees the ArrayList itself.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

using SBUtils;
using SBX509;

using SBASN1Tree;

namespace SBCertValidator
{
	[ComVisible(true)]
	public class TElX509CACertificateListEntry : TSBDisposableBase
	{
		protected internal TElX509Certificate FCertificate;
		protected internal bool FTrusted;

		public TElX509CACertificateListEntry(TElX509Certificate Certificate, bool Trusted)
		{
			FCertificate = Certificate;
			FTrusted = Trusted;
		}

		public TElX509Certificate Certificate
		{
			get
			{
				return FCertificate;
			}
		}

		public bool Trusted
		{
			get
			{
				return FTrusted;
			}
		}
	}

	[ComVisible(true)]
	public class TElX509CACertificateList : TSBDisposableBase
	{
		protected TElX509CACertificateListEntry GetEntry(int Index)
		{
			object o = FEntries[Index];
			// The as cast yields null if the stored object is not an entry, but Add only ever
			// inserts entries.
			return o as TElX509CACertificateListEntry;
		}

		protected int GetCount()
		{
			return FEntries.Count;
		}

		protected ArrayList FEntries;
		

		public TElX509CACertificateList() : base()
		{
			FEntries = new ArrayList();
		}

		public override void Destroy()
		{
			// Clear runs first so every entry is disposed while FEntries still exists, before
			// FreeAndNil releases it.
			Clear();
			object entries = FEntries;
			SBUtils.__Global.FreeAndNil(ref entries);
			FEntries = (ArrayList)entries;
			base.Destroy();
		}

		public int Add(TElX509Certificate Certificate, bool Trusted, bool CheckIfExists)
		{
			int Result = -1;
			if (CheckIfExists)
			{
				// Linear scan where the first match wins; Result stays -1 when nothing matches,
				// which sends control to the append below.
				for (int i = 0, j = Count - 1; i <=  j; i++)
				{
					if (this[i].Certificate.SameCertificate(Certificate))
					{
						Result = i;
						// The flag can only be raised here: adding a duplicate with Trusted false
						// leaves an already trusted entry trusted.
						if (Trusted)
						{
							this[i].FTrusted = true;
						}
						break;
					}
				}
			}
			if (Result < 0)
			{
				// ArrayList.Add returns the new element's index, which equals the old Count, so
				// the caller gets the position either way.
				Result = FEntries.Add(new TElX509CACertificateListEntry(Certificate, Trusted));
			}
			return Result;
		}

		public void Remove(int Index)
		{
			(FEntries[Index] as TElX509CACertificateListEntry).Dispose();
			FEntries.RemoveAt(Index);
		}

		public void Clear()
	  	{
			for (int i = 0, j = FEntries.Count - 1; i <= j; i++)
			{
				(FEntries[i] as TElX509CACertificateListEntry).Dispose();
			}
			FEntries.Clear();
		}

		[IndexerName("Entries")]
		public TElX509CACertificateListEntry this[int Index]
		{
			get
			{
				return GetEntry(Index);
			}
		}

		public int Count
		{
			get
			{
				return GetCount();
			}
		}

	} // class TElX509CACertificateList

} // namespace SBCertValidator
