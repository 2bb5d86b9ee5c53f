/*
 * Reads, writes and matches the CMS structures that refer to a certificate, a CRL or an OCSP
 * response. TElCMSSignerIdentifier holds a hash of a certificate plus an optional issuer and
 * serial number. Its SignerIdentifierType must be set before Load or Save, because it picks which
 * of three layouts is used. TElCMSCertificateRefs is a property holding a list of such
 * identifiers; it re-encodes them on demand and caches the bytes until the list changes.
 * TElCMSCRLValidatedID pairs a CRL hash with a TElCMSCRLIdentifier, and TElCMSOCSPIdentifier holds
 * a responder ID and a time; each type frees the objects it owns in Destroy.
 */
namespace SBCMS {
	using System;
	using System.Collections;
	using System.Runtime.InteropServices;
	using SBUtils;
	using SBASN1Tree;
	using SBCryptoProv;
	using SBHashFunction;
	using SBRDN;
	using SBX509;
	using SBX509Ext;
	using SBCRL;
	using SBOCSPClient;
	using static SBUtils.__Global;
	using static SBConstants.__Global;
	using static SBASN1Tree.__Global;
	using static SBPKCS7Utils.__Global;
	using static SBX509.__Global;
	using static SBRDN.__Global;
    
	
	/// <summary>
	/// Reference to a certificate by hash, optionally with issuer and serial number. The hash
	/// object and issuer names are created in the constructor and owned by this instance until
	/// Destroy.
	/// </summary>
	[ComVisible(true)]
	public class TElCMSSignerIdentifier :   TSBDisposableBase
	{
		/// <summary>
		/// Hash algorithm, optional algorithm parameters and hash value of the referenced
		/// certificate's encoding; Load and Import write its fields directly.
		/// </summary>
		protected internal TElCMSHash FHash;
		protected internal TElGeneralNames FIssuer;
		/// <summary>
		/// Raw INTEGER content of the certificate serial; an empty array means no serial is stored,
		/// and Corresponds then skips the serial check.
		/// </summary>
		protected internal byte[] FSerialNumber;
		/// <summary>
		/// Selects the layout used by Load and Save; Clear resets it to sitESSCertID, so a new
		/// instance starts in that mode.
		/// </summary>
		protected internal TSBCMSSignerIdentifierType FSignerIdentifierType;
		/// <summary>
		/// Parses one DER SEQUENCE into this identifier. The first element is the hash in the form
		/// chosen by SignerIdentifierType, and Position counts how many elements it used. If
		/// exactly one element remains after those, it is read as an issuer-and-serial SEQUENCE.
		/// Any layout mismatch throws error 9222.
		/// </summary>
		protected internal void Load(byte[] Value)
		{
			byte[] OID = null;
			byte[] Params = null;
			TElASN1ConstrainedTag Tag = TElASN1ConstrainedTag.CreateInstance();
			try
			{
				if (!Tag.LoadFromBuffer(Value))
				{
					throw new EElCMSError(9222, "Invalid signer identifier");
				}

				// The buffer must hold exactly one top-level element, and it must be a SEQUENCE.
				if ((Tag.Count != 1) || (!Tag.GetField(0).CheckType(((int) (TSBBERTagClass.tcUniversal) | (int) (TSBBERTagClass.tcConstructed) | (int) (SBASN1.__Global.SB_ASN1_SEQUENCE)), true)))
				{
					throw new EElCMSError(9222, "Invalid signer identifier");
				}

				TElASN1ConstrainedTag SubTag = (TElASN1ConstrainedTag)(Tag.GetField(0));
				// One to three elements: the hash (or algorithm plus hash), then an optional
				// issuer-serial part.
				if ((SubTag.Count < 1) || (SubTag.Count > 3))
				{
					throw new EElCMSError(9222, "Invalid signer identifier");
				}

				int Position = 0;
				if (SignerIdentifierType == TSBCMSSignerIdentifierType.sitESSCertID)
				{
					// ESSCertID form: a bare OCTET STRING that is always treated as a SHA-1 hash.
					if (SubTag.GetField(0).CheckType((int) (TSBBERTagClass.tcUniversal) | (int) (SB_ASN1_OCTSTRING), false))
					{
						FHash.FHashValue = ((TElASN1SimpleTag)(SubTag.GetField(0))).Content;
					}
					else
					{
						throw new EElCMSError(9222, "Invalid signer identifier");
					}

					FHash.FHashAlgorithm = SB_ALGORITHM_DGST_SHA1;
					++Position;
				}
				else
				{
					if (SignerIdentifierType == TSBCMSSignerIdentifierType.sitESSCertIDV2)
					{
						// ESSCertIDv2 with an explicit AlgorithmIdentifier: element 0 names the
						// hash and element 1 holds its value, so Position advances by 2.
						if (SubTag.GetField(0).CheckType(((int) (TSBBERTagClass.tcUniversal) | (int) (TSBBERTagClass.tcConstructed) | (int) (SBASN1.__Global.SB_ASN1_SEQUENCE)), true))
						{
							try
							{
								int Result = ProcessAlgorithmIdentifier((TElASN1CustomTag)(SubTag.GetField(0)), ref OID, ref Params, false);
								if (Result != 0)
								{
									throw new EElCMSError(9223, Result, "PKCS7 read error {0}", Result);
								}

								// If the OID is not known as a digest OID, it is retried as a
								// signature algorithm OID and mapped to that signature's hash.
								FHash.FHashAlgorithm = GetHashAlgorithmByOID(OID);
								if (FHash.FHashAlgorithm == SB_ALGORITHM_UNKNOWN)
								{
									FHash.FHashAlgorithm = GetHashAlgorithmBySigAlgorithm(GetSigAlgorithmByOID(OID));
								}

								FHash.FHashAlgorithmParams = CloneArray(Params);
								if (SubTag.GetField(1).CheckType((int) (TSBBERTagClass.tcUniversal) | (int) (SB_ASN1_OCTSTRING), false))
								{
									FHash.FHashValue = ((TElASN1SimpleTag)(SubTag.GetField(1))).Content;
								}
								else
								{
									throw new EElCMSError(9222, "Invalid signer identifier");
								}

								Position += 2;
							}
							finally
							{
								// OID and Params are released on every path, including a thrown
								// error; Params has already been cloned into FHash by this point.
								ReleaseArrays(ref OID, ref Params);
							}
						}
						else
						{
							// ESSCertIDv2 without an AlgorithmIdentifier: the hash algorithm
							// defaults to SHA-256.
							if (SubTag.GetField(0).CheckType((int) (TSBBERTagClass.tcUniversal) | (int) (SB_ASN1_OCTSTRING), false))
							{
								FHash.FHashValue = ((TElASN1SimpleTag)(SubTag.GetField(0))).Content;
								FHash.FHashAlgorithm = SB_ALGORITHM_DGST_SHA256;
								++Position;
							}
							else
							{
								throw new EElCMSError(9222, "Invalid signer identifier");
							}
						}
					}
					else
					{
						// Other-certificate form: a SEQUENCE is a full hash structure parsed by
						// FHash.LoadFromTag, while a bare OCTET STRING is taken as SHA-1.
						if (SubTag.GetField(0).CheckType(((int) (TSBBERTagClass.tcUniversal) | (int) (TSBBERTagClass.tcConstructed) | (int) (SBASN1.__Global.SB_ASN1_SEQUENCE)), true))
						{
							FHash.LoadFromTag((TElASN1ConstrainedTag)(SubTag.GetField(0)));
						}
						else
						{
							if (SubTag.GetField(0).CheckType((int) (TSBBERTagClass.tcUniversal) | (int) (SB_ASN1_OCTSTRING), false))
							{
								FHash.FHashValue = ((TElASN1SimpleTag)(SubTag.GetField(0))).Content;
								FHash.FHashAlgorithm = SB_ALGORITHM_DGST_SHA1;
							}
							else
							{
								throw new EElCMSError(9222, "Invalid signer identifier");
							}
						}

						++Position;
					}
				}

				// The issuer-serial part is read only when exactly one element follows the hash.
				// Example: v2 with AlgorithmIdentifier, hash and issuer-serial gives Count 3 and
				// Position 2, so element 2 is read. With only the first two elements, Count - 1 is
				// 1, which is not 2, and nothing more is read.
				if (SubTag.Count - 1 == Position)
				{
					if (!SubTag.GetField(Position).CheckType(((int) (TSBBERTagClass.tcUniversal) | (int) (TSBBERTagClass.tcConstructed) | (int) (SBASN1.__Global.SB_ASN1_SEQUENCE)), true))
					{
						throw new EElCMSError(9222, "Invalid signer identifier");
					}

					TElASN1ConstrainedTag EnumTag = (TElASN1ConstrainedTag)(SubTag.GetField(Position));
					// An issuer-serial SEQUENCE that is not exactly a names SEQUENCE followed by
					// an INTEGER is skipped without an error.
					if ((EnumTag.Count == 2) && (EnumTag.GetField(0).CheckType(((int) (TSBBERTagClass.tcUniversal) | (int) (TSBBERTagClass.tcConstructed) | (int) (SBASN1.__Global.SB_ASN1_SEQUENCE)), true)) && (EnumTag.GetField(1).CheckType(((int) (TSBBERTagClass.tcUniversal) | (int) (SBASN1.__Global.SB_ASN1_INTEGER)), false)))
					{
						TElASN1ConstrainedTag ASN1RDN = (TElASN1ConstrainedTag)EnumTag.GetField(0);
						TElASN1SimpleTag IntTag = (TElASN1SimpleTag)EnumTag.GetField(1);
						FIssuer.LoadFromTag(ASN1RDN, false);
						FSerialNumber = IntTag.Content;
					}
				}
			}
			finally
			{
				object TagObj = Tag;
				FreeAndNil(ref TagObj);
			}
		}
		
		/// <summary>
		/// Builds the DER SEQUENCE that Load reads, in the layout selected by SignerIdentifierType,
		/// and returns its bytes.
		/// </summary>
		protected internal  byte[] Save()
		{
			TElASN1ConstrainedTag OuterTag = TElASN1ConstrainedTag.CreateInstance();
			TElASN1SimpleTag InnerTag;
			int Position;
			
			byte[] Result = default(byte[]);
			try
			{
				OuterTag.TagId = ((int) (TSBBERTagClass.tcUniversal) | (int) (TSBBERTagClass.tcConstructed) | (int) (SBASN1.__Global.SB_ASN1_SEQUENCE));
				if (SignerIdentifierType == TSBCMSSignerIdentifierType.sitESSCertID)
				{
					// ESSCertID can only carry SHA-1, because Load reads any value here as SHA-1.
					// A different algorithm, or a value that is null or not 20 bytes long, raises
					// 9225.
					if ((FHash.FHashAlgorithm != SB_ALGORITHM_DGST_SHA1) || (!(FHash.FHashValue?.Length == 20)))
					{
						throw new EElCMSError(9225, "Invalid hash value");
					}

					InnerTag = (TElASN1SimpleTag)(OuterTag.GetField(OuterTag.AddField(false)));
					InnerTag.TagId = ((int) (TSBBERTagClass.tcUniversal) | (int) (SB_ASN1_OCTSTRING));
					InnerTag.Content = FHash.FHashValue;
				}
				else
				{
					if (SignerIdentifierType == TSBCMSSignerIdentifierType.sitESSCertIDV2)
					{
						// SHA-256 is what Load assumes when the AlgorithmIdentifier is absent, so
						// the identifier is written only for other algorithms.
						if (FHash.FHashAlgorithm != SB_ALGORITHM_DGST_SHA256)
						{
							TElASN1ConstrainedTag SubTag = (TElASN1ConstrainedTag)(OuterTag.GetField(OuterTag.AddField(true)));
							SaveAlgorithmIdentifier(SubTag, GetOIDByHashAlgorithm(FHash.FHashAlgorithm), FHash.FHashAlgorithmParams, 0, true);
						}

						InnerTag = (TElASN1SimpleTag)(OuterTag.GetField(OuterTag.AddField(false)));
						InnerTag.TagId = ((int) (TSBBERTagClass.tcUniversal) | (int) (SB_ASN1_OCTSTRING));
						InnerTag.Content = FHash.FHashValue;
					}
					else
					{
						// Other-certificate form always writes the full hash structure through
						// FHash.SaveToTag.
						TElASN1ConstrainedTag SubTag = (TElASN1ConstrainedTag)(OuterTag.GetField(OuterTag.AddField(true)));
						SubTag.TagId = ((int) (TSBBERTagClass.tcUniversal) | (int) (TSBBERTagClass.tcConstructed) | (int) (SBASN1.__Global.SB_ASN1_SEQUENCE));
						FHash.SaveToTag(SubTag);
					}
				}

				// The issuer-serial SEQUENCE is written only when an issuer exists; the serial
				// number is then written as stored, even if empty.
				if (FIssuer.Count > 0)
				{
					TElASN1ConstrainedTag SeqTag = (TElASN1ConstrainedTag)(OuterTag.GetField(OuterTag.AddField(true)));
					SeqTag.TagId = ((int) (TSBBERTagClass.tcUniversal) | (int) (TSBBERTagClass.tcConstructed) | (int) (SBASN1.__Global.SB_ASN1_SEQUENCE));

					TElASN1ConstrainedTag ASN1RDN = (TElASN1ConstrainedTag)(SeqTag.GetField(SeqTag.AddField(true)));
					InnerTag = (TElASN1SimpleTag)(SeqTag.GetField(SeqTag.AddField(false)));
					FIssuer.SaveToTag(ASN1RDN);
					InnerTag.TagId = (byte)((int) (TSBBERTagClass.tcUniversal) | (int) (SBASN1.__Global.SB_ASN1_INTEGER));
					InnerTag.Content = FSerialNumber;
				}

				// SaveToBuffer is called twice, with SetLength after each: the Position left by
				// the first call sizes Result, and the second call writes the encoding into it.
				Position = 0;
				OuterTag.SaveToBuffer(ref Result, ref Position);
				SetLength(ref Result, Position);
				OuterTag.SaveToBuffer(ref Result, ref Position);
				SetLength(ref Result, Position);
			}
			finally
			{
				object OuterTagObj = OuterTag;
				FreeAndNil(ref OuterTagObj);
			}

			return Result;
		}
		
		/// <summary>
		/// Clear sets the default sitESSCertID type and an empty serial.
		/// </summary>
		public TElCMSSignerIdentifier() : base()
		{
			FIssuer = new TElGeneralNames();
			FHash = new TElCMSHash();

			Clear();
		}
		
		/// <summary>
		/// Frees the owned issuer and hash objects and releases the serial before the base class is
		/// destroyed.
		/// </summary>
		public override void  Destroy()
		{
			object Obj = FIssuer;
			FreeAndNil(ref Obj);
			FIssuer = (TElGeneralNames)Obj;
			Obj = FHash;
			FreeAndNil(ref Obj);
			FHash = (TElCMSHash)Obj;

			ReleaseArray(ref FSerialNumber);

			base.Destroy();
		}
		
		/// <summary>
		/// Fills this identifier from a certificate: its serial, a single directory-name issuer
		/// copied from the certificate's issuer RDN, and a hash of the certificate's saved encoding
		/// using HashAlgorithm. The ESSCertID check runs before any field changes, so a rejected
		/// call leaves the object as it was.
		/// </summary>
		public void  Import(TElX509Certificate Cert, int HashAlgorithm = SB_ALGORITHM_DGST_SHA1)
		{
			byte[] Data = null;
			
			if (FSignerIdentifierType == TSBCMSSignerIdentifierType.sitESSCertID && HashAlgorithm != SB_ALGORITHM_DGST_SHA1)
			{
				throw new EElCMSError(9248, "ESSCertID type supports only SHA1 hash algorithm");
			}

			try
			{
				FSerialNumber = GetOriginalSerialNumber(Cert);
				FIssuer.Clear();
				FIssuer.Add();
				FIssuer[0].NameType = TSBGeneralName.gnDirectoryName;
				FIssuer[0].DirectoryName.Assign(Cert.IssuerRDN);
				FHash.HashAlgorithm = HashAlgorithm;

				int Length = 0;
				// Same two-call pattern as Save: the first call yields the length that sizes Data.
				Cert.SaveToBuffer(ref Data, ref Length);
				SetLength(ref Data, Length);
				Cert.SaveToBuffer(ref Data, ref Length);
				SetLength(ref Data, Length);

				// The hash covers the first Length bytes of the certificate's saved encoding;
				// Corresponds hashes the same encoding the same way to get a match.
				TElHashFunction Hash = new TElHashFunction(FHash.HashAlgorithm, (TElCustomCryptoProvider)null);
				byte[] HashData;
				try
				{
					Hash.Update(Data, 0, Length);
					HashData = Hash.Finish();
				}
				finally
				{
					object HashObj = Hash;
					FreeAndNil(ref HashObj);
				}

				FHash.FHashValue = HashData;
			}
			finally
			{
				ReleaseArray(ref Data);
			}
		}
		
		/// <summary>
		/// Resets to an empty reference in ESSCertID mode; the owned hash and issuer objects are
		/// kept and emptied.
		/// </summary>
		public void  Clear()
		{
			FHash.Clear();
			FSerialNumber = EmptyArray();
			FIssuer.Clear();
			FSignerIdentifierType = TSBCMSSignerIdentifierType.sitESSCertID;
		}
		
		/// <summary>
		/// Checks whether a certificate is the one referenced. Serial and issuer are compared only
		/// if they are stored, so a hash-only reference matches on the hash alone. Any mismatch
		/// returns false early, before any hashing; otherwise the certificate is hashed with the
		/// stored algorithm and compared with the stored value.
		/// </summary>
		public bool Corresponds(TElX509Certificate Cert)
		{
			byte[] Data = null;

			bool Result = false;
			if (((FSerialNumber?.Length ?? 0) > 0) && (!CompareContent(FSerialNumber, GetOriginalSerialNumber(Cert))))
			{
				return Result;
			}

			// Only the first issuer entry is compared, read as a directory name.
			if ((FIssuer.Count > 0) && (!CompareRDN(FIssuer[0].DirectoryName, Cert.IssuerRDN)))
			{
				return Result;
			}

			byte[] Hash = default(byte[]);
			try
			{
				int Length = 0;
				Cert.SaveToBuffer(ref Data, ref Length);
				SetLength(ref Data, Length);
				Cert.SaveToBuffer(ref Data, ref Length);
				SetLength(ref Data, Length);

				TElHashFunction HashFunc = new TElHashFunction(FHash.HashAlgorithm, (TElCustomCryptoProvider)null);
				try
				{
					HashFunc.Update(Data, 0, Length);
					Hash = HashFunc.Finish();
				}
				finally
				{
					object HashFuncObj = HashFunc;
					FreeAndNil(ref HashFuncObj);
				}

				Result = CompareContent(Hash, FHash.FHashValue);
			}
			finally
			{
				ReleaseArray(ref Data);
				ReleaseArray(ref Hash);
			}
			
			return Result;
		}
		
		public TElCMSHash Hash
		{
			get
			{
				return FHash;
			}
		}
		
		public TElGeneralNames Issuer
		{
			get
			{
				return FIssuer;
			}
		}
		
		public byte[] SerialNumber
		{
			get
			{
				return FSerialNumber;
			}
		}
		
		public TSBCMSSignerIdentifierType SignerIdentifierType
		{
			get
			{
				return FSignerIdentifierType;
			}
			
			set
			{
				FSignerIdentifierType = value;
			}
		}
	}
    
	
	/// <summary>
	/// Property holding a list of certificate references, each in the sitOtherCertID layout.
	/// FRecalculateValue is set whenever the list changes and tells GetValue to rebuild the encoded
	/// value; otherwise the cached FValue is returned.
	/// </summary>
	[ComVisible(true)]
	public class TElCMSCertificateRefs :  TElCMSProperty
	{
		/// <summary>
		/// Owns its TElCMSSignerIdentifier items; Remove, Clear and Destroy free them.
		/// </summary>
		protected internal ArrayList FList;
		protected internal override byte[] GetObjectID()
		{
			return SB_OID_CERTIFICATE_REFS;
		}
		
		/// <summary>
		/// Returns a copy of the value. When the list has changed, it is re-encoded first and the
		/// new bytes are cached in FValue.
		/// </summary>
		protected internal override byte[] GetValue()
		{
			byte[] Result = default(byte[]);
			if (FRecalculateValue)
			{
				TElASN1ConstrainedTag Tag = TElASN1ConstrainedTag.CreateInstance();
				try
				{
					Tag.TagId = ((int) (TSBBERTagClass.tcUniversal) | (int) (TSBBERTagClass.tcConstructed) | (int) (SBASN1.__Global.SB_ASN1_SEQUENCE));
					for (var I = 0; I < GetCertIDCount(); I++)
					{
						// WriteHeader is off because each child's content is already a complete
						// encoded SEQUENCE from Save, so it is copied in as is rather than wrapped
						// again.
						TElASN1SimpleTag Sub = (TElASN1SimpleTag)(Tag.GetField(Tag.AddField(false)));
						Sub.WriteHeader = false;
						// Each item is switched to sitOtherCertID before saving, which changes the
						// item itself and not only this encoding.
						GetCertIDs(I).SignerIdentifierType = TSBCMSSignerIdentifierType.sitOtherCertID;
						Sub.Content = GetCertIDs(I).Save();
					}

					int Length = 0;
					Tag.SaveToBuffer(ref Result, ref Length);
					SetLength(ref Result, Length);
					Tag.SaveToBuffer(ref Result, ref Length);
					SetLength(ref Result, Length);
				}
				finally
				{
					object TagObj = Tag;
					FreeAndNil(ref TagObj);
				}

				FValue = CloneArray(Result);
			}
			else
			{
				Result = CloneArray(FValue);
			}

			return Result;
		}
		
		/// <summary>
		/// Replaces the list with the references parsed from Value, which must be a single
		/// SEQUENCE; otherwise 9217 is thrown.
		/// </summary>
		protected internal override void  SetValue(byte[] Value)
		{
			Clear();

			base.SetValue(Value);
			byte[] Data = EmptyArray();

			TElASN1ConstrainedTag Tag = TElASN1ConstrainedTag.CreateInstance();
			try
			{
				if (!Tag.LoadFromBuffer(Value))
				{
					throw new EElCMSError(9217, "Invalid certificate references");
				}

				if ((Tag.Count != 1) || (!Tag.GetField(0).CheckType(((int) (TSBBERTagClass.tcUniversal) | (int) (TSBBERTagClass.tcConstructed) | (int) (SBASN1.__Global.SB_ASN1_SEQUENCE)), true)))
				{
					throw new EElCMSError(9217, "Invalid certificate references");
				}

				TElASN1ConstrainedTag ASN1Seq = (TElASN1ConstrainedTag)(Tag.GetField(0));
				int TotalCount = ASN1Seq.Count - 1;
				for (var I = 0; I <= TotalCount; I++)
				{
					int Length = 0;
					// Each element is re-encoded into Data so that Load can parse it as a
					// standalone buffer.
					ASN1Seq.GetField(I).SaveToBuffer(ref Data, ref Length);
					SetLength(ref Data, Length);
					ASN1Seq.GetField(I).SaveToBuffer(ref Data, ref Length);
					SetLength(ref Data, Length);
					// The item is added before loading. If Load fails and DefaultExceptionHandler
					// returns false, that item is removed and parsing continues with the next
					// element; otherwise the error propagates.
					int J = Add();
					try
					{
						this[J].SignerIdentifierType=TSBCMSSignerIdentifierType.sitOtherCertID;
						this[J].Load(Data);
					}
					catch (Exception ee)
					{
						if (DefaultExceptionHandler(ee))
						{
							throw;
						}

						Remove(J);
					}
				}
			}
			finally
			{
				object TagObj = Tag;
				FreeAndNil(ref TagObj);
				ReleaseArray(ref Data);
			}

			// Cleared last because Clear and Add set it; with it false, GetValue returns FValue
			// instead of re-encoding the parsed items.
			FRecalculateValue = false;
		}
		
		protected internal int GetCertIDCount()
		{
			return FList.Count;
		}
		
		[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
		public TElCMSSignerIdentifier GetCertIDs(int Index)
		{
			// Index must lie in 0..CertIDCount-1, or ArrayList throws.
			return FList[Index] as TElCMSSignerIdentifier;
		}
		
		public TElCMSCertificateRefs() : base()
		{
			FList = new ArrayList();
		}
		
		/// <summary>
		/// Clear runs first so that each item is freed before the list itself.
		/// </summary>
		public override void  Destroy()
		{
			Clear();
			object ListObj = FList;
			FreeAndNil(ref ListObj);
			FList = (ArrayList)ListObj;

			base.Destroy();
		}
		
		/// <summary>
		/// Returns the index of a new, empty identifier (ESSCertID type until changed) and marks
		/// the value for re-encoding.
		/// </summary>
		public int Add()
		{
			int Result = FList.Add(new TElCMSSignerIdentifier());
			FRecalculateValue = true;
			return Result;
		}
		
		/// <summary>
		/// Frees the item and removes it, so later indices shift down by one.
		/// </summary>
		public void  Remove(int Index)
		{
			((TElCMSSignerIdentifier)FList[Index]).Free();
			FList.RemoveAt(Index);
			FRecalculateValue = true;
		}
		
		public void  Clear()
		{
			int TotalCount = FList.Count - 1;
			for (var I = 0; I <= TotalCount; I++)
			{
				((TElCMSSignerIdentifier)FList[I]).Free();
			}

			FList.Clear();
			FRecalculateValue = true;
		}
		
		/// <summary>
		/// Read-only indexer named CertIDs: items are changed in place or through Add and Remove.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("CertIDs")]
		public TElCMSSignerIdentifier this[int Index]
		{
			get
			{
				return this.GetCertIDs(Index);
			}
		}
		
		public int CertIDCount
		{
			get
			{
				return this.GetCertIDCount();
			}
		}
	}
    
	
	/// <summary>
	/// Identifies a CRL by issuer name, time and an optional CRL number. CRLMatches treats an FTime
	/// equal to the OLE zero date, and an FNumber of zero or less, as unset.
	/// </summary>
	[ComVisible(true)]
	public class TElCMSCRLIdentifier :   TSBDisposableBase
	{
		protected internal TElRelativeDistinguishedName FIssuer;
		protected internal System.DateTime FTime;
		/// <summary>
		/// SaveToTag writes the number only when it is 0 or more. The -1 set by Import omits it,
		/// while the default 0 is written.
		/// </summary>
		protected internal int FNumber;
		/// <summary>
		/// Expects a SEQUENCE of two or three elements: an issuer name SEQUENCE, a UTCTime, and
		/// optionally an INTEGER number. A third element of another type is skipped, and FNumber
		/// stays at the 0 set by Clear.
		/// </summary>
		protected internal void  LoadFromTag(TElASN1ConstrainedTag Tag)
		{
			Clear();

			if ((Tag.TagId != ((int) (TSBBERTagClass.tcUniversal) | (int) (TSBBERTagClass.tcConstructed) | (int) (SBASN1.__Global.SB_ASN1_SEQUENCE))) || (Tag.Count < 2) || (Tag.Count > 3) || (!Tag.GetField(0).CheckType(((int) (TSBBERTagClass.tcUniversal) | (int) (TSBBERTagClass.tcConstructed) | (int) (SBASN1.__Global.SB_ASN1_SEQUENCE)), true)) || (!Tag.GetField(1).CheckType(((int) (TSBBERTagClass.tcUniversal) | (int) (SBASN1.__Global.SB_ASN1_UTCTIME)), false)))
			{
				throw new EElCMSError(9220, "Invalid CRL Identifier");
			}

			FIssuer.LoadFromTag((TElASN1ConstrainedTag)(Tag.GetField(0)), false);

			// The UTCTime content bytes are turned into a string and parsed into FTime.
			FTime = UTCTimeToDateTime(StringOfBytes(((TElASN1SimpleTag)(Tag.GetField(1))).Content), false);
			if ((Tag.Count == 3) && (Tag.GetField(2).CheckType(((int) (TSBBERTagClass.tcUniversal) | (int) (SBASN1.__Global.SB_ASN1_INTEGER)), false)))
			{
				FNumber = ASN1ReadInteger(((TElASN1SimpleTag)(Tag.GetField(2))));
			}
		}
		
		/// <summary>
		/// Writes the same layout that LoadFromTag reads.
		/// </summary>
		protected internal void  SaveToTag(TElASN1ConstrainedTag Tag)
		{
			Tag.TagId = ((int) (TSBBERTagClass.tcUniversal) | (int) (TSBBERTagClass.tcConstructed) | (int) (SBASN1.__Global.SB_ASN1_SEQUENCE));

			TElASN1ConstrainedTag SubTag = (TElASN1ConstrainedTag)(Tag.GetField(Tag.AddField(true)));
			SubTag.TagId = ((int) (TSBBERTagClass.tcUniversal) | (int) (TSBBERTagClass.tcConstructed) | (int) (SBASN1.__Global.SB_ASN1_SEQUENCE));
			FIssuer.SaveToTag(SubTag);

			TElASN1SimpleTag STag = (TElASN1SimpleTag)(Tag.GetField(Tag.AddField(false)));
			STag.TagId = ((int) (TSBBERTagClass.tcUniversal) | (int) (SBASN1.__Global.SB_ASN1_UTCTIME));
			STag.Content = BytesOfString(DateTimeToUTCTime(FTime, false));
			if (FNumber >= 0)
			{
				STag = (TElASN1SimpleTag)(Tag.GetField(Tag.AddField(false)));
				STag.TagId = ((int) (TSBBERTagClass.tcUniversal) | (int) (SBASN1.__Global.SB_ASN1_INTEGER));
				ASN1WriteInteger(STag, FNumber);
			}
		}
		
		public TElCMSCRLIdentifier() : base()
		{
			FIssuer = new TElRelativeDistinguishedName();
			// The OLE zero date marks the time as unset.
			FTime = DateTime.FromOADate(0);
			FNumber = 0;
		}
		
		public override void  Destroy()
		{
			object IssuerObj = FIssuer;
			FreeAndNil(ref IssuerObj);
			FIssuer = (TElRelativeDistinguishedName)IssuerObj;
			base.Destroy();
		}
		
		public void  Clear()
		{
			FIssuer.Clear();
			FTime = DateTime.FromOADate(0);
			FNumber = 0;
		}
		
		public TElRelativeDistinguishedName Issuer
		{
			get
			{
				return FIssuer;
			}
		}
		
		public DateTime Time
		{
			get
			{
				return FTime;
			}
			
			set
			{
				FTime = value;
			}
		}
		
		public int Number
		{
			get
			{
				return FNumber;
			}
			
			set
			{
				FNumber = value;
			}
		}
	}
	
	/// <summary>
	/// Reference to a CRL: a hash of its encoding plus an optional identifier. Import fills both
	/// from a CRL, and CRLMatches checks a CRL against them.
	/// </summary>
	[ComVisible(true)]
	public class TElCMSCRLValidatedID :   TSBDisposableBase
	{
		protected internal TElCMSHash FCRLHash;
		protected internal TElCMSCRLIdentifier FCRLIdentifier;
		/// <summary>
		/// Accepts a SEQUENCE of one or two elements. The first is parsed as the hash, and the
		/// second only if it is a SEQUENCE; when it is absent, FCRLIdentifier is left as it was.
		/// </summary>
		protected internal void  LoadFromTag(TElASN1ConstrainedTag Tag)
		{
			if ((Tag.TagId != ((int) (TSBBERTagClass.tcUniversal) | (int) (TSBBERTagClass.tcConstructed) | (int) (SBASN1.__Global.SB_ASN1_SEQUENCE))) || (Tag.Count < 1) || (Tag.Count > 2))
			{
				throw new EElCMSError(9220, "Invalid CRL validated ID");
			}

			FCRLHash.LoadFromTag(Tag.GetField(0));
			if ((Tag.Count > 1) && Tag.GetField(1).CheckType(((int) (TSBBERTagClass.tcUniversal) | (int) (TSBBERTagClass.tcConstructed) | (int) (SBASN1.__Global.SB_ASN1_SEQUENCE)), true))
			{
				FCRLIdentifier.LoadFromTag((TElASN1ConstrainedTag)(Tag.GetField(1)));
			}
		}
		
		protected internal void  SaveToTag(TElASN1ConstrainedTag Tag)
		{
			Tag.TagId = ((int) (TSBBERTagClass.tcUniversal) | (int) (TSBBERTagClass.tcConstructed) | (int) (SBASN1.__Global.SB_ASN1_SEQUENCE));
			TElASN1ConstrainedTag SubTag = (TElASN1ConstrainedTag)(Tag.GetField(Tag.AddField(true)));
			FCRLHash.SaveToTag(SubTag);

			// The identifier is written only when its issuer has at least one entry.
			if (FCRLIdentifier.FIssuer.Count > 0)
			{
				SubTag = (TElASN1ConstrainedTag)(Tag.GetField(Tag.AddField(true)));
				FCRLIdentifier.SaveToTag(SubTag);
			}
		}
		
		public TElCMSCRLValidatedID() : base()
		{
			FCRLHash = new TElCMSHash();
			FCRLIdentifier = new TElCMSCRLIdentifier();
		}
		
		public override void  Destroy()
		{
			object Obj = FCRLHash;
			FreeAndNil(ref Obj);
			FCRLHash = (TElCMSHash)Obj;
			Obj = FCRLIdentifier;
			FreeAndNil(ref Obj);
			FCRLIdentifier = (TElCMSCRLIdentifier)Obj;
			base.Destroy();
		}
		
		/// <summary>
		/// Hashes the CRL's saved encoding with HashAlgorithm, stores empty algorithm parameters,
		/// and copies the issuer and ThisUpdate into the identifier. FNumber is set to -1, so
		/// SaveToTag omits the number and CRLMatches does not compare it.
		/// </summary>
		public void  Import(TElAbstractCRL CRL, int HashAlgorithm = SB_ALGORITHM_DGST_SHA1)
		{
			byte[] Data = null;

			try
			{
				int ACRLHashAlgorithm = HashAlgorithm;
				FCRLHash.FHashAlgorithm = ACRLHashAlgorithm;
				FCRLHash.FHashAlgorithmParams = EmptyArray();
				int Length = 0;

				CRL.SaveToBuffer(ref Data, ref Length);
				SetLength(ref Data, Length);
				CRL.SaveToBuffer(ref Data, ref Length);

				TElHashFunction Hash = new TElHashFunction(ACRLHashAlgorithm, (TElCustomCryptoProvider)null);
				try
				{
					Hash.Update(Data, 0, Length);
					FCRLHash.FHashValue = Hash.Finish();
				}
				finally
				{
					object HashObj = Hash;
					FreeAndNil(ref HashObj);
				}

				FCRLIdentifier.FIssuer.Assign(CRL.Issuer);
				FCRLIdentifier.FTime = CRL.ThisUpdate;
				FCRLIdentifier.FNumber = -1;
			}
			finally
			{
				ReleaseArray(ref Data);
			}
		}
		
		/// <summary>
		/// True when three checks all pass. The CRL's fresh hash must equal the stored hash. The
		/// stored time must equal ThisUpdate or be the OLE zero date. Either mask 4 is clear in
		/// Extensions.Included, or the stored number equals the CRL number or is 0 or less.
		/// Example: after Import, FNumber is -1, so only hash and time decide. An exception that
		/// DefaultExceptionHandler does not rethrow yields false.
		/// </summary>
		public bool CRLMatches(TElAbstractCRL  CRL)
		{
			byte[] Data = null;

			byte[] Hash = null;
			bool Result;
			try
			{
				Result = false;
				try
				{
					int Length = 0;
					CRL.SaveToBuffer(ref Data, ref Length);
					SetLength(ref Data, Length);
					CRL.SaveToBuffer(ref Data, ref Length);
					TElHashFunction HashFunc = new TElHashFunction(FCRLHash.FHashAlgorithm, (TElCustomCryptoProvider)null);
					try
					{
						HashFunc.Update(Data, 0, Length);
						Hash = HashFunc.Finish();
					}
					finally
					{
						object HashFuncObj = HashFunc;
						FreeAndNil(ref HashFuncObj);
					}

					Result = CompareContent(Hash, FCRLHash.FHashValue) && ((FCRLIdentifier.FTime == CRL.ThisUpdate) || (FCRLIdentifier.FTime == DateTime.FromOADate(0))) && (((4 & (CRL.Extensions.Included)) == 0) || ((FCRLIdentifier.FNumber == CRL.Extensions.CRLNumber.Number) || (FCRLIdentifier.FNumber <= 0)));
				}
				catch (Exception ee)
				{
					if (DefaultExceptionHandler(ee))
					{
						throw;
					}
				}
			}
			finally
			{
				ReleaseArray(ref Data);
				ReleaseArray(ref Hash);
			}
			return Result;
		}
		
		public TElCMSHash CRLHash
		{
			get
			{
				return FCRLHash;
			}
		}
		
		public TElCMSCRLIdentifier CRLIdentifier
		{
			get
			{
				return FCRLIdentifier;
			}
		}
	}
    
	
	/// <summary>
	/// Identifies an OCSP response by its responder ID and a GeneralizedTime.
	/// </summary>
	[ComVisible(true)]
	public class TElCMSOCSPIdentifier :   TSBDisposableBase
	{
		protected internal TElOCSPResponderID FResponderID;
		protected internal System.DateTime FTime;
		/// <summary>
		/// Expects a SEQUENCE of exactly two elements, a constructed responder ID and a
		/// GeneralizedTime; otherwise 9221 is thrown. Context tag [1] holds a name and [2] an OCTET
		/// STRING key hash. If the inner content does not match either, the responder ID stays as
		/// Clear left it and no error is raised.
		/// </summary>
		protected internal void  LoadFromTag(TElASN1ConstrainedTag Tag)
		{
			Clear();

			if ((Tag.TagId != ((int) (TSBBERTagClass.tcUniversal) | (int) (TSBBERTagClass.tcConstructed) | (int) (SBASN1.__Global.SB_ASN1_SEQUENCE))) || (Tag.Count != 2) || (!Tag.GetField(0).IsConstrained) || (!Tag.GetField(1).CheckType(((int) (TSBBERTagClass.tcUniversal) | (int) (SBASN1.__Global.SB_ASN1_GENERALIZEDTIME)), false)))
			{
				throw new EElCMSError(9221, "Invalid OCSP Identifier");
			}

			TElASN1ConstrainedTag ConstrTag = (TElASN1ConstrainedTag)(Tag.GetField(0));
			if (ConstrTag.CheckType(((int) (TSBBERTagClass.tcContext) | (int) (TSBBERTagClass.tcConstructed) | (int) (1)), true))
			{
				if ((ConstrTag.Count == 1) && (ConstrTag.GetField(0).CheckType(((int) (TSBBERTagClass.tcUniversal) | (int) (TSBBERTagClass.tcConstructed) | (int) (SBASN1.__Global.SB_ASN1_SEQUENCE)), true)))
				{
					FResponderID.Name.LoadFromTag((TElASN1ConstrainedTag)(ConstrTag.GetField(0)), false);
				}
			}
			else
			{
				if (ConstrTag.CheckType(((int) (TSBBERTagClass.tcContext) | (int) (TSBBERTagClass.tcConstructed) | (int) (2)), true))
				{
					if ((ConstrTag.Count == 1) && (ConstrTag.GetField(0).CheckType(((int) (TSBBERTagClass.tcUniversal) | (int) (SB_ASN1_OCTSTRING)), false)))
					{
						FResponderID.SHA1KeyHash = ((TElASN1SimpleTag)(ConstrTag.GetField(0))).Content;
					}
				}
			}

			TElASN1SimpleTag STag = (TElASN1SimpleTag)(Tag.GetField(1));
			FTime = GeneralizedTimeToDateTime(StringOfBytes(STag.Content));
		}
		
		/// <summary>
		/// A non-empty SHA1KeyHash takes priority and is written under [2]; otherwise the name is
		/// written under [1], even if it is empty.
		/// </summary>
		protected internal void  SaveToTag(TElASN1ConstrainedTag Tag)
		{
			Tag.TagId = ((int) (TSBBERTagClass.tcUniversal) | (int) (TSBBERTagClass.tcConstructed) | (int) (SBASN1.__Global.SB_ASN1_SEQUENCE));
			TElASN1ConstrainedTag ConstrTag = (TElASN1ConstrainedTag)(Tag.GetField(Tag.AddField(true)));
			if (FResponderID.SHA1KeyHash?.Length > 0)
			{
				ConstrTag.TagId = (int) (TSBBERTagClass.tcContext) | (int) (TSBBERTagClass.tcConstructed) | (int) (2);
				TElASN1SimpleTag Tag2 = (TElASN1SimpleTag)(ConstrTag.GetField(ConstrTag.AddField(false)));
				Tag2.TagId = ((int) (TSBBERTagClass.tcUniversal) | (int) (SB_ASN1_OCTSTRING));
				Tag2.Content = CloneArray(FResponderID.SHA1KeyHash);
			}
			else
			{
				ConstrTag.TagId = ((int) (TSBBERTagClass.tcContext) | (int) (TSBBERTagClass.tcConstructed) | (int) (1));
				TElASN1ConstrainedTag Tag3 = (TElASN1ConstrainedTag)(ConstrTag.GetField(ConstrTag.AddField(true)));
				FResponderID.Name.SaveToTag(Tag3);
			}

			TElASN1SimpleTag STag = (TElASN1SimpleTag)(Tag.GetField(Tag.AddField(false)));
			STag.TagId = ((int) (TSBBERTagClass.tcUniversal) | (int) (SBASN1.__Global.SB_ASN1_GENERALIZEDTIME));
			STag.Content = BytesOfString(DateTimeToGeneralizedTime(FTime));
		}
		
		public TElCMSOCSPIdentifier() : base()
		{
			FResponderID = new TElOCSPResponderID();
			FTime = DateTime.FromOADate(0);
		}
		
		public override void  Destroy()
		{
			object ResponderIDObj = FResponderID;
			FreeAndNil(ref ResponderIDObj);
			FResponderID = (TElOCSPResponderID)ResponderIDObj;
			base.Destroy();
		}
		
		/// <summary>
		/// Copies name, key hash and time from Source; the key hash array is cloned rather than
		/// shared.
		/// </summary>
		public void  Assign(TElCMSOCSPIdentifier Source)
		{
			FResponderID.Name.Assign(Source.ResponderID.Name);
			FResponderID.SHA1KeyHash = CloneArray(Source.ResponderID.SHA1KeyHash);
			FTime = Source.FTime;
		}
		
		public void  Clear()
		{
			FResponderID.Clear();
			FTime = DateTime.FromOADate(0);
		}
		
		public TElOCSPResponderID ResponderID
		{
			get
			{
				return FResponderID;
			}
		}
		
		public DateTime Time
		{
			get
			{
				return FTime;
			}
			
			set
			{
				FTime = value;
			}
		}
	}
}
