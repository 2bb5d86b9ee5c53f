/*
 * Converts domain names between Unicode and the ASCII Punycode form. ToASCII returns IP literals
 * unchanged, splits other names on dots, and gives each label with characters outside letters,
 * digits, '-', ':' and '_' the "xn--" prefix plus PunycodeEncode output; ToUnicode strips that
 * prefix and runs PunycodeDecode. The public wrappers hold results in char arrays of MAXPUNYLEN
 * slots and call the internal Bootstring routines, which share the threshold rule, the digit
 * helpers and Adapt. Failures surface as EElPunycodeError carrying one of the SB_PUNYCODE codes.
 */
using System.Runtime.InteropServices;
using SBUtils;
using SBConstants;

namespace SBPunycode
{
	
	[ComVisible(true)]
	public partial class __Global
	{
		/// <summary>
		/// Bootstring parameters: BASE digit values per position, TMIN and TMAX clamp each
		/// threshold, SKEW and DAMP shape Adapt, INITIAL_BIAS and INITIAL_N seed both codecs.
		/// </summary>
		public const int BASE = 36;
		public const int TMIN = 1;
		public const int TMAX = 26;
		public const int SKEW = 38;
		public const int DAMP = 700;
		public const int INITIAL_BIAS = 72;
		public const int INITIAL_N = 128;
		/// <summary>
		/// Marks where the copied basic characters end; the decoder uses its last occurrence.
		/// </summary>
		public const int DELIMITER = 45;
		/// <summary>
		/// Ceiling for the overflow pre-checks, equal to int.MaxValue, so sums and products are
		/// tested before they are formed.
		/// </summary>
		public const int MAXUINTGR = 2147483647;
		/// <summary>
		/// Limits PunycodeEncode input to 1..255 characters and gives both wrappers their output
		/// capacity.
		/// </summary>
		public const int MAXPUNYLEN = 256;
		/// <summary>
		/// Codes passed as the first argument of EElPunycodeError by the internal routines.
		/// </summary>
		public const int SB_PUNYCODE_BAD_INPUT = 1;
		public const int SB_PUNYCODE_BIG_OUTPUT = 2;
		public const int SB_PUNYCODE_OVERFLOW = 3;
		/// <summary>
		/// The throw sites repeat these texts as literals rather than naming the constants, so a
		/// wording change must be made in both places.
		/// </summary>
		public const string SBadInput = "Invalid input";
		public const string SBigOutput = "Input or output is too large, recompile sources with larger limits";
		public const string SOverflow = "Arithmetic overflow";
		
		public static string PunycodeEncode(string Input)
		{
			string result = null;
			result = "";
			char[] Output = null;
			bool[] CaseFlags = null;
			int OutLen = 0;
			int InputLen = 0;
			// CaseFlags stays empty, so the internal encoder copies basic characters as they are
			// and passes false for every digit's case.
			SBUtils.__Global.SetLength(ref CaseFlags, 0);
            int inputLength;
            if (Input != null)
                inputLength = ((string)Input).Length;
            else
                inputLength = 0;
            InputLen = inputLength;
            // Null, empty, or MAXPUNYLEN-or-longer input returns "" without encoding; a
            // 300-character label therefore becomes just "xn--" in ToASCII.
            if (!(InputLen >= 1 && InputLen < MAXPUNYLEN)) {
                return result;
            }
			
			try
			{
				// OutLen goes in as the capacity and returns as the count written, which bounds
				// the copy loop below.
				OutLen = MAXPUNYLEN;
				SBUtils.__Global.SetLength(ref Output, OutLen);
				PunycodeEncodeInternal(Input, (int)InputLen, CaseFlags, ref Output, ref OutLen);
				
				result = "";
				int lastIndex = OutLen - 1;
				
				for (int I = 0; I <= lastIndex; I++)
				{
					result = result + new string(Output[I], 1);
				}
				
				return result;
			}
			finally
			{
				// Runs on both the normal and the throwing path; exceptions from the encoder still
				// reach the caller.
				SBUtils.__Global.ReleaseArray(ref Output);
			}
		}
		
		public static string PunycodeDecode(string Input)
		{
			string result = null;
			result = "";
			char[] OutputP = null;
			char[] Output = null;
			bool[] CaseFlags = null;
			int OutLen = 0;
            int inputLength;
            if (Input != null)
                inputLength = ((string)Input).Length;
            else
                inputLength = 0;
            // Unlike PunycodeEncode there is no length check here; null gives length 0, nothing is
            // decoded and the result is "".
            int InputLenP = inputLength;
			SBUtils.__Global.SetLength(ref CaseFlags, 0);
			
			try
			{
				// The internal decoder reads its input from a char array, so the string is copied
				// first.
				SBUtils.__Global.SetLength(ref OutputP, InputLenP);
				int lastInputIndex = InputLenP - 1;

				for (int I = 0; I <= lastInputIndex; I++)
				{
					OutputP[I] = Input[I];
				}
				
				// Decoded output may hold at most MAXPUNYLEN characters; more makes the decoder
				// throw SB_PUNYCODE_BIG_OUTPUT.
				OutLen = MAXPUNYLEN;
				SBUtils.__Global.SetLength(ref Output, OutLen);
                PunycodeDecodeInternal(OutputP, InputLenP, CaseFlags, ref Output, ref OutLen);
				
				result = "";
				int lastOutputIndex = OutLen - 1;
				
				for (int I = 0; I <= lastOutputIndex; I++)
				{
					result = result + new string(Output[I], 1);
				}
				
				return result;
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref OutputP);
				SBUtils.__Global.ReleaseArray(ref Output);
			}
		}
		
		// <summary>
		// Converts a domain name from Unicode to ASCII representation (using punycode), if necessary.
		// </summary>
		// <param name="Domain">The domain name to convert.</param>
		// <returns>An ASCII representation of the domain name.</returns>
		public static string ToASCII(string Domain)
		{
			string result = null;
			result = "";
			
			// Anything IsIPAddress accepts, IPv4 or IPv6 shaped, comes back unchanged.
			if (IsIPAddress(Domain))
			{
				result = Domain;
				return result;
			}
			
			string[] Labels = null;
			
			try
			{
				Labels = SBStrUtils.__Global.WideStringSplit(Domain, '.');
				int lastLabelIndex = ((System.Array) Labels).Length - 1;
				
				for (int I1 = 0; I1 <= lastLabelIndex; I1++)
				{
					// A label of only letters, digits, '-', ':' and '_' is kept; any other
					// character, non-ASCII or not, causes the whole label to be encoded.
					if (!IsAnsiStr(Labels[I1]))
					{
						Labels[I1] = "xn--" + PunycodeEncode(Labels[I1]);
					}
				}
				
				int lastJoinIndex = ((System.Array) Labels).Length - 1;

				// Rejoins the labels with '.' between neighbours and none at either end.
				for (int I2 = 0; I2 <= lastJoinIndex; I2++)
				{
					result = result + Labels[I2];
					if (I2 < ((System.Array) Labels).Length - 1)
					{
						result = result + ".";
					}
				}
				
				return result;
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref Labels);
			}
		}
		
		// <summary>
		// Converts a domain name from ASCII to Unicode representation (using punycode).
		// </summary>
		// <param name="Domain">The domain name to convert.</param>
		// <returns>An Unicode representation of the domain name.</returns>
		public static string ToUnicode(string Domain)
		{
			string result = null;
			result = "";
			string[] Labels = null;
			
			try
			{
				Labels = SBStrUtils.__Global.StringSplit(Domain, '.');
				int lastLabelIndex = ((System.Array) Labels).Length - 1;
				
				for (int I = 0; I <= lastLabelIndex; I++)
				{
					// Only labels longer than four characters starting with lower-case "xn--" are
					// decoded; "XN--abc" or a bare "xn--" pass through unchanged.
					if (IsEncoded(Labels[I]))
					{
						Labels[I] = SBStrUtils.__Global.StringRemove(Labels[I], 0, 4);
						Labels[I] = PunycodeDecode(Labels[I]);
					}
				}
				
				int lastJoinIndex = ((System.Array) Labels).Length - 1;

				for (int I = 0; I <= lastJoinIndex; I++)
				{
					result = result + Labels[I];
					if (I < ((System.Array) Labels).Length - 1)
					{
						result = result + ".";
					}
				}
				
				return result;
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref Labels);
			}
		}

		internal static int BoolToInt(bool Value)
		{
			int result = 0;
			
			if (Value)
			{
				result = 1;
			}
			else
			{
				result = 0;
			}
			
			return result;
		}
		
		internal static bool Basic(int c)
		{
			bool result = false;
			// True for code points below INITIAL_N (128), the characters copied literally.
			result = (int) c < INITIAL_N;
			return result;
		}
		
		internal static bool Delim(int c)
		{
			bool result = false;
			result = (int) c == DELIMITER;
			return result;
		}
		
		/// <summary>
		/// Maps '0'..'9' to 26..35 ('0' is 48, minus 22) and 'A'..'Z' or 'a'..'z' to 0..25;
		/// characters past 'z' give BASE, which the decoder rejects as invalid.
		/// </summary>
		internal static int DecodeDigit(int c)
		{
			int result = 0;
			
			if ((int) c - (int) '0' < 10)
			{
				result = (int) c - 22;
			}
			else if ((int) c - (int) 'A' < TMAX)
			{
				result = (int) c - (int) 'A';
			}
			else if ((int) c - (int) 'a' < TMAX)
			{
				result = (int) c - (int) 'a';
			}
			else
			{
				result = BASE;
			}
			
			return result;
		}
		
		/// <summary>
		/// 'A'..'Z' give true and 'a'..'z' false; read only when CaseFlags has entries.
		/// </summary>
		internal static bool Flagged(int c)
		{
			bool result = false;
			result = (int) c - (int) 'A' < TMAX;
			return result;
		}
		
		/// <summary>
		/// Computes the next bias: Delta is cut by DAMP the first time and halved after, gains
		/// Delta / NumPoints, then is divided by 35 while above 455, each step adding BASE.
		/// Example: Delta 1000, NumPoints 1, first time gives 1, then 2, no loop, result 36 * 2 /
		/// 40 = 1.
		/// </summary>
		internal static int Adapt(int Delta, int NumPoints, bool FirstTime)
		{
			int result = 0;
			
			if (FirstTime)
			{
				Delta = Delta / (int) DAMP;
			}
			else
			{
				Delta = Delta >> 1;
			}
			
			Delta = Delta + Delta / (int) NumPoints;
			int Count = (int) 0;
			
			while (Delta > ((BASE - TMIN) * TMAX) / 2)
			{
				Delta = Delta / ((int) BASE - TMIN);
				Count = Count + BASE;
			}
			
			result = Count + (BASE - TMIN + 1) * Delta / (Delta + SKEW);
			return result;
		}
		
		/// <summary>
		/// Null or empty counts as true, so such labels are never prefixed.
		/// </summary>
		internal static bool IsAnsiStr(string s)
		{
			bool result = false;
			result = true;
			int length;
            if (s != null) length = ((string) s).Length;
            else length = 0;
            int lastIndex = length - 1;
			for (int I = 0; I <= lastIndex; I++)
			{
				if ((((int) s[I] != (int) '-') && ((int) s[I] != (int) ':')) && ((int) s[I] != (int) '_') && (((int) s[I] < (int) 'a' || (int) s[I] > (int) 'z') && ((int) s[I] < (int) 'A' || (int) s[I] > (int) 'Z') && ((int) s[I] < (int) '0' || (int) s[I] > (int) '9')))
				{
					result = false;
					return result;
				}
			}
			
			return result;
		}
		
		internal static bool IsEncoded(string s)
		{
			bool result = false;
			// Length must exceed 4 before s[0..3] are read, which keeps the index checks in range.
			result = s != null && ((string) s).Length > 4 && ((int) s[0] == (int) 'x' && (int) s[1] == (int) 'n' && (int) s[2] == (int) '-' && (int) s[3] == (int) '-');
			return result;
		}
		
		
		/// <summary>
		/// Bootstring encoder: copies basic characters, then repeatedly takes the smallest code
		/// point M not below N, adds (M - N) * (H + 1) to Delta, and walks the input, raising Delta
		/// for each smaller character and writing Delta as a variable-length number at each
		/// occurrence of M.
		/// </summary>
		internal static void PunycodeEncodeInternal(string Input, int InputLen, bool[] CaseFlags, ref char[] Output, ref int OutLen)
		{
			int N = 0;
			int Bias = 0;
			int Delta = 0;
			int J = 0;
			int B = 0;
			int H = 0;
			int outp = 0;
			int OutCapacity = 0;
			int M = 0;
			int Q = 0;
			int K = 0;
			int T = 0;
			
			N = INITIAL_N;
			Delta = 0;
			outp = 0;
			OutCapacity = OutLen;
			Bias = INITIAL_BIAS;
			
			int lastInputIndex = InputLen - 1;
			
			for (J = 0; J <= lastInputIndex; J++)
			{
				if (Basic(Input[J]))
				{
					// Demands room for this character and the delimiter that may follow, so the
					// delimiter write below needs no check of its own.
					if (OutCapacity - outp < 2)
					{
						throw new EElPunycodeError(SB_PUNYCODE_BIG_OUTPUT, "Input or output is too large, recompile sources with larger limits");
					}
					if (CaseFlags != null && CaseFlags.Length > 0)
                        Output[outp] = EncodeBasic(Input[J], CaseFlags[J]);
                    else
                        Output[outp] = Input[J];
					outp = outp + 1;
				}
			}
			
			B = outp;
			H = outp;
			// The delimiter is written only after at least one basic character; an all-non-basic
			// label starts straight with digits.
			if (B > 0)
			{
				Output[outp] = '-';
				outp = outp + 1;
			}
			
			while (H < InputLen)
			{
				M = MAXUINTGR;
				
				for (J = 0; J <= lastInputIndex; J++)
				{
					if (Input[J] >= N && Input[J] < M)
					{
						M = Input[J];
					}
				}
				
				// Checks that (M - N) * (H + 1) fits below MAXUINTGR - Delta before computing it.
				if (M - N > (MAXUINTGR - Delta) / (H + 1))
				{
					throw new EElPunycodeError(SB_PUNYCODE_OVERFLOW, "Arithmetic overflow");
				}
				
				Delta = Delta + (M - N) * (H + 1);
				N = M;

				for (J = 0; J <= lastInputIndex; J++)
				{
					if (Input[J] < N)
					{
						Delta = Delta + 1;
						if (Delta == 0)
						{
							throw new EElPunycodeError(SB_PUNYCODE_OVERFLOW, "Arithmetic overflow");
						}
					}
					
					if (Input[J] == N)
					{
						Q = Delta;
						K = BASE;
						
						while (true)
						{
							if (outp >= OutCapacity)
							{
								throw new EElPunycodeError(SB_PUNYCODE_BIG_OUTPUT, "Input or output is too large, recompile sources with larger limits");
							}
							
							// Threshold clamped to TMIN..TMAX: with K 36 it is 1 at Bias 72, 16 at
							// Bias 20 and 26 at Bias 1.
							T = K <= Bias?TMIN:(K >= Bias + TMAX?TMAX:K - Bias);
							if (Q < T)
							{
								break;
							}

							// Worked case: a lone 'ü' (252) gives Delta 124; digit values 1 + 123
							// % 35 = 19, then 1 + 2 % 35 = 3, and at K 108 the threshold is 26, so
							// Q 0 ends the number with digit value 0.
							Output[outp] = EncodeDigit(T + (Q - T) % (BASE - T), false);
							outp = outp + 1;
							Q = (Q - T) / (BASE - T);
							K = K + BASE;
						}
						
						if (CaseFlags != null && CaseFlags.Length > 0)
							Output[outp] = EncodeDigit(Q, CaseFlags[J]);
                        else
                            Output[outp] = EncodeDigit(Q, false);
						outp = outp + 1;
						// FirstTime is true only for the first non-basic character coded, while H
						// still equals B.
						Bias = Adapt(Delta, H + 1, H == B);
						Delta = 0;
						H = H + 1;
					}
				}
				
				// After each pass Delta and N step past M, so the next search looks only at larger
				// code points.
				Delta = Delta + 1;
				N = N + 1;
			}
			OutLen = outp;
		}

		
		/// <summary>
		/// Bootstring decoder: copies the basic characters before the last delimiter, then reads
		/// each variable-length number into outp, a running insertion index; dividing by outCount +
		/// 1 gives how far N advances and the slot where character N is inserted.
		/// </summary>
		internal static void PunycodeDecodeInternal(char[] Input, int InputLen, bool[] CaseFlags, ref char[] Output, ref int OutLen)
		{
			int OutCapacity = 0;
			int N = 0;
			int I = 0;
			int J = 0;
			int OldI = 0;
			int W = 0;
			int K = 0;
			int T = 0;
			int Digit = 0;
			int outCount = 0;
			int Bias = 0;
			int b = 0;
			int outp = 0;
			bool[] tempFlagArr = null;
			char[] tempCharArr = null;
			int cidx = 0;
			
			b = 0;
			N = INITIAL_N;
			I = 0;
			outp = 0;
			OutCapacity = OutLen;
			Bias = INITIAL_BIAS;
			int lastInputIndex = InputLen - 1;
			
			// b ends at the last delimiter index; 0 means none, and decoding then starts at index
			// 0.
			for (J = 0; J <= lastInputIndex; J++)
			{
				if (Delim(Input[J]))
				{
					b = J;
				}
			}
			
			if (b > OutCapacity)
			{
				throw new EElPunycodeError(SB_PUNYCODE_BIG_OUTPUT, "Input or output is too large, recompile sources with larger limits");
			}
			
			if (b > 0)
			{
				int lastBasicIndex = b - 1;

				for (J = 0; J <= lastBasicIndex; J++)
				{
					if (CaseFlags != null && CaseFlags.Length > 0)
					{
						CaseFlags[outCount] = Flagged(Input[J]);
					}
					// Every character before the delimiter must be basic, below 128, or the input
					// is rejected.
					if (!Basic(Input[J]))
					{
						throw new EElPunycodeError(SB_PUNYCODE_BAD_INPUT, "Invalid input");
					}
					Output[outCount] = (char) ((int) Input[J]);
					outCount = outCount + 1;
				}
			}
			
			I = b > 0?b + 1:0;
			
			while (I < InputLen)
			{
				OldI = outp;
				W = 1;
				K = BASE;
				while (true)
				{
					// Running out of input in the middle of a number is invalid.
					if (I >= InputLen)
					{
						throw new EElPunycodeError(SB_PUNYCODE_BAD_INPUT, "Invalid input");
					}
					
					Digit = DecodeDigit(Input[I]);
					I = I + 1;
					if (Digit >= BASE)
					{
						throw new EElPunycodeError(SB_PUNYCODE_BAD_INPUT, "Invalid input");
					}
					// Tests outp + Digit * W against MAXUINTGR before forming it; the check below
					// does the same for W before it grows.
					if (Digit > (MAXUINTGR - outp) / W)
					{
						throw new EElPunycodeError(SB_PUNYCODE_OVERFLOW, "Arithmetic overflow");
					}
					
					outp = outp + Digit * W;
					T = K <= Bias?TMIN:(K >= Bias + TMAX?TMAX:K - Bias);
					
					if (Digit < T)
					{
						break;
					}
					
					if (W > MAXUINTGR / (BASE - T))
					{
						throw new EElPunycodeError(SB_PUNYCODE_OVERFLOW, "Arithmetic overflow");
					}

					W = W * (BASE - T);
					K = K + BASE;
				}
				
				// The delta given to Adapt is how far outp moved for this number; FirstTime holds
				// only for the first number, when OldI is 0.
				Bias = Adapt(outp - OldI, outCount + 1, OldI == 0);
				if (outp / (outCount + 1) > MAXUINTGR - N)
				{
					throw new EElPunycodeError(SB_PUNYCODE_OVERFLOW, "Arithmetic overflow");
				}
				
				// Example: with 2 characters out and outp 7, N grows by 7 / 3 = 2 and the new
				// character goes to slot 7 % 3 = 1.
				N = N + outp / (outCount + 1);
				outp = outp % (outCount + 1);
				
				if (outCount >= OutCapacity)
				{
					throw new EElPunycodeError(SB_PUNYCODE_BIG_OUTPUT, "Input or output is too large, recompile sources with larger limits");
				}
				
				if (CaseFlags != null && CaseFlags.Length > 0)
				{
					try
					{
						cidx = outCount - outp;
						tempFlagArr = new bool[(cidx)];
						System.Array.Copy(CaseFlags, outp, tempFlagArr, 0, cidx);
						System.Array.Copy(tempFlagArr, 0, CaseFlags, outp + 1, cidx);
					}
					finally
					{
						CaseFlags = null;
					}
					CaseFlags[outp] = Flagged(Input[I - 1]);
				}
				
				// Shifts Output[outp..outCount-1] one slot right through a temporary copy, opening
				// slot outp for N.
				try
				{
					cidx = outCount - outp;
					tempCharArr = new char[cidx];
					System.Array.Copy(Output, outp, tempCharArr, 0, cidx);
					System.Array.Copy(tempCharArr, 0, Output, outp + 1, cidx);
				}
				finally
				{
					SBUtils.__Global.ReleaseArray(ref tempCharArr);
				}
				Output[outp] = (char) ((int) N);
				// outp moves past the inserted character so the next number continues counting
				// from there.
				outp = outp + 1;
				outCount = outCount + 1;
			}
			OutLen = outCount;
		}
		
		/// <summary>
		/// True when StrToInt returns without throwing; any exception means false, and the parsed
		/// value is discarded.
		/// </summary>
		internal static bool CheckIfInt(string S)
		{
			bool result = false;
			
			try
			{
				SBStrUtils.__Global.StrToInt(S);
			}
			catch
			{
				return result;
			}
			
			return true;
		}
		
		internal static bool IsIPv4Address(string S)
		{
			bool result = false;
			string[] Label = null;
			int I = 0;
			int lastLabelIndex = 0;
			
			// Needs exactly four dot-separated parts, each passing CheckIfInt; three or five parts
			// fail at once.
			Label = SBStrUtils.__Global.WideStringSplit(S, '.');
			if (((System.Array) Label).Length != 4)
			{
				return result;
			}
			
			lastLabelIndex = 3;
			
			for (I = (int) 0; I <= lastLabelIndex; I++)
			{
				if (!CheckIfInt(Label[I]))
				{
					return result;
				}
			}

			return true;
		}
		
		internal static bool IsHexStr(string S)
		{
			bool result = false;
			result = true;
			// Lower-casing first lets 'A'..'F' pass as well; an empty string gives true.
			S = SBStrUtils.__Global.StringToLower(S);
			int length;
            if (S != null) length = ((string) S).Length;
            else length = 0;
            int lastIndex = length - 1;
            for (int I = 0; I <= lastIndex; I++)
			{
				if (((int) S[I] != (int) 'a') && ((int) S[I] != (int) 'b') && ((int) S[I] != (int) 'c') && ((int) S[I] != (int) 'd') && ((int) S[I] != (int) 'e') && ((int) S[I] != (int) 'f') && ((int) S[I] != (int) '0') && ((int) S[I] != (int) '1') && ((int) S[I] != (int) '2') && ((int) S[I] != (int) '3') && ((int) S[I] != (int) '4') && ((int) S[I] != (int) '5') && ((int) S[I] != (int) '6') && ((int) S[I] != (int) '7') && ((int) S[I] != (int) '8') && ((int) S[I] != (int) '9'))
				{
					result = false;
					return result;
				}
			}
			
			return result;
		}
		
		internal static bool IsIPv6Address(string S)
		{
			bool result = false;
			string[] Chunks = null;
			string T = "";
			int I = 0;
			int lastChunkIndex = 0;
			T = S;
			
			Chunks = SBStrUtils.__Global.WideStringSplit(S, '/');
			// A "/n" suffix must parse as an integer; the part before it is then checked.
			if (((System.Array) Chunks).Length == 2)
			{
				if (!CheckIfInt(Chunks[1]))
				{
					return result;
				}
				T = Chunks[0];
			}
			
			// This split works on the full S, not on T, so when it yields two parts its first part
			// replaces the result of the '/' step.
			Chunks = SBStrUtils.__Global.WideStringSplit(S, '%');
			if (((System.Array) Chunks).Length == 2)
			{
				T = Chunks[0];
			}
			
			Chunks = SBStrUtils.__Global.WideStringSplit(T, ':');
			lastChunkIndex = ((System.Array) Chunks).Length - 1;
			
			for (I = (int) 0; I <= lastChunkIndex; I++)
			{
				// Empty chunks are allowed, so compressed forms such as "::1" pass; every other
				// chunk must be hex.
				if (Chunks[I].Length > 0 && !IsHexStr(Chunks[I]))
				{
					return result;
				}
			}
			
			return true;
		}
		
		internal static bool IsIPAddress(string S)
		{
			// IPv4 is tried first; the IPv6 test runs only when that fails.
			if (!IsIPv4Address(S))
			{
				return IsIPv6Address(S);
			}
			else
			{
				return true;
			}
		}
	}
}
