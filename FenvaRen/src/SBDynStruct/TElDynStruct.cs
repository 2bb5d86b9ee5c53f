/*
 * Serializes a record into a flat byte image whose field widths follow a chosen alignment, pointer
 * size and long-integer size, and can hand out a pinned native address of that image. A subclass
 * overrides DoSerialize and DoDeserialize to call the Write* and Read* helpers in field order,
 * while Serialize and Deserialize reset the shared FMemStrm, position it and run those hooks. All
 * helpers go through FMemStrm, so writes and reads advance one shared position, and the read side
 * must use the same layout settings and field order as the write side. GetPointer serializes into
 * FBuf and pins it, keeping the handle until FreeNativeObjects or Destroy releases it.
 */
using System.Runtime.InteropServices;
using SBUtils;
using System;
using static SBUtils.__Global;
using static SBStrUtils.__Global;

namespace SBDynStruct
{
	/// <summary>
	/// Pairs a GC handle with the address it pins; the implicit conversion lets it be passed
	/// wherever an IntPtr is expected.
	/// </summary>
	[StructLayout(LayoutKind.Sequential), ComVisible(true)]
	public struct TSBArrayPointer
	{
		public GCHandle Handle;
		public IntPtr Ptr;
		public static implicit operator IntPtr (TSBArrayPointer AValue) { return AValue.Ptr; }
	}

	[ComVisible(true)]
	public partial class TElDynStruct : TSBDisposableBase
	{
	    #region Attributes

		protected internal System.IO.MemoryStream FMemStrm;
		/// <summary>
		/// Minimum width of each padded field when FAlignment is not 1; the MaxFieldLength property
		/// only reads it.
		/// </summary>
		protected internal int FMaxFieldLength;
		protected internal int FAlignment;
		protected internal int FPointerSize;
		/// <summary>
		/// 4 or 8 selects the width used by WriteLongInt and ReadLongInt; any other value makes
		/// both do nothing.
		/// </summary>
		protected internal int FLongIntSize;
		/// <summary>
		/// Cached serialized length; -1 means it has not been computed yet.
		/// </summary>
		protected internal int FSize;
		/// <summary>
		/// Address of FBuf while GetPointer keeps it pinned through FHandle; zero when nothing is
		/// pinned.
		/// </summary>
		protected internal IntPtr FPtr;
		protected internal byte[] FBuf;
		protected internal GCHandle FHandle;

		#endregion

		#region Methods

		/// <summary>
		/// With FAlignment 1, fields are packed at their natural size; otherwise each takes at
		/// least FMaxFieldLength bytes, so FMaxFieldLength 8 gives a 2-byte short an 8-byte slot.
		/// </summary>
		protected internal int GetReadLen(int Len)
		{
			int result;
			if (FAlignment == 1)
			result = Len;
			else
			result = (int)Max(FMaxFieldLength, Len);
			return result;
		}

		protected internal void WriteBuf(byte[] Buf)
		{
			FMemStrm.Write(Buf, 0, (Buf != null ? (int)(Buf).Length : 0));
		}

		/// <summary>
		/// Reads Len bytes from the current stream position into a fresh array sized by SetLength.
		/// </summary>
		protected internal byte[] ReadBuf(int Len)
		{
			byte[] result = null;
			SetLength(ref result, Len);
			FMemStrm.Read(result, 0, Len);
			return result;
		}

		/// <summary>
		/// Fills the caller's array, which must already hold at least Len bytes.
		/// </summary>
		protected internal void ReadBuf(ref byte[] Arr, int Len)
		{
			FMemStrm.Read(Arr, 0, Len);
		}

		/// <summary>
		/// Only byte 0 of the GetReadLen(1)-sized slot is assigned before the whole slot is
		/// written.
		/// </summary>
		protected internal void WriteByte(byte Value)
		{
			TElDynStruct __self = this;
			byte[] arr = null;
			SetLength(ref arr, __self.GetReadLen(1));
			arr[0] = Value;
			__self.WriteBuf(arr);
			ReleaseArray(ref arr);
		}

		/// <summary>
		/// Consumes the whole padded slot so the next read starts at the following field, and
		/// returns its first byte.
		/// </summary>
		protected internal byte ReadByte()
		{
			TElDynStruct __self = this;
			byte[] arr = __self.ReadBuf(__self.GetReadLen(1));
			byte result = arr[0];
			ReleaseArray(ref arr);
			return result;
		}

		/// <summary>
		/// Writes the low byte first and the high byte second, then zero padding up to the field
		/// width.
		/// </summary>
		protected internal void WriteShort(short Value)
		{
			TElDynStruct __self = this;
			byte[] arr = ZeroArray(__self.GetReadLen(2));
			arr[1] = (byte)(((int)Value >> 8) & 0xFF);
			arr[0] = (byte)((int)Value & 0xFF);
			__self.WriteBuf(arr);
			ReleaseArray(ref arr);
		}

		/// <summary>
		/// Little-endian: 0x01020304 is written as 04 03 02 01, followed by zero padding up to
		/// GetReadLen(4).
		/// </summary>
		protected internal void WriteInt(int Value)
		{
			TElDynStruct __self = this;
			byte[] arr = ZeroArray(__self.GetReadLen(4));
			arr[3] = (byte)(((int)Value >> 24) & 0xFF);
			arr[2] = (byte)(((int)Value >> 16) & 0xFF);
			arr[1] = (byte)(((int)Value >> 8) & 0xFF);
			arr[0] = (byte)((int)Value & 0xFF);
			__self.WriteBuf(arr);
			ReleaseArray(ref arr);
		}

		/// <summary>
		/// For a LongIntSize other than 4 or 8 nothing is written, and ReadLongInt likewise reads
		/// nothing and returns 0, so both sides must agree on the size.
		/// </summary>
		protected internal void WriteLongInt(long Value)
		{
			TElDynStruct __self = this;
			if (FLongIntSize == 8)
				__self.WriteInt64(Value);
			else
			if (FLongIntSize == 4)
				__self.WriteInt((int)Value);
		}

		/// <summary>
		/// The 4-byte form is sign-extended from int to long.
		/// </summary>
		protected internal long ReadLongInt()
		{
			TElDynStruct __self = this;
			long result = 0L;
			if (FLongIntSize == 4)
				result = __self.ReadInt();
			else
			if (FLongIntSize == 8)
				result = __self.ReadInt64();
			return result;
		}

		/// <summary>
		/// Same little-endian order as WriteInt, over eight bytes, padded to GetReadLen(8).
		/// </summary>
		protected internal void WriteInt64(long Value)
		{
			TElDynStruct __self = this;
			byte[] arr = ZeroArray(__self.GetReadLen(8));
			arr[7] = (byte)(((long)Value >> 56) & 0xFF);
			arr[6] = (byte)(((long)Value >> 48) & 0xFF);
			arr[5] = (byte)(((long)Value >> 40) & 0xFF);
			arr[4] = (byte)(((long)Value >> 32) & 0xFF);
			arr[3] = (byte)(((long)Value >> 24) & 0xFF);
			arr[2] = (byte)(((long)Value >> 16) & 0xFF);
			arr[1] = (byte)(((long)Value >> 8) & 0xFF);
			arr[0] = (byte)((long)Value & 0xFF);
			__self.WriteBuf(arr);
			ReleaseArray(ref arr);
		}

		/// <summary>
		/// Unless FAlignment is 1, arrays up to FMaxFieldLength are zero-padded to exactly FMaxFieldLength. Longer arrays
		/// get Length % FAlignment extra bytes; with Length 10 and FAlignment 4 that is 12 bytes.
		/// </summary>
		protected internal void WriteArray(byte[] Value)
		{
			TElDynStruct __self = this;
			byte[] arr;
			if (FAlignment != 1 && (Value != null ? (int)(Value).Length : 0) <= FMaxFieldLength)
			{
				arr = ZeroArray(FMaxFieldLength);
			}
			else
			arr = ZeroArray((Value != null ? (int)(Value).Length : 0) + (Value != null ? (int)(Value).Length : 0) % FAlignment);
			// Value's bytes go at the start of the slot and the rest stays zero.
			SBMove(Value, 0, arr, 0, (Value != null ? (int)(Value).Length : 0));
			__self.WriteBuf(arr);
			ReleaseArray(ref arr);
		}

		/// <summary>
		/// Computes the same padded length WriteArray produced so the stream stays in step, then
		/// returns only the first Len bytes; Len 3 with FMaxFieldLength 8 and FAlignment 4 reads 8
		/// bytes and returns 3.
		/// </summary>
		protected internal byte[] ReadArray(int Len)
		{
			TElDynStruct __self = this;
			int readLen;
			if (FAlignment == 1)
			readLen = Len;
			else
			if (Len <= FMaxFieldLength)
			readLen = FMaxFieldLength;
			else
			readLen = Len + Len % FAlignment;
			byte[] buf = __self.ReadBuf(readLen);
			byte[] result = SBCopy(buf, 0, Len);
			ReleaseArray(ref buf);
			return result;
		}

		/// <summary>
		/// Stored as a 4- or 8-byte integer per FPointerSize; in a 64-bit process with FPointerSize
		/// 4, IntPtr.ToInt32 throws if the address does not fit in 32 bits.
		/// </summary>
		[System.Security.SecuritySafeCritical]
		protected internal void WritePtr(IntPtr Value)
		{
			TElDynStruct __self = this;
			if (FPointerSize == 4)
			{
				__self.WriteInt((int)Value.ToInt32());
			}
			else
			if (FPointerSize == 8)
			{
				__self.WriteInt64((long)Value.ToInt64());
			}
		}

		/// <summary>
		/// Unlike WritePtr, an FPointerSize other than 4 or 8 raises an error; a 4-byte value is
		/// rebuilt through int, so it keeps its sign.
		/// </summary>
		[System.Security.SecuritySafeCritical]
		protected internal IntPtr ReadPtr(IntPtr OldPtr)
		{
			TElDynStruct __self = this;
			long PtrVal;
			if (FPointerSize == 4)
			PtrVal = __self.ReadInt();
			else
			if (FPointerSize == 8)
			PtrVal = __self.ReadInt64();
			else
			throw new ESecureBlackboxError("Unknown bitness");
			IntPtr result = IntPtr.Zero;
			if (FPointerSize == 4)
			result = new IntPtr((int)PtrVal);
			else
			if (FPointerSize == 8)
			result = (IntPtr)PtrVal;
			return result;
		}

		/// <summary>
		/// The nested struct takes this struct's layout settings before serializing, and its image
		/// is then written as one padded array field.
		/// </summary>
		protected internal void WriteStruct(TElDynStruct Value)
		{
			TElDynStruct __self = this;
			Value.Alignment = __self.Alignment;
			Value.PointerSize = __self.PointerSize;
			Value.LongIntSize = __self.LongIntSize;
			byte[] Buffer = Value.Serialize();
			__self.WriteArray(Buffer);
			ReleaseArray(ref Buffer);
		}

		/// <summary>
		/// Reads Value.Size bytes, where Size serializes Value with its current contents to learn
		/// the length, then loads those bytes back through Value.Deserialize.
		/// </summary>
		protected internal void ReadStruct(TElDynStruct Value)
		{
			TElDynStruct __self = this;
			Value.Alignment = __self.Alignment;
			Value.PointerSize = __self.PointerSize;
			Value.LongIntSize = __self.LongIntSize;
			byte[] tempArray = __self.ReadArray(Value.Size);
			Value.Deserialize(tempArray);
			ReleaseArray(ref tempArray);
		}

		/// <summary>
		/// Lazily computed: the first call serializes the whole struct, which also resets FMemStrm,
		/// and later calls return the cached length.
		/// </summary>
		protected internal int GetSize()
		{
			TElDynStruct __self = this;
			if (FSize < 0)
			{
				byte[] tempArray = __self.Serialize();
				__self.FSize = (tempArray != null ? (int)(tempArray).Length : 0);
				ReleaseArray(ref tempArray);
			}
			return FSize;
		}

		/// <summary>
		/// Hooks for subclasses to write or read each field in order using the helpers; the base
		/// versions do nothing, which gives an empty image.
		/// </summary>
		protected internal virtual void DoSerialize()
		{

		}

		protected internal virtual void DoDeserialize()
		{

		}

		/// <summary>
		/// FSize -1 marks the size as not yet computed.
		/// </summary>
		public TElDynStruct(int Alignment, int PointerSize, int LongIntSize)
		{
			FMemStrm = new System.IO.MemoryStream();
			FAlignment = Alignment;
			FPointerSize = PointerSize;
			FLongIntSize = LongIntSize;
			FSize = -1;
		}

		/// <summary>
		/// Frees the stream, then unpins any buffer GetPointer left pinned.
		/// </summary>
		public override void Destroy()
		{
			TElDynStruct __self = this;
			object tempObject = FMemStrm;
			FreeAndNil(ref tempObject);
			FMemStrm = (System.IO.MemoryStream) tempObject;
			__self.FreeNativeObjects();
			base.Destroy();
		}

		public byte[] Serialize()
		{
			TElDynStruct __self = this;
			byte[] result = EmptyArray();

			// Truncating first keeps bytes from an earlier pass out of the image.
			FMemStrm.SetLength(0);
			DoSerialize();
			// Rewinding before ReadBuf returns the whole image, and rewinding again leaves the
			// stream at its start.
			FMemStrm.Position = 0;
			result = __self.ReadBuf((int)FMemStrm.Length);
			FMemStrm.Position = 0;
			return result;
		}

		/// <summary>
		/// Loads Buf into the cleared stream and rewinds it so DoDeserialize reads fields from
		/// offset 0; a null Buf gives an empty stream.
		/// </summary>
		public void Deserialize(byte[] Buf)
		{
			TElDynStruct __self = this;
			FMemStrm.SetLength(0);
			__self.WriteBuf(Buf);
			FMemStrm.Position = 0;
			DoDeserialize();
		}

		/// <summary>
		/// Re-reads the image last pinned by GetPointer, so changes made through the native address
		/// are picked up; without a pin it throws.
		/// </summary>
		public void Deserialize()
		{
			TElDynStruct __self = this;
			if (!FPtr.Equals(IntPtr.Zero))
			{
				__self.Deserialize(FBuf);
			}
			else
			throw new ESecureBlackboxError("No internal data to deserialize");
		}

		/// <summary>
		/// Each call re-serializes into a new FBuf and pins it, releasing any previous pin first,
		/// so addresses returned earlier no longer point at FBuf.
		/// </summary>
		[System.Security.SecuritySafeCritical]
		public IntPtr GetPointer()
		{
			TElDynStruct __self = this;
			if (!FPtr.Equals(IntPtr.Zero))
			__self.FreeNativeObjects();

			FBuf = __self.Serialize();
			FHandle = GCHandle.Alloc(FBuf, GCHandleType.Pinned);
			FPtr = Marshal.UnsafeAddrOfPinnedArrayElement(FBuf, 0);
			return FPtr;
		}
		#endregion

		#region Properties

		public int MaxFieldLength { get { return FMaxFieldLength; }  }
		public int Alignment { get { return FAlignment; } set { FAlignment = value; } }
		public int PointerSize { get { return FPointerSize; } set { FPointerSize = value; } }
		public int LongIntSize { get { return FLongIntSize; } set { FLongIntSize = value; } }
		public int Size { get { TElDynStruct __self = this; return __self.GetSize(); } }
		public byte[] Buffer { get { return FBuf; } }
		#endregion
	}

} // namespace SBDynStruct
