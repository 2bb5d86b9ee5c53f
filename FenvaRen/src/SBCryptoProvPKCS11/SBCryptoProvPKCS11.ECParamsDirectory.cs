/*
 * Keeps an in-memory directory of elliptic curves, each with a name, an encoded curve OID and a
 * bit count, so PKCS#11 code can look up a curve by its OID. The constructor creates the list and
 * fills it from the predefined table, and AddKnownCurve appends further entries. GetKeyBits and
 * IsKnownCurve scan the list in insertion order, compare each stored OID byte by byte with the
 * argument, and stop at the first match. Destroy releases the list before the base class cleanup
 * runs.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using SBUtils;
using SBMath;
using SBConstants;
using SBX509;
using SBPKCS11Base;
using SBPKCS11Defs;
using SBPKCS11;
using SBHashFunction;
using SBASN1;
using SBASN1Tree;
using SBTypes;
using SBPublicKeyCrypto;
namespace SBCryptoProvPKCS11
{
	/// <summary>
	/// Entries are never removed or replaced, so adding a curve whose OID bytes equal an existing
	/// entry's creates a duplicate that lookups never reach, because the earlier entry matches
	/// first.
	/// </summary>
	[ComVisible(true)]
	public class TElPKCS11ECParamsDirectory : TSBDisposableBase
	{
		/// <summary>
		/// Holds TElPKCS11KnownECCurveInfo objects in insertion order: the predefined table first,
		/// then any curves added later through AddKnownCurve.
		/// </summary>
		protected ArrayList FKnownCurves;
		/// <summary>
		/// Runs once, from the constructor. Each call stores the number passed as KeyBits, so the
		/// secp521r1 entry gets 521, and GetKeyBits returns 521 for its OID. Because lookups take
		/// the first match, the order of these calls decides which entry answers when two entries
		/// share the same OID bytes.
		/// </summary>
		protected void AddPredefinedCurves()
		{
			AddKnownCurve("secp112r1", SBUtils.__Global.CreateByteArrayConst(""), 112);
			AddKnownCurve("secp112r2", SBUtils.__Global.CreateByteArrayConst(""), 112);
			AddKnownCurve("secp128r1", SBUtils.__Global.CreateByteArrayConst(""), 128);
			AddKnownCurve("secp128r2", SBUtils.__Global.CreateByteArrayConst(""), 128);
			AddKnownCurve("secp160k1", SBUtils.__Global.CreateByteArrayConst("+\x81\x04\0\t"), 160);
			AddKnownCurve("secp160r1", SBUtils.__Global.CreateByteArrayConst(""), 160);
			AddKnownCurve("secp160r2", SBUtils.__Global.CreateByteArrayConst(""), 160);
			AddKnownCurve("secp192k1", SBUtils.__Global.CreateByteArrayConst(""), 192);
			AddKnownCurve("secp224k1", SBUtils.__Global.CreateByteArrayConst("+\x81\x04\0 "), 224);
			AddKnownCurve("secp224r1", SBUtils.__Global.CreateByteArrayConst("+\x81\x04\0!"), 224);
			AddKnownCurve("secp256k1", SBUtils.__Global.CreateByteArrayConst("+\x81\x04\0\n"), 256);
			AddKnownCurve("secp384r1", SBUtils.__Global.CreateByteArrayConst("+\x81\x04\0\""), 384);
			AddKnownCurve("secp521r1", SBUtils.__Global.CreateByteArrayConst("+\x81\x04\0#"), 521);
			AddKnownCurve("X9_62_prime192v1", SBUtils.__Global.CreateByteArrayConst(""), 192);
			AddKnownCurve("X9_62_prime192v2", SBUtils.__Global.CreateByteArrayConst(""), 192);
			AddKnownCurve("X9_62_prime192v3", SBUtils.__Global.CreateByteArrayConst(""), 192);
			AddKnownCurve("X9_62_prime239v1", SBUtils.__Global.CreateByteArrayConst(""), 239);
			AddKnownCurve("X9_62_prime239v2", SBUtils.__Global.CreateByteArrayConst(""), 239);
			AddKnownCurve("X9_62_prime239v3", SBUtils.__Global.CreateByteArrayConst(""), 239);
			AddKnownCurve("X9_62_prime256v1", SBUtils.__Global.CreateByteArrayConst(""), 256);
			AddKnownCurve("sect113r1", SBUtils.__Global.CreateByteArrayConst(""), 113);
			AddKnownCurve("sect113r2", SBUtils.__Global.CreateByteArrayConst(""), 113);
			AddKnownCurve("sect131r1", SBUtils.__Global.CreateByteArrayConst(""), 131);
			AddKnownCurve("sect131r2", SBUtils.__Global.CreateByteArrayConst(""), 131);
			AddKnownCurve("sect163k1", SBUtils.__Global.CreateByteArrayConst(""), 163);
			AddKnownCurve("sect163r1", SBUtils.__Global.CreateByteArrayConst(""), 163);
			AddKnownCurve("sect163r2", SBUtils.__Global.CreateByteArrayConst(""), 163);
			AddKnownCurve("sect193r1", SBUtils.__Global.CreateByteArrayConst(""), 193);
			AddKnownCurve("sect193r2", SBUtils.__Global.CreateByteArrayConst(""), 193);
			AddKnownCurve("sect233k1", SBUtils.__Global.CreateByteArrayConst(""), 233);
			AddKnownCurve("sect233r1", SBUtils.__Global.CreateByteArrayConst("+\x81\x04\0\x1B"), 233);
			AddKnownCurve("sect239k1", SBUtils.__Global.CreateByteArrayConst(""), 239);
			AddKnownCurve("sect283k1", SBUtils.__Global.CreateByteArrayConst(""), 283);
			AddKnownCurve("sect283r1", SBUtils.__Global.CreateByteArrayConst(""), 283);
			AddKnownCurve("sect409k1", SBUtils.__Global.CreateByteArrayConst("+\x81\x04\0$"), 409);
			AddKnownCurve("sect409r1", SBUtils.__Global.CreateByteArrayConst("+\x81\x04\0%"), 409);
			AddKnownCurve("sect571k1", SBUtils.__Global.CreateByteArrayConst("+\x81\x04\0&"), 571);
			AddKnownCurve("sect571r1", SBUtils.__Global.CreateByteArrayConst("+\x81\x04\0'"), 571);
			AddKnownCurve("X9_62_c2pnb163v1", SBUtils.__Global.CreateByteArrayConst(""), 163);
			AddKnownCurve("X9_62_c2pnb163v2", SBUtils.__Global.CreateByteArrayConst(""), 163);
			AddKnownCurve("X9_62_c2pnb163v3", SBUtils.__Global.CreateByteArrayConst(""), 163);
			AddKnownCurve("X9_62_c2pnb176v1", SBUtils.__Global.CreateByteArrayConst(""), 176);
			AddKnownCurve("X9_62_c2tnb191v1", SBUtils.__Global.CreateByteArrayConst(""), 191);
			AddKnownCurve("X9_62_c2tnb191v2", SBUtils.__Global.CreateByteArrayConst(""), 191);
			AddKnownCurve("X9_62_c2tnb191v3", SBUtils.__Global.CreateByteArrayConst(""), 191);
			AddKnownCurve("X9_62_c2pnb208w1", SBUtils.__Global.CreateByteArrayConst("*\x86HÎ=\x03\0\n"), 208);
			AddKnownCurve("X9_62_c2tnb239v1", SBUtils.__Global.CreateByteArrayConst("*\x86HÎ=\x03\0\x0B"), 239);
			AddKnownCurve("X9_62_c2tnb239v2", SBUtils.__Global.CreateByteArrayConst("*\x86HÎ=\x03\0\x0C"), 239);
			AddKnownCurve("X9_62_c2tnb239v3", SBUtils.__Global.CreateByteArrayConst("*\x86HÎ=\x03\0\r"), 239);
			AddKnownCurve("X9_62_c2pnb272w1", SBUtils.__Global.CreateByteArrayConst(""), 272);
			AddKnownCurve("X9_62_c2pnb304w1", SBUtils.__Global.CreateByteArrayConst(""), 304);
			AddKnownCurve("X9_62_c2tnb359v1", SBUtils.__Global.CreateByteArrayConst(""), 359);
			AddKnownCurve("X9_62_c2pnb368w1", SBUtils.__Global.CreateByteArrayConst(""), 368);
			AddKnownCurve("X9_62_c2tnb431r1", SBUtils.__Global.CreateByteArrayConst(""), 431);
			AddKnownCurve("brainpoolP160r1", SBUtils.__Global.CreateByteArrayConst(""), 160);
			AddKnownCurve("brainpoolP160t1", SBUtils.__Global.CreateByteArrayConst(""), 160);
			AddKnownCurve("brainpoolP192r1", SBUtils.__Global.CreateByteArrayConst(""), 192);
			AddKnownCurve("brainpoolP192t1", SBUtils.__Global.CreateByteArrayConst(""), 192);
			AddKnownCurve("brainpoolP224r1", SBUtils.__Global.CreateByteArrayConst(""), 224);
			AddKnownCurve("brainpoolP224t1", SBUtils.__Global.CreateByteArrayConst(""), 224);
			AddKnownCurve("brainpoolP256r1", SBUtils.__Global.CreateByteArrayConst(""), 256);
			AddKnownCurve("brainpoolP256t1", SBUtils.__Global.CreateByteArrayConst(""), 256);
			AddKnownCurve("brainpoolP320r1", SBUtils.__Global.CreateByteArrayConst(""), 320);
			AddKnownCurve("brainpoolP320t1", SBUtils.__Global.CreateByteArrayConst(""), 320);
			AddKnownCurve("brainpoolP384r1", SBUtils.__Global.CreateByteArrayConst(""), 384);
			AddKnownCurve("brainpoolP384t1", SBUtils.__Global.CreateByteArrayConst(""), 384);
			AddKnownCurve("brainpoolP512r1", SBUtils.__Global.CreateByteArrayConst(""), 512);
			AddKnownCurve("brainpoolP512t1", SBUtils.__Global.CreateByteArrayConst(""), 512);
			AddKnownCurve("curve25519", SBUtils.__Global.CreateByteArrayConst(""), 256);
		}
		public TElPKCS11ECParamsDirectory()
		{
			// The list must exist before AddPredefinedCurves runs, because that method appends to
			// it.
			FKnownCurves = new ArrayList();
			AddPredefinedCurves();
		}
		public override void Destroy()
		{
			// FreeAndNil takes a ref object parameter, so the typed field goes through an object
			// temporary, and the result is then cast and written back.
			object TempObj = FKnownCurves;
			SBUtils.__Global.FreeAndNil(ref TempObj);
			FKnownCurves = (ArrayList)TempObj;
			base.Destroy();
		}
		/// <summary>
		/// The name is stored, but neither lookup reads it. Only the OID bytes are matched.
		/// </summary>
		public void AddKnownCurve(string Name, byte[] CurveOID, int KeyBits)
		{
			TElPKCS11KnownECCurveInfo Elem;
			Elem = new TElPKCS11KnownECCurveInfo();
			Elem.FName = Name;
			// The OID is cloned, so later changes to the caller's array do not alter the stored
			// entry.
			Elem.FOID = SBUtils.__Global.CloneArray(CurveOID);
			Elem.FBits = KeyBits;
			FKnownCurves.Add(Elem);
		}
		/// <summary>
		/// Returns the FBits of the first entry whose OID content equals CurveOID, or 0 when
		/// nothing matches, so callers cannot tell an unknown curve from an entry stored with 0
		/// bits. Example: passing the bytes stored for secp384r1 returns 384.
		/// </summary>
		public int GetKeyBits(byte[] CurveOID)
		{
			int Result;
			int I;
			int __stop1;
			Result = 0;
			{
				// The loop covers indexes 0 to Count-1. The if skips it when the list is empty,
				// and __stop1 is raised by one so that the do-while can test I != __stop1 after
				// each increment.
				__stop1 = (FKnownCurves.Count) - (1);
				I = 0;
				if (I <= __stop1)
				{
					__stop1++;
					do
					{
						// CompareContent is called for its content comparison, so an equal copy of
						// a stored OID matches, not only the same array instance.
						if (SBUtils.__Global.CompareContent(((TElPKCS11KnownECCurveInfo)(FKnownCurves[I])).FOID, CurveOID))
						{
							Result = ((TElPKCS11KnownECCurveInfo)(FKnownCurves[I])).FBits;
							// Leaving at once makes the first entry in list order win over any
							// later entry with the same OID.
							break;
						}
						I++;
					}
					while (I != __stop1);
				}
			}
			return Result;
		}
		/// <summary>
		/// Uses the same scan as GetKeyBits but reports only whether a match exists. It returns
		/// true even for an entry added with KeyBits 0, for which GetKeyBits would return 0.
		/// </summary>
		public bool IsKnownCurve(byte[] CurveOID)
		{
			bool Result;
			int I;
			int __stop1;
			Result = false;
			{
				__stop1 = (FKnownCurves.Count) - (1);
				I = 0;
				if (I <= __stop1)
				{
					__stop1++;
					do
					{
						if (SBUtils.__Global.CompareContent(((TElPKCS11KnownECCurveInfo)(FKnownCurves[I])).FOID, CurveOID))
						{
							Result = true;
							break;
						}
						I++;
					}
					while (I != __stop1);
				}
			}
			return Result;
		}
	}
	/// <summary>
	/// Record for one directory entry. AddKnownCurve sets its fields directly and the lookups read
	/// them, with no validation of their own.
	/// </summary>
	class TElPKCS11KnownECCurveInfo
	{
		protected internal string FName;
		/// <summary>
		/// Holds a private copy of the encoded curve identifier, used as the lookup key.
		/// </summary>
		protected internal byte[] FOID;
		/// <summary>
		/// The bit count returned by GetKeyBits for this entry.
		/// </summary>
		protected internal int FBits;
	}
}
