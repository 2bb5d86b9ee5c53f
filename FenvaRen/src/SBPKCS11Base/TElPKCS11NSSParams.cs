/*
 * Stores the settings used to open a PKCS#11 module in NSS mode. It turns them into the
 * NUL-terminated UTF-8 parameter string the module receives, and saves or loads them as a DER
 * SEQUENCE. Save writes seven items in a fixed order: five OCTET STRINGs (config dir, cert prefix,
 * key prefix, secmod, flags), a BOOLEAN for UseNSSMode and an OCTET STRING for the raw string.
 * Load expects exactly that layout, so the two must change together.
 */
using System;
using System.Runtime.InteropServices;


namespace SBPKCS11Base
{
	[ComVisible(true)]
	public class TElPKCS11NSSParams : SBUtils.TSBDisposableBase
	{
		protected internal string FConfigDir;
		protected internal string FCertPrefix;
		protected internal string FKeyPrefix;
		protected internal string FSecMod;
		protected internal string FFlags;
		protected internal bool FUseNSSMode;
		protected internal string FRawParamsStr;

		/// <summary>
		/// A non-empty RawParamsStr is used verbatim (plus a trailing NUL) and overrides every individual field.
		/// </summary>
		protected internal byte[] GetParamsString()
		{
			byte[] Result = null;
			if ((FRawParamsStr != null ? FRawParamsStr.Length : 0) > 0)
			{
				Result = SBStrUtils.__Global.StrToUTF8(FRawParamsStr + '\0');
			}
			else
			{
				// Example: ConfigDir "db", empty prefixes, SecMod "secmod.db" and Flags "readOnly"
				// give configDir='db' certPrefix='' keyPrefix='' secmod='secmod.db' flags=readOnly
				// followed by a NUL; flags is the only value not wrapped in quotes.
				Result = SBStrUtils.__Global.StrToUTF8("configDir='" + FConfigDir
				+ "' certPrefix='" + FCertPrefix + "' keyPrefix='" + FKeyPrefix
				+ "' secmod='" + FSecMod + "' flags=" + FFlags + "" + '\0');
			}
			return Result;
		}

		public TElPKCS11NSSParams() : base()
		{
			FConfigDir = "";
			FCertPrefix = "";
			FKeyPrefix = "";
			// secmod starts as secmod.db while the other text fields start empty, so an
			// unconfigured instance still produces a non-empty secmod value.
			FSecMod = "secmod.db";
			FFlags = "";
			FUseNSSMode = false;
			FRawParamsStr = "";
		}

		public override void Destroy()
		{
			FConfigDir = "";
			FCertPrefix = "";
			FKeyPrefix = "";
			FSecMod = "";
			FFlags = "";
			FRawParamsStr = "";
			base.Destroy();
		}

		public bool Load(byte[] Data)
		{
			bool Result = false;
			SBASN1Tree.TElASN1ConstrainedTag Seq = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
			try
			{
				// Data must parse to exactly one top-level element, and it must be a constructed
				// SEQUENCE (0x30); otherwise the method returns false before any field changes.
				if ((Seq.LoadFromBuffer(Data)) && ((Seq.Count == 1) && (Seq.GetField(0).CheckType((byte)0x30, true))))
				{
					SBASN1Tree.TElASN1ConstrainedTag Items = SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(Seq.GetField(0));
					// Fewer than seven items is rejected, and items past the seventh are ignored.
					if (Items.Count < 7)
						return Result;
					int i = 0;
					{
						// The bounds are adjusted before the loop: stop starts at 4 and becomes 5,
						// then i runs 0, 1, 2, 3, 4 and the loop ends when i reaches 5. So exactly
						// the first five items are checked for the OCTET STRING tag (0x04).
						int stop = 4;
						if (i <= stop)
							stop = stop + 1;
						else
							stop = stop - 1;
						do 
						{
							if (!Items.GetField(i).CheckType((byte)0x04, false))
								return Result;
							if (i <= stop)
								i = i + 1;
							else
								i = i - 1;
						}
						while(!(i == stop));
					}
					// All five type checks have passed before any field is assigned, so a mismatch
					// in items 0 to 4 leaves the object untouched.
					FConfigDir = SBStrUtils.__Global.UTF8ToStr(SBASN1Tree.TElASN1CustomTag.AsSimpleTag(Items.GetField(0)).Content);
					FCertPrefix = SBStrUtils.__Global.UTF8ToStr(SBASN1Tree.TElASN1CustomTag.AsSimpleTag(Items.GetField(1)).Content);
					FKeyPrefix = SBStrUtils.__Global.UTF8ToStr(SBASN1Tree.TElASN1CustomTag.AsSimpleTag(Items.GetField(2)).Content);
					FSecMod = SBStrUtils.__Global.UTF8ToStr(SBASN1Tree.TElASN1CustomTag.AsSimpleTag(Items.GetField(3)).Content);
					FFlags = SBStrUtils.__Global.UTF8ToStr(SBASN1Tree.TElASN1CustomTag.AsSimpleTag(Items.GetField(4)).Content);
					
					// A type failure here or at item 6 returns false after the five text fields
					// have already been overwritten.
					if (!Items.GetField(5).CheckType((byte)0x01, false))
						return Result;
					FUseNSSMode = SBASN1Tree.__Global.ASN1ReadBoolean(SBASN1Tree.TElASN1CustomTag.AsSimpleTag(Items.GetField(5)));
					if (!Items.GetField(6).CheckType((byte)0x04, false))
						return Result;
					FRawParamsStr = SBStrUtils.__Global.UTF8ToStr(SBASN1Tree.TElASN1CustomTag.AsSimpleTag(Items.GetField(6)).Content);
					Result = true;
				}
			}
			finally
			{
				object o = Seq;
				SBUtils.__Global.FreeAndNil(ref o);
				Seq = (SBASN1Tree.TElASN1ConstrainedTag)o;
			}
			return Result;
		}

		public byte[] Save()
		{
			byte[] Result = null;
			SBASN1Tree.TElASN1ConstrainedTag Seq = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
			try
			{
				Seq.TagId = (byte)0x30;

				SBASN1Tree.TElASN1SimpleTag SimpleTag;

				SimpleTag = SBASN1Tree.TElASN1CustomTag.AsSimpleTag(Seq.GetField(Seq.AddField(false)));
				SimpleTag.TagId = (byte)0x04;
				SimpleTag.Content = SBStrUtils.__Global.StrToUTF8(FConfigDir);
				SimpleTag = SBASN1Tree.TElASN1CustomTag.AsSimpleTag(Seq.GetField(Seq.AddField(false)));
				SimpleTag.TagId = (byte)0x04;
				SimpleTag.Content = SBStrUtils.__Global.StrToUTF8(FCertPrefix);
				SimpleTag = SBASN1Tree.TElASN1CustomTag.AsSimpleTag(Seq.GetField(Seq.AddField(false)));
				SimpleTag.TagId = (byte)0x04;
				SimpleTag.Content = SBStrUtils.__Global.StrToUTF8(FKeyPrefix);
				SimpleTag = SBASN1Tree.TElASN1CustomTag.AsSimpleTag(Seq.GetField(Seq.AddField(false)));
				SimpleTag.TagId = (byte)0x04;
				SimpleTag.Content = SBStrUtils.__Global.StrToUTF8(FSecMod);
				SimpleTag = SBASN1Tree.TElASN1CustomTag.AsSimpleTag(Seq.GetField(Seq.AddField(false)));
				SimpleTag.TagId = (byte)0x04;
				SimpleTag.Content = SBStrUtils.__Global.StrToUTF8(FFlags);
				SimpleTag = SBASN1Tree.TElASN1CustomTag.AsSimpleTag(Seq.GetField(Seq.AddField(false)));
				SimpleTag.TagId = (byte)0x01;
				SBASN1Tree.__Global.ASN1WriteBoolean(SimpleTag, FUseNSSMode);

				SimpleTag = SBASN1Tree.TElASN1CustomTag.AsSimpleTag(Seq.GetField(Seq.AddField(false)));
				SimpleTag.TagId = (byte)0x04;
				SimpleTag.Content = SBStrUtils.__Global.StrToUTF8(FRawParamsStr);

				// The first SaveToBuffer call runs with Result still null and L at 0, and the code
				// relies on it to leave the required size in L. Result is then sized, the second
				// call writes the encoding, and L trims Result to the written length.
				int L = 0;
				Seq.SaveToBuffer(ref Result, 0, ref L);
				SBUtils.__Global.SetLength(ref Result, L);
				Seq.SaveToBuffer(ref Result, 0, ref L);
				SBUtils.__Global.SetLength(ref Result, L);
			}
			finally
			{
				object o = Seq;
				SBUtils.__Global.FreeAndNil(ref o);
				Seq = (SBASN1Tree.TElASN1ConstrainedTag)o;
			}
			return Result;
		}

		public string ConfigDir
		{
			get
			{
				return FConfigDir;
			}
			set
			{
				FConfigDir = value;
			}
		}

		public string CertPrefix
		{
			get
			{
				return FCertPrefix;
			}
			set
			{
				FCertPrefix = value;
			}
		}

		public string KeyPrefix
		{
			get
			{
				return FKeyPrefix;
			}
			set
			{
				FKeyPrefix = value;
			}
		}

		public string SecMod
		{
			get
			{
				return FSecMod;
			}
			set
			{
				FSecMod = value;
			}
		}

		public string Flags
		{
			get
			{
				return FFlags;
			}
			set
			{
				FFlags = value;
			}
		}

		public bool UseNSSMode
		{
			get
			{
				return FUseNSSMode;
			}
			set
			{
				FUseNSSMode = value;
			}
		}

		public string RawParamsStr
		{
			get
			{
				return FRawParamsStr;
			}
			set
			{
				FRawParamsStr = value;
			}
		}
	} // TElPKCS11NSSParams
} // namespace SBPKCS11Base
