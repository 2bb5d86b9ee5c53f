// Lost function of SBChaCha20, written anew: the ChaCha quarter round (RFC 8439, 2.1).
namespace SBChaCha20
{
	public partial class __Global
	{
		static uint Rotl(uint X, int N)
		{
			return (X << N) | (X >> (32 - N));
		}

		internal static void QuarterRound(int A, int B, int C, int D, ref uint[] State)
		{
			State[A] += State[B]; State[D] = Rotl(State[D] ^ State[A], 16);
			State[C] += State[D]; State[B] = Rotl(State[B] ^ State[C], 12);
			State[A] += State[B]; State[D] = Rotl(State[D] ^ State[A], 8);
			State[C] += State[D]; State[B] = Rotl(State[B] ^ State[C], 7);
		}
	}
}
