using System;
using System.Collections;
using SBUtils;
using SBConstants;
using SBCryptoProv;
using SBMath;
using SBCryptoProvBuiltIn;

namespace SBCryptoProvBuiltInSym
{
	//
	// A factory class which is used to create instances of symmetric encryption
	// algorithm implementations.
	//
	
	[System.Runtime.InteropServices.ComVisible(true)]public class TElBuiltInSymmetricCryptoFactory : TSBDisposableBase
	{
		/// <summary>
		/// Holds metaclass instances in registration order. Every lookup scans from index 0 and
		/// stops at the first match, so order decides which class wins when two claim the same
		/// algorithm.
		/// </summary>
		protected internal ArrayList FRegisteredClasses;

		/// <summary>
		/// Registration order here is lookup priority. A class registered later through
		/// RegisterClass is only consulted when none of these defaults accepts the algorithm.
		/// </summary>
		protected internal virtual void RegisterDefaultClasses()
		{
            TElBuiltInSymmetricCryptoFactory _self = this;
			_self.RegisterClass(TElBuiltInAESSymmetricCrypto.MetaClass.Instance);
            
            _self.RegisterClass(TElBuiltInIdentitySymmetricCrypto.MetaClass.Instance);
            _self.RegisterClass(TElBuiltInBlowfishSymmetricCrypto.MetaClass.Instance);
            _self.RegisterClass(TElBuiltInTwofishSymmetricCrypto.MetaClass.Instance);
            _self.RegisterClass(TElBuiltInCAST128SymmetricCrypto.MetaClass.Instance);
            _self.RegisterClass(TElBuiltInRC2SymmetricCrypto.MetaClass.Instance);
            _self.RegisterClass(TElBuiltInRC4SymmetricCrypto.MetaClass.Instance);
            _self.RegisterClass(TElBuiltInSEEDSymmetricCrypto.MetaClass.Instance);
            _self.RegisterClass(TElBuiltInRabbitSymmetricCrypto.MetaClass.Instance);
            _self.RegisterClass(TElBuiltInDESSymmetricCrypto.MetaClass.Instance);
            _self.RegisterClass(TElBuiltIn3DESSymmetricCrypto.MetaClass.Instance);
            _self.RegisterClass(TElBuiltInCamelliaSymmetricCrypto.MetaClass.Instance);
            _self.RegisterClass(TElBuiltInSerpentSymmetricCrypto.MetaClass.Instance);
            _self.RegisterClass(TElBuiltInChaCha20SymmetricCrypto.MetaClass.Instance);
            _self.RegisterClass(TElBuiltInAEADChaCha20Poly1305SymmetricCrypto.MetaClass.Instance);
            _self.RegisterClass(TElBuiltInGOST28147SymmetricCrypto.MetaClass.Instance);
        }

		protected internal TElBuiltInSymmetricCrypto.MetaClass GetRegisteredClass(int Index)
		{
			// Yields null if the entry is not a symmetric metaclass. An index out of range throws
			// from the ArrayList.
			return FRegisteredClasses[Index] as TElBuiltInSymmetricCrypto.MetaClass;
		}

		protected internal int GetRegisteredClassCount()
		{
			return FRegisteredClasses.Count;
		}

		public  TElBuiltInSymmetricCryptoFactory() : base()
		{
			FRegisteredClasses = new ArrayList();
			// Defaults are registered in the constructor, so a new factory is never empty and can
			// create every built-in cipher at once.
			RegisterDefaultClasses();
		}

		public override void Destroy()
		{
			// FreeAndNil takes an object by reference, so the field goes through a temporary and
			// is written back as null afterwards.
			object tmpFRegisteredClasses = FRegisteredClasses;SBUtils.__Global.FreeAndNil(ref tmpFRegisteredClasses);FRegisteredClasses = (ArrayList)(tmpFRegisteredClasses);
			base.Destroy();
		}

		// Registers the given class in the list of symmetric encryption implementations that
		// can be created using this factory.
		public  void  RegisterClass(TElBuiltInSymmetricCrypto.MetaClass Cls)
		{
			// Duplicates are not checked, and the entry is appended at the end. A newly registered
			// class therefore cannot override a default that already accepts the same algorithm.
			FRegisteredClasses.Add(Cls);
		}

		/// <summary>
		/// This method returns an instance of TElBuiltInSymmetricCrypto implementation,
		/// which supports the specified algorithm OID and mode given
		/// (TElBuiltInSymmetricCrypto.MetaClass.IsAlgorithmSupported() returns true). Mode is set
		/// to cmDefault by default. If the algorithm is not supported, null is
		/// returned.
		/// </summary>
		public  TElBuiltInSymmetricCrypto CreateInstance(byte[] OID, TSBBuiltInSymmetricCryptoMode Mode = TSBBuiltInSymmetricCryptoMode.cmDefault)
		{
			TElBuiltInSymmetricCrypto l;
			TElBuiltInSymmetricCrypto R;
			int I;
			TElBuiltInSymmetricCrypto.MetaClass Cls;
			l = null;
			// Returns null when no class accepts the OID or when the list is empty. Exceptions
			// thrown by the chosen class's constructor propagate to the caller.
			for (I = 0; I < FRegisteredClasses.Count; I++)
			{
				Cls = FRegisteredClasses[I] as TElBuiltInSymmetricCrypto.MetaClass;
				if (Cls.IsAlgorithmSupported(OID) )
				{
					R = Cls.@new(OID, Mode) as TElBuiltInSymmetricCrypto;
					l = R;
					break;
				}
			}
			return l;
		}

		/// <summary>
		/// This method returns an instance of TElBuiltInSymmetricCrypto implementation,
		/// which supports the specified algorithm and mode given
		/// (TElBuiltInSymmetricCrypto.MetaClass.IsAlgorithmSupported() returns true). Mode is
		/// cmDefault by default. If the algorithm is not supported, null is returned.
		/// </summary>
		public  TElBuiltInSymmetricCrypto CreateInstance(int Alg, TSBBuiltInSymmetricCryptoMode Mode = TSBBuiltInSymmetricCryptoMode.cmDefault)
		{
			TElBuiltInSymmetricCrypto l;
			TElBuiltInSymmetricCrypto R;
			int I;
			TElBuiltInSymmetricCrypto.MetaClass Cls;
			l = null;
			for (I = 0; I < FRegisteredClasses.Count; I++)
			{
				Cls = FRegisteredClasses[I] as TElBuiltInSymmetricCrypto.MetaClass;
				// This overload matches on the algorithm id alone. It passes only Alg to the
				// constructor, and the mode is forwarded unchanged.
				if (Cls.IsAlgorithmSupported(Alg) )
				{
					R = Cls.@new(Alg, Mode) as TElBuiltInSymmetricCrypto;
					l = R;
					break;
				}
			}
			return l;
		}

		/// <summary>
		/// This method returns an instance of TElBuiltInSymmetricCrypto implementation,
		/// which supports the specified algorithm and MAC algorithm, and mode given
		/// (TElBuiltInSymmetricCrypto.MetaClass.IsAlgorithmSupported() returns true). Mode is
		/// cmDefault by default. If the algorithm is not supported, null is returned.
		/// </summary>
		public  TElBuiltInSymmetricCrypto CreateInstance(int Alg, int MacAlg, TSBBuiltInSymmetricCryptoMode Mode = TSBBuiltInSymmetricCryptoMode.cmDefault)
		{
			TElBuiltInSymmetricCrypto l;
			TElBuiltInSymmetricCrypto R;
			int I;
			TElBuiltInSymmetricCrypto.MetaClass Cls;
			l = null;
			for (I = 0; I < FRegisteredClasses.Count; I++)
			{
				Cls = FRegisteredClasses[I] as TElBuiltInSymmetricCrypto.MetaClass;
				// MacAlg is used only to pick the class. Creation below passes Alg and Mode alone,
				// so the instance does not receive the MAC id from here.
				if (Cls.IsAlgorithmSupported(Alg, MacAlg) )
				{
					R = Cls.@new(Alg, Mode) as TElBuiltInSymmetricCrypto;
					l = R;
					break;
				}
			}
			return l;
		}

		/// <summary>
		/// This method returns true, if at least one of the algorithm implementations
		/// registered in this factory supports the specified algorithm. The specified OID
		/// is a parameter.
		/// </summary>
		public  bool IsAlgorithmSupported(byte[] OID)
		{
			bool l;
			int I;
			l = false;
			for (I = 0; I < FRegisteredClasses.Count; I++)
			{
				if ((FRegisteredClasses[I] as TElBuiltInSymmetricCrypto.MetaClass).IsAlgorithmSupported(OID) )
				{
					l = true;
					break;
				}
			}
			return l;
		}

		/// <summary>
		/// This method returns true, if at least one of the algorithm implementations
		/// registered in this factory supports the specified algorithm. The specified
		/// algorithm ID is a parameter.
		/// </summary>
		public  bool IsAlgorithmSupported(int Alg)
		{
			bool l;
			int I;
			l = false;
			for (I = 0; I < FRegisteredClasses.Count; I++)
			{
				if ((FRegisteredClasses[I] as TElBuiltInSymmetricCrypto.MetaClass).IsAlgorithmSupported(Alg) )
				{
					l = true;
					break;
				}
			}
			return l;
		}

		/// <summary>
		/// This method returns true, if at least one of the algorithm implementations
		/// registered in this factory supports the specified algorithm and MAC algorithm.
		/// The specified algorithm and MAC algorithm are parameters.
		/// </summary>
		public  bool IsAlgorithmSupported(int Alg, int MacAlg)
		{
			bool l;
			int I;
			l = false;
			for (I = 0; I < FRegisteredClasses.Count; I++)
			{
				if ((FRegisteredClasses[I] as TElBuiltInSymmetricCrypto.MetaClass).IsAlgorithmSupported(Alg, MacAlg) )
				{
					l = true;
					break;
				}
			}
			return l;
		}

		/// <summary>
		/// This method retrieves the default key and block lengths for the given algorithm.
		/// </summary>
		public  bool GetDefaultKeyAndBlockLengths(int Alg, ref int KeyLen, ref int BlockLen)
		{
			bool l;
			int I;
			l = false;
			for (I = 0; I < FRegisteredClasses.Count; I++)
			{
				// KeyLen and BlockLen are left untouched when false is returned. Callers should
				// initialise them or check the result first.
				if ((FRegisteredClasses[I] as TElBuiltInSymmetricCrypto.MetaClass).IsAlgorithmSupported(Alg) )
				{
					(FRegisteredClasses[I] as TElBuiltInSymmetricCrypto.MetaClass).GetDefaultKeyAndBlockLengths(Alg, ref KeyLen, ref BlockLen);
					l = true;
					break;
				}
			}
			return l;
		}

		/// <summary>
		/// This method retrieves the default key and block lengths for the given algorithm.
		/// </summary>
		public  bool GetDefaultKeyAndBlockLengths(byte[] OID, ref int KeyLen, ref int BlockLen)
		{
			bool l;
			int I;
			l = false;
			for (I = 0; I < FRegisteredClasses.Count; I++)
			{
				if ((FRegisteredClasses[I] as TElBuiltInSymmetricCrypto.MetaClass).IsAlgorithmSupported(OID) )
				{
					(FRegisteredClasses[I] as TElBuiltInSymmetricCrypto.MetaClass).GetDefaultKeyAndBlockLengths(OID, ref KeyLen, ref BlockLen);
					l = true;
					break;
				}
			}
			return l;
		}

		/// <summary>
		/// The indexer is exposed under the name RegisteredClasses for languages that use named
		/// indexed properties.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("RegisteredClasses")]
		public TElBuiltInSymmetricCrypto.MetaClass this[int Index]
		{
			get { return GetRegisteredClass(Index); }
		}
		
		public int RegisteredClassCount
		{
			get { return GetRegisteredClassCount(); }
		}
		
	}
}
