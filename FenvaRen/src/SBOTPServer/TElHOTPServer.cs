/*
 * Validates HOTP one-time passwords, either for a user found by identifier in the server's user
 * storage or for a user object passed in directly. Each check first passes the license gate and
 * seeds the random generator. It then loads the user's secret, password length and counter into
 * the single shared generator and compares the password generated for that counter. If that fails
 * and FDelta is positive, neighbouring counters are tried. The generator field is reconfigured on
 * every call, so its settings always belong to the last user checked. The user's stored counter is
 * only read here, never advanced.
 */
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
	public class TElHOTPServer : TElOTPServer
	{
		/// <summary>
		/// Created once by the constructor and freed by Destroy; each validation overwrites its
		/// KeySecret and PasswordLen before generating.
		/// </summary>
		private TElHOTPPasswordGenerator FHOTPPasswordGenerator;
		
		/// <summary>
		/// Class constructor.
		/// </summary>
		/// <param name="OTPUserStorage">A pointer to the object containing a storage table for User objects.</param>
		public TElHOTPServer(TElOTPUserStorage OTPUserStorage) : base(OTPUserStorage)
        {
            // The empty key and zero length are never used to generate, since both validation
            // overloads set them first.
            FHOTPPasswordGenerator = new TElHOTPPasswordGenerator(EmptyArray(), 0);
        }

        public override void Destroy()
        {
            // FreeAndNil takes an object by ref, so the field is copied out and written back,
            // leaving it null before the base class is destroyed.
            object Generator = FHOTPPasswordGenerator;
            FreeAndNil(ref Generator);
            FHOTPPasswordGenerator = Generator as TElHOTPPasswordGenerator;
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
            // The license is checked before storage is touched, so an unlicensed call throws
            // EElLicenseError even for a missing user.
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
            int FCurrentCounter;

            Result = false;
            // A null storage and an empty storage throw different errors; neither returns false.
            if (FOTPUserStorage == null)
                throw new EElOTPError("User storage is not set");
            if (FOTPUserStorage.Count == 0)
                throw new EElOTPError("User storage is empty");
            SBRndSeed(EmptyArray());
            // -1 survives only when no user matches, and that case throws before generation.
            FCurrentCounter = -1;

            FFound = false;
            FCount = FOTPUserStorage.Count - 1;
            for (i = 0; i <= FCount; i++)
            {
                // Both the identifier and the metaclass name must match, so a user of another type
                // with the same identifier is skipped, leading to "User is not found". The first
                // match wins, and the cast below relies on this name check.
                if ((FOTPUserStorage[i].FUserID == UserId) &&
                  (FOTPUserStorage[i].GetMetaClass().GetName() == "HOTPUser"))
                {
                    FHOTPPasswordGenerator.PasswordLen = FOTPUserStorage[i].FPasswordLen;
                    FHOTPPasswordGenerator.KeySecret = FOTPUserStorage[i].FKeySecret;
                    FCurrentCounter = ((TElHOTPUser)FOTPUserStorage[i]).FCounter;
                    FFound = true;
                    break;
                }
            }
            if (!FFound)
                throw new EElOTPError("User is not found in storage");

            string FPass = FHOTPPasswordGenerator.GeneratePassword(FCurrentCounter);

            if (FPass == Password)
                Result = true;

            // Search outward from the stored counter, forward before backward at each distance.
            // With counter 10 and FDelta 2, the tries are 10, 11, 9, 12, 8, stopping at the first
            // match.
            if ((!Result) && (FDelta > 0))
            {
                FCount = FDelta;
                for (i = 1; i <= FCount; i++)
                {
                    FPass = FHOTPPasswordGenerator.GeneratePassword(FCurrentCounter + i);
                    if (FPass == Password)
                    {
                        Result = true;
                        break;
                    }
                    else
                    {
                        // Counters below zero are skipped. With counter 0 and FDelta 2, only 0, 1
                        // and 2 are tried.
                        if ((FCurrentCounter - i) >= 0)
                        {
                            FPass = FHOTPPasswordGenerator.GeneratePassword(FCurrentCounter - i);
                            if (FPass == Password)
                            {
                                Result = true;
                                break;
                            }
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
		public bool IsPasswordValid(TElHOTPUser User, string Password)
        {
            CheckLicenseKey(5);
            if (!SwSPackageIncluded(1))
            {
                throw new EElLicenseError("Your SecureBlackbox license key doesn't enable the requested " +
                  "functionality. Please check if you have a license for the components that you are trying to use.");
            }

            bool Result;
            int I;
            string FPass;
            int FCurrentCounter;

            Result = false;

            // Unlike the identifier overload, the user need not be in storage. A null User throws
            // NullReferenceException at the next line.
            SBRndSeed(EmptyArray());

            FCurrentCounter = User.FCounter;
            FHOTPPasswordGenerator.KeySecret = User.FKeySecret;
            FHOTPPasswordGenerator.PasswordLen = User.FPasswordLen;
            FPass = FHOTPPasswordGenerator.GeneratePassword(FCurrentCounter);

            if (FPass == Password)
                Result = true;

            if ((!Result) && (FDelta > 0))
            {
                int Count = FDelta;
                for (I = 1; I <= Count; I++)
                {
                    FPass = FHOTPPasswordGenerator.GeneratePassword(FCurrentCounter + I);
                    if (FPass == Password)
                    {
                        Result = true;
                        break;
                    }
                    else
                    {
                        if ((FCurrentCounter - I) >= 0)
                        {
                            FPass = FHOTPPasswordGenerator.GeneratePassword(FCurrentCounter - I);
                            if (FPass == Password)
                            {
                                Result = true;
                                break;
                            }
                        }
                    }
                }

            }
            return Result;
		}
        
        new public class MetaClass : TElOTPServer.MetaClass
        {
            internal static readonly TElHOTPServer.MetaClass fInstance = new MetaClass();

            public static new TElHOTPServer.MetaClass Instance
            {
                get { return fInstance; }
            }

            public override Type ActualType
            {
                get { return typeof(TElHOTPServer); }
            }
            
            public override object @new(TElOTPUserStorage OTPUserStorage)
            {
                return new TElHOTPServer(OTPUserStorage);
            }
            
            public MetaClass()
            {
            }
            
        }

        /// <summary>
        /// Every server returns the same shared metaclass instance.
        /// </summary>
        public override TElOTPServer.MetaClass GetMetaClass()
        {
            return TElHOTPServer.MetaClass.fInstance;
        }
    }
}
