/*
 * Keeps a list of OCSP responses that the storage owns. Add(Resp) stores a copy made with Assign,
 * so the caller keeps its own object, while Add() appends a new empty response; both return the
 * new index. Remove, Clear and Destroy free the stored responses. ExportTo copies each response
 * into another storage through that storage's Add.
 */
namespace SBOCSPStorage
{
	using SBOCSPClient;
	using SBTypes;
	using SBUtils;
	using System;
	using System.Collections;
	using System.Runtime.CompilerServices;
	using System.Runtime.InteropServices;
	[ComVisible(true)]
	public class __Global
	{
		public __Global()
		{
		}
	}

	[ComVisible(true)]
	public class Unit : __Global
	{
		public Unit()
		{
		}
	}

	[PopulateAsyncMethods(true)]
	[ComVisible(true)]
	public class TElOCSPResponseStorage : TSBDisposableBase
	{
		/// <summary>
		/// Holds only TElOCSPResponse objects created by this class; each one is freed when it is
		/// removed or cleared.
		/// </summary>
		private ArrayList FList;

		private TElOCSPResponse GetResponse(int Index)
		{
			return FList[Index] as TElOCSPResponse;
		}

		private int GetCount()
		{
			return FList.Count;
		}

		public TElOCSPResponseStorage()
		{
			FList = new ArrayList();
		}

		public override void Destroy()
		{
			TElOCSPResponseStorage storage = this;
			storage.Clear();
			object list = FList;
			SBUtils.__Global.FreeAndNil(ref list);
			FList = (ArrayList) list;
			base.Destroy();
		}

		public int Add(TElOCSPResponse Resp)
		{
			TElOCSPResponse response = new TElOCSPResponse();
			response.Assign(Resp);
			return FList.Add(response);
		}

		public int Add()
		{
			return FList.Add(new TElOCSPResponse());
		}

		public void Remove(int Index)
		{
			TElOCSPResponse response = FList[Index] as TElOCSPResponse;
			FList.RemoveAt(Index);
			object item = response;
			SBUtils.__Global.FreeAndNil(ref item);
			response = (TElOCSPResponse) item;
		}

		public int IndexOf(TElOCSPResponse Resp)
		{
			int result = -1;
			int count = FList.Count;
			for (int i = 0; i < count; i++)
			{
				// Returns the first index whose stored response EqualsTo reports as equal to Resp,
				// or -1 if there is none.
				if ((FList[i] as TElOCSPResponse).EqualsTo(Resp))
				{
					result = i;
					break;
				}
			}
			return result;
		}

		public void Clear()
		{
			try
			{
				int count = FList.Count;
				for (int i = 0; i < count; i++)
				{
					TElOCSPResponse response = FList[i] as TElOCSPResponse;
					object item = response;
					SBUtils.__Global.FreeAndNil(ref item);
					response = (TElOCSPResponse) item;
				}
			}
			finally
			{
				// Clearing the list in finally ensures it never keeps freed entries, even if
				// freeing one response throws.
				FList.Clear();
			}
		}

		public void ExportTo(TElOCSPResponseStorage Storage)
		{
			TElOCSPResponseStorage source = this;
			// Count is read once, so exporting into this same storage appends one copy of each
			// existing entry and then stops.
			int count = FList.Count;
			for (int i = 0; i < count; i++)
			{
				Storage.Add(source[i]);
			}
		}

		[IndexerName("Responses")]
		public TElOCSPResponse this[int Index]
		{
			get
			{
				TElOCSPResponseStorage storage = this;
				return storage.GetResponse(Index);
			}
		}

		public int Count
		{
			get
			{
				TElOCSPResponseStorage storage = this;
				return storage.GetCount();
			}
		}
	}
}
