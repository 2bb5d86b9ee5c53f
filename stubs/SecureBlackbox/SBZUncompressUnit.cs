// Replacement for the crypto library's lost SBZUncompressUnit functions (zlib inflate over the
// unit's stream record), handed on to BouncyCastle's ZStream (see SBZStreams). Deflate64 data
// (the stream record's deflate64 flag) is not decoded: its extra codes give Z_DATA_ERROR.
using System.Runtime.InteropServices;
using SBZCommonUnit;
using Z = SBZStreams.__Global;

namespace SBZUncompressUnit
{
	[ComVisible(true)]
	public class __Global
	{
		// Window bits of each record, kept for inflateReset.
		static readonly System.Runtime.CompilerServices.ConditionalWeakTable<TZStreamRec, object> FBits = new System.Runtime.CompilerServices.ConditionalWeakTable<TZStreamRec, object>();

		public static int inflateInit_(ref TZStreamRec strm, byte[] version)
		{
			return inflateInit2_(ref strm, 15, version);
		}

		/// <summary>A negative windowBits reads raw deflate data, without the zlib header and trailer.</summary>
		public static int inflateInit2_(ref TZStreamRec strm, int windowBits, byte[] version)
		{
			lock (FBits)
			{
				FBits.Remove(strm);
				FBits.Add(strm, windowBits);
			}
			int Bits = windowBits < 0 ? -windowBits : windowBits;
			return Z.Attach(strm).inflateInit(Bits > 15 ? 15 : Bits, windowBits < 0);
		}

		public static int inflateReset(ref TZStreamRec strm)
		{
			object Bits;
			lock (FBits)
				if (!FBits.TryGetValue(strm, out Bits))
					Bits = 15;
			Org.BouncyCastle.Utilities.Zlib.ZStream S = Z.Find(strm);
			if (S != null)
				S.inflateEnd();
			int W = (int)Bits;
			return Z.Attach(strm).inflateInit((W < 0 ? -W : W) > 15 ? 15 : (W < 0 ? -W : W), W < 0);
		}

		public static int inflate(ref TZStreamRec strm, int flush)
		{
			Org.BouncyCastle.Utilities.Zlib.ZStream S = Z.Find(strm);
			if (S == null)
				return SBZCommonUnit.__Global.Z_STREAM_ERROR;
			Z.CopyIn(strm, S);
			int Result = S.inflate(flush);
			Z.CopyOut(strm, S);
			return Result;
		}

		public static int inflateEnd(ref TZStreamRec strm)
		{
			Org.BouncyCastle.Utilities.Zlib.ZStream S = Z.Find(strm);
			if (S == null)
				return SBZCommonUnit.__Global.Z_STREAM_ERROR;
			int Result = S.inflateEnd();
			Z.Detach(strm);
			return Result;
		}
	}
}
