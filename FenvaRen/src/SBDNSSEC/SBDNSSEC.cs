/*
 * Declares DNS client callbacks, DNSSEC key callbacks, and COM-visible enums for DNS message
 * kinds, operation codes, resource types and response codes. Several callbacks pass values by ref
 * so that a handler's assignments flow back to the raising code.
 */
using System;
using System.Runtime.InteropServices;
using System.Net.Sockets;

using SBTimer;
using SBUtils;
using SBDNSSECTypes;

using SBDNSSECTypes = SBDNSSECTypes;
using SBUtils = SBUtils;


namespace SBDNSSEC
{
  [ComVisible(true)]
  public delegate void TSBDNSClientSendingEvent(object Sender, TElDNSMessage Request);

  /// <summary>
  /// Wait is passed by ref. Whatever the handler leaves in it is what the raising code reads after
  /// a timeout.
  /// </summary>
  [ComVisible(true)]
  public delegate void TSBDNSClientTimeoutEvent(object Sender, ref bool Wait);

}

namespace SBDNSSECTypes
{
  /// <summary>
  /// The callback is identified by Owner, KeyTag and Algorithm. It returns the key through the ref
  /// Key parameter and reports through ReleaseKey whether that object is to be released.
  /// </summary>
  [ComVisible(true)]
  public delegate void TSBDNSKeyNeededEvent(object Sender, string Owner, UInt16 KeyTag, byte Algorithm, 
    ref TElDNSPublicKeyRecord Key, ref bool ReleaseKey);

  /// <summary>
  /// Valid is passed by ref, so the handler's final assignment is the verdict the raising code
  /// receives.
  /// </summary>
  [ComVisible(true)]
  public delegate void TSBDNSKeyValidateEvent(object Sender, TElDNSPublicKeyRecord Key, ref bool Valid);

  [ComVisible(true)]
  public enum TSBDNSMessageType
  {
    dnsQuery,
    dnsResponse
  }

  [ComVisible(true)]
  public enum TSBDNSOperationCode
  {
    dnsUnknownOperation,
    dnsStandardQuery,
    dnsInverseQuery,
    dnsStatusRequest,
    dnsNotification,
    dnsUpdate
  }

  /// <summary>
  /// These are ordinal enum values numbered 0 to 20, so dnsIPv4Address is 1 and dnsAll is 20.
  /// Inserting a member shifts every value after it.
  /// </summary>
  [ComVisible(true)]
  public enum TSBDNSResourceType
  {
    dnsUnknownResource,
    dnsIPv4Address,
    dnsNameServer,
    dnsCanonicalName,
    dnsStartOfAuthority,
    dnsWellKnownService,
    dnsDomainNamePointer,
    dnsHostInfo,
    dnsMailInfo,
    dnsMailExchange,
    dnsTextStrings,
    dnsIPv6Address,
    dnsServiceLocation,
    dnsExtensions,
    dnsDelegationSigner,
    dnsSignature,
    dnsNextSecure,
    dnsPublicKey,
    dnsNextSecure3,
    dnsNextSecure3Param,
    dnsAll
  }

  /// <summary>
  /// dnsUnknownResponse is 0, so dnsNoError is 1 and an unassigned field reads as unknown, not as
  /// no error. dnsPrivate is 20.
  /// </summary>
  [ComVisible(true)]
  public enum TSBDNSResponseCode
  {
    dnsUnknownResponse,
    dnsNoError,
    dnsInvalidRequest,
    dnsServerError,
    dnsNameError,
    dnsNotImplemented,
    dnsQueryRefused,
    dnsNameExists,
    dnsRRSetExists,
    dnsRRSetNotExists,
    dnsNotAuthoritative,
    dnsNotInZone,
    dnsInvalidVersion,
    dnsSignatureFailure,
    dnsKeyNotRecognized,
    dnsSignatureTimeout,
    dnsInvalidKeyMode,
    dnsDuplicateKeyName,
    dnsAlgorithmNotSupported,
    dnsBadTruncation,
    dnsPrivate
  }

}
