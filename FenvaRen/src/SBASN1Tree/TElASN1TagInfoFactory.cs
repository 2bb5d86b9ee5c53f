/*
 * Pools TElASN1TagInfo objects for reuse, marking each busy while it is handed out. GetTagInfo and
 * ReleaseTagInfo scan FList under the FCS write lock, so threads can share one factory; GetTagInfo
 * reuses the first free entry and only creates a new one when none is free.
 */
using System;
using System.Collections;
using SBASN1;
using SBUtils;
using SBSharedResource;
using System.Runtime.InteropServices;
using SBStrUtils;


namespace SBASN1Tree
{
	[ComVisible(true)]
	public class TElASN1TagInfoFactory : TSBDisposableBase
	{
		protected ArrayList FList;

		protected TElSharedResource FCS;

        public TElASN1TagInfoFactory()
            : base()
        {
			FCS = new TElSharedResource();
			FList = new ArrayList();
        }

        public override void Destroy()
        {
			Clear(false);
			object tempFCS = FCS;
			SBUtils.__Global.FreeAndNil(ref tempFCS);
			FCS = (TElSharedResource)tempFCS;
			object tempFList = FList;
			SBUtils.__Global.FreeAndNil(ref tempFList);
			FList = (ArrayList)tempFList;
			base.Destroy();
        }

        public TElASN1TagInfo GetTagInfo()
		{
			TElASN1TagInfo ref_list_item = null;
			FCS.WaitToWrite();
			try
			{
				int LTo = FList.Count - 1;
				for (int i = 0; i <= LTo; i++)
				{
					if (!(FList[i] as TElASN1TagInfo).FBusy)
					{
						ref_list_item = FList[i] as TElASN1TagInfo;
						ref_list_item.FBusy = true;
						break;
					}
				}

				if (ref_list_item == null)
				{
					ref_list_item = new TElASN1TagInfo();
					ref_list_item.FBusy = true;
					FList.Add(ref_list_item);
				}
			}
			finally
			{
				FCS.Done();
			}
			return ref_list_item;
		}

		/// <summary>
		/// A null or already free object is ignored; one that is not in this pool throws error 520.
		/// On success it is reset, marked free and the caller's reference is set to null.
		/// </summary>
		public void ReleaseTagInfo(ref TElASN1TagInfo TagInfo)
		{
			if (TagInfo == null)
				return;

			if (!TagInfo.FBusy)
				return;

			bool found = false;
			FCS.WaitToWrite();
			try
			{
				int LTo = FList.Count - 1;
				for (int i = 0; i <= LTo; i++)
				{
					if (FList[i] == TagInfo)
					{
						TagInfo.Reset();
						TagInfo.FBusy = false;
						found = true;
						break;
					}
				}
			}
			finally
			{
				FCS.Done();
			}

			if (!found)
			{
				throw new EElASN1Error(520, "Object not found in the pool");
			}

			TagInfo = null;
		}

		/// <summary>
		/// Disposes free entries, and busy ones too when ForceDestruction is set, then empties the
		/// list either way.
		/// </summary>
		public void Clear(bool ForceDestruction = false)
		{
			FCS.WaitToWrite();
			try
			{
				try
				{
					int LTo = FList.Count - 1;
					for (int i = 0; i <= LTo; i++)
					{
						if (!(FList[i] as TElASN1TagInfo).FBusy || ForceDestruction)
						{
							(FList[i] as TElASN1TagInfo).Dispose();
						}
					}
				}
				finally
				{
					FList.Clear();
				}
			}
			finally
			{
				FCS.Done();
			}
		}
	}
}
