/*
 * Turns the attribute list of a TElRelativeDistinguishedName into a text distinguished name. The
 * constructor fills two parallel lists, prefixes and OIDs, through AddPair, so one index names the
 * same entry in both. SaveToDNString looks up each attribute's OID there to pick its prefix, and
 * writes either escaped text or '#' followed by the encoded bytes. Separator and
 * InsertSeparatorPrefix control how the pairs are joined, and Destroy frees both lists.
 */
using System;

namespace SBRDN
{
using SBUtils;
using SBConstants;
using SBASN1Tree;
using SBASN1;
using SBStrUtils;
using SBPKCS7Utils;
using SBStringList;


[System.Runtime.InteropServices.ComVisible(true)]
public partial class TElRDNConverter : TSBDisposableBase
{
	/// <summary>
	/// FPrefixes and FOIDs are parallel: AddPair appends to both, so the prefix at index n belongs
	/// to the OID at index n.
	/// </summary>
	protected internal TElStringList FPrefixes;
	protected internal TElByteArrayList FOIDs;
	protected internal string FSeparator;
	protected internal bool FInsertSeparatorPrefix;
	
	protected internal void AddPair(string Prefix, byte[] OID)
	{
		FPrefixes.Add(Prefix);
		FOIDs.Add(OID);
	}

	
	/// <summary>
	/// Email has three prefixes and serial number has two. The first-added pair for an OID sits
	/// earliest in FOIDs, so output uses C, E, SN and so on, and the later aliases only add extra
	/// names for the same OIDs.
	/// </summary>
	protected internal void SetupKnownOIDs()
	{
		AddPair("C", SBConstants.__Global.SB_CERT_OID_COUNTRY);
		AddPair("ST", SBConstants.__Global.SB_CERT_OID_STATE_OR_PROVINCE);
		AddPair("L", SBConstants.__Global.SB_CERT_OID_LOCALITY);
		AddPair("O", SBConstants.__Global.SB_CERT_OID_ORGANIZATION);
		AddPair("OU", SBConstants.__Global.SB_CERT_OID_ORGANIZATION_UNIT);
		AddPair("CN", SBConstants.__Global.SB_CERT_OID_COMMON_NAME);
		AddPair("N", SBConstants.__Global.SB_CERT_OID_NAME);
		AddPair("G", SBConstants.__Global.SB_CERT_OID_GIVEN_NAME);
		AddPair("S", SBConstants.__Global.SB_CERT_OID_SURNAME);
		AddPair("I", SBConstants.__Global.SB_CERT_OID_INITIALS);
		AddPair("T", SBConstants.__Global.SB_CERT_OID_TITLE);
		AddPair("E", SBConstants.__Global.SB_CERT_OID_EMAIL);
		AddPair("Email", SBConstants.__Global.SB_CERT_OID_EMAIL);
		AddPair("emailAddress", SBConstants.__Global.SB_CERT_OID_EMAIL);
		AddPair("SN", SBConstants.__Global.SB_CERT_OID_SERIAL_NUMBER);
		AddPair("serialNumber", SBConstants.__Global.SB_CERT_OID_SERIAL_NUMBER);
		AddPair("DC", SBConstants.__Global.SB_CERT_OID_DOMAIN_COMPONENT);
	}
    public TElRDNConverter() : base()
    {
	    FPrefixes = new TElStringList();
	    FOIDs = new TElByteArrayList();
	    // These defaults give output such as "/C=US/CN=x".
	    FSeparator = "/";
	    FInsertSeparatorPrefix = true;
	    SetupKnownOIDs();
    }

    public override void Destroy()
    {
	    {
		    object _ = FPrefixes; SBUtils.__Global.FreeAndNil(ref _); FPrefixes = (TElStringList)_;
	    }
	    {
		    object _ = FOIDs; SBUtils.__Global.FreeAndNil(ref _); FOIDs = (TElByteArrayList)_;
	    }
	    base.Destroy();
    }

    /// <summary>
    /// Joins prefix=value pairs in RDN order with FSeparator and adds no trailing separator. Group
    /// numbers are not consulted, so the members of a multi-valued RDN are joined with the same
    /// separator. Example with defaults and entries C=US, CN=x: "/" then "C=US/" then "CN=x",
    /// giving "/C=US/CN=x". An empty RDN gives just the leading separator, or "" when that prefix
    /// is off.
    /// </summary>
    public string SaveToDNString(TElRelativeDistinguishedName RDN)
    {
	    string  Temp = null;
	    byte[]  B = null;
	    string  result;
	    int  ThisIndex, i, j, k, l;
	    string  Prefix, Value;
	    ushort  FTemp;
	    TElASN1SimpleTag  Tag;
	    if (FInsertSeparatorPrefix)
	    {
		    result = FSeparator;
	    }
	    else
		    result = "";
	    int stop02 = RDN.Count - 1;
	    for (int k__1 = 0; k__1 <= stop02; k__1++)
	    {
		    // Known OIDs take their listed prefix; any other OID falls back to the dotted text
		    // from OIDToStr.
		    ThisIndex = FOIDs.IndexOf(RDN.get_OIDs(k__1));
		    if (ThisIndex >= 0)
		    {
			    Prefix = FPrefixes[ThisIndex];
		    }
		    else
		    {
			    Prefix = SBStrUtils.__Global.OIDToStr(RDN.get_OIDs(k__1));
		    }
		    var V = RDN[k__1];
		    if (ThisIndex >= 0)
		    {
			    // Known attributes are decoded to text using the stored string tag and then
			    // escaped.
			    Temp = SBASN1Tree.__Global.ASN1ReadString((byte[])V, RDN.get_Tags(k__1));
			    // i counts leading characters with code 32 or less and stops at the first other
			    // character; an all-blank value makes i equal its length.
			    i = 0;
			    {
			    string _ = Temp; 
			    int stop01 = (_ == null ? 0 : _.Length) - 1; 
			    k = 0; 
			    if (k <= stop01)
			    {
				    stop01++;
				    do
				    {
					    char ch = Temp[k];
					    if (ch > (uint)(32))
						    break;
					    i++;
					    k++;
				    } while (!(k == stop01));
			    }
			    }
			    // l counts the same kind of characters, starting from the end.
			    l = 0;
			    {
			    string _ = Temp; 
			    j = 0; 
			    int stop03 = (_ == null ? 0 : _.Length) - 1; 
			    k = stop03; 
			    if (k >= j)
			    {
				    j--;
				    do
				    {
					    char ch = Temp[k];
					    if (ch > (uint)(32))
						    break;
					    l++;
					    k--;
				    } while (!(k == j));
			    }
			    }

			    Value = "";
			    {
			    string _ = Temp; 
			    int stop05 = (_ == null ? 0 : _.Length) - 1; 
			    k = 0; 
			    if (k <= stop05)
			    {
				    stop05++;
				    do
				    {
					    // Characters in the leading or trailing run, and control characters below
					    // 32, become a backslash plus two hex digits of the code: " a " gives
					    // "\20a\20". A leading '#' and the characters , = + < > \ ; " get a plain
					    // backslash.
					    if (k - 0 < i || Temp.Length - 1 - k < l || ( Temp[k] < (uint)(32) ))
					    {
						    FTemp = Temp[k];
						    Value += "\\" + FTemp.ToString("X2");
					    }
					    else if ((k == 0) && (Temp[k] == '#'))
					    {
						    Value += "\\" + new string(Temp[k], 1);
					    }
					    else if (Convert.ToBoolean((Convert.ToBoolean(Convert.ToBoolean((Convert.ToBoolean(Convert.ToBoolean(Convert.ToBoolean(Temp[k] == ',') || Temp[k] == '=') || Temp[k] == '+') || Temp[k] == '<') || Temp[k] == '>') || Temp[k] == '\\') || Temp[k] == ';') || Temp[k] == '"'))
					    {
						    Value += "\\" + new string(Temp[k], 1);
					    }
					    else
					    {
						    Value += new string(Temp[k], 1);
					    }
					    k++;
				    } while (!(k == stop05));
			    }
			    }
		    }
		    else
		    {
			    // Unknown OIDs keep their raw value: a tag is rebuilt from the stored tag byte and
			    // content, encoded, and written as "#" plus BinaryToString of the bytes.
			    Tag = new TElASN1SimpleTag();
			    try
			    {
				    Tag.TagId = RDN.get_Tags(k__1);
				    Tag.Content = (byte[])V;
				    int  Ofs = 0;
				    SBUtils.__Global.SetLength(ref B, 0);
				    // The first save into the empty buffer reports the needed length through Ofs.
				    // The buffer is sized to that length, written again and trimmed to what was
				    // written.
				    Tag.SaveToBuffer(ref B, 0, ref Ofs);
				    SBUtils.__Global.SetLength(ref B, Ofs);
				    Tag.SaveToBuffer(ref B, 0, ref Ofs);
				    SBUtils.__Global.SetLength(ref B, Ofs);
				    Value = "#" + SBUtils.__Global.BinaryToString(B);
			    }
			    finally
			    {
				    object _ = Tag; SBUtils.__Global.FreeAndNil(ref _); Tag = (TElASN1SimpleTag)_;
			    }
		    }
		    var Result = Prefix + "=" + Value;
		    SBUtils.__Global.ReleaseString(ref Temp);
		    SBUtils.__Global.ReleaseString(ref Value);
		    // The separator goes only between entries, never after the last one.
		    if (k__1 != (RDN.Count - 1))
			    Result += FSeparator;
		    result += Result;
	    }
	    return result;
    }

	/// <summary>
	/// Text placed between pairs and, when InsertSeparatorPrefix is set, before the first pair.
	/// </summary>
	public string Separator
	{
		get
		{
			return FSeparator;
		}
		set
		{
			FSeparator = value;
		}
	}

	public bool InsertSeparatorPrefix
	{
		get
		{
			return FInsertSeparatorPrefix;
		}
		set
		{
			FInsertSeparatorPrefix = value;
		}
	}
}
}
