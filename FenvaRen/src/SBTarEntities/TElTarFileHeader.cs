using SBArcBase;
using SBTarUtils;
using SBUtils;
using System.Runtime.InteropServices;

namespace SBTarEntities
{
	/// <summary>
	/// Implements tar file header
	/// </summary>
	[ComVisible(true)]
	public class TElTarFileHeader : TSBDisposableBase
	{
		protected TElBaseTarHeader FBase;

		protected bool FHasUStar;

		protected TElUStarTarHeader FUStar;

		protected long FLocalHeaderOffset;

		protected long FFileSize;

		/// <summary>
		/// Summary:
		/// Creates and initializes an instance of TElTarFileHeader
		/// </summary>
		public TElTarFileHeader()
			: base()
		{
			FBase = new TElBaseTarHeader();
			FHasUStar = false;
			FUStar = null;
			FLocalHeaderOffset = 0;
			FFileSize = 0;
		}

		/// <summary>
		/// Frees the used resources and destroys the instance
		/// </summary>
		public override void Destroy()
		{
			object hlp = FBase;
			SBUtils.__Global.FreeAndNil(ref hlp);
			FBase = (TElBaseTarHeader)(hlp);
			if (FUStar != null)
			{
				hlp = FUStar;
				SBUtils.__Global.FreeAndNil(ref hlp);
				FUStar = (TElUStarTarHeader)(hlp);
			}
			base.Destroy();
		}

		/// <summary>
		/// Assignes the tar file header between instances
		/// </summary>
		/// <param name="Source">
		/// Source header to assign the current one
		/// </param>
		public void Assign(TElTarFileHeader Source)
		{
			// Source.FUStar is copied only when it is non-null; an existing FUStar is kept even if
			// the source has none.
			if (!(Source is TElTarFileHeader))
			{
				throw new EElTarError((string)("Invalid type cast"));
			}
			FBase.Assign(Source.FBase);
			FHasUStar = Source.FHasUStar;
			if (Source.FUStar != null)
			{
				if (FUStar == null)
				{
					FUStar = new TElUStarTarHeader();
				}
				FUStar.Assign(Source.FUStar);
			}
			FFileSize = Source.FFileSize;
		}

		/// <summary>
		/// Assignes a header to the current one
		/// </summary>
		/// <param name="Dest">
		/// Tar file header to be assigned the current one
		/// </param>
		public void AssignTo(TElTarFileHeader Dest)
		{
			if (!(Dest is TElTarFileHeader))
			{
				throw new EElTarError((string)("Invalid type cast"));
			}
			Dest.Assign(this);
		}

		/// <summary>
		/// Tar header checksum: the sum of all header bytes, with the 8-byte checksum field at
		/// offsets 148..155 counted as spaces, so the stored checksum does not affect its own
		/// value. For example, eight spaces contribute 8 * 32 = 256.
		/// </summary>
		public long CalculateCheckSum()
		{
			long result = 0;
			byte[] hlp = {};
			int i = 0;
			int stop = 0;
			hlp = FBase.SaveToBuffer();
			{
				// Assumes the base header buffer is longer than 156 bytes; a shorter one would
				// index past its end.
				stop = 147;
				i = 0;
				if (i <= stop)
				{
					do
					{
						result = (long)(result + hlp[i]);
						i++;
					} while (i != stop + 1);
				}
			}
			{
				stop = 155;
				i = 148;
				if (i <= stop)
				{
					do
					{
						result = (long)(result + SBUtils.__Global.BytesOfString((string)(" "))[0]);
						i++;
					} while (i != stop + 1);
				}
			}
			{
				stop = ((hlp == null) ? 0 : (hlp.Length)) - 1;
				i = 156;
				if (i <= stop)
				{
					do
					{
						result = (long)(result + hlp[i]);
						i++;
					} while (i != stop + 1);
				}
			}
			// UStar bytes are added on top of the base header sum, and only when HasUStar is set,
			// in which case FUStar must not be null.
			if (FHasUStar)
			{
				hlp = FUStar.SaveToBuffer();
				{
					stop = ((hlp == null) ? 0 : (hlp.Length)) - 1;
					i = 0;
					if (i <= stop)
					{
						do
						{
							result = (long)(result + hlp[i]);
							i++;
						} while (i != stop + 1);
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Base header
		/// </summary>
		public TElBaseTarHeader Base
		{
			get
			{
				return FBase;
			}
			set
			{
				FBase = value;
			}
		}

		/// <summary>
		/// Tells if the header has an UStar header
		/// </summary>
		public bool HasUStar
		{
			get
			{
				return FHasUStar;
			}
			set
			{
				FHasUStar = value;
			}
		}

		/// <summary>
		/// UStar header of the entry
		/// </summary>
		public TElUStarTarHeader UStar
		{
			get
			{
				return FUStar;
			}
			set
			{
				FUStar = value;
			}
		}

		/// <summary>
		/// Entry's offset in the archive
		/// </summary>
		public long LocalHeaderOffset
		{
			get
			{
				return FLocalHeaderOffset;
			}
			set
			{
				FLocalHeaderOffset = value;
			}
		}

		/// <summary>
		/// The length of the entry data in bytes
		/// </summary>
		public long FileSize
		{
			get
			{
				return FFileSize;
			}
			set
			{
				FFileSize = value;
			}
		}
	}
}
