/*
 * Wraps an ArrayList of TElVFSEntryInformation objects that it owns: Destroy frees every item and
 * then the list, while Remove only drops the reference. EnumDirectoryEntries hands FList straight
 * to CollectDirectoryEntries and then filters the result by index.
 */
using System;
using System.Collections;

using SBUtils;

namespace SBCustomFSAdapter
{
	[System.Runtime.InteropServices.ComVisible(true)]
    public class TElVFSEntryInformationList : TSBDisposableBase
    {
        /// <summary>
        /// EnumDirectoryEntries passes this field directly to CollectDirectoryEntries, which is why
        /// it is internally reachable.
        /// </summary>
        protected internal ArrayList FList;
        
        protected internal int GetCount()
        {
            return FList.Count;
        }

        protected internal TElVFSEntryInformation GetItem(int index)
        {
            return FList[index] as TElVFSEntryInformation;
        }

		public TElVFSEntryInformationList()
		{
			FList = new ArrayList();
		}
		/// <summary>
		/// Frees the items from index 0 to Count-1 and then the list, and an empty list skips the
		/// loop. Each item is cast with as before Free, so every element must be a non-null
		/// TElVFSEntryInformation.
		/// </summary>
		public override void Destroy()
		{
			int i, ub;
			if(FList != null)
			{
				ub = FList.Count - 1;
				i = 0;
				
				if(i <= ub)
				{
					ub++;
					do
					{
						(FList[i] as TElVFSEntryInformation).Free();
						i++;
					}
					while(i != ub);
				}
			}
			object tempObject = FList;
			SBUtils.__Global.FreeAndNil(ref tempObject);
			FList = (ArrayList)tempObject;
			base.Destroy();
		}
		public void Add(TElVFSEntryInformation Item)
		{
			FList.Add(Item);
		}
		/// <summary>
		/// Removes the reference only, and the caller becomes responsible for freeing the removed
		/// item.
		/// </summary>
		public void Remove(int Index)
		{
			FList.RemoveAt(Index);
		}

		public int Count
		{
			get
			{
				TElVFSEntryInformationList Self = this;
				return Self.GetCount();
			}
		}
		public TElVFSEntryInformation this[int index]
		{
			get
			{
				TElVFSEntryInformationList Self = this;
				return Self.GetItem(index);
			}
		}
	}
}
