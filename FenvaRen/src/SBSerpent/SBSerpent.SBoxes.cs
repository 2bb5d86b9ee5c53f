/*
 * Bitsliced Boolean circuits: each function takes four 32-bit words A to D and produces W to Z
 * using only AND, OR, XOR and NOT, never shifts. Every bit position i is therefore an independent
 * 4-bit to 4-bit mapping, with input nibble bit i of A, B, C, D and output nibble bit i of W, X,
 * Y, Z. One call substitutes 32 nibbles at once without table indexing. Inputs are passed by
 * value, so a caller may pass the same variables as inputs and as ref outputs.
 */
using System.Web;
using System.Security.Cryptography;
using System.Runtime;
using System.Runtime.InteropServices;
using System.Xml.Schema;
using SBUtils;
using SBTypes;
using SBConstants;


namespace SBSerpent
{
	[ComVisible(true)]
	public partial class __Global
    {
		internal const uint PHI = 0x9E3779B9;

		/// <summary>
		/// With A=B=C=D=0, Z and Y come out 0 while W = ~0 = 0xFFFFFFFF and X = W. So in every lane
		/// the input nibble 0 gives W=1, X=1, Y=0, Z=0.
		/// </summary>
		internal static void SBox0(uint A, uint B, uint C, uint D, ref uint W, ref uint X, ref uint Y, ref uint Z)
		{
			Z = B ^ C ^ (A | D);
			uint t2 = A ^ D;
			uint t4 = B | C;
			uint t7 = (A ^ B) & t4;
			// C# binds & tighter than ^ and ^ tighter than |, so this is t7 ^ (D & (C | Z)). The
			// same precedence governs every expression in this file, and adding or moving
			// parentheses changes the mapping.
			Y = t7 ^ D & (C | Z);
			W = ~(t2 ^ t4 ^ t7 & Y);
			X = C ^ D ^ W ^ B & t2;
		}

		/// <summary>
		/// Like every function here, this assigns each output before any later expression reads it,
		/// so whatever the caller's W to Z variables held on entry has no effect.
		/// </summary>
		internal static void SBox0Inv(uint A, uint B, uint C, uint D, ref uint W, ref uint X, ref uint Y, ref uint Z)
		{
			uint t1 = C ^ D;
			uint t3 = B | C;
			uint t5 = (A | B) ^ t1;
			Y = ~t5;
			X = t3 & (B ^ D) ^ (A | C & t1);
			uint t10 = X ^ (A | t5);
			uint t11 = t3 ^ (D | Y);
			Z = t11 ^ t10;
			W = A ^ C ^ (t11 | t5 & t10);
		}

		internal static void SBox1(uint A, uint B, uint C, uint D, ref uint W, ref uint X, ref uint Y, ref uint Z)
		{
			uint t1  = A | D;
			uint t2  = C ^ D;
			// Unary ~ binds tighter than | and flips all 32 bits, so the complement applies to
			// every lane at once.
			uint t4  = A | ~B;
			Y = t2 ^ t4;
			uint t9 = t1 & t2 ^ (B | D & (A ^ C));
			Z = ~t9;
			X = B & D ^ Y ^ t1 ^ t9;
			W = C ^ t4 & (t9 | X);
		}

		internal static void SBox1Inv(uint A, uint B, uint C, uint D, ref uint W, ref uint X, ref uint Y, ref uint Z)
		{
			uint t1 = A ^ B;
			uint t2 = A & C;
			uint t4 = C ^ (B | D);
			uint t7 = t1 & (A | t4);
			Y = ~((D | t2) ^ t7);
			X = (t4 | t2) ^ D & (B ^ t7);
			Z = t1 ^ t4;
			W = (A | Y) ^ C ^ t7 ^ X;
		}

		internal static void SBox2(uint A, uint B, uint C, uint D, ref uint W, ref uint X, ref uint Y, ref uint Z)
		{
			uint t1 = A | C;
			uint t2 = A ^ B;
			uint t4 = D ^ t1;
			W = t2 ^ t4;
			uint t9 = C ^ W;
			uint t10 = t4 ^ (B | t9);
			X = (t2 | t10) ^ t1 & (B ^ t9);
			Z = ~t10;
			Y = (A | D) ^ B ^ t10 ^ X;
		}

		internal static void SBox2Inv(uint A, uint B, uint C, uint D, ref uint W, ref uint X, ref uint Y, ref uint Z)
		{
			uint t1 = C ^ D;
			W = A ^ D ^ (B | t1);
			uint t3 = A | C;
			uint t6 = ~D | A & C;
			Z = B & t3 ^ t6;
			X = t3 & t1 ^ B & (D | W);
			Y = W ^ X ^ t6 ^ C & Z;
		}

		internal static void SBox3(uint A, uint B, uint C, uint D, ref uint W, ref uint X, ref uint Y, ref uint Z)
		{
			uint t1 = A | D;
			uint t3 = (A ^ C) & t1;
			uint t7 = B | A & D;
			uint t10 = D ^ t3;
			uint t20 = C | A & B;
			Z = t20 ^ B ^ t10;
			Y = t20 ^ t1 ^ D & t7;
			W = (A | t10) ^ B & (D | Z);
			X = t7 ^ t3;
		}

		internal static void SBox3Inv(uint A, uint B, uint C, uint D, ref uint W, ref uint X, ref uint Y, ref uint Z)
		{
			uint t1 = C | D;
			uint t2 = A | D;
			uint t4 = C ^ t2;
			uint t3 = A ^ D;
			Y = t3 ^ (B ^ t2) & t4;
			W = B & t1 ^ t4;
			X = B ^ (A ^ t4) & (W | t3);
			Z = t1 ^ t3 ^ (B | A & Y);
		}

		/// <summary>
		/// t16 reads Z right after it is assigned, and Y and X read t16, so Z must stay ahead of
		/// them; reordering these statements changes the result.
		/// </summary>
		internal static void SBox4(uint A, uint B, uint C, uint D, ref uint W, ref uint X, ref uint Y, ref uint Z)
		{
			uint t1 = A ^ (B | C);
			uint t3 = B ^ D;
			uint t8 = D | t1;
			uint t12 = D & (A | B);
			Z = t1 ^ t12;
			uint t16 = Z & t3;
			uint t18 = B & C;
			Y = (t18 | t1) ^ t16;
			X = A & t8 ^ (t18 | t3 ^ t16);
			W = ~(C ^ t12 ^ t3 & t8);
		}

		internal static void SBox4Inv(uint A, uint B, uint C, uint D, ref uint W, ref uint X, ref uint Y, ref uint Z)
		{
			uint t1 = B | D;
			uint t2 = A & t1;
			uint t5 = B ^ (C | D);
			uint t6 = A & t5;
			X = C ^ D ^ t6;
			uint t11 = X | ~t2;
			Z = t2 ^ D ^ t5;
			Y = t1 ^ t11 ^ (C | A ^ t6);
			W = A ^ t5 ^ t11;
		}

		internal static void SBox5(uint A, uint B, uint C, uint D, ref uint W, ref uint X, ref uint Y, ref uint Z)
		{
			uint t1 = B ^ D;
			uint t4 = A & t1;
			uint t6 = t4 ^ C ^ (B | D);
			W = ~t6;
			uint t10 = A ^ t1;
			uint t12 = D | W;
			Y = (B | t6) ^ (t10 | D ^ t12);
			X = t10 ^ t12;
			Z = (t4 | W) ^ t1 ^ (B | t10);
		}

		internal static void SBox5Inv(uint A, uint B, uint C, uint D, ref uint W, ref uint X, ref uint Y, ref uint Z)
		{
			uint t1  = A & D;
			uint t3  = C ^ t1;
			W = A ^ D ^ B & t3;
			X = t1 ^ W ^ (B | A & C);
			Z = t3 ^ (~B | A & W);
			Y = B ^ D ^ t3 ^ (W | X);
		}

		internal static void SBox6(uint A, uint B, uint C, uint D, ref uint W, ref uint X, ref uint Y, ref uint Z)
		{
			uint t1 = A ^ D;
			X = ~(A & D ^ B ^ C);
			uint t7 = t1 & (B | C);
			Y = ~((A | C) ^ t7 ^ B & X);
			Z = C ^ (B | D) ^ t7;
			W = A ^ B ^ Y ^ X & t1;
		}

		internal static void SBox6Inv(uint A, uint B, uint C, uint D, ref uint W, ref uint X, ref uint Y, ref uint Z)
		{
			uint t1 = A ^ C;
			uint t3 = ~C;
			uint t7 = D | B & t1;
			uint t8 = A & (B | t3);
			X = B ^ D ^ (A | t3);
			W = ~(t8 ^ t7);
			Z = A ^ X ^ t8 ^ t1 & t7;
			Y = (D | t3) ^ t1 ^ B & W;
		}

		internal static void SBox7(uint A, uint B, uint C, uint D, ref uint W, ref uint X, ref uint Y, ref uint Z)
		{
			uint t1 = A & C;
			uint t2 = ~D;
			uint t4 = B | t1;
			uint t8 = A & B;
			Z = A & t2 ^ C ^ t4;
			X = (D | t8) ^ A ^ (C | Z);
			W = C ^ t8 ^ (t2 | t1 ^ X);
			Y = A ^ (t4 & Z | B ^ X);
		}

		/// <summary>
		/// Z, X and W form a chain in which each reads the previous one through t4 or directly,
		/// while Y depends only on the inputs and t1.
		/// </summary>
		internal static void SBox7Inv(uint A, uint B, uint C, uint D, ref uint W, ref uint X, ref uint Y, ref uint Z)
		{
			uint t1 = A & B;
			uint t2 = D & (A | B);
			Z = (C | t1) ^ t2;
			uint t4 = B ^ t2;
			X = A ^ (t4 | ~(D ^ Z));
			W = C ^ t4 ^ (D | X);
			Y = (C & (A | D)) ^ (t1 | (B ^ D));
		}

    } /* __Global */

	/// <summary>
	/// Empty subclass exposing the inherited static members of __Global under the name Unit.
	/// </summary>
	[ComVisible(true)]
	public class Unit : __Global
    {



    } /* Unit */

} /* SBSerpent */
