/*
 * Provides a string converter built on the .NET UTF-8 and UTF-16 little-endian encodings.
 * Initialize installs one as the global converter, while CreateUnicodeStringConverter returns a
 * separate instance.
 */
using System.Text;

namespace SBUnicode
{
	[System.Runtime.InteropServices.ComVisible(true)]
	public class __Global
	{
		public static void Initialize()
		{
			SBStrUtils.__Global.SetGlobalStringConverter(new TElUnicodeConverter());
		}

		public static SBStrUtils.TElStringConverter CreateUnicodeStringConverter()
		{
			return new TElUnicodeConverter();
		}
	}

	[System.Runtime.InteropServices.ComVisible(true)]
	public class Unit : __Global
	{
	}

	[System.Runtime.InteropServices.ComVisible(true)]
	public class TElUnicodeConverter : SBStrUtils.TElStringConverter
	{
		protected internal override void SetDefCharset(string Value)
		{
			FDefCharset = Value;
		}

		public TElUnicodeConverter()
			: base()
		{
			// The default charset is the code page number of Encoding.Default, written as decimal
			// text.
			FDefCharset = System.Text.Encoding.Default.CodePage.ToString();
		}

		public override void Destroy()
		{
			base.Destroy();
		}

		/// <summary>
		/// Null gives an empty array, and no byte order mark is added.
		/// </summary>
		public override byte[] StrToUtf8(string Source)
		{
			byte[] result;
			if (Source == null)
			{
				result = SBUtils.__Global.EmptyArray();
			}
			else
			{
				result = System.Text.Encoding.UTF8.GetBytes(Source);
			}
			return result;
		}

		/// <summary>
		/// Null or empty input gives EmptyString, and invalid UTF-8 decodes to U+FFFD.
		/// </summary>
		public override string Utf8ToStr(byte[] Source)
		{
			int length = 0;
			if (Source != null)
			{
				length = Source.Length;
			}
			string result;
			if (length > 0)
			{
				result = System.Text.Encoding.UTF8.GetString(Source, 0, Source.Length);
			}
			else
			{
				result = SBStrUtils.__Global.EmptyString;
			}
			return result;
		}

		/// <summary>
		/// Each UTF-16 code unit becomes two little-endian bytes, so "A" gives 65, 0. Null gives an
		/// empty array.
		/// </summary>
		public override byte[] StrToWideStr(string Source)
		{
			byte[] result;
			if (Source == null)
			{
				result = SBUtils.__Global.EmptyArray();
			}
			else
			{
				result = System.Text.Encoding.Unicode.GetBytes(Source);
			}
			return result;
		}

		public override string WideStrToStr(byte[] Source)
		{
			int length = 0;
			if (Source != null)
			{
				length = Source.Length;
			}
			string result;
			if (length > 0)
			{
				result = System.Text.Encoding.Unicode.GetString(Source, 0, Source.Length);
			}
			else
			{
				result = SBStrUtils.__Global.EmptyString;
			}
			return result;
		}
	}

}
