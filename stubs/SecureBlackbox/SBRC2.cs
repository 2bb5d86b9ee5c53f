// Replacement for the lost functions of the crypto library's SBRC2 unit; the block work is handed
// on to BouncyCastle's RC2 engine (effective key bits = key length in bits). An expanded key holds
// the key length followed by the raw key bytes.
using System.Runtime.InteropServices;
using Org.BouncyCastle.Crypto.Engines;
using E = SBBlockEngines.__Global;

namespace SBRC2
{
	[ComVisible(true)]
	public class __Global
	{
		public static void ExpandKey(byte[] Key, out ushort[] ExpandedKey)
		{
			int Len = (Key != null) ? Key.Length : 0;
			ExpandedKey = new ushort[Len + 1];
			ExpandedKey[0] = (ushort)Len;
			for (int i = 0; i < Len; i++)
				ExpandedKey[i + 1] = Key[i];
		}

		static void Run(ushort[] Key, bool Decrypt, ref uint B0, ref uint B1)
		{
			byte[] Raw = new byte[Key[0]];
			for (int i = 0; i < Raw.Length; i++)
				Raw[i] = (byte)Key[i + 1];
			E.Process8(E.GetEngine(Key, Raw, Decrypt, () => new RC2Engine()), ref B0, ref B1);
		}

		public static void Encrypt(ref uint B0, ref uint B1, ushort[] Key) { Run(Key, false, ref B0, ref B1); }

		public static void Decrypt(ref uint B0, ref uint B1, ushort[] Key) { Run(Key, true, ref B0, ref B1); }

		/// <summary>
		/// Reads RC2-CBC parameters (RFC 2268): SEQUENCE { version INTEGER OPTIONAL, iv OCTET STRING }.
		/// </summary>
		public static bool ParseASN1Params(byte[] Params, ref byte[] IV, ref int KeyBits)
		{
			SBASN1Tree.TElASN1ConstrainedTag Tag = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
			try
			{
				if (!Tag.LoadFromBuffer(Params, false) || Tag.Count != 1 || !Tag.GetField(0).CheckType(0x30, true))
					return false;
				SBASN1Tree.TElASN1ConstrainedTag Seq = SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(Tag.GetField(0));
				int Index = 0;
				KeyBits = 32;
				if (Seq.Count == 2)
				{
					if (!Seq.GetField(0).CheckType(2, false))
						return false;
					int Version = SBASN1Tree.__Global.ASN1ReadInteger(Seq.GetField(0));
					KeyBits = Version == 160 ? 40 : Version == 120 ? 64 : Version == 58 ? 128 : Version;
					Index = 1;
				}
				if (Seq.Count != Index + 1 || !Seq.GetField(Index).CheckType(4, false))
					return false;
				IV = SBASN1Tree.TElASN1CustomTag.AsSimpleTag(Seq.GetField(Index)).Content;
				return true;
			}
			finally
			{
				Tag.Free();
			}
		}
	}
}
