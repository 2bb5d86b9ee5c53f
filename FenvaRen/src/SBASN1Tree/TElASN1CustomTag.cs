using System;
using System.Runtime.InteropServices;
using SBUtils;
using SBConstants;
using System.IO;
using System.Security.Cryptography;
namespace SBASN1Tree
{
	#pragma warning disable 1591

	/// <summary>
	/// Base class for a parsed or built ASN.1 tag. The base versions of load and save return false
	/// and do nothing, so subclasses supply the real work. It keeps the offset, size and depth
	/// found while parsing, which the dump text uses.
	/// </summary>
	[ComVisible(true)]
	public partial class TElASN1CustomTag : SBUtils.TSBDisposableBase
	{

		#region Protected methods

		protected byte FTagId;
		protected bool FWriteHeader;
		protected internal bool FUndefSize;
		/// <summary>
		/// FTagSize and FTagContentSize are 64-bit to hold stream-sized data, and FTagHeaderSize is
		/// 32-bit.
		/// </summary>
		protected internal long FTagOffset;		  //  from the start of the document
		protected internal long FTagSize;			  //  size of header+content
		protected internal int FTagHeaderSize;
		protected internal long FTagContentSize;
		protected internal short FDepth;
		protected internal bool FReadOnly;
		protected internal TElASN1CustomTag FRootTag;

		protected virtual bool GetConstrained()
		{
			return false;
		}

		#endregion


		#region Private methods

		protected byte GetTagNum()
		{
			// Keeps the low five bits of the identifier byte, so 0xA1 gives 1 and 0x30 gives 16.
			return (byte)(FTagId & 31);
		}

		protected internal virtual long GetEncodedLen()
		{
			return 0;
		}

		protected internal virtual bool UnknownSize()
		{
			return false;
		}



		/// <summary>
		/// Builds one dump line in the form "offset:d=depth hl=header l=size cons|prim: name". For
		/// example "00000010:d=01 hl=2 l=00000012 prim:  INTEGER", with one space of indent for
		/// each level of depth.
		/// </summary>
		protected internal virtual string InternalToString(TSBASN1DisplayFormat DisplayFormat)
		{
			TElASN1CustomTag aux = this;
			string tmp;
			string result = String.Format("{0:D8}", FTagOffset);
			result += ":d="+ String.Format("{0:D2} ", FDepth);
			result += "hl="+ String.Format("{0:D1} ", FTagHeaderSize);
			if (FUndefSize)
			{
				// An undefined length has no fixed size, so "inf" padded to the same width is
				// printed in place of the number.
				result += "l=inf     ";
			}
			else
			{
				result += "l="+ String.Format("{0:D8}", FTagSize);
			}

			result += " ";

			if (aux.IsConstrained)
			{
				result += "cons";
			}
			else
			{
				result += "prim";
			}

			result += ": ";
			// Adds FDepth spaces. When FDepth is 0 the condition fails and no indent is added.
			int i1 = FDepth - 1;
			int i2 = 0;
			if  ( i2 <= i1)
			{
				i1 ++;
				do
				{
					result += " ";
					i2 ++;

				}while (i2 != i1);
			}
			tmp  =  __Global.GetTagDisplayName(FTagId);
			result = result + tmp;

			return result;
		}

		/// <summary>
		/// Call this before any change that would alter loaded data. Read-only tags throw error
		/// 525.
		/// </summary>
		protected internal void CheckNotReadOnly()
		{
			if (FReadOnly)
			{
				throw new SBASN1.EElASN1Error(525, __Global.SCantModifyReadOnlyTag);
			}
		}

		#endregion

		#region Public methods

		public TElASN1CustomTag()
			: base()
		{
			FWriteHeader = true;
			FDepth = 0;
			FReadOnly = false;
			FRootTag = null;
		}


		public virtual bool LoadFromBuffer(byte[] Buffer, bool ReadOnly)
		{
			return false;
		}


		public virtual bool LoadFromBuffer(byte[] Buffer, int StartIndex, int Count, bool ReadOnly)
		{
			// Count is checked against the global limit before any buffer is allocated, so an
			// oversized range throws instead of being copied.
			if (Count > __Global.G_MaxASN1BufferLength)  
			{
				throw new EElASN1RestrictionViolationError(518, __Global.SMaxBufferLengthExceeded);
			}

			// The range is copied into a new array so the loader sees a buffer that starts at
			// index 0. The copy is released after loading.
			byte[] vB = default(byte[]);
			try 
			{
				vB = new byte[Count];
				SBUtils.__Global.SBMove(Buffer, StartIndex, vB, 0, Count);
				return LoadFromBuffer(vB, ReadOnly);
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref vB);
			}
		}


		/// <summary>
		/// Load an ASN.1 tag from Buffer. 
		/// </summary>
		/// <param name="Buffer">The buffer to load from.</param>
		/// <returns>True if successful, false if an error occurred.</returns>
		public bool LoadFromBuffer(byte[] Buffer)
		{
			return LoadFromBuffer(Buffer, false);
		}


        /// <summary>
        /// Load an ASN.1 tag from Buffer, using the specified start offset and length of the byte array to process. 
        /// </summary>
        /// <param name="Buffer">The buffer to load from.</param>
		/// <param name="StartIndex">The offset of the byte range to process.</param>
        /// <param name="Count">The length of the byte range to process.</param>
        /// <returns>True if successful, false if an error occurred.</returns>
		public bool LoadFromBuffer(byte[] Buffer, int StartIndex, int Count)
		{
			return LoadFromBuffer(Buffer, StartIndex, Count, false);
		}


        /// <summary>
        /// Save tag contents to Buffer, adding the data to the array. 
        /// </summary>
        /// <param name="Buffer">The buffer to save to.</param>
		/// <param name="Size">On input, the length of the buffer to save to. Must be large enough to accomodate the tag data. On output,
		/// the actual output data length.</param>
        /// <returns>True if successful, false otherwise.</returns>		
		public bool SaveToBuffer(ref byte[] Buffer, ref int Size)
		{
			// The buffer grows when Size asks for more than it holds, and the work then goes to
			// the virtual overload at offset 0.
			if (Size > (( Buffer?.Length ?? 0)))
			{
				Buffer = new byte[Size];
			}
			bool result;
			// When Size is 0 the call only measures the output and the buffer length is left as it
			// is. Otherwise the buffer is trimmed to the bytes written.
			if (Size == 0)
			{
				result  =  SaveToBuffer(ref Buffer, 0, ref Size); ;
			}
			else
			{
				result  =  SaveToBuffer(ref Buffer, 0, ref Size); ;
				SBUtils.__Global.SetLength(ref Buffer, Size);
			}
			return result;
		}

		/// <summary>
		/// Save tag contents to Buffer, using the specified start offset and the available space. 
		/// </summary>
        /// <param name="Buffer">The buffer to save to.</param>
		/// <param name="StartIndex">The offset of the location the data should be written to.</param>
		/// <param name="Size">On input, the length of the buffer to save to. Must be large enough to accomodate the tag data. On output,
		/// the actual output data length.</param> 
        /// <returns>True if successful, false otherwise.</returns>		
		public virtual bool SaveToBuffer(ref byte[] Buffer, int StartIndex, ref int Size)
		{
			return false;
		}

        /// <summary>
        /// Checks whether the tag has the provided tag ID and whether its constrained/simple property matches the input.
		/// </summary>
		/// <param name="TagId">The tag ID to check the tag for. </param>
		/// <param name="Constrained">Whether the tag must be constrained (true) or must not be constrained (false).</param>
        /// <returns>True if the tag has the required tag ID and matches the constrained/simple flag, false otherwise.</returns>
		public bool CheckType(byte TagId, bool Constrained)
		{
			// Both the full identifier byte and the constructed flag must match.
			TElASN1CustomTag aux  =  this;
			return (FTagId == TagId) && (Constrained == aux.IsConstrained);
		}

        /// <summary>
        /// Loads tag from the provided stream, reading Count bytes from it. Count is also the length of the tag.
        /// </summary>
        /// <param name="Stream">The stream instance to load from.</param>
        /// <param name="Count">The length of the tag</param>
        /// <returns>True if successful, false otherwise.</returns>
		public bool LoadFromStream(System.IO.Stream Stream, long Count = 0)
		{
			return LoadFromStream(Stream, false, Count);
		}


        /// <summary>
        /// Loads tag from the provided stream.
        /// </summary>
        /// <param name="Stream">The stream instance to load from.</param>
		/// <param name="ReadOnly">Whether the loaded tag is to be read-only.</param>
		/// <param name="Count">The length of the tag</param>
		/// <returns>True if successful, false otherwise.</returns>
		public virtual bool LoadFromStream(System.IO.Stream Stream, bool ReadOnly, long Count = 0)
		{
			return false;
		}


        /// <summary>
        /// Saves tag to the provided stream.
        /// </summary>
        /// <param name="Stream">The stream instance to save to.</param>
		public virtual void SaveToStream(System.IO.Stream Stream)
		{
		}

		/// <summary>
		/// Converting the wrong subclass throws only when G_StrictTypeChecksEnabled is set.
		/// Otherwise it returns null, and null input always gives null.
		/// </summary>
		public static TElASN1SimpleTag AsSimpleTag(TElASN1CustomTag Value)
		{
			if (!(Value is TElASN1SimpleTag))
			{
				if (Value != null && __Global.G_StrictTypeChecksEnabled)
				{
					throw new SBASN1.EElASN1Error(__Global.SInvalidASN1SimpleTagExpected);
				}

				return null;
			}

			return (TElASN1SimpleTag)Value;
		}

		/// <summary>
		/// Follows the same rule as the simple-tag conversion, for the constructed type.
		/// </summary>
		public static TElASN1ConstrainedTag AsConstrainedTag(TElASN1CustomTag Value)
		{
			if (!(Value is TElASN1ConstrainedTag))
			{
				if (Value != null && __Global.G_StrictTypeChecksEnabled)
				{
					throw new SBASN1.EElASN1Error(__Global.SInvalidASN1ConstrainedTagExpected);
				}

				return null;
			}

			return (TElASN1ConstrainedTag)Value;
		}
		#endregion

		#region Properties
		public byte TagId
		{
			get
			{
				return FTagId;
			}
			set
			{
				FTagId = value;
			}
		}

		public bool UndefSize
		{
			get
			{
				return FUndefSize;
			}
			set
			{
				FUndefSize = value;
			}
		}

		public bool WriteHeader
		{
			get
			{
				return FWriteHeader;
			}
			set
			{
				FWriteHeader = value;
			}
		}

		/// <summary>
		/// Comes from the virtual GetConstrained and not from the constructed bit in TagId, so it
		/// reflects the class of the object.
		/// </summary>
		public bool IsConstrained
		{
			get
			{
				return GetConstrained();
			}
		}

        /// <summary>
        /// The Tag Id & 31 (5 least significant bits).
        /// </summary>		
		public byte TagNum
		{
			get
			{
				TElASN1CustomTag  aux  =  this;
				return aux.GetTagNum();
			}
		}

        /// <summary>
        /// The tag offset of the encoded tag (the first header byte).
        /// </summary>
		public long TagOffset
		{
			get
			{
				return FTagOffset;
			}
		}

        /// <summary>
        /// Total tag size, including all the header bytes.
        /// </summary>
		public long TagSize
		{
			get
			{
				return FTagSize;
			}
		}

        /// <summary>
        /// The header size, also including the length header part.
        /// </summary>
		public int TagHeaderSize
		{
			get
			{
				return FTagHeaderSize;
			}
		}

        /// <summary>
        /// The tag contents size, also counting subordinate header bytes and subordinate tags along with their content.
        /// </summary>
		public long TagContentSize
		{
			get
			{
				return FTagContentSize;
			}
		}
        /// <summary>
        /// The tag depth in the hierarchy.
        /// </summary>
		public short Depth
		{
			get
			{
				return FDepth;
			}
		}

        /// <summary>
        /// Used to determine whether the tag is read-only or not.
        /// </summary>
 		public bool ReadOnly
		{
			get
			{
				return FReadOnly;
			}
		}

		#endregion
	}
	#pragma warning restore 1591
}
