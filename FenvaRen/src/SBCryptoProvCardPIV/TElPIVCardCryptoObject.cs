/*
 * Wraps a PIV card certificate held in FX509CertObj as a crypto object. GetData returns the
 * certificate's encoded bytes, and Subject, Issuer and KeyID return its subject unique ID, issuer
 * unique ID and signature. Attribute, stream and update calls are accepted but store nothing, and
 * Destroy frees the certificate the object owns.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Security;
using SBCryptoProv;
using SBUtils;
using SBCryptoProvCard;
using SBConstants;
using SBX509;

namespace SBCryptoProvCardPIV
{
	[ComVisibleAttribute(true)]
	public partial class TElPIVCardCryptoObject : TElSmartCardCryptoObject
	{
		/// <summary>
		/// Subject, Issuer, KeyID and GetData() read this field without a null check, so it must be
		/// set before they are used.
		/// </summary>
		protected internal TElX509Certificate FX509CertObj;

		protected internal override bool GetIsExportable()
		{
			bool result;
			result = true;
			return result;
		}

		protected internal override bool GetIsPersistent()
		{
			bool result;
			result = true;
			return result;
		}

		protected internal override long GetSize()
		{
			long result;
			result = 0;
			return result;
		}

		[SecuritySafeCritical]
		protected internal byte[] GetSubject()
		{
			return FX509CertObj.SubjectUniqueID;
		}

		[SecuritySafeCritical]
		protected internal byte[] GetKeyID()
		{
			// The certificate's signature bytes act as the key ID, matching
			// TElPIVCardCryptoKey.GetKeyID.
			return FX509CertObj.Signature;
		}

		[SecuritySafeCritical]
		protected internal byte[] GetIssuer()
		{
			return FX509CertObj.IssuerUniqueID;
		}

		public override void Destroy()
		{
			// The field goes through an object local because FreeAndNil takes a ref object, and it
			// ends up null.
			object tempObj = FX509CertObj;
			SBUtils.__Global.FreeAndNil(ref tempObj);
			FX509CertObj = (TElX509Certificate)tempObj;
			base.Destroy();
		}

		/// <summary>
		/// The provider creates a fresh object and nothing is copied into it, so the clone has no
		/// certificate.
		/// </summary>
		public override TElCustomCryptoObject Clone(TElCPParameters Params = null)
		{
			TElPIVCardCryptoObject tmpSelf = this;
			TElCustomCryptoObject result;
			result = tmpSelf.CryptoProvider.CreateObject(Params);
			TElPIVCardCryptoObject tmpResultObj = result as TElPIVCardCryptoObject;
			return result;
		}

		public override void Update(TElCPParameters Params = null)
		{
		}

		public override void Commit(TElCPParameters Params = null)
		{
		}

		public override byte[] GetObjectAttribute(byte[] AttrID, ref bool Protected, byte[] Default = null)
		{
			// No attributes are stored: Protected is reported as false and the caller's Default
			// comes back.
			Protected = false;
			return Default;
		}

		public override void SetObjectAttribute(byte[] AttrID, byte[] AttrValue, bool Protected)
		{
		}

		public override byte[] GetData()
		{
			// Returns a copy of the certificate's encoded bytes, so the caller can change it
			// without touching the certificate.
			return SBUtils.__Global.CloneArray(FX509CertObj.CertificateBinary);
		}

		public override void GetData(Stream Stream)
		{
		}

		public override void PutData(Stream Data)
		{
		}

		public override void PutData(byte[] Data, int StartIndex, int Count)
		{
		}

		public IntPtr Handle
		{
			get
			{
				return FHandle;
			}
		}

		public byte[] Subject
		{
			get
			{
				TElPIVCardCryptoObject tmpSelf = this;
				return tmpSelf.GetSubject();
			}
		}


		public byte[] KeyID
		{
			get
			{
				TElPIVCardCryptoObject tmpSelf = this;
				return tmpSelf.GetKeyID();
			}
		}


		public byte[] Issuer
		{
			get
			{
				TElPIVCardCryptoObject tmpSelf = this;
				return tmpSelf.GetIssuer();
			}
		}

		public override TElCustomCryptoObject.MetaClass GetMetaClass()
		{
			return TElPIVCardCryptoObject.MetaClass.fInstance;
		}

		#region TElPIVCardCryptoObject.MetaClass

		public class MetaClass : TElSmartCardCryptoObject.MetaClass
		{
			#region Class variables

			internal static readonly MetaClass fInstance;

			#endregion

			#region Properties

			public static TElPIVCardCryptoObject.MetaClass Instance
			{
				get
				{
					return fInstance;
				}
			}

			public override Type ActualType
			{
				get { return typeof(TElPIVCardCryptoObject); }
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
				return new TElPIVCardCryptoObject(CryptoProvider);
			}

			#endregion
		}

		#endregion

		public TElPIVCardCryptoObject(TElCustomCryptoProvider CryptoProvider) : base(CryptoProvider)
		{
		}

	}
}
