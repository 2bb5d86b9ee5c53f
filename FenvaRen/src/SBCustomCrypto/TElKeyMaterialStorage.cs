/*
 * Keeps a list of key-material objects guarded by a shared read/write resource. GetKeys takes the
 * read side, while Add and Remove take the write side. Add stores a clone of the given key rather
 * than the key itself, and ImportFrom copies another storage entry by entry through Add. Destroy
 * frees each remaining entry, then the list and the lock.
 */
using System;
using System.ComponentModel;

using SBSharedResource;
using SBUtils;
using SBTypes;


namespace SBCustomCrypto
{
	[PopulateAsyncMethods(true)]
	[System.Runtime.InteropServices.ComVisible(true)]
	public partial class TElKeyMaterialStorage : TSBControlBase
	{
		public TSBDisposableObjectList KeyList { get { return FKeyList; } }
		public int Count { get { return GetCount(); } }
		[System.Runtime.CompilerServices.IndexerName("Keys")]
		public TElKeyMaterial this[int Index] { get { return GetKeys(Index); } }
	

		protected internal TSBDisposableObjectList FKeyList;
		protected internal TElSharedResource FSharedResource;
		protected int GetCount()
		{
			return FKeyList.Count;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public TElKeyMaterial GetKeys(int Index)
		{
			FSharedResource.WaitToRead();
			try {
			// An out-of-range index yields null instead of throwing.
			if ((Index < 0) || (Index >= FKeyList.Count))
				return null;
			else
				return FKeyList[Index] as TElKeyMaterial;
			}
			finally
			{
				FSharedResource.Done();
			}
		}

		public TElKeyMaterialStorage(System.ComponentModel.Component Owner) 
		{
			FSharedResource = new TElSharedResource();
			FKeyList = new TSBDisposableObjectList();
		}

		public TElKeyMaterialStorage() :
			this(null)
		{}

		public override void Destroy()
		{
			object Obj;
			// Takes the head entry out of the list and frees it on its own, repeating until the
			// list is empty.
			while (FKeyList.Count > 0) 
			{
				Obj = FKeyList[0];
				FKeyList.Extract(FKeyList[0]);
				SBUtils.__Global.FreeAndNil(ref Obj);
			}
			Obj = FKeyList;
			SBUtils.__Global.FreeAndNil(ref Obj);
			FKeyList = (TSBDisposableObjectList)Obj;
			Obj = FSharedResource;
			SBUtils.__Global.FreeAndNil(ref Obj);
			FSharedResource = (TElSharedResource)Obj;
			base.Destroy();
		}

		public void Clear()
		{
			while (Count > 0) 
			{
				// Removes from the end so the indices of the remaining entries never shift during
				// the loop.
				Remove(Count - 1);
			}
		}

		public void ImportFrom(TElKeyMaterialStorage KeyStorage)
		{
			for (int i = 0; i <= KeyStorage.Count - 1; i ++)
				Add(KeyStorage[i]);
		}

		public void Add(TElKeyMaterial Key)
		{
			if (Key == null)
				return;

			SBUtils.__Global.CheckLicenseKey();
			FSharedResource.WaitToWrite();
			try 
			{
				 // The list holds the clone, not the caller's object, so the caller keeps
				 // ownership of Key.
				 TElKeyMaterial TempKey = Key.Clone();
	
				FKeyList.Add(TempKey);
			}
			finally
			{
				FSharedResource.Done();
			}
		}
		public void Remove(int Index)
		{
			SBUtils.__Global.CheckLicenseKey();
			FSharedResource.WaitToWrite();
			try 
			{
				// An index at or past Count is ignored.
				if (Index < FKeyList.Count) 
				{
					 TElKeyMaterial TempKey = FKeyList[Index] as TElKeyMaterial;
					FKeyList.RemoveAt(Index);
				}
			}
			finally
			{
				FSharedResource.Done();
			}
		}
	}
}
