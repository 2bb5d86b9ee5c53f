/*
 * Defines the tar error codes 1 to 4 (header size, header, UStar size, checksum). Unit inherits
 * them so they are reachable under either class name.
 */
using SBTarEntities;
using SBUtils;
using System.Runtime.InteropServices;

namespace SBTarEntities
{
	[ComVisible(true)]
	public class __Global
	{
		public const int TAR_ERROR_HEADERSIZE_CORRUPTED = 1;

		public const int TAR_ERROR_HEADER_CORRUPTED = 2;

		public const int TAR_ERROR_USTARSIZE_CORRUPTED = 3;

		public const int TAR_ERROR_CHECKSUM_CORRUPTED = 4;
	}

	[ComVisible(true)]
	public class Unit : __Global
	{
	}
}
