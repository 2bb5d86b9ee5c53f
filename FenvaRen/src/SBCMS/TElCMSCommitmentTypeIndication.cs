/*
 * Models a CMS commitment-type-indication attribute as six fixed proof flags plus a list of custom
 * OIDs, and converts between that model and a list of DER values, one value per commitment.
 * GetValues walks the flags in a fixed order and then the custom list, passing each OID through
 * EncodeCommitmentType to build a SEQUENCE that holds just that OID. SetValues clears the object
 * and maps each value back through DecodeCommitmentType, either setting the matching flag or
 * storing the OID as custom. The single-value GetValue and SetValue always throw, so callers must
 * use the list forms. The flag setters and Clear set FRecalculateValue, which is shared with the
 * base property.
 */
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
	public class TElCMSCommitmentTypeIndication : TElCMSProperty
	{
		/// <summary>
		/// Each flag, when true, yields one value in GetValues. SetValues sets it when the matching
		/// predefined OID is decoded.
		/// </summary>
		protected internal bool FProofOfOrigin;

		protected internal bool FProofOfReceipt;

		protected internal bool FProofOfDelivery;

		protected internal bool FProofOfSender;

		protected internal bool FProofOfApproval;

		protected internal bool FProofOfCreation;

		/// <summary>
		/// Raw OID contents, with no tag or length, for commitments outside the six predefined
		/// ones. GetValues encodes them after the flags, in list order.
		/// </summary>
		protected internal TElByteArrayList FCustomIdentifiers;

		protected internal override byte[] GetObjectID()
		{
			return SBConstants.__Global.SB_OID_COMMITMENT_TYPE;
		}

		protected internal override byte[] GetValue()
		{
			throw new EElCMSError("This method is not implemented. Use GetValues instead.");
		}

		protected internal override void SetValue(byte[] Value)
		{
			throw new EElCMSError("This method is not implemented. Use SetValues instead.");
		}

		/// <summary>
		/// Appends to Values without clearing it, so a reused list keeps its earlier entries first.
		/// Example: with ProofOfOrigin and ProofOfCreation set and one custom OID, three values are
		/// added in the order origin, creation, custom.
		/// </summary>
		protected internal void GetValues(TElByteArrayList Values)
		{
			 var m=this;
			if (FProofOfOrigin)
			{
				Values.Add(m.EncodeCommitmentType((byte[])__Global.SB_OID_CTI_PROOF_OF_ORIGIN));
			}
			if (FProofOfReceipt)
			{
				Values.Add(m.EncodeCommitmentType((byte[])__Global.SB_OID_CTI_PROOF_OF_RECEIPT));
			}
			if (FProofOfDelivery)
			{
				Values.Add(m.EncodeCommitmentType((byte[])__Global.SB_OID_CTI_PROOF_OF_DELIVERY));
			}
			if (FProofOfSender)
			{
				Values.Add(m.EncodeCommitmentType((byte[])__Global.SB_OID_CTI_PROOF_OF_SENDER));
			}
			if (FProofOfApproval)
			{
				Values.Add(m.EncodeCommitmentType((byte[])__Global.SB_OID_CTI_PROOF_OF_APPROVAL));
			}
			if (FProofOfCreation)
			{
				Values.Add(m.EncodeCommitmentType((byte[])__Global.SB_OID_CTI_PROOF_OF_CREATION));
			}
			for (int i = 0; (i) <= (FCustomIdentifiers.Count-1); i++)
            {
                Values.Add(m.EncodeCommitmentType(FCustomIdentifiers[i]));
            }
		}

		/// <summary>
		/// Resets every flag and custom OID first, so the result reflects only Values. A known OID
		/// sets its flag however often it repeats, but an unknown OID is cloned into the custom
		/// list each time it appears, so duplicates are kept.
		/// </summary>
		protected internal void SetValues(TElByteArrayList Values)
		{
			byte[] c = null;
			 var n=this;
			n.Clear();
			for (int i = 0; (i) <= (Values.Count-1); i++)
			{
				c = n.DecodeCommitmentType(Values[i]);
				// Values that fail to parse or lack a leading OID decode to an empty array and are
				// skipped without raising an error.
				if (c == null || c.Length == 0)
				{
					continue;
				}
				if (SBUtils.__Global.CompareContent(c, __Global.SB_OID_CTI_PROOF_OF_ORIGIN))
				{
					FProofOfOrigin = true;
				}
				else
				{
					if (SBUtils.__Global.CompareContent(c, __Global.SB_OID_CTI_PROOF_OF_RECEIPT))
					{
						FProofOfReceipt = true;
					}
					else
					{
						if (SBUtils.__Global.CompareContent(c, __Global.SB_OID_CTI_PROOF_OF_DELIVERY))
						{
							FProofOfDelivery = true;
						}
						else
						{
							if (SBUtils.__Global.CompareContent(c, __Global.SB_OID_CTI_PROOF_OF_SENDER))
							{
								FProofOfSender = true;
							}
							else
							{
								if (SBUtils.__Global.CompareContent(c, __Global.SB_OID_CTI_PROOF_OF_APPROVAL))
								{
									FProofOfApproval = true;
								}
								else
								{
									if (SBUtils.__Global.CompareContent(c, __Global.SB_OID_CTI_PROOF_OF_CREATION))
									{
										FProofOfCreation = true;
									}
									else
									{
										// Cloned because c is released once the comparison chain
										// ends.
										FCustomIdentifiers.Add(SBUtils.__Global.CloneArray(c));
									}
								}
							}
						}
					}
				}
				SBUtils.__Global.ReleaseArray(ref c);
			}
		}

		/// <summary>
		/// Each of these setters marks the value stale, so the next encoding reflects the change.
		/// </summary>
		protected internal void SetProofOfOrigin(bool Value)
		{
			FProofOfOrigin = Value;
			FRecalculateValue = true;
		}

		protected internal void SetProofOfReceipt(bool Value)
		{
			FProofOfReceipt = Value;
			FRecalculateValue = true;
		}

		protected internal void SetProofOfDelivery(bool Value)
		{
			FProofOfDelivery = Value;
			FRecalculateValue = true;
		}

		protected internal void SetProofOfSender(bool Value)
		{
			FProofOfSender = Value;
			FRecalculateValue = true;
		}

		protected internal void SetProofOfApproval(bool Value)
		{
			FProofOfApproval = Value;
			FRecalculateValue = true;
		}

		protected internal void SetProofOfCreation(bool Value)
		{
			FProofOfCreation = Value;
			FRecalculateValue = true;
		}

		public TElCMSCommitmentTypeIndication()
		{
			FCustomIdentifiers = new TElByteArrayList();
		}

		public override void Destroy()
		{
			 object m=FCustomIdentifiers;
			SBUtils.__Global.FreeAndNil(ref m);
			FCustomIdentifiers = (TElByteArrayList)m;
			base.Destroy();
		}

		/// <summary>
		/// Unlike the flag setters, this also empties CustomIdentifiers, which leaves an indication
		/// that GetValues encodes to no values at all.
		/// </summary>
		public void Clear()
		{
			FCustomIdentifiers.Clear();
			FProofOfOrigin = false;
			FProofOfReceipt = false;
			FProofOfDelivery = false;
			FProofOfSender = false;
			FProofOfApproval = false;
			FProofOfCreation = false;
			FRecalculateValue = true;
		}

		public bool ProofOfOrigin
		{
			get
			{
				return FProofOfOrigin;
			}
			set
			{
				 var m=this;
				m.SetProofOfOrigin(value);
			}
		}

		public bool ProofOfReceipt
		{
			get
			{
				return FProofOfReceipt;
			}
			set
			{
				 var m=this;
				m.SetProofOfReceipt(value);
			}
		}

		public bool ProofOfDelivery
		{
			get
			{
				return FProofOfDelivery;
			}
			set
			{
				 var m=this;
				m.SetProofOfDelivery(value);
			}
		}

		public bool ProofOfSender
		{
			get
			{
				return FProofOfSender;
			}
			set
			{
				 var m=this;
				m.SetProofOfSender(value);
			}
		}

		public bool ProofOfApproval
		{
			get
			{
				return FProofOfApproval;
			}
			set
			{
				 var m=this;
				m.SetProofOfApproval(value);
			}
		}

		public bool ProofOfCreation
		{
			get
			{
				return FProofOfCreation;
			}
			set
			{
				 var m=this;
				m.SetProofOfCreation(value);
			}
		}

		/// <summary>
		/// Returns the live list, so callers edit the custom OIDs in place. Entries must be raw OID
		/// contents, because EncodeCommitmentType adds the tag itself.
		/// </summary>
		public TElByteArrayList CustomIdentifiers
		{
			get
			{
				return FCustomIdentifiers;
			}
		}


		/// <summary>
		/// Builds a SEQUENCE (tag 48) that contains one OBJECT IDENTIFIER (tag 6) whose content is
		/// OID. No qualifiers are written.
		/// </summary>
		private byte[] EncodeCommitmentType(byte[] OID)
		{
			TElASN1ConstrainedTag Seq = TElASN1ConstrainedTag.CreateInstance();
			try
			{
				Seq.TagId = 48;
				TElASN1SimpleTag OGRN = TElASN1CustomTag.AsSimpleTag(Seq.GetField(Seq.AddField(false)));
				OGRN.TagId = 6;
				OGRN.Content = OID;
				byte[] buf = null;
				int len = 0;
				// The first save reports the needed size in len, the buffer is sized to match, and
				// the second save writes the bytes.
				Seq.SaveToBuffer(ref buf, ref len);
				SBUtils.__Global.SetLength(ref buf, len);
				Seq.SaveToBuffer(ref buf, ref len);
				SBUtils.__Global.SetLength(ref buf, len);
				return buf;
			}
			finally
			{
				 object m=Seq;
				SBUtils.__Global.FreeAndNil(ref m);
				Seq = (TElASN1ConstrainedTag)m;
			}
		}

		/// <summary>
		/// Returns the content of the first inner element if that element is an OID, and an empty
		/// array otherwise.
		/// </summary>
		private byte[] DecodeCommitmentType(byte[] Value)
		{
			byte[] b = SBUtils.__Global.EmptyArray();
			TElASN1ConstrainedTag Seq = TElASN1ConstrainedTag.CreateInstance();
			try
			{
				if(!Seq.LoadFromBuffer(Value))
				{
					return b;
				}
				// The input must be exactly one top-level SEQUENCE. Any other structure, or a
				// second top-level element, gives the empty result.
				if (Seq.Count!=1 || !Seq.GetField(0).CheckType(48, true))
				{
					return b;
				}
				TElASN1ConstrainedTag CT = TElASN1CustomTag.AsConstrainedTag(Seq.GetField(0));
				// Elements after the OID, such as qualifiers, are ignored. An empty SEQUENCE
				// leaves b empty.
				if (CT.Count>0 && CT.GetField(0).CheckType(6, false))
				{
					b = TElASN1CustomTag.AsSimpleTag(CT.GetField(0)).Content;
				}
			}
			finally
			{
				 object m=Seq;
				SBUtils.__Global.FreeAndNil(ref m);
				Seq = (TElASN1ConstrainedTag)m;
			}
			return b;
		}
	}
}
