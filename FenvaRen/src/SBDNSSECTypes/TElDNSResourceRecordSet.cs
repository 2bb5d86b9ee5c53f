/*
 * Holds an ordered list of DNS resource records and checks DNSSEC signatures over them. Records
 * are created per type by CreateResourceByType, added, searched by owner name, type, key tag or
 * signer, and removed. When OwnRecords is true, Clear, Delete and Destroy free the records they
 * drop. Verify takes a signature record that must already be in the list, together with a key
 * record. It gathers the records the signature covers from the entries that precede it, prepares
 * and sorts them, and writes the signature followed by those records into one stream. It then
 * passes that stream to the RSA, DSA or ECDSA helper matching the algorithm, and the result comes
 * back as a code from SBDNSSECConsts.
 */
using System;

using SBUtils;

namespace SBDNSSECTypes
{
	[System.Runtime.InteropServices.ComVisible(true)]
	public partial class TElDNSResourceRecordSet : TSBDisposableBase
	{
		/// <summary>
		/// Entries keep insertion order until Sort reorders them. Insert places an entry at a given
		/// index.
		/// </summary>
		protected internal System.Collections.ArrayList FList;
		/// <summary>
		/// The constructor sets this to true. Remove never frees the record, whatever this flag
		/// says; it only unlinks the record and returns its former index.
		/// </summary>
		protected internal bool FOwnRecords;

		protected internal int GetCount()
		{
			return FList.Count;
		}

		/// <summary>
		/// The 'as' cast returns null for an entry that is not a record. An index outside
		/// 0..Count-1 makes ArrayList throw ArgumentOutOfRangeException.
		/// </summary>
		protected internal TElDNSResourceRecord GetItem(int Index)
		{
			return FList[Index] as TElDNSResourceRecord;
		}
		/// <summary>
		/// Each known type maps to its own record subclass, and any other type gets the plain base
		/// record. ResourceType is assigned after construction, so even a base record carries the
		/// requested type. The method is virtual, so a derived set can supply more types.
		/// </summary>
		protected virtual TElDNSResourceRecord CreateResourceByType(TSBDNSResourceType ResourceType)
		{
			TElDNSResourceRecord result;
			switch (ResourceType)
			{
				case TSBDNSResourceType.dnsIPv4Address:
				{
					result = new TElDNSIPv4AddressRecord();
					break;
				}
				case TSBDNSResourceType.dnsNameServer:
				{
					result = new TElDNSNameServerRecord();
					break;
				}
				case TSBDNSResourceType.dnsCanonicalName:
				{
					result = new TElDNSCanonicalNameRecord();
					break;
				}
				case TSBDNSResourceType.dnsStartOfAuthority:
				{
					result = new TElDNSStartOfAuthorityRecord();
					break;
				}
				case TSBDNSResourceType.dnsWellKnownService:
				{
					result = new TElDNSWellKnownServiceRecord();
					break;
				}
				case TSBDNSResourceType.dnsDomainNamePointer:
				{
					result = new TElDNSDomainNamePointerRecord();
					break;
				}
				case TSBDNSResourceType.dnsHostInfo:
				{
					result = new TElDNSHostInfoRecord();
					break;
				}
				case TSBDNSResourceType.dnsMailInfo:
				{
					result = new TElDNSMailInfoRecord();
					break;
				}
				case TSBDNSResourceType.dnsMailExchange:
				{
					result = new TElDNSMailExchangeRecord();
					break;
				}
				case TSBDNSResourceType.dnsTextStrings:
				{
					result = new TElDNSTextStringsRecord();
					break;
				}
				case TSBDNSResourceType.dnsIPv6Address:
				{
					result = new TElDNSIPv6AddressRecord();
					break;
				}
				case TSBDNSResourceType.dnsServiceLocation:
				{
					result = new TElDNSServiceLocationRecord();
					break;
				}
				case TSBDNSResourceType.dnsExtensions:
				{
					result = new TElDNSExtensionsRecord();
					break;
				}
				case TSBDNSResourceType.dnsDelegationSigner:
				{
					result = new TElDNSDelegationSignerRecord();
					break;
				}
				case TSBDNSResourceType.dnsSignature:
				{
					result = new TElDNSSignatureRecord();
					break;
				}
				case TSBDNSResourceType.dnsNextSecure:
				{
					result = new TElDNSNextSecureRecord();
					break;
				}
				case TSBDNSResourceType.dnsPublicKey:
				{
					result = new TElDNSPublicKeyRecord();
					break;
				}
				case TSBDNSResourceType.dnsNextSecure3:
				{
					result = new TElDNSNextSecure3Record();
					break;
				}
				case TSBDNSResourceType.dnsNextSecure3Param:
				{
					result = new TElDNSNextSecure3ParamRecord();
					break;
				}
				default:
				{
					result = new TElDNSResourceRecord();
					break;
				}
			}
			result.ResourceType = ResourceType;
			return result;
		}

		/// <summary>
		/// The result starts as SB_DNS_VERIFY_FAILED (42777). Only algorithms 13 and 14 pass the
		/// switch; any other value returns SB_DNS_VERIFY_UNKNOWN_ALGORITHM (42773). That early
		/// return still runs the outer finally, which frees keyMaterial.
		/// </summary>
		protected int VerifyECDSA(System.IO.Stream Data, TElDNSSignatureRecord Signature, TElDNSPublicKeyRecord Key)
		{
			int result = 42777;
			byte[] digestOid = null;
			byte[] encData = null;
			SBPublicKeyCrypto.TElECKeyMaterial keyMaterial = new SBPublicKeyCrypto.TElECKeyMaterial();
			int coordLen;
			object obj;
			try
			{
				try
				{
					switch (Signature.Algorithm)
					{
						case 13:
						{
							{
								keyMaterial.Curve = 25101;
								digestOid = SBConstants.__Global.SB_OID_ECDSA_PLAIN_SHA256;
								break;
							}
						}
						case 14:
						{
							{
								keyMaterial.Curve = 25102;
								digestOid = SBConstants.__Global.SB_OID_ECDSA_PLAIN_SHA384;
								break;
							}
						}
						default:
						{
							{
								result = 42773;
								return result;
							}
						}
					}
					// The key bytes are split into two equal halves that are imported as
					// coordinates. For example, a 64-byte key gives coordLen 32, so the first part
					// is bytes 0–31 and the second is bytes 32–63.
					coordLen = (Key.PublicKey != null ? Key.PublicKey.Length : 0) / 2;
					keyMaterial.ImportPublicKey(Key.PublicKey, 0, coordLen, Key.PublicKey, coordLen, coordLen);
				}
				catch (Exception E)
				{
					if (SBUtils.__Global.DefaultExceptionHandler(E))
					{
						throw;
					}
					result = 42775;
					return result;
				}
				SBPublicKeyCrypto.TElECDSAPublicKeyCrypto verifier = new SBPublicKeyCrypto.TElECDSAPublicKeyCrypto(digestOid, (SBCryptoProv.TElCustomCryptoProvider)null);
				try
				{
					verifier.InputEncoding = SBPublicKeyCrypto.TSBPublicKeyCryptoEncoding.pkeBinary;
					verifier.KeyMaterial = keyMaterial;
					// This verifier is given a byte array, so the whole prepared stream is read
					// into memory. The signature bytes are passed raw because InputEncoding is set
					// to binary.
					encData = SBStreams.__Global.StreamReadAll(Data);
					result = __Global.VerificationResultToDnsVerifyResult(verifier.VerifyDetached(encData, 0, encData != null ? encData.Length : 0, Signature.Signature, 0, Signature.Signature != null ? Signature.Signature.Length : 0));
				}
				finally
				{
					// The data buffer and the verifier are released here, and keyMaterial is
					// released in the outer finally, after them.
					SBUtils.__Global.ReleaseArray(ref encData);
					obj = verifier;
					SBUtils.__Global.FreeAndNil(ref obj);
				}
			}
			finally
			{
				obj = keyMaterial;
				SBUtils.__Global.FreeAndNil(ref obj);
			}
			return result;
		}

		/// <summary>
		/// The leading key bytes give the length of the first field. If byte 0 is nonzero it is the
		/// length, and the field starts at offset 1. If byte 0 is zero, bytes 1–2 read as a 16-bit
		/// value give the length, and the field starts at offset 3. The rest of the key forms the
		/// other part. For example, a key starting 03 01 00 01 gives ss 3, the first field at bytes
		/// 1–3, and the other part from offset 4 to the end.
		/// </summary>
		protected int VerifyRSA(System.IO.Stream Data, TElDNSSignatureRecord Signature, TElDNSPublicKeyRecord Key)
		{
			int result = 42777;
			SBPublicKeyCrypto.TElRSAKeyMaterial keyMaterial = new SBPublicKeyCrypto.TElRSAKeyMaterial();
			ushort ss;
			byte alg;
			int digest;
			SBPublicKeyCrypto.TElRSAPublicKeyCrypto verifier;
			System.IO.Stream reader;
			object obj;
			try
			{
				try
				{
					if (Key.PublicKey[0] == 0)
					{
						ss = SBUtils.__Global.SwapUInt16(Key.PublicKey, 1);
						keyMaterial.LoadPublic(Key.PublicKey, ss + 3, Key.PublicKey.Length - ss - 3, Key.PublicKey, 3, (int)ss);
					}
					else
					{
					    ss = Key.PublicKey[0];
						keyMaterial.LoadPublic(Key.PublicKey, ss + 1, Key.PublicKey.Length - ss - 1, Key.PublicKey, 1, (int)ss);
					}
				}
				catch (Exception E)
				{
					if (SBUtils.__Global.DefaultExceptionHandler(E))
					{
						throw;
					}
					result = 42775;
					return result;
				}
				// The key is loaded before the algorithm is checked. So a malformed key reports
				// INVALID_KEY even when its algorithm is unsupported. Algorithms 5 and 7 share the
				// same digest code.
				alg = Signature.Algorithm;
				switch (alg)
				{
					case 1:
					{
						digest = 2;
						break;
					}
					case 5:

					case 7:
					{
						digest = 3;
						break;
					}
					case 8:
					{
						digest = 8;
						break;
					}
					case 10:
					{
						digest = 10;
						break;
					}
					default:
					{
						result = 42773;
						return result;
					}
				}
				verifier = new SBPublicKeyCrypto.TElRSAPublicKeyCrypto(digest, (SBCryptoProv.TElCustomCryptoProvider)null);
				try
				{
					verifier.InputEncoding = SBPublicKeyCrypto.TSBPublicKeyCryptoEncoding.pkeBinary;
					verifier.KeyMaterial = keyMaterial;
					try
					{
						// The stream overload of VerifyDetached reads the signature from a stream,
						// so the signature bytes are copied into one and rewound. Data is used
						// from its current position, which is why Verify rewinds it before calling
						// this method.
						reader = new System.IO.MemoryStream();
						try
						{
							reader.Write(Signature.Signature, 0, Signature.Signature.Length);
							reader.Position = 0;
							result = __Global.VerificationResultToDnsVerifyResult(verifier.VerifyDetached(Data, reader, 0, 0));
						}
						finally
						{
							obj = reader;
							SBUtils.__Global.FreeAndNil(ref obj);
						}
					}
					catch (Exception E)
					{
						if (SBUtils.__Global.DefaultExceptionHandler(E))
						{
							throw;
						}
						result = 42777;
						return result;
					}
				}
				finally
				{
					obj = verifier;
					SBUtils.__Global.FreeAndNil(ref obj);
				}
			}
			finally
			{
				obj = keyMaterial;
				SBUtils.__Global.FreeAndNil(ref obj);
			}
			return result;
		}
		public TElDNSResourceRecordSet()
			: base()
		{
			FList = new System.Collections.ArrayList();
			FOwnRecords = true;
		}

		/// <summary>
		/// Clear runs first, so owned records are freed before the list itself is freed.
		/// </summary>
		public override void Destroy()
		{
			this.Clear();
			object listObj = FList;
			SBUtils.__Global.FreeAndNil(ref listObj);
			FList = (System.Collections.ArrayList)listObj;
			base.Destroy();
		}

		/// <summary>
		/// The new record is appended and returned. It stays in the list and, when OwnRecords is
		/// true, the set frees it later.
		/// </summary>
		public TElDNSResourceRecord Add(TSBDNSResourceType ResourceType)
		{
			TElDNSResourceRecord result = CreateResourceByType(ResourceType);
			FList.Add(result);
			return result;
		}

		/// <summary>
		/// This overload stores the caller's object itself, without a copy, and accepts duplicates.
		/// With OwnRecords true, Clear, Delete and Destroy will free it.
		/// </summary>
		public int Add(TElDNSResourceRecord ResourceRecord)
		{
			return FList.Add(ResourceRecord);
		}

		/// <summary>
		/// A record of the same type is created and filled by Assign, so the set holds its own
		/// copy. The return value is the copy's index.
		/// </summary>
		public int AddCopy(TElDNSResourceRecord ResourceRecord)
		{
			TElDNSResourceRecord C = CreateResourceByType(ResourceRecord.ResourceType);
			C.Assign(ResourceRecord);
			return FList.Add(C);
		}

		/// <summary>
		/// Clear runs first, freeing existing records when they are owned. Each source record is
		/// then rebuilt by type and copied with Assign.
		/// </summary>
		public virtual void Assign(TElDNSResourceRecordSet Source)
		{
			int i;
			this.Clear();
			for (i = 0; i <= Source.Count - 1; i++)
			{
				this.Add(Source[i].ResourceType).Assign(Source[i]);
			}
		}

		/// <summary>
		/// The loop walks from the end and sets each slot to null before freeing the record, so no
		/// freed object stays reachable through the list. With OwnRecords false, the list is only
		/// emptied.
		/// </summary>
		public void Clear()
		{
			TElDNSResourceRecord R;
			object obj;
			int i;
			if (FList.Count > 0)
			{
				if (FOwnRecords)
				{
					for (i = FList.Count - 1; i >= 0; i--)
					{
						if (FList[i] != null)
						{
							R = FList[i] as TElDNSResourceRecord;
							FList[i] = null;
							obj = R;
							SBUtils.__Global.FreeAndNil(ref obj);
						}
					}
				}
				FList.Clear();
			}
		}

		/// <summary>
		/// The record is fetched before RemoveAt so that it can still be freed after it is
		/// unlinked.
		/// </summary>
		public void Delete(int Index)
		{
			TElDNSResourceRecord R;
			R = this.GetItem(Index);
			FList.RemoveAt(Index);
			if (FOwnRecords)
			{
				object obj = R;
				SBUtils.__Global.FreeAndNil(ref obj);
			}
		}

		/// <summary>
		/// The method returns the first index at or after Start whose type matches and whose name
		/// matches without regard to case, or -1 if there is none. If Start is at or past Count, it
		/// returns -1. To get every match, call again with the last result plus one; for example,
		/// with matches at 2 and 5, Find(...,0) gives 2 and Find(...,3) gives 5.
		/// </summary>
		public int Find(string Criteria, TSBDNSResourceType ResourceType, int Start)
		{
			int result;
			int i;
			result = -1;
			if (Start >= FList.Count)
			{
				return result;
			}
			for (i = Start; i <= FList.Count - 1; i++)
			{
				if ((int)(FList[i] as TElDNSResourceRecord).ResourceType == (int)ResourceType && SBStrUtils.__Global.SameText((FList[i] as TElDNSResourceRecord).Name, Criteria))
				{
					return i;
				}
			}
			return result;
		}

		public int FindAny(TSBDNSResourceType ResourceType, int Start)
		{
			int result;
			int i;
			result = -1;
			if (Start >= FList.Count)
			{
				return result;
			}
			for (i = Start; i <= FList.Count - 1; i++)
			{
				if ((int)(FList[i] as TElDNSResourceRecord).ResourceType == (int)ResourceType)
				{
					return i;
				}
			}
			return result;
		}

		/// <summary>
		/// A match needs a public-key record whose owner name matches without regard to case and
		/// whose key tag and algorithm equal the arguments.
		/// </summary>
		public int FindKey(string Owner, ushort KeyTag, byte Algorithm, int Start)
		{
			int result;
			int i;
			result = -1;
			if (Start >= FList.Count)
			{
				return result;
			}
			for (i = Start; i <= FList.Count - 1; i++)
			{
				if ((int)(FList[i] as TElDNSResourceRecord).ResourceType == (int)TSBDNSResourceType.dnsPublicKey && SBStrUtils.__Global.SameText((FList[i] as TElDNSResourceRecord).Name, Owner) && (FList[i] as TElDNSPublicKeyRecord).KeyTag == KeyTag && (FList[i] as TElDNSPublicKeyRecord).Algorithm == Algorithm)
				{
					return i;
				}
			}
			return result;
		}

		/// <summary>
		/// "Self-signed" here means a signature record whose signer name equals its owner name,
		/// compared without regard to case.
		/// </summary>
		public int FindSelfSignedSignature(string Criteria, TSBDNSResourceType CoveredType, int Start)
		{
			int result;
			int i;
			TElDNSResourceRecord R;
			result = -1;
			if (Start >= FList.Count)
			{
				return result;
			}
			for (i = Start; i <= FList.Count - 1; i++)
			{
				R = FList[i] as TElDNSResourceRecord;
				if ((int)R.ResourceType == (int)TSBDNSResourceType.dnsSignature && SBStrUtils.__Global.SameText(R.Name, Criteria) && (int)(R as TElDNSSignatureRecord).CoveredType == (int)CoveredType && SBStrUtils.__Global.SameText((R as TElDNSSignatureRecord).Signer, Criteria))
				{
					return i;
				}
			}
			return result;
		}

		public int FindSignature(string Criteria, TSBDNSResourceType CoveredType, int Start)
		{
			int result;
			int i;
			TElDNSResourceRecord R;
			result = -1;
			if (Start >= FList.Count)
			{
				return result;
			}
			for (i = Start; i <= FList.Count - 1; i++)
			{
				R = FList[i] as TElDNSResourceRecord;
				if ((int)R.ResourceType == (int)TSBDNSResourceType.dnsSignature && SBStrUtils.__Global.SameText(R.Name, Criteria) && (int)(R as TElDNSSignatureRecord).CoveredType == (int)CoveredType)
				{
					return i;
				}
			}
			return result;
		}

		/// <summary>
		/// A match also needs the signature's key tag and algorithm to equal the key's, which ties
		/// the signature to one specific key.
		/// </summary>
		public int FindSignature(string Criteria, TSBDNSResourceType CoveredType, TElDNSPublicKeyRecord Key, int Start)
		{
			int result;
			int i;
			TElDNSResourceRecord R;
			result = -1;
			if (Start >= FList.Count)
			{
				return result;
			}
			for (i = Start; i <= FList.Count - 1; i++)
			{
				R = FList[i] as TElDNSResourceRecord;
				if ((int)R.ResourceType == (int)TSBDNSResourceType.dnsSignature && SBStrUtils.__Global.SameText(R.Name, Criteria) && (int)(R as TElDNSSignatureRecord).CoveredType == (int)CoveredType && (R as TElDNSSignatureRecord).KeyTag == Key.KeyTag && (R as TElDNSSignatureRecord).Algorithm == Key.Algorithm)
				{
					return i;
				}
			}
			return result;
		}

		/// <summary>
		/// This is the inverse of FindSelfSignedSignature: it selects signatures whose signer name
		/// differs from the owner name.
		/// </summary>
		public int FindSignatureByUpperLevel(string Criteria, TSBDNSResourceType CoveredType, int Start)
		{
			int result;
			int i;
			TElDNSResourceRecord R;
			result = -1;
			if (Start >= FList.Count)
			{
				return result;
			}
			for (i = Start; i <= FList.Count - 1; i++)
			{
				R = FList[i] as TElDNSResourceRecord;
				if ((int)R.ResourceType == (int)TSBDNSResourceType.dnsSignature && SBStrUtils.__Global.SameText(R.Name, Criteria) && (int)(R as TElDNSSignatureRecord).CoveredType == (int)CoveredType && !SBStrUtils.__Global.SameText((R as TElDNSSignatureRecord).Signer, Criteria))
				{
					return i;
				}
			}
			return result;
		}

		public int IndexOf(TElDNSResourceRecord Resource)
		{
			return FList.IndexOf(Resource);
		}

		public TElDNSResourceRecord Insert(int Index, TSBDNSResourceType ResourceType)
		{
			TElDNSResourceRecord result = CreateResourceByType(ResourceType);
			FList.Insert(Index, result);
			return result;
		}

		public int Remove(TElDNSResourceRecord Resource)
		{
			int result;
			result = FList.IndexOf(Resource);
			if (result >= 0)
			{
				FList.RemoveAt(result);
			}
			return result;
		}

		/// <summary>
		/// The comparer orders records by their data bytes alone, so names and types do not affect
		/// the order.
		/// </summary>
		public void Sort()
		{
			FList.Sort(new TElDNSResourceRecordComparer());
		}

		/// <summary>
		/// The checks run in a fixed order. A null key returns 42774. A key that disagrees with the
		/// signature on algorithm, signer name, key tag or zone-key flag, or that has an empty
		/// public key, returns 42775. A signature not in this list returns 42768. A nonzero result
		/// from Signature.Validate is returned as it is.
		/// </summary>
		public int Verify(TElDNSSignatureRecord Signature, TElDNSPublicKeyRecord Key)
		{
			int result;
			int i;
			TElDNSResourceRecordSet T;
			string alc;
			int header;
			System.IO.Stream strm;
			object obj;

			if (Key == null)
			{
				result = 42774;
				return result;
			}
			if (Signature.Algorithm != Key.Algorithm || 0 != string.Compare(Signature.Signer, Key.Name, true) || Signature.KeyTag != Key.KeyTag || !Key.ZoneKey || (Key.PublicKey == null || Key.PublicKey.Length == 0))
			{
				result = 42775;
				return result;
			}
			header = FList.IndexOf(Signature);
			if (header < 0)
			{
				result = 42768;
				return result;
			}
			result = Signature.Validate();
			if (result != 0)
			{
				return result;
			}
			T = new TElDNSResourceRecordSet();
			try
			{
				// T only borrows this set's records, so freeing T at the end leaves them alive.
				T.OwnRecords = false;
				// Only entries before the signature's index are scanned. For example, in the list
				// [A1, A2, RRSIG, A3] only A1 and A2 are covered.
				for (i = 0; i <= header - 1; i++)
				{
					if (this[i].ResourceCode == Signature.CoveredCode && 0 == string.Compare(this[i].Name, Signature.Name, true))
					{
						T.Add(this[i]);
					}
				}
				if (T.Count == 0)
				{
					result = 42769;
					return result;
				}
				alc = Signature.Name.ToLower(System.Globalization.CultureInfo.InvariantCulture);
				// When the signature's label count is smaller than the owner name's, the name used
				// for preparing the records becomes "*." followed by the labels that ExtractLabels
				// returns for that count.
				if (Signature.Labels < SBDNSSECUtils.__Global.LabelCount(alc))
				{
					alc = "*." + SBDNSSECUtils.__Global.ExtractLabels(alc, Signature.Labels);
				}
				for (i = 0; i <= T.Count - 1; i++)
				{
					// Prepare runs on this set's own record objects, because T holds the same
					// references.
					T[i].Prepare(alc, Signature.OriginalTTL);
				}
				SBUtils.__Global.ReleaseString(ref alc);
				// Sorting by data bytes makes the written order independent of the order in which
				// the records arrived.
				T.Sort();
				strm = new System.IO.MemoryStream();
				try
				{
					// The signature is prepared with its signer name and written first, ahead of
					// the covered records. The stream is rewound before the helpers read it.
					Signature.Prepare(Signature.Signer, Signature.OriginalTTL);
					Signature.Write(strm);
					for (i = 0; i <= T.Count - 1; i++)
						T[i].Write(strm);
					strm.Position = 0;

					// Only algorithms 1, 3, 5, 6, 7, 8, 10, 13 and 14 reach a helper. Every other
					// value gives SB_DNS_VERIFY_UNKNOWN_ALGORITHM.
					switch (Signature.Algorithm)
					{
						case 1:

						case 5:

						case 7:

						case 8:

						case 10:
						{
							result = VerifyRSA(strm, Signature, Key);
							break;
						}
						case 3:

						case 6:
						{
							result = VerifyDSA(strm, Signature, Key);
							break;
						}
						case 13:

						case 14:
						{
							result = VerifyECDSA(strm, Signature, Key);
							break;
						}
						default:
						{
							result = 42773;
							break;
						}
					}
				}
				finally
				{
					obj = strm;
					SBUtils.__Global.FreeAndNil(ref obj);
				}
			}
			finally
			{
				obj = T;
				SBUtils.__Global.FreeAndNil(ref obj);
			}
			return result;
		}

		public int Count
		{
			get
			{
				return GetCount();
			}
		}

		[System.Runtime.CompilerServices.IndexerName("Items")]
		public TElDNSResourceRecord this[int Index]
		{
			get
			{
				return GetItem(Index);
			}
		}

		/// <summary>
		/// Changing this affects only later calls to Clear, Delete and Destroy.
		/// </summary>
		public bool OwnRecords
		{
			get
			{
				return FOwnRecords;
			}
			set
			{
				FOwnRecords = value;
			}
		}

		#region meta

		public virtual TElDNSResourceRecordSet.MetaClass GetMetaClass()
		{
			return TElDNSResourceRecordSet.MetaClass.fInstance;
		}

		public class MetaClass
		{
			internal static readonly TElDNSResourceRecordSet.MetaClass fInstance = new TElDNSResourceRecordSet.MetaClass();

			public MetaClass()
				: base()
			{
			}

			public virtual object @new()
			{
				return new TElDNSResourceRecordSet();
			}

			public static TElDNSResourceRecordSet.MetaClass Instance
			{
				get
				{
					return fInstance;
				}
			}

			public virtual Type ActualType
			{
				get
				{
					return typeof(TElDNSResourceRecordSet);
				}
			}
		}


		#endregion
	}

	#region Internal classes

	internal class TElDNSResourceRecordComparer : System.Collections.IComparer
	{
		/// <summary>
		/// Records are compared byte by byte, and null data counts as empty. When one record's data
		/// is a prefix of the other's, the shorter sorts first. For example, [1,2] against [1,2,3]
		/// gives -1, [1,3] against [1,2,9] gives 1, and equal data gives 0.
		/// </summary>
		public int Compare(object Item1, object Item2)
		{
			int result = 0;
			TElDNSResourceRecord R1 = Item1 as TElDNSResourceRecord;
			TElDNSResourceRecord R2 = Item2 as TElDNSResourceRecord;
			int L1 = R1.Data != null ? R1.Data.Length : 0;
			int L2 = R2.Data != null ? R2.Data.Length : 0;
			int i = 0;
			while (i < L1 && i < L2)
			{
				if (R1.Data[i] < R2.Data[i])
				{
					result = -1;
					return result;
				}
				else if (R1.Data[i] > R2.Data[i])
				{
					result = 1;
					return result;
				}
				i++;
			}
			if (i == L1 && i < L2)
			{
				result = -1;
			}
			else if (i == L2 && i < L1)
			{
				result = 1;
			}
			R1 = null;
			R2 = null;
			return result;
		}
	}

	#endregion
}
