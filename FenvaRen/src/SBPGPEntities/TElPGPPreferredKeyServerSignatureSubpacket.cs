using System;
using SBPGPConstants;
using SBPGPExceptions;
using SBUtils;
using SBStrUtils;

namespace SBPGPEntities
{

	/// <summary>
	///  This class represents the preferred key server signature subpacket.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	public class TElPGPPreferredKeyServerSignatureSubpacket : TElPGPSignatureSubpacket
	{

		internal string FURL;

		internal override byte GetPacketType()
		{
			return 24;
		}

		/// <summary>
		///  Loads the subpacket contents from the memory buffer
		/// </summary>
		/// <param name="Buffer"> Buffer to load the subpacket from </param>
		/// <param name="Size"> Size of the buffer </param>
		protected internal override void LoadFromBuffer(byte[] Buffer, int Size)
		{
			// The whole buffer is decoded as UTF-8 and Size is not consulted, so the buffer is
			// expected to hold exactly the subpacket body.
			FURL = SBStrUtils.__Global.UTF8ToStr(Buffer);
		}

		/// <summary>
		/// Two-phase call: with a null or too small Buffer only the required size is returned in
		/// Size and nothing is written.
		/// </summary>
		protected internal override void SaveToBuffer(ref byte[] Buffer, ref int Size)
		{
			byte[] FURLBuffer = SBStrUtils.__Global.StrToUTF8(FURL);
			int bufSize = (FURLBuffer != null) ? FURLBuffer.Length : 0;

			// An empty URL gives a required size of zero, so the subpacket body is empty.
			if (Buffer == null || Size < bufSize)
			{
				Size = bufSize;
				return;
			}

			SBUtils.__Global.SBMove(FURLBuffer, 0, Buffer, 0, bufSize);
			Size = bufSize;
			// The temporary UTF-8 copy is released only on the success path; the early return
			// above skips it.
			SBUtils.__Global.ReleaseArray(ref FURLBuffer);
		}

		public TElPGPPreferredKeyServerSignatureSubpacket()
		{
			FURL = "";
		}

		public override void Destroy()
		{
			SBUtils.__Global.ReleaseString(ref FURL);
			base.Destroy();
		}

		public override void Assign(object Source)
		{
			base.Assign(Source);
			if (!(Source is TElPGPPreferredKeyServerSignatureSubpacket))
				throw new EElPGPInvalidTypeCastException("Invalid type cast");

			FURL = string.Copy(((TElPGPPreferredKeyServerSignatureSubpacket)(Source)).FURL);
		}

		public override void AssignTo(object Dest)
		{
			if (!(Dest is TElPGPPreferredKeyServerSignatureSubpacket))
				throw new EElPGPInvalidTypeCastException("Invalid type cast");

			((TElPGPPreferredKeyServerSignatureSubpacket)(Dest)).Assign(this);
		}

		/// <summary>
		///  The URL of the preferred key server.
		/// </summary>
		public string URL
		{
			get { return FURL; }
			set { FURL = value; }
		}
	}
}
