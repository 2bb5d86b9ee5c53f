using System;
using SBPGPConstants;
using SBPGPExceptions;
using SBUtils;
using SBStrUtils;

namespace SBPGPEntities
{

	/// <summary>
	///  This class represents the key flags signature subpacket.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	public class TElPGPKeyFlagsSignatureSubpacket : TElPGPSignatureSubpacket
	{

		internal bool FCertifyOtherKeys;
		internal bool FSignData;
		internal bool FEncryptData;
		internal bool FEncryptStorage;
		internal bool FSplitKey;
		internal bool FGroupKey;
		internal bool FAuthenticate;
		/// <summary>
		/// Number of octets the flags occupied when loaded, so a longer flag field keeps its length
		/// on save; starts at 1.
		/// </summary>
		internal int FOctets;

		internal override byte GetPacketType()
		{
			return 27;
		}

		/// <summary>
		///  Loads the subpacket contents from the memory buffer
		/// </summary>
		/// <param name="Buffer"> Buffer to load the subpacket from </param>
		/// <param name="Size"> Size of the buffer </param>
		protected internal override void LoadFromBuffer(byte[] Buffer, int Size)
		{
			// An empty body is accepted and leaves every flag and FOctets unchanged.
			if (Size > 0)
			{
				byte b = Buffer[0];

				// Only seven known bits of the first octet are read; other bits and later octets
				// are dropped, so saving does not preserve them.
				FCertifyOtherKeys = (b & 1) == 1;
				FSignData = (b & 2) == 2;
				FEncryptData = (b & 4) == 4;
				FEncryptStorage = (b & 8) == 8;
				FSplitKey = (b & 16) == 16;
				FAuthenticate = (b & 32) == 32;
				FGroupKey = (b & 128) == 128;
				// Remembering the loaded length lets SaveToBuffer write the same number of octets,
				// e.g. a 3-octet field saves as 3.
				FOctets = Size;
			}
		}

		protected internal override void SaveToBuffer(ref byte[] Buffer, ref int Size)
		{
			// Size query: reports FOctets without writing when the buffer is missing or shorter.
			if (Buffer == null || Size < FOctets)
			{
				Size = FOctets;
				return;
			}

			byte b = (byte)0;

			if (FCertifyOtherKeys)
				b |= 1;
			if (FSignData)
				b |= 2;
			if (FEncryptData)
				b |= 4;
			if (FEncryptStorage)
				b |= 8;
			if (FSplitKey)
				b |= 16;
			if (FAuthenticate)
				b |= 32;
			if (FGroupKey)
				b |= 128;

			Buffer[0] = b;
			// Octets after the first are written as zero, so only the seven known flags survive a
			// load/save round trip.
			int i = FOctets - 1;
			int tempInt1 = 1;

			if (tempInt1 <= i)
			{
				i++;
				do
				{
					Buffer[tempInt1] = (byte)0;
					tempInt1++;
				} while (tempInt1 != i);
			}

			Size = FOctets;
		}

		public TElPGPKeyFlagsSignatureSubpacket()
		{
			FOctets = 1;
		}

		public override void Assign(object Source)
		{
			base.Assign(Source);
			if (!(Source is TElPGPKeyFlagsSignatureSubpacket))
				throw new EElPGPInvalidTypeCastException("Invalid type cast");

			FCertifyOtherKeys = ((TElPGPKeyFlagsSignatureSubpacket)(Source)).FCertifyOtherKeys;
			FSignData = ((TElPGPKeyFlagsSignatureSubpacket)(Source)).FSignData;
			FEncryptData = ((TElPGPKeyFlagsSignatureSubpacket)(Source)).FEncryptData;
			FEncryptStorage = ((TElPGPKeyFlagsSignatureSubpacket)(Source)).FEncryptStorage;
			FSplitKey = ((TElPGPKeyFlagsSignatureSubpacket)(Source)).FSplitKey;
			FGroupKey = ((TElPGPKeyFlagsSignatureSubpacket)(Source)).FGroupKey;
			FAuthenticate = ((TElPGPKeyFlagsSignatureSubpacket)(Source)).FAuthenticate;
			FOctets = ((TElPGPKeyFlagsSignatureSubpacket)(Source)).FOctets;
		}

		public override void AssignTo(object Dest)
		{
			if (!(Dest is TElPGPKeyFlagsSignatureSubpacket))
				throw new EElPGPInvalidTypeCastException("Invalid type cast");

			((TElPGPKeyFlagsSignatureSubpacket)(Dest)).Assign(this);
		}

		/// <summary>
		///  The 'Certify other keys' flag.
		/// </summary>
		public bool CertifyOtherKeys
		{
			get { return FCertifyOtherKeys; }
			set { FCertifyOtherKeys = value; }
		}

		/// <summary>
		///  The 'Sign data' flag.
		/// </summary>
		public bool SignData
		{
			get { return FSignData; }
			set { FSignData = value; }
		}

		/// <summary>
		///  The 'Encrypt data' flag.
		/// </summary>
		public bool EncryptData
		{
			get { return FEncryptData; }
			set { FEncryptData = value; }
		}

		/// <summary>
		///  The 'Encrypt storage' flag.
		/// </summary>
		public bool EncryptStorage
		{
			get { return FEncryptStorage; }
			set { FEncryptStorage = value; }
		}

		/// <summary>
		///  The 'Split key' flag.
		/// </summary>
		public bool SplitKey
		{
			get { return FSplitKey; }
			set { FSplitKey = value; }
		}

		/// <summary>
		///  The 'Group key' flag.
		/// </summary>
		public bool GroupKey
		{
			get { return FGroupKey; }
			set { FGroupKey = value; }
		}
	}
}
