/*
 * Declares the SRP prime-length selectors and the TSRPContext record, which holds an SRP
 * exchange's values as big integers.
 */
using System.Runtime.InteropServices;
using SBMath;

namespace SBSRP
{
	/// <summary>
	/// Values are indices, not bit lengths: pl1024 is 0 and pl8192 is 6.
	/// </summary>
	[ComVisible(true)]
	public enum TSBSRPCredentialPrimeLen : int
	{
		pl1024 = 0,
		pl1536 = 1,
		pl2048 = 2,
		pl3072 = 3,
		pl4096 = 4,
		pl6144 = 5,
		pl8192 = 6
	}

	/// <summary>
	/// Mirrors TSBSRPCredentialPrimeLen member for member, with the same indices 0 to 6.
	/// </summary>
	[ComVisible(true)]
	public enum TSSRPPrimeLen : int
	{
		sr1024 = 0,
		sr1536 = 1,
		sr2048 = 2,
		sr3072 = 3,
		sr4096 = 4,
		sr6144 = 5,
		sr8192 = 6
	}

	#region Record types
	[ComVisible(true)]
	public struct TSRPContext
	{
		/// <summary>
		/// Salt is the only field kept as raw bytes rather than as TLInt.
		/// </summary>
		public byte[] Salt;
		public TLInt A;
		public TLInt A_Small;
		public TLInt B;
		public TLInt B_Small;
		public TLInt V;
		public TLInt U;
		public TLInt N;
		public TLInt K;
		public TLInt G;
		public TLInt X;
		public TLInt S;
		/// <summary>
		/// Initialized is false in a fresh struct, like every other field default.
		/// </summary>
		public bool Initialized;
	}
	#endregion
}
