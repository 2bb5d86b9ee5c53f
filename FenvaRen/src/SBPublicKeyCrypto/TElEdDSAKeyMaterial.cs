/*
 * Keeps an EdDSA key as a provider key object and exposes it through the public-key material
 * interface. Generating, validity, import, export, clearing and the share properties all forward
 * to FCryptoKey. The constructors create that key through the provider, or use one passed in.
 * Assign and Clone copy by having the source's own provider clone the source key. Equals and
 * Matches return false for any material that is not EdDSA. Both parameter methods always throw.
 */
using System;
using SBUtils;
using SBCryptoProv;
using System.Runtime.InteropServices;
using SBPublicKeyCrypto;

namespace SBPublicKeyCrypto
{
	[SBTypes.PopulateAsyncMethods(true)]
	[ComVisible(true)]
	public partial class TElEdDSAKeyMaterial : TElPublicKeyMaterial
	{
		protected internal override void InternalGenerate(int Bits)
		{
			FCryptoKey.Generate(Bits, null, null, null);
		}

		protected override bool GetValid()
		{
			return FCryptoKey.IsValid;
		}

		/// <summary>
		/// Reads the public key as a key property. The result is whatever the provider returns for
		/// that property.
		/// </summary>
		protected internal byte[] GetPublicShare()
		{
			return (byte[])FCryptoKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EDDSA_PUBLIC_KEY, null);
		}

		/// <summary>
		/// While busy, the call does nothing and the key keeps its public value.
		/// </summary>
		protected internal void SetPublicShare(byte[] Value)
		{
			if (FBusy)
			{
				return;
			}
			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EDDSA_PUBLIC_KEY, Value);
		}

		protected internal byte[] GetSecretShare()
		{
			return (byte[])FCryptoKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EDDSA_SECRET_KEY, null);
		}

		/// <summary>
		/// Same busy rule as SetPublicShare, applied to the secret value.
		/// </summary>
		protected internal void SetSecretShare(byte[] Value)
		{
			if (FBusy)
			{
				return;
			}
			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EDDSA_SECRET_KEY, Value);
		}

		/// <summary>
		/// Uses the default provider of the global default manager.
		/// </summary>
		public TElEdDSAKeyMaterial() : this((SBCryptoProv.TElCustomCryptoProvider)null)
		{
		}

		public TElEdDSAKeyMaterial(TElCustomCryptoProvider Prov) :
			base(Prov)
		{
			// The key is created through the provider chosen by the base constructor. Algorithm
			// 29707 is the value this class uses for its keys.
			FCryptoKey = FProvider.CreateKey(29707, 0, null);
		}
		public TElEdDSAKeyMaterial(TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider Prov) :
			base(Manager, Prov)
		{
			FCryptoKey = FProvider.CreateKey(29707, 0, null);
		}
		/// <summary>
		/// Uses an existing key object as it is. When no provider is given, the key's own provider
		/// is stored, so later Release and Clone calls go to the provider that made the key.
		/// </summary>
		public TElEdDSAKeyMaterial(TElCustomCryptoKey Key, TElCustomCryptoProvider Prov) :
			base()
		{
			if (Prov == null)
				Prov = Key.CryptoProvider;

			FCryptoKey = Key;
			FProvider = Prov;
		}

		override public void Destroy()
		{
			base.Destroy();
		}

		public override void Assign(SBCustomCrypto.TElKeyMaterial Source)
		{
			if (!(Source is TElEdDSAKeyMaterial))
			{
				throw new EElPublicKeyCryptoError("Invalid key material type");
			}

			// The current key is released before it is replaced. The type check above runs first,
			// so a rejected source leaves this material unchanged.
			FProvider.ReleaseKey(ref FCryptoKey);

			// The source key's own provider does the cloning, so the copy does not depend on this
			// instance's provider. The provider and manager are then taken from the source as
			// well.
			FCryptoKey = (Source as TElEdDSAKeyMaterial).FCryptoKey.CryptoProvider.CloneKey((Source as TElEdDSAKeyMaterial).FCryptoKey);
			FProvider = (Source as TElEdDSAKeyMaterial).FProvider;
			FProviderManager = (Source as TElEdDSAKeyMaterial).FProviderManager;
		}

		public override void LoadParameters(SBAlgorithmIdentifier.TElAlgorithmIdentifier AlgorithmIdentifier)
		{
			throw new EElPublicKeyCryptoError("Invalid key parameters");
		}

		public override void SaveParameters(SBAlgorithmIdentifier.TElAlgorithmIdentifier AlgorithmIdentifier)
		{
			throw new EElPublicKeyCryptoError("Invalid key parameters");
		}

		public override void LoadSecret(byte[] Buffer, int Index, int Size)
		{
			FCryptoKey.ImportSecret(Buffer, Index, Size, null);
		}

		public override void LoadPublic(byte[] Buffer, int Index, int Size)
		{
			FCryptoKey.ImportPublic(Buffer, Index, Size, null);
		}

		public override void SavePublic(ref byte[] Buffer, int Index, ref int Size)
		{
			FCryptoKey.ExportPublic(ref Buffer, Index, ref Size, null);
		}

		public override void SaveSecret(ref byte[] Buffer, int Index, ref int Size)
		{
			FCryptoKey.ExportSecret(ref Buffer, Index, ref Size, null);
		}

		public override SBCustomCrypto.TElKeyMaterial Clone()
		{
			// A new material is built on this provider and then overwritten by Assign, which
			// replaces its freshly created key with a clone of this key.
			SBCustomCrypto.TElKeyMaterial Result = new TElEdDSAKeyMaterial(FProvider);

			Result.Assign(this);
			return Result;
		}

		/// <summary>
		/// Material of any other type never compares equal, and keys where only one side has a
		/// public part are unequal. When both sides hold secrets and PublicOnly is false, the
		/// provider compares the full keys. Otherwise equality means both public shares are
		/// non-null, have the same length and hold the same bytes.
		/// </summary>
		public override bool Equals(SBCustomCrypto.TElKeyMaterial Source, bool PublicOnly)
		{
			byte[] lp = null;
			byte[] rp = null;
			bool result = false;
			SBUtils.__Global.SetLength(ref lp, 0);
			SBUtils.__Global.SetLength(ref rp, 0);

			if (!(Source is TElEdDSAKeyMaterial))
				return result;

			if (CryptoKey.IsPublic != Source.CryptoKey.IsPublic)
				return result;

			if (CryptoKey.IsSecret && Source.CryptoKey.IsSecret && !PublicOnly)
			{
				result = CryptoKey.Equals(Source.CryptoKey, false, null);
				return result;
			}

			lp = (Source as TElEdDSAKeyMaterial).PublicShare;
			rp = this.PublicShare;

			result = lp != null && rp != null && lp.Length == rp.Length && SBUtils.__Global.CompareMem(rp, 0, lp, 0, rp.Length);

			// The temporary copies of the shares are released before returning.
			SBUtils.__Global.ReleaseArrays(ref lp, ref rp);

			return result;
		}

		public override bool Matches(SBCustomCrypto.TElKeyMaterial Source)
		{
			// Requires EdDSA material and then leaves the decision to the provider key's Matches.
			return (Source is TElEdDSAKeyMaterial) && CryptoKey.Matches(Source.CryptoKey, null);
		}

		public override void ClearSecret()
		{
			FCryptoKey.ClearSecret();
		}

		public override void ClearPublic()
		{
			FCryptoKey.ClearPublic();
		}

		public byte[] PublicShare
		{
			get
			{
				return (byte[])(GetPublicShare());
			}
			set
			{
				SetPublicShare(value);
			}
		}

		public byte[] SecretShare
		{
			get
			{
				return (byte[])(GetSecretShare());
			}
			set
			{
				SetSecretShare(value);
			}
		}

		public override TElPublicKeyMaterial.MetaClass GetMetaClass() { return MetaClass.fInstance; }

		public new class MetaClass : TElPublicKeyMaterial.MetaClass
		{
			internal static readonly MetaClass fInstance = new MetaClass();
			public static new MetaClass Instance { get { return MetaClass.fInstance; } }

			public override Type ActualType { get { return typeof(TElEdDSAKeyMaterial); } }

			public override object @new(TElCustomCryptoProvider Prov)
			{
				return new TElEdDSAKeyMaterial(Prov);
			}
			public override object @new(TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider Prov)
			{
				return new TElEdDSAKeyMaterial(Manager, Prov);
			}
			public object @new(TElCustomCryptoKey Key, TElCustomCryptoProvider Prov)
			{
				return new TElEdDSAKeyMaterial(Key, Prov);
			}
			public override object @new() { return new TElEdDSAKeyMaterial(); }
		}
	}
}
