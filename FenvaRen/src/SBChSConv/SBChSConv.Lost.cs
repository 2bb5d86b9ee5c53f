// Lost parts of SBChSConv, written anew: the unit's globals (string stream pools, charset lookup
// by name, byte swaps, the UTF-7 (RFC 2152), IMAP modified UTF-7 (RFC 3501) and UTF-8 tables) and
// the word readers of TPlConvBuffer.
using System;
using Axantum.TypeHelpers;
using SBChSConvBase;

namespace SBChSConv
{
	[System.Runtime.InteropServices.ComVisible(true)]
	public partial class __Global
	{
		public const string UTF7Base64Chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/";
		public const string IMAPBase64Chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+,";

		// RFC 2152 set D plus space, tab, CR and LF.
		public static readonly Set<byte> UTF7DirectSet = new Set<byte>(Bytes("ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789'(),-./:? \t\r\n"));

		// RFC 3501: printable US-ASCII except '&'.
		public static readonly Set<byte> IMAPDirectSet = new Set<byte>(Printable());

		// Lowest code point of an UTF-8 sequence of 1..6 bytes, and the lead byte marks.
		public static readonly uint[] UTF8Ranges = { 0, 0, 0x80, 0x800, 0x10000, 0x200000, 0x4000000 };
		public static readonly byte[] UT8LeadBytes = { 0, 0, 0xC0, 0xE0, 0xF0, 0xF8, 0xFC };

		static byte[] Bytes(string S)
		{
			return System.Text.Encoding.ASCII.GetBytes(S);
		}

		static byte[] Printable()
		{
			byte[] Result = new byte[0x7E - 0x20];
			int n = 0;
			for (int c = 0x20; c <= 0x7E; c++)
				if (c != '&')
					Result[n++] = (byte)c;
			return Result;
		}

		static TPlAnsiStringStreamPool FAnsiPool;
		static TPlWideStringStreamPool FWidePool;

		internal static TPlAnsiStringStreamPool GetAnsiStringStreamPool()
		{
			lock (typeof(__Global))
				return FAnsiPool ?? (FAnsiPool = new TPlAnsiStringStreamPool());
		}

		internal static TPlWideStringStreamPool GetWideStringStreamPool()
		{
			lock (typeof(__Global))
				return FWidePool ?? (FWidePool = new TPlWideStringStreamPool());
		}

		public static void RegisterCharset(TPlCharset.MetaClass CharsetClass)
		{
			SBChSConvBase.__Global.RegisterCharset(CharsetClass);
		}

		static bool FBuiltInRegistered;

		/// <summary>
		/// Runs the class constructors of the library's charset classes once, so every charset
		/// that registers itself there is in the list, as the units' initialization did.
		/// </summary>
		static void RegisterBuiltInCharsets()
		{
			lock (typeof(TPlCharset))
			{
				if (FBuiltInRegistered)
					return;
				FBuiltInRegistered = true;
				Type[] Types;
				try
				{
					Types = typeof(TPlCharset).Assembly.GetTypes();
				}
				catch (System.Reflection.ReflectionTypeLoadException E)
				{
					Types = E.Types;
				}
				foreach (Type T in Types)
					if (T != null && !T.IsAbstract && typeof(TPlCharset).IsAssignableFrom(T))
						System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(T.TypeHandle);
			}
		}

		/// <summary>A new instance of the registered charset one of whose aliases is Name.</summary>
		public static IPlCharset CreateCharset(string Name)
		{
			RegisterBuiltInCharsets();
			string Wanted = (Name ?? "").Trim();
			foreach (TPlCharset.MetaClass Meta in SBChSConvBase.__Global.CharsetsList.ToArray())
			{
				TPlCharset Probe = Meta.@new(true) as TPlCharset;
				foreach (string Alias in (Probe.GetAliases() ?? "").Split(','))
					if (string.Equals(Alias.Trim(), Wanted, StringComparison.OrdinalIgnoreCase))
						return Meta.@new() as TPlCharset;
			}
			throw new EElCharsetError(SBChSConvBase.__Global.SB_CHS_ERROR_CHARSET_UNDEFINED, "Charset \"" + Name + "\" is not defined");
		}

		/// <summary>The name of the system's default code page (for example "windows-1252").</summary>
		public static string GetSystemDefaultCharsetName()
		{
			return System.Text.Encoding.Default.WebName;
		}

		public static uint SwapLong(uint Value)
		{
			return (Value >> 24) | ((Value >> 8) & 0xFF00) | ((Value << 8) & 0xFF0000) | (Value << 24);
		}

		public static ushort SwapWord(ushort Value)
		{
			return (ushort)((Value >> 8) | (Value << 8));
		}
	}

	public partial class TPlConvBuffer
	{
		/// <summary>The next two bytes as a little-endian word; Exists is false when the stream ends first.</summary>
		public ushort GetWide(System.IO.Stream Stream, ref bool Exists)
		{
			byte Lo = GetByte(Stream, ref Exists);
			if (!Exists)
				return 0;
			byte Hi = GetByte(Stream, ref Exists);
			if (!Exists)
			{
				ReturnByte();
				return 0;
			}
			return (ushort)(Lo | (Hi << 8));
		}

		/// <summary>The next four bytes as a little-endian double word; Exists is false when the stream ends first.</summary>
		public uint GetLong(System.IO.Stream Stream, ref bool Exists)
		{
			uint Result = 0;
			for (int i = 0; i < 4; i++)
			{
				byte B = GetByte(Stream, ref Exists);
				if (!Exists)
				{
					ReturnBytes(i);
					return 0;
				}
				Result |= (uint)B << (8 * i);
			}
			return Result;
		}
	}
}
