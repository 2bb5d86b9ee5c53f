/*
 * Keeps two lazily created, process-wide crypto provider managers and sets out which providers
 * each may use. The default manager registers the extended built-in provider and the global Win32
 * provider. It can switch between a default engine and a FIPS-compliant engine. In the default
 * engine every provider is enabled and Win32 handles only public-key work. In the FIPS-compliant
 * engine only the Win32 provider, in FIPS mode, stays enabled and allowed. The FIPS-compliant
 * manager owns one Win32 provider of its own, set to FIPS mode for all operation kinds, and allows
 * nothing else.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Windows.Forms;
using SBUtils;
using SBStrUtils;
using SBCryptoProv;
using SBCryptoProvWin32;
using SBPublicKeyCrypto;
using SBCryptoProvBuiltInEx;
using SBCryptoProvBuiltIn;

namespace SBCryptoProvManager
{
	#region declarations
	[ComVisible(true)]
	public class __Global
	{
		/// <summary>
		/// Stays null until the first call to DefaultCryptoProviderManager, which creates it and
		/// registers it as a global object.
		/// </summary>
		internal static TElBuiltInCryptoProviderManager G_DefaultManager;
		internal static TElFIPSCompliantCryptoProviderManager G_FIPSCompliantManager;
		
		/// <summary>
		/// Uses double-checked creation: the unlocked null test keeps later calls cheap, and the
		/// second test under the global lock stops two threads that both saw null from each
		/// building and registering a manager.
		/// </summary>
		public static TElBuiltInCryptoProviderManager DefaultCryptoProviderManager()
		{
			if (G_DefaultManager == null)
			{
				SBUtils.__Global.AcquireGlobalLock();
				if (G_DefaultManager == null)
				{
					G_DefaultManager = new TElBuiltInCryptoProviderManager();
					SBUtils.__Global.RegisterGlobalObject(G_DefaultManager);
				}
				SBUtils.__Global.ReleaseGlobalLock();
			}
			return G_DefaultManager;
		}
		
		/// <summary>
		/// Uses the same double-checked pattern as DefaultCryptoProviderManager over a separate
		/// field, so each of the two managers is created independently and at most once.
		/// </summary>
		public static TElFIPSCompliantCryptoProviderManager FIPSCompliantCryptoProviderManager()
		{
			if (G_FIPSCompliantManager == null)
			{
				SBUtils.__Global.AcquireGlobalLock();
				if (G_FIPSCompliantManager == null)
				{
					G_FIPSCompliantManager = new TElFIPSCompliantCryptoProviderManager();
					SBUtils.__Global.RegisterGlobalObject(G_FIPSCompliantManager);
				}
				SBUtils.__Global.ReleaseGlobalLock();
			}
			return G_FIPSCompliantManager;
		}
	}
	
	[ComVisible(true)]
	public class Unit : __Global
	{
	}
	
	#endregion
	
	[ToolboxItem(false)]
	[ComVisible(true)]
	public class TElBuiltInCryptoProviderManager : TElCustomCryptoProviderManager
	{
		// private
		private TSBCryptoEngineType FEngineType;
		
		#region Getters and Setters
		
		/// <summary>
		/// Returns the first provider, in registration order, that is enabled and is a
		/// TElBuiltInCryptoProvider, or null when none qualifies; a disabled provider is skipped
		/// even if its type matches.
		/// </summary>
		private TElCustomCryptoProvider GetBuiltInCryptoProvider()
		{
			TElCustomCryptoProvider result = null;
			
			// The list is scanned between WaitToRead and Done, with Done in finally, so an
			// exception during the scan still releases the lock.
			FLock.WaitToRead();
			try
			{
				for (int I = 0; I <= FProviders.Count - 1; I++)
				{
					if ((FProviders[I] as TElCustomCryptoProvider).Enabled && (FProviders[I] as TElCustomCryptoProvider) is TElBuiltInCryptoProvider)
					{
						result = FProviders[I] as TElCustomCryptoProvider;
						break;
					}
				}
			}
			finally
			{
				FLock.Done();
			}
			
			return result;
		}
		
		/// <summary>
		/// Works like GetBuiltInCryptoProvider but matches TElWin32CryptoProvider: the first
		/// enabled match, else null; it still finds the Win32 provider in the FIPS engine because
		/// that provider stays enabled there.
		/// </summary>
		private TElCustomCryptoProvider GetWin32CryptoProvider()
		{
			TElCustomCryptoProvider result = null;
			
			FLock.WaitToRead();
			try
			{
				for (int I = 0; I <= FProviders.Count - 1; I++)
				{
					if ((FProviders[I] as TElCustomCryptoProvider).Enabled && (FProviders[I] as TElCustomCryptoProvider) is TElWin32CryptoProvider)
					{
						result = FProviders[I] as TElCustomCryptoProvider;
						break;
					}
				}
			}
			finally
			{
				FLock.Done();
			}
			
			return result;
		}
		
		/// <summary>
		/// Assigning the current engine again does nothing, so repeated assignments don't reset
		/// provider options; FEngineType is updated only after the providers have been
		/// reconfigured.
		/// </summary>
		private void SetEngineType(TSBCryptoEngineType Value)
		{
			if (Value != FEngineType)
			{
				// In the default engine, Win32 providers leave FIPS mode and handle only
				// public-key operations, and every registered provider, Win32 or not, is enabled
				// again, which undoes an earlier switch to FIPS.
				if (Value == TSBCryptoEngineType.cetDefault)
				{
					for (int I = 0; I <= FProviders.Count - 1; I++)
					{
						TElCustomCryptoProvider LProv = FProviders[I] as TElCustomCryptoProvider;
						if (LProv is TElWin32CryptoProvider)
						{
							((TElWin32CryptoProviderOptions)LProv.Options).FIPSMode = false;
							((TElWin32CryptoProviderOptions)LProv.Options).UseForPublicKeyOperations = true;
							((TElWin32CryptoProviderOptions)LProv.Options).UseForSymmetricKeyOperations = false;
							((TElWin32CryptoProviderOptions)LProv.Options).UseForHashingOperations = false;
							((TElWin32CryptoProviderOptions)LProv.Options).UseForNonPrivateOperations = false;
						}
						LProv.Enabled = true;
					}
					
					// Runs after the loop so the lookup sees the re-enabled providers; it yields
					// null if no enabled TElBuiltInCryptoProvider is registered.
					FDefaultProvider = this.BuiltInCryptoProvider;
				}
				else if (Value == TSBCryptoEngineType.cetFIPSCompliant)
				{
					// In the FIPS engine, each Win32 provider is enabled in FIPS mode for all
					// operation kinds and every other provider is disabled, so
					// GetBuiltInCryptoProvider returns null while this engine is active.
					for (int I = 0; I <= FProviders.Count - 1; I++)
					{
						TElCustomCryptoProvider LProv = FProviders[I] as TElCustomCryptoProvider;
						if (LProv is TElWin32CryptoProvider)
						{
							LProv.Enabled = true;
							
							((TElWin32CryptoProviderOptions)LProv.Options).FIPSMode = true;
							((TElWin32CryptoProviderOptions)LProv.Options).UseForPublicKeyOperations = true;
							((TElWin32CryptoProviderOptions)LProv.Options).UseForSymmetricKeyOperations = true;
							((TElWin32CryptoProviderOptions)LProv.Options).UseForHashingOperations = true;
							((TElWin32CryptoProviderOptions)LProv.Options).UseForNonPrivateOperations = true;
						}
						else
						{
							LProv.Enabled = false;
						}
					}
					// The default becomes the global Win32 provider, obtained through the same
					// call Init used to register it.
					FDefaultProvider = SBCryptoProvWin32.__Global.Win32CryptoProvider();
				}
				FEngineType = Value;
			}
		}
		
		#endregion
		
		#region Constructor and Destructor
		
		/// <summary>
		/// The lookups above return the first match, so registration order matters: the extended
		/// built-in provider comes before the Win32 one. The engine starts as cetDefault without
		/// going through SetEngineType, so the Win32 provider's options are left as they were.
		/// </summary>
		public override void Init()
		{
			base.Init();
			
			RegisterCryptoProvider(SBCryptoProvBuiltInEx.__Global.BuiltInCryptoProviderEx());
			RegisterCryptoProvider(SBCryptoProvWin32.__Global.Win32CryptoProvider());
			
			FDefaultProvider = SBCryptoProvBuiltInEx.__Global.BuiltInCryptoProviderEx();
			
			FEngineType = TSBCryptoEngineType.cetDefault;
		}
		
		public override void Deinit()
		{
			base.Deinit();
		}
		
		#endregion
		
		#region Utility funcs
		
		/// <summary>
		/// In the FIPS engine only a Win32 provider with FIPSMode set passes, and the &amp;&amp;
		/// short-circuit keeps the options cast from running on other provider types; in the
		/// default engine every provider passes.
		/// </summary>
		public override bool IsProviderAllowed(TElCustomCryptoProvider Prov)
		{
			bool result;
			
			if (FEngineType == TSBCryptoEngineType.cetFIPSCompliant)
			{
				result = (Prov is TElWin32CryptoProvider && ((TElWin32CryptoProviderOptions)Prov.Options).FIPSMode);
			}
			else
			{
				result = true;
			}
			
			return result;
		}
		
		#endregion
		
		#region Properties
		
		public TSBCryptoEngineType EngineType
		{
			get
			{
				return FEngineType;
			}
			set
			{
				SetEngineType(value);
			}
		}
		
		public TElCustomCryptoProvider BuiltInCryptoProvider
		{
			get
			{
				return GetBuiltInCryptoProvider();
			}
		}
		
		public TElCustomCryptoProvider Win32CryptoProvider
		{
			get
			{
				return GetWin32CryptoProvider();
			}
		}
		
		#endregion
	}
}

namespace SBCryptoProvManager
{
	/// <summary>
	/// Unlike the default manager, this one creates its own TElWin32CryptoProvider instead of using
	/// the global instance, and frees it in Deinit.
	/// </summary>
	[ToolboxItem(false)]
	[ComVisible(true)]
	public class TElFIPSCompliantCryptoProviderManager : TElCustomCryptoProviderManager
	{
		/// <summary>
		/// Set by Init and kept so that Deinit can unregister and free the same instance.
		/// </summary>
		protected TElCustomCryptoProvider FFIPSCompliantCryptoProvider;
		
		#region Methods
		
		public override void Init()
		{
			base.Init();
			
			// The provider is enabled and set to FIPS mode for public-key, symmetric, hashing and
			// non-private operations before it is registered and made the default.
			TElCustomCryptoProvider LProv = new TElWin32CryptoProvider();
			LProv.Enabled = true;
			
			((TElWin32CryptoProviderOptions)LProv.Options).FIPSMode = true;
			((TElWin32CryptoProviderOptions)LProv.Options).UseForPublicKeyOperations = true;
			((TElWin32CryptoProviderOptions)LProv.Options).UseForSymmetricKeyOperations = true;
			((TElWin32CryptoProviderOptions)LProv.Options).UseForHashingOperations = true;
			((TElWin32CryptoProviderOptions)LProv.Options).UseForNonPrivateOperations = true;
			
			FFIPSCompliantCryptoProvider = LProv;
			RegisterCryptoProvider(LProv);
			FDefaultProvider = LProv;
		}
		
		/// <summary>
		/// Tears down in the reverse order of Init: it clears the default reference, then
		/// unregisters and frees the provider, and only then deinitialises the base manager.
		/// </summary>
		public override void Deinit()
		{
			FDefaultProvider = null;
			UnregisterCryptoProvider(FFIPSCompliantCryptoProvider);
			// FreeAndNil takes an object by reference, so the field is passed through a local and
			// then written back with whatever the call left in it.
			object obj = FFIPSCompliantCryptoProvider;
			SBUtils.__Global.FreeAndNil(ref obj);
			FFIPSCompliantCryptoProvider = (TElCustomCryptoProvider)obj;
			
			base.Deinit();
		}
		
		/// <summary>
		/// Allows only Win32 providers in FIPS mode, with no engine setting involved, so any other
		/// provider fails this check.
		/// </summary>
		public override bool IsProviderAllowed(TElCustomCryptoProvider Prov)
		{
			return (Prov is TElWin32CryptoProvider && ((TElWin32CryptoProviderOptions)Prov.Options).FIPSMode);
		}
		
		#endregion
	}
}

namespace SBCryptoProvManager
{
	#region exception classes
	
	/// <summary>
	/// Each constructor passes its arguments unchanged to the matching EElCryptoProviderError
	/// constructor; the class has no state of its own, so it differs from its base only by type.
	/// </summary>
	[ComVisible(true)]
	public class EElCryptoProviderManagerError : EElCryptoProviderError
	{
		// public
		public EElCryptoProviderManagerError(string AMessage)
			: base(AMessage)
		{
		}
		
		// public
		public EElCryptoProviderManagerError(int AErrorCode, string AMessage)
			: base(AErrorCode, AMessage)
		{}
		
		// public
		public EElCryptoProviderManagerError(int AErrorCode, int ASupplErrorCode, string AMessage)
			: base(AErrorCode, ASupplErrorCode, AMessage)
		{}
		
		// public
		public EElCryptoProviderManagerError(int AErrorCode, string AMessage, Exception InnerException)
			: base(AErrorCode, AMessage, InnerException)
		{}
		
		// public
		public EElCryptoProviderManagerError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage)
			: base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{}
		
		// public
		public EElCryptoProviderManagerError(int AErrorCode, string AMessageFormat, string Param1)
			: base(AErrorCode, AMessageFormat, Param1)
		{}
		
		// public
		public EElCryptoProviderManagerError(int AErrorCode, string AMessageFormat, int Param1)
			: base(AErrorCode, AMessageFormat, Param1)
		{}
		
		// public
		public EElCryptoProviderManagerError(int AErrorCode, string AMessageFormat, string Param1, int Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2)
		{}
		
		// public
		public EElCryptoProviderManagerError(int AErrorCode, string AMessageFormat, int Param1, string Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2)
		{}
		
		// public
		public EElCryptoProviderManagerError(int AErrorCode, string AMessageFormat, int Param1, int Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2)
		{}
		
		// public
		public EElCryptoProviderManagerError(int AErrorCode, string AMessageFormat, string Param1, string Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2)
		{}
		
		// public
		public EElCryptoProviderManagerError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3)
			: base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{}
		
		// public
		public EElCryptoProviderManagerError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3)
			: base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{}
		
		// public
		public EElCryptoProviderManagerError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4)
			: base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{}
		
		// public
		public EElCryptoProviderManagerError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{}
		
		// public
		public EElCryptoProviderManagerError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{}
		
		// public
		public EElCryptoProviderManagerError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{}
		
		// public
		public EElCryptoProviderManagerError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{}
		
		// public
		public EElCryptoProviderManagerError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{}
	}
	
	#endregion
}
