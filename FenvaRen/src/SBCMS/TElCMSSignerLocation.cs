/*
 * Holds a signer-location CMS property made of a country, a locality and postal address lines,
 * each a directory string, and converts it to and from its DER value. When FRecalculateValue is
 * set, GetValue rebuilds a SEQUENCE of optional [0], [1] and [2] entries and stores the result in
 * FValue; otherwise it returns a copy of FValue. SetValue clears the fields and parses the
 * SEQUENCE in that same order, accepting both context-tagged and bare forms. It then clears
 * FRecalculateValue, so GetValue returns the stored bytes rather than re-encoding. Clear and every
 * method that changes the address list mark the value stale.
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
	public class TElCMSSignerLocation : TElCMSProperty
	{
		/// <summary>
		/// The country is left out of the encoding when its FValue string is null or empty. The
		/// locality follows the same rule.
		/// </summary>
		protected internal TElASN1DirectoryString FCountryName;

		protected internal TElASN1DirectoryString FLocalityName;

		/// <summary>
		/// Holds TElASN1DirectoryString items. Only the first six are encoded.
		/// </summary>
		protected internal ArrayList FPostalAddress;

		protected internal override byte[] GetObjectID()
		{
			return SBConstants.__Global.SB_OID_SIGNER_LOCATION;
		}

		/// <summary>
		/// Entries are added only for parts that are present, so an empty location encodes as an
		/// empty SEQUENCE.
		/// </summary>
		protected internal override byte[] GetValue()
		{
			byte[] Result = null;
			if (FRecalculateValue)
			{
				TElASN1ConstrainedTag AuxSeq = TElASN1ConstrainedTag.CreateInstance();
				try
				{
					AuxSeq.TagId = 48;
					if (!string.IsNullOrEmpty(FCountryName.FValue))
					{
						TElASN1SimpleTag TempBlock = TElASN1CustomTag.AsSimpleTag(AuxSeq.GetField(AuxSeq.AddField(false)));
						// 160 is the context-specific constructed tag [0], and the directory
						// string's own encoding becomes its content. Locality below uses 161,
						// which is [1].
						TempBlock.TagId = 160;
						TempBlock.Content = FCountryName.Encode();
					}
					if (!string.IsNullOrEmpty(FLocalityName.FValue))
					{
						TElASN1SimpleTag TempBlock = TElASN1CustomTag.AsSimpleTag(AuxSeq.GetField(AuxSeq.AddField(false)));
						TempBlock.TagId = 161;
						TempBlock.Content = FLocalityName.Encode();
					}
					if (FPostalAddress.Count>0)
					{
						// Tag 162 is [2], and it wraps a SEQUENCE of address lines. It is written
						// only when at least one line exists.
						TElASN1ConstrainedTag TempContainer = TElASN1CustomTag.AsConstrainedTag(AuxSeq.GetField(AuxSeq.AddField(true)));
						TempContainer.TagId = 162;
						TElASN1ConstrainedTag TempSeq = TElASN1CustomTag.AsConstrainedTag(TempContainer.GetField(TempContainer.AddField(true)));
						TempSeq.TagId = 48;
						// Caps the last index at 5, so at most six lines are written. With eight
						// lines, Min(7, 5) = 5, so indices 0 to 5 are encoded and the other two
						// are dropped without notice.
						int TempVar = (int)SBUtils.__Global.Min(FPostalAddress.Count - 1, 5);
						for (int i = 0; (i) <= (TempVar); i++)
    					{
    						TElASN1SimpleTag TempBlock = TElASN1CustomTag.AsSimpleTag(TempSeq.GetField(TempSeq.AddField(false)));
    						// Each line's encoding already carries its own tag and length, so the
    						// wrapper writes the content only.
    						TempBlock.WriteHeader = false;
    						TempBlock.Content = (FPostalAddress[i] as TElASN1DirectoryString).Encode();
    					}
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
				// Stored so that a later call with FRecalculateValue cleared can return a copy
				// without re-encoding.
				FValue = SBUtils.__Global.CloneArray(Result);
			}
			else
			{
				Result = SBUtils.__Global.CloneArray(FValue);
			}
			return Result;
		}

		/// <summary>
		/// Clears first, so any part missing from Value ends up empty. Throws error 9238 when the
		/// outer structure is malformed, but tolerates malformed inner parts, which are left empty.
		/// </summary>
		protected internal override void SetValue(byte[] Value)
		{
			byte[] b = null;
			 var j=this;
			j.Clear();
			base.SetValue(Value);
			TElASN1ConstrainedTag Seq = TElASN1ConstrainedTag.CreateInstance();
			try
			{
				if(!(Seq.LoadFromBuffer(Value)))
				{
					throw new EElCMSError(9238, "Invalid signer location");
				}
				if (Seq.Count!=1 || !Seq.GetField(0).CheckType(48, true))
				{
					throw new EElCMSError(9238, "Invalid signer location");
				}
				TElASN1ConstrainedTag Fields = TElASN1CustomTag.AsConstrainedTag(Seq.GetField(0));
				// A location has at most three parts, so more elements are rejected outright.
				if (Fields.Count > 3)
				{
					throw new EElCMSError(9238, "Invalid signer location");
				}
				// k is the index of the next unread element. Each optional part advances k only
				// when it is recognized, so when a part is missing, the next kind is tried on the
				// same element.
				int k = 0;
				if (k >= Fields.Count)
				{
					FRecalculateValue = false;
					return;
				}
				if (Fields.GetField(k).CheckType(160, true))
				{
					 TElASN1ConstrainedTag CT = TElASN1CustomTag.AsConstrainedTag(Fields.GetField(k));
					// Tagged form: the single primitive inner element is re-serialized to bytes
					// and decoded. In any other case the part stays empty, but k still moves past
					// the element.
					if (CT.Count == 1 && !(CT.GetField(0).IsConstrained))
					{
						int len = 0;
						CT.GetField(0).SaveToBuffer(ref b, ref len);
						SBUtils.__Global.SetLength(ref b, len);
						CT.GetField(0).SaveToBuffer(ref b, ref len);
						SBUtils.__Global.SetLength(ref b, len);
						FCountryName.Decode(b);
						SBUtils.__Global.ReleaseArray(ref b);
					}
					k = k + 1;
				}
				else
				{
					// Bare form: a primitive PrintableString (19), UniversalString (28), BMPString
					// (30) or UTF8String (12) is taken as the country. Any other element is left
					// for the locality check.
					if (!(Fields.GetField(k).IsConstrained) &&
					    (Fields.GetField(k).TagId == 19 ||
					     Fields.GetField(k).TagId == 28 ||
					     Fields.GetField(k).TagId == 30 ||
					     Fields.GetField(k).TagId == 12))
					{
						FCountryName.Decode(TElASN1CustomTag.AsSimpleTag(Fields.GetField(k)));
						k = k + 1;
					}
				}
				// Running out of elements ends parsing early. The flag is cleared here because the
				// return skips the final assignment.
				if (k >= Fields.Count)
				{
					FRecalculateValue = false;
					return;
				}
				if (Fields.GetField(k).CheckType(161, true))
				{
					 TElASN1ConstrainedTag CT = TElASN1CustomTag.AsConstrainedTag(Fields.GetField(k));
					if (CT.Count == 1 && !(CT.GetField(0).IsConstrained))
					{
						int len = 0;
						CT.GetField(0).SaveToBuffer(ref b, ref len);
						SBUtils.__Global.SetLength(ref b, len);
						CT.GetField(0).SaveToBuffer(ref b, ref len);
						SBUtils.__Global.SetLength(ref b, len);
						FLocalityName.Decode(b);
						SBUtils.__Global.ReleaseArray(ref b);
					}
					k = k + 1;
				}
				else
				{
					if (!(Fields.GetField(k).IsConstrained) &&
					    (Fields.GetField(k).TagId == 19 ||
					     Fields.GetField(k).TagId == 28 ||
					     Fields.GetField(k).TagId == 30 ||
					     Fields.GetField(k).TagId == 12))
					{
						FLocalityName.Decode(TElASN1CustomTag.AsSimpleTag(Fields.GetField(k)));
						k = k + 1;
					}
				}
				if (k >= Fields.Count)
				{
					FRecalculateValue = false;
					return;
				}
				// Address lines come either as [2] wrapping a SEQUENCE or as a bare SEQUENCE.
				// Constructed entries are skipped, and, unlike encoding, decoding has no six-line
				// cap.
				if (Fields.GetField(k).CheckType(162, true))
				{
					TElASN1ConstrainedTag CT = TElASN1CustomTag.AsConstrainedTag(Fields.GetField(k));
					if (CT.Count == 1 && CT.GetField(0).CheckType(48, true))
					{
						CT = TElASN1CustomTag.AsConstrainedTag(CT.GetField(0));
						for (int i = 0; (i) <= (CT.Count-1); i++)
						{
							if (!(CT.GetField(i).IsConstrained))
							{
								int len = 0;
								CT.GetField(i).SaveToBuffer(ref b, ref len);
								SBUtils.__Global.SetLength(ref b, len);
								CT.GetField(i).SaveToBuffer(ref b, ref len);
								SBUtils.__Global.SetLength(ref b, len);
								// Lines are appended through AddPostalAddressLine, so their
								// indexes follow input order.
								int LineIndex = j.AddPostalAddressLine();
								j[LineIndex].Decode(b);
								SBUtils.__Global.ReleaseArray(ref b);
							}
						}
					}
				}
				else
				{
					if (Fields.GetField(k).CheckType(48, true))
					{
						TElASN1ConstrainedTag CT = TElASN1CustomTag.AsConstrainedTag(Fields.GetField(k));
						for (int i = 0; (i) <= (CT.Count-1); i++)
						{
							if (!(CT.GetField(i).IsConstrained))
							{
								int len = 0;
								CT.GetField(i).SaveToBuffer(ref b, ref len);
								SBUtils.__Global.SetLength(ref b, len);
								CT.GetField(i).SaveToBuffer(ref b, ref len);
								SBUtils.__Global.SetLength(ref b, len);
								int LineIndex = j.AddPostalAddressLine();
								j[LineIndex].Decode(b);
								SBUtils.__Global.ReleaseArray(ref b);
							}
						}
					}
				}
			}
			finally
			{
				 object m=Seq;
				SBUtils.__Global.FreeAndNil(ref m);
				Seq = (TElASN1ConstrainedTag)m;
			}
			FRecalculateValue = false;
		}

		protected internal int GetPostalAddressLineCount()
		{
			return FPostalAddress.Count;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public TElASN1DirectoryString GetPostalAddressLine(int Index)
		{
			return FPostalAddress[Index] as TElASN1DirectoryString;
		}

		public TElCMSSignerLocation()
		{
			FCountryName = new TElASN1DirectoryString();
			FLocalityName = new TElASN1DirectoryString();
			FPostalAddress = new ArrayList();
		}

		/// <summary>
		/// Clear runs first to empty the list, and then the three owned objects are freed.
		/// </summary>
		public override void Destroy()
		{
			 var k=this;
			k.Clear();
			 object m=FCountryName;
			SBUtils.__Global.FreeAndNil(ref m);
			FCountryName = (TElASN1DirectoryString)m;
			m = FLocalityName;
			SBUtils.__Global.FreeAndNil(ref m);
			FLocalityName = (TElASN1DirectoryString)m;
			m = FPostalAddress;
			SBUtils.__Global.FreeAndNil(ref m);
			FPostalAddress = (ArrayList)m;
			base.Destroy();
		}

		/// <summary>
		/// Only the string values are reset. The country and locality objects remain the same
		/// instances, so references callers hold stay attached.
		/// </summary>
		public void Clear()
		{
			 var k=this;
			FCountryName.FValue = "";
			FLocalityName.FValue = "";
			k.ClearPostalAddressLines();
			FRecalculateValue = true;
		}

		/// <summary>
		/// Returns the index of the new line. The line starts as an empty directory string and is
		/// filled through the indexer.
		/// </summary>
		public int AddPostalAddressLine()
		{
			int Result;
			Result = FPostalAddress.Add(new TElASN1DirectoryString());
			FRecalculateValue = true;
			return Result;
		}

		/// <summary>
		/// Index must be in range, or ArrayList throws. Later lines shift down by one.
		/// </summary>
		public void RemovePostalAddressLine(int Index)
		{
			FPostalAddress.RemoveAt(Index);
			FRecalculateValue = true;
		}

		public void ClearPostalAddressLines()
		{
			FPostalAddress.Clear();
			FRecalculateValue = true;
		}

		public TElASN1DirectoryString CountryName
		{
			get
			{
				return FCountryName;
			}
		}

		public TElASN1DirectoryString LocalityName
		{
			get
			{
				return FLocalityName;
			}
		}

		/// <summary>
		/// A read-only indexer, exposed to other languages under the name PostalAddressLines.
		/// </summary>
		[IndexerName("PostalAddressLines")]
		public TElASN1DirectoryString this[int Index]
		{
			get
			{
				 var k=this;
				return k.GetPostalAddressLine(Index);
			}
		}

		public int PostalAddressLineCount
		{
			get
			{
				 var k=this;
				return k.GetPostalAddressLineCount();
			}
		}
	}
}
