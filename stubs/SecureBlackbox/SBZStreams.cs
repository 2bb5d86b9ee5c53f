// Helper for the replacements of the crypto library's lost zlib units (SBZCompressUnit,
// SBZUncompressUnit): the deflate/inflate work is handed on to BouncyCastle's ZStream, kept per
// stream record, whose buffer fields are copied in before and out after each call.
using System.Runtime.CompilerServices;
using SBZCommonUnit;
using Org.BouncyCastle.Utilities.Zlib;

namespace SBZStreams
{
	internal static class __Global
	{
		static readonly ConditionalWeakTable<TZStreamRec, ZStream> FStreams = new ConditionalWeakTable<TZStreamRec, ZStream>();

		internal static ZStream Attach(TZStreamRec Strm)
		{
			ZStream Z = new ZStream();
			lock (FStreams)
			{
				FStreams.Remove(Strm);
				FStreams.Add(Strm, Z);
			}
			Strm.total_in = 0;
			Strm.total_out = 0;
			Strm.msg = null;
			return Z;
		}

		internal static ZStream Find(TZStreamRec Strm)
		{
			ZStream Z;
			lock (FStreams)
				return FStreams.TryGetValue(Strm, out Z) ? Z : null;
		}

		internal static void Detach(TZStreamRec Strm)
		{
			lock (FStreams)
				FStreams.Remove(Strm);
		}

		internal static void CopyIn(TZStreamRec Strm, ZStream Z)
		{
			Z.next_in = Strm.next_in;
			Z.next_in_index = (int)Strm.next_in_index;
			Z.avail_in = Strm.avail_in;
			Z.next_out = Strm.next_out;
			Z.next_out_index = (int)Strm.next_out_index;
			Z.avail_out = Strm.avail_out;
		}

		internal static void CopyOut(TZStreamRec Strm, ZStream Z)
		{
			Strm.next_in_index = (uint)Z.next_in_index;
			Strm.avail_in = Z.avail_in;
			Strm.next_out_index = (uint)Z.next_out_index;
			Strm.avail_out = Z.avail_out;
			Strm.total_in = (int)Z.total_in;
			Strm.total_out = (int)Z.total_out;
			Strm.adler = (uint)Z.adler;
			Strm.msg = Z.msg;
		}
	}
}
