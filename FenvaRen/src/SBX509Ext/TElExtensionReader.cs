/*
 * Maps one parsed certificate extension, given as an OID, a criticality flag and raw content, onto
 * a TElCertificateExtensions collection. A known OID selects a typed extension object that already
 * exists on the collection and sets its bit in Included. Any other OID gets a new
 * TElCustomExtension appended to FOtherList. The chosen object then receives the critical flag,
 * the raw content through its Value setter, and the OID. StrictMode adds two rejections: a
 * critical flag on four extension kinds, and a content error in an extension marked critical. Each
 * call adds to the shared collection, so results accumulate across calls.
 */
using System;
using System.Runtime.InteropServices;
using SBUtils;
using System.Runtime.CompilerServices;

namespace SBX509Ext
{
	[ComVisible(true)]
	public class TElExtensionReader
	{
		/// <summary>
		/// The collection is not copied. Every call writes into the object the caller passed, which
		/// Extensions returns.
		/// </summary>
		private TElCertificateExtensions FCertificateExtensions;
		/// <summary>
		/// When true, a critical flag on four kinds of extension, and any content error in a
		/// critical extension, raise errors instead of being accepted.
		/// </summary>
		private bool FStrictMode;
		public TElExtensionReader(TElCertificateExtensions Exts, bool StrictMode)
		{
			FCertificateExtensions = Exts;
			FStrictMode = StrictMode;
		}
		
		/// <summary>
		/// Matching is an exact byte comparison of the encoded OID, tried in a fixed order, and the
		/// first match wins. A repeated OID for a typed kind reuses the same object, so the later
		/// call overwrites Critical, Value and OID. Each unknown OID adds a new entry.
		/// </summary>
		public void ParseExtension(byte[] OID, bool Critical, byte[] Content)
		{
			TElCustomExtension Ext = null;
			// Basic constraints also matches a second literal OID, which is stored as given in
			// Ext.OID.
			if ((SBUtils.__Global.CompareContent(OID, __Global.SB_CERT_OID_BASIC_CONSTRAINTS)) || (SBUtils.__Global.CompareContent(OID, new byte[] { 85, 29, 10 })))
			{
				Ext = FCertificateExtensions.BasicConstraints;
				// Included is a flags value, and OR-ing keeps the bits from earlier extensions.
				// For example, after basic constraints and key usage, both bits are set.
				FCertificateExtensions.Included = FCertificateExtensions.Included | TSBExtensionTypes.etBasicConstraints;
			}
			else
				if ((SBUtils.__Global.CompareContent(OID, __Global.SB_CERT_OID_AUTHORITY_KEY_IDENTIFIER)) || (SBUtils.__Global.CompareContent(OID, new byte[] { 85, 29, 1 })))
				{
					Ext = FCertificateExtensions.AuthorityKeyIdentifier;
					FCertificateExtensions.Included = FCertificateExtensions.Included | TSBExtensionTypes.etAuthorityKeyIdentifier;
					// In strict mode a critical flag here throws. Included has already been
					// updated by then, and the content is never assigned.
					if ((FStrictMode) && (Critical))
						throw new EElCertificateError("Non-critical extension is marked as critical");
				}
				else
					if (SBUtils.__Global.CompareContent(OID, __Global.SB_CERT_OID_SUBJECT_KEY_IDENTIFIER))
					{
						Ext = FCertificateExtensions.SubjectKeyIdentifier;
						FCertificateExtensions.Included = FCertificateExtensions.Included | TSBExtensionTypes.etSubjectKeyIdentifier;
						if ((FStrictMode) && (Critical))
							throw new EElCertificateError("Non-critical extension is marked as critical");
					}
					else
						if (SBUtils.__Global.CompareContent(OID, __Global.SB_CERT_OID_KEY_USAGE))
						{
							// Key usage, like most kinds, accepts either criticality here; only
							// the content handling below can reject it.
							Ext = FCertificateExtensions.KeyUsage;
							FCertificateExtensions.Included = FCertificateExtensions.Included | TSBExtensionTypes.etKeyUsage;
						}
						else
							if (SBUtils.__Global.CompareContent(OID, __Global.SB_CERT_OID_PRIVATE_KEY_USAGE_PERIOD))
							{
								Ext = FCertificateExtensions.PrivateKeyUsagePeriod;
								FCertificateExtensions.Included = FCertificateExtensions.Included | TSBExtensionTypes.etPrivateKeyUsagePeriod;
							}
							else
								if (SBUtils.__Global.CompareContent(OID, __Global.SB_CERT_OID_CERTIFICATE_POLICIES))
								{
									Ext = FCertificateExtensions.CertificatePolicies;
									FCertificateExtensions.Included = FCertificateExtensions.Included | TSBExtensionTypes.etCertificatePolicies;
								}
								else
									if (SBUtils.__Global.CompareContent(OID, __Global.SB_CERT_OID_POLICY_MAPPINGS))
									{
										Ext = FCertificateExtensions.PolicyMappings;
										FCertificateExtensions.Included = FCertificateExtensions.Included | TSBExtensionTypes.etPolicyMappings;
										// Policy mappings is one of the four kinds rejected when
										// critical in strict mode. The others are the authority
										// and subject key identifiers and authority information
										// access.
										if ((FStrictMode) && (Critical))
											throw new EElCertificateError("Non-critical extension is marked as critical");
									}
									else
										if (SBUtils.__Global.CompareContent(OID, __Global.SB_CERT_OID_POLICY_CONSTRAINTS))
										{
											Ext = FCertificateExtensions.PolicyConstraints;
											FCertificateExtensions.Included = FCertificateExtensions.Included | TSBExtensionTypes.etPolicyConstraints;
										}
										else
											if (SBUtils.__Global.CompareContent(OID, __Global.SB_CERT_OID_EXTENDED_KEY_USAGE))
											{
												Ext = FCertificateExtensions.ExtendedKeyUsage;
												FCertificateExtensions.Included = FCertificateExtensions.Included | TSBExtensionTypes.etExtendedKeyUsage;
											}
											else
												if (SBUtils.__Global.CompareContent(OID, __Global.SB_CERT_OID_AUTHORITY_INFORMATION_ACCESS))
												{
													Ext = FCertificateExtensions.AuthorityInformationAccess;
													FCertificateExtensions.Included = FCertificateExtensions.Included | TSBExtensionTypes.etAuthorityInformationAccess;
													if ((FStrictMode) && (Critical))
														throw new EElCertificateError("Non-critical extension is marked as critical");
												}
												else
													if (SBUtils.__Global.CompareContent(OID, __Global.SB_CERT_OID_NAME_CONSTRAINTS))
													{
														Ext = FCertificateExtensions.NameConstraints;
														FCertificateExtensions.Included = FCertificateExtensions.Included | TSBExtensionTypes.etNameConstraints;
													}
													else
														if (SBUtils.__Global.CompareContent(OID, __Global.SB_CERT_OID_CRL_DISTRIBUTION_POINTS))
														{
															Ext = FCertificateExtensions.CRLDistributionPoints;
															FCertificateExtensions.Included = FCertificateExtensions.Included | TSBExtensionTypes.etCRLDistributionPoints;
														}
														else
															if (SBUtils.__Global.CompareContent(OID, __Global.SB_CERT_OID_ISSUER_ALTERNATIVE_NAME))
															{
																Ext = FCertificateExtensions.IssuerAlternativeName;
																FCertificateExtensions.Included = FCertificateExtensions.Included | TSBExtensionTypes.etIssuerAlternativeName;
															}
															else
																if (SBUtils.__Global.CompareContent(OID, __Global.SB_CERT_OID_SUBJECT_ALTERNATIVE_NAME))
																{
																	Ext = FCertificateExtensions.SubjectAlternativeName;
																	FCertificateExtensions.Included = FCertificateExtensions.Included | TSBExtensionTypes.etSubjectAlternativeName;
																}
																else
																	if (SBUtils.__Global.CompareContent(OID, __Global.SB_CERT_OID_NETSCAPE_CERT_TYPE))
																	{
																		Ext = FCertificateExtensions.NetscapeCertType;
																		FCertificateExtensions.Included = FCertificateExtensions.Included | TSBExtensionTypes.etNetscapeCertType;
																	}
																	else
																		if (SBUtils.__Global.CompareContent(OID, __Global.SB_CERT_OID_NETSCAPE_BASE_URL))
																		{
																			Ext = FCertificateExtensions.NetscapeBaseURL;
																			FCertificateExtensions.Included = FCertificateExtensions.Included | TSBExtensionTypes.etNetscapeBaseURL;
																		}
																		else
																			if (SBUtils.__Global.CompareContent(OID, __Global.SB_CERT_OID_NETSCAPE_REVOKE_URL))
																			{
																				Ext = FCertificateExtensions.NetscapeRevokeURL;
																				FCertificateExtensions.Included = FCertificateExtensions.Included | TSBExtensionTypes.etNetscapeRevokeURL;
																			}
																			else
																				if (SBUtils.__Global.CompareContent(OID, __Global.SB_CERT_OID_NETSCAPE_CA_REVOKE_URL))
																				{
																					Ext = FCertificateExtensions.NetscapeCARevokeURL;
																					FCertificateExtensions.Included = FCertificateExtensions.Included | TSBExtensionTypes.etNetscapeCARevokeURL;
																				}
																				else
																					if (SBUtils.__Global.CompareContent(OID, __Global.SB_CERT_OID_NETSCAPE_RENEWAL_URL))
																					{
																						Ext = FCertificateExtensions.NetscapeRenewalURL;
																						FCertificateExtensions.Included = FCertificateExtensions.Included | TSBExtensionTypes.etNetscapeRenewalURL;
																					}
																					else
																						if (SBUtils.__Global.CompareContent(OID, __Global.SB_CERT_OID_NETSCAPE_CA_POLICY))
																						{
																							Ext = FCertificateExtensions.NetscapeCAPolicy;
																							FCertificateExtensions.Included = FCertificateExtensions.Included | TSBExtensionTypes.etNetscapeCAPolicy;
																						}
																						else
																							if (SBUtils.__Global.CompareContent(OID, __Global.SB_CERT_OID_NETSCAPE_SERVER_NAME))
																							{
																								Ext = FCertificateExtensions.NetscapeServerName;
																								FCertificateExtensions.Included = FCertificateExtensions.Included | TSBExtensionTypes.etNetscapeServerName;
																							}
																							else
																								if (SBUtils.__Global.CompareContent(OID, __Global.SB_CERT_OID_NETSCAPE_COMMENT))
																								{
																									Ext = FCertificateExtensions.NetscapeComment;
																									FCertificateExtensions.Included = FCertificateExtensions.Included | TSBExtensionTypes.etNetscapeComment;
																								}
																								else
																									if (SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_CERT_OID_COMMON_NAME))
																									{
																										Ext = FCertificateExtensions.CommonName;
																										FCertificateExtensions.Included = FCertificateExtensions.Included | TSBExtensionTypes.etCommonName;
																									}
																									else
																										if (SBUtils.__Global.CompareContent(OID, __Global.SB_CERT_OID_SUBJECT_DIRECTORY_ATTRIBUTES))
																										{
																											Ext = FCertificateExtensions.SubjectDirectoryAttributes;
																											FCertificateExtensions.Included = FCertificateExtensions.Included | TSBExtensionTypes.etSubjectDirectoryAttributes;
																										}
																										else
																											if (SBUtils.__Global.CompareContent(OID, __Global.SB_CERT_OID_OCSP_NO_CHECK))
																											{
																												Ext = FCertificateExtensions.OCSPNoCheck;
																												FCertificateExtensions.Included = FCertificateExtensions.Included | TSBExtensionTypes.etOCSPNoCheck;
																											}
																											else
																											{
																												// This is the fallback for any unrecognized OID, so
																												// every call ends with some extension object
																												// receiving the data.
																												Ext = new TElCustomExtension();
																												FCertificateExtensions.FOtherList.Add(Ext);
																											}
			if (Ext != null)
			{
				// Critical is set before Value, so the flag stays recorded even if the content
				// throws and the error is swallowed.
				Ext.Critical = (bool)Critical;
				try
				{
					// The Value setter receives the raw content; an exception from it is handled
					// below.
					Ext.Value = Content;
				}
				catch (Exception E)
				{
					// DefaultExceptionHandler decides first whether to rethrow. Otherwise the
					// error is rethrown only for a critical extension in strict mode. For example,
					// a malformed non-critical key usage is kept with whatever state Value left,
					// and parsing of later extensions continues.
					if (SBUtils.__Global.DefaultExceptionHandler(E))
						throw;
					if ((Critical) && (FStrictMode))
						throw;
				}
				// The OID is assigned after the content, including when a Value error was
				// swallowed, so the entry still records which extension it came from. On a rethrow
				// this line is skipped.
				Ext.OID = OID;
			}
		}
		
		/// <summary>
		/// Returns the same collection given to the constructor, now holding whatever
		/// ParseExtension calls have added.
		/// </summary>
		public TElCertificateExtensions Extensions
		{
			get
			{
				return FCertificateExtensions;
			}
		}
	}

} // namespace SBX509Ext
