/*
 * Wraps a set of SOAP bindings for a license service behind one object per serial number. You
 * construct it with a serial number, call a check or request, and then read ErrorText and
 * ErrorNumber to see what went wrong. Server reachability is cached in static fields shared by all
 * instances. Serial-number validity is cached per instance until SerialNumber is assigned again.
 * Most operations first require SerialNumberValid, which itself requires ServerReachable, and
 * GetSiteKey runs VersionAllowed first, so one call can make several service requests. The license
 * operations catch exceptions, log them and report them through the error fields, returning false,
 * 0 or an empty string instead of throwing.
 */
using System;
using System.Collections.Generic;
namespace FenvaRen
{
    public class RoboLicenseServer
    {   
        /// <summary>
        /// Tri-state cache. Null means no answer has been obtained, either because the server was
        /// unreachable or because the call threw, so the next SerialNumberValid query asks the
        /// service again. True or false is reused until SerialNumber is assigned.
        /// </summary>
        private bool? m_bSerialNumberValid; 
        private string m_strSN;

        /// <summary>
        /// Error state of the most recent operation; each operation resets it before working, so
        /// zero with empty text means nothing was recorded. Codes set in this class are 10000 for a
        /// failed precondition, 15000 for a SOAP fault with a non-numeric code, 20000 for other
        /// exceptions, 1000 for a refused version, or the fault code's own number.
        /// </summary>
        private string m_strErrorText;
        private int m_iErrorNumber;

        /// <summary>
        /// Each binding is created on first use and then kept for the life of the instance.
        /// </summary>
        GetUnitsBinding               m_oGetUnits;
        SerialNumberValidBinding      m_oSerialNumberValid;
        VersionAllowedBinding         m_oVersionAllowed;
        ActivateLicenseBinding        m_oActivateLicense;
        RemoveLicenseBinding          m_oRemoveLicense;
        SubmitUpgradeRequestToSalesBinding m_oUpgradeRequest;
        SubmitEvalExtensionRequestBinding  m_oExtensionRequest;
        SubmitReauthRequestBinding    m_oReauthRequest;

        static Common.Logging.ILog logger = Common.Logging.LogManager.GetLogger<RoboLicenseServer>();
        /// <summary>
        /// Shared by every instance: the last reachability answer and the Now() value when it was
        /// taken, where 0 means no successful check yet.
        /// </summary>
        static bool? m_bServerReachable;
        static int m_lastServerCheck = 0;

        /// <summary>
        /// Whole seconds since the Unix epoch in UTC, rounded by Convert.ToInt32; used only to
        /// compare check times.
        /// </summary>
        static private int Now()
        {
            return Convert.ToInt32((DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds);
        }

        static public bool ServerReachable
        {
            get
            {
                // The cached answer is reused only while Now() still equals the last check time.
                // For example, with the last check at 1000, Now() of 1000 reuses it and 1001 sends
                // a new request.
                if (!m_bServerReachable.HasValue || m_lastServerCheck == 0 || (Now() - m_lastServerCheck) > 0)
                {
                    try
                    {
                        logger.InfoFormat("Checking if server is reachable!");
                        ServerReachableBinding oServerReachable = new ServerReachableBinding();
                        m_bServerReachable = oServerReachable.ServerReachable(0);
                        m_lastServerCheck = Now();
                    }
                    catch (Exception e)
                    {
                        logger.Warn(e);
                        // Any failure reads as unreachable; the check time is not stamped here, so
                        // a later access may query again.
                        m_bServerReachable = false;
                    }
                }
                return m_bServerReachable.Value;
            }
        }

        /// <summary>
        /// Asynchronous form of ServerReachable. With a fresh cached answer, the callback runs at
        /// once on the caller's thread. Otherwise it runs from the binding's completion callback
        /// after the answer, or false on failure, has been stored in the shared fields.
        /// </summary>
        static public void BeginServerReachable(Action<bool> callback)
        {
            if (!m_bServerReachable.HasValue || m_lastServerCheck == 0 || (Now() - m_lastServerCheck) > 0)
            {
                logger.InfoFormat("Checking if server is reachable!");
                ServerReachableBinding oServerReachable = new ServerReachableBinding();
                oServerReachable.BeginServerReachable(0, result =>
                {
                    try
                    {
                        m_bServerReachable = oServerReachable.EndServerReachable(result);
                        m_lastServerCheck = Now();
                    }
                    catch (Exception e)
                    {
                        logger.Warn(e);
                        m_bServerReachable = false;
                        // Unlike the synchronous getter, a failure here also stamps the check
                        // time.
                        m_lastServerCheck = Now();
                    }
                    callback(m_bServerReachable.Value);
                }, null);
            }
            else
            {
                callback(m_bServerReachable.Value);
            }
        }


        /// <summary>
        /// The length test uses the trimmed value, but the value is stored untrimmed. Anything
        /// other than 12 characters falls back to "*EVAL*", which GetSiteKey handles separately. A
        /// null argument throws from Trim.
        /// </summary>
        public RoboLicenseServer(string SerialNumber)
        {
            if (SerialNumber.Trim().Length == 12)
                this.SerialNumber = SerialNumber;
            else
                this.SerialNumber = "*EVAL*";
        }
        public RoboLicenseServer()
        {
            this.SerialNumber = "*EVAL*";
        }
        public string SerialNumber
        {
            get
            {
                return m_strSN;
            }
            // Clearing the cache makes the next SerialNumberValid query go to the service for the
            // new value; ErrorNumber is not reset here.
            set
            {
                m_bSerialNumberValid = null;
                m_strSN = value;
                m_strErrorText = "";
            }
        }
        public string ErrorText { get { return m_strErrorText; } }

        public int ErrorNumber { get { return m_iErrorNumber; } }


        public bool SerialNumberValid
        {
            get
            {
                // A cached answer returns before the error fields are touched, so they still
                // describe whatever ran before.
                if (m_bSerialNumberValid != null)
                    return m_bSerialNumberValid.Value;

                m_strErrorText = "";
                m_iErrorNumber = 0;

                try
                {
                    if (ServerReachable)
                    {
                        if (null == m_oSerialNumberValid)
                            m_oSerialNumberValid = new SerialNumberValidBinding();
                        logger.InfoFormat("Checking if {0} is a valid serial number", m_strSN);
                        m_bSerialNumberValid = m_oSerialNumberValid.SerialNumberValid(m_strSN);
                        if (!m_bSerialNumberValid.Value)
                            logger.InfoFormat("{0} is not a valid serial number", m_strSN);
                    }
                    else if (m_strErrorText.Length == 0)
                    {
                        m_strErrorText = "License server is unreachable.";
                        m_iErrorNumber = 10000;
                    }

                    // When the server was unreachable, the cache is still null, so this returns
                    // false and the next query retries.
                    return m_bSerialNumberValid.GetValueOrDefault();
                }
                catch (System.Web.Services.Protocols.SoapHeaderException e)
                {
                    logger.Warn(e); 
                    m_strErrorText = e.ToString();
                    int iErrorNum = 0;
                    // The fault code's name is parsed as a number. A code named "905" gives 905,
                    // while a non-numeric name such as "Server" fails TryParse, leaves 0 and maps
                    // to 15000.
                    int.TryParse(e.Code.Name.ToString(), out iErrorNum);
                    if (iErrorNum != 0)
                        m_iErrorNumber = iErrorNum;
                    else
                        m_iErrorNumber = 15000;
                    return false;
                }
                catch (System.Exception e)
                {
                    logger.Warn(e); 
                    // Unlike the other operations, 20000 is set here even when an earlier message
                    // is kept.
                    if (m_strErrorText.Length == 0)
                        m_strErrorText = e.ToString();
                    m_iErrorNumber = 20000;
                    return false;
                }

            }
        }

        /// <summary>
        /// Returns the service's unit count for a valid serial, or 0 when the serial is invalid,
        /// the server is unreachable or a call fails; the error fields tell these cases apart.
        /// </summary>
        public int Units
        {
            get
            {
                int iUnits = 0;

                m_strErrorText = "";
                m_iErrorNumber = 0;

                try
                {
                    // SerialNumberValid may record its own error after the reset above, and the
                    // Length test keeps that more specific message instead of the generic one
                    // below.
                    if (SerialNumberValid)
                    {
                        if (null == m_oGetUnits)
                            m_oGetUnits = new GetUnitsBinding();
                        logger.InfoFormat("Checking units for {0}", m_strSN);
                        iUnits = m_oGetUnits.GetUnits(m_strSN);
                        logger.InfoFormat("Got units {0} for {1}", iUnits, m_strSN);
                    }
                    else if (m_strErrorText.Length == 0)
                    {
                        m_strErrorText = "Serial number is not valid.";
                        m_iErrorNumber = 10000;
                    }
                }
                catch (System.Web.Services.Protocols.SoapHeaderException e)
                {
                    logger.Warn(e);
                    m_strErrorText = e.ToString();
                    int iErrorNum = 0;
                    int.TryParse(e.Code.Name.ToString(), out iErrorNum);
                    if (iErrorNum != 0)
                        m_iErrorNumber = iErrorNum;
                    else
                        m_iErrorNumber = 15000;
                }
                catch (System.Exception e)
                {
                    logger.Warn(e);
                    if (m_strErrorText.Length == 0)
                    {
                        m_strErrorText = e.ToString();
                        m_iErrorNumber = 20000;
                    }
                }

                return iUnits;
            }


        }

        /// <summary>
        /// Asks whether the serial is allowed for the given site code; false covers both a refusal
        /// from the service and any failure.
        /// </summary>
        public bool VersionAllowed(string SiteCode)
        {
            bool bVersionAllowed = false;
            m_strErrorText = "";
            m_iErrorNumber = 0;

            try
            {
                if (SerialNumberValid)
                {
                    if (null == m_oVersionAllowed)
                        m_oVersionAllowed = new VersionAllowedBinding();
                    logger.InfoFormat("Checking if {0} is a valid serial number for {1}", m_strSN, SiteCode);
                    bVersionAllowed = m_oVersionAllowed.VersionAllowed(m_strSN, SiteCode);
                    if (!bVersionAllowed)
                        logger.InfoFormat("{0} is not a valid serial number for {1}", m_strSN, SiteCode);
                }
                else if (m_strErrorText.Length == 0)
                {
                    m_strErrorText = "Serial number is not valid.";
                    m_iErrorNumber = 10000;
                }
            }
            catch (System.Web.Services.Protocols.SoapHeaderException e)
            {
                logger.Warn(e);
                m_strErrorText = e.ToString();
                int iErrorNum = 0;
                int.TryParse(e.Code.Name.ToString(), out iErrorNum);
                // For fault 905, only the exception message is kept rather than the full ToString
                // text with stack trace.
                if (iErrorNum == 905)
                {
                    m_strErrorText = e.Message;
                    m_iErrorNumber = 905;
                }
                else if (iErrorNum != 0)
                    m_iErrorNumber = iErrorNum;
                else
                    m_iErrorNumber = 15000;
            }
            catch (System.Exception e)
            {
                logger.Warn(e);
                if (m_strErrorText.Length == 0)
                {
                    m_strErrorText = e.ToString();
                    m_iErrorNumber = 20000;
                }
            }


            return bVersionAllowed;
        }

        /// <summary>
        /// Returns the activation service's site key, or an empty string on refusal or failure. The
        /// "*EVAL*" serial still requests a key when VersionAllowed returns false. A refused
        /// non-eval serial gets code 1000 only if nothing more specific was recorded.
        /// </summary>
        public string GetSiteKey(string SiteCode)
        {
            string strSiteKey = "";

            m_strErrorText = "";
            m_iErrorNumber = 0;

            try
            {

                // VersionAllowed resets and may set the error fields itself, which runs
                // ServerReachable and SerialNumberValid first; the Length test below keeps its
                // message.
                if (VersionAllowed(SiteCode))
                {
                    if (null == m_oActivateLicense)
                        m_oActivateLicense = new ActivateLicenseBinding();
                    logger.InfoFormat("Getting site key for {0} with {1}", m_strSN, SiteCode);
                    strSiteKey = m_oActivateLicense.ActivateLicense(m_strSN, SiteCode);
                    logger.Info("Retrieved site key");
                }
                else if (this.SerialNumber == "*EVAL*")
                {
                    if (null == m_oActivateLicense)
                        m_oActivateLicense = new ActivateLicenseBinding();
                    logger.InfoFormat("Getting site key for {0} with {1}", m_strSN, SiteCode);
                    strSiteKey = m_oActivateLicense.ActivateLicense(m_strSN, SiteCode);
                    logger.Info("Retrieved site key");
                }
                else if (m_strErrorText.Length == 0)
                {
                    m_strErrorText = "Version is not allowed.";
                    m_iErrorNumber = 1000;
                }
            }
            catch (System.Web.Services.Protocols.SoapHeaderException e)
            {   
                logger.Warn(e);
                strSiteKey = "";
                int iErrorNum = 0;
                int.TryParse(e.Code.Name.ToString(), out iErrorNum);
                if (iErrorNum != 0)
                    m_iErrorNumber = iErrorNum;
                else
                    m_iErrorNumber = 15000;
                m_strErrorText = e.ToString();
                // Fault 700 prefixes a readable explanation to the full exception text.
                if(iErrorNum == 700)
                    m_strErrorText = "Serial number already activated. No more activations available.  " + m_strErrorText;
            }
            catch (System.Exception e)
            {
                logger.Warn(e);
                strSiteKey = "";
                if (m_strErrorText.Length == 0)
                {
                    m_strErrorText = e.ToString();
                    m_iErrorNumber = 20000;
                }
            }


            return strSiteKey;
        }

        /// <summary>
        /// Submits a manual reauthorization request for a valid serial and returns the service's
        /// own success flag, or false on any refusal or failure.
        /// </summary>
        public bool RequestManualReauth(string SiteCode, string Name, string Company, string Email, string Telephone, string Reason)
        {
            bool bOK = false;

            m_strErrorText = "";
            m_iErrorNumber = 0;

            try
            {
                if (SerialNumberValid)
                {
                    if (null == m_oReauthRequest)
                        m_oReauthRequest = new SubmitReauthRequestBinding();

                    // The binding takes telephone, email and company in that order, which differs
                    // from this method's parameter order.
                    logger.InfoFormat("Submitting Reath Request({0}, {1}, {2}, {3}, {4}, {5}, {6})", m_strSN, SiteCode, Name, Telephone, Email, Company, Reason);
                    bOK = m_oReauthRequest.SubmitReauthRequest(m_strSN, SiteCode, Name, Telephone, Email, Company, Reason);
                    if (!bOK)
                        logger.Info("Failed to submit reath request");
                }
                else if (m_strErrorText.Length == 0)
                {
                    m_strErrorText = "Serial number is not valid.";
                    m_iErrorNumber = 10000;
                }
            }
            catch (System.Web.Services.Protocols.SoapHeaderException e)
            {
                logger.Warn(e);
                m_strErrorText = e.ToString();
                int iErrorNum = 0;
                int.TryParse(e.Code.Name.ToString(), out iErrorNum);
                if (iErrorNum != 0)
                    m_iErrorNumber = iErrorNum;
                else
                    m_iErrorNumber = 15000;
            }
            catch (System.Exception e) 
            {
                logger.Warn(e);
                if (m_strErrorText.Length == 0)
                {
                    m_strErrorText = e.ToString();
                    m_iErrorNumber = 20000;
                }
            }


            return bOK;
        }


        /// <summary>
        /// Only reachability is required here; the serial number is neither checked nor sent.
        /// </summary>
        public bool RequestEvalExtension(string SiteCode, string Name, string Company, string Email, string Telephone, string Reason)
        {
            bool bOK = false;

            m_strErrorText = "";
            m_iErrorNumber = 0;

            try
            {
                if (ServerReachable)
                {
                    if (null == m_oExtensionRequest)
                        m_oExtensionRequest = new SubmitEvalExtensionRequestBinding();

                    logger.InfoFormat("Submitting Eval Extension Request({0}, {1}, {2}, {3}, {4}, {5})", SiteCode, Name, Telephone, Email, Company, Reason);
                    // Arguments are reordered to the binding's telephone, email, company order.
                    bOK = m_oExtensionRequest.SubmitEvalExtensionRequest(SiteCode, Name, Telephone, Email, Company, Reason);
                    if (!bOK)
                        logger.Info("Failed submitting eval extension request");
                }
                else if (m_strErrorText.Length == 0)
                {
                    m_strErrorText = "License server is unreachable.";
                    m_iErrorNumber = 10000;
                }
            }
            catch (System.Web.Services.Protocols.SoapHeaderException e)
            {
                logger.Warn(e);
                m_strErrorText = e.ToString();
                int iErrorNum = 0;
                int.TryParse(e.Code.Name.ToString(), out iErrorNum);
                if (iErrorNum != 0)
                    m_iErrorNumber = iErrorNum;
                else
                    m_iErrorNumber = 15000;
            }
            catch (System.Exception e) 
            {
                logger.Warn(e);
                if (m_strErrorText.Length == 0)
                {
                    m_strErrorText = e.ToString();
                    m_iErrorNumber = 20000;
                }
            }


            return bOK;
        }

        /// <summary>
        /// Only reachability is required, though the current serial number is still sent with the
        /// request.
        /// </summary>
        public bool RequestSalesContact(string Name, string Company, string Email, string Telephone, string Reason)
        {
            bool bOK = false;

            m_strErrorText = "";
            m_iErrorNumber = 0;

            try
            {
                if (ServerReachable)
                {
                    if (null == m_oUpgradeRequest)
                        m_oUpgradeRequest = new SubmitUpgradeRequestToSalesBinding();

                    logger.InfoFormat("Submitting Sales Contact Request({0}, {1}, {2}, {3}, {4})", Name, Telephone, Email, Company, Reason);
                    bOK = m_oUpgradeRequest.SubmitUpgradeRequestToSales(m_strSN, Name, Telephone, Email, Company, Reason);
                    if(!bOK)
                        logger.Info("Failed submitting sales request.");
                }
                else if (m_strErrorText.Length == 0)
                {
                    m_strErrorText = "License server is unreachable.";
                    m_iErrorNumber = 10000;
                }
            }
            catch (System.Web.Services.Protocols.SoapHeaderException e)
            {
                logger.Warn(e);
                m_strErrorText = e.ToString();
                int iErrorNum = 0;
                int.TryParse(e.Code.Name.ToString(), out iErrorNum);
                if (iErrorNum != 0)
                    m_iErrorNumber = iErrorNum;
                else
                    m_iErrorNumber = 15000;
            }
            catch (System.Exception e) 
            {
                logger.Warn(e);
                if (m_strErrorText.Length == 0)
                {
                    m_strErrorText = e.ToString();
                    m_iErrorNumber = 20000;
                }
            }


            return bOK;
        }

        /// <summary>
        /// Sends a removal code for the current serial; only reachability is checked, not serial
        /// validity.
        /// </summary>
        public bool RemoveLicense(string RemovalCode)
        {
            bool bRemoveOK = false;

            m_strErrorText = "";
            m_iErrorNumber = 0;

            try
            {
                if (ServerReachable)
                {
                    if (null == m_oRemoveLicense)
                        m_oRemoveLicense = new RemoveLicenseBinding();

                    logger.InfoFormat("Submitting license removal {0}:{1}", m_strSN, RemovalCode);
                    bRemoveOK = m_oRemoveLicense.RemoveLicense(m_strSN, RemovalCode);
                    if (!bRemoveOK)
                        logger.Info("Failed sumitting removal code");
                }
                else if (m_strErrorText.Length == 0)
                {
                    m_strErrorText = "License server is unreachable.";
                    m_iErrorNumber = 10000;
                }
            }
            catch (System.Web.Services.Protocols.SoapHeaderException e)
            {
                logger.Warn(e);
                int iErrorNum = 0;
                // Fault 800 is reported as success, with ErrorText empty and ErrorNumber 0; any
                // other fault is recorded as usual.
                int.TryParse(e.Code.Name.ToString(), out iErrorNum);
                //Already decremented - ignore
                if (iErrorNum == 800)
                    bRemoveOK = true;
                else
                {
                    m_strErrorText = e.ToString();
                    if (iErrorNum != 0)
                        m_iErrorNumber = iErrorNum;
                    else
                        m_iErrorNumber = 15000;
                }
            }
            catch (System.Exception e)
            {
                logger.Warn(e);
                if (m_strErrorText.Length == 0)
                {
                    m_strErrorText = e.ToString();
                    m_iErrorNumber = 20000;
                }
            }

            return bRemoveOK;
        }
    }
}
