using System.ComponentModel;
using SBPGPEntities;
using SBPGPExceptions;
using SBPGPConstants;
using SBPGPStreams;
using System.Runtime.InteropServices;
using SBTypes;
using System.IO;
using SBUtils;
using SBStrUtils;
/// <summary>
/// ElPGPUserAttrImageSubpacket wrapper.
/// </summary>
namespace SBPGPKeys
{
	[ToolboxItem(false)]
	[PopulateAsyncMethods(true)]
	[ComVisible(true)]
	public class TElPGPJpegImage : TSBDisposableBase
	{
		internal TElPGPUserAttrImageSubpacket FUserAttrSubpacket;
		internal byte[] FJpegData;
		internal TSBPGPWriteEvent FOnWrite;
		internal TSBPGPReadEvent FOnRead;
		/// <summary>
		/// When the image wraps a subpacket, the subpacket's ImageData is the value returned.
		/// FJpegData is used only for a standalone image.
		/// </summary>
		internal byte[] GetJpegData()
		{
			byte[] result;
			if (FUserAttrSubpacket != null)
			{
				result = FUserAttrSubpacket.ImageData;
			}
			else
			{
				result = FJpegData;
			}
			return result;
		}
		/// <summary>
		/// The caller's array is copied, so later changes to Value do not reach the stored image.
		/// </summary>
		internal void SetJpegData(byte[] Value)
		{
			if (FUserAttrSubpacket != null)
			{
				FUserAttrSubpacket.ImageData = SBStrUtils.__Global.Copy(Value);
			}
			else
			{
				FJpegData = SBStrUtils.__Global.Copy(Value);
			}
		}
		/// <summary>
		/// Creates a new instance of TElPGPJpegImage. 
		/// </summary>
		public TElPGPJpegImage(): base()
		{
			FDisposed = false;
			FUserAttrSubpacket = null;
			FOnWrite = null;
			FOnRead = null;
		}
		/// <summary>
		/// Only image format 1 is accepted. Any other format throws before fields are set.
		/// FJpegData is assigned the subpacket's own array, not a copy.
		/// </summary>
		public TElPGPJpegImage(TElPGPUserAttrImageSubpacket Source): base()
		{
			if (Source.ImageFormat != 1)
			{
				throw new EElPGPInvalidDataException("Invalid parameter");
			}
			FDisposed = false;
			FUserAttrSubpacket = Source;
			FJpegData = Source.ImageData;
		}
		public override void Destroy()
		{
			// FJpegData may be the same array as the subpacket's ImageData, set by the constructor
			// or by Assign, so releasing it here also affects that subpacket's data.
			SBUtils.__Global.ReleaseArray(ref FJpegData);
			base.Destroy();
		}
		/// <summary>
		/// Assigns a Source to the current object. 
		/// </summary>
		/// <param name="Source">
		/// An object to get properties from it 
		/// </param>
		public void Assign(TElPGPJpegImage Source)
		{
			if (Source.FUserAttrSubpacket != null)
			{
				FUserAttrSubpacket = Source.FUserAttrSubpacket;
				FJpegData = FUserAttrSubpacket.ImageData;
			}
			else
			{
				FUserAttrSubpacket = null;
				FJpegData = SBStrUtils.__Global.Copy(Source.FJpegData);
			}
			FOnRead = Source.FOnRead;
			FOnWrite = Source.FOnWrite;
		}
		/// <summary>
		/// Assigns the current object to the specified target.
		/// </summary>
		/// <remarks>
		/// This method assigns properties of the current object to a target's properties. 
		/// </remarks>
		/// <param name="Dest">Target to assign properties to.</param>
		public void AssignTo(TElPGPJpegImage Dest)
		{
			Dest.Assign(this);
		}
		/// <summary>
		/// Nothing is written when there is no handler or the data is null or empty. Otherwise the
		/// whole array goes out in a single OnWrite call starting at offset 0.
		/// </summary>
		public void Save()
		{
			if (FOnWrite != null && JpegData != null && ((System.Array)JpegData).Length > 0)
			{
				FOnWrite((TElPGPJpegImage)this, null, JpegData, 0, JpegData == null ? 0 : ((System.Array)JpegData).Length);
			}
		}
		/// <summary>
		/// Loads a jpeg through the OnRead handler.
		/// </summary>
		/// <remarks>
		/// The Load method reads data in blocks through the OnRead handler
		/// until the end of data is reported and stores it in the current object.
		/// </remarks>
		public void Load()
		{
			bool eof = false;
			int readLength = 0;
			byte[] buffer = null;
			byte[] tempbuf = null;
			if (FOnRead != null)
			{
				try
				{
					int offset = 0;
					// Each pass grows buffer by 64 KiB past the current offset, so a full
					// 65536-byte read always fits. For example, after two full reads offset is
					// 131072 and buffer is resized to 196608.
					do
					{
						SBUtils.__Global.SetLength(ref buffer, offset + 65536);
						SBUtils.__Global.SetLength(ref tempbuf, 65536);
						FOnRead((TElPGPJpegImage)this, null, ref tempbuf, 65536, ref readLength, ref eof);
						SBUtils.__Global.SBMove(tempbuf, 0, buffer, offset, readLength);
						offset = offset + readLength;
					}
					while(!(eof || readLength == 0));
					// Trims the spare tail, so three reads of 65536, 65536 and 100 bytes leave
					// 131172 bytes.
					SBUtils.__Global.SetLength(ref buffer, offset);
					// The setter copies buffer, which lets the finally block release the local
					// arrays.
					this.JpegData = buffer;
				}
				finally
				{
					SBUtils.__Global.ReleaseArray(ref buffer);
					SBUtils.__Global.ReleaseArray(ref tempbuf);
				}
			}
		}
		/// <summary>
		/// Saves a jpeg to the stream.
		/// </summary>
		/// <remarks>
		/// The SaveToStream method saves the jpeg from the current
		/// object to a stream by temporarily routing the OnWrite handler to the stream. 
		/// </remarks>
		public void SaveToStream(Stream Stream)
		{
			TSBPGPWriteEvent rewrite;
			TElPGPStreamIO IO = new TElPGPStreamIO(Stream);
			rewrite = FOnWrite;
			try
			{
				FOnWrite = new TSBPGPWriteEvent(IO.Write);
				this.Save();
			}
			finally
			{
				FOnWrite = rewrite;
				object __tmpvar = IO;
				SBUtils.__Global.FreeAndNil(ref __tmpvar);
				IO = (TElPGPStreamIO)__tmpvar;
			}
		}
		/// <summary>
		/// Loads a jpeg from a stream.
		/// </summary>
		/// <remarks>
		/// The LoadFromStream method loads a jpeg from a stream to
		/// the current object by temporarily routing the OnRead handler to the stream. 
		/// </remarks>
		public void LoadFromStream(Stream Stream)
		{
			TSBPGPReadEvent reread;
			TElPGPStreamIO IO = new TElPGPStreamIO(Stream);
			reread = FOnRead;
			try
			{
				FOnRead = new TSBPGPReadEvent(IO.Read);
				this.Load();
			}
			finally
			{
				FOnRead = reread;
				object __tmpvar = IO;
				SBUtils.__Global.FreeAndNil(ref __tmpvar);
				IO = (TElPGPStreamIO)__tmpvar;
			}
		}
		/// <summary>
		/// Saves a jpeg to a file.
		/// </summary>
		/// <param name="FileName">
		/// A name of a file to save a jpeg to.
		/// <para><b>Note:</b> The file name may contain a relative path
		/// for a file that is directly dependant on your operating system. Please
		/// check your OS's reference if you are not sure how to construct a relative file path for it.</para>
		/// </param>
		/// <remarks>
		/// The SaveToFile method saves the jpeg from the current
		/// object to a file by calling <see cref="SaveToStream">SaveToStream</see>.
		/// Nothing is written when there is no image data. 
		/// </remarks>
		public void SaveToFile(string FileName)
		{
			if (JpegData == null || ((System.Array)JpegData).Length == 0)
			{
				return;
			}
			// FileMode.Create truncates an existing file.
			FileStream F = new FileStream(FileName, FileMode.Create);
			try
			{
				this.SaveToStream(F);
			}
			finally
			{
				object __tmpvar = F;
				SBUtils.__Global.FreeAndNil(ref __tmpvar);
				F = (FileStream)__tmpvar;
			}
		}
		/// <summary>
		/// Loads a jpeg from a file.
		/// </summary>
		/// <param name="FileName">
		/// A name of a file to load a jpeg from.
		/// <para><b>Note:</b> The file name may contain a relative path
		/// for a file that is directly dependant to your operating system. 
		/// Please check your OS's reference if you are not sure how to construct a relative file path for it.</para>
		/// </param>
		/// <remarks>
		/// The LoadFromFile method loads a jpeg from a file to
		/// the current
		/// object by calling <see cref="LoadFromStream">LoadFromStream</see>. 
		/// </remarks>
		public void LoadFromFile(string FileName)
		{
			// The file is opened read-only and shared for reading, so other readers are not
			// blocked.
			FileStream F = new FileStream(FileName, FileMode.Open, FileAccess.Read, FileShare.Read);
			try
			{
				this.LoadFromStream(F);
			}
			finally
			{
				object __tmpvar = F;
				SBUtils.__Global.FreeAndNil(ref __tmpvar);
				F = (FileStream)__tmpvar;
			}
		}

		/// <summary>
		/// Contains image data.
		/// </summary>
		public byte[] JpegData
		{
			get
			{
				return GetJpegData();
			}
			set
			{
				SetJpegData(value);
			}
		}

		/// <summary>
		/// Occurs on data read.
		/// </summary>
		/// <remarks>
		/// The OnRead event is called by Load to obtain the next block of jpeg data.
		/// </remarks>
		public event TSBPGPReadEvent OnRead
		{
			add
			{
				FOnRead = System.Delegate.Combine(FOnRead, value) as TSBPGPReadEvent;
			}
			remove
			{
				FOnRead = System.Delegate.Remove(FOnRead, value) as TSBPGPReadEvent;
			}
		}

		/// <summary>
		/// Occurs on data write.
		/// </summary>
		/// <remarks>
		/// The OnWrite event is called by Save to output the jpeg data.
		/// </remarks>
		public event TSBPGPWriteEvent OnWrite
		{
			add
			{
				FOnWrite = System.Delegate.Combine(FOnWrite, value) as TSBPGPWriteEvent;
			}
			remove
			{
				FOnWrite = System.Delegate.Remove(FOnWrite, value) as TSBPGPWriteEvent;
			}
		}
	}
}
