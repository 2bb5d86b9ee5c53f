/*
 * Holds SRP key material as one TSRPContext of big integers plus a salt; the context is set up
 * when the object is built and destroyed in Destroy. Load methods fill selected values from byte
 * arrays. Of these, only the four-argument LoadPublic then runs server initialisation on the
 * context, while PrepareServerKeyParam runs the TLS server pre-key step on whatever has been
 * loaded. The read-only properties convert each context value back to bytes on every read, and
 * Assign and Clone copy an instance by reading those properties.
 */
using System;


using SBSRP;
using SBUtils;
using SBMath;
using SBTypes;
using SBCryptoProv;
using SBCustomCrypto;

namespace SBPublicKeyCrypto
{
	[SBTypes.PopulateAsyncMethods(true)]
	[System.Runtime.InteropServices.ComVisible(true)]
	public partial class TElSRPKeyMaterial : TElPublicKeyMaterial
	{
		/// <summary>
		/// Used by every getter, loader and Assign; initialised in each constructor and freed in
		/// Destroy.
		/// </summary>
		protected internal TSRPContext FSRPContext;
		protected internal byte[] GetSalt()
		{
			// Returns the context's own salt array, so changes made to the returned array reach
			// the context.
			return FSRPContext.Salt;
		}

		protected internal byte[] GetN()
		{
			// Each big-integer getter converts its value through LIntToBytes on every call.
			return SBSRP.__Global.LIntToBytes(FSRPContext.N);
		}

		protected internal byte[] GetG()
		{
			return SBSRP.__Global.LIntToBytes(FSRPContext.G);
		}

		protected internal byte[] GetX()
		{
			return SBSRP.__Global.LIntToBytes(FSRPContext.X);
		}

		protected internal byte[] GetA()
		{
			return SBSRP.__Global.LIntToBytes(FSRPContext.A);
		}

		protected internal byte[] GetK()
		{
			return SBSRP.__Global.LIntToBytes(FSRPContext.K);
		}

		protected internal byte[] GetA_small()
		{
			return SBSRP.__Global.LIntToBytes(FSRPContext.A_Small);
		}

		protected internal byte[] GetB()
		{
			return SBSRP.__Global.LIntToBytes(FSRPContext.B);
		}

		protected internal byte[] GetB_small()
		{
			return SBSRP.__Global.LIntToBytes(FSRPContext.B_Small);
		}

		protected internal byte[] GetV()
		{
			return SBSRP.__Global.LIntToBytes(FSRPContext.V);
		}

		protected internal byte[] GetU()
		{
			return SBSRP.__Global.LIntToBytes(FSRPContext.U);
		}

		protected internal byte[] GetS()
		{
			// S alone is converted with SrpLIntToBytesImplicit instead of LIntToBytes.
			return SBSRP.__Global.SrpLIntToBytesImplicit(FSRPContext.S);
		}

		/// <summary>
		/// Uses the default provider of the global default manager.
		/// </summary>
		public TElSRPKeyMaterial() : this((SBCryptoProv.TElCustomCryptoProvider)null)
		{
		}

		public TElSRPKeyMaterial(TElCustomCryptoProvider Prov) : base(Prov)
		{
			SBSRP.__Global.SrpInitContext(ref FSRPContext);
		}

		public TElSRPKeyMaterial(TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider Prov) : base(Manager, Prov)
		{
			SBSRP.__Global.SrpInitContext(ref FSRPContext);
		}

		public TElSRPKeyMaterial(TElCustomCryptoKey Key, TElCustomCryptoProvider Prov) : base()
		{
			SBSRP.__Global.SrpInitContext(ref FSRPContext);
		}

		public override void Destroy()
		{
			// The context is destroyed before the base class is torn down.
			SBSRP.__Global.SrpDestroyContext(ref FSRPContext);
			base.Destroy();
		}
		public override void Assign(TElKeyMaterial Source)
		{
			// Only SRP key material can be copied; other types, null included, throw.
			if (!(Source is TElSRPKeyMaterial))
			{
				throw new EElPublicKeyCryptoError("Invalid key material type");
			}
			TElSRPKeyMaterial aSource = Source as TElSRPKeyMaterial;
			// Each value passes through the source's byte-array property and is loaded into this
			// context's own big integers, and the salt is cloned. Initialized is set at the end
			// whether or not the source held loaded values.
			SBSRP.__Global.LInitBytes(FSRPContext.N, aSource.N);
			FSRPContext.Salt = SBUtils.__Global.CloneArray(aSource.Salt);
			SBSRP.__Global.LInitBytes(FSRPContext.G, aSource.G);
			SBSRP.__Global.LInitBytes(FSRPContext.X, aSource.X);
			SBSRP.__Global.LInitBytes(FSRPContext.A, aSource.A);
			SBSRP.__Global.LInitBytes(FSRPContext.K, aSource.K);
			SBSRP.__Global.LInitBytes(FSRPContext.A_Small, aSource.A_small);
			SBSRP.__Global.LInitBytes(FSRPContext.B, aSource.B);
			SBSRP.__Global.LInitBytes(FSRPContext.B_Small, aSource.B_small);
			SBSRP.__Global.LInitBytes(FSRPContext.V, aSource.V);
			SBSRP.__Global.LInitBytes(FSRPContext.U, aSource.U);
			SBSRP.__Global.LInitBytes(FSRPContext.S, aSource.S);
			FSRPContext.Initialized = true;
		}

		public bool LoadPublic(byte[] N, byte[] G, byte[] Salt, byte[] V)
		{
			// Loads the four server values and then hands them to SrpServerInit; the method
			// returns true in every case.
			SBSRP.__Global.LInitBytes(FSRPContext.N, N);
			FSRPContext.Salt = SBUtils.__Global.CloneArray(Salt);
			SBSRP.__Global.LInitBytes(FSRPContext.G, G);
			SBSRP.__Global.LInitBytes(FSRPContext.V, V);
			SBSRP.__Global.SrpServerInit(ref FSRPContext);
			return true;
		}

		public bool LoadPublic(byte[] Buffer)
		{
			bool result = false;
			return result;
		}

		public void LoadPublicValues(byte[] N, byte[] g, byte[] s, byte[] B)
		{
			// A null array is passed with length 0. N, G, salt and B are replaced, and V keeps its
			// previous value.
			SBUtils.__Global.PointerToLInt(ref FSRPContext.N, N, (N != null) ? ((System.Array) N).Length : 0);
			SBUtils.__Global.PointerToLInt(ref FSRPContext.G, g, (g != null) ? ((System.Array) g).Length : 0);
			FSRPContext.Salt = SBUtils.__Global.CloneArray(s);
			SBUtils.__Global.PointerToLInt(ref FSRPContext.B, B, (B != null) ? ((System.Array) B).Length : 0);
		}

		// Loads Server N, g, Salt and v

		public void LoadVerifier(byte[] N, byte[] g, byte[] s, byte[] V)
		{
			// Fills V instead of B, and unlike the four-argument LoadPublic it does not run
			// SrpServerInit.
			SBUtils.__Global.PointerToLInt(ref FSRPContext.N, N, (N != null) ? ((System.Array) N).Length : 0);
			SBUtils.__Global.PointerToLInt(ref FSRPContext.G, g, (g != null) ? ((System.Array) g).Length : 0);
			FSRPContext.Salt = SBUtils.__Global.CloneArray(s);
			SBUtils.__Global.PointerToLInt(ref FSRPContext.V, V, (V != null) ? ((System.Array) V).Length : 0);
		}

		public void LoadClientPublicValue(byte[] A)
		{
			// Only A is replaced; a null array gives length 0.
			SBUtils.__Global.PointerToLInt(ref FSRPContext.A, A, (A != null) ? ((System.Array) A).Length : 0);
		}

		// Prepares Server key param

		public void PrepareServerKeyParam()
		{
			// Works on whatever values are already in the context, so the load methods come first.
			SBSRP.__Global.SrpPrepareServerPreKeyTLS(ref FSRPContext);
		}

		public override TElKeyMaterial Clone()
		{
			// The copy gets the same provider and then takes every value through Assign.
			TElKeyMaterial result = new TElSRPKeyMaterial(FProvider);
			result.Assign(this);
			return result;
		}
		public byte[] Salt
		{
			get
			{
				return GetSalt();
			}
		}

		public byte[] N
		{
			get
			{
				return GetN();
			}
		}

		public byte[] G
		{
			get
			{
				return GetG();
			}
		}

		public byte[] X
		{
			get
			{
				return GetX();
			}
		}

		public byte[] A
		{
			get
			{
				return GetA();
			}
		}

		public byte[] K
		{
			get
			{
				return GetK();
			}
		}

		public byte[] A_small
		{
			get
			{
				return GetA_small();
			}
		}

		public byte[] B
		{
			get
			{
				return GetB();
			}
		}

		public byte[] B_small
		{
			get
			{
				return GetB_small();
			}
		}

		public byte[] V
		{
			get
			{
				return GetV();
			}
		}

		public byte[] U
		{
			get
			{
				return GetU();
			}
		}

		public byte[] S
		{
			get
			{
				return GetS();
			}
		}

		public override TElPublicKeyMaterial.MetaClass GetMetaClass()
		{
			return TElSRPKeyMaterial.MetaClass.fInstance;
		}

		public new class MetaClass : TElPublicKeyMaterial.MetaClass
		{
			internal new static readonly MetaClass fInstance;
			public MetaClass() : base()
			{
				
			}

			public static new MetaClass Instance
			{
				get
				{
					return fInstance;
				}
			}

			public override System.Type ActualType
			{
				get
				{
					return typeof(TElSRPKeyMaterial);
				}
			}

			static MetaClass()
			{
				fInstance = new MetaClass();
			}

			public override object @new(TElCustomCryptoProvider Prov)
			{
				return new TElSRPKeyMaterial(Prov);
			}

			public override object @new(TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider Prov)
			{
				return new TElSRPKeyMaterial(Manager, Prov);
			}

			public object @new(TElCustomCryptoKey Key, TElCustomCryptoProvider Prov)
			{
				return new TElSRPKeyMaterial(Key, Prov);
			}

			public override object @new()
			{
				return new TElSRPKeyMaterial();
			}
		}

	}
}
