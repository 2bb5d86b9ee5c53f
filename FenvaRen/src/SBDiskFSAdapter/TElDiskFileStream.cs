namespace SBDiskFSAdapter
{
	using System;
	using System.IO;
	using System.Runtime.InteropServices;
	using SBCustomFSAdapter;

	/// <summary>
	/// The stream TElDiskFileSystemAdapter hands out for an opened file: a FileStream that
	/// remembers the adapter which opened it.
	/// </summary>
	[ComVisible(true)]
	public class TElDiskFileStream : FileStream
	{
		protected internal TElCustomFileSystemAdapter FAdapter;

		public TElDiskFileStream(string Path, FileMode Mode, FileAccess Access, FileShare Share)
			: base(Path, Mode, Access, Share)
		{
		}

		/// <summary>
		/// Wraps a native file handle; the stream owns it and closes it when disposed.
		/// </summary>
		public TElDiskFileStream(IntPtr Handle, FileAccess Access)
			: base(new Microsoft.Win32.SafeHandles.SafeFileHandle(Handle, true), Access)
		{
		}

		public TElCustomFileSystemAdapter Adapter
		{
			get { return FAdapter; }
		}
	}
}
