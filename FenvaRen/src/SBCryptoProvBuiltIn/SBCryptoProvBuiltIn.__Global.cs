/*
 * Lazily creates and registers one built-in crypto provider, and converts symmetric cipher modes
 * and paddings to integer codes and back. It also runs a round-trip test: it builds a file key
 * container with keys, objects and an attribute, protects it, saves it to a file, loads it into a
 * second container and compares the two. The comparison goes element by element and reads each
 * element's innermost content through GetFinalElement, which unprotects every protected layer it
 * passes. The remaining members are constants for protection kinds, key kinds, salt size,
 * iteration counts and scheme names; Unit derives from __Global without adding members.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.ComponentModel;
namespace SBCryptoProvBuiltIn
{
#region Global constants
	[ComVisible(true)]
	public class __Global
	{
		/// <summary>
		/// Protection kinds as integer codes; they sit alongside the ProtType values that
		/// CompareContainers requires to match between the two containers.
		/// </summary>
		public const int SB_CKSF_PROT_NULL = 0;
		public const int SB_CKSF_PROT_IMPLICIT = 1;
		public const int SB_CKSF_PROT_PASSWORD = 2;
		/// <summary>
		/// Key kinds as integer codes; the test stores PUBLICKEY in its first key's KeyType and
		/// PRIVATEKEY in its second.
		/// </summary>
		public const int SB_CKSF_KEYTYPE_UNDEFINED = 0;
		public const int SB_CKSF_KEYTYPE_PUBLICKEY = 1;
		public const int SB_CKSF_KEYTYPE_PRIVATEKEY = 2;
		public const int SB_CKSF_KEYTYPE_DOMAINPARAMS = 3;
		public const int SB_CKSF_KEYTYPE_SYMMETRIC = 4;
		/// <summary>
		/// Default salt size and iteration count, plus a much smaller iteration count kept as a
		/// separate constant.
		/// </summary>
		public const int SB_DEF_SALT_SIZE = 16;
		public const int SB_DEF_ITERATION_COUNT = 8192;
		public const int SB_DEF_REDUCED_ITERATION_COUNT = 16;
		/// <summary>
		/// Scheme names as TByteArrayConst values, each cast from a lowercase string.
		/// </summary>
		internal static readonly SBConstants.TByteArrayConst SB_ALGSCHEME_PKCS1 = 
				(SBConstants.TByteArrayConst)"pkcs#1";
		
		internal static readonly SBConstants.TByteArrayConst SB_ALGSCHEME_PKCS5 = 
				(SBConstants.TByteArrayConst)"pkcs#5";
		
		internal static readonly SBConstants.TByteArrayConst SB_ALGSCHEME_ANSIX923 = 
				(SBConstants.TByteArrayConst)"ansix923";
		
		internal static readonly SBConstants.TByteArrayConst SB_ALGSCHEME_OAEP = (SBConstants.TByteArrayConst)"oaep";
		internal static readonly SBConstants.TByteArrayConst SB_ALGSCHEME_PSS = (SBConstants.TByteArrayConst)"pss";
		
		
		internal static readonly SBConstants.TByteArrayConst SB_OID_ELDOS_KS_OBJPROP = (SBConstants.TByteArrayConst)"";
		
		internal static readonly SBConstants.TByteArrayConst SB_OID_ELDOS_KS_OBJPROP_ID = (SBConstants.TByteArrayConst)"";
		
		internal static readonly SBConstants.TByteArrayConst SB_OID_ELDOS_KS_OBJPROP_LABEL = (SBConstants.TByteArrayConst)"";
		
		internal static readonly SBConstants.TByteArrayConst SB_OID_ELDOS_KS_OBJPROP_SUBJECT = (SBConstants.TByteArrayConst)"";
		
		internal static readonly SBConstants.TByteArrayConst SB_OID_ELDOS_KS_OBJPROP_ISSUER = (SBConstants.TByteArrayConst)"";
		
		internal static readonly SBConstants.TByteArrayConst SB_OID_ELDOS_KS_OBJPROP_SERIAL_NUMBER = (SBConstants.TByteArrayConst)"";
		
		/// <summary>
		/// Cached provider instance; it stays null until the first call to BuiltInCryptoProvider.
		/// </summary>
		internal static SBCryptoProv.TElCustomCryptoProvider BuiltInCryptoProv = null;
		
		/// <summary>
		/// On the first call this creates the provider, registers it once through
		/// RegisterGlobalObject and stores it in BuiltInCryptoProv; later calls skip both steps and
		/// return the stored instance.
		/// </summary>
		public static SBCryptoProv.TElCustomCryptoProvider BuiltInCryptoProvider()
		{
			if (BuiltInCryptoProv == null)
			{
				BuiltInCryptoProv = new TElBuiltInCryptoProvider();
				SBUtils.__Global.RegisterGlobalObject(BuiltInCryptoProv);
			}
			return BuiltInCryptoProv;
		}
		
		/// <summary>
		/// Builds a container with two keys, two objects and one attribute, protects everything,
		/// saves it to the fixed file path, reloads it and throws if CompareContainers reports a
		/// difference; both containers are freed in finally blocks even when an exception is
		/// thrown.
		/// </summary>
		public static void TestFileKeyContainer()
		{
			const string TestFile1 = "D:\\Projects\\SecureBlackbox\\Debug\\CryptoProvStorages\\files\\01-unencrypted.ks";
			
			TElBuiltInCryptoKeyContainerFile CorrectContainer = new TElBuiltInCryptoKeyContainerFile(BuiltInCryptoProvider());
			object tempObject2 = null;
			try
			{
				TElBuiltInCryptoKeyContainerFile ReadContainer;
				int I;
				
				// Sets the container's default protection from three numeric identifiers and then
				// locks it with a password; this default protection's ProtType is one of the
				// values CompareContainers checks.
				CorrectContainer.DefProtectionInfo.InitPassword(29266, 28679, 28932);
				CorrectContainer.DefProtectionInfo.Lock("password", "Very secret password");
				I = CorrectContainer.AddKey();
				// Each unprotected attribute is an OID, a UTF-8 value and a number passed through
				// as given; the second key reuses the same two OIDs with different values.
				CorrectContainer[I].UnprotAttributes.Add(SBStrUtils.__Global.StrToOID("1.2.3.4"), SBStrUtils.__Global.StrToUTF8("1.2.3.4"), 12);
				CorrectContainer[I].UnprotAttributes.Add(SBStrUtils.__Global.StrToOID("1.2.3.6"), SBStrUtils.__Global.StrToUTF8("1.2.3.6"), 12 + 7);
				CorrectContainer[I].EncapsulatedKey.KeyType = SB_CKSF_KEYTYPE_PUBLICKEY;
				CorrectContainer[I].EncapsulatedKey.Algorithm = 28677;
				CorrectContainer[I].EncapsulatedKey.Value = SBUtils.__Global.BytesOfString("1111111111111111");
				// The first key gets the default protection and then a separate password
				// protection on its InnerElement, locked with its own password, so this key
				// carries a nested chain of elements that GetFinalElement must walk.
				CorrectContainer[I].EncapsulatedKey.AddDefaultProtection();
				CorrectContainer[I].EncapsulatedKey.InnerElement.AddPasswordProtection(29266, 28678, 28929);
				CorrectContainer[I].EncapsulatedKey.InnerElement.Protection.Lock("password", "Not so secret");
				I = CorrectContainer.AddKey();
				CorrectContainer[I].UnprotAttributes.Add(SBStrUtils.__Global.StrToOID("1.2.3.4"), SBStrUtils.__Global.StrToUTF8("1.2.3.8"), 12);
				CorrectContainer[I].UnprotAttributes.Add(SBStrUtils.__Global.StrToOID("1.2.3.6"), SBStrUtils.__Global.StrToUTF8("1.2.3.9"), 12 + 7);
				CorrectContainer[I].EncapsulatedKey.KeyType = SB_CKSF_KEYTYPE_PRIVATEKEY;
				CorrectContainer[I].EncapsulatedKey.Algorithm = 29697;
				CorrectContainer[I].EncapsulatedKey.Value = SBUtils.__Global.BytesOfString("22222222222222222222222222222222222222222222222222222222222222222222222222");
				// The second key gets only the default protection, so its chain holds fewer layers
				// than the first key's.
				CorrectContainer[I].EncapsulatedKey.AddDefaultProtection();
				I = CorrectContainer.AddObject();
				CorrectContainer.get_Objects(I).UnprotAttributes.Add(SBStrUtils.__Global.StrToOID("1.3.3.4"), SBStrUtils.__Global.StrToUTF8("1.3.3.4"), 12);
				CorrectContainer.get_Objects(I).UnprotAttributes.Add(SBStrUtils.__Global.StrToOID("1.3.3.6"), SBStrUtils.__Global.StrToUTF8("1.3.3.6"), 12);
				CorrectContainer.get_Objects(I).EncapsulatedObject.ObjectType = SBStrUtils.__Global.StrToUTF8("objecttype1");
				CorrectContainer.get_Objects(I).EncapsulatedObject.ObjectData = SBStrUtils.__Global.StrToUTF8("objectdata1");
				CorrectContainer.get_Objects(I).EncapsulatedObject.AddDefaultProtection();
				I = CorrectContainer.AddObject();
				CorrectContainer.get_Objects(I).UnprotAttributes.Add(SBStrUtils.__Global.StrToOID("1.3.3.4"), SBStrUtils.__Global.StrToUTF8("1.3.3.4"), 12);
				CorrectContainer.get_Objects(I).UnprotAttributes.Add(SBStrUtils.__Global.StrToOID("1.3.3.6"), SBStrUtils.__Global.StrToUTF8("1.3.3.6"), 12);
				CorrectContainer.get_Objects(I).EncapsulatedObject.ObjectType = SBStrUtils.__Global.StrToUTF8("objecttype2");
				CorrectContainer.get_Objects(I).EncapsulatedObject.ObjectData = SBStrUtils.__Global.StrToUTF8("objectdata2");
				CorrectContainer.get_Objects(I).EncapsulatedObject.AddDefaultProtection();
				I = CorrectContainer.AddAttribute();
				CorrectContainer.get_Attributes(I).UnprotAttributes.Add(SBStrUtils.__Global.StrToOID("1.4.3.4"), SBStrUtils.__Global.StrToUTF8("1.4.3.4"), 12);
				CorrectContainer.get_Attributes(I).UnprotAttributes.Add(SBStrUtils.__Global.StrToOID("1.4.3.7"), SBStrUtils.__Global.StrToUTF8("1.4.3.7"), 12);
				CorrectContainer.get_Attributes(I).EncapsulatedAttribute.Attributes.Add(SBStrUtils.__Global.StrToOID("1.5.5.1"), SBStrUtils.__Global.StrToOID("1.5.5.1"), 12);
				CorrectContainer.get_Attributes(I).EncapsulatedAttribute.Attributes.Add(SBStrUtils.__Global.StrToOID("1.5.5.2"), SBStrUtils.__Global.StrToOID("1.5.5.2"), 12);
				CorrectContainer.get_Attributes(I).EncapsulatedAttribute.AddDefaultProtection();
				// Every element is protected before the save, so the loaded container has to be
				// unprotected again, which GetFinalElement does, before contents can be compared.
				CorrectContainer.ProtectAll(true);
				
				CorrectContainer.SaveToFile(TestFile1);
				// Read the container, compare contents.
				
				ReadContainer = new TElBuiltInCryptoKeyContainerFile(BuiltInCryptoProvider());
				try
				{
					// The container is loaded from the file just written, so the test depends on
					// SaveToFile and LoadFromFile agreeing on the format.
					ReadContainer.LoadFromFile(TestFile1);
					if (!CompareContainers(CorrectContainer, ReadContainer))
						throw new System.Exception("Saved and loaded containers differ (unprotected)");
				}
				finally
				{
					// FreeAndNil takes an object by ref, so the typed local is copied into
					// tempObject2, freed there, and the resulting value is cast back into the
					// local.
					tempObject2 = ReadContainer;
					SBUtils.__Global.FreeAndNil(ref tempObject2);
					ReadContainer = (TElBuiltInCryptoKeyContainerFile)(tempObject2);
				}
			}
			finally
			{
				tempObject2 = CorrectContainer;
				SBUtils.__Global.FreeAndNil(ref tempObject2);
				CorrectContainer = (TElBuiltInCryptoKeyContainerFile)(tempObject2);
			}
		}
		
		/// <summary>
		/// Returns false at the first difference and true only when all checks pass. The order is
		/// container UID, default protection type, then for keys, objects and attributes in turn:
		/// the count, and for each element its protection type, its unprotected attributes and its
		/// final content. Because GetFinalElement unprotects elements, the comparison changes the
		/// protection state of both containers.
		/// </summary>
		public static bool CompareContainers(TElBuiltInCryptoKeyContainerFile Container1, TElBuiltInCryptoKeyContainerFile Container2)
		{
			bool Result = false;
			int I;
			TElBuiltInCryptoKeyContainerFileEncapsulatedKey Key1;
			TElBuiltInCryptoKeyContainerFileEncapsulatedKey Key2;
			TElBuiltInCryptoKeyContainerFileEncapsulatedObject Obj1;
			TElBuiltInCryptoKeyContainerFileEncapsulatedObject Obj2;
			TElBuiltInCryptoKeyContainerFileEncapsulatedAttribute Attr1;
			TElBuiltInCryptoKeyContainerFileEncapsulatedAttribute Attr2;
			
			if (!SBUtils.__Global.CompareContent(Container1.ContainerUID, Container2.ContainerUID))
				return Result;
			if (Container1.DefProtectionInfo.ProtType != Container2.DefProtectionInfo.ProtType)
				return Result;
			if (Container1.KeyCount != Container2.KeyCount)
				return Result;
			for (I = 0; I < Container1.KeyCount; I++)
			{
				if (Container1[I].EncapsulatedElement.Protection.ProtType != Container2[I].EncapsulatedElement.Protection.ProtType)
					return Result;
				// Containment is checked in both directions, so the two attribute sets must match
				// regardless of order, and neither may hold an attribute the other lacks.
				if (!Container1[I].UnprotAttributes.Contains(Container2[I].FUnprotAttributes, false) || !Container2[I].UnprotAttributes.Contains(Container1[I].FUnprotAttributes, false))
					return Result;
				// Get final encapsulated elements of both containers.
				Key1 = GetFinalElement(Container1[I]) as TElBuiltInCryptoKeyContainerFileEncapsulatedKey;
				Key2 = GetFinalElement(Container2[I]) as TElBuiltInCryptoKeyContainerFileEncapsulatedKey;
				// Compare
				if (Key1.KeyType != Key2.KeyType || Key1.Algorithm != Key2.Algorithm || !SBUtils.__Global.CompareContent(Key1.Value, Key2.Value))
					return Result;
			}
			if (Container1.ObjectCount != Container2.ObjectCount)
				return Result;
			for (I = 0; I < Container1.ObjectCount; I++)
			{
				if (Container1.get_Objects(I).EncapsulatedElement.Protection.ProtType != Container2.get_Objects(I).EncapsulatedElement.Protection.ProtType)
					return Result;
				if (!Container1.get_Objects(I).UnprotAttributes.Contains(Container2.get_Objects(I).FUnprotAttributes, false) || !Container2.get_Objects(I).UnprotAttributes.Contains(Container1.get_Objects(I).FUnprotAttributes, false))
					return Result;
				// Get final encapsulated elements of both containers.
				Obj1 = GetFinalElement(Container1.get_Objects(I)) as TElBuiltInCryptoKeyContainerFileEncapsulatedObject;
				Obj2 = GetFinalElement(Container2.get_Objects(I)) as TElBuiltInCryptoKeyContainerFileEncapsulatedObject;
				// Compare
				if (!SBUtils.__Global.CompareContent(Obj1.ObjectType, Obj2.ObjectType) || !SBUtils.__Global.CompareContent(Obj1.ObjectData, Obj2.ObjectData))
					return Result;
			}
			if (Container1.AttributeCount != Container2.AttributeCount)
				return Result;
			for (I = 0; I < Container1.AttributeCount; I++)
			{
				if (Container1.get_Attributes(I).EncapsulatedElement.Protection.ProtType != Container2.get_Attributes(I).EncapsulatedElement.Protection.ProtType)
					return Result;
				if (!Container1.get_Attributes(I).UnprotAttributes.Contains(Container2.get_Attributes(I).FUnprotAttributes, false) || !Container2.get_Attributes(I).UnprotAttributes.Contains(Container1.get_Attributes(I).FUnprotAttributes, false))
					return Result;
				// Get final encapsulated elements of both containers.
				Attr1 = GetFinalElement(Container1.get_Attributes(I)) as TElBuiltInCryptoKeyContainerFileEncapsulatedAttribute;
				Attr2 = GetFinalElement(Container2.get_Attributes(I)) as TElBuiltInCryptoKeyContainerFileEncapsulatedAttribute;
				// Compare
				if (!Attr1.Attributes.Contains(Attr2.Attributes, false) || !Attr2.Attributes.Contains(Attr1.Attributes, false))
					return Result;
			}
			
			return true;
		}
		
		/// <summary>
		/// Maps a mode to its integer code. Code 5 is never produced, and any mode without a case,
		/// cmDefault included, maps to 0.
		/// </summary>
		internal static int ConvertSymmetricCipherMode(SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode Mode)
		{
			int result;
			switch (Mode)
			{
				case SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode.cmECB : 
					result = 1;
					break;
				
				case SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode.cmCBC : 
					result = 2;
					break;
				
				case SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode.cmCFB8 : 
					result = 3;
					break;
				
				case SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode.cmCTR : 
					result = 4;
					break;
				
				case SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode.cmCCM : 
					result = 6;
					break;
				
				case SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode.cmGCM : 
					result = 7;
					break;
				
				case SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode.cmAEADChaCha20Poly1305 : 
					result = 8;
					break;
				
				default : 
					result = 0;
					break;
				
			}
			return result;
		}
		
		/// <summary>
		/// Inverse of the mapping above, with cases listed in a different order. Codes 0 and 5 and
		/// any unlisted code become cmDefault, so a mode that was stored as 0 comes back as
		/// cmDefault.
		/// </summary>
		internal static SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode ConvertSymmetricCipherMode(int Mode)
		{
			SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode result;
			switch (Mode)
			{
				case 1 : 
					result = SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode.cmECB;
					break;
				
				case 2 : 
					result = SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode.cmCBC;
					break;
				
				case 4 : 
					result = SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode.cmCTR;
					break;
				
				case 3 : 
					result = SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode.cmCFB8;
					break;
				
				case 6 : 
					result = SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode.cmCCM;
					break;
				
				case 7 : 
					result = SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode.cmGCM;
					break;
				
				case 8 : 
					result = SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode.cmAEADChaCha20Poly1305;
					break;
				
				default : 
					result = SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode.cmDefault;
					break;
				
			}
			return result;
		}
		
		/// <summary>
		/// cpPKCS5 maps to 1 and cpANSIX923 to 2; every other padding, cpNone included, maps to 0.
		/// </summary>
		internal static int ConvertSymmetricCipherPadding(SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCipherPadding Padding)
		{
			int result;
			switch (Padding)
			{
				case SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCipherPadding.cpPKCS5 : 
					result = 1;
					break;
				
				case SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCipherPadding.cpANSIX923 : 
					result = 2;
					break;
				
				default : 
					result = 0;
					break;
				
			}
			return result;
		}
		
		/// <summary>
		/// Inverse of the padding mapping: 1 and 2 map back to their paddings, while 0 or any other
		/// value gives cpNone.
		/// </summary>
		internal static SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCipherPadding ConvertSymmetricCipherPadding(int Padding)
		{
			SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCipherPadding result;
			switch (Padding)
			{
				case 1 : 
					result = SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCipherPadding.cpPKCS5;
					break;
				
				case 2 : 
					result = SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCipherPadding.cpANSIX923;
					break;
				
				default : 
					result = SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCipherPadding.cpNone;
					break;
				
			}
			return result;
		}
		
		/// <summary>
		/// Starts at the element's FEncapsulatedElement and follows InnerElement until it reaches
		/// null, returning the last non-null element, or null when there is no encapsulated element
		/// at all. For example, the test's first key has an outer element and an inner
		/// password-protected one, so the walk ends on the inner element.
		/// </summary>
		internal static TElBuiltInCryptoKeyContainerFileEncapsulatedElement GetFinalElement(TElBuiltInCryptoKeyContainerFileElementInfo Key)
		{
			TElBuiltInCryptoKeyContainerFileEncapsulatedElement Result = Key.FEncapsulatedElement;
			TElBuiltInCryptoKeyContainerFileEncapsulatedElement Current = Result;
			
			while (true)
			{
				if (Current == null)
					break;
				
				// Each protected element is unprotected before its InnerElement is read, and stays
				// unprotected afterwards, so calling this changes the element chain it walks.
				if (Current.IsProtected)
					Current.Unprotect();
				
				Result = Current;
				Current = Current.InnerElement;
			}
			return Result;
		}
	}
	
	/// <summary>
	/// Exposes the same static members through the name Unit; it declares no members of its own.
	/// </summary>
	[ComVisible(true)]
	public class Unit : __Global
	{
	}
#endregion
}
