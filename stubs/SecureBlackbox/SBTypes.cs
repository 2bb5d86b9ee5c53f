// Replacement for the missing part of the crypto library's SBTypes unit (written from its callers):
// the PopulateAsyncMethods attribute, the fixed-size digest records and small shared types.
using System;

namespace SBTypes
{
	/// <summary>Marks classes whose asynchronous method variants the original tooling generated.</summary>
	[AttributeUsage(AttributeTargets.All, AllowMultiple = true, Inherited = false)]
	[System.Runtime.InteropServices.ComVisible(true)]
	public sealed class PopulateAsyncMethodsAttribute : Attribute
	{
		private bool FInNamespace;

		public PopulateAsyncMethodsAttribute(bool InNamespace)
		{
			FInNamespace = InNamespace;
		}

		public bool InNamespace
		{
			get { return FInNamespace; }
		}
	}

	// Digest records. 128/160/224/256-bit digests hold 32-bit state words, 384/512-bit digests 64-bit ones,
	// in the order the hash produces them. MD5 (128) words serialize little-endian, the SHA family big-endian
	// (see SBUtils.__Global.DigestToByteArray*).
	[System.Runtime.InteropServices.ComVisible(true)]
	public struct TMessageDigest128
	{
		public uint A, B, C, D;
	}

	[System.Runtime.InteropServices.ComVisible(true)]
	public struct TMessageDigest160
	{
		public uint A, B, C, D, E;
	}

	[System.Runtime.InteropServices.ComVisible(true)]
	public struct TMessageDigest224
	{
		public uint A1, B1, C1, D1, A2, B2, C2;
	}

	[System.Runtime.InteropServices.ComVisible(true)]
	public struct TMessageDigest256
	{
		public uint A1, B1, C1, D1, A2, B2, C2, D2;
	}

	[System.Runtime.InteropServices.ComVisible(true)]
	public struct TMessageDigest384
	{
		public ulong A, B, C, D, E, F;
	}

	[System.Runtime.InteropServices.ComVisible(true)]
	public struct TMessageDigest512
	{
		public ulong A1, B1, C1, D1, A2, B2, C2, D2;
	}

	[System.Runtime.InteropServices.ComVisible(true)]
	public struct TSBUInt32Pair
	{
		public uint First;
		public uint Second;
	}

	[System.Runtime.InteropServices.ComVisible(true)]
	public enum TSBEOLMarker
	{
		emCRLF = 0,
		emCR,
		emLF,
		emNone,
		sbemCRLF = emCRLF // the name the server console uses
	}
}
