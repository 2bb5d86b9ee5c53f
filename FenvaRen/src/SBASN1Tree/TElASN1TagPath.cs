/*
 * Holds a path of TElASN1TagPathElement patterns, one per nesting level from the top-level tag
 * down, and tests tags against it. Its text form is the elements' own text joined with colons,
 * read by InitFromString and written by SaveToString. TagMatches checks a tag and its parents
 * against the elements from the last one backwards.
 */
using System;
using SBUtils;
using SBASN1;
using SBStrUtils;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;


namespace SBASN1Tree
{
	[ComVisible(true)]
	public class TElASN1TagPath : TSBDisposableBase
	{
		protected internal ArrayList FElements;

		protected internal bool FOwned;

		protected internal TSBASN1TagPathHandler FHandler;

		protected internal TElASN1TagPathElement GetElement(int Index)
		{
			return FElements[Index] as TElASN1TagPathElement;
		}

		protected internal int GetElementCount()
		{
			return FElements.Count;
		}

		public TElASN1TagPath()
			: base()
		{
			FElements = new ArrayList();
			FOwned = false;
			FHandler = null;
		}

		public override void Destroy()
		{
			Reset();
			object tempFElements = FElements;
			SBUtils.__Global.FreeAndNil(ref tempFElements);
			FElements = (ArrayList)tempFElements;
			
			base.Destroy();
		}

		/// <summary>
		/// Appends one element per colon-separated part, without clearing existing ones. If a part
		/// is rejected the failing element is freed and the error passes on, while elements added
		/// before it stay.
		/// </summary>
		public void InitFromString(string S)
		{
			var LParts = SBStrUtils.__Global.StringSplit(S, ':');

			int LTo = ((LParts != null) ? ((Array)LParts).Length : 0) - 1;
			for (int i = 0; i <= LTo; i++)
			{
				TElASN1TagPathElement LItem = new TElASN1TagPathElement();
				try
				{
					LItem.InitFromString(LParts[i]);
					FElements.Add(LItem);
				}
				catch (Exception)
				{
					object tempLItem = LItem;
					SBUtils.__Global.FreeAndNil(ref tempLItem);
					LItem = (TElASN1TagPathElement)tempLItem;
					throw;
				}
			}
		}

		public void Reset()
		{
			Clear();
		}

		/// <summary>
		/// Deep copy: each source element is copied into a new element, so the two paths share no
		/// element objects.
		/// </summary>
		public void Assign(TElASN1TagPath Source)
		{
			Reset();

			int LTo = Source.FElements.Count - 1;
			for (int i = 0; i <= LTo; i++)
			{
				TElASN1TagPathElement LItem = new TElASN1TagPathElement();
				LItem.Assign(Source[i]);
				FElements.Add(LItem);
			}
		}

		public int AddElement()
		{
			return FElements.Add(new TElASN1TagPathElement());
		}

		public int AddElement(int TagID, bool Constrained, int MinIndex, int MaxIndex)
		{
			int Result = FElements.Add(new TElASN1TagPathElement());
			(FElements[Result] as TElASN1TagPathElement).FMinIndex = MinIndex;
			(FElements[Result] as TElASN1TagPathElement).FMaxIndex = MaxIndex;
			(FElements[Result] as TElASN1TagPathElement).FTagID = TagID;
			(FElements[Result] as TElASN1TagPathElement).FTagConstrained = Constrained;
			return Result;
		}

		public void RemoveElement(int Index)
		{
			(FElements[Index] as TElASN1TagPathElement).Free();
			FElements.RemoveAt(Index);
		}

		public void Clear()
		{
			int LTo = FElements.Count - 1;
			for (int i = 0; i <= LTo; i++)
			{
				(FElements[i] as TElASN1TagPathElement).Free();
			}

			FElements.Clear();
		}

		/// <summary>
		/// Inverse of InitFromString: an empty string for no elements, otherwise the elements
		/// joined by ':' with none trailing.
		/// </summary>
		public string SaveToString()
		{
			string Result = "";
			if (ElementCount == 0)
			{
				return Result;
			}

			int LTo = ElementCount - 2;
			for (int i = 0; i <= LTo; i++)
			{
				Result += this[i].SaveToString() + ":";
			}

			return Result + this[ElementCount - 1].SaveToString();
		}

		/// <summary>
		/// A tag can match only when its depth equals the element count; the last element is
		/// checked against the tag, the one before against its parent, and so on. For a two-element
		/// path, a tag at depth 2 matches when element 1 accepts it and element 0 accepts its
		/// parent.
		/// </summary>
		public bool TagMatches(TElASN1TagInfo Tag)
		{
			bool Result = false;
			if (Tag.Depth != ElementCount)
			{
				return Result;
			}

			int LTo = ElementCount - 1;
			for (int i = LTo; i >= 0; i--)
			{
				if (this[i].TagMatches(Tag))
				{
				    Tag = Tag.Parent;
				}
				else
				{
					return Result;
				}
			} 

			return true;
		}

		/// <summary>
		/// IndexerName gives the indexer the name Elements for languages that use named indexers.
		/// </summary>
		[IndexerName("Elements")]
		public TElASN1TagPathElement this[int Index]
		{
			get
			{
				return GetElement(Index);
			}
		}

		public int ElementCount
		{
			get
			{
				return GetElementCount();
			}
		}

	}
}
