/*
 * Matches one tag level: a tag ID or -1 for any, a Constrained flag that must equal the tag's, and
 * an inclusive range for the tag's index among its siblings. The defaults accept any tag with
 * Constrained false at any index. The text form is four comma-separated fields.
 */
using System;
using SBUtils;
using SBStrUtils;
using System.Runtime.InteropServices;

namespace SBASN1Tree
{
	[ComVisible(true)]
	public class TElASN1TagPathElement : TSBDisposableBase
	{
		protected internal int FMinIndex;

		protected internal int FMaxIndex;

		protected internal int FTagID;

		protected internal bool FTagConstrained;

		public TElASN1TagPathElement()
			: base()
		{
			FMinIndex = 0;
			FMaxIndex = int.MaxValue;
			FTagID = -1;
			FTagConstrained = false;
		}

		public override void Destroy()
		{
			base.Destroy();
		}

		public void Reset()
		{
			FMinIndex = 0;
			FMaxIndex = int.MaxValue;
			FTagID = -1;
			FTagConstrained = false;
		}

		/// <summary>
		/// Expects exactly four parts, trimmed, else error 524. The first is "*", a number or a tag
		/// display name; the second is true or false in any letter case. Example: "*, true, 0, 2"
		/// accepts any tag with Constrained true and index 0 to 2.
		/// </summary>
		public void InitFromString(string S)
		{
			var LParts = SBStrUtils.__Global.StringSplit(S, ',');
			if ((LParts != null ? ((Array)LParts).Length : 0) != 4)
			{
				throw new EElASN1PathError(524, "Unsupported path format");
			}

			int LTo = (LParts != null ? ((Array)LParts).Length : 0) - 1;
			for (int i = 0; i <= LTo; i++)
			{
				LParts[i] = SBStrUtils.__Global.StringTrim(LParts[i]);
			}

			if (LParts[0] == "*")
			{
				FTagID = -1;
			}
			else
			{
				FTagID = SBStrUtils.__Global.StrToIntDef(LParts[0], -1);
				if (FTagID == -1)
				{
					FTagID = __Global.GetTagByDisplayName(LParts[0]);
				}

				if (FTagID == -1)
				{
					throw new EElASN1PathError(524, "Unsupported path format");
				}
			}

			if (SBStrUtils.__Global.StringEquals(SBStrUtils.__Global.StringToLower(LParts[1]), "false"))
			{
				FTagConstrained = false;
			}
			else if (SBStrUtils.__Global.StringEquals(SBStrUtils.__Global.StringToLower(LParts[1]), "true"))
			{
				FTagConstrained = true;
			}
			else
			{
				throw new EElASN1PathError(524, "Unsupported path format");
			}

			// Index fields that are not numbers become 0 rather than raising an error.
			FMinIndex = SBStrUtils.__Global.StrToIntDef(LParts[2], 0);
			FMaxIndex = SBStrUtils.__Global.StrToIntDef(LParts[3], 0);
		}

		public void Assign(TElASN1TagPathElement Source)
		{
			Reset();

			FMinIndex = Source.MinIndex;
			FMaxIndex = Source.MaxIndex;
			FTagID = Source.FTagID;
			FTagConstrained = Source.FTagConstrained;
		}

		public string SaveToString()
		{
			return __Global.GetTagDisplayName(TagID) + "," + SBUtils.__Global.SBBoolToStr(TagConstrained) + "," + SBStrUtils.__Global.IntToStr(FMinIndex) + "," + SBStrUtils.__Global.IntToStr(FMaxIndex);
		}

		/// <summary>
		/// The index range is checked first, then the tag ID, where -1 accepts any, and the
		/// Constrained flag.
		/// </summary>
		public bool TagMatches(TElASN1TagInfo Tag)
		{
			bool Result = false;
			if (Tag.Index < FMinIndex || Tag.Index > FMaxIndex)
			{
				return Result;
			}

			if ((TagID == Tag.TagID || TagID == -1) && (TagConstrained == Tag.Constrained))
			{
				Result = true;
			}

			return Result;
		}

		/// <summary>
		/// Compares all four fields with the given values.
		/// </summary>
		public bool Equals(int TagID, bool Constrained, int MinIndex, int MaxIndex)
		{
			return (FTagID == TagID && FTagConstrained == Constrained && FMinIndex == MinIndex && FMaxIndex == MaxIndex);
		}

		public int TagID
		{
			get
			{
				return FTagID;
			}
		}

		public bool TagConstrained
		{
			get
			{
				return FTagConstrained;
			}
		}

		public int MinIndex
		{
			get
			{
				return FMinIndex;
			}
			set
			{
				FMinIndex = value;
			}
		}

		public int MaxIndex
		{
			get
			{
				return FMaxIndex;
			}
			set
			{
				FMaxIndex = value;
			}
		}
	}
}
