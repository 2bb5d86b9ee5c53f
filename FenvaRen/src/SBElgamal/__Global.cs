/*
 * Implements Elgamal key generation, encryption, decryption, signing and verification over the
 * TLInt big-integer type, plus ASN.1 encoding and decoding of keys and signature pairs. The math
 * methods allocate their temporaries with LCreate, check operands against P, and release the
 * temporaries with LDestroy in a finally block. The encoders build trees of TElASN1 tags and
 * serialize them with SaveToBuffer. The decoders use a capacity protocol: when a caller's size is
 * too small, the needed size is written back and false is returned, so the caller enlarges its
 * arrays and calls again. External generation goes through IntExternalGenerate, which throws here.
 */
using System;
using System.Runtime.InteropServices;
using SBASN1Tree;
using SBMath;
using SBStrUtils;
using SBUtils;
using static SBUtils.__Global;
using static SBMath.__Global;
using static SBASN1Tree.__Global;

namespace SBElgamal
{
	
	[ComVisible(true)]
	public class __Global
	{
		
        /// <summary>
        /// Object identifier written into every encoded public and private key. The decoders reject
        /// a key whose algorithm identifier differs from the StrToOID bytes of this string.
        /// </summary>
        internal const string SB_ELGAMAL_OID = "1.3.14.7.2.1.1";
        /// <summary>
        /// Fills P, G, X and Y from byte arrays produced by IntExternalGenerate.
        /// IntExternalGenerate throws on every call, so control goes to the catch. There
        /// DefaultExceptionHandler decides whether the exception is rethrown or the method returns
        /// false. ProgressFunc and Data are not used.
        /// </summary>
        public static bool ExternalGenerate(int Bits, TLInt P, TLInt G, TLInt X, TLInt Y, TSBMathProgressFunc ProgressFunc = null, object Data = null)
        {
            System.Byte[] _lP;
            System.Byte[] _lG;
            System.Byte[] _lX;
            System.Byte[] _lY;
            bool Result;
            IntCheckA();
            _lP = null;
            _lG = null;
            _lX = null;
            _lY = null;
            try
            {
                IntExternalGenerate(Bits, ref _lP, ref _lG, ref _lX, ref _lY);
                try
                {
                    PointerToLInt(ref P, _lP);
                    PointerToLInt(ref G, _lG);
                    PointerToLInt(ref X, _lX);
                    PointerToLInt(ref Y, _lY);
                }
                finally
                {
                    // Runs whether or not a conversion fails, so the temporary arrays are released
                    // before any exception leaves the inner block.
                    ReleaseArrays(ref _lP, ref _lG, ref _lX, ref _lY);
                }
                Result = true;
            }
            catch (System.Exception E)
            {
                // A true result from DefaultExceptionHandler rethrows the original exception; a
                // false result turns the failure into a false return.
                if (DefaultExceptionHandler(E))
                    throw;
                Result = false;
            }
            return Result;
        }
		
        /// <summary>
        /// Generates an Elgamal key: P a random prime of Bits bits (rounded down to whole 32-bit
        /// digits), G a random base in 2..P-1, the secret X in 2..P-2 and the public Y = G^X mod P.
        /// A progress callback that returns false cancels the generation, which then returns false.
        /// </summary>
        public static bool Generate(int Bits, TLInt P, TLInt G, TLInt X, TLInt Y, TSBMathProgressFunc ProgressFunc = null, object Data = null)
        {
            TLInt One;
            TLInt PM1;
            TLInt Temp;
            bool Result;
            IntCheckA();
            LCreate(out One);
            LCreate(out PM1);
            LCreate(out Temp);
            try
            {
                // Bits >> 5 counts 32-bit digits: 1024 gives 32 digits, while 1000 gives 31
                // digits, which is 992 bits.
                LGenPrime(P, Bits >> 5, false, ProgressFunc, Data, true);
                // PM1 is computed once and used as the modulus for the secret exponent in the
                // second loop.
                LSub(P, One, ref PM1);
                // G is drawn as wide as P, reduced mod P, and redrawn while it is 0 or 1.
                do
                {
                    // Temp has as many digits as P, so after the reduction mod P any residue can
                    // come out.
                    LGenerate(ref Temp, P.Length);
                    LModEx(Temp, P, ref G);
                } while (!LGreater(G, One));
                // X is reduced mod P-1 and redrawn while it is 0 or 1.
                do
                {
                    LGenerate(ref Temp, P.Length);
                    LModEx(Temp, PM1, ref X);
                } while (!LGreater(X, One));
                // Only LGenPrime and this call receive ProgressFunc. An EElMathException from any
                // step is caught below and becomes a false result; other exception types reach the
                // caller.
                LMModPower(G, X, P, ref Y, ProgressFunc, Data, true);
                Result = true;
            }
            catch (EElMathException)
            {
                Result = false;
            }
            finally
            {
                // The temporaries are destroyed on every path, including the false return. P, G, X
                // and Y belong to the caller and keep whatever was computed.
                LDestroy(ref One);
                LDestroy(ref PM1);
                LDestroy(ref Temp);
            }
            return Result;
        }

        /// <summary>
        /// Encrypts Src into the pair A = G^K mod P, B = Y^K * Src mod P, with a fresh K coprime to
        /// P-1. Src, G or Y greater than P returns false before anything is computed.
        /// </summary>
        public static bool Encrypt(TLInt Src, TLInt P, TLInt G, TLInt Y, TLInt A, TLInt B)
        {
            TLInt RandK;
            TLInt One;
            TLInt PM1;
            TLInt DestMod;
            TLInt Mult;
            bool Result;
            IntCheckA();
            // Operands are only bounded from above by P. Nothing is allocated or computed when
            // this check fails, and A and B are left untouched.
            if (LGreater(Src, P) || LGreater(G, P) || LGreater(Y, P))
            {
                Result = false;
                return Result;
            }
            LCreate(out RandK);
            LCreate(out One);
            LCreate(out PM1);
            LCreate(out DestMod);
            LCreate(out Mult);
            try
            {
                LSub(P, One, ref PM1);
                bool Coprime;
                do
                {
                    // K is drawn with P's digit count and halved by LShr until it is not above
                    // P-1. This keeps it in range without a modular reduction.
                    LGenerate(ref RandK, P.Length);
                    while (LGreater(RandK, PM1))
                    {
                        LShr(ref RandK);
                    }
                    // LGCD writes the gcd into DestMod. K is accepted only when it exceeds One and
                    // the gcd is the single digit 1; otherwise a new K is drawn.
                    LGCD(RandK, PM1, ref DestMod, ref Mult);
                    Coprime = LGreater(RandK, One) && DestMod.Length == 1 && DestMod.Digits[0] == 1;
                } while (!Coprime);
                // A = G^K mod P; B = (Y^K mod P) * Src mod P.
                LMModPower(G, RandK, P, ref A, null, null, false);
                // DestMod and Mult are reused as scratch. DestMod now holds Y^K mod P, and Mult
                // holds the unreduced product, whose remainder mod P becomes B.
                LMModPower(Y, RandK, P, ref DestMod, null, null, false);
                LMult(DestMod, Src, ref Mult);
                LModEx(Mult, P, ref B);
                Result = true;
            }
            finally
            {
                // The finally releases all five temporaries even if a math routine throws. Unlike
                // Generate, this method catches no exceptions, so they reach the caller.
                LDestroy(ref RandK);
                LDestroy(ref One);
                LDestroy(ref PM1);
                LDestroy(ref DestMod);
                LDestroy(ref Mult);
            }
            return Result;
        }

        public static bool ExternalGenerationSupported()
        {
            bool Result;
            Result = false;
            return Result;
        }
		
        /// <summary>
        /// Recovers the message as B * M^X mod P, where M is the second result of LGCD(A, P). When
        /// M is the inverse of A mod P, this equals B divided by A^X. G is compared against P but
        /// takes no part in the computation.
        /// </summary>
        public static bool Decrypt(TLInt P, TLInt G, TLInt X, TLInt A, TLInt B, TLInt Dest)
        {
            TLInt DestMod;
            TLInt Mult;
            bool Result;
            IntCheckA();
            // All four inputs are compared against P before any temporaries exist, so a rejected
            // call leaves Dest untouched.
            if (LGreater(G, P) || LGreater(X, P) || LGreater(A, P) || LGreater(B, P))
            {
                Result = false;
                return Result;
            }
            LCreate(out DestMod);
            LCreate(out Mult);
            try
            {
                LGCD(A, P, ref DestMod, ref Mult);
                // Mult becomes the base and DestMod receives Mult^X mod P. Mult is then free to
                // hold the product with B below.
                LMModPower(Mult, X, P, ref DestMod, null, null, false);
                LMult(B, DestMod, ref Mult);
                LModEx(Mult, P, ref Dest);
                Result = true;
            }
            finally
            {
                LDestroy(ref DestMod);
                LDestroy(ref Mult);
            }
            return Result;
        }
		
        /// <summary>
        /// Produces the pair A = G^K mod P and B = (Src - X*A) * M mod PM1. Here K is an odd random
        /// value and M is the second LGCD output for K and PM1. Verify checks pairs of this shape.
        /// </summary>
        public static bool Sign(TLInt Src, TLInt P, TLInt G, TLInt X, TLInt A, TLInt B)
        {
            TLInt RandK;
            TLInt DestMod;
            TLInt Mult;
            TLInt PM1;
            TLInt Temp;
            TLInt Gama;
            bool Result;
            IntCheckA();
            if (LGreater(Src, P) || LGreater(G, P) || LGreater(X, P))
            {
                Result = false;
                return Result;
            }
            LCreate(out RandK);
            LCreate(out DestMod);
            LCreate(out Mult);
            LCreate(out PM1);
            LCreate(out Temp);
            LCreate(out Gama);
            try
            {
                LSub(P, Gama, ref PM1);
                bool __S_1;
                do
                {
                    // K is shrunk by LShr until it is not above P, and its lowest bit is then set
                    // so it is odd. It is kept only when LGCD reports a gcd of exactly 1 with PM1;
                    // Mult keeps the LGCD multiplier of the accepted K.
                    LGenerate(ref RandK, P.Length);
                    while (LGreater(RandK, P))
                    {
                        LShr(ref RandK);
                    }
                    RandK.Digits[0] = RandK.Digits[0] | 1;
                    LGCD(RandK, PM1, ref DestMod, ref Mult);
                    __S_1 = DestMod.Length == 1 && DestMod.Digits[0] == 1;
                } while (!__S_1);
                LMModPower(G, RandK, P, ref A, null, null, false);
                // Temp becomes X*A mod PM1, the amount subtracted from Src.
                LMult(A, X, ref DestMod);
                LModEx(DestMod, PM1, ref Temp);
                // Adding PM1 when Src is not above Temp keeps the subtraction non-negative. With
                // PM1 = 10, Temp = 7 and Src = 3, the code takes 13 - 7 = 6, which equals 3 - 7
                // mod 10.
                if (!LGreater(Src, Temp))
                {
                    LAdd(Src, PM1, ref DestMod);
                }
                else
                {
                    LCopy(ref DestMod, Src);
                }
                LSub(DestMod, Temp, ref B);
                // Multiplying the difference by the LGCD multiplier of K and reducing mod PM1
                // gives B. Continuing the example with a multiplier of 3, 6 * 3 = 18 gives B = 8.
                LMult(B, Mult, ref DestMod);
                LModEx(DestMod, PM1, ref B);
                Result = true;
            }
            finally
            {
                LDestroy(ref RandK);
                LDestroy(ref DestMod);
                LDestroy(ref Mult);
                LDestroy(ref PM1);
                LDestroy(ref Temp);
                LDestroy(ref Gama);
            }
            return Result;
        }
		
        /// <summary>
        /// Accepts the pair when G^Src mod P equals Y^A * A^B mod P. Before any power is computed,
        /// it requires Src, G and Y not above P, and 0 &lt; A &lt; P. It then requires B below P-1.
        /// </summary>
        public static bool Verify(TLInt Src, TLInt P, TLInt G, TLInt Y, TLInt A, TLInt B)
        {
            TLInt T1;
            TLInt T2;
            TLInt T3;
            bool Result;
            IntCheckA();
            // A is rejected when it is a single zero digit. A and B must be strictly below P,
            // whereas Src, G and Y may equal it.
            if (LGreater(Src, P) || LGreater(G, P) || LGreater(Y, P) || !LGreater(P, A) || !LGreater(P, B) || (A.Length == 1 && A.Digits[0] == 0))
            {
                Result = false;
                return Result;
            }
            LCreate(out T1);
            LCreate(out T2);
            LCreate(out T3);
            try
            {
                // T1 is set to 1 so that T3 = P - 1 can bound B. An out-of-range B returns false
                // from inside the try, and the finally still destroys the temporaries.
                T1.Digits[0] = 1;
                LSub(P, T1, ref T3);
                if (!LGreater(T3, B))
                {
                    Result = false;
                    return Result;
                }
                // T1 = Y^A mod P and T2 = A^B mod P. Their product reduced mod P is the right-hand
                // side, and it is left in T1.
                LMModPower(Y, A, P, ref T1, null, null, false);
                LMModPower(A, B, P, ref T2, null, null, false);
                LMult(T1, T2, ref T3);
                LModEx(T3, P, ref T1);
                // T2 is reused for G^Src mod P and compared with T1 by LEqual to give the result.
                LMModPower(G, Src, P, ref T2, null, null, false);
                Result = LEqual(T2, T1);
            }
            finally
            {
                LDestroy(ref T1);
                LDestroy(ref T2);
                LDestroy(ref T3);
            }
            return Result;
        }
		
        /// <summary>
        /// Wraps the two signature halves as a SEQUENCE (tag 48) of two INTEGERs (tag 2). BlobSize
        /// is the capacity of Blob on entry. When it is below the length of R plus S plus 16,
        /// BlobSize receives that estimate and false is returned, so the caller can enlarge Blob
        /// and call again. For example, 64-byte R and S need 144.
        /// </summary>
        public static bool EncodeResult(System.Byte[] R, System.Byte[] S, ref System.Byte[] Blob, ref int BlobSize)
        {
            System.Byte[] _lR;
            System.Byte[] _lS;
            int NeedSize;
            TElASN1SimpleTag Field;
            TElASN1ConstrainedTag Result;
            bool __Self_1_Result;
            _lR = null;
            _lS = null;
            NeedSize = (S == null ? 0 : S.Length) + (R == null ? 0 : R.Length) + 16;
            if (BlobSize < NeedSize)
            {
                BlobSize = NeedSize;
                return false;
            }
            // A leading byte of 128 or more would make the INTEGER read as negative, so a zero
            // byte is prepended. A 64-byte R starting with 200 becomes 65 bytes.
            if (R[0] >= 128)
            {
                SetLength(ref _lR, R.Length + 1);
                SBMove(R, 0, _lR, 1, R.Length);
                _lR[0] = 0;
            }
            else
            {
                SetLength(ref _lR, R.Length);
                SBMove(R, 0, _lR, 0, R.Length);
            }
            // S gets the same sign-byte treatment as R.
            if (S[0] >= 128)
            {
                SetLength(ref _lS, S.Length + 1);
                SBMove(S, 0, _lS, 1, S.Length);
                _lS[0] = 0;
            }
            else
            {
                SetLength(ref _lS, S.Length);
                SBMove(S, 0, _lS, 0, S.Length);
            }
            Result = TElASN1ConstrainedTag.CreateInstance();
            try
            {
                Result.TagId = 48;
                Field = TElASN1CustomTag.AsSimpleTag(Result.GetField(Result.AddField(false)));
                Field.TagId = 2;
                Field.Content = _lR;
                Field = TElASN1CustomTag.AsSimpleTag(Result.GetField(Result.AddField(false)));
                Field.TagId = 2;
                Field.Content = _lS;
                // The outcome of SaveToBuffer, which receives Blob and BlobSize by reference,
                // becomes the return value.
                __Self_1_Result = Result.SaveToBuffer(ref Blob, ref BlobSize);
            }
            finally
            {
                // The tag tree is freed after serialization, whether or not SaveToBuffer succeeds.
                object __Self_1 = Result;
                FreeAndNil(ref __Self_1);
                Result = (TElASN1ConstrainedTag)__Self_1;
            }
            ReleaseArray(ref _lR);
            ReleaseArray(ref _lS);
            return __Self_1_Result;
        }
		
        /// <summary>
        /// Parses a blob made by EncodeResult and copies the two INTEGER contents, including any
        /// zero sign byte, into R and S. RSize and SSize are capacities on entry and the copied
        /// lengths on success.
        /// </summary>
        public static bool DecodeResult(System.Byte[] Blob, ref System.Byte[] R, ref int RSize, ref System.Byte[] S, ref int SSize)
        {
            System.Byte[] SrcR;
            System.Byte[] SrcS;
            bool Result;
            SrcR = null;
            SrcS = null;
            Result = false;
            TElASN1ConstrainedTag Primitive = TElASN1ConstrainedTag.CreateInstance();
            try
            {
                // The loaded root is a container whose single field must be the SEQUENCE. A parse
                // failure or any other shape returns false.
                if (!Primitive.LoadFromBuffer(Blob) || !Primitive.IsConstrained || Primitive.Count != 1)
                {
                    return Result;
                }
                TElASN1ConstrainedTag Primitive__1 = TElASN1CustomTag.AsConstrainedTag(Primitive.GetField(0));
                if (Primitive__1.TagId != 48 || Primitive__1.Count != 2)
                {
                    return Result;
                }
                // Both fields must be primitive INTEGERs (tag 2). A constructed field or any other
                // tag is rejected.
                if (Primitive__1.GetField(0).IsConstrained || Primitive__1.GetField(1).IsConstrained || Primitive__1.GetField(0).TagId != 2 || Primitive__1.GetField(1).TagId != 2)
                {
                    return Result;
                }
                SrcR = TElASN1CustomTag.AsSimpleTag(Primitive__1.GetField(0)).Content;
                SrcS = TElASN1CustomTag.AsSimpleTag(Primitive__1.GetField(1)).Content;
                // When either array is too small, both sizes are set to the required lengths and
                // false is returned. A second call with arrays that large then succeeds.
                if (SrcR.Length > RSize || SrcS.Length > SSize)
                {
                    RSize = SrcR.Length;
                    SSize = SrcS.Length;
                    return Result;
                }
                SBMove(SrcR, 0, R, 0, SrcR.Length);
                RSize = SrcR.Length;
                SBMove(SrcS, 0, S, 0, SrcS.Length);
                SSize = SrcS.Length;
                Result = true;
            }
            finally
            {
                object __Self_1 = Primitive;
                FreeAndNil(ref __Self_1);
                Primitive = (TElASN1ConstrainedTag)__Self_1;
                // SrcR and SrcS are released here together with the tag tree, on every exit path.
                ReleaseArray(ref SrcR);
                ReleaseArray(ref SrcS);
            }
            return Result;
        }
		
        /// <summary>
        /// Serializes P, G and Y as SEQUENCE { SEQUENCE { OID, SEQUENCE { P, G } }, BIT STRING }.
        /// The BIT STRING holds a zero unused-bits byte followed by the complete encoded INTEGER
        /// for Y. Each value passes through FormatIntegerValue, so a set top bit gets a leading
        /// zero byte.
        /// </summary>
        public static bool EncodePublicKey(System.Byte[] P, System.Byte[] G, System.Byte[] Y, ref System.Byte[] OutBuffer, ref int OutSize)
        {
            System.Byte[] Lb;
            TElASN1ConstrainedTag R;
            TElASN1ConstrainedTag pb;
            TElASN1SimpleTag L;
            int pbSize;
            TElASN1SimpleTag __Cleanup_3_L;
            object __Cleanup_3_pb;
            TElASN1ConstrainedTag __Cleanup_2_pb;
            bool __Self_1_Result;
            Lb = null;
            R = TElASN1ConstrainedTag.CreateInstance();
            try
            {
                R.TagId = 48;
                // AddField(true) creates a constructed child. pb starts as the algorithm SEQUENCE
                // and is then reassigned to its nested parameter SEQUENCE, so P and G land in the
                // inner one.
                pb = TElASN1CustomTag.AsConstrainedTag(R.GetField(R.AddField(true)));
                pb.TagId = 48;
                L = TElASN1CustomTag.AsSimpleTag(pb.GetField(pb.AddField(false)));
                L.TagId = 6;
                L.Content = SBStrUtils.__Global.StrToOID(SB_ELGAMAL_OID);
                pb = TElASN1CustomTag.AsConstrainedTag(pb.GetField(pb.AddField(true)));
                pb.TagId = 48;
                L = TElASN1CustomTag.AsSimpleTag(pb.GetField(pb.AddField(false)));
                L.TagId = 2;
                L.Content = FormatIntegerValue(P);
                L = TElASN1CustomTag.AsSimpleTag(pb.GetField(pb.AddField(false)));
                L.TagId = 2;
                L.Content = FormatIntegerValue(G);
                // Y is encoded in a standalone tag outside the tree, because its full encoded
                // bytes become the payload of the BIT STRING.
                L = TElASN1SimpleTag.CreateInstance();
                try
                {
                    L.TagId = 2;
                    L.Content = FormatIntegerValue(Y);
                    // SaveToBuffer is first called with size 0 to learn the needed length, and Lb
                    // is sized to it. The second call writes the bytes, and the final SetLength
                    // trims Lb to the written size.
                    pbSize = 0;
                    L.SaveToBuffer(ref Lb, ref pbSize);
                    SetLength(ref Lb, pbSize);
                    L.SaveToBuffer(ref Lb, ref pbSize);
                    SetLength(ref Lb, pbSize);
                }
                finally
                {
                    __Cleanup_3_L = L;
                    __Cleanup_3_pb = __Cleanup_3_L;
                    FreeAndNil(ref __Cleanup_3_pb);
                    L = (TElASN1SimpleTag)__Cleanup_3_pb;
                }
                L = TElASN1CustomTag.AsSimpleTag(R.GetField(R.AddField(false)));
                L.TagId = 3;
                // The prefixed zero byte is the BIT STRING count of unused bits.
                L.Content = SBUtils.__Global.SBConcatArrays((byte)0, Lb);
                __Self_1_Result = R.SaveToBuffer(ref OutBuffer, ref OutSize);
            }
            finally
            {
                __Cleanup_2_pb = R;
                __Cleanup_3_pb = __Cleanup_2_pb;
                FreeAndNil(ref __Cleanup_3_pb);
                R = (TElASN1ConstrainedTag)__Cleanup_3_pb;
                ReleaseArray(ref Lb);
            }
            return __Self_1_Result;
        }
		
        /// <summary>
        /// Reverses EncodePublicKey. P and G are copied as raw INTEGER contents, while Y is
        /// unwrapped from the BIT STRING and read with ASN1ReadSimpleValue. Capacities are checked
        /// twice: first against the whole buffer length, then against the actual field lengths.
        /// </summary>
        public static bool DecodePublicKey(System.Byte[] Buffer, ref System.Byte[] P, ref int PSize, ref System.Byte[] G, ref int GSize, ref System.Byte[] Y, ref int YSize)
        {
            int O;
            bool Result;
            int C;
            O = 0;
            Result = false;
            C = Buffer == null ? 0 : Buffer.Length;
            // Each output must hold at least the whole input length, which bounds any field.
            // Otherwise all three sizes are set to that length and false is returned, so a
            // 300-byte buffer needs three 300-byte arrays on the first call.
            if (((PSize < C) || (GSize < C)) || (YSize < C))
            {
                PSize = C;
                GSize = C;
                YSize = C;
                return Result;
            }
            TElASN1ConstrainedTag R = new TElASN1ConstrainedTag();
            try
            {
                if (!R.LoadFromBuffer(Buffer))
                {
                    return Result;
                }
                // The root must hold one constructed SEQUENCE with exactly two fields: a
                // constructed algorithm SEQUENCE and a primitive BIT STRING (tag 3).
                if ((R.Count != 1) || !R.GetField(0).CheckType(48, true) || (TElASN1CustomTag.AsConstrainedTag(R.GetField(0)).Count != 2) || !TElASN1CustomTag.AsConstrainedTag(R.GetField(0)).GetField(0).CheckType(48, true) || !TElASN1CustomTag.AsConstrainedTag(R.GetField(0)).GetField(1).CheckType(3, false))
                {
                    return Result;
                }
                TElASN1ConstrainedTag SBUnused = TElASN1CustomTag.AsConstrainedTag(TElASN1CustomTag.AsConstrainedTag(R.GetField(0)).GetField(0));
                // The algorithm SEQUENCE must contain an OID (tag 6) followed by a constructed
                // parameter SEQUENCE.
                if ((SBUnused.Count != 2) || !SBUnused.GetField(0).CheckType(6, false) || !SBUnused.GetField(1).CheckType(48, true))
                {
                    return Result;
                }
                TElASN1SimpleTag Primitive = TElASN1CustomTag.AsSimpleTag(SBUnused.GetField(0));
                if (!SBUtils.__Global.CompareContent(Primitive.Content, SBStrUtils.__Global.StrToOID(SB_ELGAMAL_OID)))
                {
                    return Result;
                }
                SBUnused = TElASN1CustomTag.AsConstrainedTag(SBUnused.GetField(1));
                if ((SBUnused.Count != 2) || !SBUnused.GetField(0).CheckType(2, false) || !SBUnused.GetField(1).CheckType(2, false))
                {
                    return Result;
                }
                // Sizes are written back before the overflow flag is acted on. A false return here
                // therefore reports the exact P and G lengths and the raw BIT STRING length for Y.
                bool __S_2 = TElASN1CustomTag.AsSimpleTag(SBUnused.GetField(0)).Content.Length > PSize || TElASN1CustomTag.AsSimpleTag(SBUnused.GetField(1)).Content.Length > GSize || TElASN1CustomTag.AsSimpleTag(TElASN1CustomTag.AsConstrainedTag(R.GetField(0)).GetField(1)).Content.Length > YSize;
                PSize = TElASN1CustomTag.AsSimpleTag(SBUnused.GetField(0)).Content.Length;
                GSize = TElASN1CustomTag.AsSimpleTag(SBUnused.GetField(1)).Content.Length;
                YSize = TElASN1CustomTag.AsSimpleTag(TElASN1CustomTag.AsConstrainedTag(R.GetField(0)).GetField(1)).Content.Length;
                if (__S_2)
                {
                    return Result;
                }
                SBMove(TElASN1CustomTag.AsSimpleTag(SBUnused.GetField(0)).Content, 0, P, 0, PSize);
                SBMove(TElASN1CustomTag.AsSimpleTag(SBUnused.GetField(1)).Content, 0, G, 0, GSize);
                System.Byte[] LSrc = TElASN1CustomTag.AsSimpleTag(TElASN1CustomTag.AsConstrainedTag(R.GetField(0)).GetField(1)).Content;
                System.Byte[] SBUnused__1 = LSrc;
                // A leading zero, the unused-bits byte written by the encoder, is cut off before
                // the inner INTEGER is read.
                if (SBUnused__1 != null && SBUnused__1.Length > 0 && LSrc[0] == 0)
                {
                    LSrc = SBUtils.__Global.CloneArray(LSrc, 1, LSrc.Length - 1);
                }
                // ASN1ReadSimpleValue reads from offset O, which starts at 0, and returns the
                // INTEGER content. YSize becomes that content length, which can be smaller than
                // the BIT STRING length checked above.
                LSrc = ASN1ReadSimpleValue(LSrc, ref O);
                YSize = LSrc.Length;
                SBMove(LSrc, 0, Y, 0, YSize);
                Result = true;
            }
            finally
            {
                object __Self_1 = R;
                FreeAndNil(ref __Self_1);
                R = (TElASN1ConstrainedTag)__Self_1;
            }
            return Result;
        }
		
        /// <summary>
        /// Builds the same layout as EncodePublicKey, with a leading INTEGER 0 as the first field
        /// and X in place of Y inside the BIT STRING. DecodePrivateKey requires that first field to
        /// be 0.
        /// </summary>
        public static bool EncodePrivateKey(System.Byte[] P, System.Byte[] G, System.Byte[] X, ref System.Byte[] OutBuffer, ref int OutSize)
        {
            System.Byte[] Lb;
            TElASN1ConstrainedTag R;
            TElASN1SimpleTag pb;
            TElASN1ConstrainedTag L;
            int pbSize;
            TElASN1SimpleTag __Cleanup_3_L;
            object __Cleanup_3_pb;
            TElASN1ConstrainedTag __Cleanup_2_pb;
            bool __Self_1_Result;
            Lb = null;
            R = TElASN1ConstrainedTag.CreateInstance();
            try
            {
                R.TagId = 48;
                pb = TElASN1CustomTag.AsSimpleTag(R.GetField(R.AddField(false)));
                pb.TagId = 2;
                SBASN1Tree.__Global.ASN1WriteInteger(pb, 0);
                L = TElASN1CustomTag.AsConstrainedTag(R.GetField(R.AddField(true)));
                L.TagId = 48;
                pb = TElASN1CustomTag.AsSimpleTag(L.GetField(L.AddField(false)));
                pb.TagId = 6;
                pb.Content = SBStrUtils.__Global.StrToOID(SB_ELGAMAL_OID);
                L = TElASN1CustomTag.AsConstrainedTag(L.GetField(L.AddField(true)));
                L.TagId = 48;
                pb = TElASN1CustomTag.AsSimpleTag(L.GetField(L.AddField(false)));
                pb.TagId = 2;
                pb.Content = FormatIntegerValue(P);
                pb = TElASN1CustomTag.AsSimpleTag(L.GetField(L.AddField(false)));
                pb.TagId = 2;
                pb.Content = FormatIntegerValue(G);
                // X is serialized on its own with the same two-pass SaveToBuffer sizing, then
                // wrapped after a zero unused-bits byte.
                pb = TElASN1SimpleTag.CreateInstance();
                try
                {
                    pb.TagId = 2;
                    pb.Content = FormatIntegerValue(X);
                    pbSize = 0;
                    pb.SaveToBuffer(ref Lb, ref pbSize);
                    SetLength(ref Lb, pbSize);
                    pb.SaveToBuffer(ref Lb, ref pbSize);
                    SetLength(ref Lb, pbSize);
                }
                finally
                {
                    __Cleanup_3_L = pb;
                    __Cleanup_3_pb = __Cleanup_3_L;
                    FreeAndNil(ref __Cleanup_3_pb);
                    pb = (TElASN1SimpleTag)__Cleanup_3_pb;
                }
                pb = TElASN1CustomTag.AsSimpleTag(R.GetField(R.AddField(false)));
                pb.TagId = 3;
                pb.Content = SBUtils.__Global.SBConcatArrays((byte)0, Lb);
                __Self_1_Result = R.SaveToBuffer(ref OutBuffer, ref OutSize);
            }
            finally
            {
                __Cleanup_2_pb = R;
                __Cleanup_3_pb = __Cleanup_2_pb;
                FreeAndNil(ref __Cleanup_3_pb);
                R = (TElASN1ConstrainedTag)__Cleanup_3_pb;
                ReleaseArray(ref Lb);
            }
            return __Self_1_Result;
        }
		
        /// <summary>
        /// Mirrors DecodePublicKey for the three-field private layout: a version INTEGER, the
        /// algorithm SEQUENCE and the BIT STRING holding X. It uses the same two-stage capacity
        /// protocol.
        /// </summary>
        public static bool DecodePrivateKey(System.Byte[] Buffer, ref System.Byte[] P, ref int PSize, ref System.Byte[] G, ref int GSize, ref System.Byte[] X, ref int XSize)
        {
            int O;
            bool Result;
            int C;
            O = 0;
            Result = false;
            C = Buffer == null ? 0 : Buffer.Length;
            if (((PSize < C) || (GSize < C)) || (XSize < C))
            {
                PSize = C;
                GSize = C;
                XSize = C;
                return Result;
            }
            TElASN1ConstrainedTag R = new TElASN1ConstrainedTag();
            try
            {
                if (!R.LoadFromBuffer(Buffer))
                {
                    return Result;
                }
                if (((R.Count != 1 || !R.GetField(0).CheckType(48, true)) || TElASN1CustomTag.AsConstrainedTag(R.GetField(0)).Count != 3) || !TElASN1CustomTag.AsConstrainedTag(R.GetField(0)).GetField(0).CheckType(2, false) || !TElASN1CustomTag.AsConstrainedTag(R.GetField(0)).GetField(1).CheckType(48, true) || !TElASN1CustomTag.AsConstrainedTag(R.GetField(0)).GetField(2).CheckType(3, false))
                {
                    return Result;
                }
                // Any version other than 0 is rejected, matching the value EncodePrivateKey
                // writes.
                if (SBASN1Tree.__Global.ASN1ReadInteger(TElASN1CustomTag.AsSimpleTag(TElASN1CustomTag.AsConstrainedTag(R.GetField(0)).GetField(0))) != 0)
                {
                    return Result;
                }
                TElASN1ConstrainedTag SBUnused = TElASN1CustomTag.AsConstrainedTag(TElASN1CustomTag.AsConstrainedTag(R.GetField(0)).GetField(1));
                if ((SBUnused.Count != 2) || !SBUnused.GetField(0).CheckType(6, false) || !SBUnused.GetField(1).CheckType(48, true))
                {
                    return Result;
                }
                TElASN1SimpleTag Primitive = TElASN1CustomTag.AsSimpleTag(SBUnused.GetField(0));
                if (!SBUtils.__Global.CompareContent(Primitive.Content, SBStrUtils.__Global.StrToOID(SB_ELGAMAL_OID)))
                {
                    return Result;
                }
                SBUnused = TElASN1CustomTag.AsConstrainedTag(SBUnused.GetField(1));
                if ((SBUnused.Count != 2) || !SBUnused.GetField(0).CheckType(2, false) || !SBUnused.GetField(1).CheckType(2, false))
                {
                    return Result;
                }
                // As in DecodePublicKey, the lengths are reported even when one is too large.
                // XSize is corrected to the inner INTEGER length only on success.
                bool __S_2 = TElASN1CustomTag.AsSimpleTag(SBUnused.GetField(0)).Content.Length > PSize || TElASN1CustomTag.AsSimpleTag(SBUnused.GetField(1)).Content.Length > GSize || TElASN1CustomTag.AsSimpleTag(TElASN1CustomTag.AsConstrainedTag(R.GetField(0)).GetField(2)).Content.Length > XSize;
                PSize = TElASN1CustomTag.AsSimpleTag(SBUnused.GetField(0)).Content.Length;
                GSize = TElASN1CustomTag.AsSimpleTag(SBUnused.GetField(1)).Content.Length;
                XSize = TElASN1CustomTag.AsSimpleTag(TElASN1CustomTag.AsConstrainedTag(R.GetField(0)).GetField(2)).Content.Length;
                if (__S_2)
                {
                    return Result;
                }
                SBMove(TElASN1CustomTag.AsSimpleTag(SBUnused.GetField(0)).Content, 0, P, 0, PSize);
                SBMove(TElASN1CustomTag.AsSimpleTag(SBUnused.GetField(1)).Content, 0, G, 0, GSize);
                System.Byte[] LSrc = TElASN1CustomTag.AsSimpleTag(TElASN1CustomTag.AsConstrainedTag(R.GetField(0)).GetField(2)).Content;
                System.Byte[] SBUnused__1 = LSrc;
                if (SBUnused__1 != null && SBUnused__1.Length > 0 && LSrc[0] == 0)
                {
                    LSrc = SBUtils.__Global.CloneArray(LSrc, 1, LSrc.Length - 1);
                }
                LSrc = ASN1ReadSimpleValue(LSrc, ref O);
                XSize = LSrc.Length;
                SBMove(LSrc, 0, X, 0, XSize);
                Result = true;
            }
            finally
            {
                object __Self_1 = R;
                FreeAndNil(ref __Self_1);
                R = (TElASN1ConstrainedTag)__Self_1;
            }
            return Result;
        }
		
        /// <summary>
        /// Each row pairs a bit count with the value WienerQBits returns for it. The rows ascend by
        /// the first column, which the lookup relies on.
        /// </summary>
        private static readonly int[,] WienerQBitsTable = new int[,]{{512, 119}, {768, 145}, {1024, 165}, {1280, 183}, {1536, 198}, {1792, 212}, {2048, 225}, {2304, 237}, {2560, 249}, {2816, 259}, {3072, 269}, {3328, 279}, {3584, 288}, {3840, 296}, {4096, 305}, {4352, 313}, {4608, 320}, {4864, 328}, {5120, 335}};
        /// <summary>
        /// Returns the second column of the first row whose first column is at least PBits. 1000
        /// maps to the 1024 row and gives 165, and anything up to 512 gives 119. Above 5120 it
        /// returns PBits/8 + 200, so 6000 gives 950. The bound is raised to 19 before the loop,
        /// which covers rows 0 through 18.
        /// </summary>
        internal static int WienerQBits(int PBits)
        {
            int __S_2;
            int SBUnused;
            __S_2 = 18;
            SBUnused = 0;
            if (SBUnused <= __S_2)
            {
                __S_2++;
                do
                {
                    if (PBits <= WienerQBitsTable[SBUnused, 0])
                    {
                        return WienerQBitsTable[SBUnused, 1];
                    }
                    SBUnused++;
                } while (SBUnused != __S_2);
            }
            return (PBits >> 3) + 200;
        }

        
        /// <summary>
        /// Throws on every call. ExternalGenerate turns this into a rethrow or a false result
        /// through DefaultExceptionHandler.
        /// </summary>
        internal static void IntExternalGenerate(int Bits, ref System.Byte[] P, ref System.Byte[] G, ref System.Byte[] X, ref System.Byte[] Y)
        {
            throw new EElNotImplementedError("Method not implemented for the active platform: SBElgamal.IntExternalGenerate()");
        }

        /// <summary>
        /// Skips leading zero bytes, then counts the run of non-zero bytes that follows. It returns
        /// false without changing Data when no zero byte ends that run. Otherwise it moves bytes
        /// toward the front and writes zeros in place.
        /// </summary>
        private static bool StripPadding(ref System.Byte[] Data)
        {
            int Start;
            int J;
            int C;
            int __S_1;
            C = Data == null ? 0 : Data.Length;
            Start = 0;
            while (Start < C && Data[Start] == 0)
            {
                Start++;
            }
            int N = 0;
            J = Start;
            while (J < C && Data[J] != 0)
            {
                N++;
                J++;
            }
            if (J >= C)
            {
                return false;
            }
            Data[J] = Data[J - 1];
            __S_1 = N - 2;
            for (int I = 0; I <= __S_1; I++)
            {
                Data[I] = Data[I + Start];
            }
            __S_1 = J - 1;
            for (int I = N - 1; I <= __S_1; I++)
            {
                Data[I] = 0;
            }
            return true;
        }

        /// <summary>
        /// Converts an unsigned byte array value into an ASN.1 style integer by adding a zero byte to the front of the array if the top bit is set.
        /// </summary>
        /// <param name="Buffer">The octet string representing the unsigned value. If <c>Buffer</c> is null or empty then a single zero octet is returned. No checks for leading or trailing octets are carried out on this parameter.</param>
        /// <returns>A byte array containing the properly formatted integer value.</returns>
        internal static System.Byte[] FormatIntegerValue(System.Byte[] Buffer)
        {
            // For example, {200, 1} becomes {0, 200, 1}, while {5} is copied unchanged.
            int Size = Buffer == null ? 0 : Buffer.Length;
            System.Byte[] SBUnused = default;
            if (Size == 0)
            {
                SBUnused = SBUtils.__Global.GetByteArrayFromByte(0);
            }
            else
            {
                if (Buffer[0] >= 128)
                {
                    SetLength(ref SBUnused, Size + 1);
                    SBMove(Buffer, 0, SBUnused, 1, Size);
                    SBUnused[0] = 0;
                }
                else
                {
                    SetLength(ref SBUnused, Size);
                    SBMove(Buffer, 0, SBUnused, 0, Size);
                }
            }
            return SBUnused;
        }
	}
}
