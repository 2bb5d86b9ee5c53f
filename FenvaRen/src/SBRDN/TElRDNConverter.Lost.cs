// Lost method of TElRDNConverter, written anew as the reverse of SaveToDNString: attributes
// "Prefix=Value" between separators, known prefixes or dotted OIDs, values with "\" escapes
// ("\XX" hex or a quoted character) or "#" followed by the hex of an encoded tag.
using System;
using System.Text;

namespace SBRDN
{
	public partial class TElRDNConverter
	{
		public void LoadFromDNString(TElRelativeDistinguishedName RDN, string S, bool LiberalMode)
		{
			// In liberal mode a comma or semicolon also ends a value, so "CN=a;O=b" yields two
			// attributes whatever FSeparator is.
			string Separators = LiberalMode ? FSeparator + ",;" : FSeparator;
			// A separator written before the first attribute is dropped here; otherwise it would
			// become part of the first prefix.
			if (FInsertSeparatorPrefix && S.StartsWith(FSeparator))
				S = S.Substring(FSeparator.Length);
			int Pos = 0;
			while (Pos < S.Length)
			{
				int Eq = S.IndexOf('=', Pos);
				if (Eq < 0)
				{
					// Text with no '=' left is allowed only when it is blank and LiberalMode is
					// set; any other leftover text throws.
					if (LiberalMode && S.Substring(Pos).Trim().Length == 0)
						return;
					throw new SBUtils.ESecureBlackboxError("Invalid DN string");
				}
				string Prefix = S.Substring(Pos, Eq - Pos).Trim();
				StringBuilder Value = new StringBuilder();
				bool Escaped = false;
				int i = Eq + 1;
				for (; i < S.Length; i++)
				{
					char C = S[i];
					// A backslash that is the last character is not an escape; it is checked as a
					// separator and then appended as is.
					if (C == '\\' && i + 1 < S.Length)
					{
						// "\41" adds the character with code 0x41, while "\," keeps the comma
						// literally, so a separator can appear inside a value.
						if (i + 2 < S.Length && Uri.IsHexDigit(S[i + 1]) && Uri.IsHexDigit(S[i + 2]))
						{
							Value.Append((char)Convert.ToInt32(S.Substring(i + 1, 2), 16));
							i += 2;
						}
						else
							Value.Append(S[++i]);
						// One escape marks the whole value: it is then neither trimmed nor read in
						// the "#" hex form.
						Escaped = true;
						continue;
					}
					if (Separators.IndexOf(C) >= 0)
						break;
					Value.Append(C);
				}
				// Pos steps past the separator that ended the value; when the scan reached the end
				// of S, Pos becomes S.Length + 1 and the outer loop ends.
				Pos = i + 1;

				byte[] OID;
				int Index = -1;
				// Known prefixes match without regard to case; any other prefix must parse as a
				// dotted OID, with an optional "OID." in front.
				for (int k = 0; k < FPrefixes.Count; k++)
					if (string.Equals(FPrefixes[k], Prefix, StringComparison.OrdinalIgnoreCase))
					{
						Index = k;
						break;
					}
				if (Index >= 0)
					OID = FOIDs[Index];
				else
				{
					string Dotted = Prefix.StartsWith("OID.", StringComparison.OrdinalIgnoreCase) ? Prefix.Substring(4) : Prefix;
					OID = SBStrUtils.__Global.StrToOID(Dotted);
					if (OID == null || OID.Length == 0)
						throw new SBUtils.ESecureBlackboxError("Unknown attribute " + Prefix);
				}

				string Text = LiberalMode && !Escaped ? Value.ToString().Trim() : Value.ToString();
				// The "#" form is read only for prefixes given as OIDs; the hex must decode to
				// exactly one primitive tag, whose content and tag id are stored unchanged.
				if (Index < 0 && !Escaped && Text.StartsWith("#"))
				{
					SBASN1Tree.TElASN1ConstrainedTag Tag = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
					try
					{
						string Hex = Text.Substring(1);
						byte[] Encoded = new byte[Hex.Length / 2];
						for (int k = 0; k < Encoded.Length; k++)
							Encoded[k] = Convert.ToByte(Hex.Substring(2 * k, 2), 16);
						if (!Tag.LoadFromBuffer(Encoded, false) || Tag.Count != 1 || Tag.GetField(0).IsConstrained)
							throw new SBUtils.ESecureBlackboxError("Invalid DN string");
						RDN.Add(OID, SBASN1Tree.TElASN1CustomTag.AsSimpleTag(Tag.GetField(0)).Content, Tag.GetField(0).TagId);
					}
					finally
					{
						Tag.Free();
					}
					continue;
				}

				// A value counts as printable only if every character is an ASCII letter or digit
				// or one of the listed marks: "Acme Ltd." passes, "a@b" fails.
				bool Printable = true;
				foreach (char C in Text)
					if (!(char.IsLetterOrDigit(C) && C < 128) && " '()+,-./:=?".IndexOf(C) < 0)
						Printable = false;
				// Email and domain component values are always stored as IA5String; other values
				// become PrintableString when printable and UTF8String otherwise.
				if (SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_CERT_OID_EMAIL) || SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_CERT_OID_DOMAIN_COMPONENT))
					RDN.Add(OID, Encoding.ASCII.GetBytes(Text), (byte)SBASN1Tree.__Global.SB_ASN1_IA5STRING);
				else if (Printable)
					RDN.Add(OID, Encoding.ASCII.GetBytes(Text), (byte)SBASN1Tree.__Global.SB_ASN1_PRINTABLESTRING);
				else
					RDN.Add(OID, Encoding.UTF8.GetBytes(Text), (byte)SBASN1Tree.__Global.SB_ASN1_UTF8STRING);
			}
		}
	}
}
