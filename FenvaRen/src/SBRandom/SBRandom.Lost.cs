// Lost function of SBRandom, written anew: a random big integer of the given number of bytes.
namespace SBRandom
{
    public partial class __Global
    {
        public static void SBRndGenerateLInt(SBMath.TLInt A, int Bytes)
        {
            byte[] Buffer = new byte[Bytes];
            SBRndGenerate(Buffer, 0, Bytes);
            SBUtils.__Global.PointerToLInt(ref A, Buffer, 0, Bytes);
        }
    }
}
