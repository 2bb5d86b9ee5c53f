/*
 * Decrypts a byte array popped from the shared ArrayList stack with a built-in symmetric cipher in
 * CFB8 mode, then pushes the plaintext back. The 16-byte key and 16-byte IV come from an embedded
 * hex string. The factory, cipher and key are freed in nested finally blocks, in reverse order of
 * creation. Status 14 means success; 73 means an exception.
 */
using System;
using System.Diagnostics;
using System.Collections;
using SBCryptoProv;
namespace SBUtils
{
	internal  class  SB_SWS_C_454AF610 : TElSwSBaseProcessingUnit
	{
		public override int Process(System.Collections.ArrayList Stack)
		{
			byte[] R1 = null;
			byte[] R2;
			SBCryptoProvBuiltInSym.TElBuiltInSymmetricCryptoFactory F1;
			SBCryptoProvBuiltInSym.TElBuiltInSymmetricCrypto F2;
			SBCryptoProvBuiltInSym.TElBuiltInSymmetricCryptoKey F3;
			byte[] C0;
			int V1;
			object obj0;
			int obj;
			try 
			{
				R2 = __Global.SwSPopByteArray(Stack);
				F1 = new SBCryptoProvBuiltInSym.TElBuiltInSymmetricCryptoFactory();
				try 
				{
					F2 = F1.CreateInstance(28677, SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode.cmCFB8);
					try 
					{
						F3 = new SBCryptoProvBuiltInSym.TElBuiltInSymmetricCryptoKey(SBCryptoProvBuiltIn.__Global.BuiltInCryptoProvider());
						try 
						{
							// The decoded bytes are split so that offsets 0-15 are the key and
							// 16-31 the IV.
							C0 = SBEncoding.__Global.Base16DecodeString("<KEY_AND_IV_HEX_PLACEHOLDER>");
							F3.Value = __Global.CloneArray(C0, 0, 16);
							F3.IV = __Global.CloneArray(C0, 16, 16);
							F2.KeyMaterial = F3;
							// The first Decrypt runs with R1 null and V1 zero so that it reports
							// the needed output size in V1. R1 is sized to that, the second call
							// fills it, and the last SetLength trims R1 to the count written.
							V1 = 0;
							F2.Decrypt(R2, 0, ((R2 != null)?R2.Length:(int)0), ref R1, 0, ref V1);
							__Global.SetLength(ref R1, V1);
							F2.Decrypt(R2, 0, ((R2 != null)?R2.Length:(int)0), ref R1, 0, ref V1);
							__Global.SetLength(ref R1, V1);
						}
						finally
						{
							obj0 = F3;
							__Global.FreeAndNil(ref obj0);
							F3 = (SBCryptoProvBuiltInSym.TElBuiltInSymmetricCryptoKey)obj0;
						}
					}
					finally
					{
						obj0 = F2;
						__Global.FreeAndNil(ref obj0);
						F2 = (SBCryptoProvBuiltInSym.TElBuiltInSymmetricCrypto)obj0;
					}
				}
				finally
				{
					obj0 = F1;
					__Global.FreeAndNil(ref obj0);
					F1 = (SBCryptoProvBuiltInSym.TElBuiltInSymmetricCryptoFactory)obj0;
				}
				obj = 14;
			}
			catch (System.Exception)
			{
				obj = 73;
			}
			// This push sits outside the try, so one item always replaces the popped input, and it
			// is null if the failure came before decryption.
			__Global.SwSPushByteArray(Stack, R1);
			return obj;
		}
		
		public class MetaClass : TElSwSBaseProcessingUnit.MetaClass
		{
			
			public MetaClass()
				: base()
			{
			}
			
			internal static readonly SB_SWS_C_454AF610.MetaClass fInstance;
			
			static MetaClass()
			{
				fInstance = new SB_SWS_C_454AF610.MetaClass();
			}
			
			public static SB_SWS_C_454AF610.MetaClass Instance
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
					return typeof(SB_SWS_C_454AF610);
				}
			}
			
			public override object @new()
			{
				return (object)(new SB_SWS_C_454AF610());
			}
		}
		
		/// <summary>
		/// Returns the shared descriptor built once by the static constructor.
		/// </summary>
		public override TElSwSBaseProcessingUnit.MetaClass GetMetaClass()
		{
			return SB_SWS_C_454AF610.MetaClass.fInstance;
		}
	}
}
