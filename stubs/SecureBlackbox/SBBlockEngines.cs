// Helper for the replacements of the crypto library's block-cipher units: the units' expanded-key
// records carry the raw key and the direction, and the block work is handed on to BouncyCastle
// engines, kept per key record. Block words are the block's bytes read little-endian, as the
// callers (TElBuiltInSymmetricCrypto) pack them.
using System;
using System.Runtime.CompilerServices;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Parameters;

namespace SBBlockEngines
{
	internal static class __Global
	{
		sealed class TEntry
		{
			public byte[] Key;
			public bool Decrypt;
			public IBlockCipher Engine;
		}

		static readonly ConditionalWeakTable<object, TEntry> FCache = new ConditionalWeakTable<object, TEntry>();

		/// <summary>The engine for Owner's key, made anew when the key or direction changed.</summary>
		internal static IBlockCipher GetEngine(object Owner, byte[] Key, bool Decrypt, Func<IBlockCipher> Create)
		{
			lock (FCache)
			{
				TEntry Entry;
				if (FCache.TryGetValue(Owner, out Entry) && Entry.Decrypt == Decrypt && SameBytes(Entry.Key, Key))
					return Entry.Engine;
				if (Entry != null)
					FCache.Remove(Owner);
				Entry = new TEntry();
				Entry.Key = (byte[])Key.Clone();
				Entry.Decrypt = Decrypt;
				Entry.Engine = Create();
				Entry.Engine.Init(!Decrypt, new KeyParameter(Key));
				FCache.Add(Owner, Entry);
				return Entry.Engine;
			}
		}

		static bool SameBytes(byte[] A, byte[] B)
		{
			if (A.Length != B.Length)
				return false;
			for (int i = 0; i < A.Length; i++)
				if (A[i] != B[i])
					return false;
			return true;
		}

		/// <summary>Packs a raw key as [direction, length, key bytes in little-endian words].</summary>
		internal static uint[] PackKey(byte[] Key, bool Decrypt)
		{
			uint[] Result = new uint[2 + (Key.Length + 3) / 4];
			Result[0] = Decrypt ? 1u : 0u;
			Result[1] = (uint)Key.Length;
			for (int i = 0; i < Key.Length; i++)
				Result[2 + i / 4] |= (uint)Key[i] << (8 * (i % 4));
			return Result;
		}

		internal static byte[] UnpackKey(uint[] Packed, out bool Decrypt)
		{
			Decrypt = Packed[0] != 0;
			byte[] Key = new byte[Packed[1]];
			for (int i = 0; i < Key.Length; i++)
				Key[i] = (byte)(Packed[2 + i / 4] >> (8 * (i % 4)));
			return Key;
		}

		internal static void PutWord(uint W, byte[] Buf, int Index)
		{
			Buf[Index] = (byte)W;
			Buf[Index + 1] = (byte)(W >> 8);
			Buf[Index + 2] = (byte)(W >> 16);
			Buf[Index + 3] = (byte)(W >> 24);
		}

		internal static uint GetWord(byte[] Buf, int Index)
		{
			return (uint)Buf[Index] | ((uint)Buf[Index + 1] << 8) | ((uint)Buf[Index + 2] << 16) | ((uint)Buf[Index + 3] << 24);
		}

		internal static void Process8(IBlockCipher Engine, ref uint B0, ref uint B1)
		{
			byte[] Buf = new byte[8];
			PutWord(B0, Buf, 0);
			PutWord(B1, Buf, 4);
			Engine.ProcessBlock(Buf, 0, Buf, 0);
			B0 = GetWord(Buf, 0);
			B1 = GetWord(Buf, 4);
		}

		internal static void Process16(IBlockCipher Engine, ref uint B0, ref uint B1, ref uint B2, ref uint B3)
		{
			byte[] Buf = new byte[16];
			PutWord(B0, Buf, 0);
			PutWord(B1, Buf, 4);
			PutWord(B2, Buf, 8);
			PutWord(B3, Buf, 12);
			Engine.ProcessBlock(Buf, 0, Buf, 0);
			B0 = GetWord(Buf, 0);
			B1 = GetWord(Buf, 4);
			B2 = GetWord(Buf, 8);
			B3 = GetWord(Buf, 12);
		}

		/// <summary>Runs a packed key (see PackKey) over a 16-byte block.</summary>
		internal static void Packed16(uint[] Key, ref uint B0, ref uint B1, ref uint B2, ref uint B3, Func<IBlockCipher> Create)
		{
			bool Decrypt;
			byte[] Raw = UnpackKey(Key, out Decrypt);
			Process16(GetEngine(Key, Raw, Decrypt, Create), ref B0, ref B1, ref B2, ref B3);
		}

		internal static void Packed8(uint[] Key, bool Invert, ref uint B0, ref uint B1, Func<IBlockCipher> Create)
		{
			bool Decrypt;
			byte[] Raw = UnpackKey(Key, out Decrypt);
			Process8(GetEngine(Key, Raw, Decrypt ^ Invert, Create), ref B0, ref B1);
		}
	}
}
