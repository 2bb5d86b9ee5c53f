/*
 * Wraps a provider key object, FCryptoKey, as key material and maps the ID, subject and
 * provider-name properties onto that object's key properties. Most getters return neutral defaults
 * (false, 0 or an empty array) when no key is attached. Subclasses supply validity, size,
 * exportability and the Generate/Save/Load hooks. Assign, Equals, Clone and AssignCryptoKey throw
 * until a subclass overrides them. Invalidate hands the key back to its provider for release,
 * while Destroy only drops the reference before base cleanup.
 */
using SBSharedResource;
using SBUtils;
using SBTypes;
using SBStrUtils;
using SBCryptoProv;

namespace SBCustomCrypto
{
	[PopulateAsyncMethods(true)]
	[System.Runtime.InteropServices.ComVisible(true)]
	public class TElKeyMaterial : SBUtils.TSBDisposableBase
	{
		public bool Exportable { get { return GetExportable(); } }
		public bool Valid { get { return GetValid(); } }
		public int Bits { get { return GetBits(); } }
		public TElCustomCryptoKey CryptoKey { get { return FCryptoKey; } }
		public int Algorithm { get { return GetAlgorithm(); } }

		public byte[] KeyID
		{
			get
			{
				byte[] a =  GetKeyID();
				return a;
			}
			set
			{
				SetKeyID(value);
			}
		}
		public byte[] KeySubject
		{
			get
			{	
				byte[] a = GetKeySubject();
				return a;
			}
			set
			{
				SetKeySubject(value);
			}
		}
		public string ProviderName
		{
			get
			{	
				string a = GetProviderName();
				return a;
			}
			set
			{
				SetProviderName(value);
			}
		}


		protected virtual bool GetValid() { return false; }
		protected virtual int GetBits() { return 0; }
		protected virtual bool GetExportable() { return false; }
		/// <summary>
		/// When no key is attached, returns 32767 instead of an algorithm taken from the key.
		/// </summary>
		protected virtual int GetAlgorithm() 
		{
			if (FCryptoKey != null)
				return FCryptoKey.Algorithm;
			else
				return 32767;
		}
		
		 protected internal TElCustomCryptoKey FCryptoKey;
		 protected internal TElCustomCryptoProvider FProvider;

		/// <summary>
		/// Tries the generic ID, then the PKCS#11 ID, then the Win32 container name, and returns
		/// the first non-empty one. The result can still be null or empty if all three are.
		/// </summary>
		protected byte[] GetKeyID()
		{
			if (FCryptoKey != null) 
			{
				byte[] a = FCryptoKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_ID, SBUtils.__Global.EmptyArray());
				if ((a == null) || (a.Length == 0))
					a = FCryptoKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_PKCS11_ID, SBUtils.__Global.EmptyArray());
				if ((a == null) || (a.Length == 0))
					a = FCryptoKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_WIN32_CONTAINERNAME, SBUtils.__Global.EmptyArray());
				return a;
			}
			else
			{
				return SBUtils.__Global.EmptyArray();
			}
		}

		/// <summary>
		/// Writes the same value to all three properties that GetKeyID consults. With no key
		/// attached, the value is silently dropped.
		/// </summary>
		protected void SetKeyID(byte[] Value)
		{
			if (FCryptoKey != null) 
			{
				FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_PKCS11_ID, Value);
				FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_WIN32_CONTAINERNAME, Value);
				FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_ID, Value);
			}
		}
		protected byte[] GetKeySubject()
		{
			if (FCryptoKey != null)
				return FCryptoKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_PKCS11_SUBJECT, SBUtils.__Global.EmptyArray());
			else
				return SBUtils.__Global.EmptyArray();
		}
		protected void SetKeySubject(byte[] Value)
		{
			if (FCryptoKey != null) 
			{
				FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_PKCS11_SUBJECT, Value);
			}
		}
		/// <summary>
		/// Unlike the other accessors, this getter and SetProviderName dereference FCryptoKey
		/// without a null check, so a key must be attached. The name is kept on the key as UTF-8
		/// bytes.
		/// </summary>
		protected string GetProviderName()
		{
			return SBStrUtils.__Global.UTF8ToStr(FCryptoKey.GetKeyProp
				(SBCryptoProv.__Global.SB_KEYPROP_WIN32_PROVIDERNAME,
				SBUtils.__Global.EmptyArray()));
		}
		protected void SetProviderName(string Value)
		{
			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_WIN32_PROVIDERNAME,
				SBStrUtils.__Global.StrToUTF8(Value));
		}

		public TElKeyMaterial()
		{
			FCryptoKey = null;
		}
		/// <summary>
		/// A null Prov falls back to the key's own provider, which needs Key to be non-null in that
		/// case.
		/// </summary>
		public TElKeyMaterial(TElCustomCryptoKey Key, TElCustomCryptoProvider Prov)
		{
			if (Prov == null)
				Prov = Key.CryptoProvider;
			FCryptoKey = Key;
			FProvider = Prov;
		}
		public override void Destroy()
		{
			FCryptoKey =  null;
			
			base.Destroy();
		}
		public virtual void Generate(int Bits)
		{}

		public virtual void Save(System.IO.Stream Stream)
		{}

		public virtual void Load(System.IO.Stream Stream, int Count = 0)
		{}

		/// <summary>
		/// Assign, Equals, Clone and AssignCryptoKey all throw in this class.
		/// TElKeyMaterialStorage.Add calls Clone, so any key stored there must come from a subclass
		/// that overrides it.
		/// </summary>
		public virtual void Assign(TElKeyMaterial Source)
		{
			throw new SBUtils.ESecureBlackboxError("Not implemented");
		}

		public virtual bool Equals(TElKeyMaterial Source, bool PublicOnly)
		{
			throw new SBUtils.ESecureBlackboxError("Not implemented");
		}

		public virtual TElKeyMaterial Clone()
		{
			throw new SBUtils.ESecureBlackboxError("Not implemented");
		}

		public virtual void AssignCryptoKey(TElCustomCryptoKey Key)
		{
			throw new SBUtils.ESecureBlackboxError("Not implemented");
		}

		public virtual void Persistentiate()
		{
			if (FCryptoKey != null)
				FCryptoKey.Persistentiate(null);
		}

		/// <summary>
		/// Passes the field by reference so the provider's ReleaseKey can reset it.
		/// </summary>
		public virtual void Invalidate()
		{
			if (FCryptoKey != null)
				FCryptoKey.CryptoProvider.ReleaseKey(ref FCryptoKey);
		}
	}

}
