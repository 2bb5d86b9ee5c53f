/*
 * Holds low-level helpers shared by the EdMath code: constant-position conditional moves of
 * three-field-element precomputed points, a recoding of a scalar into sparse signed digits, and a
 * writer for 56-bit limbs. The Unit class adds nothing and only makes these static members
 * reachable under that name.
 */
namespace SBEdMath
{

using System;
using ArrayElementType = System.Byte;

using SBUtils;

public partial class __Global
{

    /// <summary>
    /// Copies u into t one field element at a time, with b deciding whether FE25519_CondMov moves
    /// each element.
    /// </summary>
    private static void GE25519_Precomp_CondMov(ref TSBGroupElement25519_Precomp t, TSBGroupElement25519_Precomp u, int b)
    {
        FE25519_CondMov(ref t.YplusX, u.YplusX, b);
        FE25519_CondMov(ref t.YminusX, u.YminusX, b);
        FE25519_CondMov(ref t.xy2d, u.xy2d, b);
    }

    private static void GE25519_Precomp_CondMovPrecomp(ref TSBGroupElement25519_Precomp t, int uPos, int b)
    {
        // Each precomputed entry spans 30 words, three field elements of 10 limbs each, so entry
        // uPos starts at uPos*30 and its parts sit at offsets 0, 10 and 20.
        uPos = uPos * 3 * 10;
        FE25519_CondMovPrecomp(ref t.YplusX, (int) uPos, (int) b);
        FE25519_CondMovPrecomp(ref t.YminusX, (int) uPos + 10, (int) b);
        FE25519_CondMovPrecomp(ref t.xy2d, (int) uPos + 20, (int) b);
    }
    
    /// <summary>
    /// Expands the 256 bits of a into r, then folds later set bits into each nonzero digit to give
    /// sparse digits from -15 to 15; r needs at least 256 slots and a at least 32 bytes.
    /// </summary>
    private static void ScalarToSignedDigits(ref sbyte[] r, byte[] a)
    {
        int i;
        int c = 255;

        for (i = 0; i <= c; i++)
        {
            r[i] = (sbyte)((a[i >> 3] >> (i & 7)) & 1);
        }

        c = 255;

        for (i = 0; i <= c; i++)
        {
            /* each time we meet '1', go through next six bits to make a new sparse */
            if (r[i] != 0)
            {
                int j = 1;

                while (j <= 6 && i + j < 256)
                {
                    if (r[i + j] > 0)
                    {
                        // Bits 0 and 1 both set give r[0] = 1+2 = 3 and clear r[1].
                        if (r[i] + (r[i + j] << j) <= 15)
                        {
                            r[i] += (sbyte)(r[i + j] << j);
                            r[i + j] = 0;
                        }
                        else if ((int)(r[i] - (r[i + j] << j)) >= -15)
                        {
                            // r[0] = 1 with r[4] = 1 gives 1+16 = 17, too large, so r[0] becomes
                            // 1-16 = -15 and 16 is carried upward by the loop below.
                            r[i] -= (sbyte)(r[i + j] << j);
                            int k = 255;

                            for (int m = i + j; m <= k; m++)
                            {
                                // Carry propagation: set bits become 0 until the first 0 bit,
                                // which becomes 1.
                                if (r[m] == 0)
                                {
                                    r[m] = 1;
                                    break;
                                }
                                else
                                {
                                    r[m] = 0;
                                }
                            }
                        }
                        else
                        {
                            /* cannot convert into SD */
                            break;
                        }
                    }
                    j++;
                }

            }
        }
    }

    /// <summary>
    /// Writes the low 56 bits of Limb into s[Pos] to s[Pos+6], least significant byte first.
    /// </summary>
    private static void StoreLimb56(ulong Limb, int Pos, byte[] s)
    {
        int c = 6;

        for (int i = 0; i <= c; i++)
        {
            s[Pos + i] = (byte)Limb;
            Limb >>= 8;
        }
    }
}

[System.Runtime.InteropServices.ComVisibleAttribute(true)]public class Unit : __Global
{
}
} // namespace SBEdMath
