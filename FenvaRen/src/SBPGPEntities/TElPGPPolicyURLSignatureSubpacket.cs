using System;
using SBPGPConstants;
using SBPGPExceptions;
using SBUtils;
using SBStrUtils;

namespace SBPGPEntities
{

	/// <summary>
	///  This class represents the policy URL signature subpacket.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	public class TElPGPPolicyURLSignatureSubpacket : TElPGPSignatureSubpacket
	{

		internal string FURL;

		internal override byte GetPacketType()
		{
			return 26;
		}

		/// <summary>
		///  Loads the subpacket contents from the memory buffer
		/// </summary>
		/// <param name="Buffer"> Buffer to load the subpacket from </param>
		/// <param name="Size"> Size of the buffer </param>
		protected internal override void LoadFromBuffer(byte[] Buffer, int Size)
		{
			// Decodes the entire buffer as UTF-8 without looking at Size, so the buffer must match
			// the body length.
			FURL = SBStrUtils.__Global.UTF8ToStr(Buffer);
		}

		/// <summary>
		/// Returns the required size without writing when Buffer is null or Size is too small;
		/// callers then allocate and call again.
		/// </summary>
		protected internal override void SaveToBuffer(ref byte[] Buffer, ref int Size)
		{
			byte[] FURLBuffer = null;

			try
			{
				FURLBuffer = SBStrUtils.__Global.StrToUTF8(FURL);
				int bufSize = (FURLBuffer != null) ? FURLBuffer.Length : 0;

				if (Buffer == null || Size < bufSize)
				{
					Size = bufSize;
					return;
				}

				SBUtils.__Global.SBMove(FURLBuffer, 0, Buffer, 0, bufSize);
				Size = bufSize;
			}
			finally
			{
				// Dropping the reference in finally covers both the size-query return and the
				// normal copy.
				FURLBuffer = null;
			}
		}

		public TElPGPPolicyURLSignatureSubpacket()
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
			if (!(Source is TElPGPPolicyURLSignatureSubpacket))
				throw new EElPGPInvalidTypeCastException("Invalid type cast");

			FURL = string.Copy(((TElPGPPolicyURLSignatureSubpacket)(Source)).FURL);
		}

		public override void AssignTo(object Dest)
		{
			if (!(Dest is TElPGPPolicyURLSignatureSubpacket))
				throw new EElPGPInvalidTypeCastException("Invalid type cast");

			((TElPGPPolicyURLSignatureSubpacket)(Dest)).Assign(this);
		}

		/// <summary>
		///  The values of the policy URL.
		/// </summary>
		public string URL
		{
			get { return FURL; }
			set { FURL = value; }
		}
	}
}
