/*
 * Runs public-key computations on background threads through a Begin/End pattern: Elgamal
 * encryption and signing, DSA signing, and prime, RSA, DSA and Elgamal key generation. A Begin
 * method on the calculator builds a token, which creates its worker thread and adds itself to the
 * calculator's lock-guarded list. The token then stores the inputs, and the thread is resumed at
 * the calculator's priority. The matching End method checks the token type and polls every 50 ms
 * until the thread's terminate callback clears FThread. It throws if the thread did not report
 * completion, then finishes the arithmetic or copies results out of the token's eight shared
 * big-integer slots. Destroying a token removes it from the list, and destroying the calculator
 * frees each token still listed.
 */
using System;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Collections;
using System.Threading;

using SBMath;
using SBUtils;
using SBConstants;
using SBPKIAsync;
using SBThreading;

namespace SBPKIAsync
{
	/// <summary>
	/// Error type thrown by the End methods for a wrong token type or a cancelled computation;
	/// every constructor only forwards its arguments to the base error.
	/// </summary>
	internal class EElPublicKeyAsyncCalculatorError : ESecureBlackboxError
	{
		public EElPublicKeyAsyncCalculatorError(string AMessage) : base(AMessage)
		{
		}

		public EElPublicKeyAsyncCalculatorError(int AErrorCode, string AMessage) : 
			base(AErrorCode, AMessage)
		{
		}

		public EElPublicKeyAsyncCalculatorError(int AErrorCode, int ASupplErrorCode, string AMessage) : 
			base(AErrorCode, ASupplErrorCode, AMessage)
		{
		}

		public EElPublicKeyAsyncCalculatorError(int AErrorCode, string AMessage, Exception InnerException) : 
			base(AErrorCode, AMessage, InnerException)
		{
		}

		public EElPublicKeyAsyncCalculatorError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : 
			base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{
		}

		public EElPublicKeyAsyncCalculatorError(int AErrorCode, string AMessageFormat, string Param1) : 
			base(AErrorCode, AMessageFormat, Param1)
		{
		}

		public EElPublicKeyAsyncCalculatorError(int AErrorCode, string AMessageFormat, int Param1) : 
			base(AErrorCode, AMessageFormat, Param1)
		{
		}

		public EElPublicKeyAsyncCalculatorError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : 
			base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElPublicKeyAsyncCalculatorError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : 
			base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElPublicKeyAsyncCalculatorError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : 
			base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElPublicKeyAsyncCalculatorError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : 
			base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElPublicKeyAsyncCalculatorError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : 
			base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EElPublicKeyAsyncCalculatorError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : 
			base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EElPublicKeyAsyncCalculatorError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : 
			base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{
		}

		public EElPublicKeyAsyncCalculatorError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : 
			base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EElPublicKeyAsyncCalculatorError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : 
			base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EElPublicKeyAsyncCalculatorError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : 
			base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElPublicKeyAsyncCalculatorError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : 
			base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElPublicKeyAsyncCalculatorError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : 
			base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
	}

	[ComVisible(true)]
	[ToolboxItem(false)]
	public class TElPublicKeyAsyncCalculator : TSBControlBase
	{
		/// <summary>
		/// Tokens created by this calculator and not yet released; read and written only while FCS
		/// is held.
		/// </summary>
		internal ArrayList FThreads;
		internal TElCriticalSection FCS;
		/// <summary>
		/// Copied onto each token's thread when it is started or resumed, so a change affects only
		/// threads resumed afterwards.
		/// </summary>
		internal ThreadPriority FPriority;

		/// <summary>
		/// Frees every listed token under the lock and then empties the list; used by Destroy
		/// before the list and lock are freed.
		/// </summary>
		internal void KillThreads()
		{
			FCS.Acquire();
			try
			{
				int Count = FThreads.Count;
				// Walks from the last index down, so if freeing a token removes it from FThreads,
				// the entries not yet visited keep their positions.
				for (int i = Count - 1; i >= 0; i--)
				{ 
					(FThreads[i] as TElPublicKeyComputationToken).Free();
				}
				FThreads.Clear();
			}
			finally
			{
				FCS.Release();
			}
		}

		internal void AddTokenToList(TElPublicKeyComputationToken Token)
		{
			FCS.Acquire();
			try
			{
				FThreads.Add(Token);
			}
			finally
			{
				FCS.Release();
			}
		}

		internal void RemoveTokenFromList(TElPublicKeyComputationToken Token)
		{
			FCS.Acquire();
			try
			{
				FThreads.Remove(Token);
			}
			finally
			{
				FCS.Release();
			}
		}

		/// <summary>
		/// Finished means only that the worker thread is gone, so a running computation is first
		/// told to terminate and then waited for. Only after that is the token dropped from the
		/// list.
		/// </summary>
		internal void Release(TElPublicKeyComputationToken Token)
		{
			if (!Token.Finished)
			{
				Token.FThread.Terminate();
				Token.Wait();
			}
			RemoveTokenFromList(Token);
		}
		public TElPublicKeyAsyncCalculator() : base()
		{
			FThreads = new ArrayList();
			FCS = new TElCriticalSection();
			FPriority = System.Threading.ThreadPriority.Normal;
		}

		public override void Destroy()
		{ 
			// Tokens are freed while FThreads and FCS still exist, because freeing them touches
			// the list under the lock.
			KillThreads();
			{
				object __temp1 = FThreads;
				SBUtils.__Global.FreeAndNil(ref __temp1);
				FThreads = (System.Collections.ArrayList)__temp1;
			}
			{
				object __temp1 = FCS;
				SBUtils.__Global.FreeAndNil(ref __temp1);
				FCS = (SBThreading.TElCriticalSection)__temp1;
			}
			base.Destroy();
		}

		public TElPublicKeyComputationToken BeginElgamalEncryption(SBMath.TLInt P, SBMath.TLInt G, SBMath.TLInt Y)
		{
			TElPublicKeyComputationToken result = new TElPublicKeyComputationToken(TSBPublicKeyComputationTokenType.ttElgamalEncrypt, this);
			// Inputs are written into the token and its thread before Resume, so the worker sees
			// them when it starts running.
			result.BeginElgamalEncryption(P, G, Y);
			result.Resume();
			return result;
		}

		public void EndElgamalEncryption(TElPublicKeyComputationToken Token, SBMath.TLInt Src, SBMath.TLInt A, SBMath.TLInt B)
		{
			if (Token.TokenType != TSBPublicKeyComputationTokenType.ttElgamalEncrypt)
				throw new EElPublicKeyAsyncCalculatorError("Not an Elgamal encryption token");
			// Blocks with no timeout until OnThreadTerminate sets FThread to null; the same wait
			// opens every End method.
			while (Token.FThread != null)
			{
				SBThreading.__Global.Sleep(50);
			}

			// FThreadFinished holds the thread's own completion flag, so a terminated or cancelled
			// run ends here instead of returning partial values.
			if (!Token.FThreadFinished)
				throw new EElPublicKeyAsyncCalculatorError("Public key computation canceled");
			SBMath.__Global.LCopy(ref A, Token.FElgA);
			SBMath.TLInt Tmp;
			SBMath.__Global.LCreate(out Tmp);
			try
			{
				// B is (FElgT1 × Src) mod FElgP; for example FElgT1 = 5, Src = 7, FElgP = 11 gives
				// 35 mod 11 = 2. A is copied unchanged from the token.
				SBMath.__Global.LMult(Token.FElgT1, Src, ref Tmp);
				SBMath.__Global.LModEx(Tmp, Token.FElgP, ref B);
			}
			finally
			{
				SBMath.__Global.LDestroy(ref Tmp);
			}
		}

		public TElPublicKeyComputationToken BeginElgamalSigning(SBMath.TLInt P, SBMath.TLInt G)
		{
			TElPublicKeyComputationToken result = new TElPublicKeyComputationToken(TSBPublicKeyComputationTokenType.ttElgamalSign, this);
			result.BeginElgamalSigning(P, G);
			result.Resume();
			return result;
		}

		public void EndElgamalSigning(TElPublicKeyComputationToken Token, SBMath.TLInt X, SBMath.TLInt Src, SBMath.TLInt A, SBMath.TLInt B)
		{
			if (Token.TokenType != TSBPublicKeyComputationTokenType.ttElgamalSign)
				throw new EElPublicKeyAsyncCalculatorError("Not an Elgamal signing token");
			while (Token.FThread != null)
			{
				SBThreading.__Global.Sleep(50);
			}

			if (!Token.FThreadFinished)
				throw new EElPublicKeyAsyncCalculatorError("Public key computation canceled");
			SBMath.TLInt Tmp1;
			SBMath.__Global.LCreate(out Tmp1);
			try
			{
				// Overwrites FElgT3 with (FElgA × X) mod FElgT2, so the token's slot 6 no longer
				// holds what the thread left there.
				SBMath.__Global.LMult(Token.FElgA, X, ref Tmp1);
				SBMath.__Global.LModEx(Tmp1, Token.FElgT2, ref Token.FElgT3);
				SBMath.__Global.LCopy(ref A, Token.FElgA);
				// When Src is not greater than FElgT3, FElgT2 is added first so the subtraction
				// below cannot go negative. For example FElgT2 = 10, FElgA = 3, X = 4 gives FElgT3
				// = 2. With Src = 1 this yields 11 − 2 = 9, and with FElgKInv = 3, B = 27 mod 10 =
				// 7.
				if (!SBMath.__Global.LGreater(Src, Token.FElgT3))
				{
					SBMath.__Global.LAdd(Src, Token.FElgT2, ref Tmp1);
				}
				else
				{
					SBMath.__Global.LCopy(ref Tmp1, Src);
                }
				SBMath.__Global.LSub(Tmp1, Token.FElgT3, ref B);
				SBMath.__Global.LMult(B, Token.FElgKInv, ref Tmp1);
				SBMath.__Global.LModEx(Tmp1, Token.FElgT2, ref B);
			}
			finally
			{
				SBMath.__Global.LDestroy(ref Tmp1);
            }
		}

		public TElPublicKeyComputationToken BeginPrimeGeneration(int Bits)
		{
			TElPublicKeyComputationToken result = new TElPublicKeyComputationToken(TSBPublicKeyComputationTokenType.ttPrimeGeneration, this);
			result.BeginPrimeGeneration(Bits);
			result.Resume();
			return result;
		}

		public void EndPrimeGeneration(TElPublicKeyComputationToken Token, SBMath.TLInt Prime)
		{
			if (Token.TokenType != TSBPublicKeyComputationTokenType.ttPrimeGeneration)
				throw new EElPublicKeyAsyncCalculatorError("Not a prime generation token");
			while (Token.FThread != null)
			{
				SBThreading.__Global.Sleep(50);
			}

			if (!Token.FThreadFinished)
				throw new EElPublicKeyAsyncCalculatorError("Public key computation canceled");
			SBMath.__Global.LCopy(ref Prime, Token.FPrime);
		}

		public TElPublicKeyComputationToken BeginDSASigning(SBMath.TLInt P, SBMath.TLInt Q, SBMath.TLInt G)
		{
			TElPublicKeyComputationToken result = new TElPublicKeyComputationToken(TSBPublicKeyComputationTokenType.ttDSASign, this);
			result.BeginDSASigning(P, Q, G);
			result.Resume();
			return result;
		}

		public void EndDSASigning(TElPublicKeyComputationToken Token, SBMath.TLInt X, byte[] Hash, int StartIndex, int Size, SBMath.TLInt R, SBMath.TLInt S)
		{
			if (Token.TokenType != TSBPublicKeyComputationTokenType.ttDSASign)
				throw new EElPublicKeyAsyncCalculatorError("Not a DSA signing token");
			while (Token.FThread != null)
			{
				SBThreading.__Global.Sleep(50);
			}

			if (!Token.FThreadFinished)
				throw new EElPublicKeyAsyncCalculatorError("Public key computation canceled");
			SBMath.TLInt Tmp1;
			SBMath.__Global.LCreate(out Tmp1);
            SBMath.TLInt Tmp2;
			SBMath.__Global.LCreate(out Tmp2);
            try
			{
				// FDSAT1 is reused as scratch here: first X × FDSAR, then the LGCD output, then
				// the product reduced into S.
				SBMath.__Global.LMult(X, Token.FDSAR, ref Token.FDSAT1);
				// The Size bytes of Hash from StartIndex become a big integer, which is added to X
				// × FDSAR to form Tmp2.
				SBUtils.__Global.PointerToLInt(ref Tmp1, Hash, StartIndex, Size);
				SBMath.__Global.LAdd(Token.FDSAT1, Tmp1, ref Tmp2);
				// LGCD on FDSAK and FDSAQ refills FDSAT1 and Tmp1. Tmp1 then multiplies Tmp2, and
				// the product is reduced mod FDSAQ to give S, while R is copied from FDSAR.
				SBMath.__Global.LGCD(Token.FDSAK, Token.FDSAQ, ref Token.FDSAT1, ref Tmp1);
				SBMath.__Global.LMult(Tmp1, Tmp2, ref Token.FDSAT1);
				SBMath.__Global.LModEx(Token.FDSAT1, Token.FDSAQ, ref S);
				SBMath.__Global.LCopy(ref R, Token.FDSAR);
			}
			finally
			{
				SBMath.__Global.LDestroy(ref Tmp1);
				SBMath.__Global.LDestroy(ref Tmp2);
            }
		}

		public TElPublicKeyComputationToken BeginRSAGeneration(int Bits)
		{
			TElPublicKeyComputationToken result = new TElPublicKeyComputationToken(TSBPublicKeyComputationTokenType.ttRSAGeneration, this);
			result.BeginRSAGeneration(Bits);
			result.Resume();
			return result;
		}

		public void EndRSAGeneration(TElPublicKeyComputationToken Token, SBMath.TLInt M, SBMath.TLInt PrivE, SBMath.TLInt PubE, SBMath.TLInt Prime1, SBMath.TLInt Prime2, SBMath.TLInt Exp1, SBMath.TLInt Exp2, SBMath.TLInt Coeff)
		{
			if (Token.TokenType != TSBPublicKeyComputationTokenType.ttRSAGeneration)
				throw new EElPublicKeyAsyncCalculatorError("Not an RSA generation token");
			while (Token.FThread != null)
			{
				SBThreading.__Global.Sleep(50);
			}

			if (!Token.FThreadFinished)
				throw new EElPublicKeyAsyncCalculatorError("Public key computation canceled");
			// The eight outputs come from the token's eight slots in order, so each output
			// parameter matches slot 0 through 7.
			SBMath.__Global.LCopy(ref M, Token.FRSAM);
			SBMath.__Global.LCopy(ref PrivE, Token.FRSAPrivExp);
			SBMath.__Global.LCopy(ref PubE, Token.FRSAPubExp);
			SBMath.__Global.LCopy(ref Prime1, Token.FRSAPrime1);
			SBMath.__Global.LCopy(ref Prime2, Token.FRSAPrime2);
			SBMath.__Global.LCopy(ref Exp1, Token.FRSAExp1);
			SBMath.__Global.LCopy(ref Exp2, Token.FRSAExp2);
			SBMath.__Global.LCopy(ref Coeff, Token.FRSACoeff);
		}

		public bool EndRSAGeneration(TElPublicKeyComputationToken Token, byte[] Blob, int StartIndex, ref int BlobSize)
		{
			if (Token.TokenType != TSBPublicKeyComputationTokenType.ttRSAGeneration)
				throw new EElPublicKeyAsyncCalculatorError("Not an RSA generation token");
			while (Token.FThread != null)
			{
				SBThreading.__Global.Sleep(50);
			}

			if (!Token.FThreadFinished)
				throw new EElPublicKeyAsyncCalculatorError("Public key computation canceled");
			bool result;
			// Size negotiation: when the caller's buffer is too small, nothing is copied, false is
			// returned and BlobSize is set to the needed length. For example BlobSize 100 with a
			// 270-byte blob returns false and BlobSize 270. A null blob counts as length 0 and
			// returns true after copying nothing.
			if (BlobSize < ((((object)Token.FKeyBlob) == null) ? (0) : (Token.FKeyBlob.Length)))
			{
				result = false;
				BlobSize = (((object)Token.FKeyBlob) == null) ? (0) : (Token.FKeyBlob.Length);
			}
			else
			{
				result = true;
				BlobSize = (((object)Token.FKeyBlob) == null) ? (0) : (Token.FKeyBlob.Length);
				SBUtils.__Global.SBMove(Token.FKeyBlob, 0, Blob, StartIndex, BlobSize);
			}
			return result;
		}

		public TElPublicKeyComputationToken BeginDSAGeneration(int Bits)
		{
			TElPublicKeyComputationToken result = new TElPublicKeyComputationToken(TSBPublicKeyComputationTokenType.ttDSAGeneration, this);
			result.BeginDSAGeneration(Bits);
			result.Resume();
			return result;
		}

		public void EndDSAGeneration(TElPublicKeyComputationToken Token, SBMath.TLInt P, SBMath.TLInt Q, SBMath.TLInt G, SBMath.TLInt X, SBMath.TLInt Y)
		{
			if (Token.TokenType != TSBPublicKeyComputationTokenType.ttDSAGeneration)
				throw new EElPublicKeyAsyncCalculatorError("Not a DSA generation token");
			while (Token.FThread != null)
			{
				SBThreading.__Global.Sleep(50);
			}

			if (!Token.FThreadFinished)
				throw new EElPublicKeyAsyncCalculatorError("Public key computation canceled");
			// P, Q, G, Y and X are the token's slots 0 to 4.
			SBMath.__Global.LCopy(ref P, Token.FDSAP);
			SBMath.__Global.LCopy(ref Q, Token.FDSAQ);
			SBMath.__Global.LCopy(ref G, Token.FDSAG);
			SBMath.__Global.LCopy(ref Y, Token.FDSAY);
			SBMath.__Global.LCopy(ref X, Token.FDSAX);
		}

		public bool EndDSAGeneration(TElPublicKeyComputationToken Token, byte[] Blob, int StartIndex, ref int BlobSize)
		{
			if (Token.TokenType != TSBPublicKeyComputationTokenType.ttDSAGeneration)
				throw new EElPublicKeyAsyncCalculatorError("Not a DSA generation token");
			while (Token.FThread != null)
			{
				SBThreading.__Global.Sleep(50);
			}

			if (!Token.FThreadFinished)
				throw new EElPublicKeyAsyncCalculatorError("Public key computation canceled");
			bool result;
			if (BlobSize < ((((object)Token.FKeyBlob) == null) ? (0) : (Token.FKeyBlob.Length)))
			{
				result = false;
				BlobSize = (((object)Token.FKeyBlob) == null) ? (0) : (Token.FKeyBlob.Length);
			}
			else
			{
				result = true;
				BlobSize = (((object)Token.FKeyBlob) == null) ? (0) : (Token.FKeyBlob.Length);
				SBUtils.__Global.SBMove(Token.FKeyBlob, 0, Blob, StartIndex, BlobSize);
            }
			return result;
		}

		public TElPublicKeyComputationToken BeginElgamalGeneration(int Bits)
		{
			TElPublicKeyComputationToken result = new TElPublicKeyComputationToken(TSBPublicKeyComputationTokenType.ttElgamalGeneration, this);
			result.BeginElgamalGeneration(Bits);
			result.Resume();
			return result;
		}

		public void EndElgamalGeneration(TElPublicKeyComputationToken Token, SBMath.TLInt P, SBMath.TLInt G, SBMath.TLInt X, SBMath.TLInt Y)
		{
			if (Token.TokenType != TSBPublicKeyComputationTokenType.ttElgamalGeneration)
				throw new EElPublicKeyAsyncCalculatorError("Not an Elgamal generation token");
			while (Token.FThread != null)
			{
				SBThreading.__Global.Sleep(50);
			}

			if (!Token.FThreadFinished)
				throw new EElPublicKeyAsyncCalculatorError("Public key computation canceled");
			// For Elgamal generation the T1, T2 and T3 slots carry G, X and Y, not the temporaries
			// used by signing and encryption.
			SBMath.__Global.LCopy(ref P, Token.FElgP);
			SBMath.__Global.LCopy(ref G, Token.FElgT1);
			SBMath.__Global.LCopy(ref X, Token.FElgT2);
			SBMath.__Global.LCopy(ref Y, Token.FElgT3);
		}

		public ThreadPriority Priority
		{
			get
			{
				return FPriority;
			}
			set
			{
				FPriority = value;
			}
		}
	}

	[ComVisible(true)]
	public class TElPublicKeyComputationToken : TSBDisposableBase
	{
		/// <summary>
		/// Set in the constructor and cleared only by OnThreadTerminate; null is the signal every
		/// wait loop polls for.
		/// </summary>
		internal TElThread FThread;
		/// <summary>
		/// Copied from the thread's FFinished when it terminates; false after a cancelled or
		/// terminated run.
		/// </summary>
		internal bool FThreadFinished;
		internal TElPublicKeyAsyncCalculator FOwner;
		internal TSBPublicKeyComputationTokenType FTokenType;
		internal SBMath.TLInt FElgA;
		internal SBMath.TLInt FElgP;
		internal SBMath.TLInt FElgT1;
		internal SBMath.TLInt FElgT2;
		internal SBMath.TLInt FElgT3;
		internal SBMath.TLInt FElgKInv;
		internal SBMath.TLInt FPrime;
		internal SBMath.TLInt FRSAM;
		internal SBMath.TLInt FRSAPrivExp;
		internal SBMath.TLInt FRSAPubExp;
		internal SBMath.TLInt FRSAPrime1;
		internal SBMath.TLInt FRSAPrime2;
		internal SBMath.TLInt FRSAExp1;
		internal SBMath.TLInt FRSAExp2;
		internal SBMath.TLInt FRSACoeff;
		internal SBMath.TLInt FDSAP;
		internal SBMath.TLInt FDSAQ;
		internal SBMath.TLInt FDSAG;
		internal SBMath.TLInt FDSAY;
		internal SBMath.TLInt FDSAX;
		internal SBMath.TLInt FDSAT1;
		internal SBMath.TLInt FDSAR;
		internal SBMath.TLInt FDSAK;
		internal byte[] FKeyBlob;
		/// <summary>
		/// Eight big integers shared by all computation kinds; the named fields below alias these
		/// slots. For example slot 0 is FElgA, FPrime, FRSAM and FDSAP at once, so only the names
		/// that match TokenType hold meaningful values.
		/// </summary>
		internal SBMath.TLInt[] FLIntArray = new SBMath.TLInt[8];
		internal object FData;

		/// <summary>
		/// Runs when the worker ends; records whether it completed before clearing FThread, so
		/// waiters never see a null thread with a stale flag.
		/// </summary>
		internal void OnThreadTerminate(object Sender)
		{
			this.FThreadFinished = (Sender as TElPublicKeyComputationThread).FFinished;
			FThread = null;
		}

		internal bool GetFinished()
		{
			return FThread == null;
		}

		protected internal void BeginElgamalEncryption(SBMath.TLInt P, SBMath.TLInt G, SBMath.TLInt Y)
		{
			SBMath.__Global.LCopy(ref FElgP, P);
			// G and Y go straight into the worker thread's own fields, while P is kept in the
			// token for use by the End method.
			SBMath.__Global.LCopy2((FThread as TElPublicKeyComputationThread).FElgG, G);
			SBMath.__Global.LCopy2((FThread as TElPublicKeyComputationThread).FElgY, Y);
		}

		protected internal void BeginElgamalSigning(SBMath.TLInt P, SBMath.TLInt G)
		{
			SBMath.__Global.LCopy(ref FElgP, P);
			SBMath.__Global.LCopy2((FThread as TElPublicKeyComputationThread).FElgG, G);
		}

		protected internal void BeginPrimeGeneration(int Bits)
		{
			(FThread as TElPublicKeyComputationThread).FBits = Bits;
		}

		protected internal void BeginDSASigning(SBMath.TLInt P, SBMath.TLInt Q, SBMath.TLInt G)
		{
			SBMath.__Global.LCopy(ref FDSAP, P);
			SBMath.__Global.LCopy(ref FDSAQ, Q);
			SBMath.__Global.LCopy2((FThread as TElPublicKeyComputationThread).FElgG, G);
		}

		protected internal void BeginRSAGeneration(int Bits)
		{
			(FThread as TElPublicKeyComputationThread).FBits = Bits;
		}

		protected internal void BeginDSAGeneration(int Bits)
		{
			(FThread as TElPublicKeyComputationThread).FBits = Bits;
		}

		protected internal void BeginElgamalGeneration(int Bits)
		{
			(FThread as TElPublicKeyComputationThread).FBits = Bits;
		}

		/// <summary>
		/// Applies the owner's current priority and resumes the thread; does nothing once the
		/// thread has ended.
		/// </summary>
		protected internal void Start()
		{
			if (FThread != null)
			{
				FThread.Priority = FOwner.Priority;
				FThread.Resume();
			}
		}

		protected internal void Resume()
		{
			if (FThread != null)
			{
				FThread.Priority = FOwner.Priority;
				FThread.Resume();
			}
		}

		protected internal void Stop()
		{
			if (FThread != null)
			{
				FThread.Terminate();
			}
		}

		/// <summary>
		/// Polls every 50 ms with no timeout until the worker has terminated and cleared FThread.
		/// </summary>
		protected internal void Wait()
		{
			while (FThread != null)
			{
				SBThreading.__Global.Sleep(50);
			}
		}
		public TElPublicKeyComputationToken(TSBPublicKeyComputationTokenType TokenType, TElPublicKeyAsyncCalculator Owner) : base()
		{
			// The thread must exist before any Begin method runs, because each one casts FThread
			// and writes inputs into it. FreeOnTerminate lets the thread dispose of itself, and
			// the token only drops its reference.
			FThread = new TElPublicKeyComputationThread(this);
			FThread.FreeOnTerminate = true;
			FTokenType = TokenType;
			FOwner = Owner;
			// Registers with the owner at construction, so the calculator's Destroy can free
			// tokens that callers never released.
			FOwner.AddTokenToList(this);
			for (int i = 0; i <= 7; i++)
			{ 
				SBMath.__Global.LCreate(out FLIntArray[i]);
			}
			FElgA = FLIntArray[0];
			FElgP = FLIntArray[1];
			FElgT1 = FLIntArray[4];
			FElgT2 = FLIntArray[5];
			FElgT3 = FLIntArray[6];
			FElgKInv = FLIntArray[7];
			FPrime = FLIntArray[0];
			FRSAM = FLIntArray[0];
			FRSAPrivExp = FLIntArray[1];
			FRSAPubExp = FLIntArray[2];
			FRSAPrime1 = FLIntArray[3];
			FRSAPrime2 = FLIntArray[4];
			FRSAExp1 = FLIntArray[5];
			FRSAExp2 = FLIntArray[6];
			FRSACoeff = FLIntArray[7];
			FDSAP = FLIntArray[0];
			FDSAQ = FLIntArray[1];
			FDSAG = FLIntArray[2];
			FDSAY = FLIntArray[3];
			FDSAX = FLIntArray[4];
			FDSAT1 = FLIntArray[5];
			FDSAR = FLIntArray[6];
			FDSAK = FLIntArray[7];
		}

		public override void Destroy()
		{ 
			// Asks a still-running thread to stop and waits for it, so the slots are not destroyed
			// while the worker may still write them.
			if (FThread != null)
			{
				Stop();
				while (FThread != null)
				{
					SBThreading.__Global.Sleep(100);
				}
			}
			// By this point the thread is gone, so Release only removes the token from the owner's
			// list.
			FOwner.Release(this);
			for (int i = 0; i <= 7; i++)
			{ 
				SBMath.__Global.LDestroy(ref FLIntArray[i]);
			}
			FOwner = null;
			base.Destroy();
		}

		/// <summary>
		/// Stops the computation and blocks until the thread ends; a later End call then throws the
		/// cancellation error unless the thread had already completed.
		/// </summary>
		public void Cancel()
		{
			if (FThread != null)
			{
				FThread.Terminate();
				Wait();
			}
		}

		public TSBPublicKeyComputationTokenType TokenType
		{
			get
			{
				return FTokenType;
			}
		}

		/// <summary>
		/// True once the worker thread is gone, whether it completed or was cancelled;
		/// FThreadFinished tells the two apart.
		/// </summary>
		public bool Finished
		{
			get
			{
				return GetFinished();
			}
		}

		public object Data
		{
			get
			{
				return FData;
			}
			set
			{
				FData = value;
			}
		}
	}
}
