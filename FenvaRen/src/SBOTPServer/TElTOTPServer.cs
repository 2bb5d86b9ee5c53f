using System;
using System.ComponentModel;
using SBOTPCommon;
using SBRandom;
using SBUtils;
using SBTypes;
using System.Runtime.InteropServices;
using static SBUtils.__Global;
using static SBRandom.__Global;

namespace SBOTPServer
{
	[ToolboxItem(false)]
	[PopulateAsyncMethods(true)]
	[ComVisible(true)]
	public class TElTOTPServer : TElOTPServer
	{
		private TElTOTPPasswordGenerator FTOTPPasswordGenerator;

        public TElTOTPServer(TElOTPUserStorage OTPUserStorage) : base(OTPUserStorage)
        {
            FTOTPPasswordGenerator = new TElTOTPPasswordGenerator(EmptyArray(), 0);
        }

        public override void Destroy()
        {
            base.Destroy();
        }

        /// <summary>
        /// Checks if the User-Password pair is valid.
        /// </summary>
        /// <param name="UserId">User's identifier in storage.</param>
        /// <param name="Password">Password to check.</param>
        /// <returns>Returns True if User-Password pair is valid, False otherwise.</returns>
        public bool IsPasswordValid(string UserId, string Password)
        {
            bool Result;

            Result = IsPasswordValid(UserId, Password, UTCNow());
            return Result;
        }
		
		    /// <summary>
		    /// Checks if the User-Password pair is valid.
		    /// </summary>
		    /// <param name="UserId">User's identifier in storage.</param>
		    /// <param name="Password">Password to check.</param>
		    /// <param name="Time">Specifies the time the token is generated at</param>
		    /// <returns>Returns True if User-Password pair is valid, False otherwise.</returns>
        public bool IsPasswordValid(string UserId, string Password, DateTime Time)
        {
            CheckLicenseKey(5);
            if (!SwSPackageIncluded(1))
            {
                throw new EElLicenseError("Your SecureBlackbox license key doesn't enable the requested " +
                  "functionality. Please check if you have a license for the components that you are trying to use.");
            }

            int i;
            int FCount;
            bool FFound;
            bool Result;

            Result = false;
            if (FOTPUserStorage == null)
                throw new EElOTPError("User storage is not set");
            if (FOTPUserStorage.Count == 0)
                throw new EElOTPError("User storage is empty");
            SBRndSeed(EmptyArray());

            FFound = false;
            FCount = FOTPUserStorage.Count - 1;
            for (i = 0; i <= FCount; i++)
            {
                if ((FOTPUserStorage[i].FUserID == UserId) &&
                  (FOTPUserStorage[i].GetMetaClass().GetName() == "TOTPUser"))
                {
                    FTOTPPasswordGenerator.PasswordLen = FOTPUserStorage[i].FPasswordLen;
                    FTOTPPasswordGenerator.KeySecret = FOTPUserStorage[i].FKeySecret;

                    FTOTPPasswordGenerator.TimeInterval = ((TElTOTPUser)FOTPUserStorage[i]).FTimeInterval;
                    FTOTPPasswordGenerator.HashAlgorithm = ((TElTOTPUser)FOTPUserStorage[i]).FHashAlgorithm;
                    FFound = true;
                    break;
                }
            }
            if (!FFound)
                throw new EElOTPError("User is not found in storage");

            string FPass = FTOTPPasswordGenerator.GeneratePassword(Time);

            if (FPass == Password)
                Result = true;

            if ((!Result) && (FDelta > 0))
            {
                FCount = FDelta;
                for (i = 1; i <= FCount; i++)
                {
                    FPass = FTOTPPasswordGenerator.GeneratePassword(DateTimeAddSeconds(Time, i * FTOTPPasswordGenerator.TimeInterval));
                    if (FPass == Password)
                    {
                        Result = true;
                        break;
                    }
                    else
                    {
                        FPass = FTOTPPasswordGenerator.GeneratePassword(DateTimeAddSeconds(Time, -i * FTOTPPasswordGenerator.TimeInterval));
                        if (FPass == Password)
                        {
                            Result = true;
                            break;
                        }
                    }
                }

            }
            return Result;
		}
		
		/// <summary>
		/// Checks if the User-Password pair is valid.
		/// </summary>
		/// <param name="User">OTP User object.</param>
		/// <param name="Password">Password to check.</param>
		/// <returns>Returns True if User-Password pair is valid, False otherwise.</returns>
        public bool IsPasswordValid(TElTOTPUser User, string Password)
        {
            bool Result;

            Result = IsPasswordValid(User, Password, UTCNow());
            return Result;
		}
		
		/// <summary>
		/// Checks if the User-Password pair is valid.
		/// </summary>
		/// <param name="User">OTP User object.</param>
		/// <param name="Password">Password to check.</param>
		/// <param name="Time">Specifies the time the token is generated at</param>
		/// <returns>Returns True if User-Password pair is valid, False otherwise.</returns>
		public bool IsPasswordValid(TElTOTPUser User, string Password, DateTime Time)
        {
            bool Result;

            Result = IsPasswordValid(User.FKeySecret, User.FPasswordLen, User.FTimeInterval, User.FHashAlgorithm, Password, Time);

            return Result;
        }
		
		/// <summary>
		/// Checks if the User-Password pair is valid.
		/// </summary>
		/// <param name="KeySecret">Secret key that was used for password generation.</param>
		/// <param name="PasswordLen">Length of the password.</param>
		/// <param name="TimeInterval">Password status change period.</param>
		/// <param name="HashAlgorithm">Hash algorithm used in password generation.</param>
		/// <param name="Password">Password to check.</param>
		/// <param name="Time">Specifies the time the token is generated at</param>
		/// <returns>Returns True if User-Password pair is valid, False otherwise.</returns>
        public bool IsPasswordValid(byte[] KeySecret, int PasswordLen, int TimeInterval, int HashAlgorithm, string Password,
          DateTime Time)
        {
            CheckLicenseKey(5);
            if (!SwSPackageIncluded(1))
            {
                throw new EElLicenseError("Your SecureBlackbox license key doesn't enable the requested " +
                  "functionality. Please check if you have a license for the components that you are trying to use.");
            }

            bool Result;
            int I;

            Result = false;

            SBRndSeed(EmptyArray());

            FTOTPPasswordGenerator.KeySecret = KeySecret;
            FTOTPPasswordGenerator.PasswordLen = PasswordLen;
            FTOTPPasswordGenerator.TimeInterval = TimeInterval;
            FTOTPPasswordGenerator.HashAlgorithm = HashAlgorithm;

            string FPass = FTOTPPasswordGenerator.GeneratePassword(Time);


            if (FPass == Password)
                Result = true;

            if ((!Result) && (FDelta > 0))
            {
                int Count = FDelta;
                for (I = 1; I <= Count; I++)
                {
                    FPass = FTOTPPasswordGenerator.GeneratePassword(DateTimeAddSeconds(Time, I * FTOTPPasswordGenerator.TimeInterval));
                    if (FPass == Password)
                    {
                        Result = true;
                        break;
                    }
                    else
                    {
                        FPass = FTOTPPasswordGenerator.GeneratePassword(DateTimeAddSeconds(Time, -I * FTOTPPasswordGenerator.TimeInterval));
                        if (FPass == Password)
                        {
                            Result = true;
                            break;
                        }
                    }
                }
            }
            return Result;
        }

        new public class MetaClass : TElOTPServer.MetaClass
        {
            internal static readonly TElTOTPServer.MetaClass fInstance = new MetaClass();

            public static new TElTOTPServer.MetaClass Instance
            {
                get { return fInstance; }
            }

            public override Type ActualType
            {
                get { return typeof(TElTOTPServer); }
            }

            public override object @new(TElOTPUserStorage OTPUserStorage)
            {
                return new TElTOTPServer(OTPUserStorage);
            }
            
            public MetaClass()
            {
            }
        }

        public override TElOTPServer.MetaClass GetMetaClass()
        {
            return TElTOTPServer.MetaClass.fInstance;
        }

    }
}
