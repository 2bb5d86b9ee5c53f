// Replacement for the lost base class of the crypto library's CMS messages (SBCMS unit): the PKCS #7 message a
// CMS message wraps, its content, and the open/create/save cycle that calls the descendants' AfterLoad,
// BeforeSave and Reset (TElSignedCMSMessage, TElSignedAndEnvelopedCMSMessage).
using System.IO;
using SBPKCS7;

namespace SBCMS
{
	public class TElCMSMessage : SBUtils.TSBDisposableBase
	{
		protected internal TElPKCS7Message FMessage;
		protected internal TElCMSContent FContent;
		protected internal bool FDetached;
		protected internal bool FNew;

		public TElCMSMessage() : base()
		{
			FMessage = new TElPKCS7Message();
			FContent = new TElCMSContent();
		}

		public override void Destroy()
		{
			object Obj = FContent;
			SBUtils.__Global.FreeAndNil(ref Obj);
			FContent = null;
			Obj = FMessage;
			SBUtils.__Global.FreeAndNil(ref Obj);
			FMessage = null;
			base.Destroy();
		}

		protected internal virtual void AfterLoad()
		{
		}

		protected internal virtual void BeforeSave()
		{
		}

		/// <summary>Empties the message and its content.</summary>
		protected internal virtual void Reset()
		{
			FMessage.Reset();
			FContent.Clear();
			FDetached = false;
			FNew = false;
		}

		/// <summary>
		/// Reads the message from Stream. A detached message takes its content
		/// from DataStream, Size bytes from Offset (the rest of it when 0).
		/// </summary>
		public void Open(Stream Stream, Stream DataStream, long Offset, long Size)
		{
			Reset();
			int Err = FMessage.LoadFromStream(Stream, 0);
			if (Err != 0)
				throw new EElCMSError(Err, 0, "Failed to read the CMS message");
			object Obj = FContent;
			SBUtils.__Global.FreeAndNil(ref Obj);
			FContent = null;
			if (DataStream != null)
			{
				FContent = new TElCMSContent();
				FContent.Init(DataStream, Offset, (Size == 0) ? DataStream.Length - Offset : Size);
			}
			AfterLoad();
		}

		/// <summary>Starts a new message over Size bytes of Buffer.</summary>
		public void CreateNew(byte[] Buffer, int StartIndex, int Size)
		{
			Reset();
			FContent.Init(Buffer, StartIndex, Size);
			FNew = true;
		}

		public void Save(Stream Stream)
		{
			BeforeSave();
			FMessage.SaveToStream(Stream);
		}

		public void Clear()
		{
			Reset();
		}

		public TElCMSContent Content
		{
			get { return FContent; }
		}

		public bool Detached
		{
			get { return FDetached; }
			set { FDetached = value; }
		}

		public bool UseUndefSize
		{
			get { return FMessage.UseUndefSize; }
			set { FMessage.UseUndefSize = value; }
		}
	}
}
