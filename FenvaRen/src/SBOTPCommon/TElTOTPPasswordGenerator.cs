/*
 * Derives an HOTP counter from a point in time and reuses the inherited byte-array password
 * routine. GeneratePassword(DateTime) first checks that the current hash code appears in
 * SB_TOTP_SUPPORTED_ALGORITHMS. It then counts whole seconds since the TimeEpoc instant, divides
 * by the time interval, and encodes the quotient the same way as the integer-counter path. The
 * hash code and interval are plain settable fields, with defaults 29441 and 30.
 */
using System;
using System.Runtime.InteropServices;

using SBTypes;
using SBConstants;
using SBSharedResource;
using SBUtils;
using SBStrUtils;
using SBEncoding;
using SBRandom;


namespace SBOTPCommon
{
	/// <summary>
	/// Implements the password generator based on the TOTP algorithm (RFC 6238).
	/// </summary>
	[PopulateAsyncMethods(true)]
	[ComVisible(true)]
	public class TElTOTPPasswordGenerator : TElHOTPPasswordGenerator
	{
		protected int FTimeInterval;
		
		/// <summary>
		/// Linear scan of the supported list. A null or empty list yields false, so every algorithm
		/// is then rejected.
		/// </summary>
		protected bool IsAlgorithmSupported(int Algorithm)
		{
			bool result = false;
			int i = 0;
			int stop_1 = (__Global.SB_TOTP_SUPPORTED_ALGORITHMS != null ? __Global.SB_TOTP_SUPPORTED_ALGORITHMS.Length : 0) - 1;
			if (i <= stop_1)
			{
				// stop_1 starts at Length-1 and is raised to Length, so the do-while visits
				// indices 0 through Length-1 and stops after the last element.
				stop_1++;
				do
				{
					if (Algorithm == __Global.SB_TOTP_SUPPORTED_ALGORITHMS[i])
					{
						result = true;
						break;
					}
					i++;
				}
				while (i != stop_1);
			}
			return result;
		}
		
		public TElTOTPPasswordGenerator(byte[] KeySecret, int PasswordLength) : 
				base(KeySecret, PasswordLength)
		{
			this.FTimeInterval = 30;
		}
		
		public override void Destroy()
		{
			base.Destroy();
		}
		
		public string GeneratePassword(DateTime Time)
		{
			string result;
			if (!IsAlgorithmSupported(FHashAlgorithm))
			{
				throw new EElOTPError("Algorithm is not supported");
			}
			DateTime TimeEpoc = DateTime.FromOADate(25569.0);
			// Subtract compares the wall-clock values without regard to DateTimeKind, so a local
			// Time gives a counter shifted by its UTC offset.
			TimeSpan TimeDelta = Time.Subtract(TimeEpoc);
			// Milliseconds are dropped and integer division discards the remainder. For example,
			// 95 seconds with a 30-second interval gives counter 3.
			int Counter = (TimeDelta.Days*86400+TimeDelta.Hours*3600+TimeDelta.Minutes*60+TimeDelta.Seconds) / FTimeInterval;
			string HexValue = SBUtils.__Global.IntToHex(Counter, 16);
			byte[] Value = SBEncoding.__Global.Base16DecodeString(HexValue);
			result = this.GeneratePassword(Value);
			
			return result;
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
		
		/// <summary>
		/// Window length in seconds; zero makes GeneratePassword throw DivideByZeroException.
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

		new public class MetaClass : TElHOTPPasswordGenerator.MetaClass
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
					return typeof(TElTOTPPasswordGenerator);
				}
			}


			public override object @new(byte[] KeySecret, int PasswordLength)
			{
				return new TElTOTPPasswordGenerator(KeySecret, PasswordLength);
			}
		}

		public override TElHOTPPasswordGenerator.MetaClass GetMetaClass()
		{
			return TElTOTPPasswordGenerator.MetaClass.fInstance;
		}
	}
}
