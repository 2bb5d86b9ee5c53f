// Replacement for the lost SBCryptoProvUtils unit functions: the helpers the providers use to
// pack integers, booleans, handles and pointers into the byte-array property values they
// exchange, to read typed values out of a TElCPParameters list, and to classify the operation
// codes of IsOperationSupported. Integers travel big-endian, booleans as one byte, key handles
// as decimal strings.
using System;
using SBCryptoProv;

namespace SBCryptoProvUtils
{
	[System.Runtime.InteropServices.ComVisible(true)]
	public class __Global
	{
		public static byte[] GetBufferFromInteger(int Value)
		{
			byte[] Result = new byte[4];
			Result[0] = (byte)(Value >> 24);
			Result[1] = (byte)(Value >> 16);
			Result[2] = (byte)(Value >> 8);
			Result[3] = (byte)Value;
			return Result;
		}

		public static byte[] GetBufferFromInt64(long Value)
		{
			byte[] Result = new byte[8];
			for (int i = 7; i >= 0; i--)
			{
				Result[i] = (byte)Value;
				Value >>= 8;
			}
			return Result;
		}

		public static byte[] GetBufferFromBool(bool Value)
		{
			return new byte[] { (byte)(Value ? 1 : 0) };
		}

		/// <summary>
		/// Reads a big-endian integer of up to four bytes; an empty buffer gives Default.
		/// </summary>
		public static int GetIntegerPropFromBuffer(byte[] Value, int Default)
		{
			if ((Value == null) || (Value.Length == 0))
				return Default;
			int Result = 0;
			for (int i = Math.Max(0, Value.Length - 4); i < Value.Length; i++)
				Result = (Result << 8) | Value[i];
			return Result;
		}

		public static long GetInt64PropFromBuffer(byte[] Value, long Default)
		{
			if ((Value == null) || (Value.Length == 0))
				return Default;
			long Result = 0;
			for (int i = Math.Max(0, Value.Length - 8); i < Value.Length; i++)
				Result = (Result << 8) | Value[i];
			return Result;
		}

		public static bool GetBoolFromBuffer(byte[] Value, bool Default)
		{
			if ((Value == null) || (Value.Length == 0))
				return Default;
			return Value[0] != 0;
		}

		public static string GetStringFromInt64(long Value)
		{
			return Value.ToString(System.Globalization.CultureInfo.InvariantCulture);
		}

		public static long GetInt64PropFromString(string Value, long Default)
		{
			long Result;
			if (long.TryParse(Value, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out Result))
				return Result;
			return Default;
		}

		public static byte[] GetBufferFromPointer(IntPtr Value)
		{
			return GetBufferFromInt64(Value.ToInt64());
		}

		public static IntPtr GetPointerFromBuffer(byte[] Value)
		{
			return new IntPtr(GetInt64PropFromBuffer(Value, 0));
		}

		/// <summary>
		/// Returns the value stored under OID in Params, or Default when Params is null or has no
		/// such entry.
		/// </summary>
		public static byte[] GetBufferTypeParameter(TElCPParameters Params, byte[] OID, byte[] Default)
		{
			if (Params != null)
			{
				for (int i = 0; i < Params.Count; i++)
				{
					if (SBUtils.__Global.CompareContent(Params.get_OIDs(i), OID))
						return Params[i];
				}
			}
			return Default;
		}

		public static bool GetBoolParameter(TElCPParameters Params, byte[] OID, bool Default)
		{
			return GetBoolFromBuffer(GetBufferTypeParameter(Params, OID, null), Default);
		}

		/// <summary>
		/// Reads the IV (and, for RC2, the effective key length) from DER-encoded symmetric
		/// algorithm parameters: an OCTET STRING IV, or SEQUENCE { INTEGER, OCTET STRING }.
		/// </summary>
		public static bool ExtractSymmetricCipherParams(byte[] AlgOID, byte[] AlgParams, ref int KeyLen, ref byte[] IV)
		{
			if ((AlgParams == null) || (AlgParams.Length == 0))
				return false;
			Org.BouncyCastle.Asn1.Asn1Object Obj;
			try
			{
				Obj = Org.BouncyCastle.Asn1.Asn1Object.FromByteArray(AlgParams);
			}
			catch (System.IO.IOException)
			{
				return false;
			}
			if (Obj is Org.BouncyCastle.Asn1.Asn1OctetString)
			{
				IV = ((Org.BouncyCastle.Asn1.Asn1OctetString)Obj).GetOctets();
				return true;
			}
			Org.BouncyCastle.Asn1.Asn1Sequence Seq = Obj as Org.BouncyCastle.Asn1.Asn1Sequence;
			if ((Seq != null) && (Seq.Count == 2) && (Seq[0] is Org.BouncyCastle.Asn1.DerInteger) && (Seq[1] is Org.BouncyCastle.Asn1.Asn1OctetString))
			{
				int Version = ((Org.BouncyCastle.Asn1.DerInteger)Seq[0]).IntValueExact;
				// RFC 2268 encodes the common effective key lengths 40, 64 and 128 as 160, 120 and 58
				if (Version == 160)
					KeyLen = 40;
				else if (Version == 120)
					KeyLen = 64;
				else if (Version == 58)
					KeyLen = 128;
				else
					KeyLen = Version;
				IV = ((Org.BouncyCastle.Asn1.Asn1OctetString)Seq[1]).GetOctets();
				return true;
			}
			return false;
		}

		/// <summary>
		/// Operation codes past key creation (11) concern the provider as a whole, not an
		/// algorithm.
		/// </summary>
		public static bool IsAlgorithmIndependentOperation(int Operation)
		{
			return Operation > (int)TSBCryptoProviderOperationType.cpotCreateKey;
		}

		/// <summary>
		/// Encryption, decryption, signing, verification and key derivation work with a key.
		/// </summary>
		public static bool IsKeyDrivenOperation(int Operation)
		{
			return ((Operation >= (int)TSBCryptoProviderOperationType.cpotEncrypt) && (Operation <= (int)TSBCryptoProviderOperationType.cpotVerifyDetached))
				|| (Operation == (int)TSBCryptoProviderOperationType.cpotDeriveKey);
		}

		/// <summary>
		/// Of those, decryption, signing and key derivation need the secret part of the key.
		/// </summary>
		public static bool IsSecretKeyOperation(int Operation)
		{
			return (Operation == (int)TSBCryptoProviderOperationType.cpotDecrypt)
				|| (Operation == (int)TSBCryptoProviderOperationType.cpotSign)
				|| (Operation == (int)TSBCryptoProviderOperationType.cpotSignDetached)
				|| (Operation == (int)TSBCryptoProviderOperationType.cpotDeriveKey);
		}
	}
}
