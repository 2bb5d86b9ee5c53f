/*
 * Turns an HOTP counter into a password. The counter is encoded as a fixed 8-byte value, most
 * significant byte first, and passed to the byte-array GeneratePassword overload of this partial
 * class. The object keeps its own key array, password length and hash code. The TOTP subclass
 * reuses the same byte path after deriving its counter from time.
 */
using System;
using System.Runtime.InteropServices;

using SBTypes;
using SBConstants;
using SBSharedResource;
using SBStrUtils;
using SBEncoding;
using SBRandom;
using SBUtils;

namespace SBOTPCommon
{
	/// <summary>
	/// Implements the password generator, as described in RFC 4226.
	/// </summary>
	[PopulateAsyncMethods(true)]
	[ComVisible(true)]
	public partial class TElHOTPPasswordGenerator : SBUtils.TSBDisposableBase
	{
		protected byte[] FKeySecret;
		
		protected int FPasswordLen;
		
		protected int FHashAlgorithm;
		
		
		protected byte[] GetKeySecret()
		{
			// Returns the held array itself, so changing its contents changes the key used for
			// later passwords.
			return FKeySecret;
		}
		
		protected void SetKeySecret(byte[] Value)
		{
			FKeySecret = SBUtils.__Global.CloneArray(Value);
		}
		
		public TElHOTPPasswordGenerator(byte[] KeySecret, int PasswordLength) : 
				base()
		{
			this.FKeySecret = SBUtils.__Global.CloneArray(KeySecret);
			this.FPasswordLen = PasswordLength;
			// The hash code defaults to 29441; only the TOTP subclass exposes a property to change
			// it.
			this.FHashAlgorithm = 29441;
		}
		
		public override void Destroy()
		{
			SBUtils.__Global.ReleaseArray(ref FKeySecret);
			base.Destroy();
		}
		
		/// <summary>
		/// Implements the password generation.
		/// </summary>
		public string GeneratePassword(int Counter)
		{
			string result;
			// Negative counters are rejected up front, before any hex formatting.
			if (Counter < 0)
			{
				throw new EElOTPError("Counter value is incorrect");
			}
			// Example: Counter 5 becomes "0000000000000005", which decodes to the bytes 00 00 00
			// 00 00 00 00 05. A non-negative int never needs more than 8 of the 16 digits, so the
			// top four bytes are always zero.
			string HexValue = SBUtils.__Global.IntToHex(Counter, 16);
			byte[] Value = SBEncoding.__Global.Base16DecodeString(HexValue);
			result = this.GeneratePassword(Value);
			
			return result;
		}

		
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
					return typeof(TElHOTPPasswordGenerator);
				}
			}


			public virtual object @new(byte[] KeySecret, int PasswordLength)
			{
				return new TElHOTPPasswordGenerator(KeySecret, PasswordLength);
			}
		}

		public virtual TElHOTPPasswordGenerator.MetaClass GetMetaClass()
		{
			return TElHOTPPasswordGenerator.MetaClass.fInstance;
		}
	}

	
}
