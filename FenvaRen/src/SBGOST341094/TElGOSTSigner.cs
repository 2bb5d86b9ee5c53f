/*
 * Generates discrete-log domain parameters P, Q and A, derives a key pair, and signs and verifies
 * 32-byte digests with 64-byte signatures. Instance methods work on the fields fP, fQ and fA and
 * on the key fields fSecretKey and fPublicKey, which this class does not declare. Each one passes
 * those values to a static overload that takes them as explicit arguments. The static methods
 * create their working big integers and destroy them in finally blocks. Parameters must be set
 * first, by Assign*, the property setters or Generate_PQA, before Generate_Keys, Sign or Verify
 * run; Generate_All does both steps in that order.
 */
namespace SBGOST341094
{

#region Class TElGOSTSigner

/// <summary>
/// Owns its three parameter integers: the constructor creates them and Destroy releases them, so
/// the instance should not be used after Destroy.
/// </summary>
[System.Runtime.InteropServices.ComVisible(true)]
public class TElGOSTSigner : TElGOSTSignerBase
{
    /// <summary>
    /// P is the modulus for every exponentiation of A and the keys, and Q is the modulus for the
    /// signature values and exponents.
    /// </summary>
    protected internal SBMath.TLInt fP ;
    protected internal SBMath.TLInt fQ ;
    protected internal SBMath.TLInt fA ;
    
    /// <summary>
    /// SetP, SetQ and SetA pass the incoming value to LCopy with the field that the constructor
    /// created, rather than assigning the field directly.
    /// </summary>
    protected internal void SetP(SBMath.TLInt V)
    {
        SBMath.__Global.LCopy(ref fP, V);
    }

    protected internal void SetQ(SBMath.TLInt V)
    {
        SBMath.__Global.LCopy(ref fQ, V);
    }

    protected internal void SetA(SBMath.TLInt V)
    {
        SBMath.__Global.LCopy(ref fA, V);
    }
    
    public TElGOSTSigner(): base()
    {
        SBMath.__Global.LCreate(out fP) ;
        SBMath.__Global.LCreate(out fQ) ;
        SBMath.__Global.LCreate(out fA) ;
    }

    /// <summary>
    /// Releases the three parameter integers before the base-class cleanup runs.
    /// </summary>
    public override void Destroy()
    {
        SBMath.__Global.LDestroy(ref fP) ;
        SBMath.__Global.LDestroy(ref fQ) ;
        SBMath.__Global.LDestroy(ref fA) ;
        base.Destroy();
    }

    // Assigns P parameter from hex string HexStr in big-endian format
    public void AssignP(string HexStr)
    {
        SBMath.__Global.LInit(ref fP, HexStr) ;
    }

    // Assigns Q parameter from hex string HexStr in big-endian format
    public void AssignQ(string HexStr)
    {
        SBMath.__Global.LInit(ref fQ, HexStr) ;
    }

    // Assigns A parameter from hex string HexStr in big-endian format
    public void AssignA(string HexStr)
    {
        SBMath.__Global.LInit(ref fA, HexStr) ;
    }
    
    /// <summary>
    /// Rebuilds P and Q from x0 and c, first with TypeProc 0 and, if either differs from the given
    /// values, again with TypeProc 1. Returns true only when the rebuilt P and Q both match. A is
    /// never compared, and a Bits value other than 512 or 1024 gives false.
    /// </summary>
    public static bool Check_Params(  int Bits, 
        SBMath.TLInt P, 
        SBMath.TLInt Q, 
        SBMath.TLInt A, 
        ulong x0, 
        ulong c
        )
    {
        bool ret = false ;
        SBMath.TLInt PP ;
        SBMath.__Global.LCreate(out PP);
        SBMath.TLInt QQ ;
        SBMath.__Global.LCreate(out QQ);
        SBMath.TLInt AA ;
        SBMath.__Global.LCreate(out AA);
        try
        {
            if (Generate_PQA(Bits, 0, ref x0, ref c, ref PP, ref QQ, ref AA))
            {
                if (!SBMath.__Global.LEqual(PP, P) || !SBMath.__Global.LEqual(QQ, Q))
                {
                    Generate_PQA(Bits, 1, ref x0, ref c, ref PP, ref QQ, ref AA);
                }
                ret = SBMath.__Global.LEqual(PP, P) && SBMath.__Global.LEqual(QQ, Q);
            }
        }
        finally
        {
            SBMath.__Global.LDestroy(ref PP);
            SBMath.__Global.LDestroy(ref QQ);
            SBMath.__Global.LDestroy(ref AA);
        }
        return ret;
    }
    
    public bool Generate_PQA(int Bits, int TypeProc, ref ulong x0, ref ulong c)
    {
        return Generate_PQA(Bits, TypeProc, ref x0, ref c, ref fP, ref fQ, ref fA);
    }

    /// <summary>
    /// Picks _L from Bits: 512 gives 16 and 1024 gives 32. Any other size returns false and leaves
    /// P, Q and A untouched.
    /// </summary>
    public static bool Generate_PQA(int Bits, int TypeProc, ref ulong x0, ref ulong c, ref SBMath.TLInt P, ref SBMath.TLInt Q, ref SBMath.TLInt A)
    {
        bool ret = false ;
        // A TypeProc outside 0..1 is treated as 1; for example, 5 selects Procedure_B.
        if (TypeProc < 0 || TypeProc > 1)
            TypeProc = 1 ;
        int _L ;
        if (Bits == 512)
            _L = 16 ;
        else if (Bits == 1024)
            _L = 32 ;
        else 
            return ret ;
        // Only Procedure_A receives Bits; Procedure_B gets just _L. Both can update x0 and c
        // through ref.
        if (TypeProc == 0)
            __Global.Procedure_A(_L, Bits, ref x0, ref c, ref P, ref Q) ;
        else
            __Global.Procedure_B(_L, ref x0, ref c, ref P, ref Q) ;
        // A is derived from the P and Q just produced, so it always matches the current pair.
        __Global.Procedure_C(P, Q, ref A) ;
        return true ;
    }

    public bool Generate_All(int Bits, int TypeProc, ref ulong x0, ref ulong c)
    {
        bool ret ;
        ret = Generate_PQA(Bits, TypeProc, ref x0, ref c) ;
        // Keys are generated only when parameter generation succeeded, so an unsupported Bits
        // leaves both the parameters and the keys unchanged.
        if (ret)
            Generate_Keys() ;
        return ret;
    }
    
    // Generates the keypair for the specified P, Q, A parameters and assigns generated public and secret keys to appropriate properties.
    public override void Generate_Keys()
    {
        Generate_Keys(fP, fQ, fA, ref fSecretKey, ref fPublicKey) ;
    }
    
    // Generates the keypair for the specified P, Q, A parameters and returns generated keys in SecretKey and PublicKey.
    public static void Generate_Keys(SBMath.TLInt P, SBMath.TLInt Q, SBMath.TLInt A, ref SBMath.TLInt SecretKey, ref SBMath.TLInt PublicKey)
    {
        SBUtils.__Global.IntCheckA() ;
        // Redraws the secret key until 0 < SecretKey < Q; a zero draw or a value not below Q is
        // discarded.
        do
        {
            SBMath.__Global.LGenerate(ref SecretKey, 8) ;
        }
        while (!(!SBMath.__Global.LNull(SecretKey) && SBMath.__Global.LGreater(Q, SecretKey))) ;
        // The public key is A raised to the secret key, modulo P.
        __Global.LModPower(A, SecretKey, P, ref PublicKey) ;
    }
    
    // Signs the digest using the parameters and secret key stored in the corresponding properties.
    public override byte[] Sign(byte[] Digest)
    {
        return Sign(Digest, fP, fQ, fA, fSecretKey) ;
    }
    
    // Signs the digest using the specified parameters of GOST Signature and the specified secret key.
    public static byte[] Sign(byte[] Digest, string P, string Q, string A, string Key)
    {
        byte[] ret ;
        SBUtils.__Global.IntCheckA() ;
        SBMath.TLInt LP ;
        SBMath.__Global.LCreate(out LP);
        SBMath.TLInt LQ ;
        SBMath.__Global.LCreate(out LQ);
        SBMath.TLInt LA ;
        SBMath.__Global.LCreate(out LA);
        SBMath.TLInt LKey ;
        SBMath.__Global.LCreate(out LKey);
        try
        {
            // Each string is parsed with LInit, as in AssignP. The finally block destroys the
            // temporaries even if parsing or signing throws.
            SBMath.__Global.LInit(ref LP, P) ;   
            SBMath.__Global.LInit(ref LQ, Q) ;   
            SBMath.__Global.LInit(ref LA, A) ;   
            SBMath.__Global.LInit(ref LKey, Key) ;   
 
            ret = Sign(Digest, LP, LQ, LA, LKey);
        }
        finally
        {
            SBMath.__Global.LDestroy(ref LP) ;
            SBMath.__Global.LDestroy(ref LQ) ;
            SBMath.__Global.LDestroy(ref LA) ;
            SBMath.__Global.LDestroy(ref LKey) ;
        }
        return ret;
    }
    
    // Overloaded function.
    // Signs the digest using the specified GOST parameters and secret key.
    public static byte[] Sign(byte[] Digest, SBMath.TLInt P, SBMath.TLInt Q, SBMath.TLInt A, SBMath.TLInt Key)
    {
        byte[] ret = null ;
        SBUtils.__Global.IntCheckA() ;
        SBMath.TLInt tmp ;
        SBMath.__Global.LCreate(out tmp);
        SBMath.TLInt k ;
        SBMath.__Global.LCreate(out k);
        SBMath.TLInt kd ;
        SBMath.__Global.LCreate(out kd);
        SBMath.TLInt r ;
        SBMath.__Global.LCreate(out r);
        SBMath.TLInt rm ;
        SBMath.__Global.LCreate(out rm);
        SBMath.TLInt r_post ;
        SBMath.__Global.LCreate(out r_post);
        try
        {
            // The whole digest becomes the integer e held in tmp. A null digest is read as length
            // 0.
            __Global.BA_to_PLInt(Digest, 0, ((Digest!=null)?(Digest.Length) : (0)), ref tmp) ;
            // kd is used here only to test e mod Q. If that is zero, e becomes 1; otherwise e
            // stays unreduced, which is harmless because the final value is reduced mod Q.
            SBMath.__Global.LModEx(tmp, Q, ref kd) ;   
            if (SBMath.__Global.LNull(kd))
                SBMath.__Global.LInit(ref tmp, "1") ;   
            for (;;)
            {
                // k is drawn at the size of Q and redrawn unless 0 < k < Q.
                SBMath.__Global.LGenerate(ref k, Q.Length) ;
                if (SBMath.__Global.LNull(k) || !SBMath.__Global.LGreater(Q, k))
                    continue ;
                // rm = (A^k mod P) mod Q; a zero rm restarts the loop with a fresh k.
                __Global.LModPower(A, k, P, ref kd) ;
                SBMath.__Global.LModEx(kd, Q, ref rm) ;   
                if (SBMath.__Global.LNull(rm))
                    continue ;
                // k is reused to hold Key*rm + k*e, which is safe because each pass draws a new k.
                // r_post is that sum mod Q, and a zero r_post also restarts the loop.
                SBMath.__Global.LMult(Key, rm, ref kd) ;   
                SBMath.__Global.LMult(k, tmp, ref r) ;   
                SBMath.__Global.LAdd(kd, r, ref k) ;   
                SBMath.__Global.LModEx(k, Q, ref r_post) ;   
                if (!SBMath.__Global.LNull(r_post))
                    break ;
            }
            // Signature layout: r_post in bytes 0..31 and rm in bytes 32..63. Verify reads the
            // halves back in this order under the names r and s.
            __Global.SetLength_BA(ref ret, 64) ;
            __Global.PLInt_to_BA(r_post, ret, 0, 32) ;
            __Global.PLInt_to_BA(rm, ret, 32, 32) ;
        }
        finally
        {
            SBMath.__Global.LDestroy(ref tmp) ;
            SBMath.__Global.LDestroy(ref k) ;
            SBMath.__Global.LDestroy(ref kd) ;
            SBMath.__Global.LDestroy(ref r) ;
            SBMath.__Global.LDestroy(ref rm) ;
            SBMath.__Global.LDestroy(ref r_post) ;
            
        }
        return ret;
    }
    
    // Verifies the digest and the signature.
    // The SBMath.TLInt versions of P, Q, A and PublicKey parameters must be initialized by the appropriate values.
    public override bool Verify(byte[] Digest, byte[] Sign)
    {
        return Verify(Digest, Sign, fP, fQ, fA, fPublicKey) ;
    }
    
    // Verifies the specified digest using the specified GOST parameters, signature bytes and the public key.
    public static bool Verify(byte[] Digest, byte[] Sign, SBMath.TLInt P, SBMath.TLInt Q, SBMath.TLInt A, SBMath.TLInt Key)
    {
        bool ret = false ;
        // Only 32-byte digests and 64-byte signatures are checked. Anything else, null included,
        // returns false before any integer is allocated.
        if ((Digest!=null?Digest.Length:0) != 32 || (Sign!=null?Sign.Length:0) != 64)
            return ret ;
        SBUtils.__Global.IntCheckA() ;
        SBMath.TLInt r ;
        SBMath.__Global.LCreate(out r);
        SBMath.TLInt s ;
        SBMath.__Global.LCreate(out s);
        SBMath.TLInt e ;
        SBMath.__Global.LCreate(out e);
        SBMath.TLInt v ;
        SBMath.__Global.LCreate(out v);
        SBMath.TLInt z1 ;
        SBMath.__Global.LCreate(out z1);
        SBMath.TLInt z2 ;
        SBMath.__Global.LCreate(out z2);
        SBMath.TLInt I0 ;
        SBMath.__Global.LCreate(out I0);
        SBMath.TLInt tmp ;
        SBMath.__Global.LCreate(out tmp);
        SBMath.TLInt r_p ;
        SBMath.__Global.LCreate(out r_p);
        try
        {
            __Global.BA_to_PLInt(Digest, 0, ((Digest!=null)?(Digest.Length) : (0)), ref e) ;
            // Here r takes the first half (r_post from Sign) and s takes the second half (rm from
            // Sign).
            __Global.BA_to_PLInt(Sign, 0, 32, ref r) ;
            __Global.BA_to_PLInt(Sign, 32, 32, ref s) ;
            SBMath.__Global.LZero(ref tmp) ;
            // Rejects either half if it is zero or greater than Q.
            if (!SBMath.__Global.LGreater(s, tmp) || SBMath.__Global.LGreater(s, Q)
                    || !SBMath.__Global.LGreater(r, tmp) || SBMath.__Global.LGreater(r, Q))
            {
                return ret;
            }

            // Applies the same zero-residue rule as Sign, so a digest that is a multiple of Q
            // verifies as e = 1.
            SBMath.__Global.LModEx(e, Q, ref z1) ;   
            if (SBMath.__Global.LNull(z1))
                SBMath.__Global.LInit(ref e, "1") ;   
            // v = e^(Q-2) mod Q, which is the inverse of e when Q is prime. For example, with Q =
            // 7 and e = 3, 3^5 mod 7 = 5 and 3*5 mod 7 = 1.
            SBMath.__Global.LSub(Q, 2u, ref z1) ;   
            __Global.LModPower(e, z1, Q, ref v) ;    
            // I0 = (Q - s)*v mod Q, the value -rm/e, and z2 = r*v mod Q, the value r_post/e.
            SBMath.__Global.LSub(Q, s, ref z1) ;   
            SBMath.__Global.LMult(z1, v, ref z2) ;   
            SBMath.__Global.LModEx(z2, Q, ref I0) ;   
            SBMath.__Global.LMult(r, v, ref z1) ;   
            SBMath.__Global.LModEx(z1, Q, ref z2) ;   
            // For a genuine signature, and when A^Q mod P is 1, A^z2 * Key^I0 mod P equals A^k mod
            // P, because r_post - SecretKey*rm = k*e mod Q and Key = A^SecretKey mod P. Reducing
            // it mod Q then gives back rm.
            __Global.LModPower(A, z2, P, ref z1) ;   
            __Global.LModPower(Key, I0, P, ref v) ;    
            SBMath.__Global.LMult(v, z1, ref e) ;   
            SBMath.__Global.LModEx(e, P, ref z1) ;   
            SBMath.__Global.LModEx(z1, Q, ref r_p) ;   
            // The result is compared with s, which holds rm from the second half of the signature.
            if (SBMath.__Global.LEqual(r_p, s))
                ret = true ;
        }
        finally
        {
            SBMath.__Global.LDestroy(ref r) ;
            SBMath.__Global.LDestroy(ref s) ;
            SBMath.__Global.LDestroy(ref e) ;
            SBMath.__Global.LDestroy(ref v) ;
            SBMath.__Global.LDestroy(ref z1) ;
            SBMath.__Global.LDestroy(ref z2) ;
            SBMath.__Global.LDestroy(ref I0) ;
            SBMath.__Global.LDestroy(ref tmp) ;
            SBMath.__Global.LDestroy(ref r_p) ;
        }

        return ret;
    }

    // Specifies the modulus parameter of GOST Signature algorithm.
    public SBMath.TLInt P
    {
        // The getter returns fP itself; the setter goes through SetP. The Q and A properties
        // follow the same pattern.
        get
        {
            return fP;
        }
        set
        {
            SetP(value);
        }
    }

    // Specifies the prime order parameter of GOST Signature algorithm.
    public SBMath.TLInt Q
    {
        get
        {
            return fQ;
        }
        set
        {
            SetQ(value);
        }
    }

    // Specifies the base parameter of GOST Signature algorithm.
    public SBMath.TLInt A
    {
        get
        {
            return fA;
        }
        set
        {
            SetA(value);
        }
    }


    
}

#endregion

}
