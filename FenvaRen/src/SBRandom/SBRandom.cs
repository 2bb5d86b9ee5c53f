/*
 * Keeps one process-wide random generator and a reader-writer lock in static fields, creating them
 * lazily on first use under the global lock. The generator is an RC4-style byte permutation that
 * seeding calls stir further. The seeding entry points mix in a fixed byte table, tick count and
 * clock time, caller data or a SHA-256 chain, and each one ends by folding in 64 bytes from the
 * system cryptographic generator when G_UseSystemRandom is set. Every member call on the shared
 * instance holds the writer lock, because generating bytes also changes the permutation and its
 * indexes. Helpers build bounded integers and strings from generated bytes.
 */
using System;
using System.Text;
using System.Web;
using System.Security.Cryptography;
using System.Runtime;
using System.Runtime.InteropServices;
using System.IO;
using System.Xml.Schema;
using SBUtils;
using SBTypes;
using SBConstants;


 
namespace SBRandom
{
    [ComVisible(true)]
    public partial class __Global
    {
        /// <summary>
        /// Read when a TElRandom is constructed and on every SeedSystem call; false leaves the
        /// system generator out entirely.
        /// </summary>
        public static bool G_UseSystemRandom = true;

        /// <summary>
        /// Null until SBRndInitOnDemand or SBRndCreate runs, and again after SBRndDestroy.
        /// </summary>
        internal static TElRandom FGlobalRandom = null;

        /// <summary>
        /// 62 characters, used by SBRndString(int).
        /// </summary>
        internal const string SB_ALPHABET = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";

        /// <summary>
        /// Fixed bytes fed to the generator by SBRndInit before the time-based seeding.
        /// </summary>
        private static readonly byte[] s_inicialization = { 105, 110, 105, 116, 105, 97, 108, 105, 122, 97, 116, 105, 111, 110 };


		public static int SBRndTimeSeed()
		{
			return (int)SBUtils.__Global.GetTickCount();
		}

        /// <summary>
        /// Guards FGlobalRandom; every call on it below takes the writer side, since even Generate
        /// rewrites S, CI and CJ.
        /// </summary>
        internal static System.Threading.ReaderWriterLock FRndCriticalSection;

        /// <summary>
        /// SBRndCreate must set FGlobalRandom first, so the SBRndInitOnDemand inside each seeding
        /// call finds it non-null and does not start another initialisation.
        /// </summary>
        public static void SBRndInit()
		{
			SBRndCreate();
			SBRndSeed(s_inicialization);
			SBRndSeedTime();
		}

		/// <summary>
		/// Double-checked initialisation: the unlocked test keeps the common path free of the
		/// global lock, and the second test under the lock stops two racing threads from both
		/// running SBRndInit.
		/// </summary>
		public static void SBRndInitOnDemand()
		{
			if (FGlobalRandom == null)
			{
				SBUtils.__Global.AcquireGlobalLock();
				try
				{

					if (FGlobalRandom == null)

					{

						SBRndInit();

					}

				}
				finally
				{
					SBUtils.__Global.ReleaseGlobalLock();
				}
				//End Lock 
			}
		}

		/// <summary>
		/// Replaces any existing instance: the old lock and generator are unregistered, then new
		/// ones are built and registered. A new TElRandom is keyed only from the tick count, which
		/// is why SBRndInit follows this with two seeding calls.
		/// </summary>
		public static void SBRndCreate()
		{
			SBUtils.__Global.AcquireGlobalLock();
			try
			{
				if (FGlobalRandom != null)
				{
					SBRndDestroy();
				}
				FRndCriticalSection = new System.Threading.ReaderWriterLock();
                SBUtils.__Global.RegisterGlobalObject(FRndCriticalSection);
				FGlobalRandom = new TElRandom();
                SBUtils.__Global.RegisterGlobalObject(FGlobalRandom);
			}
			finally
			{
				SBUtils.__Global.ReleaseGlobalLock();
			}
		}

		/// <summary>
		/// The next call that needs the shared instance recreates it through SBRndInitOnDemand.
		/// </summary>
		public static void SBRndDestroy()
		{
			SBUtils.__Global.AcquireGlobalLock();
			try
			{
                SBUtils.__Global.UnregisterGlobalObject(FRndCriticalSection);
				FRndCriticalSection = null;
                SBUtils.__Global.UnregisterGlobalObject(FGlobalRandom);
				FGlobalRandom = null;
			}
			finally
			{
				SBUtils.__Global.ReleaseGlobalLock();
			}
		}

		/// <summary>
		/// Runs 16 SHA-256 rounds. Each round hashes 20 bytes of Digest, then 1024 repetitions of
		/// the tick count, the clock as an OLE date, two folded tick bytes and the UTF-8 salt, all
		/// captured once per round. The round's digest goes to Seed, so the permutation is stirred
		/// 16 times before SeedSystem.
		/// </summary>
		public static void SBRndSeed(string Salt = "")

		{

			SBSHA2.TSHA256Context SHA256 = new SBSHA2.TSHA256Context();

			byte[] tTicks = new byte[2];

			// Only the first 20 bytes are hashed at the start of each round, whatever length the
			// previous round's digest has.
			byte[] Digest = new byte[20];

			SBRndInitOnDemand();

			FRndCriticalSection.AcquireWriterLock(Int32.MaxValue);

			try

			{

				SBUtils.__Global.FillChar(Digest, 20, 0x4D, 0);

				byte[] salt = SBStrUtils.__Global.StrToUTF8(Salt);

				int LastSaltTime = 15;

				for (int SaltTime = 0; SaltTime <= LastSaltTime; SaltTime++)

				{

  

					// 4 bytes - tick count

					uint TickCount = SBUtils.__Global.GetTickCount();

                    // DateTime

                    DateTime dateTimeNow = DateTime.Now;
                    Double DateTimeNow = dateTimeNow.ToOADate();
  

					// Folds four tick bytes into two. For example, TickCount 0x12345678 gives
					// tTicks[0] = 0x12 ^ 0x78 = 0x6A and tTicks[1] = 0x34 ^ 0x56 = 0x62.
					tTicks[0] = (byte)((TickCount >> 0x18) ^ (TickCount & 0xFF));

					tTicks[1] = (byte)((((TickCount >> 0x10) & 0xFF ^ (TickCount >> 0x8)) & 0xFF));

					// Restarting the hash each round means rounds are chained only through Digest.
					SBSHA2.__Global.InitializeSHA256(ref SHA256);

					SBSHA2.__Global.HashSHA256(ref SHA256, Digest, 0, 20);

					byte[] tTicksArr = BitConverter.GetBytes(TickCount);

					byte[] DateTimeNowArr = BitConverter.GetBytes(DateTimeNow);

					int LastIteration = 1023;

					for (int Iteration = 0; Iteration <= LastIteration; Iteration++)

					{

						SBSHA2.__Global.HashSHA256(ref SHA256, tTicksArr, 0, (uint)(tTicksArr.Length));

						SBSHA2.__Global.HashSHA256(ref SHA256, DateTimeNowArr, 0, (uint)(DateTimeNowArr.Length));

						// tTicks 2 bytes

						SBSHA2.__Global.HashSHA256(ref SHA256, tTicks, 0, 2);

						SBSHA2.__Global.HashSHA256(ref SHA256, salt, 0, (uint)(salt == null ? 0 : salt.Length));

					}

					SBTypes.TMessageDigest256 Final = SBSHA2.__Global.FinalizeSHA256(ref SHA256);

					Digest = SBUtils.__Global.DigestToByteArray256(Final);

					// Seed permutes the existing state instead of resetting it, so all 16 digests
					// accumulate.
					FGlobalRandom.Seed(Digest, 0, (Digest == null ? 0 : Digest.Length));

				}

				FGlobalRandom.SeedSystem();

			}
			finally
			{
				FRndCriticalSection.ReleaseWriterLock();
			}
			//End Lock 
		}

		public static void SBRndSeed(byte[] Buffer)
		{
			SBRndSeed(Buffer, 0, Buffer == null ? 0 : Buffer.Length);
		}

		/// <summary>
		/// A Size of zero or less skips the caller data, but SeedSystem still runs.
		/// </summary>
		public static void SBRndSeed(byte[] Buffer, int StartIndex, int Size)
		{

			SBRndInitOnDemand();

			FRndCriticalSection.AcquireWriterLock(Int32.MaxValue);

			try

			{

				if (Size > 0)

				{

					FGlobalRandom.Seed(Buffer, StartIndex, Size);

				}

				FGlobalRandom.SeedSystem();

			}
			finally
			{
				FRndCriticalSection.ReleaseWriterLock();
			}
			//End Lock 
		}

		/// <summary>
		/// Builds 48 bytes as four 12-byte groups, each a 4-byte tick count (offsets 0, 12, 24, 36)
		/// followed by the 8-byte clock value (4, 16, 28, 40), in BitConverter's machine byte
		/// order.
		/// </summary>
		public static void SBRndSeedTime()
		{

			byte[] arr = new byte[48];

			SBRndInitOnDemand();

			UInt32 TickCount = SBUtils.__Global.GetTickCount();

			var DateTimeNow = DateTime.Now.ToOADate();

			byte[] TicksByteArr = BitConverter.GetBytes(TickCount);

			SBUtils.__Global.SBMove(TicksByteArr, 0, arr, 0, 4);

			SBUtils.__Global.SBMove(TicksByteArr, 0, arr, 12, 4);

			SBUtils.__Global.SBMove(TicksByteArr, 0, arr, 24, 4);

			SBUtils.__Global.SBMove(TicksByteArr, 0, arr, 36, 4);

			TicksByteArr = BitConverter.GetBytes(DateTimeNow);

			SBUtils.__Global.SBMove(TicksByteArr, 0, arr, 4, 8);

			SBUtils.__Global.SBMove(TicksByteArr, 0, arr, 16, 8);

			SBUtils.__Global.SBMove(TicksByteArr, 0, arr, 28, 8);

			SBUtils.__Global.SBMove(TicksByteArr, 0, arr, 40, 8);

			SBRndSeed(arr);

        }

        /// <summary>
        /// Buffer must already hold at least Size bytes; TElRandom.Generate writes indexes 0 to
        /// Size-1 in place.
        /// </summary>
        public static void SBRndGenerate(ref byte[] Buffer, int Size)
        {
            SBRndInitOnDemand();
            FRndCriticalSection.AcquireWriterLock(int.MaxValue);
            try
            {
                FGlobalRandom.Generate(ref Buffer, Size);
            }
            finally
            {
                FRndCriticalSection.ReleaseWriterLock();
            }
        }

		/// <summary>
		/// Only Buffer[Offset] through Buffer[Offset+Count-1] are written, copied from a temporary
		/// array.
		/// </summary>
		public static void SBRndGenerate(byte[] Buffer, int Offset, int Count)
		{
			SBRndInitOnDemand();
			FRndCriticalSection.AcquireWriterLock(Int32.MaxValue);
		    try
			{
				FGlobalRandom.Generate(Buffer, Offset, Count);
			}
			finally
			{
				FRndCriticalSection.ReleaseWriterLock();
			}
		}
   
		/// <summary>
		/// Reads 4 generated bytes as a uint in machine byte order. UpperBound 0 keeps the full
		/// 32-bit range; otherwise the value is taken modulo UpperBound, so 4000000005 with
		/// UpperBound 10 gives 5.
		/// </summary>
		public static uint SBRndGenerate(uint UpperBound = 0)
		{
		
			byte[] tmp = new byte[4];
			SBRndGenerate(ref tmp, 4);
			uint result = BitConverter.ToUInt32(tmp, 0);
			if (UpperBound != 0)
			{
				result %= UpperBound;
			}
  
			return result;
		}

		/// <summary>
		/// Unlike the seeding calls, Randomize restarts the permutation from the identity,
		/// discarding everything mixed in before, and adds no system bytes.
		/// </summary>
		public static void SBRndRandomize(byte[] Seed)
		{
			SBRndInitOnDemand();
			FRndCriticalSection.AcquireWriterLock(Int32.MaxValue);
			try
			{
				FGlobalRandom.Randomize(Seed);
			}
			finally
			{
				FRndCriticalSection.ReleaseWriterLock();
			}
			//End Lock 
		}

		
		public static string SBRndString(int Len)
		{
  
			return SBRndString(Len, SB_ALPHABET); 
		}
  
		
		/// <summary>
		/// Each random byte picks Alphabet[byte % aLen]. With the default alphabet a byte of 200
		/// gives index 200 % 62 = 14, the letter 'o'. A null or empty Alphabet makes aLen 0, so the
		/// modulo throws once Len is positive.
		/// </summary>
		public static string SBRndString(int Len, string Alphabet)
		{
  
			byte[] tmp = null;
			SBUtils.__Global.SetLength(ref tmp, Len);
			SBRndGenerate(tmp, 0, Len);
  
  
			var aLen = (Alphabet == null ? 0 : Alphabet.Length);
  
			StringBuilder Buffer = new StringBuilder();

			int LastTmpIndex = Len - 1;

			for (int i = 0, ForEndI = LastTmpIndex; i <= ForEndI; i++)

			{

				Buffer.Append(Alphabet[0 + tmp[i] % aLen]);

			}
			return Buffer.ToString();

		}
    } /* __Global */




    [ComVisible(true)]
    public class Unit : __Global
    {



    }




    /// <summary>
    /// RC4-style generator: S is a permutation of 0..255, and CI and CJ are its two walking
    /// indexes. Randomize rebuilds S from the identity, Seed permutes the current S with new key
    /// bytes, and Generate steps, swaps and outputs. Apart from the monitor around FProv, instances
    /// do no locking; the static wrappers supply it.
    /// </summary>
    [ComVisible(true)]
    public class TElRandom
    {
        private byte[] S;

        private int CI;

        private int CJ;

        /// <summary>
        /// Created only when G_UseSystemRandom is true at construction or at a SeedSystem call;
        /// otherwise null.
        /// </summary>
        private System.Security.Cryptography.RandomNumberGenerator FProv;

        /// <summary>
        /// Allocates the 256-byte state and keys it with the 4 tick-count bytes; Randomize
        /// overwrites all of S, so whatever SetLength leaves there has no effect.
        /// </summary>
        protected virtual internal void Init()
        {
            SBUtils.__Global.SetLength(ref S, 256);
            uint TimeSeed = SBUtils.__Global.GetTickCount();
            this.Randomize(BitConverter.GetBytes(TimeSeed));
        }



        protected virtual internal void Init(uint TimeSeed)
        {
            SBUtils.__Global.SetLength(ref S, 256);
            this.Randomize(BitConverter.GetBytes(TimeSeed));
        }

        protected internal void OptionallyInitSystemRandom()
        {
            if (FProv == null)
            {
                FProv = new System.Security.Cryptography.RNGCryptoServiceProvider();
            }
        }

        public TElRandom()
        {
            if (SBRandom.__Global.G_UseSystemRandom)
            {
                OptionallyInitSystemRandom();
            }
            else
            {
                FProv = null;
            }
            Init();
        }

        public TElRandom(uint TimeSeed)
        {
            if (SBRandom.__Global.G_UseSystemRandom)
            {
                OptionallyInitSystemRandom();
            }
            else
            {
                FProv = null;
            }
            Init(TimeSeed);
        }

        /// <summary>
        /// Each seed byte is used four times, shifted right by 0, 1, 2 and 3 bits, to fill the
        /// 256-entry key, so Seed {0x80} gives 0x80, 0x40, 0x20, 0x10 repeated. A null or empty
        /// Seed throws at the first Seed[j] read.
        /// </summary>
        public void Randomize(byte[] Seed)
        {
            byte[] remap = new byte[256];
            
            for (int i = 0, ForEndI = 255; i <= ForEndI; i++)
                S[i] = (byte)i;
            ushort j = 0;
            ushort k = 0;
            byte l = 0;
            while (k < 256)
            {
                remap[k] = (byte)(((UInt32)Seed[j] >> l) & 255);
                l++;
                if (l > 3)
                {
                    j++;
                    l = 0;
                }
                if (j >= (Seed == null ? 0 : Seed.Length))
                {
                    j = 0;
                }
                k++;
            }
            CJ = 0;
            // CJ accumulates S[i] and remap[i] modulo 256 and S[i] swaps with S[CJ], so S stays a
            // permutation; CI and CJ are then reset so output starts from a fixed position.
            for (int i = 0, ForEndI = 255; i <= ForEndI; i++)
            {
                CJ = (int)(uint)(CJ + S[i] + remap[i]) % 256;
                byte tmp = S[i];
                S[i] = S[CJ];
                S[CJ] = tmp;
            }
            CJ = 0;
            CI = 0;
        }

        /// <summary>
        /// Count 0 rewinds and reads the whole stream; a positive Count reads at most what remains
        /// from the current position.
        /// </summary>
        public void Randomize(System.IO.Stream Stream, int Count = 0)
        {
            if (Count == 0)
            {
                Stream.Position = 0;
                Count = (int)Stream.Length;
            }
            else
            {
                Count = (int)SBUtils.__Global.Min((long)((int)(Stream.Length - Stream.Position)), (long)Count);
            }
            byte[] tmp = new byte[Count];
            SBStreams.__Global.StreamRead(Stream, ref tmp, 0, Count);
            Randomize(tmp);
        }

        public byte[] Generate(int Count)
        {
            byte[] result = new byte[Count];
            Generate(ref result, Count);
            return result;
        }

        /// <summary>
        /// Each step advances CI by one and CJ by S[CI], both modulo 256, swaps the two entries and
        /// outputs S[(S[CI]+S[CJ]) % 256]; entries 200 and 100 give index 44. A Count of 0 or less
        /// writes nothing.
        /// </summary>
        public void Generate(ref byte[] Buffer, int Count)
        {
            int index = 0;
            while (Count > 0)
            {
                CI = (int)(uint)(CI + ((ushort)1)) % 256;
                CJ = (int)(uint)((ushort)(CJ + S[CI])) % 256;
                byte t = S[CI];
                S[CI] = S[CJ];
                S[CJ] = t;
                ushort K = (ushort)((S[CI] + S[CJ]) % 256);
                Buffer[index] = S[K];
                index++;
                Count--;
            }
        }

        public void Generate(byte[] Buffer, int Offset, int Count)
        {
            byte[] tmp = new byte[Count];
            Generate(ref tmp, Count);
  
            SBUtils.__Global.SBMove(tmp, 0, Buffer, Offset, Count);
            SBUtils.__Global.ReleaseArray(ref tmp);
        }

        public void Generate(System.IO.Stream Stream, int Count)
        {
            byte[] tmp = new byte[Count];
            Generate(ref tmp, (tmp == null ? 0 : tmp.Length));
            Stream.Write(tmp, 0, (tmp == null ? 0 : tmp.Length));
            SBUtils.__Global.ReleaseArray(ref tmp);
        }

        /// <summary>
        /// Uses the same key expansion as Randomize, but reads Buffer from StartIndex cycling over
        /// Count bytes, and keeps the current S; Count 0 returns with the state untouched.
        /// </summary>
        public void Seed(byte[] Buffer, int StartIndex, int Count)
        {
            byte[] remap = new byte[256];
            if (Count == 0)
            {
                return;
            }
            ushort j = 0;
            ushort k = 0;
            byte l = 0;
            while (j < 256)
            {
                remap[j] = (byte)(((UInt32)Buffer[StartIndex + k] >> l) & 255);
                l++;
                if (l > 3)
                {
                    k++;
                    l = 0;
                }
                if (k >= Count)
                {
                    k = 0;
                }
                j++;
            }
            CJ = 0;
            for (int i = 0, ForEndI = 255; i <= ForEndI; i++)
            {
                CJ = (int)(uint)(CJ + S[i] + remap[i]) % 256;
                byte tmp = S[i];
                S[i] = S[CJ];
                S[CJ] = tmp;
            }
            CJ = 0;
            CI = 0;
        }

        public void Seed(byte[] Buffer)
        {
            Seed(Buffer, 0, Buffer == null ? 0 : Buffer.Length);
        }

        /// <summary>
        /// Returns at once when G_UseSystemRandom is false. Otherwise draws 64 bytes from the
        /// system generator while holding a monitor on FProv, then mixes them in with Seed.
        /// </summary>
        public void SeedSystem()
        {
            byte[] tmp = null;
            if (SBRandom.__Global.G_UseSystemRandom)
            {
                OptionallyInitSystemRandom();
            }
            else
            {
                return;
            }
            SBUtils.__Global.SetLength(ref tmp, 64);
            if (FProv != null)
            {
                System.Threading.Monitor.Enter(FProv);
                try
                {
                    FProv.GetBytes(tmp);
                }
                finally
                {
                    System.Threading.Monitor.Exit(FProv);
                }
            }
            Seed(tmp, 0, (tmp == null ? 0 : tmp.Length));
        }
    }

} /* SBRandom */
