/*
 * Represents the signing-certificate CMS property in ESS, ESS v2 or other form, as an ordered list
 * of signer identifiers that this object owns. GetValue encodes a SEQUENCE holding one inner
 * SEQUENCE of the saved identifiers, first forcing each identifier's type to match
 * SigningCertificateType. SetValue parses the same layout and loads each inner element into a new
 * identifier. Because decoding takes the identifier type from SigningCertificateType, that
 * property must be set before SetValue is called. Adding, removing or clearing identifiers, or
 * changing the type, marks the stored encoding stale.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

using SBConstants;
using SBUtils;
using SBASN1;
using SBASN1Tree;
using SBCustomCertStorage;
using SBStrUtils;
using SBX509;
using SBUtils;

namespace SBCMS
{
	[ComVisible(true)]
	public class TElCMSSigningCertificate : TElCMSProperty
	{
		/// <summary>
		/// Owns its TElCMSSignerIdentifier items: Clear, ClearCertIDs and RemoveCertID free each
		/// item before dropping it from the list.
		/// </summary>
		protected internal ArrayList FCertIDs;

		protected internal TSBCMSSigningCertificateType FSigningCertificateType;

		/// <summary>
		/// Only the ESS type selects the first OID. Every other type, including the one mapped to
		/// other certificate IDs, reports the v2 OID.
		/// </summary>
		protected internal override byte[] GetObjectID()
		{
			if(FSigningCertificateType == TSBCMSSigningCertificateType.sctESSSigningCertificate)
			{
				return SBConstants.__Global.SB_OID_SIGNING_CERTIFICATE;
			}
			else
			{
				return SBConstants.__Global.SB_OID_SIGNING_CERTIFICATEV2;
			}
		}

		protected internal override byte[] GetValue()
		{
			 var l=this;
			byte[] Result = null;
			if (FRecalculateValue)
			{
				TElASN1ConstrainedTag AuxSeq = TElASN1ConstrainedTag.CreateInstance();
				try
				{
					AuxSeq.TagId = 48;
					// The inner SEQUENCE of cert IDs is always written, even when it is empty, and
					// nothing follows it in the outer SEQUENCE.
					TElASN1ConstrainedTag CertIDContainer = TElASN1CustomTag.AsConstrainedTag(AuxSeq.GetField(AuxSeq.AddField(true)));
					CertIDContainer.TagId = 48;
					for (int i = 0; (i) <= (l.CertIDCount-1); i++)
					{
						// Overwrites each identifier's type, so encoding changes the stored
						// identifiers.
						if (FSigningCertificateType == TSBCMSSigningCertificateType.sctESSSigningCertificate)
							l[i].SignerIdentifierType = TSBCMSSignerIdentifierType.sitESSCertID;
						else if (FSigningCertificateType == TSBCMSSigningCertificateType.sctESSSigningCertificateV2)
							l[i].SignerIdentifierType = TSBCMSSignerIdentifierType.sitESSCertIDV2;
						else
							l[i].SignerIdentifierType = TSBCMSSignerIdentifierType.sitOtherCertID;
						byte[] tmp = l[i].Save();
						TElASN1SimpleTag TempBlock = TElASN1CustomTag.AsSimpleTag(CertIDContainer.GetField(CertIDContainer.AddField(false)));
						// Save already yields a complete encoding, so the wrapper adds no header.
						TempBlock.WriteHeader = false;
						TempBlock.Content = tmp;
						SBUtils.__Global.ReleaseArray(ref tmp);
					}
					int len = 0;
					// The first save reports the needed size in len, Result is sized to match, and
					// the second save fills it.
					AuxSeq.SaveToBuffer(ref Result, ref len);
					SBUtils.__Global.SetLength(ref Result, len);
					AuxSeq.SaveToBuffer(ref Result, ref len);
					SBUtils.__Global.SetLength(ref Result, len);
				}
				finally
				{
					 object m=AuxSeq;
					SBUtils.__Global.FreeAndNil(ref m);
					AuxSeq = (TElASN1ConstrainedTag)m;
				}
				FValue = SBUtils.__Global.CloneArray(Result);
			}
			else
			{
				Result = SBUtils.__Global.CloneArray(FValue);
			}
			return Result;
		}

		/// <summary>
		/// Throws 9239 when the outer layout is wrong. An identifier that fails to load is dropped
		/// instead, unless DefaultExceptionHandler calls for a rethrow.
		/// </summary>
		protected internal override void SetValue(byte[] Value)
		{
			byte[] b = null;
			 var m=this;
			m.Clear();
			base.SetValue(Value);
			TElASN1ConstrainedTag Seq = TElASN1ConstrainedTag.CreateInstance();
			try
			{
				if(!(Seq.LoadFromBuffer(Value)))
				{
					throw new EElCMSError(9239, "Invalid signing certificate");
				}
				if (Seq.Count!=1 || !Seq.GetField(0).CheckType(48, true))
				{
					throw new EElCMSError(9239, "Invalid signing certificate");
				}
				TElASN1ConstrainedTag CT = TElASN1CustomTag.AsConstrainedTag(Seq.GetField(0));
				// Needs one or two elements, the first being a SEQUENCE of cert IDs. A second
				// element is accepted but never read.
				if ((CT.Count < 1) || (CT.Count > 2) || !CT.GetField(0).CheckType(48, true))
				{
					throw new EElCMSError(9239, "Invalid signing certificate");
				}
				CT = TElASN1CustomTag.AsConstrainedTag(CT.GetField(0));
				for(int k = 0; (k)<=(CT.Count-1); k++)
				{
					int len = 0;
					// Each element is re-serialized into its own byte array, so that the
					// identifier can load it on its own.
					CT.GetField(k).SaveToBuffer(ref b, ref len);
					SBUtils.__Global.SetLength(ref b, len);
					CT.GetField(k).SaveToBuffer(ref b, ref len);
					SBUtils.__Global.SetLength(ref b, len);
					int idx = m.AddCertID();
					// The type is taken from the current SigningCertificateType, not from the
					// data, and is set on the field before Load runs.
					if (m.SigningCertificateType == TSBCMSSigningCertificateType.sctESSSigningCertificate)
						m[idx].FSignerIdentifierType = TSBCMSSignerIdentifierType.sitESSCertID;
					else if (m.SigningCertificateType == TSBCMSSigningCertificateType.sctESSSigningCertificateV2)
						m[idx].FSignerIdentifierType = TSBCMSSignerIdentifierType.sitESSCertIDV2;
					else
						m[idx].FSignerIdentifierType = TSBCMSSignerIdentifierType.sitOtherCertID;
					try
					{
						m[idx].Load(b);
					}
					catch(System.Exception ee)
					{
						if ( SBUtils.__Global.DefaultExceptionHandler(ee) )
						{
							throw;
						}
						// The failed identifier is freed and removed, so later entries keep
						// consecutive indexes. b is released before the loop moves on.
						m.RemoveCertID(idx);
						SBUtils.__Global.ReleaseArray(ref b);
						continue;
					}
					SBUtils.__Global.ReleaseArray(ref b);
				}
			}
			finally
			{
				 object j=Seq;
				SBUtils.__Global.FreeAndNil(ref j);
				Seq = (TElASN1ConstrainedTag)j;
			}
			// Marks the parsed bytes as current, so GetValue returns a copy of FValue until
			// something changes.
			FRecalculateValue = false;
		}

		protected internal int GetCertIDCount()
		{
			return FCertIDs.Count;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public TElCMSSignerIdentifier GetCertID(int Index)
		{
			return FCertIDs[Index] as TElCMSSignerIdentifier;
		}

		public TElCMSSigningCertificate()
		{
			FCertIDs = new ArrayList();
			FSigningCertificateType = TSBCMSSigningCertificateType.sctESSSigningCertificate;
		}

		public override void Destroy()
		{
			 var j=this;
			j.Clear();
			 object k=FCertIDs;
			SBUtils.__Global.FreeAndNil(ref k);
			FCertIDs = (ArrayList)k;
			base.Destroy();
		}

		/// <summary>
		/// Same effect as ClearCertIDs: each identifier is freed, and then the list is emptied.
		/// </summary>
		public void Clear()
		{
			for( int i = 0; (i) <= (FCertIDs.Count - 1); i++ )
				(FCertIDs[i] as TElCMSSignerIdentifier).Free();
			FCertIDs.Clear();
			FRecalculateValue = true;
		}

		public int AddCertID()
		{
			int Result;
			Result = FCertIDs.Add(new TElCMSSignerIdentifier());
			FRecalculateValue = true;
			return Result;
		}

		/// <summary>
		/// Frees the identifier, so any reference obtained earlier through the indexer now points
		/// to a freed object.
		/// </summary>
		public void RemoveCertID(int Index)
		{
			(FCertIDs[Index] as TElCMSSignerIdentifier).Free();
			FCertIDs.RemoveAt(Index);
			FRecalculateValue = true;
		}

		public void ClearCertIDs()
		{
			for( int i = 0; (i) <= (FCertIDs.Count - 1); i++ )
				(FCertIDs[i] as TElCMSSignerIdentifier).Free();
			FCertIDs.Clear();
			FRecalculateValue = true;
		}

		/// <summary>
		/// Checks only the first cert ID against Cert. With no cert IDs the result is false.
		/// </summary>
		public bool Corresponds(TElX509Certificate Cert)
		{
			if (FCertIDs.Count>0)
				return (FCertIDs[0] as TElCMSSignerIdentifier).Corresponds(Cert);
			else
				return false;
		}

		[IndexerName("CertIDs")]
		public TElCMSSignerIdentifier this[int Index]
		{
			get
			{
				 var k=this;
				return k.GetCertID(Index);
			}
		}

		public int CertIDCount
		{
			get
			{
				 var k=this;
				return k.GetCertIDCount();
			}
		}

		public TSBCMSSigningCertificateType SigningCertificateType
		{
			get
			{
				return FSigningCertificateType;
			}
			// Changing the type marks the value stale, so the encoding is rebuilt in the new
			// format.
			set
			{
				if (FSigningCertificateType != value)
					FRecalculateValue = true;
				FSigningCertificateType = value;
			}
		}
	}
}
