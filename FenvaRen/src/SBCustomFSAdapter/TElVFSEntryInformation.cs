/*
 * Holds the metadata of one virtual file system entry as plain get/set properties with no
 * validation. TElVFSEntryInformationList stores and frees instances of it. FileGetTimes and
 * FileSetTimes use a temporary instance to carry timestamps to and from the adapter's
 * entry-information methods.
 */
using System;

using SBUtils;

namespace SBCustomFSAdapter
{
	[System.Runtime.InteropServices.ComVisible(true)]
	public class TElVFSEntryInformation : TSBDisposableBase
	{
		protected int FAccessMode;

		protected int FAttributes;

		/// <summary>
		/// Timestamps are stored as given. EnumDirectoryEntries treats DateCreated and DateModified
		/// as local time when converting them to UTC.
		/// </summary>
		protected DateTime FDateAccessed;

		protected DateTime FDateCreated;

		protected DateTime FDateModified;

		protected TSBFileType FFileType;

		protected string FName;

		protected string FFullName;

		protected string FOwnerName;

		protected long FSize;

		/// <summary>
		/// Releases the three string fields before base destruction; the value-type fields need no
		/// release.
		/// </summary>
		public override void Destroy()
		{
			SBUtils.__Global.ReleaseString(ref FName);
			SBUtils.__Global.ReleaseString(ref FFullName);
			SBUtils.__Global.ReleaseString(ref FOwnerName);
			base.Destroy();
		}
		/// <summary>
		/// Copies all ten values from Source. OwnerName goes through its property, whose setter
		/// only assigns, so the effect is the same as a field copy. Source must not be null, since
		/// it is dereferenced at once.
		/// </summary>
		public void Assign(TElVFSEntryInformation Source)
		{
			TElVFSEntryInformation Self = this;
			FAccessMode = Source.AccessMode;
			FAttributes = Source.Attributes;
			FDateAccessed = Source.DateAccessed;
			FDateCreated = Source.DateCreated;
			FDateModified = Source.DateModified;
			FFileType = Source.FileType;
			FName = Source.Name;
			FFullName = Source.FullName;
			Self.OwnerName = Source.OwnerName;
			FSize = Source.Size;
		}

		public int AccessMode
		{
			get
			{
				return FAccessMode;
			}
			set
			{
				FAccessMode = value;
			}
		}
		public int Attributes
		{
			get
			{
				return FAttributes;
			}
			set
			{
				FAttributes = value;
			}
		}
		public DateTime DateAccessed
		{
			get
			{
				return FDateAccessed;
			}
			set
			{
				FDateAccessed = value;
			}
		}
		public DateTime DateCreated
		{
			get
			{
				return FDateCreated;
			}
			set
			{
				FDateCreated = value;
			}
		}
		public DateTime DateModified
		{
			get
			{
				return FDateModified;
			}
			set
			{
				FDateModified = value;
			}
		}
		public TSBFileType FileType
		{
			get
			{
				return FFileType;
			}
			set
			{
				FFileType = value;
			}
		}
		public string Name
		{
			get
			{
				return FName;
			}
			set
			{
				FName = value;
			}
		}
		public string FullName
		{
			get
			{
				return FFullName;
			}
			set
			{
				FFullName = value;
			}
		}
		public string OwnerName
		{
			get
			{
				return FOwnerName;
			}
			set
			{
				FOwnerName = value;
			}
		}
		public long Size
		{
			get
			{
				return FSize;
			}
			set
			{
				FSize = value;
			}
		}
	}
}
