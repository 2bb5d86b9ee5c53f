using System;

using SBPGPConstants;
using SBPGPExceptions;

namespace SBPGPEntities
{
	/// <summary>
	///  This is just a container for signature subpackets.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	public class TElPGPSignatureSubpackets : System.Collections.ArrayList, System.IDisposable, SBUtils.IElDisposalTarget
	{

		private SBUtils.TElDisposalHelper FDisposalHelper;

		public TElPGPSignatureSubpackets() : base()
		{
			FDisposalHelper = new SBUtils.TElDisposalHelper();
		}

		public virtual void Destroy()
		{
			// Clear frees every contained subpacket, so the list owns its items.
			Clear();
		}

		public void Dispose()
		{
			FDisposalHelper.DisposeOfMe(this, true);
		}

		/// <summary>
		///  Gets a child subpacket for the specified type of subpacket.
		/// </summary>
		/// <param name="SubpacketType"> The type of subpacket. </param>
		/// <param name="StartFrom"> Zero-based index of the subpacket to get the child for. </param>
		/// <returns> Child subpacket if found, otherwise NULL. </returns>
		public TElPGPSignatureSubpacket GetSubpacket(byte SubpacketType, int StartFrom = 0)
		{
			// StartFrom counts matches of this type, not list positions: StartFrom 1 returns the
			// second subpacket of that type.
			int i = StartFrom;
			int tempInt1 = Count - 1;
			int tempInt2 = 0;

			if (tempInt2 <= tempInt1)
			{
				tempInt1++;
				do
				{
					// Null entries are skipped and never count as a match.
					if (this[tempInt2] != null && ((TElPGPSignatureSubpacket)(this[tempInt2])).SubpacketType == SubpacketType)
					{
						if (i == 0)
						{
							return this[tempInt2] as TElPGPSignatureSubpacket;
						}

						i--;
					}

					tempInt2++;
				} while (tempInt2 != tempInt1);
			}

			return null;
		}

		/// <summary>
		///  Computes the number of subpackets of a certain type.
		/// </summary>
		/// <param name="SubpacketType"> The type of subpacket to compute subpackets for. </param>
		/// <returns> The number of subpackets of this type. </returns>
		public int GetSubpacketCount(byte SubpacketType)
		{
			int result = 0;
			int tempInt1 = Count - 1;
			int tempInt2 = 0;

			if (tempInt2 <= tempInt1)
			{
				tempInt1++;
				do
				{
					if (this[tempInt2] != null && ((TElPGPSignatureSubpacket)(this[tempInt2])).SubpacketType == SubpacketType)
					{
						result++;
					}

					tempInt2++;
				} while (tempInt2 != tempInt1);
			}

			return result;
		}

		/// <summary>
		///  Adds a subpacket.
		/// </summary>
		/// <param name="Item"> The subpacket to add. </param>
		/// <returns> The index of the added subpacket. </returns>
		public virtual int Add(TElPGPSignatureSubpacket Item)
		{
			return base.Add(Item);
		}

		/// <summary>
		///  Removes the first subpacket of a certain type.
		/// </summary>
		/// <param name="SubpacketType"> The type of subpacket to remove. </param>
		/// <param name="StartIndex"> Zero-based index to start search from. </param>
		/// <returns> <c> True </c> if subpacket was removed, <c> false </c> otherwise. </returns>
		public bool RemoveSubpacket(byte SubpacketType, int StartIndex = 0)
		{
			TElPGPSignatureSubpackets _this = this;
			bool result = false;
			int tempInt1 = Count - 1;
			int tempInt2 = 0;

			if (tempInt2 <= tempInt1)
			{
				tempInt1++;
				do
				{
					if (this[tempInt2] != null && ((TElPGPSignatureSubpacket)(this[tempInt2])).SubpacketType == SubpacketType)
					{
						// StartIndex skips that many earlier matches of the type before removing
						// one.
						if (StartIndex > 0) StartIndex -= 1; else
						{
							result = _this.RemoveSubpacketByIndex(tempInt2);
							return result;
						}
					}

					tempInt2++;
				} while (tempInt2 != tempInt1);
			}

			return result;
		}

		/// <summary>
		///  Removes the subpacket at the specified index.
		/// </summary>
		/// <param name="Index"> Index of the subpacket to remove. </param>
		/// <returns> <c> True </c> if subpacket was removed, <c> false </c> otherwise. </returns>
		public bool RemoveSubpacketByIndex(int Index)
		{
			bool result = false;

			// Out-of-range indexes return false instead of throwing.
			if (Index < 0 || Index >= Count)
				return result;

			// A null entry at a valid index is left in place and false is returned.
			if (this[Index] != null)
			{
				if (this[Index] is System.IDisposable)
					((System.IDisposable)(this[Index])).Dispose();

				RemoveAt(Index);
				result = true;
			}

			return result;
		}

		/// <summary>
		///  Clears the subpackets.
		/// </summary>
		public override void Clear()
		{
			// Every item is freed before the list is emptied, so callers must not keep references
			// to removed subpackets.
			int tempInt1 = Count - 1;
			int tempInt2 = 0;

			if (tempInt2 <= tempInt1)
			{
				tempInt1++;
				do
				{
					(this[tempInt2] as TElPGPSignatureSubpacket).Free();
					tempInt2++;
				} while (tempInt2 != tempInt1);
			}

			base.Clear();
		}
	}

}
