// Replacement for the missing part of the crypto library's SBUtils unit (written from its callers): the unit
// functions (__Global: arrays, byte order, strings, dates, the licence functions), the disposable base
// classes, the common delegates and enums. Licence functions: no key is ever accepted, so every licence check refuses.
using System;
using System.Collections;
using System.Text;
using System.Threading;

namespace SBUtils
{
	[System.Runtime.InteropServices.ComVisible(true)]
	public delegate void TNotifyEvent(object Sender);

	[System.Runtime.InteropServices.ComVisible(true)]
	public delegate void TSBProgressEvent(object Sender, long Total, long Current, ref bool Cancel);

	[System.Runtime.InteropServices.ComVisible(true)]
	public delegate void TSBProgressFunc(long Total, long Current, object Data, ref bool Cancel);

	[System.Runtime.InteropServices.ComVisible(true)]
	public enum TSBGlobalLoggerLevel
	{
		glmNone = 0,
		gllError,
		gllWarning,
		gllInfo,
		gllDebug
	}

	[System.Runtime.InteropServices.ComVisible(true)]
	public enum TSBTraceDestination
	{
		tdDefault = 0,
		tdDebugger,
		tdFile,
		tdConsole,
		bdoNull,
		bdoFile,
		bdoConsole,
		bdoStdOut,
		bdoStdError,
		bdoDestCustom
	}

	[System.Runtime.InteropServices.ComVisible(true)]
	public enum TSBSuppressedCustomErrorType
	{
		cetAbort = 0,
		cetRetry,
		cetRetryNoUI,
		cetIgnore
	}

	[System.Runtime.InteropServices.ComVisible(true)]
	public interface IElDisposalTarget
	{
		void Destroy();
	}

	[System.Runtime.InteropServices.ComVisible(true)]
	public interface IElDisposalTargetEx
	{
		void DestroyUnmanaged();
	}

	/// <summary>Root of the library's classes: Dispose runs the virtual Destroy once (Delphi's destructor).</summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	public class TSBDisposableBase : IDisposable, IElDisposalTarget, IElDisposalTargetEx
	{
		protected bool FDisposed;

		public TSBDisposableBase()
		{
			FDisposed = false;
		}

		~TSBDisposableBase()
		{
			Dispose(false);
		}

		protected virtual void Dispose(bool Disposing)
		{
			if (!FDisposed)
			{
				try
				{
					if (Disposing)
						Destroy();
					else
						DestroyUnmanaged();
				}
				finally
				{
					FDisposed = true;
				}
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		public virtual void Destroy()
		{
		}

		public virtual void DestroyUnmanaged()
		{
		}

		public void Free()
		{
			Dispose();
		}

		public bool IsDisposed
		{
			get { return FDisposed; }
		}
	}

	/// <summary>A list that owns its items: clearing or destroying it disposes them.</summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	public class TSBDisposableObjectList : TSBObjectList, IDisposable
	{
		public TSBDisposableObjectList() : base()
		{
		}

		public override void Clear()
		{
			for (int i = 0; i < Count; i++)
			{
				IDisposable d = this[i] as IDisposable;
				if (d != null)
					d.Dispose();
			}
			base.Clear();
		}

		public void Dispose()
		{
			Clear();
		}

		public void Free()
		{
			Dispose();
		}
	}

	public partial class TElSet
	{
		/// <summary>Adds an element to the set (Delphi's Include).</summary>
		public void Add(object Obj)
		{
			Include(Obj);
		}
	}

	public partial class TSBComponentBase
	{
		protected internal ArrayList FProcessingUnits = new ArrayList();
	}

	public partial class TSBControlBase
	{
		protected internal TSBDisposableObjectList FList;
	}

	public partial class ESecureBlackboxError
	{
		public ESecureBlackboxError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage)
			: base(AInsertErrorCodeToMessage ? AMessage + " (error code is " + AErrorCode.ToString() + ")" : AMessage)
		{
			FErrorCode = AErrorCode;
			FSupplErrorCode = 0;
		}
	}

	[System.Runtime.InteropServices.ComVisible(true)]
	public class Unit : __Global
	{
	}

	[System.Runtime.InteropServices.ComVisible(true)]
	public partial class __Global
	{
		#region Licence

		// No licence key is ever accepted, so this stays false and every CheckLicenseKey refuses.
		private static bool FLicenseKeyAccepted = false;
		private static TElSwSLicenseInformation FSwSLicense;
		public static int G_SwSID = 0;

		/// <summary>Takes a licence key. No key is valid here, so none is accepted and the licence stays unset.</summary>
		public static void SetLicenseKey(string Key)
		{
			// The Key argument is ignored in this stub, unlike the library, where a valid licence
			// key passed here is taken and lets the later licence checks pass.
			FLicenseKeyAccepted = false;
		}

		public static void CheckLicenseKey()
		{
			CheckLicenseKey(0);
		}

		/// <summary>Refuses (EElLicenseError) while no licence key was accepted.</summary>
		public static void CheckLicenseKey(int Package)
		{
			if (!FLicenseKeyAccepted)
				throw new EElLicenseError(1, "License key not set or invalid. Please call SetLicenseKey() with a valid key before using the library.");
		}

		public static bool SwSPackageIncluded(int Package)
		{
			return false;
		}

		/// <summary>1 for a licence without time limit; no key was accepted, so never.</summary>
		public static int GetTimeLen()
		{
			return FLicenseKeyAccepted ? 1 : 0;
		}

		/// <summary>Days left of a time-limited licence: none is held.</summary>
		public static int GetRemainingDays()
		{
			return 0;
		}

		/// <summary>The licence checks inside the primitives: refuse while no licence key was accepted.</summary>
		public static void IntCheckA()
		{
			CheckLicenseKey(0);
		}

		public static void IntCheckB()
		{
			CheckLicenseKey(0);
		}

		/// <summary>The licence information that was loaded: empty, as no key was accepted.</summary>
		public static TElSwSLicenseInformation SwSGetLicense()
		{
			AcquireGlobalLock();
			try
			{
				if (FSwSLicense == null)
					FSwSLicense = new TElSwSLicenseInformation();
				return FSwSLicense;
			}
			finally
			{
				ReleaseGlobalLock();
			}
		}

		public static void SwSPushInteger(ArrayList Stack, int Value)
		{
			Stack.Add(Value);
		}

		public static void SwSPushString(ArrayList Stack, string Value)
		{
			Stack.Add(Value);
		}

		public static void SwSPushByteArray(ArrayList Stack, byte[] Value)
		{
			Stack.Add(CloneArray(Value));
		}

		public static int SwSPopInteger(ArrayList Stack)
		{
			object o = SwSPop(Stack);
			return (o is int) ? (int)o : 0;
		}

		public static string SwSPopString(ArrayList Stack)
		{
			return SwSPop(Stack) as string ?? "";
		}

		public static byte[] SwSPopByteArray(ArrayList Stack)
		{
			return SwSPop(Stack) as byte[] ?? EmptyArray();
		}

		private static object SwSPop(ArrayList Stack)
		{
			if (Stack == null || Stack.Count == 0)
				return null;
			object Result = Stack[Stack.Count - 1];
			Stack.RemoveAt(Stack.Count - 1);
			return Result;
		}

		#endregion

		#region Global lock, global objects, exceptions

		private static readonly object FGlobalLock = new object();
		private static readonly ArrayList FGlobalObjects = new ArrayList();
		private static TElCustomExceptionHandler FExceptionHandler = new TElStandardExceptionHandler();

		public static void AcquireGlobalLock()
		{
			Monitor.Enter(FGlobalLock);
		}

		public static void ReleaseGlobalLock()
		{
			Monitor.Exit(FGlobalLock);
		}

		/// <summary>Keeps a library-wide object alive until the process ends.</summary>
		public static void RegisterGlobalObject(object Obj)
		{
			lock (FGlobalObjects)
				if (!FGlobalObjects.Contains(Obj))
					FGlobalObjects.Add(Obj);
		}

		public static void UnregisterGlobalObject(object Obj)
		{
			lock (FGlobalObjects)
				FGlobalObjects.Remove(Obj);
		}

		/// <summary>True when the caller must rethrow E (asks the installed exception handler).</summary>
		public static bool DefaultExceptionHandler(Exception E)
		{
			return FExceptionHandler.HandleException(E);
		}

		public static class SBUtilsCore
		{
			public static bool DefaultExceptionHandler(Exception E)
			{
				return __Global.DefaultExceptionHandler(E);
			}
		}

		public static Delegate CombineDelegates(Delegate A, Delegate B)
		{
			return Delegate.Combine(A, B);
		}

		public static Delegate RemoveDelegates(Delegate A, Delegate B)
		{
			return Delegate.Remove(A, B);
		}

		public static void FreeAndNil(ref object Obj)
		{
			object Tmp = Obj;
			Obj = null;
			IDisposable d = Tmp as IDisposable;
			if (d != null)
				d.Dispose();
		}

		#endregion

		#region ASN.1 tags

		public const int SB_ASN1_INTEGER = 0x02;
		public const int SB_ASN1_OCTSTRING = 0x04;
		public const int SB_ASN1_OCTET_STRING = 0x04;
		public const int SB_ASN1_OBJECT = 0x06;
		public const int SB_ASN1_UTF8_STRING = 0x0C;
		public const int SB_ASN1_GENERALIZED_TIME = 0x18;
		public const int SB_ASN1_SEQUENCE = 0x30;

		public static void FreeAndNil<T>(ref T Obj) where T : class
		{
			object Tmp = Obj;
			FreeAndNil(ref Tmp);
			Obj = null;
		}

		#endregion

		#region Arrays

		public static byte[] EmptyArray()
		{
			return new byte[0];
		}

		public static T[] EmptyArray<T>()
		{
			return new T[0];
		}

		public static void SetLength<T>(ref T[] Arr, int NewLength)
		{
			if (NewLength < 0)
				NewLength = 0;
			if (Arr == null)
				Arr = new T[NewLength];
			else if (Arr.Length != NewLength)
				Array.Resize(ref Arr, NewLength);
		}

		public static void SetLength(ref string S, int NewLength)
		{
			if (S == null)
				S = "";
			S = S.Length >= NewLength ? S.Substring(0, NewLength) : S.PadRight(NewLength, '\0');
		}

		public static int Length(byte[] Arr)
		{
			return Arr == null ? 0 : Arr.Length;
		}

		public static int Length(string S)
		{
			return S == null ? 0 : S.Length;
		}

		public static int Length(Array Arr)
		{
			return Arr == null ? 0 : Arr.Length;
		}

		public static int GetLength(byte[] Arr)
		{
			return Arr == null ? 0 : Arr.Length;
		}

		public static int GetLength(Array Arr)
		{
			return Arr == null ? 0 : Arr.Length;
		}

		public static int ArrayLength(byte[] Arr)
		{
			return Arr == null ? 0 : Arr.Length;
		}

		public static int ConstLength(SBConstants.TByteArrayConst Arr)
		{
			return Arr.Data == null ? 0 : Arr.Data.Length;
		}

		public static int ConstLength(byte[] Arr)
		{
			return Arr == null ? 0 : Arr.Length;
		}

		public static int StringLength(string S)
		{
			return S == null ? 0 : S.Length;
		}

		/// <summary>Wipes the array (it may hold key material) and sets it to an empty one.</summary>
		public static void ReleaseArray(ref byte[] Arr)
		{
			ReleaseArray(ref Arr, true);
		}

		public static void ReleaseArray(ref byte[] Arr, bool Zeroize)
		{
			if (Arr != null && Zeroize)
				Array.Clear(Arr, 0, Arr.Length);
			Arr = EmptyArray();
		}

		public static void ReleaseArray<T>(ref T[] Arr)
		{
			Arr = new T[0];
		}

		public static void ReleaseArrays(ref byte[] A1, ref byte[] A2)
		{
			ReleaseArray(ref A1);
			ReleaseArray(ref A2);
		}

		public static void ReleaseArrays(ref byte[] A1, ref byte[] A2, ref byte[] A3)
		{
			ReleaseArrays(ref A1, ref A2);
			ReleaseArray(ref A3);
		}

		public static void ReleaseArrays(ref byte[] A1, ref byte[] A2, ref byte[] A3, ref byte[] A4)
		{
			ReleaseArrays(ref A1, ref A2, ref A3);
			ReleaseArray(ref A4);
		}

		public static void ReleaseArrays(ref byte[] A1, ref byte[] A2, ref byte[] A3, ref byte[] A4, ref byte[] A5)
		{
			ReleaseArrays(ref A1, ref A2, ref A3, ref A4);
			ReleaseArray(ref A5);
		}

		public static void ReleaseArrays(ref byte[] A1, ref byte[] A2, ref byte[] A3, ref byte[] A4, ref byte[] A5, ref byte[] A6)
		{
			ReleaseArrays(ref A1, ref A2, ref A3, ref A4, ref A5);
			ReleaseArray(ref A6);
		}

		public static void ReleaseArrays(ref byte[] A1, ref byte[] A2, ref byte[] A3, ref byte[] A4, ref byte[] A5, ref byte[] A6, ref byte[] A7)
		{
			ReleaseArrays(ref A1, ref A2, ref A3, ref A4, ref A5, ref A6);
			ReleaseArray(ref A7);
		}

		public static void ReleaseArrays(ref byte[] A1, ref byte[] A2, ref byte[] A3, ref byte[] A4, ref byte[] A5, ref byte[] A6, ref byte[] A7, ref byte[] A8)
		{
			ReleaseArrays(ref A1, ref A2, ref A3, ref A4, ref A5, ref A6, ref A7);
			ReleaseArray(ref A8);
		}

		public static void ReleaseArrays(ref byte[] A1, ref byte[] A2, ref byte[] A3, ref byte[] A4, ref byte[] A5, ref byte[] A6, ref byte[] A7, ref byte[] A8, ref byte[] A9)
		{
			ReleaseArrays(ref A1, ref A2, ref A3, ref A4, ref A5, ref A6, ref A7, ref A8);
			ReleaseArray(ref A9);
		}

		public static void ReleaseString(ref string S)
		{
			S = "";
		}

		public static void ReleaseString(ref string S, bool Zeroize)
		{
			S = "";
		}

		public static void ReleaseString(ref byte[] S)
		{
			S = EmptyArray();
		}

		public static void ReleaseString(ref byte[] S, bool Zeroize)
		{
			ReleaseArray(ref S, Zeroize);
		}

		public static void ReleaseArray(ref Array Arr)
		{
			if (Arr != null)
				Arr = Array.CreateInstance(Arr.GetType().GetElementType(), 0);
		}

		public static byte[] CloneArray(byte[] Arr)
		{
			if (Arr == null)
				return EmptyArray();
			return (byte[])Arr.Clone();
		}

		public static byte[] CloneArray(byte[] Arr, int StartIndex, int Count)
		{
			if (Arr == null || Count <= 0)
				return EmptyArray();
			byte[] Result = new byte[Count];
			Buffer.BlockCopy(Arr, StartIndex, Result, 0, Count);
			return Result;
		}

		public static T[] CloneArray<T>(T[] Arr)
		{
			return Arr == null ? new T[0] : (T[])Arr.Clone();
		}

		public static T[] CloneArray<T>(T[] Arr, int StartIndex, int Count)
		{
			if (Arr == null || Count <= 0)
				return new T[0];
			T[] Result = new T[Count];
			Array.Copy(Arr, StartIndex, Result, 0, Count);
			return Result;
		}

		public static byte[] SubArray(byte[] Arr, int StartIndex, int Count)
		{
			return CloneArray(Arr, StartIndex, Count);
		}

		public static void SBMove(byte[] Src, int SrcIndex, byte[] Dst, int DstIndex, int Count)
		{
			if (Count > 0)
				Buffer.BlockCopy(Src, SrcIndex, Dst, DstIndex, Count);
		}

		public static void SBMove<T>(T[] Src, int SrcIndex, T[] Dst, int DstIndex, int Count)
		{
			if (Count > 0)
				Array.Copy(Src, SrcIndex, Dst, DstIndex, Count);
		}

		public static void SBMove(Array Src, int SrcIndex, Array Dst, int DstIndex, int Count)
		{
			if (Count > 0)
				Buffer.BlockCopy(Src, SrcIndex, Dst, DstIndex, Count); // counts bytes, like a Move: a byte block lands in the words of a uint[] block
		}

		public static bool CompareContent(byte[] A, byte[] B)
		{
			int LA = Length(A), LB = Length(B);
			if (LA != LB)
				return false;
			for (int i = 0; i < LA; i++)
				if (A[i] != B[i])
					return false;
			return true;
		}

		public static bool CompareContent(byte[] A, int AStart, int ACount, byte[] B)
		{
			return CompareContent(A, AStart, ACount, B, 0, Length(B));
		}

		public static bool CompareContent(byte[] A, int AStart, int ACount, byte[] B, int BStart, int BCount)
		{
			if (ACount != BCount || AStart + ACount > Length(A) || BStart + BCount > Length(B))
				return false;
			for (int i = 0; i < ACount; i++)
				if (A[AStart + i] != B[BStart + i])
					return false;
			return true;
		}

		public static bool CompareMem(byte[] A, byte[] B)
		{
			return CompareContent(A, B);
		}

		public static bool CompareMem(byte[] A, int AOffset, byte[] B, int BOffset)
		{
			return CompareMem(A, AOffset, B, BOffset, Math.Min(Length(A) - AOffset, Length(B) - BOffset));
		}

		public static bool CompareMem(byte[] A, int AOffset, byte[] B, int BOffset, int Size)
		{
			if (AOffset + Size > Length(A) || BOffset + Size > Length(B))
				return false;
			for (int i = 0; i < Size; i++)
				if (A[AOffset + i] != B[BOffset + i])
					return false;
			return true;
		}

		/// <summary>Lexicographic comparison: -1, 0 or 1.</summary>
		public static int CompareArrays(byte[] A, byte[] B)
		{
			int LA = Length(A), LB = Length(B);
			for (int i = 0; i < Math.Min(LA, LB); i++)
				if (A[i] != B[i])
					return A[i] < B[i] ? -1 : 1;
			return LA == LB ? 0 : (LA < LB ? -1 : 1);
		}

		public static bool ArrayStartsWith(byte[] Arr, byte[] Prefix)
		{
			return Length(Prefix) <= Length(Arr) && CompareMem(Arr, 0, Prefix, 0, Length(Prefix));
		}

		public static byte[] SBConcatArrays(byte[] A, byte[] B)
		{
			byte[] Result = new byte[Length(A) + Length(B)];
			SBMove(A, 0, Result, 0, Length(A));
			SBMove(B, 0, Result, Length(A), Length(B));
			return Result;
		}

		public static byte[] SBConcatArrays(byte A, byte[] B)
		{
			return SBConcatArrays(new byte[] { A }, B);
		}

		public static byte[] SBConcatArrays(byte[] A, byte B)
		{
			return SBConcatArrays(A, new byte[] { B });
		}

		public static byte[] SBConcatArrays(byte A, byte B, byte[] C)
		{
			return SBConcatArrays(new byte[] { A, B }, C);
		}

		public static byte[] SBConcatArrays(byte[] A, byte[] B, byte[] C)
		{
			return SBConcatArrays(SBConcatArrays(A, B), C);
		}

		public static byte[] SBConcatMultipleArrays(byte[][] Arrays)
		{
			int Size = 0;
			foreach (byte[] a in Arrays)
				Size += Length(a);
			byte[] Result = new byte[Size];
			int Pos = 0;
			foreach (byte[] a in Arrays)
			{
				SBMove(a, 0, Result, Pos, Length(a));
				Pos += Length(a);
			}
			return Result;
		}

		public static void FillChar(byte[] Arr, int Count, byte Value)
		{
			FillChar(Arr, Count, Value, 0);
		}

		public static void FillChar(byte[] Arr, int Count, byte Value, int StartIndex)
		{
			for (int i = 0; i < Count; i++)
				Arr[StartIndex + i] = Value;
		}

		public static void FillByteArray(byte[] Arr, byte Value)
		{
			FillByteArray(Arr, 0, Length(Arr), Value);
		}

		public static void FillByteArray(byte[] Arr, int StartIndex, int Count, byte Value)
		{
			for (int i = 0; i < Count; i++)
				Arr[StartIndex + i] = Value;
		}

		public static void ZeroMemory(byte[] Arr)
		{
			if (Arr != null)
				Array.Clear(Arr, 0, Arr.Length);
		}

		public static void ZeroMemory(byte[] Arr, int StartIndex, int Count)
		{
			if (Arr != null && Count > 0)
				Array.Clear(Arr, StartIndex, Count);
		}

		public static void ZeroMemory(Array Arr)
		{
			if (Arr != null)
				Array.Clear(Arr, 0, Arr.Length);
		}

		public static byte[] ZeroArray(int Size)
		{
			return new byte[Size];
		}

		public static byte[] ChangeByteOrder(byte[] Arr)
		{
			byte[] Result = CloneArray(Arr);
			Array.Reverse(Result);
			return Result;
		}

		public static byte[] TrimLeadingZeros(byte[] Arr)
		{
			int i = 0;
			while (i < Length(Arr) - 1 && Arr[i] == 0)
				i++;
			return CloneArray(Arr, i, Length(Arr) - i);
		}

		public static byte[] TrimZeros(byte[] Arr)
		{
			return TrimLeadingZeros(Arr);
		}

		/// <summary>Count bytes of Arr preceded by leading zero bytes up to Size bytes in total.</summary>
		public static byte[] PrefixByteArray(byte[] Arr, int Count, int Size)
		{
			byte[] Result = new byte[Math.Max(Size, Count)];
			SBMove(Arr, 0, Result, Result.Length - Count, Count);
			return Result;
		}

		/// <summary>Count bytes of Arr followed by zero bytes up to Size bytes in total.</summary>
		public static byte[] SuffixByteArray(byte[] Arr, int Count, int Size)
		{
			byte[] Result = new byte[Math.Max(Size, Count)];
			SBMove(Arr, 0, Result, 0, Count);
			return Result;
		}

		/// <summary>Number of significant bits in Count bytes of Buffer from Index (big-endian).</summary>
		public static int BufferBitCount(byte[] Buffer, int Index, int Count)
		{
			int i = 0;
			while (i < Count && Buffer[Index + i] == 0)
				i++;
			if (i == Count)
				return 0;
			int Bits = (Count - i - 1) * 8;
			byte b = Buffer[Index + i];
			while (b != 0)
			{
				Bits++;
				b >>= 1;
			}
			return Bits;
		}

		/// <summary>Delphi's High(): the last index of the array.</summary>
		public static int getHigh(Array Arr)
		{
			return (Arr == null ? 0 : Arr.Length) - 1;
		}

		/// <summary>DSA/ECDSA signature as DER SEQUENCE { INTEGER r, INTEGER s }. BlobSize: capacity in, size needed out.</summary>
		public static bool EncodeDSASignature(byte[] R, byte[] S, ref byte[] Blob, ref int BlobSize)
		{
			byte[] IR = DerInteger(R), IS = DerInteger(S);
			byte[] Body = SBConcatArrays(IR, IS);
			byte[] Result = SBConcatArrays(SBConcatArrays(new byte[] { 0x30 }, DerLength(Body.Length)), Body);
			bool Fits = BlobSize >= Result.Length && Length(Blob) >= Result.Length;
			if (Fits)
				SBMove(Result, 0, Blob, 0, Result.Length);
			BlobSize = Result.Length;
			return Fits;
		}

		/// <summary>r and s of a DER DSA/ECDSA signature, without leading zero bytes. RSize/SSize: capacity in, size out.</summary>
		public static bool DecodeDSASignature(byte[] Blob, ref byte[] R, ref int RSize, ref byte[] S, ref int SSize)
		{
			int Pos = 0;
			int Len;
			if (!DerHeader(Blob, ref Pos, 0x30, out Len))
				return false;
			byte[] VR, VS;
			if (!DerIntegerValue(Blob, ref Pos, out VR) || !DerIntegerValue(Blob, ref Pos, out VS))
				return false;
			bool Fits = RSize >= VR.Length && SSize >= VS.Length && Length(R) >= VR.Length && Length(S) >= VS.Length;
			if (Fits)
			{
				SBMove(VR, 0, R, 0, VR.Length);
				SBMove(VS, 0, S, 0, VS.Length);
			}
			RSize = VR.Length;
			SSize = VS.Length;
			return Fits;
		}

		private static byte[] DerLength(int Len)
		{
			if (Len < 0x80)
				return new byte[] { (byte)Len };
			byte[] L = TrimLeadingZeros(GetByteArrayFromDWordBE((uint)Len));
			return SBConcatArrays((byte)(0x80 | L.Length), L);
		}

		private static byte[] DerInteger(byte[] Value)
		{
			byte[] V = Length(Value) == 0 ? new byte[] { 0 } : TrimLeadingZeros(Value);
			if ((V[0] & 0x80) != 0)
				V = SBConcatArrays((byte)0, V);
			return SBConcatArrays(SBConcatArrays(new byte[] { 0x02 }, DerLength(V.Length)), V);
		}

		private static bool DerHeader(byte[] Blob, ref int Pos, byte Tag, out int Len)
		{
			Len = 0;
			if (Pos + 2 > Length(Blob) || Blob[Pos] != Tag)
				return false;
			int L = Blob[Pos + 1];
			Pos += 2;
			if ((L & 0x80) != 0)
			{
				int n = L & 0x7F;
				if (n == 0 || n > 4 || Pos + n > Blob.Length)
					return false;
				L = 0;
				for (int i = 0; i < n; i++)
					L = (L << 8) | Blob[Pos++];
			}
			Len = L;
			return Pos + Len <= Blob.Length;
		}

		private static bool DerIntegerValue(byte[] Blob, ref int Pos, out byte[] Value)
		{
			int Len;
			Value = null;
			if (!DerHeader(Blob, ref Pos, 0x02, out Len) || Len == 0)
				return false;
			Value = TrimLeadingZeros(CloneArray(Blob, Pos, Len));
			Pos += Len;
			return true;
		}

		public static byte[] GetMemoryStreamBuffer(System.IO.MemoryStream Stream)
		{
			return Stream.ToArray();
		}

		#endregion

		#region Strings and bytes

		/// <summary>One byte per character (low byte), as Delphi's AnsiString.</summary>
		public static byte[] BytesOfString(string S)
		{
			if (S == null)
				return EmptyArray();
			byte[] Result = new byte[S.Length];
			for (int i = 0; i < S.Length; i++)
				Result[i] = (byte)S[i];
			return Result;
		}

		public static string StringOfBytes(byte[] Arr)
		{
			return StringOfBytes(Arr, 0, Length(Arr));
		}

		public static string StringOfBytes(byte[] Arr, int StartIndex, int Count)
		{
			if (Arr == null || Count <= 0)
				return "";
			StringBuilder Sb = new StringBuilder(Count);
			for (int i = 0; i < Count; i++)
				Sb.Append((char)Arr[StartIndex + i]);
			return Sb.ToString();
		}

		/// <summary>A string that already holds one byte per character.</summary>
		public static string StringOfBytes(string S)
		{
			return S ?? "";
		}

		public static byte[] CreateByteArrayConst(string S)
		{
			return BytesOfString(S);
		}

		public static byte[] AnsiStringOfBytes(byte[] Arr)
		{
			return CloneArray(Arr);
		}

		public static byte[] BytesOfAnsiString(byte[] Arr)
		{
			return CloneArray(Arr);
		}

		public static byte[] WideBytesOf(string S)
		{
			return S == null ? EmptyArray() : Encoding.Unicode.GetBytes(S);
		}

		public static string WideStringOf(byte[] Arr)
		{
			return Arr == null ? "" : Encoding.Unicode.GetString(Arr);
		}

		public static char[] ByteArrayToCharArray(byte[] Arr)
		{
			char[] Result = new char[Length(Arr)];
			for (int i = 0; i < Result.Length; i++)
				Result[i] = (char)Arr[i];
			return Result;
		}

		/// <summary>Delphi's Val: the integer in S (decimal, or hex after '$'), Code 0 or the 1-based position of the first bad character.</summary>
		public static void Val(string S, ref int Value, ref int Code)
		{
			S = S ?? "";
			int i = 0, Sign = 1, Base = 10;
			long V = 0;
			while (i < S.Length && S[i] == ' ')
				i++;
			if (i < S.Length && (S[i] == '-' || S[i] == '+'))
				Sign = S[i++] == '-' ? -1 : 1;
			if (i < S.Length && S[i] == '$')
			{
				Base = 16;
				i++;
			}
			int Start = i;
			for (; i < S.Length; i++)
			{
				int d = Uri.IsHexDigit(S[i]) ? Convert.ToInt32(S[i].ToString(), 16) : 99;
				if (d >= Base)
					break;
				V = V * Base + d;
			}
			if (i == Start || i < S.Length)
			{
				Code = i + 1;
				return;
			}
			Value = (int)(Sign * V);
			Code = 0;
		}

		public static int CompareStr(string A, string B)
		{
			return string.CompareOrdinal(A, B);
		}

		public static string IntToHex(int Value, int Digits)
		{
			return Value.ToString("X" + Digits.ToString());
		}

		public static string IntToHex(long Value, int Digits)
		{
			return Value.ToString("X" + Digits.ToString());
		}

		public static string SBBoolToStr(bool Value)
		{
			return Value ? "True" : "False";
		}

		/// <summary>Upper-case hex of the bytes.</summary>
		public static string BinaryToString(byte[] Buffer)
		{
			return BinaryToString(Buffer, 0, Length(Buffer));
		}

		public static string BinaryToString(byte[] Buffer, int Start, int Count)
		{
			StringBuilder Sb = new StringBuilder(Count * 2);
			for (int i = 0; i < Count; i++)
				Sb.Append(Buffer[Start + i].ToString("X2"));
			return Sb.ToString();
		}

		/// <summary>Hex digits (other characters ignored) into Buffer; Size gets the byte count, false if too small.</summary>
		public static bool StringToBinary(string S, ref byte[] Buffer, ref int Size)
		{
			StringBuilder Hex = new StringBuilder();
			foreach (char c in S ?? "")
				if (Uri.IsHexDigit(c))
					Hex.Append(c);
			if (Hex.Length % 2 != 0)
				Hex.Insert(0, '0');
			int Needed = Hex.Length / 2;
			if (Buffer == null || Size < Needed || Buffer.Length < Needed)
			{
				Size = Needed;
				return false;
			}
			for (int i = 0; i < Needed; i++)
				Buffer[i] = Convert.ToByte(Hex.ToString(i * 2, 2), 16);
			Size = Needed;
			return true;
		}

		public static string BeautifyBinaryString(string S, char Separator)
		{
			StringBuilder Sb = new StringBuilder();
			for (int i = 0; i < S.Length; i += 2)
			{
				if (i > 0)
					Sb.Append(Separator);
				Sb.Append(S, i, Math.Min(2, S.Length - i));
			}
			return Sb.ToString();
		}

		public static string GenerateGUID()
		{
			return Guid.NewGuid().ToString("B").ToUpper();
		}

		public static int Min(int A, int B)
		{
			return A < B ? A : B;
		}

		public static long Min(long A, long B)
		{
			return A < B ? A : B;
		}

		public static uint Min(uint A, uint B)
		{
			return A < B ? A : B;
		}

		public static int Max(int A, int B)
		{
			return A > B ? A : B;
		}

		public static long Max(long A, long B)
		{
			return A > B ? A : B;
		}

		#endregion

		#region Byte order

		public static ushort SwapUInt16(ushort Value)
		{
			return (ushort)((Value >> 8) | (Value << 8));
		}

		/// <summary>Writes Value big-endian into a new 2-byte Buffer.</summary>
		public static void SwapUInt16(ushort Value, ref byte[] Buffer)
		{
			Buffer = new byte[] { (byte)(Value >> 8), (byte)Value };
		}

		/// <summary>Writes Value big-endian into Buffer at Index and advances Index.</summary>
		public static void SwapUInt16(ushort Value, ref byte[] Buffer, ref int Index)
		{
			Buffer[Index] = (byte)(Value >> 8);
			Buffer[Index + 1] = (byte)Value;
			Index += 2;
		}

		/// <summary>Reads a big-endian 16-bit value from Buffer at Index.</summary>
		public static ushort SwapUInt16(byte[] Buffer, uint Index)
		{
			return GetWordBEFromByteArray(Buffer, (int)Index);
		}

		public static uint SwapUInt32(uint Value)
		{
			return (Value >> 24) | ((Value >> 8) & 0xFF00) | ((Value << 8) & 0xFF0000) | (Value << 24);
		}

		/// <summary>Reads a big-endian 32-bit value from Buffer at Index.</summary>
		public static uint SwapUInt32(byte[] Buffer, uint Index)
		{
			return GetDWordBEFromByteArray(Buffer, (int)Index);
		}

		public static void SwapUInt32(uint Value, ref byte[] Buffer)
		{
			Buffer = GetByteArrayFromDWordBE(Value);
		}

		public static void SwapUInt32(uint Value, ref byte[] Buffer, ref int Index)
		{
			GetByteArrayFromDWordBE(Value, Buffer, Index);
			Index += 4;
		}

		public static ulong SwapUInt64(ulong Value)
		{
			return ((ulong)SwapUInt32((uint)Value) << 32) | SwapUInt32((uint)(Value >> 32));
		}

		public static int SwapSomeInt(int Value)
		{
			return (int)SwapUInt32((uint)Value);
		}

		public static void SwapBigEndianDWords(ref byte[] Buffer)
		{
			for (int i = 0; i + 3 < Length(Buffer); i += 4)
			{
				byte t = Buffer[i]; Buffer[i] = Buffer[i + 3]; Buffer[i + 3] = t;
				t = Buffer[i + 1]; Buffer[i + 1] = Buffer[i + 2]; Buffer[i + 2] = t;
			}
		}

		public static byte[] GetBytes8(byte Value)
		{
			return new byte[] { Value };
		}

		public static byte[] GetBytes16(ushort Value)
		{
			return GetByteArrayFromWordBE(Value);
		}

		/// <summary>Big-endian bytes of Value.</summary>
		public static byte[] GetBytes32(uint Value)
		{
			return GetByteArrayFromDWordBE(Value);
		}

		public static void GetBytes32(uint Value, ref byte[] Buffer, int Index)
		{
			GetByteArrayFromDWordBE(Value, Buffer, Index);
		}

		public static byte[] GetBytes64(long Value)
		{
			return GetByteArrayFromInt64BE(Value);
		}

		public static void GetBytes64(long Value, ref byte[] Buffer, int Index)
		{
			for (int i = 0; i < 8; i++)
				Buffer[Index + i] = (byte)(Value >> (56 - 8 * i));
		}

		public static byte[] GetByteArrayFromByte(byte Value)
		{
			return new byte[] { Value };
		}

		public static byte[] GetByteArrayFromWordBE(ushort Value)
		{
			return new byte[] { (byte)(Value >> 8), (byte)Value };
		}

		public static void GetByteArrayFromWordBE(ushort Value, byte[] Buffer, int Index)
		{
			Buffer[Index] = (byte)(Value >> 8);
			Buffer[Index + 1] = (byte)Value;
		}

		public static byte[] GetByteArrayFromWordLE(ushort Value)
		{
			return new byte[] { (byte)Value, (byte)(Value >> 8) };
		}

		public static void GetByteArrayFromWordLE(ushort Value, byte[] Buffer, int Index)
		{
			Buffer[Index] = (byte)Value;
			Buffer[Index + 1] = (byte)(Value >> 8);
		}

		public static byte[] GetByteArrayFromDWordBE(uint Value)
		{
			byte[] Result = new byte[4];
			GetByteArrayFromDWordBE(Value, Result, 0);
			return Result;
		}

		public static void GetByteArrayFromDWordBE(uint Value, byte[] Buffer, int Index)
		{
			Buffer[Index] = (byte)(Value >> 24);
			Buffer[Index + 1] = (byte)(Value >> 16);
			Buffer[Index + 2] = (byte)(Value >> 8);
			Buffer[Index + 3] = (byte)Value;
		}

		public static byte[] GetByteArrayFromDWordLE(uint Value)
		{
			byte[] Result = new byte[4];
			GetByteArrayFromDWordLE(Value, Result, 0);
			return Result;
		}

		public static void GetByteArrayFromDWordLE(uint Value, byte[] Buffer, int Index)
		{
			Buffer[Index] = (byte)Value;
			Buffer[Index + 1] = (byte)(Value >> 8);
			Buffer[Index + 2] = (byte)(Value >> 16);
			Buffer[Index + 3] = (byte)(Value >> 24);
		}

		public static byte[] GetByteArrayFromInt64BE(long Value)
		{
			byte[] Result = new byte[8];
			GetBytes64(Value, ref Result, 0);
			return Result;
		}

		public static byte[] GetByteArrayFromInt64LE(long Value)
		{
			byte[] Result = new byte[8];
			GetByteArrayFromInt64LE(Value, Result, 0);
			return Result;
		}

		public static void GetByteArrayFromInt64LE(long Value, byte[] Buffer, int Index)
		{
			for (int i = 0; i < 8; i++)
				Buffer[Index + i] = (byte)(Value >> (8 * i));
		}

		public static ushort GetWordBEFromByteArray(byte[] Buffer, int Index)
		{
			return (ushort)((Buffer[Index] << 8) | Buffer[Index + 1]);
		}

		public static ushort GetWordLEFromByteArray(byte[] Buffer, int Index)
		{
			return (ushort)(Buffer[Index] | (Buffer[Index + 1] << 8));
		}

		public static uint GetDWordBEFromByteArray(byte[] Buffer, int Index)
		{
			return ((uint)Buffer[Index] << 24) | ((uint)Buffer[Index + 1] << 16) | ((uint)Buffer[Index + 2] << 8) | Buffer[Index + 3];
		}

		public static uint GetDWordLEFromByteArray(byte[] Buffer, int Index)
		{
			return Buffer[Index] | ((uint)Buffer[Index + 1] << 8) | ((uint)Buffer[Index + 2] << 16) | ((uint)Buffer[Index + 3] << 24);
		}

		public static long GetInt64BEFromByteArray(byte[] Buffer, int Index)
		{
			return ((long)GetDWordBEFromByteArray(Buffer, Index) << 32) | GetDWordBEFromByteArray(Buffer, Index + 4);
		}

		public static long GetInt64LEFromByteArray(byte[] Buffer, int Index)
		{
			return ((long)GetDWordLEFromByteArray(Buffer, Index + 4) << 32) | GetDWordLEFromByteArray(Buffer, Index);
		}

		/// <summary>Writes Value big-endian at Index, growing Buffer when needed.</summary>
		public static void PlaceIntToByteArray(ref byte[] Buffer, int Index, uint Value)
		{
			if (Length(Buffer) < Index + 4)
				SetLength(ref Buffer, Index + 4);
			GetByteArrayFromDWordBE(Value, Buffer, Index);
		}

		public static int StreamReadInt(System.IO.Stream Stream)
		{
			byte[] Buf = new byte[4];
			int Read = 0;
			while (Read < 4)
			{
				int n = Stream.Read(Buf, Read, 4 - Read);
				if (n <= 0)
					throw new System.IO.EndOfStreamException();
				Read += n;
			}
			return (int)GetDWordBEFromByteArray(Buf, 0);
		}

		#endregion

		#region Digests

		public static byte[] DigestToByteArray128(SBTypes.TMessageDigest128 Digest)
		{
			byte[] Result = new byte[16];
			GetByteArrayFromDWordLE(Digest.A, Result, 0);
			GetByteArrayFromDWordLE(Digest.B, Result, 4);
			GetByteArrayFromDWordLE(Digest.C, Result, 8);
			GetByteArrayFromDWordLE(Digest.D, Result, 12);
			return Result;
		}

		public static byte[] DigestToBinary128(SBTypes.TMessageDigest128 Digest)
		{
			return DigestToByteArray128(Digest);
		}

		public static string DigestToStr128(SBTypes.TMessageDigest128 Digest, bool LowerCase)
		{
			string S = BinaryToString(DigestToByteArray128(Digest));
			return LowerCase ? S.ToLowerInvariant() : S;
		}

		public static byte[] DigestToByteArray160(SBTypes.TMessageDigest160 Digest)
		{
			return DWordsBE(Digest.A, Digest.B, Digest.C, Digest.D, Digest.E);
		}

		public static byte[] DigestToBinary160(SBTypes.TMessageDigest160 Digest)
		{
			return DigestToByteArray160(Digest);
		}

		public static void BinaryToDigest(byte[] Buffer, ref SBTypes.TMessageDigest160 Digest)
		{
			Digest.A = GetDWordBEFromByteArray(Buffer, 0);
			Digest.B = GetDWordBEFromByteArray(Buffer, 4);
			Digest.C = GetDWordBEFromByteArray(Buffer, 8);
			Digest.D = GetDWordBEFromByteArray(Buffer, 12);
			Digest.E = GetDWordBEFromByteArray(Buffer, 16);
		}

		public static bool StrToDigest160(string S, ref SBTypes.TMessageDigest160 Digest)
		{
			byte[] Buf = new byte[20];
			int Size = 20;
			if (!StringToBinary(S, ref Buf, ref Size) || Size != 20)
				return false;
			BinaryToDigest(Buf, ref Digest);
			return true;
		}

		public static byte[] DigestToByteArray224(SBTypes.TMessageDigest224 Digest)
		{
			return DWordsBE(Digest.A1, Digest.B1, Digest.C1, Digest.D1, Digest.A2, Digest.B2, Digest.C2);
		}

		public static byte[] DigestToByteArray256(SBTypes.TMessageDigest256 Digest)
		{
			return DWordsBE(Digest.A1, Digest.B1, Digest.C1, Digest.D1, Digest.A2, Digest.B2, Digest.C2, Digest.D2);
		}

		public static byte[] DigestToByteArray384(SBTypes.TMessageDigest384 Digest)
		{
			return QWordsBE(Digest.A, Digest.B, Digest.C, Digest.D, Digest.E, Digest.F);
		}

		public static byte[] DigestToByteArray512(SBTypes.TMessageDigest512 Digest)
		{
			return QWordsBE(Digest.A1, Digest.B1, Digest.C1, Digest.D1, Digest.A2, Digest.B2, Digest.C2, Digest.D2);
		}

		/// <summary>Output size in bits of a hash or MAC algorithm code (SB_ALGORITHM_DGST_*, SB_ALGORITHM_MAC_*, UMAC; an HMAC gives its hash's size), 0 for other codes.</summary>
		public static int GetDigestSizeBits(int Algorithm)
		{
			switch (Algorithm)
			{
				case SBConstants.__Global.SB_ALGORITHM_DGST_MD2:
				case SBConstants.__Global.SB_ALGORITHM_DGST_MD4:
				case SBConstants.__Global.SB_ALGORITHM_DGST_MD5:
				case SBConstants.__Global.SB_ALGORITHM_DGST_BLAKE2S_128:
				case SBConstants.__Global.SB_ALGORITHM_DGST_POLY1305:
				case SBConstants.__Global.SB_ALGORITHM_MAC_HMACMD5:
				case SBConstants.__Global.SB_ALGORITHM_MAC_HMACBLAKE2S_128:
				case SBConstants.__Global.SB_ALGORITHM_UMAC128:
				case SBConstants.__Global.SB_ALGORITHM_MAC_POLY1305:
					return 128;
				case SBConstants.__Global.SB_ALGORITHM_DGST_SHA1:
				case SBConstants.__Global.SB_ALGORITHM_DGST_RIPEMD160:
				case SBConstants.__Global.SB_ALGORITHM_DGST_BLAKE2S_160:
				case SBConstants.__Global.SB_ALGORITHM_DGST_BLAKE2B_160:
				case SBConstants.__Global.SB_ALGORITHM_MAC_HMACSHA1:
				case SBConstants.__Global.SB_ALGORITHM_MAC_HMACRIPEMD:
				case SBConstants.__Global.SB_ALGORITHM_MAC_HMACBLAKE2S_160:
				case SBConstants.__Global.SB_ALGORITHM_MAC_HMACBLAKE2B_160:
					return 160;
				case SBConstants.__Global.SB_ALGORITHM_DGST_SHA224:
				case SBConstants.__Global.SB_ALGORITHM_DGST_SHA3_224:
				case SBConstants.__Global.SB_ALGORITHM_DGST_BLAKE2S_224:
				case SBConstants.__Global.SB_ALGORITHM_MAC_HMACSHA224:
				case SBConstants.__Global.SB_ALGORITHM_MAC_HMACSHA3_224:
				case SBConstants.__Global.SB_ALGORITHM_MAC_HMACBLAKE2S_224:
					return 224;
				case SBConstants.__Global.SB_ALGORITHM_DGST_SHA256:
				case SBConstants.__Global.SB_ALGORITHM_DGST_SHA3_256:
				case SBConstants.__Global.SB_ALGORITHM_DGST_BLAKE2S_256:
				case SBConstants.__Global.SB_ALGORITHM_DGST_BLAKE2B_256:
				case SBConstants.__Global.SB_ALGORITHM_DGST_GOST_R3411_1994:
				case SBConstants.__Global.SB_ALGORITHM_DGST_SHAKE_128:
				case SBConstants.__Global.SB_ALGORITHM_MAC_HMACSHA256:
				case SBConstants.__Global.SB_ALGORITHM_MAC_HMACSHA3_256:
				case SBConstants.__Global.SB_ALGORITHM_MAC_HMACBLAKE2S_256:
				case SBConstants.__Global.SB_ALGORITHM_MAC_HMACBLAKE2B_256:
				case SBConstants.__Global.SB_ALGORITHM_HMAC_GOST_R3411_1994:
					return 256;
				case SBConstants.__Global.SB_ALGORITHM_DGST_SHA384:
				case SBConstants.__Global.SB_ALGORITHM_DGST_SHA3_384:
				case SBConstants.__Global.SB_ALGORITHM_DGST_BLAKE2B_384:
				case SBConstants.__Global.SB_ALGORITHM_MAC_HMACSHA384:
				case SBConstants.__Global.SB_ALGORITHM_MAC_HMACSHA3_384:
				case SBConstants.__Global.SB_ALGORITHM_MAC_HMACBLAKE2B_384:
					return 384;
				case SBConstants.__Global.SB_ALGORITHM_DGST_SHA512:
				case SBConstants.__Global.SB_ALGORITHM_DGST_SHA3_512:
				case SBConstants.__Global.SB_ALGORITHM_DGST_BLAKE2B_512:
				case SBConstants.__Global.SB_ALGORITHM_DGST_WHIRLPOOL:
				case SBConstants.__Global.SB_ALGORITHM_DGST_SHAKE_256:
				case SBConstants.__Global.SB_ALGORITHM_MAC_HMACSHA512:
				case SBConstants.__Global.SB_ALGORITHM_MAC_HMACSHA3_512:
				case SBConstants.__Global.SB_ALGORITHM_MAC_HMACBLAKE2B_512:
					return 512;
				case SBConstants.__Global.SB_ALGORITHM_DGST_CRC32:
				case SBConstants.__Global.SB_ALGORITHM_UMAC32:
				case SBConstants.__Global.SB_ALGORITHM_MAC_GOST_28147_1989:
					return 32;
				case SBConstants.__Global.SB_ALGORITHM_DGST_SSL3:
					return 288;
				case SBConstants.__Global.SB_ALGORITHM_UMAC64:
					return 64;
				case SBConstants.__Global.SB_ALGORITHM_UMAC96:
					return 96;
				default:
					return 0;
			}
		}

		public static bool CompareMD128(SBTypes.TMessageDigest128 A, SBTypes.TMessageDigest128 B)
		{
			return A.A == B.A && A.B == B.B && A.C == B.C && A.D == B.D;
		}

		public static bool CompareMD160(SBTypes.TMessageDigest160 A, SBTypes.TMessageDigest160 B)
		{
			return A.A == B.A && A.B == B.B && A.C == B.C && A.D == B.D && A.E == B.E;
		}

		private static byte[] DWordsBE(params uint[] Words)
		{
			byte[] Result = new byte[Words.Length * 4];
			for (int i = 0; i < Words.Length; i++)
				GetByteArrayFromDWordBE(Words[i], Result, i * 4);
			return Result;
		}

		private static byte[] QWordsBE(params ulong[] Words)
		{
			byte[] Result = new byte[Words.Length * 8];
			for (int i = 0; i < Words.Length; i++)
				GetBytes64((long)Words[i], ref Result, i * 8);
			return Result;
		}

		#endregion

		#region Date and time

		public static DateTime EmptyDateTime()
		{
			return DateTime.MinValue;
		}

		public static bool IsEmptyDateTime(DateTime Value)
		{
			return Value == DateTime.MinValue;
		}

		public static DateTime DateTimeNow()
		{
			return DateTime.Now;
		}

		public static DateTime DateTimeUtcNow()
		{
			return DateTime.UtcNow;
		}

		public static DateTime UTCNow()
		{
			return DateTime.UtcNow;
		}

		public static DateTime LocalTimeToUTCTime(DateTime Value)
		{
			return DateTime.SpecifyKind(Value, DateTimeKind.Local).ToUniversalTime();
		}

		public static DateTime UTCTimeToLocalTime(DateTime Value)
		{
			return DateTime.SpecifyKind(Value, DateTimeKind.Utc).ToLocalTime();
		}

		public static int DateTimeCompare(DateTime A, DateTime B)
		{
			return A.CompareTo(B);
		}

		public static bool DateTimeAfter(DateTime A, DateTime B)
		{
			return A > B;
		}

		public static bool DateTimeBefore(DateTime A, DateTime B)
		{
			return A < B;
		}

		public static bool DateTimeEquals(DateTime A, DateTime B)
		{
			return A == B;
		}

		public static DateTime DateTimeAddSeconds(DateTime Value, int Seconds)
		{
			return Value.AddSeconds(Seconds);
		}

		public static DateTime DateTimeAddMinutes(DateTime Value, int Minutes)
		{
			return Value.AddMinutes(Minutes);
		}

		public static DateTime DateTimeAddMillis(DateTime Value, int Millis)
		{
			return Value.AddMilliseconds(Millis);
		}

		public static int DateTimeGetYear(DateTime Value)
		{
			return Value.Year;
		}

		private static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Unspecified);

		public static long DateTimeToUnixTime(DateTime Value)
		{
			return (long)(Value - UnixEpoch).TotalSeconds;
		}

		public static DateTime UnixTimeToDateTime(long Value)
		{
			return UnixEpoch.AddSeconds(Value);
		}

		/// <summary>ASN.1 UTCTime text (YYMMDDHHMM[SS](Z|+hhmm|-hhmm)) to a UTC DateTime.</summary>
		public static DateTime UTCTimeToDateTime(string S)
		{
			return ASN1TimeToDateTime(S, 2);
		}

		public static DateTime UTCTimeToDateTime(string S, bool Unused)
		{
			return ASN1TimeToDateTime(S, 2);
		}

		/// <summary>ASN.1 GeneralizedTime text (YYYYMMDDHH[MM[SS[.fff]]][Z|+hhmm|-hhmm]) to a UTC DateTime.</summary>
		public static DateTime GeneralizedTimeToDateTime(string S)
		{
			return ASN1TimeToDateTime(S, 4);
		}

		private static DateTime ASN1TimeToDateTime(string S, int YearDigits)
		{
			S = (S ?? "").Trim();
			int p = 0;
			Func<int, int> Num = n =>
			{
				if (p + n > S.Length)
					throw new FormatException("Invalid time value");
				int v = int.Parse(S.Substring(p, n), System.Globalization.CultureInfo.InvariantCulture);
				p += n;
				return v;
			};
			int Year = Num(YearDigits);
			if (YearDigits == 2)
				Year += Year >= 50 ? 1900 : 2000;
			int Month = Num(2), Day = Num(2), Hour = Num(2), Minute = 0, Second = 0;
			double Fraction = 0;
			if (p + 2 <= S.Length && char.IsDigit(S[p]))
				Minute = Num(2);
			if (p + 2 <= S.Length && char.IsDigit(S[p]))
				Second = Num(2);
			if (p < S.Length && (S[p] == '.' || S[p] == ','))
			{
				int q = ++p;
				while (p < S.Length && char.IsDigit(S[p]))
					p++;
				if (p > q)
					Fraction = double.Parse("0." + S.Substring(q, p - q), System.Globalization.CultureInfo.InvariantCulture);
			}
			DateTime Result = new DateTime(Year, Month, Day, Hour, Minute, Second).AddSeconds(Fraction);
			if (p < S.Length && (S[p] == '+' || S[p] == '-'))
			{
				int Sign = S[p] == '+' ? 1 : -1;
				p++;
				int OffH = Num(2), OffM = p + 2 <= S.Length ? Num(2) : 0;
				Result = Result.AddMinutes(-Sign * (OffH * 60 + OffM));
			}
			return Result;
		}

		/// <summary>UTC DateTime to ASN.1 UTCTime text YYMMDDHHMMSSZ.</summary>
		public static string DateTimeToUTCTime(DateTime Value)
		{
			return Value.ToString("yyMMddHHmmss", System.Globalization.CultureInfo.InvariantCulture) + "Z";
		}

		public static string DateTimeToUTCTime(DateTime Value, bool Unused)
		{
			return DateTimeToUTCTime(Value);
		}

		/// <summary>UTC DateTime to ASN.1 GeneralizedTime text YYYYMMDDHHMMSSZ.</summary>
		public static string DateTimeToGeneralizedTime(DateTime Value)
		{
			return Value.ToString("yyyyMMddHHmmss", System.Globalization.CultureInfo.InvariantCulture) + "Z";
		}

		/// <summary>Parses a date written as in the current culture or as ISO yyyy-MM-dd.</summary>
		public static bool DateStrToDate(string S, ref DateTime Value)
		{
			DateTime D;
			if (DateTime.TryParse(S, System.Globalization.CultureInfo.CurrentCulture, System.Globalization.DateTimeStyles.None, out D)
				|| DateTime.TryParse(S, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out D))
			{
				Value = D;
				return true;
			}
			return false;
		}

		public static uint GetTickCount()
		{
			return (uint)Environment.TickCount;
		}

		public static uint TickDiff(uint Previous, uint Current)
		{
			return unchecked(Current - Previous);
		}

		public static int GetCurrentThreadID()
		{
			return Thread.CurrentThread.ManagedThreadId;
		}

		/// <summary>
		/// The library's seventh constant block (SBDCSec mixes it into its keyed hash). Its value is
		/// not in the bundled code and is not made up: blank.
		/// </summary>
		public static byte[] GetC7()
		{
			return EmptyArray();
		}

		public static bool IsWindowsOS()
		{
			return Environment.OSVersion.Platform == PlatformID.Win32NT;
		}

		public static string UnifyFormatString(string Format)
		{
			// Delphi-style "%s"/"%d" placeholders to .NET "{0}", "{1}"...
			if (Format == null || Format.IndexOf('%') < 0)
				return Format;
			StringBuilder Sb = new StringBuilder();
			int n = 0;
			for (int i = 0; i < Format.Length; i++)
			{
				char c = Format[i];
				if (c == '%' && i + 1 < Format.Length)
				{
					char t = Format[i + 1];
					if (t == '%')
					{
						Sb.Append('%');
						i++;
						continue;
					}
					int j = i + 1;
					while (j < Format.Length && (char.IsDigit(Format[j]) || Format[j] == '.' || Format[j] == '-'))
						j++;
					if (j < Format.Length && "sdxXuf".IndexOf(Format[j]) >= 0)
					{
						Sb.Append('{').Append(n++).Append(Format[j] == 'x' || Format[j] == 'X' ? ":X" : "").Append('}');
						i = j;
						continue;
					}
				}
				if (c == '{' || c == '}')
					Sb.Append(c);
				Sb.Append(c);
			}
			return Sb.ToString();
		}

		#endregion
	}
}
