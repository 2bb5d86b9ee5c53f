using System;
using System.Runtime.InteropServices;

using SBUtils;
using SBASN1Tree;

namespace SBPKCS7
{
	[ComVisible(true)]
	public class TElPKCS7EncryptedData : TSBDisposableBase
	{
		internal int FVersion;
		internal TElPKCS7EncryptedContent FEncryptedContent;
		internal TElPKCS7Message FOwner;
		
		/// <summary>
		/// Initializes the instance of the class.
		/// </summary>
		public TElPKCS7EncryptedData()
		{
			this.FEncryptedContent = new TElPKCS7EncryptedContent();
		}
		
		/// <summary>
		/// Destroys the class instance.
		/// </summary>
		public override void Destroy()
		{
			{ Object TempObj = FEncryptedContent; SBUtils.__Global.FreeAndNil(ref TempObj); FEncryptedContent = (TElPKCS7EncryptedContent)TempObj; }
			base.Destroy();
		}

		/// <summary>
		/// Saves the encrypted data block to the specified buffer.
		/// </summary>
		/// <param name="Buffer">
		/// the buffer to save the data block to. 
		/// </param>
		/// <param name="StartIndex">
		/// the index within the buffer to start saving the block at.
		/// </param>
		/// <param name="Size">
		/// the buffer size available for saving the block to.
		/// </param>
		/// <returns>
		/// true if successful; false otherwise.
		/// </returns>
		public bool SaveToBuffer(ref byte[] Buffer, int StartIndex, ref int Size)
		{
		    bool Result = false;
			byte[] LBuffer = null;
			TElASN1ConstrainedTag Tag;

			Tag = TElASN1ConstrainedTag.CreateInstance();
			try
			{
				FOwner.SaveEncryptedData(Tag);

				if (Tag.Count > 0)
				{
					// On entry, Size must hold the available space. The encoding is written to a
					// scratch buffer and copied to StartIndex only on success, and on return Size
					// holds the number of bytes written. If the owner produces no field, the
					// result is false.
					SBUtils.__Global.SetLength(ref LBuffer, Size);

					Result = Tag.GetField(0).SaveToBuffer(ref LBuffer, ref Size);

					if (Result)
						SBUtils.__Global.SBMove(LBuffer, 0, Buffer, StartIndex, Size);

					SBUtils.__Global.ReleaseArray(ref LBuffer);
				}
			}
			finally
			{
			    { Object TempObj = Tag; SBUtils.__Global.FreeAndNil(ref TempObj); Tag = (TElASN1ConstrainedTag)TempObj; }
			}

			return Result;
		}

		/// <summary>
		/// The version of the encrypted data.
		/// </summary>
		public int Version
		{
			get { return FVersion; }
			set { FVersion = value; }
		}

		/// <summary>
		/// The encrypted content of the data block.
		/// </summary>
		public TElPKCS7EncryptedContent EncryptedContent
		{
			get { return FEncryptedContent; }
		}
  }
}
