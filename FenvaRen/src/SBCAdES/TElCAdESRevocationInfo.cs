/*
 * Holds CAdES revocation material: an in-memory certificate store, an in-memory CRL store and a
 * list of OCSP responses owned by this object. OCSP responses enter only through AddOCSPResponse,
 * which stores a copy. For that reason Clear, RemoveOCSPResponse and Destroy free each list entry
 * before dropping it. Assign merges another instance's content into this one, optionally clearing
 * this one first.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;

using SBASN1;
using SBASN1Tree;
using SBCMS;
using SBConstants;
using SBCRLStorage;
using SBCustomCertStorage;
using SBEncoding;
using SBOCSPClient;
using SBPKICommon;
using SBRandom;
using SBStreams;
using SBStrUtils;
using SBUtils;
using SBX509;
using SBX509Ext;
using Utils = SBUtils.__Global;

namespace SBCAdES
{
	[ComVisible(true)]
	public class TElCAdESRevocationInfo : TSBDisposableBase
	{
		protected internal TElMemoryCertStorage FCertificates;
		
		protected internal TElMemoryCRLStorage FCRLs;

		/// <summary>
		/// Untyped list whose entries are TElOCSPResponse copies made by AddOCSPResponse; this
		/// object owns and frees them.
		/// </summary>
		protected internal ArrayList FOCSPResponses;

		protected internal TElOCSPResponse GetOCSPResponse(int Index)
		{
			return FOCSPResponses[Index] as TElOCSPResponse;
		}
		
		protected internal int GetOCSPResponseCount()
		{
			return FOCSPResponses.Count;
		}

		public TElCAdESRevocationInfo() : base() 
		{
			FCertificates = new TElMemoryCertStorage();
			FCRLs = new TElMemoryCRLStorage();
			FOCSPResponses = new ArrayList();
		}

		public override void Destroy()
		{
			Object locCert = FCertificates;
			Utils.FreeAndNil(ref locCert);
			FCertificates = (TElMemoryCertStorage)locCert;

			Object locCrl = FCRLs;
			Utils.FreeAndNil(ref locCrl);
			FCRLs = (TElMemoryCRLStorage)locCrl;

			// Loop covers indices 0 to Count-1; with an empty list count is -1 and the body is
			// skipped. Each response is freed before the list itself.
			Int32 count = FOCSPResponses.Count - 1;
			Int32 i = 0; 
			if (i <= count)
			{
				count++;
				do
				{
					(FOCSPResponses[i] as TElOCSPResponse).Free();
					i++;
				} while ((i != count));
			}

			Object locOCSP = FOCSPResponses;
			Utils.FreeAndNil(ref locOCSP);
			FOCSPResponses = (ArrayList)locOCSP;

			base.Destroy();
		}

		public void Assign(TElCAdESRevocationInfo Source, bool Clear)
		{
			TElCAdESRevocationInfo h = this;
			// With Clear false, the source's certificates, CRLs and responses are appended after
			// what is already held here.
			if (Clear)
				h.Clear();

			Source.FCertificates.ExportTo(FCertificates);
			Source.FCRLs.ExportTo(FCRLs);
			Int32 count = Source.OCSPResponseCount - 1;
			Int32 i = 0; 
			if (i <= count)
			{
				count++;
				do
				{
					h.AddOCSPResponse(Source[(Int32)i]);
					i++;
				} while ((i != count));
			}
		}

		public void Clear() 
		{
			FCertificates.Clear();
			FCRLs.Clear();

			Int32 i0 = FOCSPResponses.Count - 1;
			Int32 i = 0; 
			if (i <= i0)
			{
				i0++;
				do
				{
					(FOCSPResponses[i] as TElOCSPResponse).Free();
					i++;
				} while ((i != i0));
			}
			FOCSPResponses.Clear();
		}

		public Int32 AddOCSPResponse(TElOCSPResponse Resp)
		{
			// A copy is stored via Assign, so the caller keeps ownership of Resp; the returned
			// index is the new entry's position, e.g. 0 for the first response added.
			TElOCSPResponse newResp = new TElOCSPResponse();
			newResp.Assign(Resp);
			FOCSPResponses.Add(newResp);
			return FOCSPResponses.Count - 1;
		}

		public void RemoveOCSPResponse(Int32 Index)
		{
			// The response is freed before RemoveAt, after which later entries shift down by one
			// while earlier indices stay valid.
			TElOCSPResponse resp = FOCSPResponses[Index] as TElOCSPResponse;

			Object locOCSPresp = resp;
			Utils.FreeAndNil(ref locOCSPresp);
			resp = (TElOCSPResponse)locOCSPresp;

			FOCSPResponses.RemoveAt(Index);
		}

		public TElMemoryCertStorage Certificates
		{
			get
			{
				return FCertificates;
			}
		}

		public TElMemoryCRLStorage CRLs
		{
			get
			{
				return FCRLs;
			}
		}

		[System.Runtime.CompilerServices.IndexerName("OCSPResponses")]
		public TElOCSPResponse this[int Index]
		{
			get
			{
				return GetOCSPResponse(Index);
			}
		}

		public int OCSPResponseCount
		{
			get
			{
				return GetOCSPResponseCount();
			}
		}
	}}
