/*
 * Holds the data of U2F JS-API requests. A register request carries application ID, challenge and
 * version strings, a list type owns such requests, and a sign request adds a key handle to the
 * same strings. All strings start empty and the key handle starts as an empty array. The list
 * frees the requests it drops in Delete and Clear, so a request added to the list belongs to it.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;

using SBUtils;
using SBRDN;

namespace SBU2FCommon
{
	[ComVisible(true)]
	public class TElU2FJSRegisterRequest : TSBDisposableBase
	{
		private string FApplicationID;
		private string FChallenge;
		private string FVersion;

		public TElU2FJSRegisterRequest() : base()
		{
			FApplicationID = "";
			FChallenge = "";
			FVersion = "";
		}

		public override void Destroy()
		{
			SBUtils.__Global.ReleaseString(ref FApplicationID);
			SBUtils.__Global.ReleaseString(ref FChallenge);
			SBUtils.__Global.ReleaseString(ref FVersion);

			base.Destroy();
		}

		public string ApplicationID
		{
			get { return FApplicationID; }
			set { FApplicationID = value; }
		}

		public string Challenge
		{
			get { return FChallenge; }
			set { FChallenge = value; }
		}

		public string Version
		{
			get { return FVersion; }
			set { FVersion = value; }
		}
	};

	[ComVisible(true)]
	public class TElU2FJSRegisterRequests : TSBDisposableBase
	{
		protected ArrayList FRequests;

		protected int GetCount()
		{
			return FRequests.Count;
		}

		/// <summary>
		/// Throws EElU2FError 141313, with the index in the message, for any index outside 0 to
		/// Count-1.
		/// </summary>
		protected TElU2FJSRegisterRequest GetRegisterRequest(int Index)
		{
			TElU2FJSRegisterRequests Self = this;

			if ( (Index >= 0) && (Index < Self.Count) )
				return FRequests[Index] as TElU2FJSRegisterRequest;
			else
				throw new EElU2FError(141313, "Index out of bounds ({0}).", Index);
		}

		public TElU2FJSRegisterRequests() : base()
		{
			FRequests = new ArrayList();
		}

		public override void Destroy()
		{
			TElU2FJSRegisterRequests Self = this;

			Self.Clear();

			object Requests = FRequests;
			SBUtils.__Global.FreeAndNil(ref Requests);
			FRequests = (ArrayList)Requests;
			base.Destroy();
		}

		/// <summary>
		/// A null request is skipped and reported as -1; otherwise the index that ArrayList.Add
		/// gives is returned.
		/// </summary>
		public int Add(TElU2FJSRegisterRequest ARequest)
		{
			if (ARequest != null)
				return FRequests.Add(ARequest);
			else
				return -1;
		}

		/// <summary>
		/// Neither the request nor the index is checked here; ArrayList.Insert accepts an index
		/// from 0 to Count and throws for any other value.
		/// </summary>
		public void Insert(int Index, TElU2FJSRegisterRequest ARequest)
		{
			FRequests.Insert(Index, ARequest);
		}

		/// <summary>
		/// Frees the request before removing its slot. An out-of-range index raises the same 141313
		/// error as the indexer.
		/// </summary>
		public void Delete(int Index)
		{
			TElU2FJSRegisterRequests Self = this;

			if ((Index >= 0) && (Index < Self.Count))
			{
				(FRequests[Index] as TElU2FJSRegisterRequest).Free();
				FRequests.RemoveAt(Index);
			}
			else
				throw new EElU2FError(141313, "Index out of bounds ({0}).", Index);
		}

		public void Clear()
		{
			for (int i = 0; i <= FRequests.Count - 1; i++)
			{
				(FRequests[i] as TElU2FJSRegisterRequest).Free();
				// The slot is set to null after Free, so no freed request stays reachable through
				// the list before Clear empties it.
				FRequests[i] = null;
			}
			FRequests.Clear();
		}

		public int Count
		{
			get
			{
				TElU2FJSRegisterRequests Self = this;
				return Self.GetCount();
			}
		}
		
		[System.Runtime.CompilerServices.IndexerName("RegisterRequests")]
		public TElU2FJSRegisterRequest this[int Index]
		{
			get
			{
				TElU2FJSRegisterRequests Self = this;
				return Self.GetRegisterRequest(Index);
			}
		}
	};

	[ComVisible(true)]
	public class TElU2FJSSignRequest : TSBDisposableBase
	{
		private string FApplicationID;
		private string FChallenge;
		private string FVersion;
		private byte[] FKeyHandle;

		public TElU2FJSSignRequest() : base()
		{
			FApplicationID = "";
			FChallenge = "";
			FVersion = "";
			FKeyHandle = SBUtils.__Global.EmptyArray();
		}

		public override void Destroy()
		{
			SBUtils.__Global.ReleaseString(ref FApplicationID);
			SBUtils.__Global.ReleaseString(ref FChallenge);
			SBUtils.__Global.ReleaseString(ref FVersion);
			SBUtils.__Global.ReleaseArray(ref FKeyHandle);
			
			base.Destroy();
		}

		public string ApplicationID
		{
			get { return FApplicationID; }
			set { FApplicationID = value; }
		}

		public string Challenge
		{
			get { return FChallenge; }
			set { FChallenge = value; }
		}

		/// <summary>
		/// Stores the caller's array reference as given; Destroy releases it together with the
		/// strings.
		/// </summary>
		public byte[] KeyHandle
		{
			get { return FKeyHandle; }
			set { FKeyHandle = value; }
		}

		public string Version
		{
			get { return FVersion; }
			set { FVersion = value; }
		}
	};
} /* namespace SBU2FCommon */
