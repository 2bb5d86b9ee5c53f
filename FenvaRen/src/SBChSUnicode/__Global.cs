/*
 * Implements Unicode normalization (NFD, NFC, NFKD, NFKC) and two filters that strip prohibited
 * code points and bidirectional controls from UTF-16 strings, working one code point at a time.
 * Decomposition first expands each code point in place through DecompositionChar, which handles
 * Hangul syllables arithmetically and everything else through the paged property tables read by
 * GetProperty, then reorders runs of combining marks by combining class. Composition walks the
 * decomposed text, tracking the last starter and its position in the output, and merges following
 * characters into it either with the Hangul formulas or through the pair table searched by
 * GetComposition. The range tables are parallel Begin/End arrays of inclusive bounds whose lengths
 * match the Count constants, and CheckProhibit scans them in a fixed order. GetCharValue turns a
 * code point back into one or two UTF-16 units wherever a code point has to be appended or
 * compared as text.
 */
using System;
using SBStrUtils;
using SBUtils;
using System.Globalization;
using System.Linq;

namespace SBChSUnicode
{
	[System.Runtime.InteropServices.ComVisible(true)]
	public static partial class __Global
	{
		/// <summary>
		/// Sixteen human-readable descriptions of Unicode compatibility formatting tags, one string
		/// per tag.
		/// </summary>
		public static readonly string[] CompatFormat = new[] { "A font variant (e.g. a blackletter form).",
										"A no-break version of a space or hyphen.", 
										"An initial presentation form (Arabic).",
										"A medial presentation form (Arabic).", 
										"A final presentation form (Arabic).",
										"An isolated presentation form (Arabic).", 
										"An encircled form.",
										"A superscript form.", 
										"A subscript form.",
										"A vertical layout presentation form.",
										"A wide (or zenkaku) compatibility character.",
										"A narrow (or hankaku) compatibility character.",
										"A small variant form (CNS compatibility).",
										"A CJK squared font variant.", 
										"A vulgar fraction form.",
										"Otherwise unspecified compatibility character." };

		/// <summary>
		/// Start points of 396 inclusive unassigned ranges; entry k pairs with
		/// UnassignedCodesEnd[k], so 545..545 is a single code point and 564..591 a run. Both
		/// arrays must keep the same length and order, because CheckProhibit indexes them together
		/// with k from 0 to 395.
		/// </summary>
		public static readonly uint[] UnassignedCodesBegin = new[] { 545u, 564u, 686u, 751u, 848u, 880u, 886u, 891u, 895u, 907u, 909u, 930u, 975u, 1015u, 1159u, 1231u, 1270u, 1274u, 1296u, 1367u, 1376u, 1416u, 1419u, 1442u, 1466u, 1477u, 1515u, 1525u, 1549u, 1564u, 1568u, 1595u, 1622u, 1774u, 1791u, 1806u, 1837u, 1867u, 1970u, 2308u, 2362u, 2382u, 2389u, 2417u, 2436u, 2445u, 2449u, 2473u, 2481u, 2483u, 2490u, 2493u, 2501u, 2505u, 2510u, 2520u, 2526u, 2532u, 2555u, 2563u, 2571u, 2577u, 2601u, 2609u, 2612u, 2615u, 2618u, 2621u, 2627u, 2633u, 2638u, 2653u, 2655u, 2677u, 2692u, 2700u, 2702u, 2706u, 2729u, 2737u, 2740u, 2746u, 2758u, 2762u, 2766u, 2769u, 2785u, 2800u, 2820u, 2829u, 2833u, 2857u, 2865u, 2868u, 2874u, 2884u, 2889u, 2894u, 2904u, 2910u, 2914u, 2929u, 2948u, 2955u, 2961u, 2966u, 2971u, 2973u, 2976u, 2981u, 2987u, 2998u, 3002u, 3011u, 3017u, 3022u, 3032u, 3059u, 3076u, 3085u, 3089u, 3113u, 3124u, 3130u, 3141u, 3145u, 3150u, 3159u, 3170u, 3184u, 3204u, 3213u, 3217u, 3241u, 3252u, 3258u, 3269u, 3273u, 3278u, 3287u, 3295u, 3298u, 3312u, 3332u, 3341u, 3345u, 3369u, 3386u, 3396u, 3401u, 3406u, 3416u, 3426u, 3440u, 3460u, 3479u, 3506u, 3516u, 3518u, 3527u, 3531u, 3541u, 3543u, 3552u, 3573u, 3643u, 3676u, 3715u, 3717u, 3721u, 3723u, 3726u, 3736u, 3744u, 3748u, 3750u, 3752u, 3756u, 3770u, 3774u, 3781u, 3783u, 3790u, 3802u, 3806u, 3912u, 3947u, 3980u, 3992u, 4029u, 4045u, 4048u, 4130u, 4136u, 4139u, 4147u, 4154u, 4186u, 4294u, 4345u, 4348u, 4442u, 4515u, 4602u, 4615u, 4679u, 4681u, 4686u, 4695u, 4697u, 4702u, 4743u, 4745u, 4750u, 4783u, 4785u, 4790u, 4799u, 4801u, 4806u, 4815u, 4823u, 4847u, 4879u, 4881u, 4886u, 4895u, 4935u, 4955u, 4989u, 5109u, 5751u, 5789u, 5873u, 5901u, 5909u, 5943u, 5972u, 5997u, 6001u, 6004u, 6109u, 6122u, 6159u, 6170u, 6264u, 6314u, 7836u, 7930u, 7958u, 7966u, 8006u, 8014u, 8024u, 8026u, 8028u, 8030u, 8062u, 8117u, 8133u, 8148u, 8156u, 8176u, 8181u, 8191u, 8275u, 8280u, 8292u, 8306u, 8335u, 8370u, 8427u, 8507u, 8524u, 8580u, 9167u, 9255u, 9291u, 9471u, 9748u, 9752u, 9854u, 9866u, 9989u, 9994u, 10024u, 10060u, 10062u, 10067u, 10071u, 10079u, 10133u, 10160u, 10175u, 10220u, 11008u, 11930u, 12020u, 12246u, 12284u, 12352u, 12439u, 12544u, 12589u, 12687u, 12728u, 12829u, 12868u, 12924u, 13004u, 13055u, 13175u, 13278u, 13311u, 19894u, 40870u, 42125u, 42183u, 55204u, 64046u, 64107u, 64263u, 64280u, 64311u, 64317u, 64319u, 64322u, 64325u, 64434u, 64832u, 64912u, 64968u, 65021u, 65040u, 65060u, 65095u, 65107u, 65127u, 65132u, 65141u, 65277u, 65280u, 65471u, 65480u, 65488u, 65496u, 65501u, 65511u, 65519u, 65536u, 66335u, 66340u, 66379u, 66598u, 66638u, 119030u, 119079u, 119262u, 119893u, 119965u, 119968u, 119971u, 119975u, 119981u, 119994u, 119996u, 120001u, 120004u, 120070u, 120075u, 120085u, 120093u, 120122u, 120127u, 120133u, 120135u, 120145u, 120484u, 120778u, 120832u, 173783u, 195102u, 196608u, 262144u, 327680u, 393216u, 458752u, 524288u, 589824u, 655360u, 720896u, 786432u, 851968u, 917504u, 917506u, 917632u };

		public static readonly uint[] UnassignedCodesEnd = new[] { 545u, 591u, 687u, 767u, 863u, 883u, 889u, 893u, 899u, 907u, 909u, 930u, 975u, 1023u, 1159u, 1231u, 1271u, 1279u, 1328u, 1368u, 1376u, 1416u, 1424u, 1442u, 1466u, 1487u, 1519u, 1547u, 1562u, 1566u, 1568u, 1599u, 1631u, 1775u, 1791u, 1806u, 1839u, 1919u, 2304u, 2308u, 2363u, 2383u, 2391u, 2432u, 2436u, 2446u, 2450u, 2473u, 2481u, 2485u, 2491u, 2493u, 2502u, 2506u, 2518u, 2523u, 2526u, 2533u, 2561u, 2564u, 2574u, 2578u, 2601u, 2609u, 2612u, 2615u, 2619u, 2621u, 2630u, 2634u, 2648u, 2653u, 2661u, 2688u, 2692u, 2700u, 2702u, 2706u, 2729u, 2737u, 2740u, 2747u, 2758u, 2762u, 2767u, 2783u, 2789u, 2816u, 2820u, 2830u, 2834u, 2857u, 2865u, 2869u, 2875u, 2886u, 2890u, 2901u, 2907u, 2910u, 2917u, 2945u, 2948u, 2957u, 2961u, 2968u, 2971u, 2973u, 2978u, 2983u, 2989u, 2998u, 3005u, 3013u, 3017u, 3030u, 3046u, 3072u, 3076u, 3085u, 3089u, 3113u, 3124u, 3133u, 3141u, 3145u, 3156u, 3167u, 3173u, 3201u, 3204u, 3213u, 3217u, 3241u, 3252u, 3261u, 3269u, 3273u, 3284u, 3293u, 3295u, 3301u, 3329u, 3332u, 3341u, 3345u, 3369u, 3389u, 3397u, 3401u, 3414u, 3423u, 3429u, 3457u, 3460u, 3481u, 3506u, 3516u, 3519u, 3529u, 3534u, 3541u, 3543u, 3569u, 3584u, 3646u, 3712u, 3715u, 3718u, 3721u, 3724u, 3731u, 3736u, 3744u, 3748u, 3750u, 3753u, 3756u, 3770u, 3775u, 3781u, 3783u, 3791u, 3803u, 3839u, 3912u, 3952u, 3983u, 3992u, 4029u, 4046u, 4095u, 4130u, 4136u, 4139u, 4149u, 4159u, 4255u, 4303u, 4346u, 4351u, 4446u, 4519u, 4607u, 4615u, 4679u, 4681u, 4687u, 4695u, 4697u, 4703u, 4743u, 4745u, 4751u, 4783u, 4785u, 4791u, 4799u, 4801u, 4807u, 4815u, 4823u, 4847u, 4879u, 4881u, 4887u, 4895u, 4935u, 4960u, 5023u, 5120u, 5759u, 5791u, 5887u, 5901u, 5919u, 5951u, 5983u, 5997u, 6001u, 6015u, 6111u, 6143u, 6159u, 6175u, 6271u, 7679u, 7839u, 7935u, 7959u, 7967u, 8007u, 8015u, 8024u, 8026u, 8028u, 8030u, 8063u, 8117u, 8133u, 8149u, 8156u, 8177u, 8181u, 8191u, 8278u, 8286u, 8297u, 8307u, 8351u, 8399u, 8447u, 8508u, 8530u, 8591u, 9215u, 9279u, 9311u, 9471u, 9749u, 9752u, 9855u, 9984u, 9989u, 9995u, 10024u, 10060u, 10062u, 10069u, 10071u, 10080u, 10135u, 10160u, 10191u, 10223u, 11903u, 11930u, 12031u, 12271u, 12287u, 12352u, 12440u, 12548u, 12592u, 12687u, 12783u, 12831u, 12880u, 12926u, 13007u, 13055u, 13178u, 13279u, 13311u, 19967u, 40959u, 42127u, 44031u, 55295u, 64047u, 64255u, 64274u, 64284u, 64311u, 64317u, 64319u, 64322u, 64325u, 64466u, 64847u, 64913u, 64975u, 65023u, 65055u, 65071u, 65096u, 65107u, 65127u, 65135u, 65141u, 65278u, 65280u, 65473u, 65481u, 65489u, 65497u, 65503u, 65511u, 65528u, 66303u, 66335u, 66351u, 66559u, 66599u, 118783u, 119039u, 119081u, 119807u, 119893u, 119965u, 119969u, 119972u, 119976u, 119981u, 119994u, 119996u, 120001u, 120004u, 120070u, 120076u, 120085u, 120093u, 120122u, 120127u, 120133u, 120137u, 120145u, 120487u, 120781u, 131069u, 194559u, 196605u, 262141u, 327677u, 393213u, 458749u, 524285u, 589821u, 655357u, 720893u, 786429u, 851965u, 917501u, 917504u, 917535u, 983037u };

    
		/// <summary>
		/// Four inclusive ranges of deprecated code points, paired by index with
		/// DeprecatedCodesEnd; for example 0x202A..0x202E covers the five embedding and override
		/// controls.
		/// </summary>
		public static readonly uint[] DeprecatedCodesBegin = new[] { 0x340u, 0x200Eu, 0x202Au, 0x206Au, };

		public static readonly uint[] DeprecatedCodesEnd = new[] { 0x341u, 0x200Fu, 0x202Eu, 0x206Fu, };

		/// <summary>
		/// Private-use ranges: the BMP block U+E000..U+F8FF and planes 15 and 16, each ending two
		/// below the plane's end, so the plane noncharacters are left to the next table.
		/// </summary>
		public static readonly uint[] PrivateCodesBegin = new[] { 0xE000u, 0xF0000u, 0x100000u, };

		public static readonly uint[] PrivateCodesEnd = new[] { 0xF8FFu, 0xFFFFDu, 0x10FFFDu, };

		/// <summary>
		/// Eighteen noncharacter ranges: U+FDD0..U+FDEF plus the last two code points (xFFFE,
		/// xFFFF) of each of the 17 planes.
		/// </summary>
		public static readonly uint[] NonCharacterCodesBegin = new[] { 0xFDD0u, 0xFFFEu, 0x1FFFEu, 0x2FFFEu, 0x3FFFEu, 0x4FFFEu, 0x5FFFEu, 0x6FFFEu, 0x7FFFEu, 0x8FFFEu, 0x9FFFEu, 0xAFFFEu, 0xBFFFEu, 0xCFFFEu, 0xDFFFEu, 0xEFFFEu, 0xFFFFEu, 0x10FFFEu, };

		public static readonly uint[] NonCharacterCodesEnd = new[] { 0xFDEFu, 0xFFFFu, 0x1FFFFu, 0x2FFFFu, 0x3FFFFu, 0x4FFFFu, 0x5FFFFu, 0x6FFFFu, 0x7FFFFu, 0x8FFFFu, 0x9FFFFu, 0xAFFFFu, 0xBFFFFu, 0xCFFFFu, 0xDFFFFu, 0xEFFFFu, 0xFFFFFu, 0x10FFFFu, };

		/// <summary>
		/// The twelve characters CheckBidi strips: LRM, RLM, the Arabic letter mark, the five
		/// embedding and override controls, and the four isolate controls. The order does not
		/// matter because CheckBidi tests every entry.
		/// </summary>
		public static readonly char[] BidiControl = new[] { ((char)0x200E), ((char)0x200F), ((char)0x061C), ((char)0x202A), ((char)0x202B), ((char)0x202C), ((char)0x202D), ((char)0x202E),
			((char)0x2066), ((char)0x2067), ((char)0x2068), ((char)0x2069) };

		/// <summary>
		/// Constants of the Unicode Hangul algorithm: syllable, leading, vowel and trailing jamo
		/// bases, and the counts used by DecompositionChar and CompositionString.
		/// </summary>
		public const Int32 HANGUL_SBASE = 0xAC00;

		public const Int32 HANGUL_LBASE = 0x1100;

		public const Int32 HANGUL_VBASE = 0x1161;

		/// <summary>
		/// With this base, tIndex = code - TBASE gives 1..27 for real trailing consonants, so a
		/// syllable index with n % 28 == 0 has no trailing part and decomposes to two jamo only.
		/// </summary>
		public const Int32 HANGUL_TBASE = 0x11A7;	// one less than actual base glyph number for Jamo T -- see below

		public const Int32 HANGUL_LCOUNT = 19;

		public const Int32 HANGUL_VCOUNT = 21;

		public const Int32 HANGUL_TCOUNT = 28;

		/// <summary>
		/// VCOUNT * TCOUNT = 21 * 28 = 588, the number of syllables sharing one leading consonant.
		/// </summary>
		public const Int32 HANGUL_NCOUNT = 588;

		/// <summary>
		/// LCOUNT * NCOUNT = 19 * 588 = 11172 precomposed syllables starting at SBASE.
		/// </summary>
		public const Int32 HANGUL_SCOUNT = 11172;

		public const Int32 HANGUL_L_START = 0x1100;

		public const Int32 HANGUL_L_END = 0x115A;

		public const Int32 HANGUL_L_FILLER = 0x115F;

		public const Int32 HANGUL_V_START = 0x1160;

		public const Int32 HANGUL_V_END = 0x11A3;

		public const Int32 HANGUL_T_START = 0x11A8;

		public const Int32 HANGUL_T_END = 0x11FA;

		public const Int32 HANGUL_S_START = 0xAC00;

		/// <summary>
		/// Equals SBASE + SCOUNT (0xAC00 + 11172 = 0xD7A4), one past the last precomposed syllable
		/// U+D7A3.
		/// </summary>
		public const Int32 HANGUL_S_END = 0xD7A4;

		/// <summary>
		/// These counts equal the lengths of the matching range arrays; the surrogate block is one
		/// range held in the two constants below rather than in arrays.
		/// </summary>
		public const Int32 UnassignedCodesCount = 396;

		public const Int32 DeprecatedCodesCount = 4;

		public const Int32 PrivateCodesCount = 3;

		public const Int32 NonCharacterCodesCount = 18;

		public const Int32 SurrogateCodesCount = 1;

		public const Int32 BidiControlCount = 12;

		public const uint SurrogateCodesBegin = 0xD800u;

		public const uint SurrogateCodesEnd = 0xDFFFu;

		internal const string SInvalidChar = "Invalid code sequence";

		internal const string SNonHexChars = "String contains non-hexadecimal characters";

		/// <summary>
		/// Lowercases with invariant-culture rules, so the result does not depend on the thread's
		/// current culture; a null S throws.
		/// </summary>
		public static string WideLowerCase(string S)
		{
			return S.ToLower(CultureInfo.InvariantCulture);
		}

		public static string Normalize_NFD(string AString)
		{
			return DecompositionString(AString, false);
		}

		/// <summary>
		/// Composed forms run CompositionString over the decomposed text, because composition
		/// expects decomposed, canonically ordered input; NFKC differs only in passing true for
		/// compatibility mappings.
		/// </summary>
		public static string Normalize_NFC(string AString)
		{
			string R = DecompositionString(AString, false);
			return CompositionString(R);
		}

		public static string Normalize_NFKD(string AString)
		{
			return DecompositionString(AString, true);
		}

		public static string Normalize_NFKC(string AString)
		{
			string R = DecompositionString(AString, true);
			return CompositionString(R);
		}

		/// <summary>
		/// Removes each code point falling in the unassigned, deprecated, private-use, noncharacter
		/// or surrogate ranges, and each U+FFFD, returning the rest unchanged. Null returns null
		/// and empty returns empty, since the loop bound is then -1.
		/// </summary>
		public static string CheckProhibit(string str)
		{
			String Result;
			UInt32 UC;
			int i;
			int k;
			bool B;

			Result = str;

			i = 0;
			while (i <= ((Result == null) ? 0 : Result.Length) - 1)
			{
				// UC is the code point read from the one or two units starting at i; a value of
				// 0x10000 or more means it occupies two units.
				UC = (uint)GetCharCode(SBStrUtils.__Global.StringSubstring(Result, (int) i, 2));
				B = false;

				// After a removal i is not advanced, because the next unit has shifted into
				// position i and must be tested as well; B skips the remaining tables for this
				// pass.
				for (k = 0; k <= 395; k++)
					if (((UC >= UnassignedCodesBegin[k]) && (UC <= UnassignedCodesEnd[k])))
					{
						// Supplementary code points are two UTF-16 units, so two are removed to
						// avoid leaving half a pair behind.
						if (UC < 0x10000)
							Result = SBStrUtils.__Global.StringRemove(Result, (int) i, 1);
						else
							Result = SBStrUtils.__Global.StringRemove(Result, (int) i, 2);
						B = true;
						break;
					}
				if (B)
					continue;

				for (k = 0; k <= 3; k++)
					if (((UC >= DeprecatedCodesBegin[k]) && (UC <= DeprecatedCodesEnd[k])))
					{
						if (UC < 0x10000)
							Result = SBStrUtils.__Global.StringRemove(Result, (int) i, 1);
						else
							Result = SBStrUtils.__Global.StringRemove(Result, (int) i, 2);
						B = true;
						break;
					}
				if (B)
					continue;

				for (k = 0; k <= 2; k++)
					if (((UC >= PrivateCodesBegin[k]) && (UC <= PrivateCodesEnd[k])))
					{
						if (UC < 0x10000)
							Result = SBStrUtils.__Global.StringRemove(Result, (int) i, 1);
						else
							Result = SBStrUtils.__Global.StringRemove(Result, (int) i, 2);
						B = true;
						break;
					}
				if (B)
					continue;

				for (k = 0; k <= 17; k++)
					if (((UC >= NonCharacterCodesBegin[k]) && (UC <= NonCharacterCodesEnd[k])))
					{
						if (UC < 0x10000)
							Result = SBStrUtils.__Global.StringRemove(Result, (int) i, 1);
						else
							Result = SBStrUtils.__Global.StringRemove(Result, (int) i, 2);
						B = true;
						break;
					}
				if (B)
					continue;

				// Any value in this range is below 0x10000, so only one unit is removed.
				if ((UC >= SurrogateCodesBegin) && (UC <= SurrogateCodesEnd))
				{
					if (UC < 0x10000)
						Result = SBStrUtils.__Global.StringRemove(Result, (int) i, 1);
					else
						Result = SBStrUtils.__Global.StringRemove(Result, (int) i, 2);
					B = true;
				}
				if (B)
					continue;

				// U+FFFD is removed here along with the range matches.
				if (UC == 0xFFFD)
				{
					Result = SBStrUtils.__Global.StringRemove(Result, (int) i, 1);
					B = true;
				}
				if (B)
					continue;

				// Only kept code points advance i, by two units for a supplementary code point so
				// the scan never starts inside a pair.
				i++;
				if (UC >= 0x10000)
					i++;
			}
			return Result;
		}

		/// <summary>
		/// Deletes every BidiControl character, unit by unit; null returns null.
		/// </summary>
		public static string CheckBidi(string str)
		{
			String Result;
			int i;
			int k;

			Result = str;
			i = 0;
			while (i <= ((Result == null) ? 0 : Result.Length) - 1)
			{
				for (k = 0; k <= 11; k++)
					if (Result[i] == BidiControl[k])
					{
						Result = SBStrUtils.__Global.StringRemove(Result, i, 1);
						// Offsets the i++ below so the unit that slid into position i is tested
						// next; without it a second adjacent control would be skipped.
						i--;
						break;
					}
				i++;
			}
			return Result;
		}

		/// <summary>
		/// Encodes a code point as UTF-16. Example: 0x1F600 gives V = 0xF600, W = V &gt;&gt; 10 =
		/// 0x3D and C = V &amp; 0x3FF = 0x200, producing the pair 0xD83D 0xDE00.
		/// </summary>
		public static string GetCharValue(UInt32 Code)
		{
			String Result;
			char C;
			uint V;
			uint W;

			if (Code < 0x10000)
			{
				Result = new string((char)(short)Code, 1);
			}
			else
			{
				V = Code - (uint)0x10000;
				C = (char)((int)(V & 0x3FF));
				W = V >> 10;
				Result = new string((char)(short)(0xD800 | W), 1);
				Result += new string((char)(short)(0xDC00 | C), 1);
			}
			return Result;
		}

		/// <summary>
		/// Linearly searches entries 0..1024 of the composition table for the first decomposed pair
		/// equal to Value. It returns the composite only when CompositionE is false for that entry,
		/// and an empty string when the pair is absent or flagged, which CompositionString treats
		/// as no composition.
		/// </summary>
		internal static string GetComposition(string Value)
		{
			string Result;
			int I;

			Result = "";
			for (I = 0; I <= 1024; I++)
				if (UnicodeValue(SBChSUnicodeComposition.__Global.CompositionD[I]) == Value)
				{
					if (!(SBChSUnicodeComposition.__Global.CompositionE[I]))
						Result = UnicodeValue(SBChSUnicodeComposition.__Global.CompositionC[I]);
					break;
				}
			return Result;
		}

		/// <summary>
		/// Two-level table lookup: the plane (0, 1 or 2) picks a table set, the high byte of the
		/// 16-bit offset within the plane picks a 256-entry page, and the low byte picks the entry.
		/// Example: U+1D15E gives cw = 0xD15E, page 0xD1, entry 0x5E.
		/// </summary>
		internal static SBChSUnicodeDecomposition.TDecompositionProperty GetProperty(UInt32 uc)
		{
            SBChSUnicodeDecomposition.TDecompositionProperty Result;
			String[] DecompVal;
			Int16[] CombClass;
			Int16[] DecompType;
			Int16[] IsComp;
			UInt16 cw;

			DecompVal = new String[256];
			CombClass = new Int16[256];
			DecompType = new Int16[256];
			IsComp = new Int16[256];
			// For code points at or above 0x30000 cw keeps this truncated value, but all page
			// arrays are null there so it is never used as an index.
			cw = (UInt16)uc;


			if (uc < 0x10000)
			{
				cw = (UInt16) uc;
				CombClass = SBChSUnicodeDecomposition.__Global.DecompositionC[(uint)cw >> 8];
				DecompType = SBChSUnicodeDecomposition.__Global.DecompositionT[(uint)cw >> 8];
				DecompVal = SBChSUnicodeDecomposition.__Global.DecompositionV[(uint)cw >> 8];
				IsComp = SBChSUnicodeDecomposition.__Global.DecompositionI[(uint)cw >> 8];
			}
			else if (uc < 0x20000)
			{
				cw = (UInt16)(uc - 0x10000);
				CombClass = SBChSUnicodeDecomposition.__Global.DecompositionC1[(uint)cw >> 8];
				DecompType = SBChSUnicodeDecomposition.__Global.DecompositionT1[(uint)cw >> 8];
				DecompVal = SBChSUnicodeDecomposition.__Global.DecompositionV1[(uint)cw >> 8];
				IsComp = SBChSUnicodeDecomposition.__Global.DecompositionI1[(uint)cw >> 8];
			}
			else if (uc < 0x30000)
			{
				cw = (UInt16)(uc - 0x20000);
				CombClass = SBChSUnicodeDecomposition.__Global.DecompositionC2[(uint)cw >> 8];
				DecompType = SBChSUnicodeDecomposition.__Global.DecompositionT2[(uint)cw >> 8];
				DecompVal = SBChSUnicodeDecomposition.__Global.DecompositionV2[(uint)cw >> 8];
				IsComp = SBChSUnicodeDecomposition.__Global.DecompositionI2[(uint)cw >> 8];
			}
			else
			{
				// Beyond plane 2 there are no tables; the defaults below then give class 0, an
				// empty mapping, type -1 and is_comp 0.
				CombClass = null;
				DecompType = null;
				DecompVal = null;
				IsComp = null;
			}
			Result = new SBChSUnicodeDecomposition.TDecompositionProperty();
			if (CombClass != null)
				Result.combining_class = CombClass[cw & 0xFF];
			else
				Result.combining_class = 0;
			if (DecompVal != null)
				Result.decomp_value = DecompVal[cw & 0xFF];
			else
				Result.decomp_value = "";
			// Type -1 marks no decomposition; when a page is missing, a non-empty mapping gets
			// type 0 instead.
			if (DecompType != null)
				Result.decomp_type = DecompType[cw & 0xFF];
			else if (SBStrUtils.__Global.StringIsEmpty(Result.decomp_value))
				Result.decomp_type = -1;
			else
				Result.decomp_type = 0;
			if (IsComp != null)
				Result.is_comp = IsComp[cw & 0xFF];
			else
				Result.is_comp = 0;

			return Result;
		}

		/// <summary>
		/// Returns one level of decomposition for a code point, or the code point itself when it
		/// has none or when only a compatibility mapping exists and Compatibility is false.
		/// </summary>
		internal static string DecompositionChar(UInt32 InCh, Boolean Compatibility)
		{
			String Result;
			Int32 n, t, s;
		    Int32 t0;
			SBChSUnicodeDecomposition.TDecompositionProperty DP;

			// For code points below U+AC00 n is negative, and above the block it reaches SCOUNT,
			// so only precomposed syllables take the Hangul path.
			n = (int)((Int32)InCh - 0xAC00);
			if ((n >= 0) && (n < HANGUL_SCOUNT))
			{
				// Example: U+AC01 gives n = 1, so L = 0x1100, V = 0x1161 + (1 % 588) / 28 = 0x1161
				// and T = 0x11A7 + 1 = 0x11A8, three jamo; U+AC00 gives T = 0x11A7 and only two.
				t = (0x1100 + (n / HANGUL_NCOUNT));			// The L part
				s = 0x1161 + ((n % HANGUL_NCOUNT) / HANGUL_TCOUNT);		// The V part
				t0 = 0x11A7 + (n % HANGUL_TCOUNT);
				Result = new string((char)(short) t, 1);
				Result += new string((char)(short) s, 1);
				if (t0 != 0x11A7)
					Result += new string((char)(short) t0, 1);

				return Result;
			}
			DP = GetProperty(InCh);
			// Type 0 is canonical and always applies; positive types are compatibility mappings
			// used only for the K forms; -1 leaves the code point as it is.
			if ((DP.decomp_type == 0) || (Compatibility && (DP.decomp_type > 0)))
				Result = UnicodeValue(DP.decomp_value);// As a canonical type, mapping is from canonical catalog;
			else
				Result = GetCharValue(InCh);

			return Result;
		}

		/// <summary>
		/// First expands every code point fully, then sorts combining marks into canonical order.
		/// Throws ESecureBlackboxError with SInvalidChar when a code point cannot be read.
		/// </summary>
		internal static string DecompositionString(string InStr, Boolean Compatibility)
		{
			String Result;
			int i, k;
			SBChSUnicodeDecomposition.TDecompositionProperty ACP, NCP;
			String S1;
			int SR;

			Result = InStr;

			i = 0;
			while (i <= ((Result == null) ? 0 : Result.Length) - 1)
			{
				k = GetCharCode(SBStrUtils.__Global.StringSubstring(Result, (int) i, 2));
				if (k == -1)
					throw new ESecureBlackboxError(SInvalidChar);

				S1 = DecompositionChar((uint)k, Compatibility);

				// A change is detected by comparing only the first code point of the mapping with
				// k. On a change the mapping replaces the code point and i stays put, so the
				// inserted text is decomposed again until nothing changes.
				if (k != GetCharCode(S1))
				{
					if (k < 0x10000)
						Result = SBStrUtils.__Global.StringRemove(Result, (int) i, 1);
					else
						Result = SBStrUtils.__Global.StringRemove(Result, (int) i, 2);
					Result = SBStrUtils.__Global.StringInsert(Result, (int) i, S1);
				}
				else
				{
					i++;
					if (k >= 0x10000)
						i++;
				}
			}

			// Canonical reordering: each adjacent pair of code points is compared, and a mark is
			// moved in front of its predecessor when the predecessor has a higher class, stepping
			// back to recheck. Marks with class 0 never move, because the next code point must
			// have a nonzero class.
			i = 0;
			while (i <= ((Result == null) ? 0 : Result.Length) - 1)
			{
				k = GetCharCode(SBStrUtils.__Global.StringSubstring(Result, (int) i, 2));
				// A -1 here is handled by moving back one unit and rereading, which covers i
				// landing on the second unit of a pair after the step back below.
				if (k == -1)
				{
					i--;
					k = GetCharCode(SBStrUtils.__Global.StringSubstring(Result, (int) i, 2));
				}
				if (k < 0x10000)
				{
					// Stops when no code point follows the current one; the offset of the next one
					// is 1 or 2 units depending on the current code point's size.
					if ((i + 1) > ((Result == null) ? 0 : Result.Length) - 1)
						break;
					SR = GetCharCode(SBStrUtils.__Global.StringSubstring(Result, (int) i + 1, 2));
				}
				else
				{
					if ((i + 2) > ((Result == null) ? 0 : Result.Length) - 1)
						break;
					SR = GetCharCode(SBStrUtils.__Global.StringSubstring(Result, (int) (i + 2), 2));
				}

				ACP = GetProperty((uint)k);
				NCP = GetProperty((uint)SR);

				// Example: a, U+0301 (class 230), U+0323 (class 220) swaps to a, U+0323, U+0301.
				// Equal classes are not swapped, so marks of the same class keep their order.
				if ((ACP.combining_class > NCP.combining_class) && (NCP.combining_class > 0))
				{
					if (k < 0x10000)
					{
						if (SR < 0x10000)
						{
							S1 = new string(Result[i + 1], 1);
							Result = SBStrUtils.__Global.StringRemove(Result, (int) i + 1, 1);
						}
						else
						{
							S1 = new string(Result[i + 1], 1);
							S1 += new string(Result[i + 2], 1);
							Result = SBStrUtils.__Global.StringRemove(Result, (int) i + 1, 2);
						}
					}
					else
					{
						if (SR < 0x10000)
						{
							S1 = new string(Result[i + 2], 1);
							Result = SBStrUtils.__Global.StringRemove(Result, (int) i + 2, 1);
						}
						else
						{
							S1 = new string(Result[i + 2], 1);
							S1 += new string(Result[i + 3], 1);
							Result = SBStrUtils.__Global.StringRemove(Result, (int) i + 2, 2);
						}
					}

					// The next code point's units, removed from after the current one, are
					// inserted at i, which swaps the two.
					Result = SBStrUtils.__Global.StringInsert(Result, (int) i, S1);

					// Stepping back lets a mark that moved earlier be compared with the one before
					// it, bubbling it to its place; at position 0 there is nothing earlier, so the
					// scan moves on.
					if (i > 0)
						i--;
					else
					{
						i++;

						if (k >= 0x10000)
							i++;
					}
				}
				else
				{
					i++;

					if (k >= 0x10000)
						i++;
				}
			}

			return Result;
		}


		/// <summary>
		/// Builds Result by appending code points while StCh holds the last starter, LaCNotNull its
		/// unit index in Result, and LaCC the highest combining class appended since it (-1 right
		/// after the starter). A code point may join the starter only when its class exceeds LaCC,
		/// so a mark blocked by an earlier mark of equal or higher class stays separate.
		/// </summary>
		internal static string CompositionString(string InStr)
		{
			String Result, Comp;
			int i, StCh, LaCNotNull, SR;
			Int16 LaCC;
			SBChSUnicodeDecomposition.TDecompositionProperty S0;
			int LIndex, VIndex;
			int SIndex, tIndex;

			Result = "";
			// -1 means no starter has been seen yet, so nothing before the first starter is
			// composed.
			StCh = -1;
			LaCNotNull = -1;
			LaCC = -1;

			i = 0;
			while (i <= ((InStr == null) ? 0 : InStr.Length) - 1)
			{
				SR = GetCharCode(SBStrUtils.__Global.StringSubstring(InStr, i, 2));
				S0 = GetProperty((uint)SR);
				if ((StCh != -1) && (S0.combining_class > LaCC))
				{
					// Leading jamo followed by a vowel jamo form an LV syllable. Jamo have class
					// 0, so this can only happen while LaCC is -1, with the starter as the last
					// unit of Result, which is why that unit is replaced.
					LIndex = StCh - HANGUL_LBASE;
					if ((LIndex >= 0) && (LIndex < HANGUL_LCOUNT))
					{
						VIndex = SR - HANGUL_VBASE;
						if ((VIndex >= 0) && (VIndex < HANGUL_VCOUNT))
						{
							// Example: 0x1100 and 0x1161 give LIndex 0 and VIndex 0, so StCh =
							// 0xAC00; i moves by one because jamo are single units.
							StCh = (int)(HANGUL_SBASE + ((LIndex * HANGUL_VCOUNT + VIndex) * HANGUL_TCOUNT));
							Result = SBStrUtils.__Global.StringRemove(Result, (Result == null) ? 0 - 1 : Result.Length - 1, 1);
							Result += new string((char)(short) StCh, 1);
							i++;
							continue;
						}
					}
					// An LV syllable (SIndex divisible by 28) may take a trailing jamo. Example:
					// 0xAC00 with 0x11A8 gives tIndex 1 and StCh = 0xAC01.
					SIndex = (int) ((System.Int32)StCh - HANGUL_SBASE);
					if (((SIndex >= 0) && (SIndex < HANGUL_SCOUNT)) && ((SIndex % HANGUL_TCOUNT) == 0))
					{
						tIndex = (int) ((Int32)SR - HANGUL_TBASE);
						if ((tIndex >= 0) && (tIndex < HANGUL_TCOUNT))
						{
							StCh += tIndex;
							Result = SBStrUtils.__Global.StringRemove(Result, (Result == null) ? 0 - 1 : Result.Length - 1, 1);
							Result += new string((char)(short) StCh, 1);
							i++;
							continue;
						}
					}
					// Other starters compose only when they have class 0 and their is_comp flag is
					// 1, and then only if the pair table holds the starter followed by SR.
					if (GetProperty((uint)StCh).combining_class == 0)
					{
						if (GetProperty((uint)StCh).is_comp == 1)
						{
							Comp = GetComposition(GetCharValue((uint)StCh) + GetCharValue((uint)SR));
							if (Comp != "")
							{
								// The composite replaces the starter at LaCNotNull, one or two
								// units wide; SR is consumed without being appended and LaCC is
								// left unchanged.
								if (StCh < 0x10000)
									Result = SBStrUtils.__Global.StringRemove(Result, LaCNotNull, 1);
								else
									Result = SBStrUtils.__Global.StringRemove(Result, LaCNotNull, 2);
								Result = SBStrUtils.__Global.StringInsert(Result, LaCNotNull, Comp);
								StCh = GetCharCode(Comp);
								i++;
								if (SR >= 0x10000)
									i++;
								continue;
							}
						}
					}
				}
				// No composition happened, so SR is appended as it stands.
				Result += GetCharValue((uint)SR);
				if (S0.combining_class != 0)
				{
					if (S0.combining_class > LaCC)
						LaCC = S0.combining_class;
				}
				else
				{
					// A class-0 code point becomes the new starter; LaCNotNull points at its first
					// unit, one earlier for a two-unit code point, and LaCC resets to -1.
					StCh = SR;

					if (StCh < 0x10000)
						LaCNotNull = Result == null ? 0 - 1 : Result.Length - 1;
					else
						LaCNotNull = (Result == null ? 0 - 1 : Result.Length - 1) - 1;

					LaCC = -1;
				}
				i++;
				if (SR >= 0x10000)
					i++;
			}
			return Result;
		}
        
        /// <summary>
        /// Converts an ASCII hex digit byte to its value 0..15, accepting either case; example 'C'
        /// (67) gives 67 - 55 = 12. Any other byte throws EElCharsetError carrying SNonHexChars.
        /// </summary>
        static Byte ann(byte Ch)
		{
			if ((Ch >= 48) && (Ch <= 57)) // '0'..'9'
				return (Byte)(Ch - 48);
			else if ((Ch >= 65) && (Ch <= 70)) // 'A'..'F'
				return (Byte)(Ch - 55);
			else if ((Ch >= 97) && (Ch <= 102)) // 'a'..'f'
				return (Byte)(Ch - 87);
			else
				throw new SBChSConvBase.EElCharsetError(145409, SNonHexChars);
		}
	}
}
