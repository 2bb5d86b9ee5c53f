/*
 * Defines the COM contracts for character set conversion: IPlCharset converts between a charset's
 * bytes and UCS code points, reading from streams or byte arrays, and is handed an IPlConvBuffer
 * through SetBuffer, which offers byte-level reading, pushing back and writing. Charset factories
 * are registered as a create delegate together with category, description and aliases. THashItem
 * pairs an object reference with a lock count and an unlock time.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.IO;


namespace SBChSConvBase {
	#region IPlCharset


	/// <summary>
	/// The fixed GUID is the interface's COM identity; changing it breaks COM clients built against
	/// it.
	/// </summary>
	[Guid("A098F214-B230-480F-8206-6D7526B7428F")]
	[ComVisible(true)]
	public interface IPlCharset {
		void SetBuffer(IPlConvBuffer Value);
		string GetAliases();
		uint GetDefaultChar();
		void Reset();
		uint WriteDefaultChar();
		uint WriteFileHeader();
		uint WriteLineBegin();
		uint WriteLineEnd();
		uint WriteString(byte[] Str);
		bool CanConvert(uint Char);
		int ConvertFromUCS(uint Char);
		int ConvertToUCS(Stream Stream, out uint Char);
		int ConvertBufferToUCS(byte[] Buffer, int Offset, int Count, bool IsLastChunk, out uint Char);
		/// <summary>
		/// DstBuffer and DstCount are ref, so the implementation may supply a different array and
		/// returns a count through DstCount.
		/// </summary>
		int ConvertBufferToUTF16(byte[] SrcBuffer, int SrcOffset, int SrcCount, bool IsLastChunk, ref char[] DstBuffer, int DstOffset, ref int DstCount);
		string GetCategory();
		string GetDescription();
		string GetName();
	}
	#endregion

	[ComVisible(true)]
	#region TPlUCSToMultiByteItem


	[Serializable]
	public struct TPlUCSToMultiByteItem {
		public byte Page;
		public byte Char;
	}
	#endregion

	#region IPlConvBuffer


	[Guid("F1D596A5-FF12-4670-A350-E9F15B107ED0")]
	[ComVisible(true)]
	public interface IPlConvBuffer {
		void Clear(bool LeaveUnprocessedData = false);
		void Restart();
		bool CheckString(Stream Stream, byte[] Str, int Shift = 0);
		/// <summary>
		/// Exists is ref so the call can report whether a value was actually available; GetWide and
		/// GetLong follow the same pattern.
		/// </summary>
		byte GetByte(Stream Stream, ref bool Exists);
		ushort GetWide(Stream Stream, ref bool Exists);
		uint GetLong(Stream Stream, ref bool Exists);
		void ReturnByte();
		void ReturnByte(byte Value);
		void ReturnBytes(int Count);
		void Flush(Stream Stream);
		void Put(byte[] Data, int Offset, int Count);
		void PutByte(byte Value);
		void PutWordLE(ushort Value);
		byte RevokeByte();
	}
	#endregion

	[ComVisible(true)]
	#region TCharsetCreateProc

	public delegate IPlCharset TCharsetCreateProc(TPlCharset.MetaClass Handle);
	#endregion

	[ComVisible(true)]
	#region TCharsetLibraryRegProc

	public delegate void TCharsetLibraryRegProc(string Category, string Description, string Aliases, TPlCharset.MetaClass Handle, TCharsetCreateProc CreateProc);
	#endregion

	#region THashItem

	[ComVisible(true)]
	public struct THashItem {
		public object fDataRef;
		public int fLockCount;
		public DateTime fUnLockedTime;
	}

	#endregion

	#region TOnResourceGarbageCollector
	[ComVisible(true)]

	public delegate void TOnResourceGarbageCollector (TResourceGarbageCollector Sender);

	#endregion TOnResourceGarbageCollector

}
