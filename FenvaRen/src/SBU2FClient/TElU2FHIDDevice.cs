using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using SBUtils;
using SBHID;
using SBU2FHID;
using SBU2FCommon;
using static SBUtils.__Global;
using static SBStrUtils.__Global;
using static SBU2FHID.__Global;
using static SBU2FCommon.__Global;

namespace SBU2FClient
{
	/// <summary>
	/// The class provides an abstracted interface for components that 
	/// use U2F over HID
	/// </summary>
	[ToolboxItem(false)]
	[ComVisible(true)]
	public class TElU2FHIDDevice : TElU2FDevice
    {
        protected internal TElHIDDevice FHIDDevice;
        protected internal uint FCID;
        protected internal string FU2FVersion;
        protected internal byte FCapFlags;
        protected internal byte FVersionInterface;
        protected internal byte FVersionMajor;
        protected internal byte FVersionMinor;
        protected internal byte FVersionBuild;
        protected internal bool FAutoWink;
        /// <summary>
        /// Sends an authenticate request with control byte 7, the U2F "check-only" mode, so no
        /// signature is produced and no touch is needed. The device reports whether it knows
        /// KeyHandle for ApplicationID only through the status word.
        /// </summary>
        protected internal override bool RecognizesKey(byte[] KeyHandle, string ApplicationID)
        {
            byte[] Auth = U2FFormatAuthRequestMessage(EmptyArray(), StrToUTF8(ApplicationID), KeyHandle);
            byte[] FrameV = U2FFormatRequestMessageFrame((byte)((int)U2FCommandCode.cmdAuthenticate), (byte)7, (byte)0, Auth,
                0, (Auth != null) ? ((Array)Auth).Length : 0);
            byte[] Res = U2FHIDMessage(FHIDDevice, FCID, FrameV,
                0, (FrameV != null) ? ((Array)FrameV).Length : 0);
            ushort RetSW = U2FGetStatusCodeFromResponseMessageFrame(Res, 0, (Res != null) ? ((Array)Res).Length : 0);
            // Under check-only, SW_CONDITIONS_NOT_SATISFIED means the handle is known. Any other
            // status, including SW_NO_ERROR or a wrong-data error, yields false.
            return (RetSW == (int)U2FProtocolStatusWord.SW_CONDITIONS_NOT_SATISFIED) ? true : false;
        }

        /// <summary>
        /// Returns the registration response without its trailing two-byte status word. Throws if
        /// licensing fails, on any status other than success or conditions-not-satisfied, or when
        /// retries run out.
        /// </summary>
        protected internal override byte[] RegisterUser(string JSONClientData,
            string ApplicationID, int RetryIterations, int RetryInterval)
        {
            byte[] Result = EmptyArray();
            CheckLicenseKey(5);
            if (!(SwSPackageIncluded(1)))
            {
                throw new EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
            }
            {
                byte[] MsgData = U2FFormatRegistrationRequestMessage(StrToUTF8(JSONClientData), StrToUTF8(ApplicationID));
                byte[] Req = U2FFormatRequestMessageFrame((byte)((int)U2FCommandCode.cmdRegister), (byte)0, (byte)0, MsgData,
                    0, (MsgData != null) ? ((Array)MsgData).Length : 0);
                // Winks only when AutoWink is set and capability bit 0 is present, because Wink
                // itself throws on devices without that bit.
                if (FAutoWink && ((FCapFlags & 1) != 0))
                {
                    Wink();
                }
                int i = 0;
                ushort RetSW;
                // SW_CONDITIONS_NOT_SATISFIED means the device is waiting for a user touch, so the
                // same request is resent. RetryIterations counts resends after the first attempt.
                // For example, 3 iterations at 500 ms allow 4 requests and about 1.5 s of sleeping
                // before the error is thrown. With 0 iterations, only one request is made.
                while (true)
                {
                	Result = U2FHIDMessage(FHIDDevice, FCID, Req,
                        0, (Req != null) ? ((Array)Req).Length : 0);
                    RetSW = U2FGetStatusCodeFromResponseMessageFrame(Result, 0, (Result != null) ? ((Array)Result).Length : 0);
                    if (RetSW == (int)U2FProtocolStatusWord.SW_NO_ERROR)
                    {
                        break;
                    }
                    i++;
                    // Any other status fails at once without waiting.
                    if (((RetSW != (int)U2FProtocolStatusWord.SW_CONDITIONS_NOT_SATISFIED)) || i > RetryIterations)
                    {
                        throw new EElU2FProtocolError(141828, RetSW, U2FStatusCodeToMessage(RetSW));
                    }
                    System.Threading.Thread.Sleep(RetryInterval);
                }
                {
                    byte[] Temp = default(byte[]);
                    // Drops the two status-word bytes at the end of the frame. For example, a
                    // 75-byte response becomes 73 bytes of payload.
                    SetLength(ref Temp, ((Result != null) ? ((Array)Result).Length : 0) - 2);
                    SBMove(Result, 0, Temp, 0, (Temp != null) ? ((Array)Temp).Length : 0);
                    Result = Temp;
                }
                return Result;
            }
        }

        /// <summary>
        /// Same request and retry rules as RegisterUser, but the request asks the device to enforce
        /// user presence and sign. The returned data excludes the trailing status word.
        /// </summary>
        protected internal override byte[] AuthenticateUser(string JSONClientData,
            string ApplicationID, byte[] KeyHandle, int RetryIterations, int RetryInterval)
        {
            byte[] Result = EmptyArray();
            {
                byte[] Auth = U2FFormatAuthRequestMessage(StrToUTF8(JSONClientData), StrToUTF8(ApplicationID), KeyHandle);
                byte[] Req = U2FFormatRequestMessageFrame((byte)((int)U2FCommandCode.cmdAuthenticate), (byte)((int)U2FProtocolAuthenticateFlags.dflEnforceUserPresenceAndSign), (byte)0, Auth,
                    0, (Auth != null) ? ((Array)Auth).Length : 0);
                if (FAutoWink && ((FCapFlags & 1) != 0))
                {
                    Wink();
                }
                int i = 0;
                ushort RetSW;
                while (true)
                {
                    Result = U2FHIDMessage(FHIDDevice, FCID, Req,
                        0, (Req != null) ? ((Array)Req).Length : 0);
                    RetSW = U2FGetStatusCodeFromResponseMessageFrame(Result, 0, (Result != null) ? ((Array)Result).Length : 0);
                    if (RetSW == (int)U2FProtocolStatusWord.SW_NO_ERROR)
                    {
                        break;
                    }
                    i++;
                    if (((RetSW != (int)U2FProtocolStatusWord.SW_CONDITIONS_NOT_SATISFIED)) || i > RetryIterations)
                    {
                        throw new EElU2FProtocolError(141828, RetSW, U2FStatusCodeToMessage(RetSW));
                    }
                    System.Threading.Thread.Sleep(RetryInterval);
                }
                {
                    byte[] Temp = default(byte[]);
                    SetLength(ref Temp, ((Result != null) ? ((Array)Result).Length : 0) - 2);
                    SBMove(Result, 0, Temp, 0, (Temp != null) ? ((Array)Temp).Length : 0);
                    Result = Temp;
                }
                return Result;
            }
        }


        /// <summary>
        /// Opening replaces any previously opened device. The channel ID and version fields come
        /// from the HID init exchange before any U2F command is sent.
        /// </summary>
        protected internal void OpenHID(string DevicePath)
        {
            Close();
            FHIDDevice = new TElHIDDevice();
            try
            {
                FHIDDevice.Open(DevicePath);
                FCID = U2FHIDInit(FHIDDevice, ref FVersionInterface, ref FVersionMajor, ref FVersionMinor, ref FVersionBuild, ref FCapFlags);
                {
                    // A version request with an empty payload. Only "U2F_V2" is accepted.
                    byte[] Frame = U2FFormatRequestMessageFrame((byte)((int)U2FCommandCode.cmdVersion), 0, 0, EmptyArray(),
                        0, 0);
                    byte[] Res = U2FHIDMessage(FHIDDevice, FCID, Frame,
                        0, (Frame != null) ? ((Array)Frame).Length : 0);
                    ushort RetSW = U2FGetStatusCodeFromResponseMessageFrame(Res, 0, (Res != null) ? ((Array)Res).Length : 0);
                    if (RetSW != (int)U2FProtocolStatusWord.SW_NO_ERROR)
                    {
                        throw new EElU2FProtocolError(141828, RetSW, U2FStatusCodeToMessage(RetSW));
                    }
                    // The version string is the response minus its two trailing status bytes.
                    FU2FVersion = StringOfBytes(Res, 0, ((Res != null) ? ((Array)Res).Length : 0) - 2);
                    if (FU2FVersion != "U2F_V2")
                    {
                        throw new EElU2FError(141832, "Unsupported U2F protocol version: {0}", FU2FVersion);
                    }
                }
            }
            catch (Exception)
            {
                {
                    // On any failure the half-opened device is released and the exception is
                    // rethrown. This leaves the object as if never opened, so the public commands
                    // report "Device not opened".
                    object TempObj = FHIDDevice;
                    FreeAndNil(ref TempObj);
                    FHIDDevice = (TElHIDDevice)TempObj;
                }
                throw;
            }
        }

        protected internal override void Close()
        {
            if (FHIDDevice != null)
            {
                {
                    // FreeAndNil takes an object reference by ref, so the field is routed through
                    // an object variable and then assigned back.
                    object TempObj = FHIDDevice;
                    FreeAndNil(ref TempObj);
                    FHIDDevice = (TElHIDDevice)TempObj;
                }
            }
        }


		
		public TElU2FHIDDevice() : base()
		{
			FHIDDevice = null;
			// AutoWink is on by default. RegisterUser and AuthenticateUser still wink only when
			// the device advertises the wink capability.
			FAutoWink = true;
		}
		
		public override void Destroy()
		{
			Close();
			base.Destroy();
		}

		
		
        /// <summary>
        /// Used for locking the device's channel to prevent access from other applications
        /// </summary>
        /// <param name="TimePeriod">specifies the lock duration in milliseconds. Maximum 30 seconds. 
        ///Send this command with 0 timeout to unlock the channel.</param>
        public void Lock(int TimePeriod)
        {
            if (FHIDDevice == null)
            {
                throw new EElU2FError(141825, "Device not opened");
            }
            // The lock time is in milliseconds and must be between 0 and 30000 inclusive. A value
            // of 0 releases the lock.
            if (((TimePeriod < 0)) || ((TimePeriod > 30000)))
            {
                throw new EElU2FError(141827, "Invalid lock time");
            }
            U2FHIDLock(FHIDDevice, FCID, TimePeriod);
        }

        /// <summary>
        /// Explicitly unlocks the device's channel. Same as calling lock with 
        /// the lock length set to 0.
        /// </summary>
        public void Unlock()
        {
            {
                this.Lock(0);
            }
        }

        /// <summary>
        /// This function sends the data to the device and compares the returned value
        ///to the sent one.
        ///Note that for the ping to succeed, the length of data to ping shouldn't exceed 
        ///the maximum allowed length for the HID protocol message data.
        /// </summary>
        public void Ping(byte[] Data)
        {
            if (FHIDDevice == null)
            {
                throw new EElU2FError(141825, "Device not opened");
            }
            U2FHIDPing(FHIDDevice, FCID, Data);
        }

        /// <summary>
        /// Sends a synchronization command to the U2F device. Synchronization commands
        /// instruct a device to discard any corrupt or irrelevant data and return to its
        /// initial state.
        /// </summary>
        public void Sync()
        {
            if (FHIDDevice == null)
            {
                throw new EElU2FError(141825, "Device not opened");
            }
            U2FHIDSync(FHIDDevice, FCID);
        }
        
        
        /// <summary>
		/// This function sends a wink command to the device.
		/// </summary>
		public void Wink()
		{
            if (FHIDDevice == null)
            {
                throw new EElU2FError(141825, "Device not opened");
            }
            // Bit 0 of the capability flags from HID init marks wink support.
            if ((FCapFlags & 1) == 0)
            {
                throw new EElU2FError(141826, "Wink command not supported by the device");
            }
            U2FHIDWink(FHIDDevice, FCID);
		}

        /// <summary>
        /// This function sends a custom U2F HID protocol message to the device.
        /// </summary>
        public byte[] SendMessage(byte[] Data, int StartIndex, int Count)
        {
            if (FHIDDevice == null)
            {
                throw new EElU2FError(141825, "Device not opened");
            }
            // Data is sent as an already formatted message frame. The raw response is returned,
            // including any status word, and it is not checked here.
            return U2FHIDMessage(FHIDDevice, FCID, Data, StartIndex, Count);
        }

        /// <summary>
        /// This function sends a raw U2F HID command specified by its commmand code. The command should use the frame format,
        /// and support the return code frame format.
        /// </summary>
        public byte[] SendVendorCommand(byte Command, byte[] Data, int StartIndex, int Count)
        {
            if (FHIDDevice == null)
            {
                throw new EElU2FError(141825, "Device not opened");
            }
            // Unlike SendMessage, the command byte is supplied separately, and Data is its
            // payload.
            return U2FHIDSendCmd(FHIDDevice, FCID, Command, Data, StartIndex, Count);
        }
        
		protected internal uint ChannelID 
		{
			get 
			{
				return FCID;
			}
		}
		
		/// <summary>
		///  This determines whether the device will automatically wink when the signing is initiated.
		/// </summary>
		public bool AutoWink
		{
			get 
			{
				return FAutoWink;
			}
			set
			{
				FAutoWink = value;
			}
		}



		/// <summary>
		/// The capabilities of the device.
		/// </summary>
		public byte CapabilitiesFlags
		{
			get 
			{
				return FCapFlags;
			}
		}

		/// <summary>
		/// The protocol interface number of the device.
		/// </summary>
		public byte VersionInterface
		{
			get 
			{
				return FVersionInterface;
			}
		}

		/// <summary>
		/// The protocol major number.
		/// </summary>
		public byte VersionMajor
		{
			get 
			{
				return FVersionMajor;
			}
		}

		/// <summary>
		///   The protocol minor number.
		/// </summary>
		public byte VersionMinor
		{
			get 
			{
				return FVersionMinor;
			}
		}

		/// <summary>
		///  The device build number.
		/// </summary>
		public byte VersionBuild
		{
			get 
			{
				return FVersionBuild;
			}
		}
		
		/// <summary>
		/// The version of U2F protocol with which this device is compatible.
		/// </summary>
		public string U2FVersion
		{
			get 
			{
				return FU2FVersion;
			}
		}


		/// <summary>
		/// The HID device object.
		/// </summary>
		public TElHIDDevice HIDDevice
		{
			get 
			{
				return FHIDDevice;
			}
		}
    }
}
