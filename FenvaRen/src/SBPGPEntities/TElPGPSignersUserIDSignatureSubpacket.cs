using System;
using SBPGPConstants;
using SBPGPExceptions;
using SBUtils;
using SBStrUtils;

namespace SBPGPEntities
{

	/// <summary>
	///  This class represents the signer's user ID subpacket.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	public class TElPGPSignersUserIDSignatureSubpacket : TElPGPSignatureSubpacket
	{

		internal string FUserID;

		internal override byte GetPacketType()
		{
			return 28;
		}

		/// <summary>
		///  Loads the subpacket contents from the memory buffer
		/// </summary>
		/// <param name="Buffer"> Buffer to load the subpacket from </param>
		/// <param name="Size"> Size of the buffer </param>
		protected internal override void LoadFromBuffer(byte[] Buffer, int Size)
		{
			// The full buffer is decoded as UTF-8 regardless of Size.
			FUserID = SBStrUtils.__Global.UTF8ToStr(Buffer);
		}

		/// <summary>
		/// Two-phase save: a null or undersized buffer only receives the needed length in Size.
		/// </summary>
		protected internal override void SaveToBuffer(ref byte[] Buffer, ref int Size)
		{
			byte[] FUserIDBuffer = null;

			try
			{
				FUserIDBuffer = SBStrUtils.__Global.StrToUTF8(FUserID);
				int bufSize = (FUserIDBuffer != null) ? FUserIDBuffer.Length : 0;

				if (Buffer == null || Size < bufSize)
				{
					Size = bufSize;
					return;
				}

				SBUtils.__Global.SBMove(FUserIDBuffer, 0, Buffer, 0, bufSize);
				Size = bufSize;
			}
			finally
			{
				// Released in finally so the temporary UTF-8 copy is dropped on the size-query
				// return as well.
				SBUtils.__Global.ReleaseArray(ref FUserIDBuffer);
			}
		}

		public TElPGPSignersUserIDSignatureSubpacket()
		{
			FUserID = "";
		}

		public override void Destroy()
		{
			SBUtils.__Global.ReleaseString(ref FUserID);
			base.Destroy();
		}

		public override void Assign(object Source)
		{
			base.Assign(Source);
			if (!(Source is TElPGPSignersUserIDSignatureSubpacket))
				throw new EElPGPInvalidTypeCastException("Invalid type cast");

			FUserID = string.Copy(((TElPGPSignersUserIDSignatureSubpacket)(Source)).FUserID);
		}

		public override void AssignTo(object Dest)
		{
			if (!(Dest is TElPGPSignersUserIDSignatureSubpacket))
				throw new EElPGPInvalidTypeCastException("Invalid type cast");

			((TElPGPSignersUserIDSignatureSubpacket)(Dest)).Assign(this);
		}

		/// <summary>
		///  The signer's user ID.
		/// </summary>
		public string UserID
		{
			get { return FUserID; }
			set { FUserID = value; }
		}
	}
}
