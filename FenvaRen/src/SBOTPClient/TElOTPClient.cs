/*
 * Provides the client side of one-time passwords: a common base that keeps the key secret and
 * password length, plus HOTP and TOTP clients that each own a password generator from SBOTPCommon.
 * The clients hold the settings. On every GetPassword call they check the license, push their
 * current key and length (and, for TOTP, the hash code and time interval) into their private
 * generator, and return that generator's password. Because settings are copied at call time,
 * properties can change between calls without rebuilding the generator. Each class pairs with a
 * nested MetaClass singleton that reports the concrete type and constructs instances.
 */
using System;
using System.Runtime.InteropServices;

using SBTypes;
using SBConstants;
using SBUtils;
using SBOTPCommon;

namespace SBOTPClient
{
	/// <summary>
	/// Implements the OTP client.
	/// </summary>
	[System.ComponentModel.ToolboxItem(false)]
	[PopulateAsyncMethods(true)]
	[ComVisible(true)]
	public class TElOTPClient : TElOTPClass
	{
		/// <summary>
		/// Hash algorithm code; it stays at the int default of zero here and is set to 29441 by the
		/// HOTP and TOTP subclass constructors.
		/// </summary>
		protected int FHashAlgorithm;
		
		
		/// <summary>
		/// Passes a null owner to the base class, then keeps the CloneArray result of KeySecret and
		/// the requested password length.
		/// </summary>
		public TElOTPClient(byte[] KeySecret, int PasswordLength) : 
				base(null)
		{
			this.FKeySecret = SBUtils.__Global.CloneArray(KeySecret);
			this.FPasswordLen = PasswordLength;
		}
		
		/// <summary>
		/// Releases the held key array before the base class tears down the component.
		/// </summary>
		public override void Destroy()
		{
			SBUtils.__Global.ReleaseArray(ref FKeySecret);
			base.Destroy();
		}
		
		/// <summary>
		/// Reads return the array the object holds, not a separate one. Writes go through
		/// SetKeySecret, which stores the CloneArray result of the assigned value.
		/// </summary>
		public byte[] KeySecret
		{
			get
			{
				return this.GetKeySecret();
			}
			set
			{
				this.SetKeySecret(value);
			}
		}
		
		public int PasswordLen
		{
			get
			{
				return this.FPasswordLen;
			}
			set
			{
				this.FPasswordLen = value;
			}
		}

		public class MetaClass
		{
			internal static readonly MetaClass fInstance = new MetaClass();

			public static MetaClass Instance
			{
				get
				{
					return fInstance;
				}
			}

			public virtual System.Type ActualType
			{
				get
				{
					return typeof(TElOTPClient);
				}
			}


			public virtual object @new(byte[] KeySecret, int PasswordLength)
			{
				return new TElOTPClient(KeySecret, PasswordLength);
			}
		}

		/// <summary>
		/// Virtual, so a call through a base-typed reference still returns the subclass's MetaClass
		/// singleton.
		/// </summary>
		public virtual TElOTPClient.MetaClass GetMetaClass()
		{
			return TElOTPClient.MetaClass.fInstance;
		}
	}

	/// <summary>
	/// Implements the HOTP client functionality.
	/// </summary>
	[System.ComponentModel.ToolboxItem(false)]
	[PopulateAsyncMethods(true)]
	[ComVisible(true)]
	public class TElHOTPClient : TElOTPClient
	{
		/// <summary>
		/// Private generator that does the HOTP computation. GetPassword refreshes its key and
		/// length before each use.
		/// </summary>
		private TElHOTPPasswordGenerator FHOTPPasswordGenerator;
		
		/// <summary>
		/// The generator is built from the caller's KeySecret argument, not from the array stored
		/// by the base constructor.
		/// </summary>
		public TElHOTPClient(byte[] KeySecret, int PasswordLength) : 
				base(KeySecret, PasswordLength)
		{
			this.FHashAlgorithm = 29441;
			this.FHOTPPasswordGenerator = new TElHOTPPasswordGenerator(KeySecret, this.PasswordLen);
		}
		
		/// <summary>
		/// FreeAndNil takes a ref object, so the field goes through a local and the result is cast
		/// back before the base Destroy releases the key.
		/// </summary>
		public override void Destroy()
		{
			object o = FHOTPPasswordGenerator;
			SBUtils.__Global.FreeAndNil(ref o);
			this.FHOTPPasswordGenerator = (TElHOTPPasswordGenerator)o;
			base.Destroy();
		}
		
		/// <summary>
		/// Generates the HOTP password based on the counter value.
		/// </summary>
		public string GetPassword(int Counter)
		{
			// License checks run first; a missing package raises EElLicenseError before any
			// password work is done.
			SBUtils.__Global.CheckLicenseKey(5);
			if (!SBUtils.__Global.SwSPackageIncluded(1))
				throw(new SBUtils.EElLicenseError("Your SecureBlackbox license key doesn\'t enable the requested functionality. Please check if you have a license for the components that you are trying to use."));
			
			SBRandom.__Global.SBRndSeed(SBUtils.__Global.EmptyArray());
			// Copying the key and length on every call makes later changes to KeySecret or
			// PasswordLen take effect. A negative Counter makes the generator throw EElOTPError.
			FHOTPPasswordGenerator.KeySecret = FKeySecret;
			FHOTPPasswordGenerator.PasswordLen = FPasswordLen;
			return FHOTPPasswordGenerator.GeneratePassword(Counter);
		}

		new public class MetaClass : TElOTPClient.MetaClass
		{
			internal static new readonly MetaClass fInstance = new MetaClass();

			new public static MetaClass Instance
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
					return typeof(TElHOTPClient);
				}
			}


			public override object @new(byte[] KeySecret, int PasswordLength)
			{
				return new TElHOTPClient(KeySecret, PasswordLength);
			}
		}

		public override TElOTPClient.MetaClass GetMetaClass()
		{
			return TElHOTPClient.MetaClass.fInstance;
		}
	}
	
	/// <summary>
	/// Implements the TOTP client functionality.
	/// </summary>
	[System.ComponentModel.ToolboxItem(false)]
	[PopulateAsyncMethods(true)]
	[ComVisible(true)]
	public class TElTOTPClient : TElOTPClient
	{
		private TElTOTPPasswordGenerator FTOTPPasswordGenerator;
		
		protected int FTimeInterval;
		
		/// <summary>
		/// Defaults are hash code 29441 and a 30-second window. Unlike the HOTP client, this
		/// constructor hands the PasswordLength argument straight to the generator.
		/// </summary>
		public TElTOTPClient(byte[] KeySecret, int PasswordLength) : 
				base(KeySecret, PasswordLength)
		{
			this.FHashAlgorithm = 29441;
			this.FTimeInterval = 30;
			this.FTOTPPasswordGenerator = new TElTOTPPasswordGenerator(KeySecret, PasswordLength);
		}

		
		public override void Destroy()
		{
			object o = FTOTPPasswordGenerator;
			SBUtils.__Global.FreeAndNil(ref o);
			this.FTOTPPasswordGenerator = (TElTOTPPasswordGenerator)o;
			base.Destroy();
		}

		
		/// <summary>
		/// Generates a new password.
		/// </summary>
		public string GetPassword()
		{
			// Uses the current UTC time. This matters because the generator subtracts DateTime
			// values without regard to their Kind.
			return this.GetPassword(SBUtils.__Global.UTCNow());
		}
		
		/// <summary>
		/// Generates a new password using the given time.
		/// </summary>
		public string GetPassword(DateTime Time)
		{
			SBUtils.__Global.CheckLicenseKey(5);
			if (!SBUtils.__Global.SwSPackageIncluded(1))
				throw(new SBUtils.EElLicenseError("Your SecureBlackbox license key doesn\'t enable the requested functionality. Please check if you have a license for the components that you are trying to use."));
			
			SBRandom.__Global.SBRndSeed(SBUtils.__Global.EmptyArray());
			// All four settings are pushed into the generator on each call, so HashAlgorithm and
			// TimeInterval changes apply to the next password. A hash code the generator does not
			// list makes it throw EElOTPError.
			FTOTPPasswordGenerator.KeySecret = FKeySecret;
			FTOTPPasswordGenerator.PasswordLen = FPasswordLen;
			FTOTPPasswordGenerator.HashAlgorithm = FHashAlgorithm;
			FTOTPPasswordGenerator.TimeInterval = FTimeInterval;
			return FTOTPPasswordGenerator.GeneratePassword(Time);
		}

		/// <summary>
		/// Window length in seconds. A value of zero makes password generation throw
		/// DivideByZeroException.
		/// </summary>
		public int TimeInterval
		{
			get
			{
				return this.FTimeInterval;
			}
			set
			{
				this.FTimeInterval = value;
			}
		}
		
		public int HashAlgorithm
		{
			get
			{
				return this.FHashAlgorithm;
			}
			set
			{
				this.FHashAlgorithm = value;
			}
		}

		new public class MetaClass : TElOTPClient.MetaClass
		{
			internal static new readonly MetaClass fInstance = new MetaClass();

			new public static MetaClass Instance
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
					return typeof(TElTOTPClient);
				}
			}


			public override object @new(byte[] KeySecret, int PasswordLength)
			{
				return new TElTOTPClient(KeySecret, PasswordLength);
			}
		}

		public override TElOTPClient.MetaClass GetMetaClass()
		{
			return TElTOTPClient.MetaClass.fInstance;
		}
	}

	
}
