using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

using SBSHA2;

using SBASN1;
using SBASN1Tree;

using SBUtils;

using SBConstants;

using SBRDN;



using SBStrUtils;
using SBPublicKeyCrypto;
using SBAlgorithmIdentifier;

using SBCryptoProv;

namespace SBPublicKeyCrypto
{
	/// <summary>
	/// EC key class.
	/// </summary>
	[SBTypes.PopulateAsyncMethods(true)]
	[System.Runtime.InteropServices.ComVisible(true)]
	public partial class TElECKeyMaterial : TElPublicKeyMaterial
	{
		
		protected internal  bool FSpecifiedCurve;
		
		protected internal  bool FImplicitCurve;

		/// <summary>
		/// Generates the key
		/// </summary>
		/// <param name="Bits">Not used</param>
		protected internal override void InternalGenerate(int Bits)
		{
			// The bit count is ignored; the curve already set on the key decides the key size.
			FCryptoKey.Generate(0, null, null, null);
		}

		/// <summary>
		/// Indicates whether the EC key is valid or not.
		/// </summary>
		protected override bool GetValid()
		{
			return FCryptoKey.IsValid;
		}

		/// <summary>
		/// Retrieves the length of the key in bits.
		/// </summary>
		/// <remarks>
		/// Readonly.
		/// </remarks>
		protected override int GetBits()
		{
			return FCryptoKey.Bits;
		}

		protected internal int GetFieldBits()
		{
			return SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(FCryptoKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_FIELD_BITS), 0);
		}

		protected internal int GetHashAlgorithm()
		{
			return SBConstants.__Global.GetAlgorithmByOID(FCryptoKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_HASH_ALGORITHM), false);
		}

		protected internal int GetRecommendedHashAlgorithm()
		{
			int result = 0;
			int bits = 0;
			TElECKeyMaterial self = this;

			// Uses the N property, which reads the order from the key each time.
			if ((self.N != null ? self.N.Length : 0) > 0)
				bits = SBUtils.__Global.BufferBitCount(self.N, 0, self.N != null ? self.N.Length : 0);
			else
			{
				result = SBConstants.__Global.SB_ALGORITHM_UNKNOWN;
				return result;
			}

			// The digest is picked from the bit length of the order N. For example, a 256-bit N
			// gives SHA-256 and a 521-bit N gives SHA-512. With an empty N nothing is known, so
			// the result is unknown.
			if (bits < 224)
				result = SBConstants.__Global.SB_ALGORITHM_DGST_SHA1;
			else if (bits < 256)
				result = SBConstants.__Global.SB_ALGORITHM_DGST_SHA224;
			else if (bits < 384)
				result = SBConstants.__Global.SB_ALGORITHM_DGST_SHA256;
			else if (bits < 512)
				result = SBConstants.__Global.SB_ALGORITHM_DGST_SHA384;
			else
				result = SBConstants.__Global.SB_ALGORITHM_DGST_SHA512;
				
			return result;
		}

		protected internal void SetHashAlgorithm(int Value)
		{
			// Every setter returns without effect while FBusy is set, so values assigned during a
			// busy operation are silently dropped.
			if (FBusy)
				return;

			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_HASH_ALGORITHM, SBConstants.__Global.GetOIDByHashAlgorithm(Value));
		}

		protected internal byte[] GetA()
		{
			return FCryptoKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_A);
		}

		protected internal void SetA(byte[] Value)
		{
			if (FBusy)
				return;

			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_A, Value);
		}

		protected internal byte[] GetB()
		{
			return FCryptoKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_B);
		}

		protected internal void SetB(byte[] Value)
		{
			if (FBusy)
				return;

			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_B, Value);
		}

		protected internal byte[] GetP()
		{
			return FCryptoKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_P);
		}

		protected internal void SetP(byte[] Value)
		{
			if (FBusy)
				return;

			// Setting P also switches the field type to 24577, the prime field, so a P set after a
			// binary field type overrides it.
			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_FIELD_TYPE_INT, SBCryptoProvUtils.__Global.GetBufferFromInteger(24577));
			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_P, Value);
		}

		protected internal byte[] GetN()
		{
			return FCryptoKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_N);
		}

		protected internal void SetN(byte[] Value)
		{
			if (FBusy)
				return;

			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_N, Value);
		}

		protected internal int GetH()
		{
			return SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(FCryptoKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_H), 0);
		}

		protected internal void SetH(int Value)
		{
			if (FBusy)
				return;

			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_H, SBCryptoProvUtils.__Global.GetBufferFromInteger(Value));
		}

		protected internal byte[] GetX()
		{
			return FCryptoKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_X);
		}

		protected internal void SetX(byte[] Value)
		{
			if (FBusy)
				return;

			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_X, Value);
		}

		protected internal byte[] GetY()
		{
			return FCryptoKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_Y);
		}

		protected internal void SetY(byte[] Value)
		{
			if (FBusy)
				return;

			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_Y, Value);
		}

		protected internal byte[] GetQX()
		{
			return FCryptoKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_QX);
		}

		protected internal void SetQX(byte[] Value)
		{
			if (FBusy)
				return;

			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_QX, Value);
		}

		protected internal byte[] GetQY()
		{
			return FCryptoKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_QY);
		}

		protected internal void SetQY(byte[] Value)
		{
			if (FBusy)
				return;

			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_QY, Value);
		}

		protected internal byte[] GetQ()
		{
			return FCryptoKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_Q);
		}

		protected internal void SetQ(byte[] Value)
		{
			if (FBusy)
				return;

			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_Q, Value);
		}

		protected internal byte[] GetD()
		{
			return FCryptoKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_D);
		}

		protected internal void SetD(byte[] Value)
		{
			if (FBusy)
				return;

			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_D, Value);
		}

		protected internal byte[] GetBase()
		{
			return FCryptoKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_BP);
		}

		protected internal void SetBase(byte[] Value)
		{
			if (FBusy)
				return;

			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_BP, Value);
		}

		protected internal int GetCurve()
		{
			return SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(FCryptoKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_CURVE_INT), 0);
		}

		protected internal void SetCurve(int Value)
		{
			if (FBusy)
				return;

			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_CURVE_INT, SBCryptoProvUtils.__Global.GetBufferFromInteger(Value));
		}

		protected internal byte[] GetCurveOID()
		{
			return FCryptoKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_CURVE);
		}

		protected internal void SetCurveOID(byte[] Value)
		{
			if (FBusy)
				return;

			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_CURVE, Value);
		}

		protected internal byte[] GetSeed()
		{
			return FCryptoKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_SEED);
		}

		protected internal void SetSeed(byte[] Value)
		{
			if (FBusy)
				return;

			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_SEED, Value);
		}

		protected internal int GetField()
		{
			return SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(FCryptoKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_FIELD_INT), 0);
		}

		protected internal int GetFieldType()
		{
			return SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(FCryptoKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_FIELD_TYPE_INT), 0);
		}

		protected internal void SetFieldType(int Value)
		{
			if (FBusy)
				return;

			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_FIELD_TYPE_INT, SBCryptoProvUtils.__Global.GetBufferFromInteger(Value));
		}

		protected internal int GetM()
		{
			return SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(FCryptoKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_M), 0);
		}

		protected internal void SetM(int Value)
		{
			if (FBusy)
				return;

			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_M, SBCryptoProvUtils.__Global.GetBufferFromInteger(Value));
		}

		protected internal int GetK1()
		{
			return SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(FCryptoKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_K1), 0);
		}

		protected internal void SetK1(int Value)
		{
			if (FBusy)
				return;

			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_K1, SBCryptoProvUtils.__Global.GetBufferFromInteger(Value));
		}

		protected internal int GetK2()
		{
			return SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(FCryptoKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_K2), 0);
		}

		protected internal void SetK2(int Value)
		{
			if (FBusy)
				return;

			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_K2, SBCryptoProvUtils.__Global.GetBufferFromInteger(Value));
		}

		protected internal int GetK3()
		{
			return SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(FCryptoKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_K3), 0);
		}

		protected internal void SetK3(int Value)
		{
			if (FBusy)
				return;

			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_K3, SBCryptoProvUtils.__Global.GetBufferFromInteger(Value));
		}

		protected internal int GetK4()
		{
			return SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(FCryptoKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_K4), 0);
		}

		protected internal void SetK4(int Value)
		{
			if (FBusy)
				return;

			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_K4, SBCryptoProvUtils.__Global.GetBufferFromInteger(Value));
		}

		protected internal bool GetCompressPoints()
		{
			return SBCryptoProvUtils.__Global.GetBoolFromBuffer(FCryptoKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_COMPRESS_POINTS), false);
		}

		protected internal void SetCompressPoints(bool Value)
		{
			if (FBusy)
				return;

			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_COMPRESS_POINTS, SBCryptoProvUtils.__Global.GetBufferFromBool(Value));
		}

		protected internal bool GetHybridPoints()
		{
			return SBCryptoProvUtils.__Global.GetBoolFromBuffer(FCryptoKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_HYBRID_POINTS), false);
		}

		protected internal void SetHybridPoints(bool Value)
		{
			if (FBusy)
				return;

			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_HYBRID_POINTS, SBCryptoProvUtils.__Global.GetBufferFromBool(Value));
		}
		
		/// <summary>
		/// Uses the default provider of the global default manager.
		/// </summary>
		public TElECKeyMaterial() : this((SBCryptoProv.TElCustomCryptoProvider)null)
		{
		}

		/// <summary>
		/// Creates an instance of TElECKeyMaterial with Prov as its Crypto Provider.
		/// </summary>
		/// <param name="Prov">The provider.</param>
		public TElECKeyMaterial(SBCryptoProv.TElCustomCryptoProvider Prov) : base(Prov)
		{
			// 29701 is the provider's key algorithm used for every EC key made here. Both curve
			// flags start false, meaning a named curve.
			FCryptoKey = FProvider.CreateKey(29701, 0, null);
			FSpecifiedCurve = false;
			FImplicitCurve = false;
		}

		/// <summary>
		/// Creates an instance of TElECKeyMaterial with Manager as its Crypto Provider Manager
		/// and Prov as its Crypto Provider.
		/// </summary>
		/// <param name="Manager">Crypto Provider Manager</param>
		/// <param name="Prov">The provider.</param>
		public TElECKeyMaterial(SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider Prov) : base(Manager, Prov)
		{
			FCryptoKey = FProvider.CreateKey(29701, 0, null);
			FSpecifiedCurve = false;
			FImplicitCurve = false;
		}

		/// <summary>
		/// Creates an instance of TElECKeyMaterial with Key as it's internal crypto key.
		/// </summary>
		/// <param name="Key">The crypto key to use.</param>
		/// <param name="Prov">The provider; the key's own provider is used if null.</param>
		public TElECKeyMaterial(SBCryptoProv.TElCustomCryptoKey Key, SBCryptoProv.TElCustomCryptoProvider Prov)
		{
			// With no provider given, the key's own provider is used. Key must then be non-null.
			if (Prov == null)
				Prov = Key.CryptoProvider;

			FCryptoKey = Key;
			FProvider = Prov;
			FSpecifiedCurve = false;
			FImplicitCurve = false;
		}

		public override void  Destroy()
		{
			base.Destroy();
		}

		/// <summary>
		/// Assigns the key material.
		/// </summary>
		/// <param name="Source">Reference to the EC key material.</param>
		public override void  Assign(SBCustomCrypto.TElKeyMaterial Source)
		{
			if (!(Source is TElECKeyMaterial))
				throw new EElPublicKeyCryptoError("Invalid key material type");

			// The old key is released before the source key is cloned. The clone comes from the
			// source key's own provider, and this object then takes over the source's provider and
			// manager.
			FProvider.ReleaseKey(ref FCryptoKey);
			FCryptoKey = ((TElECKeyMaterial)Source).FCryptoKey.CryptoProvider.CloneKey(((TElECKeyMaterial)Source).FCryptoKey);
			FSpecifiedCurve = ((TElECKeyMaterial)Source).SpecifiedCurve;
			FImplicitCurve = ((TElECKeyMaterial)Source).ImplicitCurve;
            // The provider is replaced after cloning, so the cloned key and FProvider belong to
            // the same provider.
            FProvider = ((TElECKeyMaterial)Source).FProvider;
            FProviderManager = ((TElECKeyMaterial)Source).FProviderManager;
		}
		
		/// <summary>
		/// Generates a key with a random number.
		/// </summary>
		public virtual void  Generate()
		{
			if (FBusy)
				return ;
			
			InternalGenerate(0);
		}
		
		/// <summary>
		/// Loads the algorithm parameters.
		/// </summary>
		/// <param name="AlgorithmIdentifier">Reference to the parameters.</param>
		public override void  LoadParameters(SBAlgorithmIdentifier.TElAlgorithmIdentifier AlgorithmIdentifier)
		{
			TElECKeyMaterial self = this;
			if (AlgorithmIdentifier is TElECDSAAlgorithmIdentifier)
				self.HashAlgorithm = ((TElECDSAAlgorithmIdentifier)AlgorithmIdentifier).HashAlgorithm;
			else if (AlgorithmIdentifier is TElECAlgorithmIdentifier)
			{
				TElECAlgorithmIdentifier ident = (TElECAlgorithmIdentifier)AlgorithmIdentifier;
				// Both flags are reset first so that a named curve, the final else, leaves neither
				// set.
				self.ImplicitCurve = false;
				self.SpecifiedCurve = false;
				
				self.HashAlgorithm = ident.HashAlgorithm;
				
				if (ident.ImplicitCurve)
				{
					self.ImplicitCurve = true;
				}
				else if (ident.SpecifiedCurve)
				{
					self.SpecifiedCurve = true;
					self.CompressPoints = ident.CompressPoints;
					self.HybridPoints = ident.HybridPoints;
					self.FieldType = ident.FieldType;
					// FieldType is set before P or M and K1 to K4. Any other field type is
					// rejected, but the properties assigned before the check stay changed.
					if (ident.FieldType == 24577)
					{
						self.P = ident.P;
					}
					else if (ident.FieldType == 24578)
					{
						self.M = ident.M;
						self.K1 = ident.K1;
						self.K2 = ident.K2;
						self.K3 = ident.K3;
						self.K4 = ident.K4;
					}
					else
						throw new EElPublicKeyCryptoError("Invalid key parameters");
					// The order, cofactor, coefficients, base point and seed are shared by both
					// field types and are set after the field-specific values.
					self.N = ident.N;
					self.H = ident.H;
					self.A = ident.A;
					self.B = ident.B;
					self.Base = ident.Base;
					self.Seed = ident.Seed;
				}
				else
					self.CurveOID = ident.Curve;
			}
			else if (AlgorithmIdentifier.Algorithm == 24)
			{
				self.CurveOID = ((TElGOST3410AlgorithmIdentifier)AlgorithmIdentifier).PublicKeyParamSet;
			}
			else
				throw new EElPublicKeyCryptoError("Invalid key parameters");
		}
		
		/// <summary>
		/// Saves the the algorithm parameters.
		/// </summary>
		/// <param name="AlgorithmIdentifier">Reference to the parameters.</param>
		public override void  SaveParameters(SBAlgorithmIdentifier.TElAlgorithmIdentifier AlgorithmIdentifier)
		{
			TElECKeyMaterial self = this;
			if (AlgorithmIdentifier is TElECDSAAlgorithmIdentifier)
			{
				// Only when Algorithm is 16 is the hash for an ECDSA identifier chosen from the
				// key size, ignoring the stored HashAlgorithm. Other ECDSA identifiers are left
				// untouched.
				if (AlgorithmIdentifier.Algorithm == 16)
					((TElECDSAAlgorithmIdentifier)AlgorithmIdentifier).HashAlgorithm = self.RecommendedHashAlgorithm;
			}
			else if (AlgorithmIdentifier is TElECAlgorithmIdentifier)
			{
				TElECAlgorithmIdentifier ident = (TElECAlgorithmIdentifier)AlgorithmIdentifier;
				ident.CompressPoints = self.CompressPoints;
				ident.HybridPoints = self.HybridPoints;
				ident.FieldType = self.FieldType;
				// Saving fails for a field type other than 24577 or 24578, for example on a key
				// that has only a curve OID. Properties already copied into ident stay changed.
				if (self.FieldType == 24577)
				{
					ident.P = self.P;
				}
				else if (self.FieldType == 24578)
				{
					ident.M = self.M;
					ident.K1 = self.K1;
					ident.K2 = self.K2;
					ident.K3 = self.K3;
					ident.K4 = self.K4;
				}
				else
					throw new EElPublicKeyCryptoError("Invalid key parameters");
				ident.Curve = self.CurveOID;
				ident.Base = self.Base;
				ident.X = self.X;
				ident.Y = self.Y;
				ident.A = self.A;
				ident.B = self.B;
				ident.N = self.N;
				ident.H = self.H;
				ident.Seed = self.Seed;
				// Implicit wins if both flags are somehow set, so the identifier never carries
				// both.
				if (self.ImplicitCurve)
				{
					ident.ImplicitCurve = true;
					ident.SpecifiedCurve = false;
				}
				else if (self.SpecifiedCurve)
				{
					ident.SpecifiedCurve = true;
					ident.ImplicitCurve = false;
				}
				else
				{
					ident.ImplicitCurve = false;
					ident.SpecifiedCurve = false;
				}
				ident.HashAlgorithm = self.HashAlgorithm;
			}
			else
				throw new EElPublicKeyCryptoError("Invalid key parameters");
		}

		/// <summary>
		/// Imports secret key representation from buffer using custom format 
		/// defined by the descendant class (if supported).
		/// </summary>
		/// <param name="Buffer">The buffer containing the key data.</param>
		/// <param name="Index">First byte</param>
		/// <param name="Size">The key size</param>
		public override void  LoadSecret(byte[] Buffer, int Index, int Size)
		{
			FCryptoKey.ImportSecret(Buffer, Index, Size, null);
		}
		
		/// <summary>
		/// Imports public key representation from buffer using custom format 
		/// defined by the descendant class (if supported).
		/// </summary>
		/// <param name="Buffer">The buffer containing the key data.</param>
		/// <param name="Index">First byte</param>
		/// <param name="Size">The key size</param>
		public override void  LoadPublic(byte[] Buffer, int Index, int Size)
		{
			FCryptoKey.ImportPublic(Buffer, Index, Size, null);
		}
		
		public void  ImportPublicKey(byte[] QX, int QXIndex, int QXSize, byte[] QY, int QYIndex, int QYSize)
		{
			byte[] LQX = null, LQY = null;
			
			// The coordinates are copied into exact-sized arrays so the key never holds a
			// reference into the caller's larger buffers. FBusy is not checked here, unlike the QX
			// and QY setters.
			SBUtils.__Global.SetLength(ref LQX, QXSize);
			SBUtils.__Global.SetLength(ref LQY, QYSize);
			
			SBUtils.__Global.SBMove(QX, QXIndex, LQX, 0, QXSize);
			SBUtils.__Global.SBMove(QY, QYIndex, LQY, 0, QYSize);
			
			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_QX, LQX);
			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_QY, LQY);
			
			SBUtils.__Global.ReleaseArrays(ref LQX, ref LQY);
		}
		
		public void  ExportPublicKey(ref byte[] QX, int QXIndex, ref int QXSize, ref byte[] QY, int QYIndex, ref int QYSize)
		{
			byte[] LQX = FCryptoKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_QX);
			byte[] LQY = FCryptoKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_QY);
			
			// If either caller buffer is too small, nothing is copied. Both sizes are set to the
			// lengths needed, so the caller can size the buffers and call again.
			if ((LQX != null ? LQX.Length : 0) > QXSize || (LQY != null ? LQY.Length : 0) > QYSize)
			{
				QXSize = LQX != null ? LQX.Length : 0;
				QYSize = LQY != null ? LQY.Length : 0;
				return ;
			}
			
			QXSize = LQX != null ? LQX.Length : 0;
			QYSize = LQY != null ? LQY.Length : 0;
			
			// The copies start at QXIndex and QYIndex, so the buffers must hold index plus size
			// bytes.
			SBUtils.__Global.SBMove(LQX, 0, QX, QXIndex, QXSize);
			SBUtils.__Global.SBMove(LQY, 0, QY, QYIndex, QYSize);
			
			SBUtils.__Global.ReleaseArrays(ref LQX, ref LQY);
		}

		/// <summary>
		/// Exports public key representation into buffer using custom format 
		/// defined by the descendant class (if supported).
		/// </summary>
		/// <param name="Buffer">The buffer to receive a public key portion of the key pair.</param>
		/// <param name="Index">First byte</param>
		/// <param name="Size">The buffer size.</param>
		public override void  SavePublic(ref byte[] Buffer, int Index, ref int Size)
		{
			FCryptoKey.ExportPublic(ref Buffer, Index, ref Size, null);
		}
		
		/// <summary>
		/// Exports secret key representation into buffer using custom format 
		/// defined by the descendant class (if supported).
		/// </summary>
		/// <param name="Buffer">The buffer to receive a secret key portion of the key pair.</param>
		/// <param name="Index">First byte</param>
		/// <param name="Size">The buffer size.</param>
		public override void  SaveSecret(ref byte[] Buffer, int Index, ref int Size)
		{
			FCryptoKey.ExportSecret(ref Buffer, Index, ref Size, null);
		}
		
		/// <summary>
		/// Retrieves a copy of the key material.
		/// </summary>

		public override SBCustomCrypto.TElKeyMaterial Clone()
		{
			// The clone starts on this key's provider, but Assign then copies the provider and
			// manager from this object as well.
			SBCustomCrypto.TElKeyMaterial result = new TElECKeyMaterial(FProvider);
			result.Assign(this);
			return result;
		}
		
		/// <summary>
		/// Indicates whether the key material is equal to the key material object referred by the parameter.
		/// </summary>
		/// <param name="Source">Reference to the key material object to compare with.</param>
		/// <param name="PublicOnly">Indicates whether to compare only public keys.</param>
		public override bool  Equals(SBCustomCrypto.TElKeyMaterial Source, bool PublicOnly)
		{
			TElECKeyMaterial self = this;

			byte[] PA = null;
			byte[] PB = null;
			
			bool result = false;
			
			SBUtils.__Global.SetLength(ref PA, 0);
			SBUtils.__Global.SetLength(ref PB, 0);
			
			if (!(Source is TElECKeyMaterial))
				return result;
			
			// A public-only key never equals a key that holds the public part, even on the same
			// curve.
			if (self.CryptoKey.IsPublic != Source.CryptoKey.IsPublic)
				return result;

			// Two secret keys are compared through the provider, curve and points included, unless
			// PublicOnly asks for the public parts alone.
			if (self.CryptoKey.IsSecret && Source.CryptoKey.IsSecret && !PublicOnly)
			{
				result = self.CryptoKey.Equals(Source.CryptoKey, false, null);
				return result;
			}

			// When a named curve is present, the two OIDs decide the curve match and the explicit
			// parameters are never looked at. A key with an OID and a key with the same curve
			// given explicitly compare unequal.
			if (((self.CurveOID != null ? self.CurveOID.Length : 0) > 0))
			{
				result = SBUtils.__Global.CompareContent(self.CurveOID, ((TElECKeyMaterial)Source).CurveOID);
			}
			else
			{
				result = self.FieldType == ((TElECKeyMaterial)Source).FieldType;
				
				if (self.FieldType == 24577)
				{
					PA = ((TElECKeyMaterial)Source).P;
					PB = self.P;
					result = result && ((PA != null ? PA.Length : 0) == (PB != null ? PB.Length : 0)) && SBUtils.__Global.CompareMem(PB, 0, PA, 0, PB != null ? PB.Length : 0);
				}
				else
				{
					result = result && (self.M == ((TElECKeyMaterial)Source).M);
					result = result && (self.K1 == ((TElECKeyMaterial)Source).K1);
					// A K2 of zero on this key means a trinomial basis, so K2, K3 and K4 are
					// compared only for pentanomials. If this key reads zero, the source's K2 is
					// not checked.
					if (self.K2 > 0)
					{
						result = result && (self.K2 == ((TElECKeyMaterial)Source).K2);
						result = result && (self.K3 == ((TElECKeyMaterial)Source).K3);
						result = result && (self.K4 == ((TElECKeyMaterial)Source).K4);
					}
				}
	
				PA = ((TElECKeyMaterial)Source).A;
				PB = self.A;
				result = result && ((PA != null ? PA.Length : 0) == (PB != null ? PB.Length : 0)) && SBUtils.__Global.CompareMem(PB, 0, PA, 0, PB != null ? PB.Length : 0);
	
				PA = ((TElECKeyMaterial)Source).B;
				PB = self.B;
				result = result && ((PA != null ? PA.Length : 0) == (PB != null ? PB.Length : 0)) && SBUtils.__Global.CompareMem(PB, 0, PA, 0, PB != null ? PB.Length : 0);
	
				PA = ((TElECKeyMaterial)Source).N;
				PB = self.N;
				result = result && ((PA != null ? PA.Length : 0) == (PB != null ? PB.Length : 0)) && SBUtils.__Global.CompareMem(PB, 0, PA, 0, PB != null ? PB.Length : 0);

				PA = ((TElECKeyMaterial)Source).X;
				PB = self.X;
				result = result && ((PA != null ? PA.Length : 0) == (PB != null ? PB.Length : 0)) && SBUtils.__Global.CompareMem(PB, 0, PA, 0, PB != null ? PB.Length : 0);
	
				PA = ((TElECKeyMaterial)Source).Y;
				PB = self.Y;
				result = result && ((PA != null ? PA.Length : 0) == (PB != null ? PB.Length : 0)) && SBUtils.__Global.CompareMem(PB, 0, PA, 0, PB != null ? PB.Length : 0);

				result = result && (self.H == ((TElECKeyMaterial)Source).H);
			}
			// The public point is compared in every branch, so two keys on the same curve with
			// different Q are never equal.
			PA = ((TElECKeyMaterial)Source).QX;
			PB = self.QX;
			result = result && ((PA != null ? PA.Length : 0) == (PB != null ? PB.Length : 0)) && SBUtils.__Global.CompareMem(PB, 0, PA, 0, PB != null ? PB.Length : 0);

			PA = ((TElECKeyMaterial)Source).QY;
			PB = self.QY;
			result = result && ((PA != null ? PA.Length : 0) == (PB != null ? PB.Length : 0)) && SBUtils.__Global.CompareMem(PB, 0, PA, 0, PB != null ? PB.Length : 0);

			SBUtils.__Global.ReleaseArrays(ref PA, ref PB);

			return result;
		}
		
		/// <summary>
		/// Checks if this public key matches the private key passed as a parameter.
		/// </summary>
		/// <param name="Source">The private key to check against.</param>
		public override bool  Matches(SBCustomCrypto.TElKeyMaterial Source)
		{
			TElECKeyMaterial self = this;
			if (Source is TElECKeyMaterial)
				return self.CryptoKey.Matches(Source.CryptoKey, null);
			else
				return false;
		}
		
		/// <summary>
		/// Zeroizes secret key data
		/// </summary>
		public override void  ClearSecret()
		{
			FCryptoKey.ClearSecret();
		}
		
		/// <summary>
		/// Zeroizes public key data
		/// </summary>
		public override void  ClearPublic()
		{
			FCryptoKey.ClearPublic();
		}
		
		public bool  EncodePrivateKey(byte[] D, int DIndex, int DSize, byte[] Qx, int QxIndex, int QxSize, byte[] Qy, int QyIndex, int QySize, int Curve, ref byte[] OutBuffer, int OutIndex, ref int OutSize)
		{
			bool result = false;
			byte[] LDSA = null, LD = null, LQx = null, LQy = null;
			
			LD = SBStrUtils.__Global.Copy(D, DIndex, DSize);
			LQx = SBStrUtils.__Global.Copy(Qx, QxIndex, QxSize);
			LQy = SBStrUtils.__Global.Copy(Qy, QyIndex, QySize);
			
			// OutSize is both the buffer size offered to the encoder and, on success, the number
			// of bytes written. It is copied from LDSA to OutBuffer at OutIndex only on success.
			SBUtils.__Global.SetLength(ref LDSA, OutSize);
			if (SBECDSA.__Global.EncodePrivateKey(LD, LQx, LQy, Curve, ref LDSA, ref OutSize))
			{
				SBUtils.__Global.SBMove(LDSA, 0, OutBuffer, OutIndex, OutSize);
				result = true;
			}
			else
				result = false;
			// The copied private scalar and coordinates are released with the flag set to true,
			// after the result is known, on both success and failure.
			SBUtils.__Global.ReleaseArray(ref LD, true); SBUtils.__Global.ReleaseArray(ref LQx, true); SBUtils.__Global.ReleaseArray(ref LQy, true);
			
			return result;
		}
		
		public bool  DecodePrivateKey(byte[] Blob, int BlobIndex, int BlobSize, ref byte[] D, int DIndex, ref int DSize, ref byte[] Qx, int QxIndex, ref int QxSize, ref byte[] Qy, int QyIndex, ref int QySize, ref int Curve)
		{
			bool result = false;
			byte[] LDSA = null, LQx = null, LQy = null, LBlob = null;
			
			LBlob = SBStrUtils.__Global.Copy(Blob, BlobIndex, BlobSize);
			
			// The scratch arrays take the caller's sizes, so DSize, QxSize and QySize must be the
			// capacities of D, Qx and Qy on entry. On success they are replaced with the decoded
			// lengths.
			SBUtils.__Global.SetLength(ref LDSA, DSize);
			SBUtils.__Global.SetLength(ref LQx, QxSize);
			SBUtils.__Global.SetLength(ref LQy, QySize);
			if (SBECDSA.__Global.DecodePrivateKey(LBlob, ref LDSA, ref DSize, ref LQx, ref QxSize, ref LQy, ref QySize, ref Curve))
			{
				SBUtils.__Global.SBMove(LDSA, 0, D, DIndex, DSize);
				SBUtils.__Global.SBMove(LQx, 0, Qx, QxIndex, QxSize);
				SBUtils.__Global.SBMove(LQy, 0, Qy, QyIndex, QySize);
				result = true;
			}
			else
				result = false;
			
			SBUtils.__Global.ReleaseArray(ref LDSA, true); SBUtils.__Global.ReleaseArray(ref LQy, true); SBUtils.__Global.ReleaseArray(ref LQx, true);
			
			return result;
		}

		/// <summary>
		/// Indicates whether to compress points generated by the key.
		/// </summary>
		public bool CompressPoints
		{
			get
			{
				TElECKeyMaterial self = this;
				return self.GetCompressPoints();
			}

			set
			{
				TElECKeyMaterial self = this;
				self.SetCompressPoints(value);
			}
		}

		/// <summary>
		/// Specifies the presence of hybrid points.
		/// </summary>
		public bool HybridPoints
		{
			get
			{
				TElECKeyMaterial self = this;
				return self.GetHybridPoints();
			}

			set
			{
				TElECKeyMaterial self = this;
				self.SetHybridPoints(value);
			}
		}

		/// <summary>
		/// Type of the field.
		/// </summary>
		/// <remarks>
		/// 24577 - prime field (P is used), 24578 - binary field (M, K1, K2, K3, K4 are 
		/// used).
		/// </remarks>
		public int FieldType
		{
			get
			{
				TElECKeyMaterial self = this;
				return self.GetFieldType();
			}

			set
			{
				TElECKeyMaterial self = this;
				self.SetFieldType(value);
			}
		}

		/// <summary>
		/// Field parameter.
		/// </summary>
		public int Field
		{
			get
			{
				TElECKeyMaterial self = this;
				return self.GetField();
			}
		}

		/// <summary>
		/// Readonly.
		/// </summary>
		/// <remarks>
		/// Number of the bits in the field.
		/// </remarks>
		public int FieldBits
		{
			get
			{
				TElECKeyMaterial self = this;
				return self.GetFieldBits();
			}
		}

		/// <summary>
		/// M component of binary field.
		/// </summary>
		/// <remarks>
		/// Lentgh of binary polynomial, e.g. the m in the x^m + x^k1 + [ ^k2 + x^k3 + x^k4 ].
		/// </remarks>
		public int M
		{
			get
			{
				TElECKeyMaterial self = this;
				return self.GetM();
			}

			set
			{
				TElECKeyMaterial self = this;
				self.SetM(value);
			}
		}

		/// <summary>
		/// K1 component of binary field.
		/// </summary>
		/// <remarks>
		/// First component of the polynomial, e.g. the k1 in the x^m + x^k1 + [ ^k2 + x^k3 + x^k4 ].
		/// </remarks>
		public int K1
		{
			get
			{
				TElECKeyMaterial self = this;
				return self.GetK1();
			}

			set
			{
				TElECKeyMaterial self = this;
				self.SetK1(value);
			}
		}

		/// <summary>
		/// K2 component of binary field.
		/// </summary>
		/// <remarks>
		/// Second component of the polynomial, e.g. the k2 in the x^m + x^k1 + [ ^k2 ] + x^k3 + x^k4 ].
		/// </remarks>
		public int K2
		{
			get
			{
				TElECKeyMaterial self = this;
				return self.GetK2();
			}

			set
			{
				TElECKeyMaterial self = this;
				self.SetK2(value);
			}
		}

		/// <summary>
		/// K3 component of binary field.
		/// </summary>
		/// <remarks>
		/// Third component of the polynomial, e.g. the k3 in the x^m + x^k1 + [ ^k2 ] + x^k3 ]+ x^k4 ].
		/// </remarks>
		public int K3
		{
			get
			{
				TElECKeyMaterial self = this;
				return self.GetK3();
			}

			set
			{
				TElECKeyMaterial self = this;
				self.SetK3(value);
			}
		}

		/// <summary>
		/// K4 component of binary field.
		/// </summary>
		/// <remarks>
		/// Fourth component of the polynomial, e.g. the k4 in the x^m + x^k1 + [ ^k2 + x^k3 ] + x^k4 ].
		/// </remarks>
		public int K4
		{
			get
			{
				TElECKeyMaterial self = this;
				return self.GetK4();
			}

			set
			{
				TElECKeyMaterial self = this;
				self.SetK4(value);
			}
		}
		
		/// <summary>
		/// The hash algorithm associated with the key.
		/// </summary>
		public int HashAlgorithm
		{
			get
			{
				TElECKeyMaterial self = this;
				return self.GetHashAlgorithm();
			}

			set
			{
				TElECKeyMaterial self = this;
				self.SetHashAlgorithm(value);
			}
		}

		/// <summary>
		/// Indicates the recommended hash algorithms for the key being loaded.
		/// </summary>
		/// <remarks>Readonly.</remarks>
		public int RecommendedHashAlgorithm
		{
			get
			{
				TElECKeyMaterial self = this;
				return self.GetRecommendedHashAlgorithm();
			}
		}

		/// <summary>
		/// Secret key value.
		/// </summary>
		public byte[] D
		{
			get
			{
				TElECKeyMaterial self = this;
				return self.GetD();
			}
			set
			{
				TElECKeyMaterial self = this;
				self.SetD(value);
			}
		}

		/// <summary>
		/// The order of the base point.
		/// </summary>
		/// <remarks>
		/// The first point Q such as nQ = O, where O is the point in infinity, is said
		/// to be the base point of the elliptic curve.
		/// </remarks>
		public byte[] N
		{
			get
			{
				TElECKeyMaterial self = this;
				return self.GetN();
			}
			set
			{
				TElECKeyMaterial self = this;
				self.SetN(value);
			}
		}
		
		/// <summary>
		/// Cofactor.
		/// </summary>
		/// <remarks>
		/// nH = fieldsize, where H is the cofactor. It's ussually small, like 1 - 3.
		/// </remarks>
		public int H
		{
			get
			{
				TElECKeyMaterial self = this;
				return self.GetH();
			}
			set
			{
				TElECKeyMaterial self = this;
				self.SetH(value);
			}
		}
		
		/// <summary>
		/// The A component.
		/// </summary>
		/// <remarks>
		/// Curve is y^2 = x^3 + Ax + B. 
		/// </remarks>
		public byte[] A
		{
			get
			{
				TElECKeyMaterial self = this;
				return self.GetA();
			}
			set
			{
				TElECKeyMaterial self = this;
				self.SetA(value);
			}
		}
		
		/// <summary>
		/// The B component.
		/// </summary>
		/// <remarks>
		/// Curve is y^2 = x^3 + Ax + B. 
		/// </remarks>
		public byte[] B
		{
			get
			{
				TElECKeyMaterial self = this;
				return self.GetB();
			}
			set
			{
				TElECKeyMaterial self = this;
				self.SetB(value);
			}
		}
		
		/// <summary>
		/// The X component.
		/// </summary>
		public byte[] X
		{
			get
			{
				TElECKeyMaterial self = this;
				return self.GetX();
			}
			set
			{
				TElECKeyMaterial self = this;
				self.SetX(value);
			}
		}
		
		/// <summary>
		/// The Y component.
		/// </summary>
		public byte[] Y
		{
			get
			{
				TElECKeyMaterial self = this;
				return self.GetY();
			}
			set
			{
				TElECKeyMaterial self = this;
				self.SetY(value);
			}
		}
		
		/// <summary>
		/// The encoded public point, kept as its own key property next to QX and QY.
		/// </summary>
		public byte[] Q
		{
			get
			{
				TElECKeyMaterial self = this;
				return self.GetQ();
			}
			set
			{
				TElECKeyMaterial self = this;
				self.SetQ(value);
			}
		}

		/// <summary>
		/// Q point component.
		/// </summary>
		public byte[] QX
		{
			get
			{
				TElECKeyMaterial self = this;
				return self.GetQX();
			}
			set
			{
				TElECKeyMaterial self = this;
				self.SetQX(value);
			}
		}

		/// <summary>
		/// Q point component.
		/// </summary>
		public byte[] QY
		{
			get
			{
				TElECKeyMaterial self = this;
				return self.GetQY();
			}
			set
			{
				TElECKeyMaterial self = this;
				self.SetQY(value);
			}
		}

		/// <summary>
		/// The encoded base point, kept apart from the X and Y coordinates.
		/// </summary>
		public byte[] Base
		{
			get
			{
				TElECKeyMaterial self = this;
				return self.GetBase();
			}
			set
			{
				TElECKeyMaterial self = this;
				self.SetBase(value);
			}
		}

		/// <summary>
		/// Prime component.
		/// </summary>
		public byte[] P
		{
			get
			{
				TElECKeyMaterial self = this;
				return self.GetP();
			}
			set
			{
				TElECKeyMaterial self = this;
				self.SetP(value);
			}
		}

		/// <summary>
		/// Curve type.
		/// </summary>
		public int Curve
		{
			get
			{
				TElECKeyMaterial self = this;
				return self.GetCurve();
			}
			set
			{
				TElECKeyMaterial self = this;
				self.SetCurve(value);
			}
		}

		/// <summary>
		/// The named-curve OID, stored apart from the integer Curve property.
		/// </summary>
		public byte[] CurveOID
		{
			get
			{
				TElECKeyMaterial self = this;
				return self.GetCurveOID();
			}
			set
			{
				TElECKeyMaterial self = this;
				self.SetCurveOID(value);
			}
		}

		/// <summary>
		/// Specifies whether the curve is an explicitly set one.
		/// </summary>
		public bool SpecifiedCurve
		{
			// SpecifiedCurve and ImplicitCurve live only in this object, not in the key, so they
			// are copied by hand in Assign.
			get
			{
				return FSpecifiedCurve;
			}
			set
			{
				FSpecifiedCurve = value;
			}
		}
		
		/// <summary>
		/// Specifies whether the curve is implicitly set and is taken from the system.
		/// </summary>
		public bool ImplicitCurve
		{
			get
			{
				return FImplicitCurve;
			}
			set
			{
				FImplicitCurve = value;
			}
		}

		/// <summary>
		/// The seed value for the base point.
		/// </summary>
		public byte[] Seed
		{
			get
			{
				TElECKeyMaterial self = this;
				return self.GetSeed();
			}

			set
			{
				TElECKeyMaterial self = this;
				self.SetSeed(value);
			}
		}

		public override TElPublicKeyMaterial.MetaClass GetMetaClass()
		{
			return TElECKeyMaterial.MetaClass.Instance;
		}

		public new class MetaClass : TElPublicKeyMaterial.MetaClass 
		{
			internal static readonly TElECKeyMaterial.MetaClass fInstance;

			public MetaClass()
			{
			}

			public new static TElECKeyMaterial.MetaClass Instance
			{
				get
				{
					return TElECKeyMaterial.MetaClass.fInstance;
				}
			}

			public override Type ActualType
			{
				get
				{
					return typeof(TElECKeyMaterial);
				}
			}

			/// <summary>
			/// The single MetaClass instance is made once, on first use.
			/// </summary>
			static MetaClass()
			{
				TElECKeyMaterial.MetaClass.fInstance = new TElECKeyMaterial.MetaClass();
			}

			public override object @new(SBCryptoProv.TElCustomCryptoProvider Prov)
			{
				return new TElECKeyMaterial(Prov);
			}

			public override object @new(SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider Prov)
			{
				return new TElECKeyMaterial(Manager, Prov);
			}

			public object @new(SBCryptoProv.TElCustomCryptoKey Key, SBCryptoProv.TElCustomCryptoProvider Prov)
			{
				return new TElECKeyMaterial(Key, Prov);
			}

			public override object @new()
			{
				return new TElECKeyMaterial();
			}
		}
	}
}
