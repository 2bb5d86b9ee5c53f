/*
 * Wraps Diffie-Hellman key values and a DH encrypt/decrypt processor around a pluggable crypto
 * provider. TElDHKeyMaterial keeps no numbers of its own: P, G, X, Y, peer Y and the preserve flag
 * are all properties of the provider key in FCryptoKey, and every accessor, XML and ASN.1 routine,
 * comparison and copy reads or writes through that object. TElDHPublicKeyCrypto takes such
 * material and drives a provider context: Init creates the context, each Update appends provider
 * output to FSpool, and Final appends the last output, writes the whole spool out and releases the
 * context, so Init must come first. Signing is refused. Each class has a MetaClass singleton that
 * builds instances and is returned by GetMetaClass.
 */
using System;

using SBUtils;
using SBASN1;
using SBASN1Tree;
using SBRandom;
using SBConstants;
using SBCustomCrypto;
using SBPEM;
using SBPKCS8;
using SBCryptoProv;
using SBAlgorithmIdentifier;
using SBTypes;

namespace SBPublicKeyCrypto
{
	[System.Runtime.InteropServices.ComVisibleAttribute(true)]
	[SBTypes.PopulateAsyncMethodsAttribute(true)]
	public partial class TElDHKeyMaterial : TElPublicKeyMaterial
	{
		/// <summary>
		/// Algorithm code handed to the provider when creating keys; the crypto class keeps its own
		/// copy, and its MetaClass accepts only that value.
		/// </summary>
		private const int SB_ALGORITHM_PKA_DH = 29703;

		/// <summary>
		/// Set to dhRaw by Reset, copied by Assign, and exposed read-only through KeyFormat.
		/// </summary>
		protected internal TSBDHKeyFormat FKeyFormat;

		/// <summary>
		/// Null-tolerant length, so a key property the provider returns as null counts as empty in
		/// the checks below.
		/// </summary>
		private static int Length(byte[] Value)
		{
			return (Value == null) ? 0 : Value.Length;
		}
	
		/// <summary>
		/// Puts both format fields back to raw; called by every constructor and before key
		/// generation.
		/// </summary>
		protected internal void Reset()
		{
			FKeyFormat = TSBDHKeyFormat.dhRaw;
			FStoreFormat = TSBKeyStoreFormat.ksfRaw;
		}

		/// <summary>
		/// Resets the formats, then has the provider key generate a key of the requested size with
		/// no extra parameters.
		/// </summary>
		protected internal override void InternalGenerate(int Bits)
		{
			SBUtils.TSBProgressFunc func = (FWorkingThread != null) ? 
				new SBUtils.TSBProgressFunc(((TElPublicKeyMaterialWorkingThread)(FWorkingThread)).ProgressHandler) : null;
			
			Reset();
			FCryptoKey.Generate(Bits, null, null, null);
		}

		/// <summary>
		/// No check is made on the key values; validity is reported as true in every state.
		/// </summary>
		protected override bool GetValid()
		{
			return true;
		}
		
		protected override int GetBits()
		{
			return FCryptoKey.Bits;
		}

		/// <summary>
		/// Each getter reads one key property from FCryptoKey on every call; nothing is cached, so
		/// results follow the key's current state.
		/// </summary>
		protected internal byte[] GetP()
		{
			return FCryptoKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_DH_P, null);
		}

		protected internal byte[] GetG()
		{
			return FCryptoKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_DH_G, null);
		}

		protected internal byte[] GetX()
		{
			return FCryptoKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_DH_X, null);
		}

		protected internal byte[] GetY()
		{
			return FCryptoKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_DH_Y, null);
		}
		
		protected internal byte[] GetPeerY()
		{
			return FCryptoKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_DH_PEER_Y, null);
		}

		/// <summary>
		/// Setters pass the whole array straight to the key; only LoadPublic and LoadPeerY take a
		/// sub-range.
		/// </summary>
		protected internal void SetP(byte[] Value)
		{
			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_DH_P, Value);
		}

		protected internal void SetG(byte[] Value)
		{
			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_DH_G, Value);
		}

		protected internal void SetX(byte[] Value)
		{
			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_DH_X, Value);
		}

		protected internal void SetY(byte[] Value)
		{
			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_DH_Y, Value);
		}
		
		protected internal void SetPeerY(byte[] Value)
		{
			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_DH_PEER_Y, Value);
		}

		protected internal bool GetPreserveGroupParameters()
		{
			// The flag is stored as a buffer; the false default applies when the property yields
			// no usable value.
			return SBCryptoProvUtils.__Global.GetBoolFromBuffer(
				FCryptoKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_DH_PRESERVE_GROUP_PARAMS, null), false);
		}

		protected internal void SetPreserveGroupParameters(bool Value)
		{
			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_DH_PRESERVE_GROUP_PARAMS,
				SBCryptoProvUtils.__Global.GetBufferFromBool(Value));
		}

		/// <summary>
		/// Uses the default provider of the global default manager.
		/// </summary>
		public TElDHKeyMaterial() : this((SBCryptoProv.TElCustomCryptoProvider)null)
		{
		}

		/// <summary>
		/// FProvider is set by the base constructor from Prov; a new empty DH key is created from
		/// it before the formats are reset.
		/// </summary>
		public TElDHKeyMaterial(
			SBCryptoProv.TElCustomCryptoProvider Prov
		) : 
			base(Prov)
		{
			FCryptoKey = FProvider.CreateKey(SB_ALGORITHM_PKA_DH, 0, null);
			Reset();
		}

		public TElDHKeyMaterial(
			SBCryptoProv.TElCustomCryptoProviderManager Manager,
			SBCryptoProv.TElCustomCryptoProvider Prov
		) : 
			base(Manager, Prov)
		{
			FCryptoKey = FProvider.CreateKey(SB_ALGORITHM_PKA_DH, 0, null);
			Reset();
		}

		/// <summary>
		/// Wraps an existing key rather than creating one; when Prov is null the provider falls
		/// back to the key's own provider, so Key must not be null in that case.
		/// </summary>
		public TElDHKeyMaterial(
			SBCryptoProv.TElCustomCryptoKey Key,
			SBCryptoProv.TElCustomCryptoProvider Prov
		)
		{
			Reset();
			if (Prov == null)
				Prov = Key.CryptoProvider;
			FCryptoKey = Key;
			FProvider = Prov;
		}

		public override void Destroy()
		{
			base.Destroy();
		}

		/// <summary>
		/// Copies P and G from a DH identifier into the key; any other identifier type throws.
		/// </summary>
		public override void LoadParameters(
			SBAlgorithmIdentifier.TElAlgorithmIdentifier AlgorithmIdentifier
		)
		{
			if (AlgorithmIdentifier is TElDHAlgorithmIdentifier)
			{
				P = (AlgorithmIdentifier as TElDHAlgorithmIdentifier).P;
				G = (AlgorithmIdentifier as TElDHAlgorithmIdentifier).G;
			}
			else
				throw new EElPublicKeyCryptoError("Invalid key parameters");
		}

		/// <summary>
		/// Writes this key's P and G into a DH identifier and replaces its Q; other identifier
		/// types throw.
		/// </summary>
		public override void SaveParameters(
			SBAlgorithmIdentifier.TElAlgorithmIdentifier AlgorithmIdentifier
		)
		{
			byte[] q = null;
			if (AlgorithmIdentifier is TElDHAlgorithmIdentifier)
			{
				(AlgorithmIdentifier as TElDHAlgorithmIdentifier).P = P;
				(AlgorithmIdentifier as TElDHAlgorithmIdentifier).G = G;
				// Q is given as a single byte holding 2.
				SBUtils.__Global.SetLength(ref q, 1);
				q[0] = 2;
				(AlgorithmIdentifier as TElDHAlgorithmIdentifier).Q = q;
			}
			else
				throw new EElPublicKeyCryptoError("Invalid key parameters");
		}

		/// <summary>
		/// Copies each given range before storing it. The Y range is stored as the peer Y property,
		/// so the key's own Y is left unchanged.
		/// </summary>
		public void LoadPublic(
			byte[] P,
			int PStartIndex,
			int PSize,
			byte[] G,
			int GStartIndex,
			int GSize,
			byte[] Y,
			int YStartIndex,
			int YSize
		)
		{
			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_DH_P, 
				SBUtils.__Global.CloneArray(P, PStartIndex, PSize));
			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_DH_G, 
				SBUtils.__Global.CloneArray(G, GStartIndex, GSize));
			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_DH_PEER_Y, 
				SBUtils.__Global.CloneArray(Y, YStartIndex, YSize));
		}

		/// <summary>
		/// Stores only the other party's public value, copied from the given range.
		/// </summary>
		public void LoadPeerY(
			byte[] Y,
			int YStartIndex,
			int YSize
		)
		{
			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_DH_PEER_Y, 
				SBUtils.__Global.CloneArray(Y, YStartIndex, YSize));
		}
		
		/// <summary>
		/// Encodes this key's Y as an ASN.1 INTEGER (tag 2). With Size 0 or a null Buffer only the
		/// needed size is returned; otherwise the encoding is written at Index, and Buffer must
		/// have room for Index plus the encoded length.
		/// </summary>
		public override void SavePublic(
			ref byte[] Buffer,
			int Index,
			ref int Size
		)
		{
			byte[] bp = null;
		
			TElASN1SimpleTag ASN1Obj = TElASN1SimpleTag.CreateInstance();
			try
			{
				ASN1Obj.TagId = 2;
				byte[] _lBytes = FCryptoKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_DH_Y, null);

				ASN1Obj.Content = _lBytes;
				int _nodeLen = 0;
				// First encoding into the empty bp just measures the node length.
				ASN1Obj.SaveToBuffer(ref bp, ref _nodeLen);

				// Size query: e.g. a Y that encodes to 130 bytes sets Size to 130 and writes
				// nothing.
				if ((Size == 0) || (Buffer == null))
					Size = _nodeLen;
				else
				{
					// A Size smaller than the encoding is an error, not a truncation.
					if (_nodeLen > Size)
						throw new EElPublicKeyCryptoError("Output buffer is too small");

					// At Index 0 the tag encodes directly into the caller's buffer.
					if (Index == 0)
						ASN1Obj.SaveToBuffer(ref Buffer, ref Size);
					else
					{
						// For a nonzero Index the tag is encoded into a temporary of exact length
						// and then moved; e.g. 130 bytes at Index 4 land in Buffer[4..133] and
						// Size becomes 130.
						SBUtils.__Global.SetLength(ref bp, _nodeLen);
						ASN1Obj.SaveToBuffer(ref bp, ref _nodeLen);
						if (_nodeLen <= Size)
						{
							SBUtils.__Global.SBMove(bp, 0, Buffer, Index, _nodeLen);
						}
						Size = _nodeLen;
						SBUtils.__Global.ReleaseArray(ref bp);
					}
				}
			}
			finally
			{
				// FreeAndNil takes an object by ref, hence the round trip through a typed
				// temporary.
				object TempObj = ASN1Obj;
				SBUtils.__Global.FreeAndNil(ref TempObj);
				ASN1Obj = (TElASN1SimpleTag)TempObj;
			}
		}
		
		/// <summary>
		/// Secret export and import are handed to the provider key, so the byte format is whatever
		/// that provider uses.
		/// </summary>
		public override void SaveSecret(
			ref byte[] Buffer,
			int Index,
			ref int Size
		)
		{
			FCryptoKey.ExportSecret(ref Buffer, Index, ref Size, null);
		}

		public override void LoadSecret(
			byte[] Buffer,
			int Index,
			int Size
		)
		{
			FCryptoKey.ImportSecret(Buffer, Index, Size, null);
		}

		/// <summary>
		/// Clears the key, then parses a DHKeyValue element. Exactly six base64 components must
		/// come back.
		/// </summary>
		public override void  LoadFromXML(
			string Str
		)
		{
			Clear();

			byte[][] components = __Global.ParseXmlString(Str, "DHKeyValue", __Global.xmlDHParamNames);

			if (((components == null) ? 0 : components.Length) != 6)
				throw new EElPublicKeyCryptoError("Invalid XML string");

			// An empty second or third component falls back to the fifth or sixth one
			// respectively.
			if (Length(components[1]) == 0)
				components[1] = components[4];

			if (Length(components[2]) == 0)
				components[2] = components[5];

			// After the fallbacks, the first three components must all be present.
			if ((Length(components[0]) == 0) || 
				(Length(components[1]) == 0) ||
				(Length(components[2]) == 0))
				throw new EElPublicKeyCryptoError("Invalid XML string");

			// A nonempty fifth component is rejected as unsupported, even when it was just used as
			// the fallback.
			if (Length(components[4]) > 0)
				throw new EElPublicKeyCryptoError("Unsupported operation");

			// Loads as public values, so the third component ends up in peer Y through LoadPublic.
			LoadPublic(components[0], 0, Length(components[0]), components[1], 0, Length(components[1]),
				components[2], 0, Length(components[2]));
		}

		/// <summary>
		/// Emits base64 P, G, Y and, when asked and a secret part exists, X. With neither a secret
		/// nor a public part the result is the empty string.
		/// </summary>
		public override string SaveToXML(
			bool IncludePrivateKey = false
		)
		{
			string s = "";

			if (IncludePrivateKey && (SecretKey))
			{
				s = string.Format(
					"<DHKeyValue><P>{0}</P><G>{1}</G><Y>{2}</Y><X>{3}</X></DHKeyValue>",
					__Global.ConvertToBase64String(P),
					__Global.ConvertToBase64String(G),
					__Global.ConvertToBase64String(Y),
					__Global.ConvertToBase64String(X)
				);
			}
			else if (PublicKey)
			{
				s = string.Format(
					"<DHKeyValue><P>{0}</P><G>{1}</G><Y>{2}</Y></DHKeyValue>",
					__Global.ConvertToBase64String(P),
					__Global.ConvertToBase64String(G),
					__Global.ConvertToBase64String(Y)
				);
			}

			return s;
		}

		/// <summary>
		/// Only DH material is accepted. The current key is released through the current FProvider
		/// before that field is overwritten, so it goes back to the provider that holds it; the
		/// copy is made by the source key's own provider.
		/// </summary>
		public override void Assign(
			SBCustomCrypto.TElKeyMaterial Source
		)
		{
			if (!(Source is TElDHKeyMaterial))
				throw new EElPublicKeyCryptoError("Invalid key material type");
			
			TElDHKeyMaterial _source = Source as TElDHKeyMaterial;

			FProvider.ReleaseKey(ref FCryptoKey);
			FCryptoKey = _source.FCryptoKey.CryptoProvider.CloneKey(_source.FCryptoKey);
				
			// Format, provider and manager are taken from the source so this object then behaves
			// as a copy of it.
			FKeyFormat = _source.FKeyFormat;
			FProvider = (Source as TElDHKeyMaterial).FProvider;
			FProviderManager = (Source as TElDHKeyMaterial).FProviderManager;
		}

		/// <summary>
		/// The fresh key made by the constructor is released and replaced inside Assign.
		/// </summary>
		public override SBCustomCrypto.TElKeyMaterial Clone()
		{
			SBCustomCrypto.TElKeyMaterial _tmp;
			_tmp = new TElDHKeyMaterial(FProvider);

			_tmp.Assign(this);
			return _tmp;
		}

		/// <summary>
		/// Non-DH sources or a mismatch in public presence give false. When both keys hold secrets
		/// and PublicOnly is false, the provider's key comparison decides; otherwise G, P and Y
		/// must each match in length and bytes.
		/// </summary>
		public override bool Equals(
			SBCustomCrypto.TElKeyMaterial Source,
			bool PublicOnly
		)
		{
			byte[] _x1 = null;
			byte[] _x2 = null;
			bool _res;

			SBUtils.__Global.SetLength(ref _x1, 0);
			SBUtils.__Global.SetLength(ref _x2, 0);

			_res = false;
			if (!(Source is TElDHKeyMaterial))
				return _res;
			if (CryptoKey.IsPublic != Source.CryptoKey.IsPublic)
				return _res;
			if (CryptoKey.IsSecret && Source.CryptoKey.IsSecret && !PublicOnly)
			{
				_res = CryptoKey.Equals(Source.CryptoKey, false, null);
				return _res;
			}
			_res = true;
			_x1 = (Source as TElDHKeyMaterial).GetG();
			_x2 = GetG();
			// Lengths are compared first, so e.g. 256 against 255 bytes fails without touching the
			// bytes.
			_res = _res && ((Length(_x1) == Length(_x2)) && (SBUtils.__Global.CompareMem(_x2, 0, _x1, 0, Length(_x2))));
			_x1 = (Source as TElDHKeyMaterial).GetP();
			_x2 = GetP();
			_res = _res && ((Length(_x1) == Length(_x2)) && (SBUtils.__Global.CompareMem(_x2, 0, _x1, 0, Length(_x2))));
			_x1 = (Source as TElDHKeyMaterial).GetY();
			_x2 = GetY();
			_res = _res && ((Length(_x1) == Length(_x2)) && (SBUtils.__Global.CompareMem(_x2, 0, _x1, 0, Length(_x2))));
			SBUtils.__Global.ReleaseArrays(ref _x1, ref _x2);
			return _res;
		}

		/// <summary>
		/// Non-DH material never matches; for DH material the provider key decides.
		/// </summary>
		public override bool Matches(
			SBCustomCrypto.TElKeyMaterial Source
		)
		{
			return (Source is TElDHKeyMaterial) ? CryptoKey.Matches(Source.CryptoKey, null) : false;
		}

		public override void ClearSecret()
		{
			FCryptoKey.ClearSecret();
		}

		public override void ClearPublic()
		{
			FCryptoKey.ClearPublic();
		}

		public TSBDHKeyFormat KeyFormat
		{
			get
			{
				return FKeyFormat;
			}
		}

		public byte[] P
		{
			get
			{
				return GetP();
			}
			set
			{
				SetP(value);
			}
		}

		public byte[] G
		{
			get
			{
				return GetG();
			}
			set
			{
				SetG(value);
			}
		}
		
		public byte[] X
		{
			get
			{
				return GetX();
			}
			set
			{
				SetX(value);
			}
		}

		public byte[] Y
		{
			get
			{
				return GetY();
			}
			set
			{
				SetY(value);
			}
		}
		
		public byte[] PeerY
		{
			get
			{
				return GetPeerY();
			}
			set
			{
				SetPeerY(value);
			}
		}

		public bool PreserveGroupParameters
		{
			get
			{
				return GetPreserveGroupParameters();
			}
			set
			{
				SetPreserveGroupParameters(value);
			}
		}

		public new class MetaClass : SBPublicKeyCrypto.TElPublicKeyMaterial.MetaClass
		{

		    public static MetaClass Instance
		    {
			    get { return fInstance; }
		    }

		    public override System.Type ActualType
		    {
			    get { return typeof(TElDHKeyMaterial); }
		    }
		
		    public override object @new(SBCryptoProv.TElCustomCryptoProvider Prov)
		    {
			    return new TElDHKeyMaterial(Prov);
		    }
		
		    public override object @new(SBCryptoProv.TElCustomCryptoProviderManager Manager, 
			    SBCryptoProv.TElCustomCryptoProvider Prov)
		    {
			    return new TElDHKeyMaterial(Manager, Prov);
		    }
		
		    public object @new(SBCryptoProv.TElCustomCryptoKey Key, 
			    SBCryptoProv.TElCustomCryptoProvider Prov)
		    {
			    return new TElDHKeyMaterial(Key, Prov);
		    }
		
		    public override object @new()
		    {
			    return new TElDHKeyMaterial();
		    }

		    internal static readonly MetaClass fInstance;

		    /// <summary>
		    /// The single instance is built once when the class is first used.
		    /// </summary>
		    static MetaClass()
		    {
			    fInstance = new MetaClass();
		    }
		}

		public override SBPublicKeyCrypto.TElPublicKeyMaterial.MetaClass GetMetaClass()
		{
			return TElDHKeyMaterial.MetaClass.fInstance;
		}
	} // TElDHKeyMaterial

	[System.Runtime.InteropServices.ComVisibleAttribute(true)]
	[SBTypes.PopulateAsyncMethodsAttribute(true)]
	public partial class TElDHPublicKeyCrypto : TElPublicKeyCrypto
	{
		private const int SB_ALGORITHM_PKA_DH = 29703;

		/// <summary>
		/// Accumulates provider output across Update calls until Final writes it out; emptied by
		/// each Init.
		/// </summary>
		protected internal byte[] FSpool;
		/// <summary>
		/// Set to dhpktRaw by the constructors; changed only while no operation is busy.
		/// </summary>
		protected internal TSBDHPublicKeyCryptoType FCryptoType;

		private static int Length(byte[] Value)
		{
			return (Value == null) ? 0 : Value.Length;
		}
		
		/// <summary>
		/// Needs material with a public part. The parameter object is filled by AdjustContextProps,
		/// used to pick a provider for pkoEncrypt and to open the context, and freed in the finally
		/// block whether or not that succeeds.
		/// </summary>
		protected internal override void EncryptInit()
		{
			if (FKeyMaterial == null)
				throw new EElPublicKeyCryptoError("Bad key material");
			if (!FKeyMaterial.PublicKey)
				throw new EElPublicKeyCryptoError("Bad key material");
			SBUtils.__Global.SetLength(ref FSpool, 0);

			SBCryptoProv.TElCPParameters Params = new SBCryptoProv.TElCPParameters();
			try
			{
				AdjustContextProps(Params);
				FContext = GetSuitableCryptoProvider(TSBPublicKeyOperation.pkoEncrypt,
					SB_ALGORITHM_PKA_DH, Params).EncryptInit(
					SB_ALGORITHM_PKA_DH, 0, FKeyMaterial.FCryptoKey, Params, null, null);
			}
			finally
			{
				object TempObj = Params;
				SBUtils.__Global.FreeAndNil(ref TempObj);
				Params = (SBCryptoProv.TElCPParameters)TempObj;
			}
		}

		/// <summary>
		/// Two-pass append: the first provider call only reports the output size, the spool grows
		/// by it, the second call writes at the old end, and the spool is trimmed to the reported
		/// count.
		/// </summary>
		protected internal override void EncryptUpdate(
			byte[] Buffer,
			int Index,
			int Size
		)
		{
			byte[] _spool = null;
			SBCryptoProv.TElCustomCryptoProvider C = FContext.CryptoProvider;
			int SpoolSize = 0;
			C.EncryptUpdate(FContext, Buffer, Index, Size, ref _spool, 0, ref SpoolSize, null, null, null);
			int L = Length(FSpool);
			// E.g. a 10-byte spool and a reported 32 bytes give 42 bytes, with new output written
			// from offset 10.
			SBUtils.__Global.SetLength(ref FSpool, L + SpoolSize);
			C.EncryptUpdate(FContext, Buffer, Index, Size, ref FSpool, L, ref SpoolSize, null, null, null);
			// Trimming uses the size from the second call, so a smaller actual output leaves no
			// stale tail.
			SBUtils.__Global.SetLength(ref FSpool, L + SpoolSize);
		}

		/// <summary>
		/// Same two-pass append for the final output, then the whole spool goes to the output and
		/// the context is released, so a new EncryptInit is needed before further use.
		/// </summary>
		protected internal override void EncryptFinal()
		{
			byte[] _spool = null;
			SBCryptoProv.TElCustomCryptoProvider C = FContext.CryptoProvider;
			int SpoolSize = 0;
			C.EncryptFinal(FContext, ref _spool, 0, ref SpoolSize, null, null, null);
			int L = Length(FSpool);
			SBUtils.__Global.SetLength(ref FSpool, SpoolSize + L);
			C.EncryptFinal(FContext, ref FSpool, L, ref SpoolSize, null, null, null);
			SBUtils.__Global.SetLength(ref FSpool, SpoolSize + L);
			WriteToOutput(FSpool, 0, Length(FSpool));
			FContext.CryptoProvider.ReleaseCryptoContext(ref FContext);
		}
		
		/// <summary>
		/// Unlike EncryptInit, only a null material is rejected; no public part is required.
		/// </summary>
		protected internal override void DecryptInit()
		{
			if (FKeyMaterial == null)
				throw new EElPublicKeyCryptoError("Bad key material");
			SBUtils.__Global.SetLength(ref FSpool, 0);

			SBCryptoProv.TElCPParameters Params = new SBCryptoProv.TElCPParameters();
			try
			{
				AdjustContextProps(Params);
				FContext = GetSuitableCryptoProvider(TSBPublicKeyOperation.pkoDecrypt, 
					SB_ALGORITHM_PKA_DH, Params).DecryptInit(
					SB_ALGORITHM_PKA_DH, 0, FKeyMaterial.FCryptoKey, Params, null, null);
			}
			finally
			{
				object TempObj = Params;
				SBUtils.__Global.FreeAndNil(ref TempObj);
				Params = (SBCryptoProv.TElCPParameters)TempObj;
			}
		}

		/// <summary>
		/// Same two-pass spool append as EncryptUpdate, using the decrypt calls.
		/// </summary>
		protected internal override void DecryptUpdate(
			byte[] Buffer,
			int Index,
			int Size
		)
		{
			byte[] _spool = null;
			SBCryptoProv.TElCustomCryptoProvider C = FContext.CryptoProvider;
			int SpoolSize = 0;
			C.DecryptUpdate(FContext, Buffer, Index, Size, ref _spool, 0, ref SpoolSize, null, null, null);
			int L = Length(FSpool);
			SBUtils.__Global.SetLength(ref FSpool, L + SpoolSize);
			C.DecryptUpdate(FContext, Buffer, Index, Size, ref FSpool, L, ref SpoolSize, null, null, null);
			SBUtils.__Global.SetLength(ref FSpool, L + SpoolSize);
		}
		
		/// <summary>
		/// Same as EncryptFinal for decryption: append, write the whole spool, release the context.
		/// </summary>
		protected internal override void DecryptFinal()
		{
			byte[] _spool = null;
			SBCryptoProv.TElCustomCryptoProvider C = FContext.CryptoProvider;
			int SpoolSize = 0;
			C.DecryptFinal(FContext, ref _spool, 0, ref SpoolSize, null, null, null);
			int L = Length(FSpool);
			SBUtils.__Global.SetLength(ref FSpool, L + SpoolSize);
			C.DecryptFinal(FContext, ref FSpool, L, ref SpoolSize, null, null, null);
			SBUtils.__Global.SetLength(ref FSpool, L + SpoolSize);
			WriteToOutput(FSpool, 0, Length(FSpool));
			FContext.CryptoProvider.ReleaseCryptoContext(ref FContext);
		}
		
		/// <summary>
		/// Signing and verifying always throw. For encrypt and decrypt the input may be at most
		/// Bits / 8 bytes, and that is also the estimate; e.g. 2048 bits gives 256, and 257 input
		/// bytes throw.
		/// </summary>
		protected internal override int EstimateOutputSize(
			byte[] InBuffer,
			int InIndex,
			int InSize,
			TSBPublicKeyOperation Operation
		)
		{
			if ((Operation == TSBPublicKeyOperation.pkoSign) || 
				(Operation == TSBPublicKeyOperation.pkoVerify))
				throw new EElPublicKeyCryptoError("Algorithm does not support signing");
			if (!(KeyMaterial is TElDHKeyMaterial))
				throw new EElPublicKeyCryptoError("Bad key material");
			if (((Operation == TSBPublicKeyOperation.pkoEncrypt) || 
				(Operation == TSBPublicKeyOperation.pkoDecrypt)) &&
				(InSize > FKeyMaterial.Bits / 8))
				throw new EElPublicKeyCryptoError("Input is too long");
			return FKeyMaterial.Bits / 8;
		}

		/// <summary>
		/// These static helpers answer through the MetaClass singleton.
		/// </summary>
		protected internal static bool IsAlgorithmSupported(
			int Alg
		)
		{
			return TElDHPublicKeyCrypto.MetaClass.fInstance.IsAlgorithmSupported(Alg);
		}

		protected internal static bool IsAlgorithmSupported(
			byte[] OID
		)
		{
			return TElDHPublicKeyCrypto.MetaClass.fInstance.IsAlgorithmSupported(OID);
		}

		protected internal static string GetName()
		{
			return TElDHPublicKeyCrypto.MetaClass.fInstance.GetName();
		}

     	protected internal static string GetDescription()
		{
			return TElDHPublicKeyCrypto.MetaClass.fInstance.GetDescription();
		}

		/// <summary>
		/// While an operation is busy the new value is silently ignored.
		/// </summary>
		protected internal void SetCryptoType(
			TSBDHPublicKeyCryptoType Value
		)
		{
			if (FBusy)
				return;
			FCryptoType = Value;
		}

		protected internal override bool GetSupportsEncryption()
		{
			return true;
		}

		protected internal override bool GetSupportsSigning()
		{
			return false;
		}

		/// <summary>
		/// While busy the call returns before the type check, so nothing changes and nothing
		/// throws; otherwise non-DH material throws.
		/// </summary>
		protected internal override void SetKeyMaterial(TElPublicKeyMaterial Material)
		{
			if (FBusy)
				return;
			if (!(Material is TElDHKeyMaterial))
				throw new EElPublicKeyCryptoError("Bad key material");
			FKeyMaterial = Material;
		}

		/// <summary>
		/// Uses the default provider of the global default manager.
		/// </summary>
		public TElDHPublicKeyCrypto() : this((SBCryptoProv.TElCustomCryptoProvider)null)
		{
		}

		public TElDHPublicKeyCrypto(
			SBCryptoProv.TElCustomCryptoProvider CryptoProvider
		) : 
			base(CryptoProvider)
		{
			FCryptoType = TSBDHPublicKeyCryptoType.dhpktRaw;
		}
		
		public new class MetaClass : SBPublicKeyCrypto.TElPublicKeyCrypto.MetaClass
		{
		    public static MetaClass Instance
		    {
			    get { return fInstance; }
		    }
		
		    public override System.Type ActualType
		    {
			    get { return typeof(TElDHPublicKeyCrypto); }
		    }
		
		    protected internal override bool IsAlgorithmSupported(int Alg)
		    {
			    return (Alg == SB_ALGORITHM_PKA_DH);
		    }

		    /// <summary>
		    /// OID lookup always fails, so only the numeric algorithm code is recognised.
		    /// </summary>
		    protected internal override bool IsAlgorithmSupported(byte[] OID)
		    {
			    return false;
		    }

		    protected internal override string GetName()
		    {
			    return "DH";
		    }

		    protected internal override string GetDescription()
		    {
			    return "Implements base DH key exchange functionality";
		    }

		    public override object @new(SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
		    {
			    return new TElDHPublicKeyCrypto(CryptoProvider);
		    }
		
		    public override object @new(byte[] OID, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
		    {
			    return new TElDHPublicKeyCrypto(OID, CryptoProvider);
		    }
		
		    public override object @new(int Alg, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
		    {
			    return new TElDHPublicKeyCrypto(Alg, CryptoProvider);
		    }
		
		    public override object @new(byte[] OID, 
			    SBCryptoProv.TElCustomCryptoProviderManager Manager,
			    SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
		    {
			    return new TElDHPublicKeyCrypto(OID, Manager, CryptoProvider);
		    }
		
		    public override object @new(int Alg, 
			    SBCryptoProv.TElCustomCryptoProviderManager Manager,
			    SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
		    {
			    return new TElDHPublicKeyCrypto(Alg, Manager, CryptoProvider);
		    }

		    public override object @new(SBCryptoProv.TElCustomCryptoProviderManager Manager,
			    SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
		    {
			    return new TElDHPublicKeyCrypto(Manager, CryptoProvider);
		    }
		
		    public override object @new()
		    {
			    return new TElDHPublicKeyCrypto();
		    }
		
		    internal static readonly MetaClass fInstance;
		

		    static MetaClass()
		    {
			    fInstance = new MetaClass();
		    }
		}

		/// <summary>
		/// These OID and algorithm overloads pass only the provider, and the manager where given,
		/// to the other constructors.
		/// </summary>
		public TElDHPublicKeyCrypto(
			byte[] OID,
			SBCryptoProv.TElCustomCryptoProvider CryptoProvider = null
		) : this(CryptoProvider)
		{
		}
		
		public TElDHPublicKeyCrypto(
			int Alg,
			SBCryptoProv.TElCustomCryptoProvider CryptoProvider = null
		) : this(CryptoProvider)
		{
		}

		public TElDHPublicKeyCrypto(
			byte[] OID,
			SBCryptoProv.TElCustomCryptoProviderManager Manager,
			SBCryptoProv.TElCustomCryptoProvider CryptoProvider
		) : this(Manager, CryptoProvider)
		{
		}
		
		public TElDHPublicKeyCrypto(
			int Alg,
			SBCryptoProv.TElCustomCryptoProviderManager Manager,
			SBCryptoProv.TElCustomCryptoProvider CryptoProvider
		) : this(Manager, CryptoProvider)
		{
		}

		public TElDHPublicKeyCrypto(
			SBCryptoProv.TElCustomCryptoProviderManager Manager,
			SBCryptoProv.TElCustomCryptoProvider CryptoProvider
		) : 
			base(Manager, CryptoProvider)
		{
			FCryptoType = TSBDHPublicKeyCryptoType.dhpktRaw;
		}

		public override void Destroy()
		{
			base.Destroy();
		}

		/// <summary>
		/// Only checks the identifier type; no state is read or changed, and non-DH identifiers
		/// throw.
		/// </summary>
		public override void LoadParameters(SBAlgorithmIdentifier.TElAlgorithmIdentifier AlgorithmIdentifier)
		{
			if (AlgorithmIdentifier is TElDHAlgorithmIdentifier)
			{
				return;
			}
			else
				throw new EElPublicKeyCryptoError("Invalid algorithm identifier");

		}
		public override void SaveParameters(SBAlgorithmIdentifier.TElAlgorithmIdentifier AlgorithmIdentifier)
		{
			if (AlgorithmIdentifier is TElDHAlgorithmIdentifier)
			{
				return;
			}
			else
				throw new EElPublicKeyCryptoError("Invalid algorithm identifier");
		}

		public TSBDHPublicKeyCryptoType CryptoType
		{
			get
			{
				return FCryptoType;
			}
			set
			{
				SetCryptoType(value);
			}
		}

		public override SBPublicKeyCrypto.TElPublicKeyCrypto.MetaClass GetMetaClass()
		{
			return TElDHPublicKeyCrypto.MetaClass.fInstance;
		}
	} // TElDHPublicKeyCrypto
} // SBPublicKeyCrypto
