// Replacement for the lost OCSP client base of the crypto library's SBOCSPClient unit (TElOCSPClient, the
// transport-independent half: the request built from the unit's own CertID helpers, the reply read into
// TElOCSPResponse) and the event types of SBOCSPClient and SBOCSPCommon. Transports (TElFileOCSPClient...)
// derive from it and supply PerformRequest and SupportsLocation.
using System.IO;
using SBASN1Tree;
using SBCustomCertStorage;
using SBUtils;
using SBX509;

namespace SBOCSPCommon
{
	public delegate void TSBOCSPCertificateNeededEvent(object Sender, ref TElX509Certificate Certificate);
}

namespace SBOCSPClient
{
	public delegate void TSBOCSPValidationNeededEvent(object Sender, string URL, Stream Request, Stream Reply, ref bool Handled);

	public abstract class TElOCSPClient : SBOCSPCommon.TElOCSPClass
	{
		protected TElCustomCertStorage FCertStorage;
		protected TElCustomCertStorage FIssuerCertStorage;
		protected TElOCSPResponse FResponse = new TElOCSPResponse();
		protected string FURL = "";
		protected byte[] FNonce;

		public TElOCSPClient(TSBComponentBase Owner) : base(Owner)
		{
		}

		public TElOCSPClient() : this(null)
		{
		}

		public override void Destroy()
		{
			object Obj = FResponse;
			SBUtils.__Global.FreeAndNil(ref Obj);
			FResponse = null;
			base.Destroy();
		}

		public abstract bool SupportsLocation(string URI);

		/// <summary>Sends the request to URL; ServerResult gets the responder's status, Reply the response.</summary>
		public abstract int PerformRequest(ref short ServerResult, ref byte[] Reply);

		/// <summary>
		/// An OCSPRequest (RFC 6960) for every certificate of CertStorage, each identified with SHA-1 hashes of
		/// its issuer (from IssuerCertStorage) and carrying a fresh nonce. Returns 0, SB_OCSP_ERROR_NO_CERTIFICATES
		/// or SB_OCSP_ERROR_NO_ISSUER_CERTIFICATES.
		/// </summary>
		protected int CreateRequest(ref byte[] Request)
		{
			if ((FCertStorage == null) || (FCertStorage.Count == 0))
				return SBOCSPCommon.__Global.SB_OCSP_ERROR_NO_CERTIFICATES;
			if ((FIssuerCertStorage == null) || (FIssuerCertStorage.Count == 0))
				return SBOCSPCommon.__Global.SB_OCSP_ERROR_NO_ISSUER_CERTIFICATES;
			byte[][] Requests = new byte[FCertStorage.Count][];
			for (int i = 0; i < FCertStorage.Count; i++)
			{
				TElX509Certificate Cert = FCertStorage[i];
				TElX509Certificate Issuer = FIssuerCertStorage[(i < FIssuerCertStorage.Count) ? i : 0];
				byte[] NameHash = null;
				byte[] KeyHash = null;
				SBOCSPClient.__Global.GetOCSPCertID(Cert, Issuer, SBConstants.__Global.SB_ALGORITHM_DGST_SHA1, ref NameHash, ref KeyHash);
				byte[] CertID = SBASN1.__Global.WriteArraySequence(new byte[][] {
					SBOCSPClient.__Global.WriteHashAlgorithm(SBConstants.__Global.GetOIDByHashAlgorithm(SBConstants.__Global.SB_ALGORITHM_DGST_SHA1)),
					SBASN1.__Global.WriteOctetString(NameHash),
					SBASN1.__Global.WriteOctetString(KeyHash),
					SBASN1.__Global.WriteInteger(Cert.SerialNumber) });
				Requests[i] = SBASN1.__Global.WriteArraySequence(new byte[][] { CertID });
			}
			FNonce = new byte[16];
			SBRandom.__Global.SBRndGenerate(ref FNonce, 16);
			byte[] TBSRequest = SBASN1.__Global.WriteArraySequence(new byte[][] {
				SBASN1.__Global.WriteArraySequence(Requests),
				SBASN1.__Global.WritePrimitive(0xA2, SBOCSPClient.__Global.WriteNonce(FNonce)) });
			Request = SBASN1.__Global.WriteArraySequence(new byte[][] { TBSRequest });
			return 0;
		}

		/// <summary>
		/// Reads an OCSPResponse: ServerResult gets its responseStatus, and a successful one is loaded into
		/// Response. Returns 0 or SB_OCSP_ERROR_WRONG_DATA.
		/// </summary>
		protected int ProcessReply(byte[] Reply, ref short ServerResult)
		{
			TElASN1ConstrainedTag Tag = TElASN1ConstrainedTag.CreateInstance();
			try
			{
				if (!Tag.LoadFromBuffer(Reply) || (Tag.Count != 1) || !Tag.GetField(0).CheckType(0x30, true))
					return SBOCSPCommon.__Global.SB_OCSP_ERROR_WRONG_DATA;
				TElASN1ConstrainedTag Seq = TElASN1CustomTag.AsConstrainedTag(Tag.GetField(0));
				if ((Seq.Count < 1) || !Seq.GetField(0).CheckType(0x0A, false))
					return SBOCSPCommon.__Global.SB_OCSP_ERROR_WRONG_DATA;
				byte[] Status = TElASN1CustomTag.AsSimpleTag(Seq.GetField(0)).Content;
				ServerResult = ((Status != null) && (Status.Length > 0)) ? Status[Status.Length - 1] : SBOCSPCommon.__Global.oseMalformedRequest;
				if (ServerResult == SBOCSPCommon.__Global.oseSuccessful)
					FResponse.Load(Reply, 0, Reply.Length);
				return 0;
			}
			finally
			{
				object Obj = Tag;
				SBUtils.__Global.FreeAndNil(ref Obj);
			}
		}

		public string URL
		{
			get { return FURL; }
			set { FURL = value; }
		}

		public TElCustomCertStorage CertStorage
		{
			get { return FCertStorage; }
			set { FCertStorage = value; }
		}

		public TElCustomCertStorage IssuerCertStorage
		{
			get { return FIssuerCertStorage; }
			set { FIssuerCertStorage = value; }
		}

		public TElOCSPResponse Response
		{
			get { return FResponse; }
		}
	}
}
