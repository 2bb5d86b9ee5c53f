/*
 * Reads an ATSHashIndex attribute from ASN.1 bytes into three lists of hash values, for
 * certificates, revocation data and attributes, and reports whether a given certificate, CRL or
 * OCSP response is listed. Load takes the hash algorithm from an encoded identifier or uses a
 * fixed default. The Present methods hash the item's encoding with that algorithm and compare the
 * result with the matching list. Before Load the lists are empty, so each Present method returns
 * false.
 */
using System;

using SBUtils;
using System.Collections;
using System.Runtime.InteropServices;

namespace SBCMS
{ 

	
	/// <summary>
	/// Contains utility methods to process the <link TElATSHashIndexProcessor.Index, ATSHashIndex> attribute.
	/// </summary>
	[ComVisible(true)]
	public class TElATSHashIndexProcessor : TSBDisposableBase
	{
		/// <summary>
		/// Hash algorithm id used to hash candidates; it keeps the constructor's placeholder until
		/// Load sets it.
		/// </summary>
		protected internal int FHashAlgorithm;

		/// <summary>
		/// Each list owns TElCMSHash entries, which Clear frees.
		/// </summary>
		protected internal ArrayList FCertHashes;
		protected internal ArrayList FRevInfoHashes;
		protected internal ArrayList FAttrHashes;

		protected internal byte[] GetCertHash(int Index)
		{
			return (FCertHashes[Index] as TElCMSHash).FHashValue;
		}

		protected internal int GetCertHashesCount()
		{
			return FCertHashes.Count;
		}

		protected internal byte[] GetRevInfoHash(int Index)
		{
			return (FRevInfoHashes[Index] as TElCMSHash).FHashValue;
		}

		protected internal int GetRevInfoHashesCount()
		{
			return FRevInfoHashes.Count;
		}

		protected internal byte[] GetAttributeHash(int Index)
		{
			return (FAttrHashes[Index] as TElCMSHash).FHashValue;
		}

		protected internal int GetAttributeHashesCount()
		{
			return FAttrHashes.Count;
		}

		public TElATSHashIndexProcessor() : base()
		{
			FHashAlgorithm = 32767;
			FCertHashes = new ArrayList();
			FRevInfoHashes = new ArrayList();
			FAttrHashes = new ArrayList();
		}

		public override void Destroy()
		{
			Clear();
			object ListObj = FCertHashes;
			SBUtils.__Global.FreeAndNil(ref ListObj);
			FCertHashes = (ArrayList)ListObj;
			ListObj = FRevInfoHashes;
			SBUtils.__Global.FreeAndNil(ref ListObj);
			FRevInfoHashes = (ArrayList)ListObj;
			ListObj = FAttrHashes;
			SBUtils.__Global.FreeAndNil(ref ListObj);
			FAttrHashes = (ArrayList)ListObj;
			base.Destroy();
		}

		public void Clear()
		{
			int tmp0 = FCertHashes.Count - 1;
			int i = 0;
			if (i <= tmp0)
			{
				do {
					(FCertHashes[i] as TElCMSHash).Free();
				i++;
				} while (i != tmp0+1);
			}
			FCertHashes.Clear();

			tmp0 = FRevInfoHashes.Count - 1;
			i = 0;
			if (i <= tmp0)
			{
				do {
					(FRevInfoHashes[i] as TElCMSHash).Free();
				i++;
				} while (i != tmp0+1);
			}
			FRevInfoHashes.Clear();

			tmp0 = FAttrHashes.Count - 1;
			i = 0;
			if (i <= tmp0)
			{
				do {
					(FAttrHashes[i] as TElCMSHash).Free();
				i++;
				} while (i != tmp0+1);
			}
			FAttrHashes.Clear();
		}

		/// <summary>
		/// Parses the single top-level element in Buffer, starting at StartIndex and spanning Count
		/// bytes. Two shapes are accepted: four constructed fields with an algorithm identifier
		/// first, or three fields with a fixed default algorithm. Any other shape throws, and the
		/// tag tree is freed in finally either way. Entries are appended, so existing ones remain
		/// unless Clear ran first.
		/// </summary>
		public void Load(byte[] Buffer, int StartIndex, int Count)
		{
			byte[] Oid = null;
			byte[] Params = null;
			var Tag = new SBASN1Tree.TElASN1ConstrainedTag();
			try
			{
				if (Tag.LoadFromBuffer(Buffer, StartIndex, Count))
				{
					if ((Tag.Count == 1) && Tag.GetField(0).CheckType(48, true))
					{
						var Seq = (SBASN1Tree.TElASN1ConstrainedTag)Tag.GetField(0);
						int Offset;

						if ((Seq.Count == 4) && Seq.GetField(0).CheckType(48, true) &&
							Seq.GetField(1).CheckType(48, true) &&
							Seq.GetField(2).CheckType(48, true) &&
							Seq.GetField(3).CheckType(48, true))
						{
							// Offset skips the algorithm identifier, so the same three
							// LoadHashArray calls serve both shapes: the lists start at field 1
							// with four fields and at field 0 with three.
							Offset = 1;
							if (SBPKCS7Utils.__Global.ProcessAlgorithmIdentifier(Seq.GetField(0), ref Oid, ref Params, false) != 0)
							{
								throw new EElCMSError(9241, "Invalid ATSHashIndex attribute");
							}

							FHashAlgorithm = SBConstants.__Global.GetHashAlgorithmByOID(Oid);
						}
						else
						{
							if ((Seq.Count == 3) && Seq.GetField(0).CheckType(48, true) &&
								Seq.GetField(1).CheckType(48, true) &&
								Seq.GetField(2).CheckType(48, true))
							{
								Offset = 0;
								FHashAlgorithm = 28932;
							}
							else
							{
								throw new EElCMSError(9241, "Invalid ATSHashIndex attribute");
							}
						}

						LoadHashArray((SBASN1Tree.TElASN1ConstrainedTag)Seq.GetField(Offset + 0), FCertHashes);
						LoadHashArray((SBASN1Tree.TElASN1ConstrainedTag)Seq.GetField(Offset + 1), FRevInfoHashes);
						LoadHashArray((SBASN1Tree.TElASN1ConstrainedTag)Seq.GetField(Offset + 2), FAttrHashes);
					}
					else
					{
						throw new EElCMSError(9241, "Invalid ATSHashIndex attribute");
					}
				}
				else
				{
					throw new EElCMSError(9241, "Invalid ATSHashIndex attribute");
				}
			}
			finally
			{
				object TagObj = Tag;
				SBUtils.__Global.FreeAndNil(ref TagObj);
			}
		}

		private void LoadHashArray(SBASN1Tree.TElASN1ConstrainedTag Seq, ArrayList List)
		{
			int tmp0 = Seq.Count - 1;
			int i = 0;
			if (i <= tmp0)
			{
				do {
					// Fields of any other type are skipped, so a list can be shorter than the
					// encoded sequence.
					if (Seq.GetField(i).CheckType(4, false))
					{
						var CH = new TElCMSHash();
						// The content is cloned so that the entry does not share bytes with the
						// tag tree freed at the end of Load.
						CH.FHashValue = SBUtils.__Global.CloneArray(((SBASN1Tree.TElASN1SimpleTag)Seq.GetField(i)).Content);
						List.Add(CH);
					}
				i++;
				} while (i != tmp0+1);
			}
		}

		/// <summary>
		/// Hashes the certificate's encoding with FHashAlgorithm and returns true at the first
		/// byte-equal match among the certificate hashes.
		/// </summary>
		public bool CertPresent(SBX509.TElX509Certificate Cert)
		{
			byte[] Buf = null;
			bool result = false;
			int OutSize = 0;
			// The first call, with a null buffer and zero size, reports the needed length in
			// OutSize; the buffer is then sized and the second call fills it.
			Cert.SaveToBuffer(ref Buf, ref OutSize);
			SBUtils.__Global.SetLength(ref Buf, OutSize);

			Cert.SaveToBuffer(ref Buf, ref OutSize);
			byte[] Hash;
			var Hashgen = new SBHashFunction.TElHashFunction(FHashAlgorithm, (SBCryptoProv.TElCustomCryptoProvider)null);
			try
			{
				Hashgen.Update(Buf, 0, OutSize);
				Hash = Hashgen.Finish();
			}
			finally
			{
				object HashgenObj = Hashgen;
				SBUtils.__Global.FreeAndNil(ref HashgenObj);
			}

			SBUtils.__Global.ReleaseArray(ref Buf);
			int tmp0 = CertHashesCount - 1;
			int i = 0;
			if (i <= tmp0)
			{
				do {
					if (SBUtils.__Global.CompareMem(this[i], Hash))
					{
						result = true;
						break;
					}
				i++;
				} while (i != tmp0+1);
			}

			SBUtils.__Global.ReleaseArray(ref Hash);
			return result;
		}

		/// <summary>
		/// Works as CertPresent does, but compares the CRL hash against the revocation-info list.
		/// </summary>
		public bool CRLPresent(SBCRL.TElAbstractCRL Crl)
		{
			byte[] Buf = null;
			bool result = false;
			int OutSize = 0;
			Crl.SaveToBuffer(ref Buf, ref OutSize);
			SBUtils.__Global.SetLength(ref Buf, OutSize);

			Crl.SaveToBuffer(ref Buf, ref OutSize);
			byte[] Hash;
			var Hashgen = new SBHashFunction.TElHashFunction(FHashAlgorithm, (SBCryptoProv.TElCustomCryptoProvider)null);
			try
			{
				Hashgen.Update(Buf, 0, OutSize);
				Hash = Hashgen.Finish();
			}
			finally
			{
				object HashgenObj = Hashgen;
				SBUtils.__Global.FreeAndNil(ref HashgenObj);
			}

			SBUtils.__Global.ReleaseArray(ref Buf);
			int tmp0 = RevInfoHashesCount - 1;
			int i = 0;
			if (i <= tmp0)
			{
				do {
					if (SBUtils.__Global.CompareMem(get_RevInfoHashes(i), Hash))
					{
						result = true;
						break;
					}
				i++;
				} while (i != tmp0+1);
			}

			SBUtils.__Global.ReleaseArray(ref Hash);
			return result;
		}

		/// <summary>
		/// The response is not hashed as saved: it is first wrapped in a tag with id 161 that holds
		/// the response-type OID and the raw response bytes, and that wrapper's encoding is hashed
		/// and matched against the revocation-info hashes.
		/// </summary>
		public bool OCSPResponsePresent(SBOCSPClient.TElOCSPResponse OcspResponse)
		{
			byte[] Buf = null;
			bool result = false;
			int OutSize;
			var Tag = new SBASN1Tree.TElASN1ConstrainedTag();
			try
			{
				Tag.TagId = 161;

				var ResponseType = (SBASN1Tree.TElASN1SimpleTag)Tag.GetField(Tag.AddField(false));
				ResponseType.TagId = 6;
				ResponseType.Content = (byte[])SBOCSPCommon.__Global.SB_OID_OCSP_RESPONSE;

				var Response = (SBASN1Tree.TElASN1SimpleTag)Tag.GetField(Tag.AddField(false));
				// With the header turned off, the saved response bytes go into the wrapper as they
				// are, with no extra header of their own.
				Response.WriteHeader = false;
				OutSize = 0;
				OcspResponse.Save(ref Buf, 0, ref OutSize);
				SBUtils.__Global.SetLength(ref Buf, OutSize);

				OcspResponse.Save(ref Buf, 0, ref OutSize);
				SBUtils.__Global.SetLength(ref Buf, OutSize);
				Response.Content = Buf;

				SBUtils.__Global.ReleaseArray(ref Buf);
				OutSize = 0;
				// The wrapper is sized and then written in the same two passes as the response
				// above.
				Tag.SaveToBuffer(ref Buf, ref OutSize);
				SBUtils.__Global.SetLength(ref Buf, OutSize);

				Tag.SaveToBuffer(ref Buf, ref OutSize);
				SBUtils.__Global.SetLength(ref Buf, OutSize);
			}
			finally
			{
				object TagObj = Tag;
				SBUtils.__Global.FreeAndNil(ref TagObj);
			}

			byte[] Hash;
			var hashgen = new SBHashFunction.TElHashFunction(FHashAlgorithm, (SBCryptoProv.TElCustomCryptoProvider)null);
			try
			{
				hashgen.Update(Buf, 0, OutSize);
				Hash = hashgen.Finish();
			}
			finally
			{
				object HashgenObj = hashgen;
				SBUtils.__Global.FreeAndNil(ref HashgenObj);
			}

			SBUtils.__Global.ReleaseArray(ref Buf);
			int tmp = RevInfoHashesCount - 1;
			for (int i = 0; i <= tmp; i++)
			{
				if (SBUtils.__Global.CompareMem(get_RevInfoHashes(i), Hash))
				{
					result = true;
					break;
				}
			}

			SBUtils.__Global.ReleaseArray(ref Hash);
			return result;
		}

		/// <summary>
		/// The default indexer returns certificate hashes by position; revocation-info and
		/// attribute hashes are read through get_RevInfoHashes and get_AttributeHashes.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("CertHashes")]
		public byte[] this[int Index]
		{
			get { return GetCertHash(Index); }
		}

		public int CertHashesCount
		{
			get { return GetCertHashesCount(); }
		}

		public byte[] get_RevInfoHashes(int Index)
		{
			return GetRevInfoHash(Index);
		}

		public int RevInfoHashesCount
		{
			get { return GetRevInfoHashesCount(); }
		}

		public byte[] get_AttributeHashes(int Index)
		{
			return GetAttributeHash(Index);
		}

		public int AttributeHashesCount
		{
			get { return GetAttributeHashesCount(); }
		}

		public int HashAlgorithm
		{
			get { return FHashAlgorithm; }
		}
	}
}
