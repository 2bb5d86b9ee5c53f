/*
 * Holds a revocation reason code and an optional UTF-8 comment, translating between the wire
 * layout (one reason octet followed by the comment bytes) and an internal code. LoadFromBuffer
 * parses the octet and the comment, SaveToBuffer either reports the needed size or writes both
 * back, and Assign copies both fields from another instance of the same class.
 */
using System;
using SBPGPConstants;
using SBPGPExceptions;
using SBUtils;
using SBStrUtils;

namespace SBPGPEntities
{

	/// <summary>
	///  This class represents the reason for revocation signature subpacket.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	public class TElPGPReasonForRevocationSignatureSubpacket : TElPGPSignatureSubpacket
	{

		/// <summary>
		/// Internal reason code from 0 to 4, where 4 stands for wire octet 32 and 0 for any octet
		/// not listed in LoadFromBuffer.
		/// </summary>
		internal int FReason;
		internal string FComment;

		internal override byte GetPacketType()
		{
			return 29;
		}

		/// <summary>
		///  Loads the subpacket contents from the memory buffer
		/// </summary>
		/// <param name="Buffer"> Buffer to load the subpacket from </param>
		/// <param name="Size"> Size of the buffer </param>
		protected internal override void LoadFromBuffer(byte[] Buffer, int Size)
		{
			if (Size < 1)
				throw new EElPGPInvalidSignatureSubpacketException("Invalid signature subpacket");

			// Unlisted octets collapse to 0, so a wire octet of 5 loads as 0 and is saved back as
			// 0.
			switch (Buffer[0])
			{
				case 1:
					FReason = 1;
					break;
				case 2:
					FReason = 2;
					break;
				case 3:
					FReason = 3;
					break;
				case 32:
					FReason = 4;
					break;
				default:
					FReason = 0;
					break;
			}

			// With Size exactly 1 the comment is left as it was rather than cleared, so a reused
			// object keeps its earlier comment.
			if (Size > 1)
				FComment = SBStrUtils.__Global.UTF8ToStr(SBStrUtils.__Global.Copy(Buffer, 1, Size - 1));
		}

		protected internal override void SaveToBuffer(ref byte[] Buffer, ref int Size)
		{
			byte[] FCommentBuffer = null;

			try
			{
				FCommentBuffer = SBStrUtils.__Global.StrToUTF8(FComment);
				// The needed size is one reason octet plus the comment's UTF-8 length, so a
				// comment "ab" gives 3.
				int bufSize = 1 + ((FCommentBuffer != null) ? FCommentBuffer.Length : 0);

				// Size query: with no buffer, or one too small, only the needed size is returned
				// and nothing is written.
				if (Buffer == null || Size < bufSize)
				{
					Size = bufSize;
					return;
				}

				// Codes outside 0 to 4 set through the Reason property are written as 0.
				switch (FReason)
				{
					case 1:
						Buffer[0] = (byte)1;
						break;
					case 2:
						Buffer[0] = (byte)2;
						break;
					case 3:
						Buffer[0] = (byte)3;
						break;
					case 4:
						Buffer[0] = (byte)32;
						break;
					case 0:
						Buffer[0] = (byte)0;
						break;
					default:
						Buffer[0] = (byte)0;
						break;
				}

				string tempStr1 = (string)(FComment);
				int tempInt1 = (tempStr1 != null) ? tempStr1.Length : 0;

				if (tempInt1 > 0)
					SBUtils.__Global.SBMove(FCommentBuffer, 0, Buffer, 1, bufSize - 1);

				Size = bufSize;
			}
			finally
			{
				// This also runs on the size-query return, so the temporary UTF-8 array is
				// released on every path.
				SBUtils.__Global.ReleaseArray(ref FCommentBuffer);
			}
		}

		public TElPGPReasonForRevocationSignatureSubpacket() : base()
		{
			FComment = "";
		}

		public override void Destroy()
		{
			SBUtils.__Global.ReleaseString(ref FComment);
			base.Destroy();
		}

		public override void Assign(object Source)
		{
			base.Assign(Source);
			if (!(Source is TElPGPReasonForRevocationSignatureSubpacket))
				throw new EElPGPInvalidTypeCastException("Invalid type cast");

			FReason = ((TElPGPReasonForRevocationSignatureSubpacket)(Source)).FReason;
			FComment = string.Copy(((TElPGPReasonForRevocationSignatureSubpacket)(Source)).FComment);
		}

		public override void AssignTo(object Dest)
		{
			if (!(Dest is TElPGPReasonForRevocationSignatureSubpacket))
				throw new EElPGPInvalidTypeCastException("Invalid type cast");

			((TElPGPReasonForRevocationSignatureSubpacket)(Dest)).Assign(this);
		}

		/// <summary>
		///  The reason code.
		/// </summary>
		public int Reason
		{
			get { return FReason; }
			set { FReason = value; }
		}

		/// <summary>
		///  The comment.
		/// </summary>
		public string Comment
		{
			get { return FComment; }
			set { FComment = value; }
		}
	}
}
