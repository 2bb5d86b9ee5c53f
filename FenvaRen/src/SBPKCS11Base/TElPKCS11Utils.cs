/*
 * Wraps C_GetAttributeValue and C_SetAttributeValue for single attributes of a token object. Each
 * call builds a TPKCS11Attribute sized from the module's alignment, pointer size and long size.
 * GetObjectAttribute is the base reader that the buffer, boolean and date readers decode, and
 * those readers replace a failure with a caller-supplied default unless DefaultExceptionHandler
 * asks for a rethrow. SetObjectAttribute is the base writer behind the buffer, boolean and ulong
 * setters. ConvertPKCS11KeyTypeToSBBKeyType maps CKK_* codes to the library's own key-type
 * numbers.
 */
using System;
using System.Runtime.InteropServices;


namespace SBPKCS11Base
{
	// Common operations for handling attributes in objects

	internal partial class TElPKCS11Utils
	{
		[System.Security.SecurityCritical]  /* auto-generated */
		public static byte[] GetObjectAttribute(TElPKCS11Module Module, uint hSession, uint hObject, uint Attribute)
		{
			byte[] Result = null;
			int L = 0;
			uint RV = 0;
			SBPKCS11Common.TPKCS11Attribute Attr = null;
			IntPtr PAttr;
			try
			{
				Attr = new SBPKCS11Common.TPKCS11Attribute(Module.PlatformAlignment, Module.PlatformPointerSize, Module.PlatformLongIntSize);
				Attr._type = Attribute;
				// The first call passes a null value pointer with length 0, which in PKCS#11 asks
				// only for the attribute's length; Deserialize copies that length back into
				// ulValueLen.
				Attr.ulValueLen = 0;
				Attr.pValue = SBDynStruct.__Global.NullPtr();
				PAttr = Attr.GetPointer();
				RV = __Global.C_GetAttributeValue(Module.HLib, hSession, hObject, PAttr, 1);
				Attr.Deserialize();
				L = (int)Attr.ulValueLen;
			}
			finally
			{
				SBPKCS11Common.TPKCS11Attribute o = Attr;
				SBUtils.__Global.FreeAndNil(ref o);
				Attr = o;
			}
			// The return code is checked only after cleanup, so the first attribute structure is
			// freed even when the size query fails; a non-OK code is passed to PKCS11CheckError.
			if (RV == 0 /*CKR_OK*/)
			{
				SBUtils.__Global.SetLength(ref Result, L);
				// A zero length skips the second call, so an empty attribute comes back as
				// whatever SetLength leaves for length 0.
				if ((Result != null ? ((System.Array)Result).Length : 0) > 0)
				{
					try
					{
						Attr = new SBPKCS11Common.TPKCS11Attribute(Module.PlatformAlignment, Module.PlatformPointerSize, Module.PlatformLongIntSize);
						Attr._type = Attribute;
						Attr.ulValueLen = (uint)L;
						// The array is pinned so its address stays fixed while the module writes
						// the value into it; the handle is freed right after the call.
						GCHandle hnd = GCHandle.Alloc(Result, GCHandleType.Pinned);
						try
						{
                            Attr.pValue = Marshal.UnsafeAddrOfPinnedArrayElement(Result, 0);
							PAttr = Attr.GetPointer();
							__Global.PKCS11CheckError(Module.HLib, (int)TPKCS11Methods.miC_GetAttributeValue, __Global.C_GetAttributeValue(Module.HLib, hSession, hObject, PAttr, 1));
							Attr.Deserialize();
						}
						finally
						{
							hnd.Free();
						}
					}
					finally
					{
						SBPKCS11Common.TPKCS11Attribute o = Attr;
						SBUtils.__Global.FreeAndNil(ref o);
						Attr = o;
					}
				}
			}
			else
			{
				__Global.PKCS11CheckError(Module.HLib, (int)TPKCS11Methods.miC_GetAttributeValue, RV);
			}
			return Result;
		}

		[System.Security.SecuritySafeCritical]  /* auto-generated */
		public static byte[] GetBufferTypeAttribute(TElPKCS11Module Module, uint hSession, uint hObject, uint Attribute, byte[] Def)
		{
			byte[] Result = null;
			try
			{
				Result = GetObjectAttribute(Module, hSession, hObject, Attribute);
			}
			catch (System.Exception E)
			{
				// DefaultExceptionHandler decides whether the error propagates; when it returns
				// false, the caller's Def is returned instead.
				if (SBUtils.__Global.DefaultExceptionHandler(E))
					throw;
				Result = Def;
			}
			return Result;
		}

		[System.Security.SecuritySafeCritical]  /* auto-generated */
		public static bool GetBooleanAttribute(TElPKCS11Module Module, uint hSession, uint hObject, uint Attribute, bool Def)
		{
			bool Result = false;
			byte[] Tmp = null;
			try
			{
				Tmp = GetObjectAttribute(Module, hSession, hObject, Attribute);
				// Only a first byte of exactly 1 counts as true; a null or empty result throws on
				// indexing and falls back to Def the same way.
				Result = (Tmp[0] == 1);
			}
			catch (System.Exception E)
			{
				if (SBUtils.__Global.DefaultExceptionHandler(E))
					throw;
				Result = Def;
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref Tmp);
			}
			return Result;
		}

		[System.Security.SecuritySafeCritical]  /* auto-generated */
		public static DateTime GetDateAttribute(TElPKCS11Module Module, uint hSession, uint hObject, uint Attribute, DateTime Def)
		{
			DateTime Result = default(DateTime);
			byte[] Tmp = null;
			try
			{
				// Result starts as Def, so every early return or swallowed error yields the
				// default.
				Result = Def;
				try
				{
					Tmp = GetObjectAttribute(Module, hSession, hObject, Attribute);
					// The value must be exactly 8 bytes read as text: four characters of year,
					// then two of month, then two of day; any other length returns Def.
					if ((Tmp != null ? ((System.Array)Tmp).Length : 0) != 8)
						return Result;
					int Year = 0;
					int Month = 0;
					int Day = 0;
					try
					{
						Year = Convert.ToInt32(SBUtils.__Global.StringOfBytes(SBUtils.__Global.CloneArray(Tmp, 0, 4)));
						Month = Convert.ToInt32(SBUtils.__Global.StringOfBytes(SBUtils.__Global.CloneArray(Tmp, 4, 2)));
						Day = Convert.ToInt32(SBUtils.__Global.StringOfBytes(SBUtils.__Global.CloneArray(Tmp, 6, 2)));
						Result = new DateTime(Year, Month, Day);
					}
					catch (System.Exception E)
					{
						// Non-numeric text or an impossible date throws here and is caught, which
						// leaves Def in Result.
						if (SBUtils.__Global.DefaultExceptionHandler(E))
							throw;
					}
				}
				catch (System.Exception E)
				{
					if (SBUtils.__Global.DefaultExceptionHandler(E))
						throw;
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref Tmp);
			}
			return Result;
		}

		[System.Security.SecurityCritical]  /* auto-generated */
		public static void SetObjectAttribute(TElPKCS11Module Module, uint hSession, uint hObject, uint Attribute, byte[] Value)
		{
			SBPKCS11Common.TPKCS11Attribute Attr = null;
			uint RV = 0;
			GCHandle hnd = new GCHandle();
			try
			{
				Attr = new SBPKCS11Common.TPKCS11Attribute(Module.PlatformAlignment, Module.PlatformPointerSize, Module.PlatformLongIntSize);
				Attr._type = Attribute;
				// Value is pinned so the pointer handed to the module stays valid during the call.
				// The handle and the attribute structure are released in finally before RV is
				// checked, so cleanup also happens when the module reports an error.
				hnd = GCHandle.Alloc(Value, GCHandleType.Pinned);
				Attr.pValue = Marshal.UnsafeAddrOfPinnedArrayElement(Value, 0);
				Attr.ulValueLen = (uint)(Value != null ? ((System.Array)Value).Length : 0);
				IntPtr PAttr = Attr.GetPointer();
				RV = __Global.C_SetAttributeValue(Module.HLib, hSession, hObject, PAttr, 1);
			}
			finally
			{
				hnd.Free();
				SBPKCS11Common.TPKCS11Attribute o = Attr;
				SBUtils.__Global.FreeAndNil(ref o);
				Attr = o;
			}
			__Global.PKCS11CheckError(Module.HLib, (int)TPKCS11Methods.miC_SetAttributeValue, RV);
		}

		[System.Security.SecuritySafeCritical]  /* auto-generated */
		public static void SetBufferTypeAttribute(TElPKCS11Module Module, uint hSession, uint hObject, uint Attribute, byte[] Value)
		{
			SetObjectAttribute(Module, hSession, hObject, Attribute, Value);
		}

		[System.Security.SecuritySafeCritical]  /* auto-generated */
		public static void SetBooleanAttribute(TElPKCS11Module Module, uint hSession, uint hObject, uint Attribute, bool Value)
		{
			byte[] V = null;
			// The boolean is sent as a single byte, 1 for true and 0 for false.
			SBUtils.__Global.SetLength(ref V, 1);
			if (Value)
				V[0] = 1;
			else
				V[0] = 0;
			SetObjectAttribute(Module, hSession, hObject, Attribute, V);
			V = null;
		}

		[System.Security.SecuritySafeCritical]  /* auto-generated */
		public static void SetULongAttribute(TElPKCS11Module Module, uint hSession, uint hObject, uint Attribute, uint Value)
		{
			byte[] V = null;
			// Packs Value into four bytes, lowest byte first; for example 0x00000102 becomes 02 01
			// 00 00.
			SBUtils.__Global.SetLength(ref V, 4);
			V[0] = (byte)(Value & 0xFF);
			V[1] = (byte)((Value >> 8) & 0xFF);
			V[2] = (byte)((Value >> 16) & 0xFF);
			V[3] = (byte)((Value >> 24) & 0xFF);
			SetObjectAttribute(Module, hSession, hObject, Attribute, V);
			SBUtils.__Global.ReleaseArray(ref V);
		}

		[System.Security.SecuritySafeCritical]  /* auto-generated */
		public static void SetDateAttribute(TElPKCS11Module Module, uint hSession, uint hObject, uint Attribute, DateTime Value)
		{
		}

		[System.Security.SecuritySafeCritical]  /* auto-generated */
		public static int ConvertPKCS11KeyTypeToSBBKeyType(int KeyType)
		{
			int Result = 0;
			// Example: CKK_AES (31) gives 28677. CKK_DH (2) and CKK_X9_42_DH (4) both give 29703,
			// so the result cannot tell them apart. Any code not listed gives 32767.
			switch (KeyType)
			{
				case 0/*CKK_RSA*/:
				{
					Result = 29697;
					break;
				}

				case 1/*CKK_DSA*/:
				{
					Result = 29698;
					break;
				}

				case 2/*CKK_DH*/:
				{
					Result = 29703;
					break;
				}

				case 3/*CKK_EC*/:
				{
					Result = 29702;
					break;
				}

				case 4/*CKK_X9_42_DH*/:
				{
					Result = 29703;
					break;
				}

				case 16/*CKK_GENERIC_SECRET*/:
				{
					Result = 28706;
					break;
				}

				case 17/*CKK_RC2*/:
				{
					Result = 28676;
					break;
				}

				case 18/*CKK_RC4*/:
				{
					Result = 28673;
					break;
				}

				case 19/*CKK_DES*/:
				{
					Result = 28674;
					break;
				}

				case 21/*CKK_DES3*/:
				{
					Result = 28675;
					break;
				}

				case 24/*CKK_CAST128*/:
				{
					Result = 28691;
					break;
				}

				case 26/*CKK_IDEA*/:
				{
					Result = 28692;
					break;
				}

				case 31/*CKK_AES*/:
				{
					Result = 28677;
					break;
				}

				case 32/*CKK_BLOWFISH*/:
				{
					Result = 28688;
					break;
				}

				case 33/*CKK_TWOFISH*/:
				{
					Result = 28689;
					break;
				}

				default:
				{
					Result = 32767/*UNKNOWN*/;
					break;
				}
			} // End of switch
			return Result;
		}
	} // TElPKCS11Utils
} // namespace SBPKCS11Base
