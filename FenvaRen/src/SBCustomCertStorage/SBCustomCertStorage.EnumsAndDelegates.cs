/*
 * Declares COM-visible types for custom certificate storage. These are a certificate validation
 * callback, a file storage access type, and the options for a key-size lookup.
 */
using System.Runtime.InteropServices;


using SBUtils;
using SBConstants;
using SBX509;

using SBConstants = SBConstants;
using SBCustomCertStorage = SBCustomCertStorage;
using SBUtils = SBUtils;
using SBX509 = SBX509;


namespace SBCustomCertStorage
{
  /// <summary>
  /// Validity, Reason and DoContinue are passed by ref, so the handler's assignments to them are
  /// what the raising code reads back.
  /// </summary>
  [ComVisible(true)]
  public delegate void TSBCertificateValidationEvent(object Sender, 
    TElX509Certificate Certificate, TElCustomCertStorage AdditionalCertificates, 
    ref TSBCertificateValidity Validity, ref int Reason, ref bool DoContinue);

  [ComVisible(true)]
  public enum TSBFileCertStorageAccessType
  {
    csatImmediate,
    csatOnDemand
  }

  /// <summary>
  /// The members number from 0, so ksloSmaller is the default.
  /// </summary>
  [ComVisible(true)]
  public enum TSBKeySizeLookupOption
  {
    ksloSmaller, ksloGreater, ksloBetween
  }
}
