/*
 * Keeps a list of U2F devices and runs U2F registration and authentication on them, either from
 * challenge strings parsed by the caller or from complete JSON request documents. EnumerateDevices
 * fills the shared device list by opening each enumerated HID device, AddDevice appends to it, and
 * Close frees and empties it; every other path reads devices from that list. The JSON-request
 * overloads parse the request and try device and key pairs in order until one device call
 * succeeds. They then answer with a numeric result code and a JSON response, and they rethrow only
 * when the default exception handler asks for it. The other public overloads throw on failure
 * instead. Destroy frees the devices, the list and the lock, so nothing else can be called after
 * it.
 */
using System; 
using SBUtils;
using SBConstants;
using System.Collections;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace SBU2FClient
{
  /// <summary>
  /// Represents a state machine, driven by touching the U2F security key, registered at the FIDO server.
  /// </summary>
  [ToolboxItem(true)]
  [ComVisible(true)]
  public class TElU2FClient : TSBComponentBase
  {
    /// <summary>
    /// Holds devices in the order they were enumerated or added. The lookups and the JSON request
    /// loops scan it from index 0, so earlier devices are tried first, and Close frees every entry.
    /// </summary>
    protected internal ArrayList FDeviceList;
    /// <summary>
    /// Lock taken for reading by the U2FDevices indexer and freed in Destroy.
    /// </summary>
    protected internal SBSharedResource.TElSharedResource FAccess;
    /// <summary>
    /// Attempt count passed to device calls when a request gives no timeout; set to 16 by the
    /// constructor.
    /// </summary>
    protected internal int FRetryIterations;
    /// <summary>
    /// Pause between attempts in milliseconds, 1000 by default. It is also the divisor that turns a
    /// requested timeout into an attempt count.
    /// </summary>
    protected internal int FRetryInterval;

    protected int GetU2FDeviceCount() {
      return FDeviceList.Count;
    }

    /// <summary>
    /// Reads one entry under the shared lock. The finally block releases the lock even when an
    /// out-of-range index makes the ArrayList throw.
    /// </summary>
    protected TElU2FDevice GetU2FDevice(int Index) {
      FAccess.WaitToRead();
      try
      {
        return FDeviceList[Index] as TElU2FDevice;
      }
      finally
      {
        FAccess.Done();
      }
    }

    /// <summary>
    /// Linear scan that returns the first device whose RecognizesKey accepts the handle and
    /// application ID, or null when none does or the list is empty.
    /// </summary>
    protected TElU2FDevice FindDeviceByKey(byte[] KeyHandle, string ApplicationID) {
      TElU2FDevice Result = null;

      for (int i = 0; i <= FDeviceList.Count - 1; i++)
      {
        if ((FDeviceList[i] as TElU2FDevice).RecognizesKey(KeyHandle, ApplicationID))
        {
          Result = FDeviceList[i] as TElU2FDevice;
          return Result;
        }
      }
      return Result;
    }

    /// <summary>
    /// Tries the keys in order and scans all devices for each key, so key order outranks device
    /// order. With keys K1 and K2, if device D2 knows K1 and D1 knows K2, the result is D2 with
    /// FoundKey set to K1. FoundKey is reset first, so a null result always comes with a null key.
    /// </summary>
    protected TElU2FDevice FindDeviceByKey(SBU2FCommon.TElU2FUserKeys Keys, string ApplicationID, ref SBU2FCommon.TElU2FUserKey FoundKey) {
      TElU2FDevice Result = null;
      FoundKey = null;

      for (int i = 0; i <= Keys.Count - 1; i++)
      {
        Result = FindDeviceByKey(Keys[i].KeyHandle, ApplicationID);
        if (Result != null)
        {
          FoundKey = Keys[i];
          return Result;
        }
      }
      return Result;
    }

    /// <summary>
    /// Innermost registration step: license checks, then the device call with the component's own
    /// retry count and interval. A null device raises protocol error 141831 instead of a null
    /// dereference.
    /// </summary>
    protected byte[] RegisterUser(TElU2FDevice Device, string JSONClientData, string ApplicationID) {
      SBUtils.__Global.CheckLicenseKey(5);
      if (!SBUtils.__Global.SwSPackageIncluded(1))
        throw new EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
      if (Device == null)
        throw new SBU2FCommon.EElU2FProtocolError(141831, "U2F device not specified");
      return Device.RegisterUser(JSONClientData, ApplicationID, FRetryIterations, FRetryInterval);
    }

    protected void RegisterUser(TElU2FDevice Device, string Challenge, string ApplicationID, ref string JSONClientData, ref byte[] RegistrationData) {
      SBUtils.__Global.CheckLicenseKey(5);
      if (!SBUtils.__Global.SwSPackageIncluded(1))
        throw new EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
      // The client data is built here and handed back through the ref parameter, so the caller
      // holds exactly the text that was passed to the device together with the registration data.
      JSONClientData = SBU2FCommon.__Global.U2FJSONFormatClientData("navigator.id.finishEnrollment", Challenge, ApplicationID, "unused");
      RegistrationData = RegisterUser(Device, JSONClientData, ApplicationID);
    }

    /// <summary>
    /// Device selection: an empty list raises 141830, a null device with more than one listed
    /// raises 141831, and a null device with exactly one listed uses that one.
    /// </summary>
    public void RegisterUser(TElU2FDevice Device, string JSONRegistrationChallenge, ref string JSONClientData, ref byte[] RegistrationData) {
      string Challenge = null;
      string ApplicationID = null;
      string ProtoVersion = null;
      SBUtils.__Global.CheckLicenseKey(5);
      if (!SBUtils.__Global.SwSPackageIncluded(1))
        throw new EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
      if (FDeviceList.Count == 0)
        throw new SBU2FCommon.EElU2FProtocolError(141830, "No U2F devices detected");
      if ((Device == null) && (FDeviceList.Count > 1))
        throw new SBU2FCommon.EElU2FProtocolError(141831, "U2F device not specified");
      if (Device == null)
        Device = FDeviceList[0] as TElU2FDevice;
      // The parser fills the challenge, application ID and version. Only U2F_V2 is accepted; any
      // other version raises EElU2FError with the version in the message.
      SBU2FCommon.__Global.U2FJSONParseRegistrationChallenge(JSONRegistrationChallenge, ref Challenge, ref ApplicationID, ref ProtoVersion);
      if (ProtoVersion != "U2F_V2")
        throw new SBU2FCommon.EElU2FError(141832, "Unsupported U2F protocol version: {0}", ProtoVersion);
      RegisterUser(Device, Challenge, ApplicationID, ref JSONClientData, ref RegistrationData);
    }

    /// <summary>
    /// Result codes: 0 on success; 2 when the request fails to parse or an application ID is
    /// missing; 5 when a device raises protocol error 27013; 1 when an attempt or the scan failed
    /// with a message; 4 when no device call failed at all, e.g. no devices, every device already
    /// registered, or no U2F_V2 request.
    /// </summary>
    public int RegisterUser(string U2FRegisterRequest, ref string U2FRegisterResponse) {
      SBUtils.__Global.CheckLicenseKey(5);
      if (!SBUtils.__Global.SwSPackageIncluded(1))
        throw new EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
      int Result = 1;
      // Cleared first so that every exit path either overwrites it or leaves it empty.
      U2FRegisterResponse = "";

      string DefaultApplicationID = null;
      int RequestedTimeout = 0;
      int RecommendedApiVersion = 0;
      // All three collections are filled by the loader and freed in the outer finally block on
      // every exit, including the early returns.
      SBU2FCommon.TElU2FJSRegisterRequests Requests = new SBU2FCommon.TElU2FJSRegisterRequests();
      SBU2FCommon.TElU2FUserKeys ExcludedKeys = new SBU2FCommon.TElU2FUserKeys(null);
      SBStringList.TElStringList ExcludedApps = new SBStringList.TElStringList();

      try
      {
        short Status;
        try
        {
          // The loader's status value is echoed into every later response.
          Status = SBU2FCommon.__Global.U2FJSONLoadU2FRegisterRequest(U2FRegisterRequest, ref DefaultApplicationID, Requests, ExcludedKeys, ExcludedApps, ref RequestedTimeout, ref RecommendedApiVersion);
        }
        catch (Exception E)
        {
          if (SBUtils.__Global.DefaultExceptionHandler(E))
            throw;
          Result = 2;
          // On a parse failure, status 2 is passed in place of the loader's status, which was
          // never assigned.
          U2FRegisterResponse = SBU2FCommon.__Global.U2FJSONSaveU2FRegisterResponseError(Result, E.Message, RecommendedApiVersion, 2);
          return Result;
        }

        string LastMessage = "";

        // look if any device(s) recognize(s) the request

        try
        {
          // The first device that completes a registration ends the method. Devices that fail only
          // record their message before the loop moves on.
          for (int i = 0; i <= FDeviceList.Count - 1; i++)
          {
            TElU2FDevice Device = FDeviceList[i] as TElU2FDevice;

            // check if a registration is required, or if the key is already registered

            bool AlreadyRegistered = false;
            // A device that recognizes any excluded key is skipped entirely, so no second
            // registration is made on it.
            for (int j = 0; j <= ExcludedKeys.Count - 1; j++)
            {
              SBU2FCommon.TElU2FUserKey ExcludedKey = ExcludedKeys[j];
              if (ExcludedKey.Version != "U2F_V2")
                continue;

              bool ConsiderTransport = false;
              // Transports 0 lets the key apply to any device. Otherwise the key applies only when
              // bit value 8 is set and the device is a HID device. For example, 12 on a HID device
              // is considered (12 & 8 = 8), while 4 is skipped.
              if (ExcludedKey.Transports == 0) // not specified
                ConsiderTransport = true;
              else if (((ExcludedKey.Transports & 8) == 8)
                && (Device is TElU2FHIDDevice))
                ConsiderTransport = true;
              if (!ConsiderTransport)
                continue;

              string ExcludedAppId = "";
              // Application IDs run parallel to ExcludedKeys by index. A missing or empty entry
              // falls back to the default, and if that is empty too, the whole call ends with
              // result 2.
              if (ExcludedApps.Count > j)
                ExcludedAppId = ExcludedApps[j];
              if (string.IsNullOrEmpty(ExcludedAppId))
                ExcludedAppId = DefaultApplicationID;
              if (string.IsNullOrEmpty(ExcludedAppId))
              {
                Result = 2;
                U2FRegisterResponse = SBU2FCommon.__Global.U2FJSONSaveU2FRegisterResponseError(Result, "", RecommendedApiVersion, Status);
                return Result;
              }

              AlreadyRegistered = Device.RecognizesKey(ExcludedKey.KeyHandle, ExcludedAppId);
              if (AlreadyRegistered)
                break;
            }

            if (AlreadyRegistered)
              continue;

            // select key for registration

            for (int j = 0; j <= Requests.Count - 1; j++)
            {
              // Requests are tried in order for each device that is not excluded, and entries that
              // are not U2F_V2 are skipped.
              if (Requests[j].Version != "U2F_V2")
                continue;

              // Uses the same fallback as the excluded keys. A request without any application ID
              // ends the call with 2, even if later requests have one.
              string AppId = Requests[j].ApplicationID;
              if (string.IsNullOrEmpty(AppId))
                AppId = DefaultApplicationID;
              if (string.IsNullOrEmpty(AppId))
              {
                Result = 2;
                U2FRegisterResponse = SBU2FCommon.__Global.U2FJSONSaveU2FRegisterResponseError(Result, "", RecommendedApiVersion, Status);
                return Result;
              }

              string ClientData = SBU2FCommon.__Global.U2FJSONFormatClientData(
                "navigator.id.finishEnrollment", Requests[j].Challenge, AppId, "unused"
              );
              try
              {

                // touch the key and retrieve a key handle

                int Iterations;
                // Converts the timeout in seconds into attempts. 30 with an interval of 1000 gives
                // 30*1000/1000 = 30, and 10 with 500 gives 20. Integer division truncates, so 5
                // with 3000 gives 1. A timeout of zero or less uses RetryIterations instead.
                if (RequestedTimeout > 0)
                  Iterations = RequestedTimeout * 1000 / RetryInterval;
                else
                  Iterations = RetryIterations;

                // On success the method returns at once with result 0, and the response holds the
                // client data and the registration data.
                byte[] RegistrationData = Device.RegisterUser(ClientData, AppId, Iterations, RetryInterval);
                Result = 0;
                U2FRegisterResponse = SBU2FCommon.__Global.U2FJSONSaveU2FRegisterResponse(
                  "U2F_V2", ClientData, RegistrationData, RecommendedApiVersion, Status
                );

                return Result;
              }
              catch (Exception E)
              {
                if (SBUtils.__Global.DefaultExceptionHandler(E))
                  throw;
                // Protocol error code 27013 stops the whole search with result 5. Any other error
                // is recorded, and the next request or device is tried.
                if ((E is SBU2FCommon.EElU2FProtocolError) && ((E as SBU2FCommon.EElU2FProtocolError).SupplErrorCode == 27013))
                {
                  Result = 5;
                  U2FRegisterResponse = SBU2FCommon.__Global.U2FJSONSaveU2FRegisterResponseError(Result, "", RecommendedApiVersion, Status);
                  return Result;
                }
                // Only the last failure's message survives into the final response.
                LastMessage = E.Message;
              }
            }
          }
        }
        catch (Exception E)
        {
          // Catches errors raised outside the per-attempt try block, such as from RecognizesKey or
          // from formatting the client data, and reports them with result 1.
          if (SBUtils.__Global.DefaultExceptionHandler(E))
            throw;
          Result = 1;
          U2FRegisterResponse = SBU2FCommon.__Global.U2FJSONSaveU2FRegisterResponseError(Result, E.Message, RecommendedApiVersion, Status);
          return Result;
        }

        // Reached only when no attempt succeeded and no early return happened.
        if (string.IsNullOrEmpty(LastMessage))
        {
          Result = 4;
          U2FRegisterResponse = SBU2FCommon.__Global.U2FJSONSaveU2FRegisterResponseError(Result, "", RecommendedApiVersion, Status);
        }
        else
        {
          Result = 1;
          U2FRegisterResponse = SBU2FCommon.__Global.U2FJSONSaveU2FRegisterResponseError(Result, LastMessage, RecommendedApiVersion, Status);
        }
      }
      finally 
      {
        // A temporary object variable is needed because FreeAndNil takes an object by ref.
        object Obj = Requests;
        SBUtils.__Global.FreeAndNil(ref Obj);
        Obj = ExcludedKeys;
        SBUtils.__Global.FreeAndNil(ref Obj);
        Obj = ExcludedApps;
        SBUtils.__Global.FreeAndNil(ref Obj);
      }

      // Carries 4 or 1 from the fallback branches above; every other outcome has already returned.
      return Result;
    }

    /// <summary>
    /// Picks the device by key order through FindDeviceByKey and raises 141829 when no device knows
    /// any key. FoundKey is non-null whenever a device is found, so the key handle read is defined.
    /// </summary>
    protected byte[] AuthenticateUser(string JSONClientData, string ApplicationID, SBU2FCommon.TElU2FUserKeys UserKeys)
    {
      SBUtils.__Global.CheckLicenseKey(5);
      if (!SBUtils.__Global.SwSPackageIncluded(1))
        throw new EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
      SBU2FCommon.TElU2FUserKey FoundKey = null;
      TElU2FDevice Device = FindDeviceByKey(UserKeys, ApplicationID, ref FoundKey);
      if (Device == null)
        throw new SBU2FCommon.EElU2FProtocolError(141829, "No devices, registered on the server, have been found");

      return Device.AuthenticateUser(JSONClientData, ApplicationID, FoundKey.KeyHandle, FRetryIterations, FRetryInterval);
    }

    /// <summary>
    /// The license checks happen in the overload it calls. The client data type here is
    /// navigator.id.getAssertion rather than the enrollment type.
    /// </summary>
    protected void AuthenticateUser(string Challenge, string ApplicationID, SBU2FCommon.TElU2FUserKeys UserKeys, ref string JSONClientData, ref byte[] AuthData)
    {
      JSONClientData = SBU2FCommon.__Global.U2FJSONFormatClientData("navigator.id.getAssertion", Challenge, ApplicationID, "unused");
      AuthData = AuthenticateUser(JSONClientData, ApplicationID, UserKeys);
    }

    /// <summary>
    /// Unlike registration, the caller does not pick the device. The device is chosen by which one
    /// recognizes one of UserKeys.
    /// </summary>
    public void AuthenticateUser(string JSONAuthenticationChallenge, SBU2FCommon.TElU2FUserKeys UserKeys, ref string JSONClientData, ref byte[] AuthData)
    {
      string Challenge = "";
      string ApplicationID = "";
      string ProtoVersion = "";
      SBU2FCommon.__Global.U2FJSONParseAuthenticationChallenge(JSONAuthenticationChallenge, ref Challenge, ref ApplicationID, ref ProtoVersion);
      if (ProtoVersion != "U2F_V2")
        throw new SBU2FCommon.EElU2FError(141832, "Unsupported U2F protocol version: {0}", ProtoVersion);
      AuthenticateUser(Challenge, ApplicationID, UserKeys, ref JSONClientData, ref AuthData);
    }

    /// <summary>
    /// Uses the same result-code scheme as the JSON RegisterUser: 0 success, 2 parse failure or
    /// missing application ID or challenge, 5 for protocol error 27013, 1 for a failure with a
    /// message, and 4 when nothing was attempted.
    /// </summary>
    public int AuthenticateUser(string U2FSignRequest, ref string U2FSignResponse)
    {
      SBUtils.__Global.CheckLicenseKey(5);
      if (!SBUtils.__Global.SwSPackageIncluded(1))
        throw new EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
      int Result = 1;

      U2FSignResponse = "";
      string DefaultChallenge = "";
      string DefaultApplicationID = "";
      int RequestedTimeout = 0;
      int RecommendedApiVersion = 0;
      SBU2FCommon.TElU2FUserKeys AllowedKeys = new SBU2FCommon.TElU2FUserKeys(null);
      SBStringList.TElStringList AllowedApps = new SBStringList.TElStringList();
      SBStringList.TElStringList Challenges = new SBStringList.TElStringList();

      try
      {
        short Status;

        try
        {

          // Besides the defaults, the loader fills Challenges and AllowedApps as lists running
          // parallel to AllowedKeys by index.
          Status = SBU2FCommon.__Global.U2FJSONLoadU2FSignRequest(
            U2FSignRequest, ref DefaultChallenge, ref DefaultApplicationID, AllowedKeys, Challenges, AllowedApps, ref RequestedTimeout, ref RecommendedApiVersion);
        }
        catch (Exception E)
        {
          if (SBUtils.__Global.DefaultExceptionHandler(E))
            throw;
          Result = 2;
          U2FSignResponse = SBU2FCommon.__Global.U2FJSONSaveU2FSignResponseError(Result, E.Message, RecommendedApiVersion, 2);
          return Result;
        }

        string LastMessage = "";

        try
        {

          // look if any device(s) recognize(s) the request

          for (int i = 0; i <= FDeviceList.Count - 1; i++)
          {
            // Device order is outer and key order inner here, so the first listed device wins.
            // This is the reverse of FindDeviceByKey, where key order wins.
            TElU2FDevice Device = FDeviceList[i] as TElU2FDevice;

            // select key for authentication

            for (int j = 0; j <= AllowedKeys.Count - 1; j++)
            {
              SBU2FCommon.TElU2FUserKey AllowedKey = AllowedKeys[j];
              if (AllowedKey.Version != "U2F_V2")
                continue;

              bool ConsiderTransport = false;
              // Same transport rule as for the excluded keys: 0 matches any device, otherwise bit
              // value 8 is required together with a HID device.
              if (AllowedKey.Transports == 0) // not specified
                ConsiderTransport = true;
              else if (((AllowedKey.Transports & 8) == 8)
                && (Device is TElU2FHIDDevice))
                ConsiderTransport = true;
              if (!ConsiderTransport)
                continue;

              string AppId = "";

              if (AllowedApps.Count > j)
                AppId = AllowedApps[j];
              if (string.IsNullOrEmpty(AppId))
                AppId = DefaultApplicationID;
              // A key without any application ID ends the whole call with 2, even before checking
              // whether this device knows the key.
              if (string.IsNullOrEmpty(AppId))
              {
                Result = 2;
                U2FSignResponse = SBU2FCommon.__Global.U2FJSONSaveU2FSignResponseError(Result, "", RecommendedApiVersion, Status);
                return Result;
              }

              // A challenge is looked up only for keys this device recognizes. A missing challenge
              // on an unrecognized key therefore does not fail the call.
              bool Recognizes = Device.RecognizesKey(AllowedKey.KeyHandle, AppId);

              if (Recognizes)
              {
                string Challenge = "";

                // The challenge is chosen by the key's index and falls back to the default. If
                // both are empty, the call ends with 2.
                if (Challenges.Count > j)
                  Challenge = Challenges[j];
                if (string.IsNullOrEmpty(Challenge))
                  Challenge = DefaultChallenge;
                if (string.IsNullOrEmpty(Challenge))
                {
                  Result = 2;
                  U2FSignResponse = SBU2FCommon.__Global.U2FJSONSaveU2FSignResponseError(Result, "", RecommendedApiVersion, Status);
                  return Result;
                }

                string ClientData = SBU2FCommon.__Global.U2FJSONFormatClientData(
                  "navigator.id.getAssertion", Challenge, AppId, "unused"
                );

                try
                {
                  // touch the key and authenticate the user

                  int Iterations;
                  // Uses the same timeout conversion as registration, e.g. 20 seconds with 1000 ms
                  // gives 20 attempts.
                  if (RequestedTimeout > 0)
                    Iterations = RequestedTimeout * 1000 / RetryInterval;
                  else
                    Iterations = RetryIterations;

                  // The matched key's handle goes to the device and is also written into the
                  // response beside the signature data and the client data.
                  byte[] SignResponse = Device.AuthenticateUser(ClientData, AppId, AllowedKey.KeyHandle, Iterations, RetryInterval);

                  Result = 0;
                  U2FSignResponse = SBU2FCommon.__Global.U2FJSONSaveU2FSignResponse(
                    AllowedKey.KeyHandle, SignResponse, ClientData, RecommendedApiVersion, Status
                  );

                  return Result;
                }
                catch (Exception E)
                {
                  if (SBUtils.__Global.DefaultExceptionHandler(E))
                    throw;
                  // Error code 27013 ends the search with 5. Any other error is recorded, and
                  // scanning continues with the next key, then the next device.
                  if ((E is SBU2FCommon.EElU2FProtocolError) && ((E as SBU2FCommon.EElU2FProtocolError).SupplErrorCode == 27013))
                  {
                    Result = 5;
                    U2FSignResponse = SBU2FCommon.__Global.U2FJSONSaveU2FSignResponseError(Result, "", RecommendedApiVersion, Status);
                    return Result;
                  }
                  LastMessage = E.Message;
                }
              }
            }
          }
        }
        catch (Exception E)
        {
          if (SBUtils.__Global.DefaultExceptionHandler(E))
            throw;
          Result = 1;
          U2FSignResponse = SBU2FCommon.__Global.U2FJSONSaveU2FSignResponseError(Result, E.Message, RecommendedApiVersion, Status);
          return Result;
        }

        if (string.IsNullOrEmpty(LastMessage))
        {
          Result = 4;
          U2FSignResponse = SBU2FCommon.__Global.U2FJSONSaveU2FSignResponseError(Result, "", RecommendedApiVersion, Status);
        }
        else
        {
          Result = 1;
          U2FSignResponse = SBU2FCommon.__Global.U2FJSONSaveU2FSignResponseError(Result, LastMessage, RecommendedApiVersion, Status);
        }

        // Returns from inside the try block; the finally block still frees the three collections.
        return Result;
      }
      finally 
      {
        object Obj = AllowedKeys;
        SBUtils.__Global.FreeAndNil(ref Obj);
        Obj = AllowedApps;
        SBUtils.__Global.FreeAndNil(ref Obj);
        Obj = Challenges;
        SBUtils.__Global.FreeAndNil(ref Obj);
      }
    }

    /// <summary>
    /// Closes and frees every listed device, including ones added through AddDevice, then empties
    /// the list so EnumerateDevices can fill it again.
    /// </summary>
    protected void Close() {
      for (int i = 0; i <= FDeviceList.Count - 1; i++)
      {
        TElU2FDevice Device = FDeviceList[i] as TElU2FDevice;
        Device.Close();
        object Obj = Device;
        SBUtils.__Global.FreeAndNil(ref Obj);
      }
      FDeviceList.Clear();
    }

    /// <summary>
    /// Creates an instance of the component. 
    /// </summary>
		public TElU2FClient(TSBComponentBase AOwner)
		{
      // Sets up the shared state and the retry defaults that every device call uses.
      FDeviceList = new ArrayList();
      FAccess = new SBSharedResource.TElSharedResource();
      FRetryIterations = 16;
      FRetryInterval = 1000;
    }

    public TElU2FClient() : this(null) { }

    /// <summary>
    /// Destroys the object.
    /// </summary>
    public override void Destroy()
    {
      // Devices are closed before the list that holds them is freed. Writing the nulled
      // temporaries back leaves both fields null afterwards.
      Close();
      object Obj = FAccess;
      SBUtils.__Global.FreeAndNil(ref Obj);
      FAccess = Obj as SBSharedResource.TElSharedResource;
      Obj = FDeviceList;
      SBUtils.__Global.FreeAndNil(ref Obj);
      FDeviceList = Obj as ArrayList;
      base.Destroy();
    }

    /// <summary>
    /// Adds a device to the list of devices inserted into the client. 
    /// </summary>
    /// <param name="Device">TElU2FDevice object to add to the list of devices in the client.</param>
    /// <returns>None.</returns>
    public void AddDevice(TElU2FDevice Device) {
      // Has no null or duplicate check. The device is scanned like an enumerated one, and Close or
      // Destroy will close and free it.
      FDeviceList.Add(Device);
    }

    /// <summary>
    /// Enumerates all the U2F devices that reports to have the U2F descriptor installed. 
    /// </summary>
    /// <returns>None.</returns>
    /// <remarks>The method also opens all the devices and adds them to the <see
    /// cref="SBU2FClient.TElU2FClient.U2FDevices">U2FDevices</see> property. Devices that were
    /// enumerated before are closed and removed first, so the method can be called repeatedly on a
    /// single instance of the TElU2FClient class when the set of devices changes.</remarks>
    public void EnumerateDevices() {
      // Closes and frees the devices from any earlier enumeration first, so repeated calls do not
      // keep stale handles.
      Close();

      SBHID.TElHIDDeviceInfoList HIDList = SBU2FHID.__Global.U2FHIDEnumerateDevices();
      for (int i = 0; i <= HIDList.Count - 1; i++)
      {
        SBHID.TElHIDDeviceInfo Info = HIDList[i] as SBHID.TElHIDDeviceInfo;
        TElU2FHIDDevice Dev = new TElU2FHIDDevice();
        try
        {
          // A device that fails to open is freed and skipped without an error, so only opened
          // devices reach the list.
          Dev.OpenHID(Info.DevicePath);
          FDeviceList.Add(Dev);
        }
        catch (Exception)
        {
          object DevObj = Dev;
          SBUtils.__Global.FreeAndNil(ref DevObj);
        }
      }
      object ListObj = HIDList;
      // The info list is freed once every device path has been used to open a device.
      SBUtils.__Global.FreeAndNil(ref ListObj);
    }

    /// <summary>
    /// Specifies how many retry iterations should be made when trying to talk to a U2F device. 
    /// </summary>
    /// <value>
    /// The value of 16 is sufficient for most U2F devices.
    /// </value>
    public int RetryIterations { get { return FRetryIterations; } }

    /// <summary>
    /// Specifies an interval between retry iterations when talking to a U2F device. 
    /// </summary>
    /// <value>
    /// The value of 1000 is sufficient for most U2F devices. The value is measured in milliseconds.
    /// </value>
    public int RetryInterval { get { return FRetryInterval; } }

    /// <summary>
    /// The number of U2F devices known to the TElU2FClient object. 
    /// </summary>
    public int U2FDeviceCount { get { return GetU2FDeviceCount(); }  }

    /// <summary>
    /// A collection of U2F devices known to the TElU2FClient object. 
    /// </summary>
    /// <param name="Index"> Index to the U2FDevices collection</param>
    /// <returns>An object of type TElU2FDevice, representing a U2F device that was found and
    /// initialized.</returns>
    /// <value>Zero-based index, limited to the number of objects returned by the <see
    /// cref="SBU2FClient.TElU2FClient.U2FDeviceCount">U2FDeviceCount</see> property.</value>
    [System.Runtime.CompilerServices.IndexerName("U2FDevices")]
    public TElU2FDevice this[int Index] { get { return GetU2FDevice(Index); } }
  }
}
