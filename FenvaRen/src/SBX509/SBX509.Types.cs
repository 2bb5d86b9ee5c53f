using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;

namespace SBX509 
{
// ************************* Pure structures **************************
[StructLayout(LayoutKind.Sequential, Pack=1)]
[ComVisible(true)]
public struct TPVKHeader 
{
	/// <summary>
	/// Pack=1 keeps these six 32-bit fields at offsets 0, 4, 8, 12, 16 and 20, a 24-byte header
	/// with no padding, so the layout must not be reordered.
	/// </summary>
	public UInt32 magic;
	public UInt32 reserved;
	public UInt32 keytype;
	public UInt32 encrypted;
	public UInt32 saltlen;
	public UInt32 keylen;
}

/// <summary>
/// Handlers of TSBCertificateValidateEvent set Validity by reference; any value other than cvOk
/// selects the matching error.
/// </summary>
[ComVisible(true)]
public enum TSBCertificateValidity
{
  /// <summary>
  /// The certificate is treated as valid.
  /// </summary>
  cvOk = 0,
  /// <summary>
  /// Generate a 'self-signed certificate' error
  /// </summary>
  cvSelfSigned = 1,
  /// <summary>
  /// Generate a 'certificate is invalid' error
  /// </summary>
  cvInvalid = 2,
  /// <summary>
  /// Generate 'unable to build certificate chain' error
  /// </summary>
  cvStorageError = 3,
  /// <summary>
  /// Generate 'unable to validate issuer chain' error
  /// </summary>
  cvChainUnvalidated = 4
}

/// <summary>
/// Levels are ordered low to high, so numeric comparison between them follows that order.
/// </summary>
internal enum TSBCertSecurityLevel
{
  cslLow = 0,
  cslMedium = 1,
  cslHigh = 2
}
  
/// <summary>
/// Callback type.
/// </summary>
[ComVisible(true)]
public delegate void TSBCertificateValidateEvent (
            object Sender, 
            TElX509Certificate X509Certificate,  
            ref TSBCertificateValidity Validity, 
            ref int Reason);
  
/// <summary>
/// NotBefore and NotAfter bound a period; nothing in this type checks that NotBefore precedes
/// NotAfter.
/// </summary>
[ComVisible(true)]
public struct TValidity
{
  public DateTime NotBefore; 
  public DateTime NotAfter;
}
}

namespace SBX509Ext
{
  
/// <summary>
/// Types of names supported by SecureBlackbox.
/// </summary>
[ComVisible(true)]
public enum TSBGeneralName
{
  /// <summary>
  /// Specifies that a name is in RFC 822 format. One of the email addresses combines local-part and domain part separated by the '@' symbol
  /// </summary>
  gnRFC822Name = 0,
  /// <summary>
  /// Specifies that a name is a DNS domain name
  /// </summary>
  gnDNSName = 1,
  /// <summary>
  /// Specifies that a name is a X.501 Distinguished Name of named person
  /// </summary>
  gnDirectoryName = 2,
  /// <summary>
  /// Specifies that a name is an EDI name as defined in ITU-T Rec. X.400
  /// </summary>
  gnEdiPartyName = 3,
  /// <summary>
  /// Specifies that a name is an Uniform Resource Identifier (URI)
  /// </summary>
  gnUniformResourceIdentifier = 4,
  /// <summary>
  /// Specifies that a name is an IP address
  /// </summary>
  gnIPAddress = 5,
  /// <summary>
  /// Specifies that a name is an OID (Registered ID) of any kind
  /// </summary>
  gnRegisteredID = 6,
  /// <summary>
  /// Specifies that a name is defined by the other name form
  /// </summary>
  gnOtherName = 7,
  /// <summary>
  /// This member breaks the documented sequence but keeps value 8, so gnPermanentIdentifier stays
  /// at 9; renumbering would shift persisted or exchanged values.
  /// </summary>
  gnUnknown = 8,
  /// <summary>
  /// Specifies that a name is a Permanent Identifier name form which provides an unambiguous identifier for unique and permanent association with a named thing
  /// </summary>
  gnPermanentIdentifier = 9
}
}
