/*
 * Converts X.509 GeneralName values between ASN.1 tag trees and an object form: TElGeneralName
 * holds one name in per-kind fields, with FNameType saying which kind is in use, and
 * TElGeneralNames keeps an owned list of them. Loading runs from the list's LoadFromTag into each
 * entry's LoadFromTag, which reads the context tag, fills the matching field and, for other names,
 * tries to recognise a permanent identifier. Saving runs the other way, and SaveKnownOtherNames
 * first turns a permanent identifier back into an other name. The list's Contains, Equals and
 * HasCommon compare entries pairwise through the per-name Equals.
 */
using System;
using System.Collections;
using SBUtils;
using System.ComponentModel;
using System.Globalization;
using SBConstants;
using SBASN1Tree;
using SBRDN;
namespace SBX509Ext
{
	[System.Runtime.InteropServices.ComVisible(true)]
	public class TElGeneralName : TSBDisposableBase
	{

		/// <summary>
		/// Each F field below backs one name kind, and FNameType says which one SaveToTag and
		/// Equals read; fields of the other kinds may still hold values.
		/// </summary>
		protected internal string FRFC822Name;
		protected internal string FDNSName;
		protected internal TElRelativeDistinguishedName FDirectoryName;
		protected internal TElEDIPartyName FEdiPartyName;
		protected internal string FUniformResourceIdentifier;
		protected internal string FIpAddress;
		/// <summary>
		/// Raw IP octets as read from the tag; SaveToTag uses them ahead of FIpAddress when they
		/// are non-empty.
		/// </summary>
		protected internal byte[] FIpAddressBytes;
		protected internal byte[] FRegisteredID;
		protected internal TElOtherName FOtherName;
		protected internal TElPermanentIdentifier FPermanentIdentifier;
		protected internal TSBGeneralName FNameType;
		/// <summary>
		/// Runs after an other name is loaded. If its OID is the permanent-identifier OID, the
		/// value is parsed into FPermanentIdentifier and the type switches to
		/// gnPermanentIdentifier; any other OID leaves the name as gnOtherName.
		/// </summary>
		protected internal void TryKnownOtherNames()
		{
			if (SBUtils.__Global.CompareContent(FOtherName.FOID, SBConstants.__Global.SB_CERT_OID_PERMANENT_IDENTIFIER))
			{
				ParsePermanentIdentifier(FOtherName.FValue, 0, (FOtherName.FValue != null) ? FOtherName.FValue.Length : 0);
				FNameType = TSBGeneralName.gnPermanentIdentifier;
			}
		}

		/// <summary>
		/// Runs before saving. A permanent identifier is encoded into FOtherName's OID and value,
		/// and the type becomes gnOtherName, so SaveToTag's other-name branch writes it; the object
		/// keeps that type afterwards.
		/// </summary>
		protected internal void SaveKnownOtherNames()
		{
			if ((FNameType == TSBGeneralName.gnPermanentIdentifier))
			{
				byte[] OID = null;
				byte[] Content = null;
				SavePermanentIdentifier(ref OID, ref Content);
				FOtherName.OID = OID;
				FOtherName.Value = Content;
				NameType = TSBGeneralName.gnOtherName;
			}
		}

		/// <summary>
		/// Expects the buffer to hold exactly one SEQUENCE, read as an optional UTF8String (0x0C)
		/// followed by an optional OBJECT IDENTIFIER (0x06). Without the string, the OID check runs
		/// at index 0. A part that is absent leaves its field unchanged, and input that fails the
		/// outer checks is ignored without error.
		/// </summary>
		protected internal void ParsePermanentIdentifier(byte[] Buffer, int StartIndex, int Count)
		{
			TElASN1ConstrainedTag Tag = default(TElASN1ConstrainedTag);
			Tag = TElASN1ConstrainedTag.CreateInstance();
			try
			{
				if (Tag.LoadFromBuffer(Buffer, StartIndex, Count) && (Tag.Count == 1) && Tag.GetField(0).CheckType(0x30, true))
				{
					TElASN1ConstrainedTag SubTag = default(TElASN1ConstrainedTag);
					SubTag = (TElASN1ConstrainedTag)Tag.GetField(0);
					int i = 0;
					if ((i < SubTag.Count) && SubTag.GetField(i).CheckType(0x0C, false))
					{
						FPermanentIdentifier.FPermanentIdentifier = ((TElASN1SimpleTag)SubTag.GetField(i)).Content;
						i++;
					}

					if ((i < SubTag.Count) && SubTag.GetField(i).CheckType(0x06, false))
					{
						FPermanentIdentifier.FAssigner = ((TElASN1SimpleTag)SubTag.GetField(i)).Content;
					}

				}

			}
			finally
			{
				// FreeAndNil takes an object reference, so the tag goes through TempObj and the
				// nulled result is cast back.
				object TempObj = Tag;
				SBUtils.__Global.FreeAndNil(ref TempObj);
				Tag = (TElASN1ConstrainedTag)TempObj;
			}

		}

		/// <summary>
		/// Builds a SEQUENCE with the identifier string (0x0C), then the assigner OID (0x06), each
		/// written only when non-empty. If both are empty the content is an empty SEQUENCE.
		/// </summary>
		protected internal void SavePermanentIdentifier(ref byte[] OID, ref byte[] Content)
		{
			TElASN1ConstrainedTag Tag = default(TElASN1ConstrainedTag);
			Tag = TElASN1ConstrainedTag.CreateInstance();
			try
			{
				TElASN1SimpleTag SubTag = default(TElASN1SimpleTag);
				Tag.TagId = 0x30;
				if (((FPermanentIdentifier.FPermanentIdentifier != null) ? FPermanentIdentifier.FPermanentIdentifier.Length : 0) > 0)
				{
					SubTag = (TElASN1SimpleTag)Tag.GetField(Tag.AddField(false));
					SubTag.TagId = 0x0C;
					SubTag.Content = FPermanentIdentifier.FPermanentIdentifier;
				}

				if (((FPermanentIdentifier.FAssigner != null) ? FPermanentIdentifier.FAssigner.Length : 0) > 0)
				{
					SubTag = (TElASN1SimpleTag)Tag.GetField(Tag.AddField(false));
					SubTag.TagId = 0x06;
					SubTag.Content = FPermanentIdentifier.FAssigner;
				}

				OID = (byte[])SBConstants.__Global.SB_CERT_OID_PERMANENT_IDENTIFIER;
				int index = 0;

				// Two-pass save: the first call reports the needed size in index, SetLength sizes
				// Content, and the second call writes into it.
				Tag.SaveToBuffer(ref Content, ref index);
				SBUtils.__Global.SetLength(ref Content, index);

				Tag.SaveToBuffer(ref Content, ref index);
				SBUtils.__Global.SetLength(ref Content, index);

			}
			finally
			{
				object TempObj = Tag;
				SBUtils.__Global.FreeAndNil(ref TempObj);
				Tag = (TElASN1ConstrainedTag)TempObj;
			}

		}

		/// <summary>
		/// Names match only if their emptiness and NameType agree, and then only the field for that
		/// type is compared. Strings are compared case-sensitively. IP addresses are compared by
		/// their string form, not by FIpAddressBytes. An unknown type falls through the switch and
		/// yields false.
		/// </summary>
		protected internal bool Equals(TElGeneralName Other)
		{
			bool result = false;
			if ((GetIsEmpty() == Other.GetIsEmpty()) && (NameType == Other.NameType))
			{
				switch (NameType)
				{
					case TSBGeneralName.gnRFC822Name:
						result = RFC822Name == Other.RFC822Name; break;
					case TSBGeneralName.gnDNSName:
						result = DNSName == Other.DNSName; break;
					case TSBGeneralName.gnDirectoryName:
						result = SBRDN.__Global.CompareRDN(DirectoryName, Other.DirectoryName); break;
					case TSBGeneralName.gnEdiPartyName:
						result = (EdiPartyName.NameAssigner == Other.EdiPartyName.NameAssigner) && (EdiPartyName.PartyName == Other.EdiPartyName.PartyName); break;
					case TSBGeneralName.gnUniformResourceIdentifier:
						result = UniformResourceIdentifier == Other.UniformResourceIdentifier; break;
					case TSBGeneralName.gnIPAddress:
						result = IpAddress == Other.IpAddress; break;
					case TSBGeneralName.gnRegisteredID:
						result = SBUtils.__Global.CompareContent(RegisteredID, Other.RegisteredID); break;
					case TSBGeneralName.gnOtherName:
						result = SBUtils.__Global.CompareContent(OtherName.OID, Other.OtherName.OID) && SBUtils.__Global.CompareContent(OtherName.Value, Other.OtherName.Value); break;
					case TSBGeneralName.gnPermanentIdentifier:
						result = SBUtils.__Global.CompareContent(FPermanentIdentifier.FAssigner, Other.FPermanentIdentifier.FAssigner) && SBUtils.__Global.CompareContent(FPermanentIdentifier.FPermanentIdentifier, Other.FPermanentIdentifier.FPermanentIdentifier); break;
				}
			}

			return result;
		}

		/// <summary>
		/// True when all string and byte fields listed here are empty or null and the directory
		/// name has no entries. The other-name and permanent-identifier contents are not part of
		/// the check.
		/// </summary>
		protected internal bool GetIsEmpty()
		{
			return (((FRFC822Name != null) ? FRFC822Name.Length : 0) <= 0) && (((FDNSName != null) ? FDNSName.Length : 0) <= 0) && (FDirectoryName.Count <= 0) && (((FEdiPartyName.FNameAssigner != null) ? FEdiPartyName.FNameAssigner.Length : 0) <= 0) && (((FEdiPartyName.FPartyName != null) ? FEdiPartyName.FPartyName.Length : 0) <= 0) && (((FUniformResourceIdentifier != null) ? FUniformResourceIdentifier.Length : 0) <= 0) && (((FIpAddress != null) ? FIpAddress.Length : 0) <= 0) && (((FIpAddressBytes != null) ? FIpAddressBytes.Length : 0) <= 0) && (((FRegisteredID != null) ? FRegisteredID.Length : 0) <= 0);
		}

		protected internal void SetRegisteredID(byte[] V)
		{
			FRegisteredID = SBUtils.__Global.CloneArray(V);
		}

		/// <summary>
		/// FIpAddressBytes starts as a zero-length array, not null, and the four owned sub-objects
		/// are created here and freed in Destroy.
		/// </summary>
		public TElGeneralName()
			:
			base()
		{
			FDirectoryName = new TElRelativeDistinguishedName();
			FEdiPartyName = new TElEDIPartyName();
			FOtherName = new TElOtherName();
			FPermanentIdentifier = new TElPermanentIdentifier();
			SBUtils.__Global.SetLength(ref FIpAddressBytes, 0);
		}

		public override void Destroy()
		{
			object TempObj = FDirectoryName;
			SBUtils.__Global.FreeAndNil(ref TempObj);
			FDirectoryName = (TElRelativeDistinguishedName)TempObj;
			TempObj = FEdiPartyName;
			SBUtils.__Global.FreeAndNil(ref TempObj);
			FEdiPartyName = (TElEDIPartyName)TempObj;
			TempObj = FOtherName;
			SBUtils.__Global.FreeAndNil(ref TempObj);
			FOtherName = (TElOtherName)TempObj;
			TempObj = FPermanentIdentifier;
			SBUtils.__Global.FreeAndNil(ref TempObj);
			FPermanentIdentifier = (TElPermanentIdentifier)TempObj;
			base.Destroy();
		}

		/// <summary>
		/// A null Source fails the type test and throws. Strings are copied by reference, which is
		/// harmless because strings are immutable; byte arrays are cloned, so the two names share
		/// no arrays afterwards.
		/// </summary>
		public void Assign(TElGeneralName Source)
		{
			if (!(Source is TElGeneralName))
				throw new EElCertificateError("Invalid type cast");
			FRFC822Name = Source.FRFC822Name;
			FDNSName = Source.FDNSName;
			FDirectoryName.Assign(Source.FDirectoryName);
			FEdiPartyName.FNameAssigner = Source.FEdiPartyName.FNameAssigner;
			FEdiPartyName.FPartyName = Source.FEdiPartyName.FPartyName;
			FUniformResourceIdentifier = Source.FUniformResourceIdentifier;
			FIpAddress = Source.FIpAddress;
			FIpAddressBytes = SBUtils.__Global.CloneArray(Source.FIpAddressBytes);
			FRegisteredID = SBUtils.__Global.CloneArray(Source.FRegisteredID);
			FOtherName.FOID = SBUtils.__Global.CloneArray(Source.FOtherName.FOID);
			FOtherName.FValue = SBUtils.__Global.CloneArray(Source.FOtherName.FValue);
			FPermanentIdentifier.FPermanentIdentifier = SBUtils.__Global.CloneArray(Source.FPermanentIdentifier.FPermanentIdentifier);
			FPermanentIdentifier.FAssigner = SBUtils.__Global.CloneArray(Source.FPermanentIdentifier.FAssigner);
			FNameType = Source.FNameType;
		}

		public void AssignTo(TElGeneralName Dest)
		{
			if (!(Dest is TElGeneralName))
				throw new EElCertificateError("Invalid type cast");
			Dest.Assign(this);
		}

		/// <summary>
		/// Resets the type to gnUnknown, then dispatches on the GeneralName context tag. Returns
		/// false for an unrecognised tag or a malformed other name.
		/// </summary>
		public bool LoadFromTag(TElASN1CustomTag Tag)
		{
			bool result;
			byte[] Buf = null;
			bool OldWH;
			int I;
			result = true;
			FNameType = TSBGeneralName.gnUnknown;
			if (Tag.CheckType(0xA0, true))
			{
				// An other name must be [0] holding exactly an OID and an explicit [0] value.
				if ((((TElASN1ConstrainedTag)Tag).Count == 2) && ((TElASN1ConstrainedTag)Tag).GetField(0).CheckType(0x06, false) && 
					((TElASN1ConstrainedTag)Tag).GetField(1).CheckType(0xA0, true))
				{
					FOtherName.OID = ((TElASN1SimpleTag)((TElASN1ConstrainedTag)Tag).GetField(0)).Content;
					OldWH = ((TElASN1ConstrainedTag)Tag).GetField(1).WriteHeader;
					((TElASN1ConstrainedTag)Tag).GetField(1).WriteHeader = false;
					I = 0;
					((TElASN1ConstrainedTag)Tag).GetField(1).SaveToBuffer(ref Buf, ref I);
					SBUtils.__Global.SetLength(ref Buf, I);
					((TElASN1ConstrainedTag)Tag).GetField(1).SaveToBuffer(ref Buf, ref I);
					SBUtils.__Global.SetLength(ref Buf, I);
					((TElASN1ConstrainedTag)Tag).GetField(1).WriteHeader = OldWH;
					FOtherName.Value = Buf;
					FNameType = TSBGeneralName.gnOtherName;
					// Only the local Buf reference is released here; FOtherName.Value was set from
					// it on the line above.
					SBUtils.__Global.ReleaseArray(ref Buf);
					TryKnownOtherNames();
				}

				else
					result = false;
			}

			else
				if (Tag.CheckType(0x81, false))
			{
				// StringOfBytes turns the raw content bytes into the string; the same conversion
				// is used for the DNS, EDI and URI strings below.
				FRFC822Name = SBUtils.__Global.StringOfBytes(((TElASN1SimpleTag)Tag).Content);
				FNameType = TSBGeneralName.gnRFC822Name;
			}

			else
				if (Tag.CheckType(0x82, false))
			{
				FDNSName = SBUtils.__Global.StringOfBytes(((TElASN1SimpleTag)Tag).Content);
				FNameType = TSBGeneralName.gnDNSName;
			}

			else
				if (Tag.CheckType(0xA3, true))
			{
				// accepted without being parsed
			}

			else
				if (Tag.CheckType(0xA4, true))
			{
				// The directory name is loaded only when [4] wraps exactly one SEQUENCE. Otherwise
				// the type is still set to gnDirectoryName and the RDN keeps its earlier contents.
				if ((((TElASN1ConstrainedTag)Tag).Count == 1) && ((TElASN1ConstrainedTag)Tag).GetField(0).CheckType(0x30, true))
					FDirectoryName.LoadFromTag((TElASN1ConstrainedTag)((TElASN1ConstrainedTag)Tag).GetField(0), true);
				FNameType = TSBGeneralName.gnDirectoryName;
			}

			else
				if (Tag.CheckType(0xA5, true))
			{
				// EDI party name: an optional [0] name assigner, then an optional [1] party name.
				// A missing assigner is stored as an empty string, and a missing party name leaves
				// PartyName unchanged.
				I = 0;
				if ((I < ((TElASN1ConstrainedTag)Tag).Count) && ((TElASN1ConstrainedTag)Tag).GetField(I).CheckType(0x80, false))
				{
					FEdiPartyName.NameAssigner = SBUtils.__Global.StringOfBytes(((TElASN1SimpleTag)((TElASN1ConstrainedTag)Tag).GetField(I)).Content);
					I++;
				}

				else
					FEdiPartyName.NameAssigner = "";
				if ((I < ((TElASN1ConstrainedTag)Tag).Count) && ((TElASN1ConstrainedTag)Tag).GetField(I).CheckType(0x81, false))
					FEdiPartyName.PartyName = SBUtils.__Global.StringOfBytes(((TElASN1SimpleTag)((TElASN1ConstrainedTag)Tag).GetField(I)).Content);
				FNameType = TSBGeneralName.gnEdiPartyName;
			}

			else
				if (Tag.CheckType(0x86, false))
			{
				FUniformResourceIdentifier = SBUtils.__Global.StringOfBytes(((TElASN1SimpleTag)Tag).Content);
				FNameType = TSBGeneralName.gnUniformResourceIdentifier;
			}

			else
				if (Tag.CheckType(0x87, false))
			{
				// Both forms are kept: the string for display and Equals, and the octets so they
				// can be written back unchanged.
				FIpAddress = __Global.OctetsToIPAddress(((TElASN1SimpleTag)Tag).Content);
				FIpAddressBytes = SBUtils.__Global.CloneArray(((TElASN1SimpleTag)Tag).Content);
				FNameType = TSBGeneralName.gnIPAddress;
			}

			else
				if (Tag.CheckType(0x88, false))
			{
				FRegisteredID = ((TElASN1SimpleTag)Tag).Content;
				FNameType = TSBGeneralName.gnRegisteredID;
			}

			else
				result = false;
			return result;
		}

		/// <summary>
		/// Writes this name into Tag as its context tag, with the content encoded per kind. Returns
		/// false for gnUnknown, which TElGeneralNames.SaveToTag uses to drop the field.
		/// </summary>
		public bool SaveToTag(TElASN1SimpleTag Tag)
		{
			bool result;
			byte[] Buf = null;
			TElASN1ConstrainedTag CTag = default(TElASN1ConstrainedTag);
			int I = 0;
			result = true;
			// Must come first so a gnPermanentIdentifier name reaches the switch as gnOtherName.
			SaveKnownOtherNames();
			switch (FNameType)
			{
				case TSBGeneralName.gnRFC822Name:
					Tag.Content = SBStrUtils.__Global.StrToUTF8(FRFC822Name);
					Tag.TagId = 0x81; break;
				case TSBGeneralName.gnDNSName:
					Tag.Content = SBStrUtils.__Global.StrToUTF8(FDNSName);
					Tag.TagId = 0x82; break;
				case TSBGeneralName.gnDirectoryName:
					CTag = TElASN1ConstrainedTag.CreateInstance();
					try
					{
						FDirectoryName.SaveToTag(CTag);
						I = 0;
						// The SEQUENCE header is kept, so [4] carries the full encoded Name, which
						// is how the load path reads it back.
						CTag.WriteHeader = true;
						CTag.SaveToBuffer(ref Buf, ref I);
						SBUtils.__Global.SetLength(ref Buf, I);
						CTag.SaveToBuffer(ref Buf, ref I);
						SBUtils.__Global.SetLength(ref Buf, I);
						Tag.TagId = 0xA4;
						Tag.Content = SBUtils.__Global.CloneArray(Buf);
					}
					finally
					{
						object TempObj = CTag;
						SBUtils.__Global.FreeAndNil(ref TempObj);
						CTag = (TElASN1ConstrainedTag)TempObj;
					}

					break;
				case TSBGeneralName.gnEdiPartyName:
					CTag = TElASN1ConstrainedTag.CreateInstance();
					try
					{
						TElASN1SimpleTag SubTag = default(TElASN1SimpleTag);
						// The assigner [0] is written only when non-empty, but the party name [1]
						// is always written, even if empty. WriteHeader false below makes the two
						// fields the direct content of [5].
						if (((FEdiPartyName.NameAssigner != null) ? FEdiPartyName.NameAssigner.Length : 0) > 0)
						{
							SubTag = (TElASN1SimpleTag)CTag.GetField(CTag.AddField(false));
							SubTag.TagId = 0x80;
							SubTag.Content = SBStrUtils.__Global.StrToUTF8(FEdiPartyName.NameAssigner);
						}

						SubTag = (TElASN1SimpleTag)CTag.GetField(CTag.AddField(false));
						SubTag.TagId = 0x81;
						SubTag.Content = SBStrUtils.__Global.StrToUTF8(FEdiPartyName.PartyName);
						CTag.WriteHeader = false;
						I = 0;
						CTag.SaveToBuffer(ref Buf, ref I);
						SBUtils.__Global.SetLength(ref Buf, I);
						CTag.SaveToBuffer(ref Buf, ref I);
						SBUtils.__Global.SetLength(ref Buf, I);
						Tag.TagId = 0xA5;
						Tag.Content = SBUtils.__Global.CloneArray(Buf);
					}
					finally
					{
						object TempObj = CTag;
						SBUtils.__Global.FreeAndNil(ref TempObj);
						CTag = (TElASN1ConstrainedTag)TempObj;
					}

					break;
				case TSBGeneralName.gnUniformResourceIdentifier:
					Tag.Content = SBStrUtils.__Global.StrToUTF8(FUniformResourceIdentifier);
					Tag.TagId = 0x86; break;
				case TSBGeneralName.gnIPAddress:
					// Example: IP bytes {192,168,0,1} are written as they are. If the bytes are
					// empty, FIpAddress is converted to octets instead.
					if (((FIpAddressBytes != null) ? FIpAddressBytes.Length : 0) > 0)
						Tag.Content = SBUtils.__Global.CloneArray(FIpAddressBytes);
					else
						Tag.Content = __Global.IPAddressToOctets(FIpAddress);
					Tag.TagId = 0x87; break;
				case TSBGeneralName.gnRegisteredID:
					Tag.Content = FRegisteredID;
					Tag.TagId = 0x88; break;
				// Mirrors the load path: FValue was saved without its [0] header, so it is wrapped
				// again here in a [0] field after the OID.
				case TSBGeneralName.gnOtherName:
					CTag = TElASN1ConstrainedTag.CreateInstance();
					try
					{
						TElASN1SimpleTag SubTag = default(TElASN1SimpleTag);
						SubTag = (TElASN1SimpleTag)CTag.GetField(CTag.AddField(false));
						SubTag.TagId = 0x06;
						SubTag.Content = FOtherName.FOID;
						SubTag = (TElASN1SimpleTag)CTag.GetField(CTag.AddField(false));
						SubTag.TagId = 0xA0;
						SubTag.Content = FOtherName.FValue;
						CTag.WriteHeader = false;
						I = 0;
						CTag.SaveToBuffer(ref Buf, ref I);
						SBUtils.__Global.SetLength(ref Buf, I);
						CTag.SaveToBuffer(ref Buf, ref I);
						SBUtils.__Global.SetLength(ref Buf, I);
						Tag.TagId = 0xA0;
						Tag.Content = SBUtils.__Global.CloneArray(Buf);
					}
					finally
					{
						object TempObj = CTag;
						SBUtils.__Global.FreeAndNil(ref TempObj);
						CTag = (TElASN1ConstrainedTag)TempObj;
					}

					break;
				default:
					result = false; break;
			}

			// Buf is only a work buffer; each Tag.Content was given a clone, so releasing Buf does
			// not affect what was written.
			SBUtils.__Global.ReleaseArray(ref Buf);
			return result;
		}

		public string RFC822Name
		{
			get
			{
				return FRFC822Name;
			}

			set
			{
				FRFC822Name = value;
			}
		}

		public string DNSName
		{
			get
			{
				return FDNSName;
			}

			set
			{
				FDNSName = value;
			}
		}

		public TElRelativeDistinguishedName DirectoryName
		{
			get
			{
				return FDirectoryName;
			}
		}

		public TElEDIPartyName EdiPartyName
		{
			get
			{
				return FEdiPartyName;
			}
		}

		public string UniformResourceIdentifier
		{
			get
			{
				return FUniformResourceIdentifier;
			}

			set
			{
				FUniformResourceIdentifier = value;
			}
		}

		public string IpAddress
		{
			get
			{
				return FIpAddress;
			}

			set
			{
				FIpAddress = value;
			}
		}

		public byte[] IpAddressBytes
		{
			get
			{
				return FIpAddressBytes;
			}

			set
			{
				FIpAddressBytes = value;
			}
		}

		public byte[] RegisteredID
		{
			get
			{
				return FRegisteredID;
			}

			set
			{
				SetRegisteredID(value);
			}
		}

		public TElOtherName OtherName
		{
			get
			{
				return FOtherName;
			}
		}

		public TElPermanentIdentifier PermanentIdentifier
		{
			get
			{
				return FPermanentIdentifier;
			}
		}

		public TSBGeneralName NameType
		{
			get
			{
				return FNameType;
			}

			set
			{
				FNameType = value;
			}
		}

		public bool IsEmpty
		{
			get
			{
				return GetIsEmpty();
			}
		}

	}

	[System.Runtime.InteropServices.ComVisible(true)]
	public class TElGeneralNames : TSBDisposableBase
	{
		/// <summary>
		/// Holds TElGeneralName instances owned by this list: Remove and Clear free them before
		/// removing them.
		/// </summary>
		private ArrayList FNames;

		protected int GetCount()
		{
			return FNames.Count;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public TElGeneralName GetNames(int Index)
		{
			return FNames[Index] as TElGeneralName;
		}

		/// <summary>
		/// True when every name in Other has an equal name here. An empty Other gives true, and the
		/// check stops at the first name it cannot find.
		/// </summary>
		public bool Contains(TElGeneralNames Other)
		{
			bool result = true;
			int i;
			int ii;
			
			for (ii = Other.Count, i = 0; i < ii; i++)
			{
				TElGeneralName Item = default(TElGeneralName);
				Item = Other[i];
				bool found = false;
				
				for (int j = 0, jj = this.Count; j < jj; j++)
				{
					if (Item.Equals(this[j]))
					{
						found = true;
						break;
					}
				}

				if (!found)
				{
					result = false;
					return result;
				}

			}

			return result;
		}

		public TElGeneralNames()
			:
			base()
		{
			FNames = new ArrayList();
		}

		public override void Destroy()
		{
			Clear();
			object TempObj = FNames;
			SBUtils.__Global.FreeAndNil(ref TempObj);
			FNames = (ArrayList)TempObj;
			base.Destroy();
		}

		public void Assign(TElGeneralNames Source)
		{
			if (!(Source is TElGeneralNames))
				throw new EElCertificateError("Invalid type cast");
			// Clear empties the list, so each Add returns index i and this[i] is the new entry
			// being filled.
			Clear();
			for (int i = 0, ii = Source.Count; i < ii; i++)
			{
				Add();
				this[i].Assign(Source[i]);
			}

		}

		public void AssignTo(TElGeneralNames Dest)
		{
			if (!(Dest is TElGeneralNames))
				throw new EElCertificateError("Invalid type cast");
			Dest.Assign(this);
		}

		/// <summary>
		/// Counts plus containment both ways. Duplicates are not matched one-to-one: {A,A,B} and
		/// {A,B,B} both have three entries and contain each other's names, so they count as equal.
		/// </summary>
		public bool Equals(TElGeneralNames Other)
		{
			return ((Count == Other.Count) && Contains(Other)) && Other.Contains(this);
		}

		/// <summary>
		/// True on the first pair of equal names across the two lists; false if either list is
		/// empty.
		/// </summary>
		public bool HasCommon(TElGeneralNames Other)
		{
			bool result = false;
			int i;
			int ii;
			
			for (ii = Count, i = 0; i < ii; i++)
			{
				TElGeneralName Item = default(TElGeneralName);
				Item = this[i];
				for (int j = 0, jj = Other.Count; j < jj; j++)
				{
					if (Item.Equals(Other[j]))
					{
						result = true;
						return result;
					}
				}

			}

			return result;
		}

		public int Add()
		{
			return FNames.Add(new TElGeneralName());
		}

		public void Remove(int Index)
		{
			if ((Index < 0) || (Index >= FNames.Count))
				throw new EElCertificateError("List index out of bounds");
			(FNames[Index] as TElGeneralName).Free();
			FNames.RemoveAt(Index);
		}

		public void Clear()
		{
			for (int i = 0, ii = FNames.Count; i < ii; i++)
				(FNames[i] as TElGeneralName).Free();
			FNames.Clear();
		}

		public bool ContainsEmailAddress(string Addr)
		{
			int Index = -1;
			bool result = false;
			do
			{
				Index = FindNameByType(TSBGeneralName.gnRFC822Name, Index + 1);
				if ((Index >= 0) && (string.Compare(this[Index].RFC822Name.ToLower(System.Globalization.CultureInfo.InvariantCulture), Addr.ToLower(System.Globalization.CultureInfo.InvariantCulture)) == 0))
				{
					result = true;
					break;
				}

			} while (Index >= 0);
			return result;
		}

		/// <summary>
		/// Returns the first index at or after StartIndex whose NameType matches, or -1. A
		/// StartIndex at or past Count also gives -1.
		/// </summary>
		public int FindNameByType(TSBGeneralName NameType, int StartIndex = 0)
		{
			int result = StartIndex;
			while ((result < Count) && (this[result].NameType != NameType))
				result++;
			return result < Count ? result : -1;
		}

		/// <summary>
		/// Replaces the list with one entry per field of Tag. A field that fails to parse is
		/// removed and makes the result false, but later fields are still read. With AllowRDN, a
		/// bare SEQUENCE field is accepted as a directory name.
		/// </summary>
		public bool LoadFromTag(TElASN1ConstrainedTag Tag, bool AllowRDN = false)
		{
			bool result;
			int I;
			int J;
			Clear();
			result = true;
			for (I = 0, J = Tag.Count - 1; I <= J; I++)
			{
				int NewEntry = Add();
				if (!this[NewEntry].LoadFromTag(Tag.GetField(I)))
				{
					if (AllowRDN && Tag.GetField(I).CheckType(16|0x20, true))
					{
						this[NewEntry].DirectoryName.LoadFromTag((TElASN1ConstrainedTag)Tag.GetField(I), false);
						this[NewEntry].NameType = TSBGeneralName.gnDirectoryName;
					}
					else
					{
						// NewEntry is the last index, so removing it leaves the earlier entries
						// where they are.
						Remove(NewEntry);
						result = false;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Appends one field per name to Tag without clearing fields already there, then marks Tag
		/// as a constructed SEQUENCE. Names that fail to save, such as gnUnknown ones, have their
		/// field removed. The result is always true.
		/// </summary>
		public bool SaveToTag(TElASN1ConstrainedTag Tag)
		{
			int I;
			int J;
			for (I = 0, J = Count - 1; I <= J; I++)
			{
				int Index = Tag.AddField(false);
				TElASN1SimpleTag CTag = (TElASN1SimpleTag)Tag.GetField(Index);
				if (!this[I].SaveToTag(CTag))
					Tag.RemoveField(Index);
			}

			Tag.TagId = 16|0x20;
			return true;
		}

		/// <summary>
		/// The "as" cast in GetNames returns the stored TElGeneralName; an out-of-range index
		/// throws from the ArrayList.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("Names")]
		public TElGeneralName this[int Index]
		{
			get
			{
				return GetNames(Index);
			}
		}

		public int Count
		{
			get
			{
				return GetCount();
			}
		}

	}
}
