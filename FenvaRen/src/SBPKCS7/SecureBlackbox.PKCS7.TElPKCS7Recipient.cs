using System;
using System.Runtime.InteropServices;

using SBConstants;
using SBUtils;
using SBCustomCertStorage;
using SBASN1Tree;
using SBX509;
using SBPKCS7Utils;
using SBPKCS12;
using SBRDN;
using SBSharedResource;
using SBPKCS10;
using SBHashFunction;
using SBRandom;
using SBPublicKeyCrypto;

using SBAlgorithmIdentifier;

namespace SBPKCS7
{
	/// <summary>
	/// Represents a CMS content recipient.
	/// </summary>
	[ComVisible(true)]
	public class TElPKCS7Recipient : SBUtils.TSBDisposableBase
	{
		/// <summary>
		/// Version number stored as given; nothing here checks or limits its value.
		/// </summary>
		internal int FVersion;
		internal byte[] FKeyEncryptionAlgorithm;
		internal byte[] FKeyEncryptionAlgorithmParams;
		internal TElAlgorithmIdentifier FKeyEncryptionAlgorithmIdentifier;
		
		internal byte[] FEncryptedKey;
		
		internal TElPKCS7Issuer FIssuer;
		
		/// <summary>
		/// Setters store a copy of the array, so later changes to the caller's array do not reach
		/// the recipient, and the getters hand out the stored array itself.
		/// </summary>
		internal void SetKeyEncryptionAlgorithm(byte[] V)
		{
			FKeyEncryptionAlgorithm = SBUtils.__Global.CloneArray(V);
		}
		
		internal void SetKeyEncryptionAlgorithmParams(byte[] V)
		{
			FKeyEncryptionAlgorithmParams = SBUtils.__Global.CloneArray(V);
		}
		
		internal void SetEncryptedKey(byte[] V)
		{
			FEncryptedKey = SBUtils.__Global.CloneArray(V);
		}
		
		public TElPKCS7Recipient()
		{
			// The issuer is created once here and owned by the recipient; Issuer has no setter, so
			// callers fill in this instance rather than replace it.
			this.FIssuer = new TElPKCS7Issuer();

			FKeyEncryptionAlgorithmIdentifier = null;
		}
		
		public override void Destroy()
		{
			// FreeAndNil works on an object reference, so the field goes through a temporary and
			// is written back, leaving it null after disposal.
			object tmp0 = FIssuer; SBUtils.__Global.FreeAndNil(ref tmp0); FIssuer = (TElPKCS7Issuer)tmp0;

			// The identifier starts out null and may never be assigned, hence the null check
			// before freeing it.
			if( FKeyEncryptionAlgorithmIdentifier != null ) { object tmp1 = FKeyEncryptionAlgorithmIdentifier; SBUtils.__Global.FreeAndNil(ref tmp1); FKeyEncryptionAlgorithmIdentifier = (TElAlgorithmIdentifier)tmp1;}

			// The byte arrays are released after the owned objects, then the base class finishes
			// disposal.
			SBUtils.__Global.ReleaseArrays(ref FKeyEncryptionAlgorithm, ref FKeyEncryptionAlgorithmParams, ref FEncryptedKey);
			base.Destroy();
		}

		
		/// <summary>
		/// Stores or retrieves recipient version.
		/// </summary>
		public int Version
		{
			get { return FVersion; }
			set { FVersion = value; }
		}
		
		/// <summary>
		/// Stores or retrieves recipient issuer.
		/// </summary>
		public TElPKCS7Issuer Issuer
		{
			get { return FIssuer; }
		}
		
		/// <summary>
		/// Stores or retrieves key encryption algorithm.
		/// </summary>
		public byte[] KeyEncryptionAlgorithm
		{
			get { return FKeyEncryptionAlgorithm; }
			set {this.SetKeyEncryptionAlgorithm(value); }
		}
		
		/// <summary>
		/// Stores or retrieves key encryption algorithm parameters. Can be Empty.
		/// </summary>
		public byte[] KeyEncryptionAlgorithmParams
		{
			get { return FKeyEncryptionAlgorithmParams; }
			set { this.SetKeyEncryptionAlgorithmParams(value); }
		}
		
		/// <summary>
		/// Returns key encryption algorithm identifier, if the message has been parsed from a CMS source.
		/// </summary>
		public TElAlgorithmIdentifier KeyEncryptionAlgorithmIdentifier
		{
			get { return FKeyEncryptionAlgorithmIdentifier;	}
			// The assigned object is stored without a copy, and Destroy frees it, so the recipient
			// takes ownership of whatever is set here.
			set { FKeyEncryptionAlgorithmIdentifier = value; }
		}
		
		/// <summary>
		/// Stores or retrieves the encrypted key.
		/// </summary>
		public byte[] EncryptedKey
		{
			get { return FEncryptedKey; }
			set { SetEncryptedKey(value); }
		}
	}
}
