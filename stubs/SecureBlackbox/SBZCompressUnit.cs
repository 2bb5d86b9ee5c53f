// Replacement for the crypto library's lost SBZCompressUnit functions (zlib deflate over the
// unit's stream record), handed on to BouncyCastle's ZStream (see SBZStreams).
using System.Runtime.InteropServices;
using SBZCommonUnit;
using Z = SBZStreams.__Global;

namespace SBZCompressUnit
{
	/// <summary>The deflate state the stream record's @internal field is set to.</summary>
	[ComVisible(true)]
	public class internal_state_s
	{
	}

	[ComVisible(true)]
	public class __Global
	{
		public static int deflateInit_(ref TZStreamRec strm, int level, byte[] version)
		{
			return deflateInit2_(ref strm, level, SBZCommonUnit.__Global.Z_DEFLATED, 15, 8, 0, version);
		}

		/// <summary>A negative windowBits writes raw deflate data, without the zlib header and trailer.</summary>
		public static int deflateInit2_(ref TZStreamRec strm, int level, int method, int windowBits, int memLevel, int strategy, byte[] version)
		{
			if (strm.@internal == null)
				strm.@internal = new internal_state_s();
			int Bits = windowBits < 0 ? -windowBits : windowBits;
			return Z.Attach(strm).deflateInit(level, Bits > 15 ? 15 : Bits, windowBits < 0);
		}

		public static int deflate(ref TZStreamRec strm, int flush)
		{
			Org.BouncyCastle.Utilities.Zlib.ZStream S = Z.Find(strm);
			if (S == null)
				return SBZCommonUnit.__Global.Z_STREAM_ERROR;
			Z.CopyIn(strm, S);
			int Result = S.deflate(flush);
			Z.CopyOut(strm, S);
			return Result;
		}

		public static int deflateEnd(ref TZStreamRec strm)
		{
			Org.BouncyCastle.Utilities.Zlib.ZStream S = Z.Find(strm);
			if (S == null)
				return SBZCommonUnit.__Global.Z_STREAM_ERROR;
			int Result = S.deflateEnd();
			Z.Detach(strm);
			strm.@internal = null;
			return Result;
		}
	}
}
