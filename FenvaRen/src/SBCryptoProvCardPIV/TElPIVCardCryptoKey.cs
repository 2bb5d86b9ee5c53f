/*
 * Represents a PIV card key whose public data comes from the X.509 certificate in FX509CertObj or
 * from a blob passed to ImportPublic. ReloadPublicKeyInfo copies the certificate's public key blob
 * and algorithm into the key. RefreshPublicKeyValues then decodes that blob into FRSAM and FRSAE,
 * which TrimParams trims, and ImportPublic feeds the same decode path. Key size, secret status and
 * the key ID come from the certificate when one is present. Mode, secret import and export,
 * algorithm change and preparation calls throw EElSmartCardCryptoProviderError, and a nested
 * MetaClass singleton builds new instances.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;
using SBCryptoProv;
using SBUtils;
using SBRSA;
using SBCryptoProvCard;
using SBASN1Tree;
using SBConstants;
using SBASN1;
using SBRDN;
using SBX509;

namespace SBCryptoProvCardPIV
{
	[ComVisibleAttribute(true)]
	public partial class TElPIVCardCryptoKey : TElSmartCardCryptoKey
	{
		/// <summary>
		/// Certificate backing this key, owned by it and freed in Destroy; when it is null, GetBits
		/// returns 0, GetIsSecret returns false and GetKeyID returns an empty array.
		/// </summary>
		protected internal TElX509Certificate FX509CertObj;

		protected internal void TrimParams()
		{
			FRSAM = __Global.TrimParam(FRSAM);
			FRSAE = __Global.TrimParam(FRSAE);
		}

		[SecuritySafeCritical]
		protected internal void RefreshPublicKeyValues()
		{
			TElPIVCardCryptoKey tmpSelf = this;
			byte[] tmpBuf1 = null;
			byte[] tmpBuf2 = null;
			// An empty or null blob leaves FRSAM and FRSAE as they were, and only algorithm 29697
			// is decoded; any other algorithm does nothing.
			if ((FPublicKeyBlob != null ? FPublicKeyBlob.Length : 0) > 0)
			{
				if (tmpSelf.Algorithm == 29697)
				{
					int tmpLen1 = 0;
					int tmpLen2 = 0;
					// This first decode passes tmpBuf2 for both outputs and is used only for the
					// lengths it reports in tmpLen1 and tmpLen2, which then size FRSAM and FRSAE
					// for the second decode.
					SBRSA.__Global.DecodePublicKey(FPublicKeyBlob, ref tmpBuf2, ref tmpLen1, ref tmpBuf2, ref tmpLen2, ref tmpBuf1, FRawPublicKey);
					// If either reported length is zero or less, both values are cleared so that
					// no partly decoded key is kept.
					if ((tmpLen1 <= 0) || (tmpLen2 <= 0))
					{
						SBUtils.__Global.SetLength(ref FRSAM, 0);

						SBUtils.__Global.SetLength(ref FRSAE, 0);
						return;
					}
					SBUtils.__Global.SetLength(ref FRSAM, tmpLen1);
					SBUtils.__Global.SetLength(ref FRSAE, tmpLen2);
					if (SBRSA.__Global.DecodePublicKey(FPublicKeyBlob, ref FRSAM, ref tmpLen1, ref FRSAE, ref tmpLen2, ref tmpBuf1, FRawPublicKey))
					{
						// The arrays are set again to the lengths the second decode reports, then
						// trimmed.
						SBUtils.__Global.SetLength(ref FRSAM, tmpLen1);
						SBUtils.__Global.SetLength(ref FRSAE, tmpLen2);
						tmpSelf.TrimParams();
					}
					else
					{
						// A failed decode leaves both values empty instead of holding earlier
						// bytes.
						SBUtils.__Global.SetLength(ref FRSAM, 0);

						SBUtils.__Global.SetLength(ref FRSAE, 0);
					}
				}
			}
		}

		[SecuritySafeCritical]
		protected internal void ReloadPublicKeyInfo()
		{
			TElPIVCardCryptoKey tmpSelf = this;
			if (FX509CertObj != null)
			{
				int tmpLen = 0;
				// Both blobs are emptied first, so GetIsExportable returns false after a reload,
				// and a certificate yielding no public key leaves the public blob empty.
				SBUtils.__Global.SetLength(ref FPrivateKeyBlob, 0);
				SBUtils.__Global.SetLength(ref FPublicKeyBlob, 0);
				// Called with an empty buffer, this reports the needed size in tmpLen; the blob is
				// then sized to that length and filled by a second call.
				FX509CertObj.GetPublicKeyBlob(ref FPublicKeyBlob, ref tmpLen);
				if (tmpLen > 0)
				{
					SBUtils.__Global.SetLength(ref FPublicKeyBlob, tmpLen);
					FX509CertObj.GetPublicKeyBlob(ref FPublicKeyBlob, ref tmpLen);
				}
				// The algorithm is taken from the certificate before the values are refreshed,
				// so RefreshPublicKeyValues decodes the blob by the certificate's algorithm.
				FAlgorithm = FX509CertObj.KeyMaterial.Algorithm;
				tmpSelf.RefreshPublicKeyValues();
			}
		}

		[SecuritySafeCritical]
		protected internal void AcquireObject(bool Token, byte[] InitialValue)
		{
		}

		[SecuritySafeCritical]
		protected internal override void DropObject()
		{
		}

		[SecuritySafeCritical]
		protected internal bool IsGenericSecret()
		{
			bool result = false;
			return result;
		}

		[SecuritySafeCritical]
		protected internal byte[] GetKeyID()
		{
			byte[] result;
			// The certificate's signature bytes serve as the key ID; without a certificate the ID
			// is an empty array.
			if (FX509CertObj != null)
				result = FX509CertObj.Signature;
			else
				result = SBUtils.__Global.EmptyArray();
			return result;
		}

		[SecuritySafeCritical]
		protected internal override int GetECKeyBits()
		{
			int result = 0;
			return result;
		}

		[SecuritySafeCritical]
		protected override bool GetIsPublic()
		{
			bool result;
			result = true;
			return result;
		}

		[SecuritySafeCritical]
		protected override bool GetIsSecret()
		{
			bool result;
			if (FX509CertObj != null)
			{
				result = true;
			}
			else
			{
				result = false;
			}
			return result;
		}

		[SecuritySafeCritical]
		protected override bool GetIsExportable()
		{
			bool result;
			// Exportable only while FPrivateKeyBlob holds bytes; ReloadPublicKeyInfo and
			// ClearSecret both empty it.
			result = (FPrivateKeyBlob != null ? FPrivateKeyBlob.Length : 0) > 0;
			return result;
		}

		[SecuritySafeCritical]
		protected override bool GetIsPersistent()
		{
			bool result = true;
			return result;
		}

		[SecuritySafeCritical]
		protected override bool GetIsValid()
		{
			return true;
		}

		[SecuritySafeCritical]
		protected override int GetBits()
		{
			int result;
			// The key size is read from the certificate, so a key built only through ImportPublic
			// reports 0.
			if (FX509CertObj != null)
			{
				result = FX509CertObj.GetPublicKeySize();
			}
			else
			{
				result = 0;
			}
			return result;
		}

		[SecuritySafeCritical]
		protected override int GetAlgorithm()
		{
			return FAlgorithm;
		}

		[SecuritySafeCritical]
		protected override TElCustomCryptoKeyContainer GetKeyContainer()
		{
			return null;
		}

		[SecuritySafeCritical]
		protected override int GetMode()
		{
			throw new EElSmartCardCryptoProviderError(88066, "Feature not available");
		}

		[SecuritySafeCritical]
		protected override void SetMode(int Value)
		{
			throw new EElSmartCardCryptoProviderError(88066, "Feature not available");
		}

		[SecuritySafeCritical]
		protected override byte[] GetIV()
		{
			return FIV;
		}

		[SecuritySafeCritical]
		protected override void SetIV(byte[] Value)
		{
			FIV = SBUtils.__Global.CloneArray(Value);
		}

		[SecuritySafeCritical]
		protected override byte[] GetValue()
		{
			return FValue;
		}

		[SecuritySafeCritical]
		protected override void SetValue(byte[] Value)
		{
			FValue = SBUtils.__Global.CloneArray(Value);
		}

		[SecuritySafeCritical]
		protected internal override TElCustomCryptoKey GetPublic()
		{
			TElCustomCryptoKey result = null;
			return result;
		}

		public override void Destroy()
		{
			// FreeAndNil takes a ref object, so the field goes through a local and is cast back,
			// leaving it null before the base cleanup runs.
			object tempObj = FX509CertObj;
			SBUtils.__Global.FreeAndNil(ref tempObj);
			FX509CertObj = (TElX509Certificate)tempObj;
			base.Destroy();
		}

		[SecuritySafeCritical]
		public override void Generate(int Bits, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, object ProgressData = null)
		{
			TElPIVCardCryptoKey tmpSelf = this;
			int tmpLocalI20 = 0;
			if (SBConstants.__Global.IsSymmetricKeyAlgorithm(tmpLocalI20) || SBConstants.__Global.IsMACAlgorithm(tmpLocalI20))
			{
				throw new EElSmartCardCryptoProviderError(88066, "Feature not available");
			}
			// A missing provider or a MaxPublicKeySize of 0 means no limit; with a limit of 2048,
			// Bits 4096 throws 88071 and Bits 2048 passes.
			if (((FCryptoProvider != null) && (FCryptoProvider.Options.MaxPublicKeySize > 0)) && (Bits > FCryptoProvider.Options.MaxPublicKeySize))
			{
				throw new EElSmartCardCryptoProviderError(88071, "Public key is too long");
			}
			// The algorithm and curve OID are captured before Reset, so the dispatch below uses
			// the values that were set before the reset.
			int tmpAlg = FAlgorithm;
			byte[] tmpOID = FCurveOID;
			Reset();
			// Only 29701, 29702 and 29697 lead to generation; for any other algorithm the key is
			// just reset.
			switch (tmpAlg)
			{
				case 29701:
				case 29702:
					{
						tmpSelf.GenerateECDSA(Bits, tmpOID, Params);

						break;
					}
			
				case 29697:
					{
						tmpSelf.GenerateRSA(Bits, Params);

						break;
					}
			}
		}

		[SecuritySafeCritical]
		public override void ChangeAlgorithm(int Algorithm)
		{
			throw new EElSmartCardCryptoProviderError(88066, "Feature not available");
		}

		[SecuritySafeCritical]
		public override void ImportPublic(byte[] Buffer, int StartIndex, int Size, TElCPParameters Params = null)
		{
			TElPIVCardCryptoKey tmpSelf = this;
			// The blob is resized to Size and filled from Buffer starting at StartIndex, then
			// RefreshPublicKeyValues decodes it into FRSAM and FRSAE.
			SBUtils.__Global.SetLength(ref FPublicKeyBlob, Size);

			SBUtils.__Global.SBMove(Buffer, StartIndex, FPublicKeyBlob, 0, FPublicKeyBlob != null ? FPublicKeyBlob.Length : 0);
			tmpSelf.RefreshPublicKeyValues();
		}

		[SecuritySafeCritical]
		public override void ImportSecret(byte[] Buffer, int StartIndex, int Size, TElCPParameters Params = null)
		{
			throw new EElSmartCardCryptoProviderError("Feature not available");
		}

		[SecuritySafeCritical]
		public override void ExportPublic(ref byte[] Buffer, int StartIndex, ref int Size, TElCPParameters Params = null)
		{
            // A zero Size or a null Buffer is a size query: Size returns the blob length and
            // nothing is copied. With a 270-byte blob, Size 300 copies 270 bytes and sets Size to
            // 270, while Size 100 throws.
            if (Size == 0 || Buffer == null)
            {
                Size = FPublicKeyBlob != null ? FPublicKeyBlob.Length : 0;
            }
            else
            {
                if (Size >= (FPublicKeyBlob != null ? FPublicKeyBlob.Length : 0))
                {
                    Size = FPublicKeyBlob != null ? FPublicKeyBlob.Length : 0;
                    SBUtils.__Global.SBMove(FPublicKeyBlob, 0, Buffer, StartIndex, Size);
                }
                else
                {
					throw new EElSmartCardCryptoProviderError("Buffer too small");
                }
            }
		}

		[SecuritySafeCritical]
		public override void ExportSecret(ref byte[] Buffer, int StartIndex, ref int Size, TElCPParameters Params = null)
		{
			throw new EElSmartCardCryptoProviderError(88066, "Feature not available");
		}

		[SecuritySafeCritical]
		public override TElCustomCryptoKey Clone(TElCPParameters Params = null)
		{
			TElPIVCardCryptoKey tmpSelf = this;
			TElCustomCryptoKey result;
			// The provider creates the copy for the same algorithm, and every blob and parameter
			// array is then cloned. FHandle and FRawPublicKey are copied by value, so both keys
			// hold the same handle.
			result = tmpSelf.CryptoProvider.CreateKey(Algorithm, 0, Params);
			TElPIVCardCryptoKey tmpResultObj = result as TElPIVCardCryptoKey;
			tmpResultObj.FPrivateKeyBlob = SBUtils.__Global.CloneArray(FPrivateKeyBlob);
			tmpResultObj.FPublicKeyBlob = SBUtils.__Global.CloneArray(FPublicKeyBlob);
			tmpResultObj.FRawPublicKey = FRawPublicKey;
			tmpResultObj.FRSAM = SBUtils.__Global.CloneArray(FRSAM);
			tmpResultObj.FRSAE = SBUtils.__Global.CloneArray(FRSAE);
			tmpResultObj.FDSAP = SBUtils.__Global.CloneArray(FDSAP);
			tmpResultObj.FDSAQ = SBUtils.__Global.CloneArray(FDSAQ);
			tmpResultObj.FDSAG = SBUtils.__Global.CloneArray(FDSAG);
			tmpResultObj.FDSAY = SBUtils.__Global.CloneArray(FDSAY);
			tmpResultObj.FIV = SBUtils.__Global.CloneArray(FIV);
			tmpResultObj.FHandle = FHandle;
			tmpResultObj.FKeyID = SBUtils.__Global.CloneArray(FKeyID);
			tmpResultObj.FValue = SBUtils.__Global.CloneArray(FValue);
			// The certificate is cloned into a new TElX509Certificate, so each key owns and frees
			// its own certificate.
			if (FX509CertObj != null)
			{
				tmpResultObj.FX509CertObj = new TElX509Certificate(null);
				FX509CertObj.Clone(tmpResultObj.FX509CertObj, true);
			}
			return result;
		}

		[SecuritySafeCritical]
		public override TElCustomCryptoKey ClonePublic(TElCPParameters Params = null)
		{
			// This returns a full Clone, so the copy also carries FPrivateKeyBlob.
			return Clone(Params);
		}

		[SecuritySafeCritical]
		public override void ClearPublic()
		{
			Reset();
		}

		[SecuritySafeCritical]
		public override void ClearSecret()
		{
			SBUtils.__Global.SetLength(ref FPrivateKeyBlob, 0);
		}

		[SecuritySafeCritical]
		public override byte[] GetKeyAttribute(byte[] AttrID, ref bool Protected, byte[] Default = null)
		{
			byte[] result = default(byte[]);
			return result;
		}
		
		[SecuritySafeCritical]
		public override void SetKeyAttribute(byte[] AttrID, byte[] AttrValue, bool Protected)
		{
		}

		[SecuritySafeCritical]
		public override void PrepareForEncryption(bool MultiUse = false)
		{
			throw new EElSmartCardCryptoProviderError(88066, "Unsupported feature");
		}

		[SecuritySafeCritical]
		public override void PrepareForSigning(bool MultiUse = false)
		{
			throw new EElSmartCardCryptoProviderError(88066, "Unsupported feature");
		}

		[SecuritySafeCritical]
		public override void CancelPreparation()
		{
		}

		[SecuritySafeCritical]
		public override bool AsyncOperationFinished()
		{
			return false;
		}

		[SecuritySafeCritical]
		public override bool Equals(TElCustomCryptoKey Source, bool PublicOnly, TElCPParameters Params = null)
		{
			return base.Equals(Source, PublicOnly, Params);
		}

		[SecuritySafeCritical]
		public override bool Matches(TElCustomCryptoKey Source, TElCPParameters Params = null)
		{
			return base.Matches(Source, Params);
		}

		[SecuritySafeCritical]
		public override void Persistentiate(TElCPParameters Params = null)
		{
			throw new EElSmartCardCryptoProviderError(88066, "Feature not available");
		}
		
		[SecuritySafeCritical]
		public override void Update(TElCPParameters Params = null)
		{
		}

		[SecuritySafeCritical]
		public override void Commit(TElCPParameters Params = null)
		{
		}

		public TElPIVCardCryptoKey(TElCustomCryptoProvider CryptoProvider) : base(CryptoProvider)
		{
		}

		public byte[] KeyID
		{
			get
			{
				TElPIVCardCryptoKey tmpSelf = this;
				return tmpSelf.GetKeyID();
			}
		}


		public IntPtr Handle
		{
			get
			{
				return FHandle;
			}
		}

		public override TElCustomCryptoKey.MetaClass GetMetaClass()
		{
			return TElPIVCardCryptoKey.MetaClass.fInstance;
		}

		#region TElPIVCardCryptoKey.MetaClass

		public class MetaClass : TElSmartCardCryptoKey.MetaClass
		{
			#region Class variables

			internal static readonly MetaClass fInstance;

			#endregion

			#region Properties

			public static TElPIVCardCryptoKey.MetaClass Instance
			{
				get
				{
					return fInstance;
				}
			}

			public override Type ActualType
			{
				get { return typeof(TElPIVCardCryptoKey); }
			}

			#endregion

			#region Constructors

			static MetaClass()
			{
				fInstance = new MetaClass();
			}

			public MetaClass(): base()
			{
			}

			#endregion

			#region Methods

			public override object @new(TElCustomCryptoProvider CryptoProvider)
			{
				return new TElPIVCardCryptoKey(CryptoProvider);
			}

			#endregion
		}

		#endregion
	}
}
