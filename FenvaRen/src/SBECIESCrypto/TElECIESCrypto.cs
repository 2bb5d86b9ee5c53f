using System;
using System.Linq;
using System.Collections.Generic;
using System.IO;
using System.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

using SBConstants;
using SBTypes;
using SBUtils;
using SBMath;
using SBHashFunction;
using SBPublicKeyCrypto;
using SBCustomCrypto;
using SBCryptoProv;
using SBSymmetricCrypto;
using SBECCommon;
using SBECMath;

namespace SBECIESCrypto
{
	[PopulateAsyncMethods(true)]
	[System.Runtime.InteropServices.ComVisible(true)]
	public partial class TElECIESCrypto : TElCustomCrypto
	{
		
		internal TElECKeyMaterial FKeyMaterial;

		internal TSBProgressEvent FOnProgress;

		internal TElCustomCryptoProvider FCryptoProvider;

		internal TElCustomCryptoProviderManager FCryptoProviderManager;

		internal TSBSymmetricCipherPadding FPadding;

		internal int /*TSBEncryptionAlgorithm*/ FEncAlgorithm;

		internal int /*TSBHashAlgorithm*/ FHashAlgorithm;

		internal int /*TSBMacAlgorithm*/ FMACAlgorithm;

		internal TSBECIESKAType FKAType;

		internal TSBECIESKDFType FKDFType;

		internal TSBECIESKDFInterpretation FKDFInterpretation;

		internal int FMACKeySize;

		internal int FTagSize;

		internal byte[] /*P_byte_array*/ FKDFOptionalInfo;

		internal byte[] /*P_byte_array*/ FMACOptionalInfo;

		internal bool FUseCofactor;

		internal bool FBCCompatible;

		internal byte[] /*P_byte_array*/ FPubKey;

		internal int FPubKeySize;

		internal byte[] /*P_byte_array*/ FMAC;

		internal byte[] /*P_byte_array*/ FMacKey;

		internal TElSymmetricCrypto FSymmetricCrypto;

		internal TElHashFunction FHashFunction;

		internal byte[] /*P_byte_array*/ FIV;

		internal void SetKDFOptionalInfo(byte[] Value)
		{
			FKDFOptionalInfo = SBUtils.__Global.CloneArray(Value);
		}

		internal void SetMACOptionalInfo(byte[] Value)
		{
			FMACOptionalInfo = SBUtils.__Global.CloneArray(Value);
		}

		internal void SetIV(byte[] Value)
		{
			FIV = SBUtils.__Global.CloneArray(Value);
		}

		/* protected */
		protected bool DoProgress(Int64 Total, Int64 Current)
		{
			Boolean Cancel = false;
			if (FOnProgress != null)
				FOnProgress(this, Total, Current, ref Cancel);
			return !Cancel;
		}

		/* protected */
		protected void SetKeyMaterial(TElECKeyMaterial Material)
		{
			FKeyMaterial = Material;
		}

		/* protected */
		protected byte[] /*P_byte_array*/ KeyAgreement(byte[] /*P_byte_array*/ D, byte[] /*P_byte_array*/ QX, byte[] /*P_byte_array*/ QY)
		{
			byte[] /*P_byte_array*/ Result = SBUtils.__Global.EmptyArray();
			byte[] /*P_byte_array*/ Z = null;
			byte[] /*P_byte_array*/ Z2 = null;
			
			TLInt LD, LQX, LQY, LParam1, LParam2, 
				L, P, X, Y;
			
			TElECKeyMaterial KeyMaterial;
			Int32 Len, Len2;
			
			SBMath.__Global.LCreate(out LD);
			SBMath.__Global.LCreate(out LQX);
			SBMath.__Global.LCreate(out LQY);
			
			SBMath.__Global.LCreate(out LParam1);
			SBMath.__Global.LCreate(out LParam2);
			
			SBMath.__Global.LCreate(out L);
			SBMath.__Global.LCreate(out P);
			SBMath.__Global.LCreate(out X);
			SBMath.__Global.LCreate(out Y);
			
			KeyMaterial = new TElECKeyMaterial();
			
			try
			{
				if (FKeyMaterial.Curve == 25088)
					KeyMaterial.Assign(FKeyMaterial);
				else
					KeyMaterial.Curve = FKeyMaterial.Curve;

				if (KeyMaterial.FieldType == 24577)
					Len = (SBUtils.__Global.BufferBitCount(KeyMaterial.P, 0, KeyMaterial.P != null ? KeyMaterial.P.Length : 0) + 7) >> 3;
				else
					Len = (SBUtils.__Global.BufferBitCount(KeyMaterial.P, 0, KeyMaterial.P != null ? KeyMaterial.P.Length : 0) + 7 - 1) >> 3;
				Len2 = Len;
				SBUtils.__Global.PointerToLInt(ref L, KeyMaterial.P, KeyMaterial.P != null ? KeyMaterial.P.Length : 0);
				SBECCommon.__Global.BufferToFieldElement(D, ref LD, L);
				SBECCommon.__Global.BufferToFieldElement(QX, ref LQX, L);
				SBECCommon.__Global.BufferToFieldElement(QY, ref LQY, L);
				
				SBECCommon.__Global.BufferToFieldElement(KeyMaterial.A, ref LParam1, L);
				SBECCommon.__Global.BufferToFieldElement(KeyMaterial.B, ref LParam2, L);

				if (UseCofactor && KeyMaterial.H > 1)
				{
					SBMath.__Global.LCopy(ref P, LD);
					Int32 LCntr = KeyMaterial.H;
					Int32 stop164 = LCntr;
					for (Int32 i = 2; i <= stop164; i++)
						SBMath.__Global.LAdd(LD, P, ref LD);
				}
				if (KeyMaterial.FieldType == 24577)
				{
					if (!SBECMath.__Global.ECPFpPointOnCurve(LQX, LQY, LParam1, LParam2, L, KeyMaterial.Field))
						throw new EElECIESCryptoError(88098, "Invalid public key");
					SBECMath.__Global.ECPFpExpJA(LQX, LQY, L, LParam1, LD, ref X, 
						ref Y, KeyMaterial.Field);
				}
				else
					if (KeyMaterial.FieldType == 24578)
				{
					if (!SBECMath.__Global.ECPF2mPPointOnCurve(LQX, LQY, LParam1, LParam2, L, KeyMaterial.Field))
						throw new EElECIESCryptoError(88098, "Invalid public key");
					SBECMath.__Global.ECPF2mPExpLDA(LQX, LQY, LParam1, LParam2, L, LD, ref X, ref Y, 
						KeyMaterial.Field);
				}
				
				SBUtils.__Global.SetLength(ref Z, Len);
				SBUtils.__Global.LIntToPointerTrunc(X, ref Z, ref Len);
				SBUtils.__Global.SetLength(ref Z2, Len2);
				SBUtils.__Global.LIntToPointerTrunc(Y, ref Z2, ref Len2);
				
				switch (FKAType)
				{
					case TSBECIESKAType.katPoint : 
						Result = SBUtils.__Global.SBConcatArrays(Z, Z2);
						break;
					case TSBECIESKAType.katCoordinate : 
						Result = SBUtils.__Global.CloneArray(Z);
						break;
					case TSBECIESKAType.katHashPoint : 
						TElHashFunction hash;
						hash = new TElHashFunction(28929 /* SB_ALGORITHM_DGST_SHA1 */, (TElCustomCryptoProvider)null);
						hash.Reset();
						byte[] /*P_byte_array*/ Joined = SBUtils.__Global.SBConcatArrays(Z, Z2);
						hash.Update(Joined, 0, Joined != null ? Joined.Length : 0);
						Result = hash.Finish();
						break;
					case TSBECIESKAType.katHashCoordinate : 
						hash = new TElHashFunction(28929 /* SB_ALGORITHM_DGST_SHA1 */, (TElCustomCryptoProvider)null);
						hash.Reset();
						hash.Update(Z, 0, Z != null ? Z.Length : 0);
						Result = hash.Finish();
						break;
				}
				if (FBCCompatible)
					Result = SBUtils.__Global.SBConcatArrays(FPubKey, Result);
			}
			finally
			{
				object _temp_object_1 = KeyMaterial;
				SBUtils.__Global.FreeAndNil(ref _temp_object_1);
				KeyMaterial = (TElECKeyMaterial) _temp_object_1;
				SBMath.__Global.LDestroy(ref LD);
				SBMath.__Global.LDestroy(ref P);
				SBMath.__Global.LDestroy(ref LQX);
				SBMath.__Global.LDestroy(ref LQY);
				SBMath.__Global.LDestroy(ref LParam1);
				SBMath.__Global.LDestroy(ref LParam2);
				SBMath.__Global.LDestroy(ref L);
				SBMath.__Global.LDestroy(ref X);
				SBMath.__Global.LDestroy(ref Y);
				SBUtils.__Global.ReleaseArray(ref Z);
				SBUtils.__Global.ReleaseArray(ref Z2);
			}

			return Result;
		}

		/* protected */
		protected byte[] /*P_byte_array*/ DeriveKeyKDF(byte[] /*P_byte_array*/ SharedSecret, Int32 Size)
		{
			byte[] /*P_byte_array*/ Result = null;
			byte[] /*P_byte_array*/ Counter = null;
			byte[] /*P_byte_array*/ Temp = null;
			
			TElHashFunction hash;
			
			if (GetMetaClass().IsHashAlgorithmSupported(FHashAlgorithm))
			{
				hash = new TElHashFunction(FHashAlgorithm, (TElCustomCryptoProvider)null);
				try
				{
					Int32 DigestSize = (TElHashFunction.GetDigestSizeBits(FHashAlgorithm, null) - 1 >> 3) + 1;
					Int32 Counts = (Size - 1) / DigestSize + 1;
					Int32 i;
					switch (FKDFType)
					{
						case TSBECIESKDFType.ktNone : 
							i = 0;
							Counts--;
							break;
						default:
							i = 1;
							break;
					}
					SBUtils.__Global.SetLength(ref Temp, 0);
					
					Int32 stop165 = Counts;
					for (Int32 j = i; j <= stop165; j++)
					{
						Counter = SBUtils.__Global.SBConcatArrays(SharedSecret, SBUtils.__Global.GetBytes32((UInt32) j), FKDFOptionalInfo);
						hash.Reset();
						hash.Update(Counter, 0, Counter != null ? Counter.Length : 0);
						Temp = SBUtils.__Global.SBConcatArrays(Temp, hash.Finish());
					}
					SBUtils.__Global.SetLength(ref Temp, Size);
					Result = SBUtils.__Global.CloneArray(Temp);
				}
				catch (Exception exc)
				{
					if (SBUtils.__Global.DefaultExceptionHandler(exc))
						throw; else
						throw new EElECIESCryptoError(exc.Message);
				}
				finally
				{
					object _temp_object_2 = hash;
					SBUtils.__Global.FreeAndNil(ref _temp_object_2);
					hash = (TElHashFunction) _temp_object_2;
					SBUtils.__Global.ReleaseArrays(ref Counter, ref Temp);
				}
			}
			else
				throw new EElECIESCryptoError(String.Format("Unsupported hash algorithm {0}", SBStrUtils.__Global.IntToStr(FHashAlgorithm)));
			return Result;
		}

		/* protected */
		protected void InitializeMAC()
		{
			if (FHashFunction != null)
			{
				object _temp_object_3 = FHashFunction;
				SBUtils.__Global.FreeAndNil(ref _temp_object_3);
				FHashFunction = (TElHashFunction) _temp_object_3;
			}
			
			TElHMACKeyMaterial MAC_KeyMaterial;
			MAC_KeyMaterial = new TElHMACKeyMaterial(null);
			
			MAC_KeyMaterial.Key = FMacKey;
			try
			{
				FHashFunction = new TElHashFunction(FMACAlgorithm, MAC_KeyMaterial, FCryptoProviderManager, null);
			}
			catch(Exception exc)
			{
				if (SBUtils.__Global.DefaultExceptionHandler(exc))
					throw; 
			}
		}

		/* protected */
		protected void UpdateMAC(byte[] /*P_byte_array*/ Mes, Int32 MesIndex, Int32 MesSize)
		{
			FHashFunction.Update(Mes, MesIndex, MesSize);
		}

		/* protected */
		protected byte[] /*P_byte_array*/ FinalizeMAC()
		{
			byte[] /*P_byte_array*/ Result = null;
			
			FHashFunction.Update(FMACOptionalInfo, 0, FMACOptionalInfo != null ? FMACOptionalInfo.Length : 0);
			if (FBCCompatible)
			{
				SBUtils.__Global.SetLength(ref Result, 8);
				FHashFunction.Update(Result, 0, Result != null ? Result.Length : 0);
			}
			Result = SBUtils.__Global.CloneArray(FHashFunction.Finish());
			object _temp_object_4 = FHashFunction;
			SBUtils.__Global.FreeAndNil(ref _temp_object_4);
			FHashFunction = (TElHashFunction) _temp_object_4;
			return Result;
		}

		/* protected */
		protected byte[] /*P_byte_array*/ ComputeMAC(byte[] /*P_byte_array*/ Mes)
		{
			InitializeMAC();
			UpdateMAC(Mes, 0, Mes != null ? Mes.Length : 0);
			return FinalizeMAC();
		}

		/* protected */
		protected byte[] /*P_byte_array*/ GetLengthTag(byte[] /*P_byte_array*/ Buf)
		{
			return SBUtils.__Global.GetByteArrayFromInt64BE((Int64) ((Buf != null ? Buf.Length : 0) * 8));
		}
		
		public TElECIESCrypto(Int32 EncAlgID, Int32 HashAlgID, Int32 MACAlgID, TElCustomCryptoProvider CryptoProvider = null)
		{
			FCryptoProvider = CryptoProvider;
			
			if (!GetMetaClass().IsEncAlgorithmSupported(EncAlgID))
				throw new EElECIESCryptoError(String.Format("Unsupported encryption algorithm {0}", EncAlgID));
			
			if (!GetMetaClass().IsHashAlgorithmSupported(HashAlgID))
				throw new EElECIESCryptoError(String.Format("Unsupported hash algorithm {0}", HashAlgID));
			
			if (!GetMetaClass().IsMACAlgorithmSupported(MACAlgID))
				throw new EElECIESCryptoError(String.Format("Unsupported MAC algorithm {0}", MACAlgID));

			FEncAlgorithm = EncAlgID;
			FHashAlgorithm = HashAlgID;
			FMACAlgorithm = MACAlgID;
			FTagSize = TElHashFunction.GetDigestSizeBits(FMACAlgorithm, null) >> 3;
			FMACKeySize = FTagSize;
			FPadding = TSBSymmetricCipherPadding.cpPKCS5;
			FKAType = TSBECIESKAType.katPoint;
			FKDFType = TSBECIESKDFType.ktKDF1;
			FKDFInterpretation = TSBECIESKDFInterpretation.kiEncMac;
			FKDFOptionalInfo = SBUtils.__Global.EmptyArray();
			FMACOptionalInfo = SBUtils.__Global.EmptyArray();
			FUseCofactor = false;
			FBCCompatible = false;
			FPubKey = SBUtils.__Global.EmptyArray();
			FMacKey = SBUtils.__Global.EmptyArray();
			FIV = SBUtils.__Global.EmptyArray();
		}

		public TElECIESCrypto(Int32 EncAlgID, Int32 HashAlgID, TElCustomCryptoProvider CryptoProvider = null)
			: this( EncAlgID,  HashAlgID, 29441 /* SB_ALGORITHM_MAC_HMAC_SHA1 */, CryptoProvider)
		{
		}

		public TElECIESCrypto(Int32 EncAlgID, TElCustomCryptoProvider CryptoProvider = null)
			: this( EncAlgID,  28929 /* SB_ALGORITHM_DGST_SHA1 */, 29441 /* SB_ALGORITHM_MAC_HMAC_SHA1 */, CryptoProvider)
		{
		}

		public TElECIESCrypto(TElCustomCryptoProvider CryptoProvider = null)
			: this( 28675 /* SB_ALGORITHM_ENC_3DES */,  28929 /* SB_ALGORITHM_DGST_SHA1 */, 29441 /* SB_ALGORITHM_MAC_HMAC_SHA1 */, CryptoProvider)
		{
		}

		public TElECIESCrypto(Int32 EncAlgID, Int32 HashAlgID, Int32 MACAlgID, TElCustomCryptoProviderManager Manager, 
			TElCustomCryptoProvider CryptoProvider)
		{
			FCryptoProvider = CryptoProvider;
			
			FCryptoProviderManager = Manager;
			
			if (!GetMetaClass().IsEncAlgorithmSupported(EncAlgID))
				throw new EElECIESCryptoError(String.Format("Unsupported encryption algorithm {0}", EncAlgID));
			
			if (!GetMetaClass().IsHashAlgorithmSupported(HashAlgID))
				throw new EElECIESCryptoError(String.Format("Unsupported hash algorithm {0}", HashAlgID));
			
			if (!GetMetaClass().IsMACAlgorithmSupported(MACAlgID))
				throw new EElECIESCryptoError(String.Format("Unsupported MAC algorithm {0}", MACAlgID));

			FEncAlgorithm = EncAlgID;
			FHashAlgorithm = HashAlgID;
			FMACAlgorithm = MACAlgID;
			FTagSize = TElHashFunction.GetDigestSizeBits(FMACAlgorithm, null) >> 3;
			FMACKeySize = FTagSize;
			FPadding = TSBSymmetricCipherPadding.cpPKCS5;
			FKAType = TSBECIESKAType.katPoint;
			FKDFType = TSBECIESKDFType.ktKDF1;
			FKDFInterpretation = TSBECIESKDFInterpretation.kiEncMac;
			FKDFOptionalInfo = SBUtils.__Global.EmptyArray();
			FMACOptionalInfo = SBUtils.__Global.EmptyArray();
			FUseCofactor = false;
			FBCCompatible = false;
			FPubKey = SBUtils.__Global.EmptyArray();
			FMacKey = SBUtils.__Global.EmptyArray();
			FIV = SBUtils.__Global.EmptyArray();
		}

		public TElECIESCrypto(Int32 EncAlgID, Int32 HashAlgID, TElCustomCryptoProviderManager Manager, 
			TElCustomCryptoProvider CryptoProvider)
			: this( EncAlgID,  HashAlgID, 29441 /* SB_ALGORITHM_MAC_HMAC_SHA1 */, Manager, 
			CryptoProvider)
		{
		}

		public TElECIESCrypto(Int32 EncAlgID, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider)
			: this( EncAlgID,  28929 /* SB_ALGORITHM_DGST_SHA1 */, 29441 /* SB_ALGORITHM_MAC_HMAC_SHA1 */, Manager, CryptoProvider)
		{
		}

		public TElECIESCrypto(TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider)
			: this( 28675 /* SB_ALGORITHM_ENC_3DES */,  28929 /* SB_ALGORITHM_DGST_SHA1 */, 29441 /* SB_ALGORITHM_MAC_HMAC_SHA1 */, Manager, CryptoProvider)
		{
		}

		public override void Destroy()
		{
			SBUtils.__Global.ReleaseArrays(ref FKDFOptionalInfo, ref FMACOptionalInfo, ref FPubKey, ref FMacKey, ref FIV);

			base.Destroy();
		}

		public static bool IsEncAlgorithmSupported(Int32 AlgID)
		{
			return MetaClass.fInstance.IsEncAlgorithmSupported(AlgID);
		}

		public static bool IsHashAlgorithmSupported(Int32 AlgID)
		{
			return MetaClass.fInstance.IsHashAlgorithmSupported(AlgID);
		}

		public static bool IsMACAlgorithmSupported(Int32 AlgID)
		{
			return MetaClass.fInstance.IsMACAlgorithmSupported(AlgID);
		}

		public void InitializeEncryption()
		{
			Int32 KeyLen = 0, BlockLen = 0;
			
			byte[] /*P_byte_array*/ Key = null;
			byte[] /*P_byte_array*/ IV = null;
			byte[] /*P_byte_array*/ Qx = null;
			byte[] /*P_byte_array*/ Qy = null;
			byte[] /*P_byte_array*/ SharedMaterial = null;
			byte[] /*P_byte_array*/ KM = null;
			TElECKeyMaterial EphemeralKey;
			TElSymmetricCryptoFactory Factory;
			TElSymmetricKeyMaterial SymmetricKeyMaterial = null;
			Int32 Len, i;
			
			if (FKeyMaterial == null)
				throw new EElECIESCryptoError("Key material is not set");
			if (FSymmetricCrypto != null)
			{
				object _temp_object_5 = FSymmetricCrypto;
				SBUtils.__Global.FreeAndNil(ref _temp_object_5);
				FSymmetricCrypto = (TElSymmetricCrypto) _temp_object_5;
			}
			
			EphemeralKey = new TElECKeyMaterial(FCryptoProvider);
			Factory = new TElSymmetricCryptoFactory();
			
			try
			{
				Factory.CryptoProvider = FCryptoProvider;
				Factory.CryptoProviderManager = FCryptoProviderManager;
				Factory.GetDefaultKeyAndBlockLengths(FEncAlgorithm, ref KeyLen, ref BlockLen);
				
				if ((FIV != null ? FIV.Length : 0) > 0)
				{
					if ((FIV != null ? FIV.Length : 0) != BlockLen)
						throw (new EElECIESCryptoError("Wrong IV length"));
					IV = SBStrUtils.__Global.SBCopy(FIV);
				}
				else
				{
					SBUtils.__Global.SetLength(ref IV, BlockLen);
					Int32 stop184 = (BlockLen - 1);
					for (Int32 j = 0; j <= stop184; j++)
						IV[j] = 0;
				}
				
				if (FKeyMaterial.Curve == 25088)
					EphemeralKey.Assign(FKeyMaterial);
				else
					EphemeralKey.Curve = FKeyMaterial.Curve;
				EphemeralKey.Generate();
				
				if (EphemeralKey.FieldType == 24577)
					Len = (SBUtils.__Global.BufferBitCount(EphemeralKey.P, 0, EphemeralKey.P != null ? EphemeralKey.P.Length : 0) + 7) >> 3;
				else
					Len = (SBUtils.__Global.BufferBitCount(EphemeralKey.P, 0, EphemeralKey.P != null ? EphemeralKey.P.Length : 0) + 7 - 1) >> 3;
				
				SBUtils.__Global.SetLength(ref Qx, Len);
				SBUtils.__Global.SBMove(EphemeralKey.QX, 0, Qx, Len - (EphemeralKey.QX != null ? EphemeralKey.QX.Length : 0), EphemeralKey.QX != null ? EphemeralKey.QX.Length : 0);
				i = (Len - (EphemeralKey.QX != null ? EphemeralKey.QX.Length : 0) - 1);
				Int32 stop185 = i;
				for (Int32 j = 0; j <= stop185; j++)
					Qx[j] = (byte) 0;
				
				SBUtils.__Global.SetLength(ref Qy, Len);
				SBUtils.__Global.SBMove(EphemeralKey.QY, 0, Qy, Len - (EphemeralKey.QY != null ? EphemeralKey.QY.Length : 0), EphemeralKey.QY != null ? EphemeralKey.QY.Length : 0);
				i = (Len - (EphemeralKey.QY != null ? EphemeralKey.QY.Length : 0) - 1);
				Int32 stop186 = i;
				for (Int32 j = 0; j <= stop186; j++)
					Qy[j] = (byte) 0;
				
				FPubKey = SBUtils.__Global.SBConcatMultipleArrays(new byte[][] { SBUtils.__Global.GetByteArrayFromByte((byte) 4), Qx, Qy});
				
				/* Compute a shared key */
				SharedMaterial = KeyAgreement(EphemeralKey.D, FKeyMaterial.QX, FKeyMaterial.QY);
				
				/* Compute the shared material */
				KM = DeriveKeyKDF(SharedMaterial, KeyLen + FMACKeySize);
				
				SBUtils.__Global.SetLength(ref Key, KeyLen);
				SBUtils.__Global.SetLength(ref FMacKey, FMACKeySize);
				switch (FKDFInterpretation)
				{
					case TSBECIESKDFInterpretation.kiEncMac : 
						SBUtils.__Global.SBMove(KM, 0, Key, 0, KeyLen);
						SBUtils.__Global.SBMove(KM, KeyLen, FMacKey, 0, FMACKeySize);
						break;
					default:
						SBUtils.__Global.SBMove(KM, 0, FMacKey, 0, FMACKeySize);
						SBUtils.__Global.SBMove(KM, FMACKeySize, Key, 0, KeyLen);
						break;
				}
				
				/* Initialize the symmetric engine */
				SymmetricKeyMaterial = new TElSymmetricKeyMaterial(FCryptoProviderManager, null);
				SymmetricKeyMaterial.Key = Key;
				SymmetricKeyMaterial.IV = IV;
				FSymmetricCrypto = Factory.CreateInstance(FEncAlgorithm, TSBSymmetricCryptoMode.cmCBC);
				FSymmetricCrypto.Padding = FPadding;
				FSymmetricCrypto.KeyMaterial = SymmetricKeyMaterial;
				FSymmetricCrypto.InitializeEncryption();
				
				/* Initialize the MAC engine */
				InitializeMAC();
			}
			finally
			{
				object _temp_object_6 = Factory;
				SBUtils.__Global.FreeAndNil(ref _temp_object_6);
				Factory = (TElSymmetricCryptoFactory) _temp_object_6;
				object _temp_object_7 = SymmetricKeyMaterial;
				SBUtils.__Global.FreeAndNil(ref _temp_object_7);
				SymmetricKeyMaterial = (TElSymmetricKeyMaterial) _temp_object_7;
				object _temp_object_8 = EphemeralKey;
				SBUtils.__Global.FreeAndNil(ref _temp_object_8);
				EphemeralKey = (TElECKeyMaterial) _temp_object_8;
				SBUtils.__Global.ReleaseArrays(ref Key, ref IV, ref SharedMaterial, ref KM, ref Qx, ref Qy);
			}
		}

		// Byte length of one coordinate of a point on the key's curve.
		private Int32 CoordinateLength()
		{
			Int32 Bits = SBUtils.__Global.BufferBitCount(FKeyMaterial.P, 0, FKeyMaterial.P != null ? FKeyMaterial.P.Length : 0);
			if (FKeyMaterial.FieldType == 24577)
				return (Bits + 7) >> 3;
			return (Bits + 7 - 1) >> 3;
		}

		/// <summary>
		/// Upper bound of the output size. Encryption: the uncompressed ephemeral point, the input
		/// padded to whole cipher blocks (one extra block allowed for padding) and the MAC tag.
		/// Decryption: the input less the point and the tag.
		/// </summary>
		protected Int32 EstimatedOutputSize(Int32 InSize, bool Encrypt)
		{
			if (FKeyMaterial == null)
				throw new EElECIESCryptoError("Key material is not set");
			Int32 PubKeySize = 1 + (CoordinateLength() << 1);
			if (!Encrypt)
				return Math.Max(0, InSize - PubKeySize - FTagSize);
			Int32 KeyLen = 0, BlockLen = 0;
			TElSymmetricCryptoFactory Factory = new TElSymmetricCryptoFactory();
			try
			{
				Factory.CryptoProvider = FCryptoProvider;
				Factory.CryptoProviderManager = FCryptoProviderManager;
				Factory.GetDefaultKeyAndBlockLengths(FEncAlgorithm, ref KeyLen, ref BlockLen);
			}
			finally
			{
				object _temp_object = Factory;
				SBUtils.__Global.FreeAndNil(ref _temp_object);
			}
			if (BlockLen < 1)
				BlockLen = 1;
			return PubKeySize + (InSize / BlockLen + 1) * BlockLen + FTagSize;
		}

		/// <summary>
		/// Prepares a decryption pass: the ephemeral point and the trailing MAC are collected
		/// afresh from the input, and the symmetric engine is built once the point is complete.
		/// </summary>
		public void InitializeDecryption()
		{
			if (FKeyMaterial == null)
				throw new EElECIESCryptoError("Key material is not set");
			if (FSymmetricCrypto != null)
			{
				object _temp_object = FSymmetricCrypto;
				SBUtils.__Global.FreeAndNil(ref _temp_object);
				FSymmetricCrypto = (TElSymmetricCrypto) _temp_object;
			}
			SBUtils.__Global.SetLength(ref FPubKey, 0);
			SBUtils.__Global.SetLength(ref FMAC, 0);
			FPubKeySize = 1 + (CoordinateLength() << 1);
		}

		public void Encrypt(Stream InStream, Stream OutStream)
		{
			byte[] /*P_byte_array*/ Buffer = null;
			byte[] /*P_byte_array*/ OutBuffer = null;

			try
			{
				Int64 InSize = InStream.Length - InStream.Position;
				Int64 Current = 0;
				SBUtils.__Global.SetLength(ref Buffer, 16384);

				InitializeEncryption();
				
				if (!DoProgress(InSize + Current, Current))
					throw (new EElSymmetricCryptoError("Operation interrupted by user"));

				while (InSize > 0)
				{
					var LResult = InStream.Read(Buffer, 0, (int) SBUtils.__Global.Min(16384L, InSize));
					if (LResult == 0) break;
					InSize -= LResult;

					Int32 OutLen;
					if ((FPubKey != null ? FPubKey.Length : 0 ) > 0)
						OutLen = (FPubKey != null ? FPubKey.Length : 0 ) + 16384;
					else
						OutLen = 16384;

					SBUtils.__Global.SetLength(ref OutBuffer, OutLen);

					EncryptUpdate(Buffer, 0, LResult, ref OutBuffer, 0, ref OutLen);
					OutStream.Write(OutBuffer, 0, OutLen);
					Current += LResult;
					
					if (!DoProgress(InSize + Current, Current))
						throw (new EElSymmetricCryptoError("Operation interrupted by user"));
				}

				var LOutLen = 16384;
				SBUtils.__Global.SetLength(ref OutBuffer, 16384);
				
				FinalizeEncryption(ref OutBuffer, 0, ref LOutLen);
				if (LOutLen > 0)
					OutStream.Write(OutBuffer, 0, LOutLen);
				
				if (!DoProgress(Current, Current))
					throw (new EElSymmetricCryptoError("Operation interrupted by user"));
			}
			finally
			{
				Buffer = null;
				OutBuffer = null;
			}
		}

		public void Encrypt(byte[] /*P_byte_array*/ InBuffer, Int32 InIndex, Int32 InSize, ref byte[] /*P_byte_array*/ OutBuffer, Int32 OutIndex, ref Int32 OutSize)
		{
			if (FKeyMaterial == null)
				throw new EElECIESCryptoError("Key material is not set");
			Int32 EstimatedSize = EstimatedOutputSize(InSize, true);
			if (OutSize == 0)
			{
				OutSize = EstimatedSize;
				return;
			}
			
			if (OutSize < EstimatedSize)
				throw (new EElSymmetricCryptoError("Output buffer too small"));
			
			InitializeEncryption();
			
			Int32 CurrentSrc = InIndex;
			Int32 CurrentDst = OutIndex;
			Int32 TotalSrc = InSize;
			
			OutSize -= FTagSize;
			
			while (InSize > 0)
			{
				Int32 BytesToProcess = (int) SBUtils.__Global.Min(65536L, (long) InSize);
				Int32 DummySize = OutSize;

				EncryptUpdate(InBuffer, CurrentSrc, BytesToProcess, ref OutBuffer, CurrentDst, 
					ref DummySize);
				
				CurrentSrc += BytesToProcess;
				CurrentDst += DummySize;
				InSize -= BytesToProcess;
				OutSize -= DummySize;
				if (!DoProgress(TotalSrc, TotalSrc - InSize))
					throw (new EElSymmetricCryptoError("Operation interrupted by user"));
			}
			
			OutSize += FTagSize;
			FinalizeEncryption(ref OutBuffer, CurrentDst, ref OutSize);
			CurrentDst += OutSize;
			
			OutSize = CurrentDst - OutIndex;
		}

		public void EncryptUpdate(byte[] /*P_byte_array*/ InBuffer, Int32 InIndex, Int32 InSize, 
			ref byte[] /*P_byte_array*/ OutBuffer, Int32 OutIndex, ref Int32 OutSize)
		{
			byte[] /*P_byte_array*/ Temp = null;
			
			if (InSize == 0)
			{
				OutSize = 0;
				return;
			}
			
			if (OutBuffer == null || OutSize == 0)
			{
				Int32 DummySize = 0;
				FSymmetricCrypto.EncryptUpdate(InBuffer, InIndex, InSize, ref OutBuffer, OutIndex, 
					ref DummySize);
				Int32 LCount = DummySize + (FPubKey != null ? FPubKey.Length : 0);
				if (LCount == 0)
					OutSize = 1;
				else
					OutSize = LCount;
				return;
			}

			if ((FPubKey != null ? FPubKey.Length : 0) > 0)
			{
				OutSize -= (FPubKey != null ? FPubKey.Length : 0);
				SBUtils.__Global.SetLength(ref Temp, OutSize);
				FSymmetricCrypto.EncryptUpdate(InBuffer, InIndex, InSize, ref Temp, 0, 
					ref OutSize);
				SBUtils.__Global.SetLength(ref Temp, OutSize);
				UpdateMAC(Temp, 0, Temp != null ? Temp.Length : 0);
				
				byte[] /*P_byte_array*/ TempResult = SBUtils.__Global.SBConcatMultipleArrays(new byte[][] { FPubKey, Temp});
				OutSize = TempResult != null ? TempResult.Length : 0;

				SBUtils.__Global.SBMove(TempResult, 0, OutBuffer, OutIndex, OutSize);
				SBUtils.__Global.SetLength(ref FPubKey, 0);
				SBUtils.__Global.ReleaseArrays(ref Temp, ref TempResult);
			}
			else
			{
				FSymmetricCrypto.EncryptUpdate(InBuffer, InIndex, InSize, ref OutBuffer, OutIndex, 
					ref OutSize);
				UpdateMAC(OutBuffer, OutIndex, OutSize);
			}
		}

		public void FinalizeEncryption(ref byte[] /*P_byte_array*/ OutBuffer, Int32 OutIndex, ref Int32 OutSize)
		{
			byte[] /*P_byte_array*/ FinalBuffer = null;
			
			if (OutSize == 0)
			{
				FSymmetricCrypto.FinalizeEncryption(ref FinalBuffer, 0, ref OutSize);
				OutSize += FTagSize + (FPubKey != null ? FPubKey.Length : 0);
			}
			else
			{
				OutSize -= FTagSize + (FPubKey != null ? FPubKey.Length : 0);
				if (OutSize < 0)
					throw (new EElECIESCryptoError(88080, "Buffer too small"));
				SBUtils.__Global.SetLength(ref FinalBuffer, OutSize);
				FSymmetricCrypto.FinalizeEncryption(ref FinalBuffer, 0, ref OutSize);
				SBUtils.__Global.SetLength(ref FinalBuffer, OutSize);
				
				byte[] /*P_byte_array*/ FMAC = null;
				byte[] /*P_byte_array*/ Temp = null;
				try
				{
					UpdateMAC(FinalBuffer, 0, FinalBuffer != null ? FinalBuffer.Length : 0);
					FMAC = FinalizeMAC();
					Temp = SBUtils.__Global.SBConcatMultipleArrays(new byte[][] { FPubKey, FinalBuffer, FMAC});
					OutSize = Temp != null ? Temp.Length : 0;
					SBUtils.__Global.SBMove(Temp, 0, OutBuffer, OutIndex, OutSize);
					SBUtils.__Global.SetLength(ref FPubKey, 0);
				}
				finally
				{
					object _temp_object_9 = FSymmetricCrypto;
					SBUtils.__Global.FreeAndNil(ref _temp_object_9);
					FSymmetricCrypto = (TElSymmetricCrypto) _temp_object_9;
					SBUtils.__Global.ReleaseArrays(ref FinalBuffer, ref FMAC, ref Temp);
				}
			}
		}

		public bool Decrypt(Stream InStream, Stream OutStream, Int32 InCount = 0)
		{
			Int64 InSize;
			byte[] /*P_byte_array*/ Buffer = null;
			byte[] /*P_byte_array*/ OutBuffer = null;

			if (InCount == 0)
				InSize = InStream.Length - InStream.Position;
			else
				InSize = SBUtils.__Global.Min((long) InCount, InStream.Length - InStream.Position);
			try
			{
				SBUtils.__Global.SetLength(ref Buffer, 16384);
				Int64 Current = 0;
				InitializeDecryption();

				if (!DoProgress(InSize + Current, Current))
					throw (new EElSymmetricCryptoError("Operation interrupted by user"));

				while (InSize > 0)
				{
					var LResult = InStream.Read(Buffer, 0, (int) SBUtils.__Global.Min(16384L, InSize));
					if (LResult == 0) break;
					InSize -= LResult;

					Int32 OutLen;
					if ((FPubKey != null ? FPubKey.Length : 0 ) > 0)
						OutLen = (FPubKey != null ? FPubKey.Length : 0 ) + 16384;
					else
						OutLen = 16384;

					SBUtils.__Global.SetLength(ref OutBuffer, OutLen);

					DecryptUpdate(Buffer, 0, LResult, ref OutBuffer, 0, ref OutLen);
					OutStream.Write(OutBuffer, 0, OutLen);
					Current += LResult;
					
					if (!DoProgress(InSize + Current, Current))
						throw (new EElSymmetricCryptoError("Operation interrupted by user"));
				}

				var LOutLen = 16384;
				SBUtils.__Global.SetLength(ref OutBuffer, LOutLen);

				var LResult1 = FinalizeDecryption(ref OutBuffer, 0, ref LOutLen);
				if (LOutLen > 0)
					OutStream.Write(OutBuffer, 0, LOutLen);
				
				if (!DoProgress(Current, Current))
					throw (new EElSymmetricCryptoError("Operation interrupted by user"));

				return LResult1;
			}
			finally
			{
				Buffer = null;
				OutBuffer = null;
			}
		}


		public bool Decrypt(byte[] /*P_byte_array*/ InBuffer, Int32 InIndex, Int32 InSize, 
			ref byte[] /*P_byte_array*/ OutBuffer, Int32 OutIndex, ref Int32 OutSize)
		{
			Boolean Result = true;
			Int32 EstimatedSize = EstimatedOutputSize(InSize, false);
			if (OutSize == 0)
			{
				OutSize = EstimatedSize;
				return Result;
			}
			
			if (OutSize < EstimatedSize)
				throw (new EElSymmetricCryptoError("Output buffer too small"));
			InitializeDecryption();
			Int32 Len = OutSize;
			DecryptUpdate(InBuffer, InIndex, InSize, ref OutBuffer, OutIndex, ref Len);
			OutSize -= Len;
			
			Result = FinalizeDecryption(ref OutBuffer, OutIndex + Len, ref OutSize);
			OutSize += Len;
			return Result;
		}

		public void DecryptUpdate(byte[] /*P_byte_array*/ InBuffer, Int32 InIndex, Int32 InSize, 
			ref byte[] /*P_byte_array*/ OutBuffer, Int32 OutIndex, ref Int32 OutSize)
		{
			Int32 KeyLen = 0, 
				BlockLen = 0;
			byte[] /*P_byte_array*/ IV = null;
			byte[] /*P_byte_array*/ SharedMaterial = null;
			
			byte[] /*P_byte_array*/ Qx = null;
			byte[] /*P_byte_array*/ Qy = null;
			
			byte[] /*P_byte_array*/ KM = null;
			byte[] /*P_byte_array*/ M = null;
			byte[] /*P_byte_array*/ Key = null;
			byte[] /*P_byte_array*/ Msg = null;
			
			TElSymmetricCryptoFactory Factory;
			TElSymmetricKeyMaterial SymmetricKeyMaterial = null;

			Int32 Len, TotalSize;
			
			if (InSize == 0)
			{
				OutSize = 0;
				return;
			}
			
			if ((FPubKey != null ? FPubKey.Length : 0) < FPubKeySize)
				TotalSize = (int) (InSize - SBUtils.__Global.Min((long) InSize, (long) (FPubKeySize - (FPubKey != null ? FPubKey.Length : 0))) + (FMAC != null ? FMAC.Length : 0) - FTagSize);
			else
				TotalSize = (int) (InSize + (FMAC != null ? FMAC.Length : 0) - FTagSize);
			
			if (TotalSize < 0)
				TotalSize = 0;
			
			if (OutBuffer == null || OutSize == 0)
			{
				Len = 0;
				if (FSymmetricCrypto != null)
				{
					SBUtils.__Global.SetLength(ref M, TotalSize);
					FSymmetricCrypto.DecryptUpdate(M, 0, M != null ? M.Length : 0, ref OutBuffer, OutIndex, ref Len);
				}
				else
				{
					Factory = new TElSymmetricCryptoFactory();
					try
					{
						/* Get the key and block lengths */
						Factory.CryptoProvider = FCryptoProvider;
						Factory.CryptoProviderManager = FCryptoProviderManager;
						Factory.GetDefaultKeyAndBlockLengths(FEncAlgorithm, ref KeyLen, ref BlockLen);
						Len = TotalSize - TotalSize % BlockLen;
					}
					finally
					{
						object _temp_object_10 = Factory;
						SBUtils.__Global.FreeAndNil(ref _temp_object_10);
						Factory = (TElSymmetricCryptoFactory) _temp_object_10;
					}
				}
				
				if (Len == 0)
					OutSize = 1;
				else
					OutSize = Len;
				return;
			}
			
			/* Generate a shared key */
			if ((FPubKey != null ? FPubKey.Length : 0) < FPubKeySize)
			{
				Int32 Current = (FPubKey != null ? FPubKey.Length : 0);
				Len = (int) SBUtils.__Global.Min((long) InSize, (long) (FPubKeySize - Current));
				SBUtils.__Global.SetLength(ref FPubKey, Current + Len);
				SBUtils.__Global.SBMove(InBuffer, InIndex, FPubKey, Current, Len);
				if ((FPubKey != null ? FPubKey.Length : 0) == FPubKeySize)
				{
					if (FPubKey[0] != 4)
						throw new EElECIESCryptoError(88098, "Invalid public key");
					
					/* Initialize the key */
					Factory = new TElSymmetricCryptoFactory();
					try
					{
						/* Initialize the symmetric engine */
						/* Get the key and block lengths */
						Factory.CryptoProvider = FCryptoProvider;
						Factory.CryptoProviderManager = FCryptoProviderManager;
						Factory.GetDefaultKeyAndBlockLengths(FEncAlgorithm, ref KeyLen, ref BlockLen);
						
						if ((FIV != null ? FIV.Length : 0) > 0)
						{
							if ((FIV != null ? FIV.Length : 0) != BlockLen)
								throw (new EElECIESCryptoError("Wrong IV length"));
							IV = SBStrUtils.__Global.SBCopy(FIV);
						}
						else
						{
							SBUtils.__Global.SetLength(ref IV, BlockLen);
							Int32 stop187 = (BlockLen - 1);
							for (Int32 j = 0; j <= stop187; j++)
								IV[j] = 0;
						}
						
						/* Generate Qx, Qy */
						Int32 CoordLen = (FPubKeySize - 1) >> 1;
						
						SBUtils.__Global.SetLength(ref Qx, CoordLen);
						SBUtils.__Global.SBMove(FPubKey, 1, Qx, 0, CoordLen);
						SBUtils.__Global.SetLength(ref Qy, CoordLen);
						SBUtils.__Global.SBMove(FPubKey, 1 + CoordLen, Qy, 0, CoordLen);

						SharedMaterial = KeyAgreement(FKeyMaterial.D, Qx, Qy);
						
						/* Derive a key */
						KM = DeriveKeyKDF(SharedMaterial, KeyLen + FMACKeySize);
						
						SBUtils.__Global.SetLength(ref Key, KeyLen);
						SBUtils.__Global.SetLength(ref FMacKey, FMACKeySize);
						switch (FKDFInterpretation)
						{
							case TSBECIESKDFInterpretation.kiEncMac : 
								SBUtils.__Global.SBMove(KM, 0, Key, 0, KeyLen);
								SBUtils.__Global.SBMove(KM, KeyLen, FMacKey, 0, FMACKeySize);
								break;
							default:
								SBUtils.__Global.SBMove(KM, 0, FMacKey, 0, FMACKeySize);
								SBUtils.__Global.SBMove(KM, FMACKeySize, Key, 0, KeyLen);
								break;
						}
						
						SymmetricKeyMaterial = new TElSymmetricKeyMaterial(FCryptoProviderManager, null);
						SymmetricKeyMaterial.Key = Key;
						SymmetricKeyMaterial.IV = IV;
						FSymmetricCrypto = Factory.CreateInstance(FEncAlgorithm, TSBSymmetricCryptoMode.cmCBC);
						FSymmetricCrypto.Padding = FPadding;
						FSymmetricCrypto.KeyMaterial = SymmetricKeyMaterial;
						FSymmetricCrypto.InitializeDecryption();
						
						InitializeMAC();
					}
					finally
					{
						object _temp_object_11 = Factory;
						SBUtils.__Global.FreeAndNil(ref _temp_object_11);
						Factory = (TElSymmetricCryptoFactory) _temp_object_11;
						object _temp_object_12 = SymmetricKeyMaterial;
						SBUtils.__Global.FreeAndNil(ref _temp_object_12);
						SymmetricKeyMaterial = (TElSymmetricKeyMaterial) _temp_object_12;
						SBUtils.__Global.ReleaseArrays(ref Key, ref IV, ref SharedMaterial, ref Qx,ref Qy);
					}
				}
				Int32 Temp = Len;
				InSize -= Len;
				SBUtils.__Global.SetLength(ref M, InSize);
				SBUtils.__Global.SBMove(InBuffer, InIndex + Temp, M, 0, InSize);
			}
			else
			{
				SBUtils.__Global.SetLength(ref M, InSize);
				SBUtils.__Global.SBMove(InBuffer, InIndex, M, 0, InSize);
			}
			
			try
			{
				Msg = SBUtils.__Global.SBConcatMultipleArrays(new byte[][] { FMAC, M});
				if ((Msg != null ? Msg.Length : 0) <= FTagSize)
				{
					FMAC = SBUtils.__Global.CloneArray(Msg);
					OutSize = 0;
				}
				else
				{
					/* Save the MAC and the rest temporarily */
					InSize = (Msg != null ? Msg.Length : 0) - FTagSize;
					SBUtils.__Global.SetLength(ref M, InSize);
					SBUtils.__Global.SBMove(Msg, 0, M, 0, InSize);
					SBUtils.__Global.SetLength(ref FMAC, FTagSize);
					SBUtils.__Global.SBMove(Msg, InSize, FMAC, 0, FTagSize);
					
					/* Update the MAC */
					UpdateMAC(M, 0, M != null ? M.Length : 0);
					
					/* Decrypt */
					FSymmetricCrypto.DecryptUpdate(M, 0, M != null ? M.Length : 0, ref OutBuffer, OutIndex, ref OutSize);
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseArrays(ref M, ref Msg);
			}
		}

		public bool FinalizeDecryption(ref byte[] /*P_byte_array*/ OutBuffer, Int32 OutIndex, ref Int32 OutSize)
		{
			Boolean Result;
			
			byte[] /*P_byte_array*/ SavedMAC = null;

			if (OutSize == 0)
			{
				FSymmetricCrypto.FinalizeDecryption(ref OutBuffer, OutIndex, ref OutSize);
				Result = false;
				return Result;
			}
			try
			{
				FSymmetricCrypto.FinalizeDecryption(ref OutBuffer, OutIndex, ref OutSize);
			}
			catch(Exception)
			{
				throw;
			}

			try
			{
				SavedMAC = FinalizeMAC();
				Result = SBUtils.__Global.CompareMem(FMAC, 0, SavedMAC, 0, FMAC != null ? FMAC.Length : 0);
			}
			finally
			{
				object _temp_object_13 = FSymmetricCrypto;
				SBUtils.__Global.FreeAndNil(ref _temp_object_13);
				FSymmetricCrypto = (TElSymmetricCrypto) _temp_object_13;
				SBUtils.__Global.ReleaseArray(ref SavedMAC);
			}
			
			return Result;
		}

		public Int32 /*TSBEncryptionAlgorithm*/ EncryptionAlgorithm
		{
			get
			{
				{
					return FEncAlgorithm;
				}
			}
		}

		public Int32 /*TSBHashAlgorithm*/ HashAlgorithm
		{
			get
			{
				{
					return FHashAlgorithm;
				}
			}
		}

		public Int32 /*TSBMacAlgorithm*/ MACAlgorithm
		{
			get
			{
				{
					return FMACAlgorithm;
				}
			}
		}

		public Int32 TagSize
		{
			get
			{
				{
					return FTagSize;
				}
			}
		}

		public TSBSymmetricCipherPadding Padding
		{
			get
			{
				{
					return FPadding;
				}
			}
			set
			{
				FPadding = value;
			}
		}

		public byte[] /*P_byte_array*/ IV
		{
			get
			{
				{
					return FIV;
				}
			}
			set
			{
				SetIV(value);
			}
		}

		public Int32 MACKeySize
		{
			get
			{
				{
					return FMACKeySize;
				}
			}
			set
			{
				FMACKeySize = value;
			}
		}

		public TSBECIESKAType KeyAgreementType
		{
			get
			{
				{
					return FKAType;
				}
			}
			set
			{
				FKAType = value;
			}
		}

		public TSBECIESKDFType KDFType
		{
			get
			{
				{
					return FKDFType;
				}
			}
			set
			{
				FKDFType = value;
			}
		}

		public TSBECIESKDFInterpretation KDFInterpretation
		{
			get
			{
				{
					return FKDFInterpretation;
				}
			}
			set
			{
				FKDFInterpretation = value;
			}
		}

		public byte[] /*P_byte_array*/ KDFOptionalInfo
		{
			get
			{
				{
					return FKDFOptionalInfo;
				}
			}
			set
			{
				SetKDFOptionalInfo(value);
			}
		}

		public byte[] /*P_byte_array*/ MACOptionalInfo
		{
			get
			{
				{
					return FMACOptionalInfo;
				}
			}
			set
			{
				SetMACOptionalInfo(value);
			}
		}

		public TElECKeyMaterial KeyMaterial
		{
			get
			{
				{
					return FKeyMaterial;
				}
			}
			set
			{
				SetKeyMaterial(value);
			}
		}

		public TElCustomCryptoProvider CryptoProvider
		{
			get
			{
				{
					return FCryptoProvider;
				}
			}
			set
			{
				FCryptoProvider = value;
			}
		}

		public TElCustomCryptoProviderManager CryptoProviderManager
		{
			get
			{
				{
					return FCryptoProviderManager;
				}
			}
			set
			{
				FCryptoProviderManager = value;
			}
		}

		public bool UseCofactor
		{
			get
			{
				{
					return FUseCofactor;
				}
			}
			set
			{
				FUseCofactor = value;
			}
		}

		public bool BouncyCastleCompatible
		{
			get
			{
				{
					return FBCCompatible;
				}
			}
			set
			{
				FBCCompatible = value;
			}
		}



		public event TSBProgressEvent OnProgress
		{
			add
			{
				FOnProgress = (TSBProgressEvent) Delegate.Combine(FOnProgress, value);
			}
			remove
			{
				FOnProgress = (TSBProgressEvent) Delegate.Remove(FOnProgress, value);
			}
		}

		
		public virtual MetaClass GetMetaClass()
		{
			return MetaClass.Instance;
		}

		public class MetaClass
		{
			internal static readonly MetaClass fInstance = new MetaClass();

			public MetaClass()
			{
			}

			public static MetaClass Instance
			{
				get
				{
					return fInstance;
				}
			}

			public virtual Type ActualType
			{
				get
				{
					return typeof(TElECIESCrypto);
				}
			}

			public object /* TElECIESCrypto */ @new(Int32 EncAlgID, Int32 HashAlgID, Int32 MACAlgID, TElCustomCryptoProvider CryptoProvider)
			{
				return new TElECIESCrypto(EncAlgID, HashAlgID, MACAlgID, CryptoProvider);
			}

			public object /* TElECIESCrypto */ @new(Int32 EncAlgID, Int32 HashAlgID, TElCustomCryptoProvider CryptoProvider)
			{
				return new TElECIESCrypto(EncAlgID, HashAlgID, CryptoProvider);
			}

			public object /* TElECIESCrypto */ @new(Int32 EncAlgID, TElCustomCryptoProvider CryptoProvider)
			{
				return new TElECIESCrypto(EncAlgID, CryptoProvider);
			}

			public object /* TElECIESCrypto */ @new(TElCustomCryptoProvider CryptoProvider)
			{
				return new TElECIESCrypto(CryptoProvider);
			}

			public object /* TElECIESCrypto */ @new(Int32 EncAlgID, Int32 HashAlgID, Int32 MACAlgID,
				TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider)
			{
				return new TElECIESCrypto(EncAlgID, HashAlgID, MACAlgID, Manager, CryptoProvider);
			}

			public object /* TElECIESCrypto */ @new(Int32 EncAlgID, Int32 HashAlgID, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider)
			{
				return new TElECIESCrypto(EncAlgID, HashAlgID, Manager, CryptoProvider);
			}

			public object /* TElECIESCrypto */ @new(Int32 EncAlgID, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider)
			{
				return new TElECIESCrypto(EncAlgID, Manager, CryptoProvider);
			}

			public object /* TElECIESCrypto */ @new(TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider)
			{
				return new TElECIESCrypto(Manager, CryptoProvider);
			}

			public virtual bool IsEncAlgorithmSupported(Int32 AlgID)
			{
				Boolean Result = false;
				Int32 stop219 = (__Global.SB_ENC_ALGORITHMS != null ? __Global.SB_ENC_ALGORITHMS.Length : 0) - 1;
				for (Int32 i = 0; i <= stop219; i++)
				{
					if (AlgID == __Global.SB_ENC_ALGORITHMS[i])
					{
						Result = true;
						break;
					}
				}
				return Result;
			}

			public virtual bool IsHashAlgorithmSupported(Int32 AlgID)
			{
				Boolean Result = false;

				Int32 stop220 = (__Global.SB_HASH_ALGORITHMS != null ? __Global.SB_HASH_ALGORITHMS.Length : 0) - 1;
				for (Int32 i = 0; i <= stop220; i++)
				{
					if (AlgID == __Global.SB_HASH_ALGORITHMS[i])
					{
						Result = true;
						break;
					}
				}

				return Result;
			}

			public virtual bool IsMACAlgorithmSupported(Int32 AlgID)
			{
				Boolean Result = false;
				Int32 stop221 = (__Global.SB_MAC_ALGORITHMS != null ? __Global.SB_MAC_ALGORITHMS.Length : 0) - 1;
				for (Int32 i = 0; i <= stop221; i++)
				{
					if (AlgID == __Global.SB_MAC_ALGORITHMS[i])
					{
						Result = true;
						break;
					}
				}
				return Result;
			}
		}
	}
}
