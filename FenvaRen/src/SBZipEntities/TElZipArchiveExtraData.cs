/*
 * Reads and writes one archive-level extra-data record, whose body is a 32-bit length followed by
 * that many bytes of extensions held in a TElZipEntityExtensions. Reading happens in steps. Load
 * asks for 4 bytes, DataAvailable widens the request by the stored length once those 4 arrive, and
 * BodyLoaded parses the extensions when the spool holds exactly that total. Save builds the whole
 * record in FInputSpool and hands it to DoWrite in one call.
 */
using System;
using SBUtils;
using SBZipUtils;
using SBZipEntities;

namespace SBZipEntities
{
    [System.Runtime.InteropServices.ComVisible(true)]
	public partial class TElZipArchiveExtraData : TElZipEntity
	{
		protected TElZipEntityExtensions FExtensions;

		protected override uint GetBodySize()
		{
			return (uint)(4 + FExtensions.BodySize);
		}

		protected override void BodyLoaded()
		{
			Byte[] data = null;
			uint size = SBZipUtils.__Global.BufferToUINT32(this.FInputSpool, 0);
			SBUtils.__Global.SetLength(ref data, (int)size);
			SBUtils.__Global.SBMove(FInputSpool, 4, data, 0, (int)size);
			FExtensions.Size32Bit = true;
			FExtensions.LoadFromBuffer(data, 0, (int)size);
			SBUtils.__Global.ReleaseArray(ref data);
			base.BodyLoaded();
		}

		public TElZipArchiveExtraData() : base()
		{
			FExtensions = new TElZipEntityExtensions();
		}

		public override void Destroy()
		{
			// FreeAndNil takes a ref object, so the field goes through a local and then takes back
			// whatever the call leaves there.
			object extensions = FExtensions;
			SBUtils.__Global.FreeAndNil(ref extensions);
			FExtensions = (TElZipEntityExtensions)extensions;
			base.Destroy();
		}

		public override void Assign(TElZipEntity Source)
		{
			base.Assign(Source);
			if (!(Source is TElZipArchiveExtraData))
				throw new EElZipError("Invalid type cast");
			FExtensions.Assign((Source as TElZipArchiveExtraData).FExtensions);
		}

		public override void AssignTo(TElZipEntity Dest)
		{
			if (!(Dest is TElZipArchiveExtraData))
				throw new EElZipError("Invalid type cast");
			(Dest as TElZipArchiveExtraData).Assign(this);
		}

		public override void Load(Object UserData)
		{
			base.Load(UserData);
			FBytesNeeded = 4;
		}

		public override void Save(Object UserData)
		{
			byte[] data = FExtensions.Save();
			// The input spool is reused as the output buffer: the fixed constant at offset 0, the
			// extension length at 4, and the extensions from 8. It is emptied after the write.
			SBUtils.__Global.SetLength(ref FInputSpool, 8 + (data == null ? 0 : data.Length));
			SBZipUtils.__Global.UINT32ToBuffer(ref FInputSpool, 0, 134630224);
			SBZipUtils.__Global.UINT32ToBuffer(ref FInputSpool, 4, (uint)(data == null ? 0 : data.Length));
			SBUtils.__Global.SBMove(data, 0, this.FInputSpool, 8, (data == null ? 0 : data.Length));
			this.DoWrite(this.FInputSpool, 0, (this.FInputSpool == null ? 0 : this.FInputSpool.Length));
			SBUtils.__Global.SetLength(ref FInputSpool, 0);
			SBUtils.__Global.ReleaseArray(ref data);
		}

		public override void DataAvailable()
		{
			base.DataAvailable();
			if (FDataInSpool == this.FBytesNeeded)
			{
				// A zero length leaves the request at 4, so the check below passes at once and
				// BodyLoaded parses an empty extension block.
				if ((FBytesNeeded == 4) && (SBZipUtils.__Global.BufferToUINT32(this.FInputSpool, 0) != 0))
				{
					uint size = SBZipUtils.__Global.BufferToUINT32(this.FInputSpool, 0);
					// Rejects lengths that would push the total past int.MaxValue. With 4 bytes
					// already needed, the largest accepted length is int.MaxValue - 4.
					if (size > (long)int.MaxValue - FBytesNeeded)
						throw new EElZipError("Invalid ZIP packet");
					FBytesNeeded += size;
				}
				if (FBytesNeeded == FDataInSpool)
					this.BodyLoaded();
			}
		}

		public TElZipEntityExtensions Extensions
		{
			get { return FExtensions; }
		}
	}
}
