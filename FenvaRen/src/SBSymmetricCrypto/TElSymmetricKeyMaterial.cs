using System;
using System.Security.Cryptography;
using System.Runtime.InteropServices;
using SBConstants;
using SBUtils;
using SBTypes;
using SBCryptoProv;
using SBStrUtils;


using SBPKCS5;

using SBScrypt;

using SBBCrypt;

namespace SBSymmetricCrypto
{
	/// <summary>
	/// Symmetric-specific key material
	/// </summary>
[SBTypes.PopulateAsyncMethods(true)]
[System.Runtime.InteropServices.ComVisible(true)]
	public class TElSymmetricKeyMaterial : SBCustomCrypto.TElKeyMaterial
	{
		internal IntPtr FWin32Handle;
		internal IntPtr FWin32Prov;

		internal void SetKey(byte[] Value)
		{
			// Stores a clone so that later changes or releases of the caller's array do not alter
			// the key.
			FCryptoKey.Value = SBUtils.__Global.CloneArray(Value);
		}

		internal void SetIV(byte[] Value)
		{
			// Stores a clone for the same reason as SetKey.
			FCryptoKey.IV = SBUtils.__Global.CloneArray(Value);
		}

		/// <summary>
		/// Returns the stored array itself, so a caller that modifies it changes the key in place.
		/// </summary>
		internal byte[] GetKey() { return FCryptoKey.Value; }

		internal byte[] GetIV()
		{
			return FCryptoKey.IV;
		}

		protected override int GetBits() { return FCryptoKey.Bits; }

		protected override int GetAlgorithm() { return FCryptoKey.Algorithm; }

		/// <summary>
		/// Validity is always reported as true, whether or not a key value has been set.
		/// </summary>
		protected override bool GetValid() { return true; }

		protected void SetAlgorithm(int Value)
		{
			FCryptoKey.ChangeAlgorithm(Value);
		}

		/// <summary>
		/// The key is created in the given provider, or in the default provider of the given (or
		/// the global default) manager, as a generic symmetric key until an algorithm is set.
		/// </summary>
		public TElSymmetricKeyMaterial() : this((TElCustomCryptoProvider)null)
		{
		}

		public TElSymmetricKeyMaterial(TElCustomCryptoProvider Prov) : this(SBConstants.__Global.SB_ALGORITHM_CNT_SYMMETRIC, null, Prov)
		{
		}

		public TElSymmetricKeyMaterial(TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider Prov = null) : this(SBConstants.__Global.SB_ALGORITHM_CNT_SYMMETRIC, Manager, Prov)
		{
		}

		public TElSymmetricKeyMaterial(int Algorithm, TElCustomCryptoProvider Prov) : this(Algorithm, null, Prov)
		{
		}

		public TElSymmetricKeyMaterial(int Algorithm, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider Prov) : base()
		{
			if (Prov == null)
			{
				if (Manager == null)
					Manager = SBCryptoProvManager.__Global.DefaultCryptoProviderManager();
				Prov = Manager.DefaultCryptoProvider;
			}
			FProvider = Prov;
			FCryptoKey = FProvider.CreateKey(Algorithm, 0, (TElCPParameters)null);
		}

		/// <summary>
		/// Wraps an existing key; a null provider is taken from the key.
		/// </summary>
		public TElSymmetricKeyMaterial(TElCustomCryptoKey Key, TElCustomCryptoProvider Prov) : base(Key, Prov)
		{
		}

		public TElSymmetricKeyMaterial(TElCustomCryptoKey Key, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider Prov) : base(Key, Prov)
		{
		}

		/// <summary>
		/// Clears the key value and IV held by the underlying crypto key; the key object itself
		/// stays assigned.
		/// </summary>
		public virtual void Reset()
		{
			if (FCryptoKey != null)
				FCryptoKey.Reset();
		}

		public override void Destroy()
		{
			// Reset runs before the key is released so that state is cleared while the key object
			// still exists.
			Reset();
			if (FCryptoKey != null)
			{
				// The key is handed back to the provider that created it, which takes it by
				// reference.
				FCryptoKey.CryptoProvider.ReleaseKey(ref FCryptoKey);
			}
			FProvider = null;
			base.Destroy();
		}

		/// <summary>
		/// Generates a new key using the specified bit length.
		/// </summary>
		/// <param name="Bits">
		/// Specifies the length of the key in bits.
		/// </param>
		public override void Generate(int Bits)
		{
			FCryptoKey.Generate(Bits, null, null, null);
		}

		public virtual void GenerateIV(int Bits)
		{
			byte[] B;
			B = null;
			// Bits must be a whole number of bytes, so 64 passes and yields 8 bytes while 60
			// throws before any buffer is allocated.
			if ((Bits % 8) != 0)
				throw new EElSymmetricCryptoError("Invalid input block size");

			// Bits >> 3 is the byte count, for example 128 bits gives a 16-byte IV.
			SBUtils.__Global.SetLength(ref B, Bits >> 3);
			SBRandom.__Global.SBRndGenerate(B, 0, (Bits >> 3));
			// Assigning through the IV property stores a cloned copy, so later changes to B do not
			// reach the key.
			IV = B;
		}

		/// <summary>
		/// Derives key using the password and specific derivation algorithm.
		/// </summary>
		/// <param name="Bits">
		/// Specifies the length of the key.
		/// </param>
		/// <param name="Password">
		/// Specifies the password which will be used to derive key.
		/// </param>
		public void DeriveKey(int Bits, string Password)
		{
			// An empty salt is passed on, so the same password always yields the same key through
			// this overload.
			DeriveKey(Bits, Password, "");
		}

		/// <summary>
		/// Derives key using the password and specific derivation algorithm.
		/// </summary>
		/// <param name="Bits">
		/// Specifies the length of the key.
		/// </param>
		/// <param name="Password">
		/// Specifies the password which will be used to derive key.
		/// </param>
		/// <param name="Salt">
		/// Specifies the salt which will be used in key derivation function.
		/// </param>
		public void DeriveKey(int Bits, string Password, string Salt)
		{
			byte[] S;
			// The salt string is encoded as UTF-8 bytes, and the temporary copy is released once
			// the key has been set.
			S = SBStrUtils.__Global.StrToUTF8(Salt);
			DeriveKey(Bits, Password, S);
			SBUtils.__Global.ReleaseArray(ref S);
		}

		/// <summary>
		/// Derives key using the password and specific derivation algorithm.
		/// </summary>
		/// <param name="Bits">
		/// Specifies the length of the key.
		/// </param>
		/// <param name="Password">
		/// Specifies the password which will be used to derive key.
		/// </param>
		/// <param name="Salt">
		/// Specifies the salt which will be used in key derivation function.
		/// </param>
		public void DeriveKey(int Bits, string Password, byte[] Salt)
		{
			// Uses the global default iteration count, so keys derived through this overload
			// change if that default changes.
			DeriveKey(Bits, Password, Salt, __Global.G_DefDeriveKeyIterations);
		}

		/// <summary>
		/// Derives key using the password and specific derivation algorithm.
		/// </summary>
		/// <param name="Bits">
		/// Specifies the length of the key.
		/// </param>
		/// <param name="Password">
		/// Specifies the password which will be used to derive key.
		/// </param>
		/// <param name="Salt">
		/// Specifies the salt which will be used in key derivation function.
		/// </param>
		/// <param name="Iterations">
		/// Specifies number of iterations which will be used in key derivation function.
		/// </param>
		public void DeriveKey(int Bits, string Password, byte[] Salt, int Iterations)
		{
			byte[] KeyValue;

			// Always derives with PKCS#5 v2 and sets the result as the key; the local copy is
			// released because SetKey keeps its own clone.
			KeyValue = MetaClass.Instance.DeriveKeyMaterial(Bits, Password, Salt, Iterations, TSBKeyDerivationAlgorithm.kdaPKCS5v2);
			SetKey(KeyValue);
			SBUtils.__Global.ReleaseArray(ref KeyValue);
		}

		/// <summary>
		/// Derives key using the specified password and specific derivation algorithm.
		/// </summary>
		/// <param name="Bits">
		/// Specifies the length of the key.
		/// </param>
		/// <param name="Password">
		/// Specifies the password which will be used to derive key.
		/// </param>
		/// <param name="Salt">
		/// Specifies the salt which will be used in key derivation function.
		/// </param>
		/// <param name="Iterations">
		/// Specifies number of iterations which will be used in key derivation function.
		/// </param>
		/// <param name="HMACAlgorithm">
		/// Specifies algorithm which will be used as pseudo random number generator algorithm in PKCS5v2 algorithm.
		/// </param>
		public void DeriveKey(int Bits, string Password, byte[] Salt, int Iterations, int HMACAlgorithm)
		{
			byte[] KeyValue;

			KeyValue = MetaClass.Instance.DeriveKeyMaterial(Bits, Password, Salt, Iterations, TSBKeyDerivationAlgorithm.kdaPKCS5v2, HMACAlgorithm);
			SetKey(KeyValue);
			SBUtils.__Global.ReleaseArray(ref KeyValue);
		}

		/// <summary>
		/// Helper function which can be used to derive key material using the password and specific derivation algorithm.
		/// </summary>
		/// <param name="Bits">
		/// Specifies the length of the key.
		/// </param>
		/// <param name="Password">
		/// Specifies the password which will be used to derive key.
		/// </param>
		/// <param name="Salt">
		/// Specifies the salt which will be used in key derivation function.
		/// </param>
		/// <param name="Iterations">
		/// Specifies number of iterations which will be used in key derivation function.
		/// </param>
		/// <param name="Algorithm">
		/// Specifies key derivation algorithm which will be used.
		/// </param>
		/// <returns>
		/// Returns derived key material value.
		/// </returns>
		public static byte[] DeriveKeyMaterial(int Bits, string Password, byte[] Salt, int Iterations, TSBKeyDerivationAlgorithm Algorithm)
		{
	return TElSymmetricKeyMaterial.MetaClass.fInstance.DeriveKeyMaterial(Bits, Password, Salt, Iterations, Algorithm);
		}

		/// <summary>
		/// Helper function which can be used to derive key material using the password and specific derivation algorithm.
		/// </summary>
		/// <param name="Bits">
		/// Specifies the length of the key.
		/// </param>
		/// <param name="Password">
		/// Specifies the password which will be used to derive key.
		/// </param>
		/// <param name="Salt">
		/// Specifies the salt which will be used in key derivation function.
		/// </param>
		/// <param name="Iterations">
		/// Specifies number of iterations which will be used in key derivation function.
		/// </param>
		/// <param name="Algorithm">
		/// Specifies key derivation algorithm which will be used.
		/// </param>
		/// <param name="HMACAlgorithm">
		/// Specifies algorithm which will be used as pseudo random number generator algorithm in PKCS5v2 algorithm.
		/// </param>
		/// <returns>
		/// Returns derived key material value.
		/// </returns>
		public static byte[] DeriveKeyMaterial(int Bits, string Password, byte[] Salt, int Iterations, TSBKeyDerivationAlgorithm Algorithm, int HMACAlgorithm)
		{
	return TElSymmetricKeyMaterial.MetaClass.fInstance.DeriveKeyMaterial(Bits, Password, Salt, Iterations, Algorithm, HMACAlgorithm);
		}

		/// <summary>
		/// Loads the key from the memory buffer.
		/// </summary>
		/// <param name="Buffer">
		/// Specifies the buffer to load key from.
		/// </param>
		/// <param name="Index">
		/// Specifies the index of the first buffer element of the key value.
		/// </param>
		/// <param name="Size">
		/// Specifies the size of the key data in the buffer.
		/// </param>
		public virtual void Load(byte[] Buffer, int Index, int Size)
		{
			FCryptoKey.ImportSecret(Buffer, Index, Size, null);
		}

		/// <summary>
		/// Saves the key to the memory buffer.
		/// </summary>
		/// <param name="Buffer">
		/// Specifies the buffer to store key in.
		/// </param>
		/// <param name="Index">
		/// Specifies the index of the first buffer element to store key value at.
		/// </param>
		/// <param name="Size">
		/// Specifies the buffer size upon entry and size of actual key length upon exit.
		/// </param>
		public virtual void Save(ref byte[] Buffer, int Index, ref int Size)
		{
			FCryptoKey.ExportSecret(ref Buffer, Index, ref Size, null);
		}

		public override void Save(System.IO.Stream Stream)
		{
			byte[] B;
			B = null;
			int sz;
			sz = 0;
			Save(ref B, 0, ref sz);
			SBUtils.__Global.SetLength(ref B, sz);
			// The first call with a null buffer and zero size only reports the needed length in
			// sz; the buffer is sized from that and the second call writes the key. Skipping the
			// first call would pass an empty buffer to the export.
			Save(ref B, 0, ref sz);
			Stream.Write(B, 0, sz);
			SBUtils.__Global.ReleaseArray(ref B);
		}

		/// <summary>
		/// Win32 internal function for Crypto API.
		/// </summary>
		public bool ImportEncryptedSymmetricKeyWin32(byte[] EncryptedKey, int SymAlgorithm, int PKAlgorithm, byte[] SymAlgParams, IntPtr hProv, IntPtr hUserKey)
		{
			// Always returns false; no key is imported.
			return false;
		}

		public override void Persistentiate()
		{
			FCryptoKey.Persistentiate(null);
		}

		/// <summary>
		/// Specifies key material value.
		/// </summary>
		public byte[] Key
		{
			get { return GetKey(); }
			set { SetKey(value); }
		}

		/// <summary>
		/// Specifies IV (initialization vector).
		/// </summary>
		public byte[] IV
		{
			get { return GetIV(); }
			set { SetIV(value); }
		}

		/// <summary>
		/// Specifies the key algorithm.
		/// </summary>
		public int Algorithm
		{
			get { return GetAlgorithm(); }
			set { SetAlgorithm(value); }
		}

		/// <summary> Returns meta class for this object. </summary>
		public virtual MetaClass GetMetaClass() {
				return MetaClass.fInstance;
		}

		/// <summary> Provides access to static class members and constructors. </summary>
		public class MetaClass {

			/// <summary>
			/// A single shared metaclass instance serves all static DeriveKeyMaterial calls.
			/// </summary>
			internal static readonly MetaClass fInstance = new MetaClass();

			/// <summary> Creates instance of metaclass. </summary>
			public MetaClass() {

			}

			/// <summary> Returns instance of metaclass. </summary>
			public static MetaClass Instance
			{
				get { return fInstance; }
			}

			/// <summary> Returns class object for this metaclass. </summary>
			public virtual System.Type ActualType
			{
				get { return typeof(TElSymmetricKeyMaterial); }
			}

			public virtual Object @new(TElCustomCryptoProvider Prov)
			{
				return new TElSymmetricKeyMaterial(Prov);
			}

			public virtual Object @new(TElCustomCryptoKey Key, TElCustomCryptoProvider Prov)
			{
				return new TElSymmetricKeyMaterial(Key, Prov);
			}

			public virtual Object @new(TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider Prov)
			{
				return new TElSymmetricKeyMaterial(Manager, Prov);
			}

			public virtual Object @new(TElCustomCryptoKey Key, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider Prov)
			{
				return new TElSymmetricKeyMaterial(Key, Manager, Prov);
			}

			public virtual Object @new(int Algorithm, TElCustomCryptoProvider Prov)
			{
				return new TElSymmetricKeyMaterial(Algorithm, Prov);
			}

			public virtual Object @new(int Algorithm, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider Prov)
			{
				return new TElSymmetricKeyMaterial(Algorithm, Manager, Prov);
			}
			/// <summary>
			/// Helper function which can be used to derive key material using the password and specific derivation algorithm.
			/// </summary>
			/// <param name="Bits">
			/// Specifies the length of the key.
			/// </param>
			/// <param name="Password">
			/// Specifies the password which will be used to derive key.
			/// </param>
			/// <param name="Salt">
			/// Specifies the salt which will be used in key derivation function.
			/// </param>
			/// <param name="Iterations">
			/// Specifies number of iterations which will be used in key derivation function.
			/// </param>
			/// <param name="Algorithm">
			/// Specifies key derivation algorithm which will be used.
			/// </param>
			/// <returns>
			/// Returns derived key material value.
			/// </returns>
			public virtual byte[] DeriveKeyMaterial(int Bits, string Password, byte[] Salt, int Iterations, TSBKeyDerivationAlgorithm Algorithm)
			{
				// This overload fixes the pseudo random function to a default HMAC algorithm
				// identifier and routes through the six-argument overload, so an override of that
				// overload also affects this one.
				return Instance.DeriveKeyMaterial(Bits, Password, Salt, Iterations, Algorithm, 29441);
			}

			/// <summary>
			/// Helper function which can be used to derive key material using the password and specific derivation algorithm.
			/// </summary>
			/// <param name="Bits">
			/// Specifies the length of the key.
			/// </param>
			/// <param name="Password">
			/// Specifies the password which will be used to derive key.
			/// </param>
			/// <param name="Salt">
			/// Specifies the salt which will be used in key derivation function.
			/// </param>
			/// <param name="Iterations">
			/// Specifies number of iterations which will be used in key derivation function.
			/// </param>
			/// <param name="Algorithm">
			/// Specifies key derivation algorithm which will be used.
			/// </param>
			/// <param name="HMACAlgorithm">
			/// Specifies algorithm which will be used as pseudo random number generator algorithm in PKCS5v2 algorithm.
			/// </param>
			/// <returns>
			/// Returns derived key material value.
			/// </returns>
			public virtual byte[] DeriveKeyMaterial(int Bits, string Password, byte[] Salt, int Iterations, TSBKeyDerivationAlgorithm Algorithm, int HMACAlgorithm)
			{
				byte[] Result;
				Result = null;
				// An algorithm value not handled by any case leaves Result null, and null is
				// returned without an exception.
				switch (Algorithm)
				{
					case TSBKeyDerivationAlgorithm.kdaPKCS5v2:
						{
							TElPKCS5PBE FKeyValuePBE = new TElPKCS5PBE(28677, 28932, true);
							try
							{
								FKeyValuePBE.Salt = Salt;
								FKeyValuePBE.IterationCount = Iterations;
								FKeyValuePBE.PseudoRandomFunction = HMACAlgorithm;
								// The PKCS#5 object is freed in the finally block, so it is
								// released even when derivation throws.
								Result = FKeyValuePBE.DeriveKey(Password, Bits);
							}
							finally
							{
								object Obj = FKeyValuePBE;
								SBUtils.__Global.FreeAndNil(ref Obj);
								FKeyValuePBE = (TElPKCS5PBE)Obj;
							}

							break;
						}
					case TSBKeyDerivationAlgorithm.kdaBCrypt:
						{
							// The raw bcrypt output is at most 24 bytes, so requests above 192
							// bits are rejected before any work is done.
							if (Bits > 192)
								throw new EElBCryptException("BCrypt key derivation function output length is limited to 192 bits");

							byte[] PBT;
							PBT = SBStrUtils.__Global.StrToUTF8(Password);
							// For bcrypt the Iterations argument is passed through as the cost
							// value rather than as a plain round count.
							Result = TElBCrypt.EncryptRaw(Iterations, PBT, Salt);
							SBUtils.__Global.ReleaseArray(ref PBT);
							// A Bits value that is not a multiple of 8 is rounded down, so 100
							// bits gives 12 bytes of output.
							int KeyLen = Bits / 8;
							// The result is truncated only when it is longer than requested, for
							// example 128 bits keeps the first 16 of 24 bytes; a shorter or null
							// result is returned as it stands.
							if (KeyLen < (Result != null ? Result.Length : 0))
								Result = SBStrUtils.__Global.SBCopy(Result, 0, KeyLen);
							break;
						}
					case TSBKeyDerivationAlgorithm.kdaSCrypt:
						{
							// For scrypt Iterations is used as the N cost parameter, with block
							// size 8 and parallelism 1 fixed here; output length is Bits / 8
							// bytes, so 256 bits gives 32 bytes.
							Result = SBScrypt.__Global.scrypt(Password, Salt, (ulong)(Iterations), 8, 1, (uint)(Bits / 8));
							break;
						}
				}
				return Result;
			}
		}
	}

}
