/*
 * Creates public key crypto objects and key material objects, handing each new object the crypto
 * provider and optional provider manager given at construction. Crypto objects come from a list of
 * metaclasses that the constructor fills with the default algorithms and that RegisterClass can
 * extend. CreateInstance and IsAlgorithmSupported scan that list in registration order and use the
 * first metaclass reporting support for an OID or algorithm constant. Key material is built either
 * by probing raw bytes as RSA, then DSA, then EC, or by switching on a normalized algorithm
 * constant.
 */
using System;
using System.Collections;
using System.IO;
using SBTypes;
using System.Runtime.InteropServices;

using System.Security.Cryptography.X509Certificates;

using System.Runtime.CompilerServices;
using SBUtils;
using Unit = SBPublicKeyCrypto;
using SBCryptoProv;

namespace SBPublicKeyCrypto
{
	/// <summary>
	/// The cryptographic factory.
	/// </summary>
	///<remarks>
	/// The class creates public key cryptographic objects and key materials
	/// for the registered algorithm classes.
	/// </remarks>
	[PopulateAsyncMethods(true)]
	[ComVisible(true)]
	public class TElPublicKeyCryptoFactory : TSBDisposableBase
	{
		/// <summary>
		/// Algorithm constants matched in the CreateKeyInstance switches after
		/// NormalizeAlgorithmConstant; they must equal the values that normalization produces, or
		/// the switch falls to the default and returns null.
		/// </summary>
		private const int SB_ALGORITHM_PKEY_RSA = 29697;
		private const int SB_ALGORITHM_PKEY_DSA = 29698;
		private const int SB_ALGORITHM_PKEY_ELGAMAL = 29699;
		private const int SB_ALGORITHM_PKEY_GOST_R3410_1994 = 29700;
		private const int SB_ALGORITHM_PKEY_EC = 29701;
		private const int SB_ALGORITHM_PKEY_ECDH = 29702;
		private const int SB_ALGORITHM_PKEY_DH = 29703;
		private const int SB_ALGORITHM_PKEY_GOST_R3410_2001 = 29706;
		private const int SB_ALGORITHM_PKEY_EDDSA = 29707;

		/// <summary>
		/// Order here is lookup priority: CreateInstance stops at the first class whose
		/// IsAlgorithmSupported returns true, so a class registered later only handles algorithms
		/// none of these claim.
		/// </summary>
		void RegisterDefaultClasses()
		{
			RegisterClass(TElRSAPublicKeyCrypto.MetaClass.Instance);
			RegisterClass(TElDSAPublicKeyCrypto.MetaClass.Instance);
			RegisterClass(TElDHPublicKeyCrypto.MetaClass.Instance);
			RegisterClass(TElElGamalPublicKeyCrypto.MetaClass.Instance);
			RegisterClass(TElECDSAPublicKeyCrypto.MetaClass.Instance);
			RegisterClass(TElGOST94PublicKeyCrypto.MetaClass.Instance);
            RegisterClass(TElGOST2001PublicKeyCrypto.MetaClass.Instance);
        }

		TElPublicKeyCrypto.MetaClass GetRegisteredClass(int Index)
		{
			// Uses an as cast, so an entry that is not a TElPublicKeyCrypto.MetaClass yields null;
			// an out-of-range Index throws from ArrayList.
			return FRegisteredClasses[Index] as Unit.TElPublicKeyCrypto.MetaClass;
		}

		int GetRegisteredClassCount()
		{
			return FRegisteredClasses.Count;
		}

		/// <summary>
		/// Holds metaclass entries in registration order; the scans below cast every entry
		/// directly, which works because RegisterClass only accepts TElPublicKeyCrypto.MetaClass
		/// values.
		/// </summary>
		private ArrayList FRegisteredClasses;
		
		/// <summary>
		/// Passed to every crypto object and key material created here; it is null when the
		/// constructor's default argument is used.
		/// </summary>
		private TElCustomCryptoProvider FCryptoProvider;
		private TElCustomCryptoProviderManager FCryptoProviderManager;

		/// <summary>
		/// Creates an instance of the TElPublicKeyCryptoFactory class.
		/// </summary>
		/// <param name="CryptoProvider">Crypto provider assigned.</param>
		public TElPublicKeyCryptoFactory(TElCustomCryptoProvider CryptoProvider = null) : base()
		{
			// The list must exist before RegisterDefaultClasses adds to it. This form leaves
			// FCryptoProviderManager null, so objects created through it receive a null manager.
			FRegisteredClasses = new ArrayList();
			RegisterDefaultClasses();
			FCryptoProvider = CryptoProvider;
		}

		/// <summary>
		/// Same setup as the other constructor but also keeps a provider manager, which is passed
		/// to most created objects; TElGOST2001KeyMaterial in CreateKeyInstance(int) receives only
		/// the provider.
		/// </summary>
		public TElPublicKeyCryptoFactory(TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider) : base()
		{
			FRegisteredClasses = new ArrayList();
			RegisterDefaultClasses();
			FCryptoProvider = CryptoProvider;
			FCryptoProviderManager = Manager;
		}

		public override void Destroy()
		{
            // FreeAndNil takes a ref object, so the ArrayList field is copied into an object
            // variable, freed through it, and the result is written back to the field.
            object TempObj = FRegisteredClasses;
            SBUtils.__Global.FreeAndNil(ref TempObj);
            FRegisteredClasses = (ArrayList)TempObj;
			base.Destroy();
		}

		/// <summary>
		/// Creates a new instance of a key (public or secret), checking all registered classes.
		/// </summary>
		/// <param name="Buffer">Contains an array of bytes to create a key instance using DER encoding.</param>
		/// <param name="Index">Index in buffer that indicates the beginning of the key instance.</param>
		/// <param name="Size">The number of bytes of key data in the buffer.</param>
		/// <param name="Password">The passphrase to be supplied for decryption key.</param>
		/// <returns>Depending on the type detected in the array of bytes, an instance of TElRSAKeyMaterial, TElDSAKeyMaterial, TElECKeyMaterial, or null.</returns>
		public TElPublicKeyMaterial CreateKeyInstance(byte[] Buffer, int Index, int Size, string Password = "")
		{
			// Probes the bytes as RSA, then DSA, then EC, and returns the first type that loads.
			// For each type the secret form is tried before the public form, so a buffer that
			// loads as a secret key is never reread as a public one. A candidate that fails both
			// loads is freed before the next type is tried.
			TElPublicKeyMaterial result = new TElRSAKeyMaterial(FCryptoProviderManager, FCryptoProvider);

			try
			{
				((result as TElRSAKeyMaterial).Passphrase) = Password;
				try
				{
					result.LoadSecret(Buffer, Index, Size);
				}
				catch (Exception E)
				{
                    // A true result from DefaultExceptionHandler rethrows instead of falling back
                    // to LoadPublic; the rethrown exception then reaches the outer catch, which
                    // consults the handler again.
                    if (SBUtils.__Global.DefaultExceptionHandler(E))
                        throw;
                    result.LoadPublic(Buffer, Index, Size);
				}
				return result;
			}
			catch (Exception E)
			{  
                if (SBUtils.__Global.DefaultExceptionHandler(E))
                    throw;
                // Frees the failed RSA candidate; the variable is reassigned with a new DSA object
                // right after, so the cleared value is never used.
                object TempObj = result;
                SBUtils.__Global.FreeAndNil(ref TempObj);
                result = (TElPublicKeyMaterial)TempObj;
			}
			result = new TElDSAKeyMaterial(FCryptoProviderManager, FCryptoProvider);
			try
			{
                ((result as TElDSAKeyMaterial).Passphrase) = Password;
                try
                {
                    result.LoadSecret(Buffer, Index, Size);
                }
                catch (Exception E)
                {
                    if (SBUtils.__Global.DefaultExceptionHandler(E))
                        throw;
                    result.LoadPublic(Buffer, Index, Size);
                }
                return result;
			}
			catch (Exception E)
			{  
                if (SBUtils.__Global.DefaultExceptionHandler(E))
                    throw;
                object TempObj = result;
                SBUtils.__Global.FreeAndNil(ref TempObj);
                result = (TElPublicKeyMaterial)TempObj;
			}
			// EC is tried last, so a buffer that loads as RSA or DSA never reaches it.
			result = new TElECKeyMaterial(FCryptoProviderManager, FCryptoProvider);
			try
			{
                try
                {
                    result.LoadSecret(Buffer, Index, Size);
                }
                catch (Exception E)
                {
                    if (SBUtils.__Global.DefaultExceptionHandler(E))
                        throw;
                    result.LoadPublic(Buffer, Index, Size);
                }
                return result;
			}
			catch (Exception E)
			{  
                if (SBUtils.__Global.DefaultExceptionHandler(E))
                    throw;
                object TempObj = result;
                SBUtils.__Global.FreeAndNil(ref TempObj);
                result = (TElPublicKeyMaterial)TempObj;
			}
			// Reached only when the handler let all three attempts fail without rethrowing.
			return null;
		}

		public TElPublicKeyMaterial CreateKeyInstance(Stream Stream, string Password = "", int Count = 0)
		{
            byte[] Buffer = null;

            // Count 0 means read everything from the current position to the end; for example,
            // Length 100 and Position 40 give Count 60. This path reads Length and Position, so it
            // needs a stream that supports them.
            if (Count == 0)
                Count = (int)(Stream.Length - Stream.Position);
            SBUtils.__Global.SetLength(ref Buffer, Count);
			// Read may return fewer bytes than requested, so Count is replaced with the number
			// actually read, and only that prefix is parsed.
			Count = Stream.Read(Buffer, 0, Count);
			TElPublicKeyMaterial result = CreateKeyInstance(Buffer, 0, Count, Password);
			SBUtils.__Global.ReleaseArray(ref Buffer);
			return result;
		}

		/// <summary>
		/// Creates an instance of a public-key material depending on the parameter supplied.
		/// </summary>
		/// <param name="Alg">The public key algorithm: RSA, DSA, DH, ElGamal, EC, EdDSA, GOST R 34.10-1994 or GOST R 34.10-2001.</param>
		/// <returns> Returns an instance of the matching key material class, or null.</returns>
		public TElPublicKeyMaterial CreateKeyInstance(int Alg)
		{
			// The constant is normalized before matching, so only normalized values need cases
			// here; an unmatched value returns null rather than throwing.
			Alg = SBConstants.__Global.NormalizeAlgorithmConstant(Alg);
			switch (Alg)
			{
				case SB_ALGORITHM_PKEY_RSA:
					return new Unit.TElRSAKeyMaterial(FCryptoProviderManager, FCryptoProvider);
				case SB_ALGORITHM_PKEY_DSA:
					return new Unit.TElDSAKeyMaterial(FCryptoProviderManager, FCryptoProvider);
				case SB_ALGORITHM_PKEY_DH:
					return new Unit.TElDHKeyMaterial(FCryptoProviderManager, FCryptoProvider);
				case SB_ALGORITHM_PKEY_ELGAMAL:
					return new Unit.TElElGamalKeyMaterial(FCryptoProviderManager, FCryptoProvider);
				case SB_ALGORITHM_PKEY_GOST_R3410_2001:
					return new Unit.TElGOST2001KeyMaterial(FCryptoProvider);
                case SB_ALGORITHM_PKEY_EC:
				// EC and ECDH share one material class, and the algorithm constant itself is not
				// passed to the object created here.
				case SB_ALGORITHM_PKEY_ECDH:
					return new Unit.TElECKeyMaterial(FCryptoProviderManager, FCryptoProvider);
                case SB_ALGORITHM_PKEY_EDDSA:
                    return new Unit.TElEdDSAKeyMaterial(FCryptoProviderManager, FCryptoProvider);
                case SB_ALGORITHM_PKEY_GOST_R3410_1994:
					return new Unit.TElGOST94KeyMaterial(FCryptoProviderManager, FCryptoProvider);
				default:
					return null;
			}
		}

		public TElPublicKeyMaterial CreateKeyInstance(TElCustomCryptoKey Key)
		{
			// Same mapping as CreateKeyInstance(int), but the material is built around an existing
			// key object; Key must be non-null because its Algorithm is read first.
			switch (SBConstants.__Global.NormalizeAlgorithmConstant(Key.Algorithm))
			{
				case SB_ALGORITHM_PKEY_RSA:
					return new Unit.TElRSAKeyMaterial(Key, FCryptoProvider);
				case SB_ALGORITHM_PKEY_DSA:
					return new Unit.TElDSAKeyMaterial(Key, FCryptoProvider);
				case SB_ALGORITHM_PKEY_DH:
					return new Unit.TElDHKeyMaterial(Key, FCryptoProvider);
				case SB_ALGORITHM_PKEY_ELGAMAL:
					return new Unit.TElElGamalKeyMaterial(Key, FCryptoProvider);
				case SB_ALGORITHM_PKEY_EC:
				case SB_ALGORITHM_PKEY_ECDH:
					return new Unit.TElECKeyMaterial(Key, FCryptoProvider);
                case SB_ALGORITHM_PKEY_EDDSA:
                    return new Unit.TElEdDSAKeyMaterial(Key, FCryptoProvider);
                case SB_ALGORITHM_PKEY_GOST_R3410_1994:
					return new Unit.TElGOST94KeyMaterial(Key, FCryptoProvider);
				case SB_ALGORITHM_PKEY_GOST_R3410_2001:
					return new Unit.TElGOST2001KeyMaterial(Key, FCryptoProvider);
                default:
					return null;
			}
		}

		/// <summary>
		/// Registers a class by its metaclass instance.
		/// </summary>
		/// <param name="Cls">The metaclass of the public key crypto class to be added.</param>
		public void RegisterClass(TElPublicKeyCrypto.MetaClass Cls)
		{
			// Appends without checking for duplicates; since scans stop at the first match, a
			// class added here is consulted only after the default classes and any earlier
			// registrations.
			FRegisteredClasses.Add(Cls);
		}


		public TElPublicKeyCrypto CreateInstance(byte[] OID)
		{
			TElPublicKeyCrypto result = null;
			// Linear scan in registration order that returns null when no class supports the OID.
			// The match is created with @new and cast with as, so a metaclass whose @new returned
			// another type would also give null.
			for (int i = 0; i <= FRegisteredClasses.Count - 1; i++)
			{
				Unit.TElPublicKeyCrypto.MetaClass C = (Unit.TElPublicKeyCrypto.MetaClass)(FRegisteredClasses[i]);
				if (C.IsAlgorithmSupported(OID))
				{
					result = C.@new(OID, FCryptoProviderManager, FCryptoProvider) as Unit.TElPublicKeyCrypto;
					break;
				}
			}
			return result;
		}

		public TElPublicKeyCrypto CreateInstance(int Alg)
		{
			TElPublicKeyCrypto result = null;
			// Same first-match scan, keyed by an algorithm constant instead of an OID.
			for (int i = 0; i <= FRegisteredClasses.Count - 1; i++)
			{
				Unit.TElPublicKeyCrypto.MetaClass C = (Unit.TElPublicKeyCrypto.MetaClass)(FRegisteredClasses[i]);
				if (C.IsAlgorithmSupported(Alg))
				{
					result = C.@new(Alg, FCryptoProviderManager, FCryptoProvider) as Unit.TElPublicKeyCrypto;
					break;
				}
			}
			return result;
		}

		/// <summary>
		/// Answers whether CreateInstance(OID) would find a class, using the identical scan without
		/// creating an object.
		/// </summary>
		public bool IsAlgorithmSupported(byte[] OID)
		{
			bool result = false;
			for (int i = 0; i <= FRegisteredClasses.Count - 1; i++)
			{
				Unit.TElPublicKeyCrypto.MetaClass C = (Unit.TElPublicKeyCrypto.MetaClass)(FRegisteredClasses[i]);
				if (C.IsAlgorithmSupported(OID))
				{
					result = true;
					break;
				}
			}
			return result;
		}

		public bool IsAlgorithmSupported(int Alg)
		{
			bool result = false;
			for (int i = 0; i <= FRegisteredClasses.Count - 1; i++)
			{
				Unit.TElPublicKeyCrypto.MetaClass C = (Unit.TElPublicKeyCrypto.MetaClass)(FRegisteredClasses[i]);
				if (C.IsAlgorithmSupported(Alg))
				{
					result = true;
					break;
				}
			}
			return result;
		}
	
		/// <summary>
		/// Indicates the index'th registered class.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("RegisteredClasses")]
		public TElPublicKeyCrypto.MetaClass this[int Index]
		{
			// The IndexerName attribute above gives this indexer the property name
			// RegisteredClasses in compiled metadata, which other .NET languages see.
			get { return GetRegisteredClass(Index); }
		}

		/// <summary>
		/// Indicates the number of registered classes.
		/// </summary>
		public int RegisteredClassCount
		{
			get { return GetRegisteredClassCount(); }
		}
	}
}
