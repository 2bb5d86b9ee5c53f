/*
 * Wraps a provider-held DSA key object and exposes its domain parameters P, Q, G, public value Y
 * and private value X as byte arrays stored as key properties, so nearly every read and write goes
 * through FCryptoKey.GetKeyProp or SetKeyProp. Loading accepts PEM or raw input: secret keys are
 * decoded and handed to ImportSecret, while public keys are parsed as an ASN.1 structure or as a
 * bare INTEGER. Saving emits a raw provider export, PKCS#8 or PEM, XML, or a single INTEGER for
 * the public value. Most save and export methods follow a size-query convention: call with Size 0
 * to learn the needed length, then call again with a buffer. Generation runs inline or on a worker
 * thread, and while FBusy is set the guarded setters and Generate return without doing anything.
 */
using SBCryptoProv;
using SBAlgorithmIdentifier;
using SBASN1;
using SBASN1Tree;
using SBCustomCrypto;
using SBPEM;
using SBPKCS8;
using SBStrUtils;
using SBSymmetricCrypto;
using SBUtils;
using SBConstants;
using SBDSA;
using SBCryptoProvUtils;
using System;
using static SBUtils.__Global;
using static SBStrUtils.__Global;
using static SBASN1.__Global;
using static SBASN1Tree.__Global;
using static SBConstants.__Global;
using static SBCryptoProv.__Global;
using static SBCryptoProvUtils.__Global;
using static SBPublicKeyCrypto.__Global;

namespace SBPublicKeyCrypto
{
	[SBTypes.PopulateAsyncMethods(true)]
	[System.Runtime.InteropServices.ComVisible(true)]
	public partial class TElDSAKeyMaterial : TElPublicKeyMaterial
	{
		/// <summary>
		/// Every assignment in this class either sets dsaFIPS or copies the value from another
		/// instance in Assign; KeyFormat only reads it.
		/// </summary>
		protected internal TSBDSAKeyFormat FKeyFormat;
		/// <summary>
		/// Used to decrypt PEM input in LoadSecret and passed to the PKCS#8 and PEM writers in
		/// SaveSecret; LoadPublic ignores it and decodes with an empty passphrase. Constructors set
		/// it to "" rather than null.
		/// </summary>
		protected internal string FPassphrase;
		/// <summary>
		/// When true, SaveSecret wraps its output in a PEM block; SavePublic does not read it.
		/// </summary>
		protected internal bool FPEMEncode;

		/// <summary>
		/// Returns the save flags to their defaults: no PEM, FIPS format, raw store format.
		/// LoadSecret calls it before loading so that a PKCS#8 or PEM setting from earlier does not
		/// silently apply to the next save.
		/// </summary>
		protected internal void Reset()
		{
			FPEMEncode = false;
			FKeyFormat = TSBDSAKeyFormat.dsaFIPS;
			FStoreFormat = TSBKeyStoreFormat.ksfRaw;
		}

		protected internal override void InternalGenerate(int Bits)
		{
			// Delegates with QBits 0, so the single-size and two-size paths share one generation
			// routine.
			InternalGenerate(Bits, 0);
		}

		/// <summary>
		/// Generates into the existing FCryptoKey, and the Q size travels as a key-generation
		/// parameter rather than as a separate argument. When FWorkingThread has been set by
		/// BeginGenerate, its ProgressHandler is forwarded to the provider; otherwise no progress
		/// callback is passed.
		/// </summary>
		protected internal virtual void InternalGenerate(int PBits, int QBits)
		{
			{
				SBUtils.TSBProgressFunc SBTmpS1;
				if (FWorkingThread != null)
					SBTmpS1 = ((TElPublicKeyMaterialWorkingThread)(FWorkingThread)).ProgressHandler;
				else
					SBTmpS1 = null;

				TElCPParameters Params = new TElCPParameters();
				try
				{
					Params.Add(SB_KEYPROP_DSA_QBITS, GetBufferFromInteger(QBits), 0);
					FCryptoKey.Generate(PBits, Params, SBTmpS1, null);
				}
				finally
				{
					{
						// Params is freed in finally, so it is released even when Generate throws.
						// FreeAndNil works through an object reference, which is why the value is
						// cast there and back.
						object o = (object)Params; SBUtils.__Global.FreeAndNil(ref o); Params = (TElCPParameters)o;
					}
				}
			}
		}

		protected override bool GetValid()
		{
			return FCryptoKey.IsValid;
		}

		protected override int GetBits()
		{
			return FCryptoKey.Bits;
		}

		protected internal int GetQBits()
		{
			// The Q size is read back from the key property as an integer, with 0 passed as the
			// fallback to the conversion.
			return GetIntegerPropFromBuffer(FCryptoKey.GetKeyProp(SB_KEYPROP_DSA_QBITS, null), 0);
		}

		protected internal int GetHashAlgorithm()
		{
			// The hash is held on the key as an OID and mapped back to the library's numeric
			// algorithm id here. SetHashAlgorithm does the reverse mapping.
			return GetAlgorithmByOID(FCryptoKey.GetKeyProp(SB_KEYPROP_HASH_ALGORITHM, null), false);
		}

		protected internal void SetHashAlgorithm(int Value)
		{
			FCryptoKey.SetKeyProp(SB_KEYPROP_HASH_ALGORITHM, GetOIDByHashAlgorithm(Value));
		}

		protected internal void SetPassphrase(string Value)
		{
			// A call made while an asynchronous generation is running is dropped without error,
			// and the previous passphrase stays in place.
			if (FBusy)
			{
				return;
			}

			FPassphrase = Value;
		}

		protected internal void SetPEMEncode(bool Value)
		{
			if (FBusy)
			{
				return;
			}

			FPEMEncode = Value;
		}

		protected internal void SetStrictKeyValidation(bool Value)
		{
			// Ignored while busy, like the other setters. The flag is stored on the key object
			// itself, not in a field of this class.
			if (FBusy)
			{
				return;
			}

			FCryptoKey.SetKeyProp(SB_KEYPROP_DSA_STRICT_VALIDATION, GetBufferFromBool(Value));
		}

		protected internal bool GetStrictKeyValidation()
		{
			// Reads back with false as the default, which matches the value every constructor
			// writes.
			return GetBoolFromBuffer(FCryptoKey.GetKeyProp(SB_KEYPROP_DSA_STRICT_VALIDATION, null), false);
		}

		protected internal byte[] GetP()
		{
			// These getters return whatever the key property holds; the public P, Q, G, X and Y
			// properties route through them.
			return FCryptoKey.GetKeyProp(SB_KEYPROP_DSA_P, null);
		}

		protected internal byte[] GetQ()
		{
			return FCryptoKey.GetKeyProp(SB_KEYPROP_DSA_Q, null);
		}

		protected internal byte[] GetG()
		{
			return FCryptoKey.GetKeyProp(SB_KEYPROP_DSA_G, null);
		}

		protected internal byte[] GetX()
		{
			return FCryptoKey.GetKeyProp(SB_KEYPROP_DSA_X, null);
		}

		protected internal byte[] GetY()
		{
			return FCryptoKey.GetKeyProp(SB_KEYPROP_DSA_Y, null);
		}

		/// <summary>
		/// These setters write straight into the key, with no copy or validation here.
		/// ImportPublicKey copies its slices before setting them.
		/// </summary>
		protected internal void SetP(byte[] Value)
		{
			FCryptoKey.SetKeyProp(SB_KEYPROP_DSA_P, Value);
		}

		protected internal void SetQ(byte[] Value)
		{
			FCryptoKey.SetKeyProp(SB_KEYPROP_DSA_Q, Value);
		}

		protected internal void SetG(byte[] Value)
		{
			FCryptoKey.SetKeyProp(SB_KEYPROP_DSA_G, Value);
		}

		protected internal void SetY(byte[] Value)
		{
			FCryptoKey.SetKeyProp(SB_KEYPROP_DSA_Y, Value);
		}

		protected internal void SetX(byte[] Value)
		{
			FCryptoKey.SetKeyProp(SB_KEYPROP_DSA_X, Value);
		}

		public override TElPublicKeyMaterial.MetaClass GetMetaClass()
		{
			// Returns the shared MetaClass singleton, so callers can create new DSA key materials
			// without naming the type.
			return TElDSAKeyMaterial.MetaClass.fInstance;
		}

		public class MetaClass : TElPublicKeyMaterial.MetaClass
		{
			internal static readonly MetaClass fInstance;

			public MetaClass() : base()
			{
			}

			public static MetaClass Instance
			{
				get
				{
					return fInstance;
				}
			}

			public override Type ActualType
			{
				get
				{
					return typeof(TElDSAKeyMaterial);
				}
			}

			static MetaClass() 
			{
				fInstance = new TElDSAKeyMaterial.MetaClass();
			}

			public override Object @new(TElCustomCryptoProvider Prov) 
			{
				return new TElDSAKeyMaterial(Prov);
			}

			public override Object @new(TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider Prov) 
			{
				return new TElDSAKeyMaterial(Manager, Prov);
			}

			public Object @new(TElCustomCryptoKey Key, TElCustomCryptoProvider Prov) 
			{
				return new TElDSAKeyMaterial(Key, Prov);
			}

			public override Object @new() 
			{
				return new TElDSAKeyMaterial();
			}
		}

		/// <summary>
		/// Uses the default provider of the global default manager.
		/// </summary>
		public TElDSAKeyMaterial() : this((SBCryptoProv.TElCustomCryptoProvider)null)
		{
		}

		public TElDSAKeyMaterial(TElCustomCryptoProvider Prov) : base(Prov)
		{
			// Both provider-based constructors create a fresh key through the provider, switch
			// strict validation off and start with an empty passphrase.
			FCryptoKey = FProvider.CreateKey(29698, 0, (TElCPParameters)(null));
			FKeyFormat = TSBDSAKeyFormat.dsaFIPS;
			FCryptoKey.SetKeyProp(SB_KEYPROP_DSA_STRICT_VALIDATION, GetBufferFromBool(false));
			FPassphrase = "";
		}

		public TElDSAKeyMaterial(TElCustomCryptoProviderManager Manager, 
			TElCustomCryptoProvider Prov) : base(Manager, Prov)
		{
			// Same initialisation as the single-provider constructor, with the manager also passed
			// on to the base.
			FCryptoKey = FProvider.CreateKey(29698, 0, (TElCPParameters)(null));
			FKeyFormat = TSBDSAKeyFormat.dsaFIPS;
			FCryptoKey.SetKeyProp(SB_KEYPROP_DSA_STRICT_VALIDATION, GetBufferFromBool(false));
			FPassphrase = "";
		}

		/// <summary>
		/// Wraps an existing key instead of creating one. When Prov is null, the key's own provider
		/// is used. The strict-validation property is written into the passed key object itself.
		/// </summary>
		public TElDSAKeyMaterial(TElCustomCryptoKey Key, TElCustomCryptoProvider Prov)
		{
			// Only this constructor calls Reset, so this path also sets PEMEncode false and
			// FStoreFormat raw explicitly.
			Reset();
			if (Prov == null)
			{
				Prov = Key.CryptoProvider;
			}
			FCryptoKey = Key;
			FProvider = Prov;
			FKeyFormat = TSBDSAKeyFormat.dsaFIPS;
			FCryptoKey.SetKeyProp(SB_KEYPROP_DSA_STRICT_VALIDATION, GetBufferFromBool(false));
			FPassphrase = "";
		}

		public override void Destroy()
		{
			base.Destroy();
		}

		public override void Assign(TElKeyMaterial Source)
		{
			// Only another DSA key material can be assigned; any other type throws before a single
			// field is copied.
			if (!(Source is TElDSAKeyMaterial))
				throw new EElPublicKeyCryptoError("Invalid key material type");

			FKeyFormat = ((TElDSAKeyMaterial)(Source)).FKeyFormat;
			FPassphrase = ((TElDSAKeyMaterial)(Source)).FPassphrase;
			FPEMEncode = ((TElDSAKeyMaterial)(Source)).FPEMEncode;
			// The old key is released through the current FProvider before FProvider is
			// overwritten with the source's provider below. Swapping these two steps would release
			// the old key through the source's provider instead. The replacement key is cloned by
			// the source key's own provider.
			FProvider.ReleaseKey(ref FCryptoKey);
			FCryptoKey = ((TElDSAKeyMaterial)(Source)).FCryptoKey.CryptoProvider.CloneKey(((TElDSAKeyMaterial)(Source)).FCryptoKey);
			FProvider = ((TElDSAKeyMaterial)(Source)).FProvider;
			FProviderManager = ((TElDSAKeyMaterial)(Source)).FProviderManager;
		}

		public override void LoadParameters(TElAlgorithmIdentifier AlgorithmIdentifier)
		{
			if (AlgorithmIdentifier is TElDSAAlgorithmIdentifier)
			{
				// Only an identifier whose Algorithm equals 4 carries parameters here. Any other
				// DSA identifier is accepted and leaves P, Q and G unchanged, while a non-DSA
				// identifier throws.
				if (AlgorithmIdentifier.Algorithm == 4)
				{
					P = ((TElDSAAlgorithmIdentifier)(AlgorithmIdentifier)).P;
					Q = ((TElDSAAlgorithmIdentifier)(AlgorithmIdentifier)).Q;
					G = ((TElDSAAlgorithmIdentifier)(AlgorithmIdentifier)).G;
				}
			}
			else
				throw new EElPublicKeyCryptoError("Invalid key parameters");
		}

		public override void SaveParameters(TElAlgorithmIdentifier AlgorithmIdentifier)
		{
			if (AlgorithmIdentifier is TElDSAAlgorithmIdentifier)
			{
				// Mirror of LoadParameters: the same Algorithm check applies, and the key's P, Q
				// and G are written into the identifier.
				if (AlgorithmIdentifier.Algorithm == 4)
				{
					((TElDSAAlgorithmIdentifier)(AlgorithmIdentifier)).P = P;
					((TElDSAAlgorithmIdentifier)(AlgorithmIdentifier)).Q = Q;
					((TElDSAAlgorithmIdentifier)(AlgorithmIdentifier)).G = G;
				}
			}
			else
				throw new EElPublicKeyCryptoError("Invalid key parameters");
		}

		/// <summary>
		/// Returns without generating while an asynchronous generation is in progress.
		/// </summary>
		public override void Generate(int Bits)
		{
			if (FBusy)
			{
				return;
			}

			InternalGenerate(Bits);
		}

		public virtual void Generate(int PBits, int QBits)
		{
			if (FBusy)
			{
				return;
			}

			InternalGenerate(PBits, QBits);
		}

		/// <summary>
		/// Starts generation on a worker thread and returns at once. FBusy blocks the guarded
		/// setters and Generate calls, and both async flags are reset so that a result from a
		/// previous run is not reported for this one. FreeOnTerminate makes the thread free itself
		/// when it ends.
		/// </summary>
		public virtual void BeginGenerate(int PBits, int QBits)
		{
			if (FBusy)
			{
				return;
			}

			FAsyncOperationFinished = false;
			FAsyncOperationSucceeded = false;
			FBusy = true;
			FWorkingThread = new TElPublicKeyMaterialWorkingThread(this);
			((TElPublicKeyMaterialWorkingThread)(FWorkingThread)).Bits = PBits;
			((TElPublicKeyMaterialWorkingThread)(FWorkingThread)).QBits = QBits;

			((TElPublicKeyMaterialWorkingThread)(FWorkingThread)).FreeOnTerminate = true;
			((TElPublicKeyMaterialWorkingThread)(FWorkingThread)).Resume();
		}

		/// <summary>
		/// Loads a private key. PEM input is decoded with FPassphrase, and any other input is
		/// copied as it is. Either way the bytes go to ImportSecret, with no structure check here
		/// beyond PEM decoding.
		/// </summary>
		public override void LoadSecret(byte[] Buffer, int Index, int Size)
		{
			byte[] decoded = null;
			byte[] strBuffer = null;
			string headerLine = null;
			int i;

			// Because Reset runs first, a key loaded here is saved again as raw and without PEM
			// unless the caller changes the flags afterwards.
			Reset();
			FKeyFormat = TSBDSAKeyFormat.dsaFIPS;
			FStoreFormat = TSBKeyStoreFormat.ksfRaw;

			if (IsPEM(Buffer, Index, Size)) 
			{
				// Decode runs twice. The first call, with i = 0 and no output buffer, leaves the
				// decoded length in i; decoded is sized to that length, and the second call fills
				// it. Only the second call's result is checked.
				i = 0;
				SBUtils.__Global.SetLength(ref strBuffer, Size);
				SBMove(Buffer, Index, strBuffer, 0, Size);
				SBPEM.__Global.Decode(strBuffer, ref decoded, FPassphrase, ref i, ref headerLine);
				SBUtils.__Global.SetLength(ref decoded, i);

				int res = SBPEM.__Global.Decode(strBuffer, ref decoded, FPassphrase, ref i, ref headerLine);
				SBUtils.__Global.ReleaseArray(ref strBuffer);
				// Result 7426 is reported as a wrong passphrase, and any other non-zero result as
				// bad PEM; 0 falls through to the import. C# allows the default label to sit
				// before case 0.
				switch (res) 
				{
					case 7426:
						throw new EElPublicKeyCryptoError("Invalid passphrase");
					default:
						throw new EElPublicKeyCryptoError("Invalid PEM data");
					case 0:
						break;
				}

			}
			else 
			{
				SBUtils.__Global.SetLength(ref decoded, Size);
				SBMove(Buffer, Index, decoded, 0, Size);
				i = Size;
			}


			// i holds the decoded length in the PEM branch and Size in the raw branch, so only the
			// meaningful bytes are imported.
			FCryptoKey.ImportSecret(decoded, 0, i, null);
		}

		/// <summary>
		/// Loads a public key. PEM input must decode, without a passphrase, to a SEQUENCE made of
		/// an algorithm SEQUENCE (the DSA OID plus a SEQUENCE of INTEGERs p, q, g) and a BIT STRING
		/// holding y. Non-PEM input must be a single DER INTEGER, which sets only Y.
		/// </summary>
		public override void LoadPublic(byte[] Buffer, int Index, int Size)
		{
			byte[] decoded = null;

			byte[] p = null;
			byte[] q = null;
			byte[] g = null;

			byte[] pubKey = null;
			int pkIndex = 0;

			string headerLine = null;

			// Unlike LoadSecret, this method does not call Reset, so PEMEncode keeps its current
			// value.
			FKeyFormat = TSBDSAKeyFormat.dsaFIPS;
			FStoreFormat = TSBKeyStoreFormat.ksfRaw;
			bool success = false;
            TElASN1ConstrainedTag asnTag;

			if (IsPEM(Buffer, Index, Size)) 
			{
				int i, res;
				byte[] buffer;

				success = false;

				buffer = null;

				// decoded is pre-sized to the input size, which is an upper bound because decoded
				// PEM content is shorter than its Base64 text. i is updated to the real length
				// afterwards.
				i = Size; 
				SBUtils.__Global.SetLength(ref decoded, i);

				buffer = SBCopy(Buffer, Index, Size);

				try 
				{
				    res = SBPEM.__Global.Decode(buffer, ref decoded, "", ref i, ref headerLine);
				    if (res != 0)
				    {
					    // The decoder's result code is carried inside the exception.
					    throw new EElPublicKeyCryptoError(res, "Invalid public key");
				    }
				
				    SBUtils.__Global.SetLength(ref decoded, i);

				    asnTag = TElASN1ConstrainedTag.CreateInstance();
				    try
				    {
					    if (!asnTag.LoadFromBuffer(decoded))
					    {
						    throw new EElPublicKeyCryptoError("Invalid public key");
					    }

					    // Every shape check must pass. Any mismatch leaves success false and ends
					    // in the "Invalid public key" throw below.
					    if ((asnTag.Count == 1) && 
						    asnTag.GetField(0).CheckType(SBASN1.__Global.SB_ASN1_SEQUENCE, true) &&
						    (((TElASN1ConstrainedTag)(asnTag.GetField(0))).Count == 2) &&
						    ((TElASN1ConstrainedTag)(asnTag.GetField(0))).GetField(0).CheckType(SBASN1.__Global.SB_ASN1_SEQUENCE, true) &&
						    ((TElASN1ConstrainedTag)(asnTag.GetField(0))).GetField(1).CheckType(SBASN1.__Global.SB_ASN1_BITSTRING, false))
					    {
						    TElASN1ConstrainedTag tmpSeq = ((TElASN1ConstrainedTag)(((TElASN1ConstrainedTag)(asnTag.GetField(0))).GetField(0)));
						    // The algorithm must be the DSA OID, so a well-formed key for any
						    // other algorithm is rejected.
						    if ((tmpSeq.Count == 2) &&
							    tmpSeq.GetField(0).CheckType(SBASN1.__Global.SB_ASN1_OBJECT, false) && 
							    tmpSeq.GetField(1).CheckType(SBASN1.__Global.SB_ASN1_SEQUENCE, true) &&
							    CompareContent(((TElASN1SimpleTag)(tmpSeq.GetField(0))).Content, SB_OID_DSA))
						    {
							    tmpSeq = ((TElASN1ConstrainedTag)(tmpSeq.GetField(1)));
							    if ((tmpSeq.Count == 3) &&
								    (tmpSeq.GetField(0).CheckType(SBASN1.__Global.SB_ASN1_INTEGER, false)) &&
								    (tmpSeq.GetField(1).CheckType(SBASN1.__Global.SB_ASN1_INTEGER, false)) &&
								    (tmpSeq.GetField(2).CheckType(SBASN1.__Global.SB_ASN1_INTEGER, false))
								    )
							    {
								    p = ((TElASN1SimpleTag)(tmpSeq.GetField(0))).Content;
								    q = ((TElASN1SimpleTag)(tmpSeq.GetField(1))).Content;
								    g = ((TElASN1SimpleTag)(tmpSeq.GetField(2))).Content;
								    // pubKey is the BIT STRING content. Its first byte is the
								    // unused-bits count, which CloneArray drops, and the rest is a
								    // DER INTEGER read by ASN1ReadSimpleValue from pkIndex 0.
								    // Example: content 00 02 01 05 becomes 02 01 05, which reads
								    // as the single byte 05. An empty BIT STRING fails the check.
								    pubKey = ((TElASN1SimpleTag)((TElASN1ConstrainedTag)(asnTag.GetField(0))).GetField(1)).Content;
								    if ((pubKey != null ? pubKey.Length : 0) > 0)
								    {
									    pubKey = CloneArray(pubKey, 1, (pubKey != null ? pubKey.Length : 0) - 1);
									    pubKey = ASN1ReadSimpleValue(pubKey, ref pkIndex);
									    success = true;
								    }
							    }
						    }
					    }

					    if (success)
					    {
						    // The parameters are passed at offset 0 with their full lengths.
						    // ImportPublicKey copies them, so the local arrays can be released in
						    // the outer finally.
						    ImportPublicKey(p, 0, (p != null ? p.Length : 0), q, 0, 
							    (q != null ? q.Length : 0), g, 0, 
							    (g != null ? g.Length : 0), pubKey, 0, (pubKey != null ? pubKey.Length : 0));
					    }
					    else
						    throw new EElPublicKeyCryptoError("Invalid public key");
				    }
				    finally
				    {
					    {
                            object o =  asnTag; SBUtils.__Global.FreeAndNil(ref o); asnTag = (TElASN1ConstrainedTag)o;
					    }
				    }
                }
				finally
				{
					SBUtils.__Global.ReleaseArrays(ref decoded, ref p, ref q, ref g, ref pubKey);
					SBUtils.__Global.ReleaseArray(ref buffer);
					SBUtils.__Global.ReleaseString(ref headerLine);
				}
			}
			else 
			{
                asnTag = TElASN1ConstrainedTag.CreateInstance();
				try
				{
					SBUtils.__Global.SetLength(ref decoded, Size);
					SBMove(Buffer, Index, decoded, 0, Size);
					if (!asnTag.LoadFromBuffer(decoded))
					{
						throw new EElPublicKeyCryptoError("Invalid public key");
					}

					// There must be exactly one top-level element and it must be an INTEGER, so
					// trailing data or a SEQUENCE is rejected.
					if ((asnTag.Count != 1) || !asnTag.GetField(0).CheckType(SBASN1.__Global.SB_ASN1_INTEGER, false))
					{
						throw new EElPublicKeyCryptoError("Invalid public key");
					}

					// Unlike ImportPublicKey, this path neither touches P, Q and G nor clears X.
					FCryptoKey.SetKeyProp(SB_KEYPROP_DSA_Y, ((TElASN1SimpleTag)(asnTag.GetField(0))).Content);
				}
				finally
				{
					{
                        object o =  asnTag; SBUtils.__Global.FreeAndNil(ref o); asnTag = (TElASN1ConstrainedTag)o;
						SBUtils.__Global.ReleaseArray(ref decoded);
					}
				}
			}
		}

		/// <summary>
		/// Writes Y as one DER INTEGER, the format that the non-PEM branch of LoadPublic reads
		/// back. A Size of 0 or a null Buffer turns the call into a length query.
		/// </summary>
		public override void SavePublic(ref byte[] Buffer, int Index, ref int Size)
		{
			byte[] pubKey = null;
			TElASN1SimpleTag asnTag = TElASN1SimpleTag.CreateInstance();
			try
			{
				asnTag.TagId = SBASN1.__Global.SB_ASN1_INTEGER;
				byte[] SBTmpS16 = FCryptoKey.GetKeyProp(SB_KEYPROP_DSA_Y, null);
				asnTag.Content = SBTmpS16;
				int outLen = 0;
				// outLen receives the encoded length, which the size check and length query below
				// use.
				asnTag.SaveToBuffer(ref pubKey, ref outLen);
				if ((Size == 0) || (Buffer == null))
				{
					Size = outLen;
					return;
				}

				if (outLen > Size)
				{
					throw new EElPublicKeyCryptoError("Output buffer is too small");
				}

				// At Index 0 the tag is written straight into Buffer, with Size passed by
				// reference. At any other offset the tag is encoded into a temporary and copied,
				// so the bytes before Index are kept.
				if (Index == 0)
				{
					asnTag.SaveToBuffer(ref Buffer, ref Size);
				}
				else
				{
					SBUtils.__Global.SetLength(ref pubKey, outLen);
					asnTag.SaveToBuffer(ref pubKey, ref outLen);
					if (outLen <= Size)
					{
						SBMove(pubKey, 0, Buffer, Index, outLen);
					}

					SBUtils.__Global.ReleaseArray(ref pubKey);
					Size = outLen;
				}
			}
			finally
			{
				{
					object o = asnTag; SBUtils.__Global.FreeAndNil(ref o); asnTag = (TElASN1SimpleTag)o;
				}
			}
		}

		/// <summary>
		/// Exports the private key in one of two store formats, optionally wrapped in PEM. Format 1
		/// with a secret key builds a PKCS#8 structure, and format 0 uses the provider's raw
		/// export. Both leave their result in pkcs8Key. When neither export runs, pkcs8Key stays
		/// null and the plain branch reports a size of 0.
		/// </summary>
		public override void SaveSecret(ref byte[] Buffer, int Index, ref int Size)
		{
			byte[] normalKey = null;
			byte[] pkcs8Key = null;
			int bufLen = 0;
			{
				{
					int SBTmp1 = (int)FStoreFormat;
					bool doPKCS8 = (SBTmp1 == 1 && SecretKey);
					if (doPKCS8)
					{
						// The PKCS#8 body carries the DSA OID and, in the algorithm parameters, P,
						// Q and G as a SEQUENCE of INTEGERs; X goes in the key material as an
						// INTEGER. The symmetric algorithm is set to 28675.
						TElPKCS8PrivateKey tmpPKCS8Key = new TElPKCS8PrivateKey();
						tmpPKCS8Key.UseNewFeatures = true;
						tmpPKCS8Key.SymmetricAlgorithm = 28675;
						byte[][] elements = null;
						SBUtils.__Global.SetLength(ref elements, 3);
						elements[0] = WriteInteger(P, SBASN1.__Global.SB_ASN1_INTEGER);
						elements[1] = WriteInteger(Q, SBASN1.__Global.SB_ASN1_INTEGER);
						elements[2] = WriteInteger(G, SBASN1.__Global.SB_ASN1_INTEGER);
						byte[] seq = WriteArraySequence(elements);
						tmpPKCS8Key.KeyAlgorithm = SB_OID_DSA;
						tmpPKCS8Key.KeyAlgorithmParams = seq;
						tmpPKCS8Key.KeyMaterial = WriteInteger(X, SBASN1.__Global.SB_ASN1_INTEGER);
						// Two-pass sizing: the first SaveToBuffer, with a null buffer and bufLen
						// 0, reports the length. The array is then sized, the second call writes,
						// and the final SetLength trims the array to the written length.
						bufLen = 0;
						tmpPKCS8Key.SaveToBuffer(pkcs8Key, 0, ref bufLen, FPassphrase, false);
						SBUtils.__Global.SetLength(ref pkcs8Key, bufLen);
						tmpPKCS8Key.SaveToBuffer(pkcs8Key, 0, ref bufLen, FPassphrase, false);
						SBUtils.__Global.SetLength(ref pkcs8Key, bufLen);
					}
				}

				{
					int SBTmp1 = (int)FStoreFormat;
					bool doNormal = (SBTmp1 == 0);
					if (doNormal)
					{
						// bufLen is still 0 here because this branch and the PKCS#8 branch exclude
						// each other (store format 0 versus 1), so the first ExportSecret acts as
						// the length query. The second call writes into pkcs8Key, the shared
						// output variable.
						FCryptoKey.ExportSecret(ref normalKey, 0, ref bufLen, null);
						SBUtils.__Global.SetLength(ref pkcs8Key, bufLen);
						FCryptoKey.ExportSecret(ref pkcs8Key, 0, ref bufLen, null);
						SBUtils.__Global.SetLength(ref pkcs8Key, bufLen);
					}
				}

				if (PEMEncode) 
				{
					bufLen = 0;
					// The PEM block is requested as encrypted only when a non-empty passphrase is
					// set.
					bool isEnc = ((FPassphrase == null ? 0 : FPassphrase.Length) > 0);

					// The first Encode is a length query into bufLen. If the caller's Size is too
					// small, a Size of 0 means "report the size" and receives bufLen, while any
					// other value throws.
					SBPEM.__Global.Encode(pkcs8Key, ref normalKey, ref bufLen, "DSA PRIVATE KEY", isEnc, FPassphrase);
					if (bufLen > Size)
					{
						if (Size != 0)
						{
							throw new EElPublicKeyCryptoError("Output buffer is too small");
						}

						Size = bufLen;
					}
					else
					{
						// Encode runs again with the caller's Size as capacity. The length it
						// leaves in Size is the number of bytes copied into Buffer at Index.
						SBUtils.__Global.SetLength(ref normalKey, Size);
						if (!SBPEM.__Global.Encode(pkcs8Key, ref normalKey, ref Size, "DSA PRIVATE KEY", isEnc, FPassphrase))
						{
							throw new EElPublicKeyCryptoError("PEM write error");
						}

						SBMove(normalKey, 0, Buffer, Index, Size);
						SBUtils.__Global.ReleaseArray(ref normalKey);
					}
				}
				else 
				{
					// A Size of 0 is a length query. Otherwise the buffer must hold the whole key,
					// and Size is set to the number of bytes copied.
					if (Size == 0)
					{
						Size = (pkcs8Key != null ? pkcs8Key.Length : 0);
					}
					else
					{
						if (Size < (pkcs8Key != null ? pkcs8Key.Length : 0))
						{
							throw new EElPublicKeyCryptoError("Output buffer is too small");
						}

						Size = (pkcs8Key != null ? pkcs8Key.Length : 0);
						SBMove(pkcs8Key, 0, Buffer, Index, Size);
					}
				}

				SBUtils.__Global.ReleaseArray(ref pkcs8Key);
			}
		}

		/// <summary>
		/// Sets all four public components from copies of the given slices, and clears X with an
		/// empty array so that no private part from an earlier key remains.
		/// </summary>
		public void ImportPublicKey(byte[] P, int PIndex, int PSize, 
			byte[] Q, int QIndex, int QSize, 
			byte[] G, int GIndex, int GSize, 
			byte[] Y, int YIndex, int YSize)
		{
			FCryptoKey.SetKeyProp(SB_KEYPROP_DSA_P, CloneArray(P, PIndex, PSize));
			FCryptoKey.SetKeyProp(SB_KEYPROP_DSA_Q, CloneArray(Q, QIndex, QSize));
			FCryptoKey.SetKeyProp(SB_KEYPROP_DSA_G, CloneArray(G, GIndex, GSize));
			FCryptoKey.SetKeyProp(SB_KEYPROP_DSA_Y, CloneArray(Y, YIndex, YSize));
			FCryptoKey.SetKeyProp(SB_KEYPROP_DSA_X, EmptyArray());
		}

		/// <summary>
		/// When PSize is 0, the call only reports the four required lengths and writes nothing, so
		/// callers size their buffers and then call again. Only PSize is tested for this query, so
		/// QSize, GSize and YSize can hold anything at that point.
		/// </summary>
		public void ExportPublicKey(ref byte[] P, int PIndex, ref int PSize, 
			ref byte[] Q, int QIndex, ref int QSize, 
			ref byte[] G, int GIndex, ref int GSize, 
			ref byte[] Y, int YIndex, ref int YSize)
		{
			byte[] ptmp, qtmp, gtmp, ytmp;
			ptmp = FCryptoKey.GetKeyProp(SB_KEYPROP_DSA_P, null);

			qtmp = FCryptoKey.GetKeyProp(SB_KEYPROP_DSA_Q, null);

			gtmp = FCryptoKey.GetKeyProp(SB_KEYPROP_DSA_G, null);

			ytmp = FCryptoKey.GetKeyProp(SB_KEYPROP_DSA_Y, null);

			if (PSize == 0)
			{
				PSize = (ptmp != null ? ptmp.Length : 0);
				QSize = (qtmp != null ? qtmp.Length : 0);
				GSize = (gtmp != null ? gtmp.Length : 0);
				YSize = (ytmp != null ? ytmp.Length : 0);
				return;
			}

			// When any held value is longer than the size the caller gave, the call throws. The
			// sizes are then set to the actual lengths before copying.
			if ((ptmp != null ? ptmp.Length : 0) > PSize || (qtmp != null ? qtmp.Length : 0) > QSize || (gtmp != null ? gtmp.Length : 0) > GSize || (ytmp != null ? ytmp.Length : 0) > YSize)
			{
				throw new EElPublicKeyCryptoError("Output buffer is too small");
			}

			PSize = (ptmp != null ? ptmp.Length : 0); 
			QSize = (qtmp != null ? qtmp.Length : 0); 
			GSize = (gtmp != null ? gtmp.Length : 0); 
			YSize = (ytmp != null ? ytmp.Length : 0); 

			// Each value is copied to its own index in the caller's arrays, and the temporaries
			// from GetKeyProp are then released.
			SBMove(ptmp, 0, P, PIndex, PSize);
			SBMove(qtmp, 0, Q, QIndex, QSize);
			SBMove(gtmp, 0, G, GIndex, GSize);
			SBMove(ytmp, 0, Y, YIndex, YSize);
			SBUtils.__Global.ReleaseArrays(ref ptmp, ref qtmp, ref gtmp, ref ytmp);
		}

		/// <summary>
		/// Reads a DSAKeyValue element. The five parsed values are used, by position, as P, Q, G, Y
		/// and X. The first four must be non-empty, and a non-empty fifth selects the private path.
		/// </summary>
		public override void LoadFromXML(string Str)
		{
			byte[] decoded = null;
			Clear();
			byte[][] Params = ParseXmlString(Str, "DSAKeyValue", xmlDSAParamNames);
			if (((Params == null ? 0 : Params.Length) != 5) ||
				((Params[0] != null ? Params[0].Length : 0) == 0) ||
				((Params[1] != null ? Params[1].Length : 0) == 0) ||
				((Params[2] != null ? Params[2].Length : 0) == 0) ||
				((Params[3] != null ? Params[3].Length : 0) == 0)
				)
				throw new EElPublicKeyCryptoError("Invalid XML string");

			int decodedLen = 0;
			if ((Params[4] != null ? Params[4].Length : 0) > 0)
			{
				// When X is present, the five values are packed into a private-key blob with the
				// two-pass EncodePrivateKey pattern (length query, resize, encode) and imported as
				// a secret key. Without X, only the public part is imported and X is cleared.
				SBDSA.__Global.EncodePrivateKey(Params[0], Params[1], Params[2], Params[3], Params[4], ref decoded, ref decodedLen);
				SBUtils.__Global.SetLength(ref decoded, decodedLen);
				if (!SBDSA.__Global.EncodePrivateKey(Params[0], Params[1], Params[2], Params[3], Params[4], ref decoded, ref decodedLen))
					throw new EElPublicKeyCryptoError("Invalid secret key");
				FCryptoKey.ImportSecret(decoded, 0, decodedLen, null);
				SBUtils.__Global.ReleaseArray(ref decoded);
			}
			else
				ImportPublicKey(Params[0], 0, (Params[0] != null ? Params[0].Length : 0), Params[1], 0, 
					(Params[1] != null ? Params[1].Length : 0), Params[2], 0, 
					(Params[2] != null ? Params[2].Length : 0), Params[3],
					0, (Params[3] != null ? Params[3].Length : 0));
		}

		/// <summary>
		/// Emits Base64 values inside a DSAKeyValue element. X is written only when
		/// IncludePrivateKey is true and a secret key is held; otherwise the public form is written
		/// if PublicKey is set, and if it is not, the result is an empty string.
		/// </summary>
		public override string SaveToXML(bool IncludePrivateKey = false)
		{
			string result = "";
			if (IncludePrivateKey && SecretKey)
				result = string.Format("<DSAKeyValue><P>{0}</P><Q>{1}</Q><G>{2}</G>" +
					"<Y>{3}</Y><X>{4}</X></DSAKeyValue>", ConvertToBase64String(P), 
					ConvertToBase64String(Q), 
					ConvertToBase64String(G), 
					ConvertToBase64String(Y), 
					ConvertToBase64String(X));
			else if (PublicKey)
				result = string.Format("<DSAKeyValue><P>{0}</P><Q>{1}</Q><G>{2}</G>" +
					"<Y>{3}</Y></DSAKeyValue>", ConvertToBase64String(P), 
					ConvertToBase64String(Q), 
					ConvertToBase64String(G), 
					ConvertToBase64String(Y));
			return result;
		}

		/// <summary>
		/// Packs caller-supplied slices into a private-key blob. OutSize is both the scratch
		/// buffer's capacity and, after a successful encode, the number of bytes copied to
		/// OutBuffer at OutIndex. On failure nothing is copied and false is returned.
		/// </summary>
		public bool EncodePrivateKey(byte[] P, int PIndex, int PSize, 
			byte[] Q, int QIndex, int QSize, 
			byte[] G, int GIndex, int GSize, 
			byte[] Y, int YIndex, int YSize, 
			byte[] X, int XIndex, int XSize, 
			ref byte[] OutBuffer, int OutIndex, ref int OutSize)
		{
			bool result = false;
			byte[] outBuf = null;
			byte[] p = Copy(P, PIndex, PSize);
			byte[] q = Copy(Q, QIndex, QSize);
			byte[] g = Copy(G, GIndex, GSize);
			byte[] y = Copy(Y, YIndex, YSize);
			byte[] x = Copy(X, XIndex, XSize);
			SBUtils.__Global.SetLength(ref outBuf, OutSize);
			if (SBDSA.__Global.EncodePrivateKey(p, q, g, y, x, ref outBuf, ref OutSize))
			{
				SBMove(outBuf, 0, OutBuffer, OutIndex, OutSize);
				result = true;
			}

			SBUtils.__Global.ReleaseArray(ref p, true); SBUtils.__Global.ReleaseArray(ref q, true); SBUtils.__Global.ReleaseArray(ref g, true); SBUtils.__Global.ReleaseArray(ref y, true); SBUtils.__Global.ReleaseArray(ref x, true);
			return result;
		}

		/// <summary>
		/// Reverse of EncodePrivateKey: each size argument gives the capacity of a scratch array
		/// and is passed on to the decoder by reference. On success each component is copied into
		/// the caller's array at its index; on failure the caller's arrays are not written and
		/// false is returned.
		/// </summary>
		public bool DecodePrivateKey(byte[] Blob, int BlobIndex, int BlobSize, 
			ref byte[] P, int PIndex, ref int PSize, 
			ref byte[] Q, int QIndex, ref int QSize, 
			ref byte[] G, int GIndex, ref int GSize, 
			ref byte[] Y, int YIndex, ref int YSize, 
			ref byte[] X, int XIndex, ref int XSize)
		{
			bool result = false;
			byte[] p = null;
			byte[] q = null;
			byte[] g = null;
			byte[] y = null;
			byte[] x = null;
			byte[] blobBuffer = Copy(Blob, BlobIndex, BlobSize);
			SBUtils.__Global.SetLength(ref p, PSize);
			SBUtils.__Global.SetLength(ref q, QSize);
			SBUtils.__Global.SetLength(ref g, GSize);
			SBUtils.__Global.SetLength(ref y, YSize);
			SBUtils.__Global.SetLength(ref x, XSize);
			if (SBDSA.__Global.DecodePrivateKey(blobBuffer, p, ref PSize, ref q, ref QSize, ref g, ref GSize, ref y, ref YSize, ref x, ref XSize))
			{
				SBMove(p, 0, P, PIndex, PSize);
				SBMove(q, 0, Q, QIndex, QSize);
				SBMove(g, 0, G, GIndex, GSize);
				SBMove(y, 0, Y, YIndex, YSize);
				SBMove(x, 0, X, XIndex, XSize);
				result = true;
			}

			SBUtils.__Global.ReleaseArray(ref p, true); SBUtils.__Global.ReleaseArray(ref q, true); SBUtils.__Global.ReleaseArray(ref g, true); SBUtils.__Global.ReleaseArray(ref y, true); SBUtils.__Global.ReleaseArray(ref x, true);
			return result;
		}

		public override TElKeyMaterial Clone()
		{
			// Builds a fresh instance on the same provider and lets Assign copy the format fields
			// and clone the key. Assign then also copies this object's provider and manager.
			TElKeyMaterial result = new TElDSAKeyMaterial(FProvider);
			result.Assign(this);
			return result;
		}

		/// <summary>
		/// Two key materials can only be equal if both are DSA and have the same IsPublic state. If
		/// both hold secrets and PublicOnly is false, the crypto keys decide. Otherwise P, Q, G and
		/// Y are compared byte by byte, stopping at the first difference; for example, a secret key
		/// compared with a public-only copy falls to this component check.
		/// </summary>
		public override bool Equals(TElKeyMaterial Source, bool PublicOnly)
		{
			byte[] v = null;
			byte[] ov = null;

			bool result = false;
			SBUtils.__Global.SetLength(ref v, 0);
			SBUtils.__Global.SetLength(ref ov, 0);
			if (!(Source is TElDSAKeyMaterial))
			{
				return result;
			}

			if (CryptoKey.IsPublic != Source.CryptoKey.IsPublic)
			{
				return result;
			}

			if (CryptoKey.IsSecret && Source.CryptoKey.IsSecret && !PublicOnly)
			{
				result = CryptoKey.Equals(Source.CryptoKey, false, null);
				return result;
			}

			result = true;
			v = ((TElDSAKeyMaterial)(Source)).GetP();
			ov = GetP();
			// Lengths are compared first, so CompareMem only runs over arrays of equal size.
			if (result && ((v != null ? v.Length : 0) == (ov != null ? ov.Length : 0)) &&
				SBUtils.__Global.CompareMem(ov, 0, v, 0, (ov != null ? ov.Length : 0)))
			{
				result = true;
			}
			else
			{
				return false;
			}

			v = ((TElDSAKeyMaterial)(Source)).GetQ();
			ov = GetQ();
			if (result && ((v != null ? v.Length : 0) == (ov != null ? ov.Length : 0)) &&
				SBUtils.__Global.CompareMem(ov, 0, v, 0, (ov != null ? ov.Length : 0)))
			{
				result = true;
			}
			else
			{
				return false;
			}

			v = ((TElDSAKeyMaterial)(Source)).GetG();
			ov = GetG();
			if (result && ((v != null ? v.Length : 0) == (ov != null ? ov.Length : 0)) &&
				SBUtils.__Global.CompareMem(ov, 0, v, 0, (ov != null ? ov.Length : 0)))
			{
				result = true;
			}
			else
			{
				return false;
			}

			v = ((TElDSAKeyMaterial)(Source)).GetY();
			ov = GetY();
			if (result && ((v != null ? v.Length : 0) == (ov != null ? ov.Length : 0)) &&
				SBUtils.__Global.CompareMem(ov, 0, v, 0, (ov != null ? ov.Length : 0)))
				result = true;
			else
				return false;

			SBUtils.__Global.ReleaseArrays(ref v, ref ov);
			return result;
		}

		public override bool Matches(TElKeyMaterial Source)
		{
			// Matching is delegated to the crypto keys, and any other type of key material gives
			// false.
			if (Source is TElDSAKeyMaterial)
	      		return CryptoKey.Matches(Source.CryptoKey, null);
			else
				return false;
		}

		public override void ClearSecret()
		{
			FCryptoKey.ClearSecret();
		}

		public override void ClearPublic()
		{
			FCryptoKey.ClearPublic();
		}


		
		/// <summary>
		/// There is no setter; the field is only ever written as dsaFIPS or copied in Assign.
		/// </summary>
		public TSBDSAKeyFormat KeyFormat
		{
			get
			{
				return FKeyFormat;
			}
		}

		public int QBits
		{
			get
			{
				return GetQBits();
			}
		}

		public int HashAlgorithm
		{
			get
			{
				return GetHashAlgorithm();
			}

			set
			{
				SetHashAlgorithm(value);
			}
		}

		/// <summary>
		/// Setting is ignored while a generation is running; reading returns the field directly.
		/// </summary>
		public string Passphrase
		{
			get
			{
				return FPassphrase;
			}

			set
			{
				SetPassphrase(value);
			}
		}

		public bool PEMEncode
		{
			get
			{
				return FPEMEncode;
			}

			set
			{
				SetPEMEncode(value);
			}
		}

		public bool StrictKeyValidation
		{
			get
			{
				return GetStrictKeyValidation();
			}

			set
			{
				SetStrictKeyValidation(value);
			}
		}

		/// <summary>
		/// P, Q, G, Y and X read and write key properties directly. Unlike Passphrase and
		/// PEMEncode, setting them is not blocked while busy.
		/// </summary>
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

		public byte[] Q
		{
			get
			{
				return GetQ();
			}

			set
			{
				SetQ(value);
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

		/// <summary>
		/// X is emptied by ImportPublicKey, which LoadFromXML's public path and the PEM branch of
		/// LoadPublic both use.
		/// </summary>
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
	}
}
