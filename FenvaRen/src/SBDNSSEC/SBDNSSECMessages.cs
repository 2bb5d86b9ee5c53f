/*
 * Supports building and checking DNSSEC messages. The static helpers convert between verification
 * codes and bit-valued security statuses, compute NSEC3 hashes, and look in a record set for the
 * NSEC3 records that prove a name is absent. They also collect the system's DNS server addresses.
 * The classes model a query's question entries and their wire form, an owning list of those
 * entries, a record cache that stores copies, and the extension header fields of a message.
 * FindClosestEncloser walks a name up toward the zone, calling FindCoveringNSEC3 at each step, and
 * both share TElNSEC3Hash objects built from the zone's salt and iteration count.
 */
using System;
using SBTypes;
using SBUtils;
using SBDNSSECTypes;
using SBDNSSECUtils;
using System.Collections;
using System.IO;
using System.Globalization;

namespace SBDNSSEC
{

	[System.Runtime.InteropServices.ComVisible(true)]
	public class __Global
	{
		/// <summary>
		/// Suffixes tested by the question writers: InAddrArpa marks a name already in
		/// reverse-lookup form, and Local is appended to single-label names.
		/// </summary>
		internal const string
			InAddrArpa = ".in-addr.arpa",
			Local = ".local";

		/// <summary>
		/// Fills SL and reports whether it ends up non-empty; any exception during collection gives
		/// false. SL is not cleared first, so entries already in it count toward the result.
		/// </summary>
		public static bool CheckSystemNameServers(SBStringList.TElStringList SL, bool UseIPv6)
		{
			bool result = false;
			try
			{
				GetSystemNameServers(SL, UseIPv6);
				result = (SL.Count > 0);
			}
			catch (System.Exception)
			{
				result = false;
			}
			return result;
		}

		/// <summary>
		/// Maps each verification code to a one-bit status (insecure 1, bogus 2, indeterminate 4,
		/// no error 8) so statuses can be combined by MuxStatus; StatusToVCode is its exact
		/// inverse, and both throw on any value outside these four.
		/// </summary>
		internal static byte VCodeToStatus(int ACode)
		{
			byte result = 0;
			switch (ACode)
			{
				case 42780 /*SB_CERT_V_DNSSEC_INSECURE*/ :
					result = 1;
					break;
				case 42781 /*SB_CERT_V_DNSSEC_BOGUS*/ :
					result = 2;
					break;
				case 42782 /*SB_CERT_V_DNSSEC_INDETERMINATE*/ :
					result = 4;
					break;
				case 0 /*SB_CERT_NO_ERROR*/ :
					result = 8;
					break;
				default :
					throw new EElDNSSECError(System.String.Format("Invalid verification code: {0}", ACode));
			}
			return result;
		}

		internal static int StatusToVCode(byte Status)
		{
			int result = 0;
			switch (Status)
			{
				case 1 :
					result = 42780 /*SB_CERT_V_DNSSEC_INSECURE*/ ;
					break;
				case 2 :
					result = 42781 /*SB_CERT_V_DNSSEC_BOGUS*/ ;
					break;
				case 4 :
					result = 42782 /*SB_CERT_V_DNSSEC_INDETERMINATE*/ ;
					break;
				case 8 :
					result = 0 /*SB_CERT_NO_ERROR*/ ;
					break;
				default :
					throw new EElDNSSECError(System.String.Format("Invalid security status: {0}", Status));
			}
			return result;
		}

		/// <summary>
		/// Combines two statuses. Indeterminate (4) outranks bogus (2), which outranks insecure
		/// (1). Any other pair, such as two secure (8) values, gives 8.
		/// </summary>
		internal static byte MuxStatus(byte Status1, byte Status2)
		{
			byte result = 0;
			// Checks run from the highest rank down, so MuxStatus(8, 1) skips the first two tests
			// and returns 1, while MuxStatus(2, 4) returns 4.
			if (((Status1 == 4) || (Status2 == 4)))
			{
				result = 4;
				return result;
			}
			if (((Status1 == 2) || (Status2 == 2)))
			{
				result = 2;
				return result;
			}
			if (((Status1 == 1) || (Status2 == 1)))
			{
				result = 1;
				return result;
			}
			result = 8;
			return result;
		}

		/// <summary>
		/// Base32-encodes a raw hash; a 20-byte SHA-1 digest gives 32 characters, which are
		/// lower-cased by default.
		/// </summary>
		internal static string NSEC3HashToString(byte[] Value, bool UseLowerCase = true)
		{
			string result = SBUtils.__Global.StringOfBytes(SBEncoding.__Global.Base32EncodeBuffer(Value, true));
			if (UseLowerCase)
				result = result.ToLower(CultureInfo.InvariantCulture);
			return result;
		}

		/// <summary>
		/// Appends the zone only when ZoneName is non-empty, so a null or empty zone yields the
		/// bare hash label.
		/// </summary>
		internal static string NSEC3HashToDomainName(byte[] Value, string ZoneName, bool UseLowerCase = true)
		{
			string result = NSEC3HashToString(Value, UseLowerCase);
			if (((ZoneName != null) ? ZoneName.Length : 0) > 0)
				result = result + "." + ZoneName;
			return result;
		}

		/// <summary>
		/// Computes an NSEC3 owner hash: SHA-1 over the lower-cased wire-form name plus the salt,
		/// then repeated over the previous digest plus the salt.
		/// </summary>
		internal static byte[] HashNSEC3ToBuffer(string Name, byte[] Salt, int Iterations)
		{
			byte[] result = null;
			int NameLen = 0;
			int SaltLen = 0;
			int I = 0;
			SBSHA.TSHA1Context SHA1 = new SBSHA.TSHA1Context();
			TMessageDigest160 Dgst160 = new TMessageDigest160();
			// Wire-form size is the text length plus one terminator byte, plus one more length
			// byte for a non-empty name. For example, "example.com" (11 chars) becomes 13 bytes:
			// 7, example, 3, com, 0; an empty name stays at 1 byte.
			NameLen = ((Name != null) ? Name.Length : 0) + 1;
			if (NameLen > 1)
				++NameLen;
			SBUtils.__Global.SetLength(ref result, NameLen);

			int tmpPos = 0;
			SBDNSSECUtils.__Global.WriteDomainName(Name.ToLower(CultureInfo.InvariantCulture), ref result, ref tmpPos);
			SaltLen = (Salt != null) ? Salt.Length : 0;
			int tmpLoopIter_0 = Iterations;
			// The loop bound is inclusive, so the hash runs Iterations + 1 times; Iterations = 0
			// still gives one hash.
			for (I = 0; I <= tmpLoopIter_0; ++I)
			{
				SBSHA.__Global.InitializeSHA1(out SHA1);
				if (NameLen > 0)
					SBSHA.__Global.HashSHA1(ref SHA1, result, 0, (System.UInt32) NameLen);
				if (SaltLen > 0)
					SBSHA.__Global.HashSHA1(ref SHA1, Salt, 0, (System.UInt32) SaltLen);
				Dgst160 = SBSHA.__Global.FinalizeSHA1(ref SHA1);
				// From here the buffer holds the 20-byte digest, and NameLen is reset so the next
				// round hashes that digest rather than the name.
				result = SBUtils.__Global.DigestToByteArray160(Dgst160);
				NameLen = (result != null) ? result.Length : 0;
			}
			return result;
		}

		internal static string HashNSEC3ToString(string Name, byte[] Salt, int Iterations, bool UseLowerCase = true)
		{
			return NSEC3HashToString(HashNSEC3ToBuffer(Name, Salt, Iterations), UseLowerCase);
		}

		/// <summary>
		/// Retrieve the list of DNS servers used by the system.
		/// </summary>
		internal static void GetSystemNameServers(SBStringList.TElStringList Servers, bool UseIPv6)
		{
			// Scans every interface and takes only IPv4 DNS server addresses, plus IPv6 ones when
			// UseIPv6 is set. The IndexOf check keeps an address listed by several interfaces, or
			// already in Servers, from being added twice.
			System.Net.NetworkInformation.NetworkInterface[] Interfaces = System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces();
			if (Interfaces == null)
				return;
			for (int I = 0; I <= Interfaces.Length - 1; ++I)
			{
				System.Net.NetworkInformation.IPInterfaceProperties IfProps = Interfaces[I].GetIPProperties();
				if (IfProps == null)
					continue;
				System.Net.NetworkInformation.IPAddressCollection DNSAddresses = IfProps.DnsAddresses;
				if (DNSAddresses == null)
					return;
				for (int J = 0; J <= DNSAddresses.Count - 1; ++J)
				{
					if ((DNSAddresses[J].AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork) || (UseIPv6 && (DNSAddresses[J].AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6)))
					{
						string S = DNSAddresses[J].ToString();
						if (((S.Length > 0) && (Servers.IndexOf(S) < 0)))
						{
							Servers.Add(S);
						}
					}
				}
			}
		}

		/// <summary>
		/// Walks every NSEC3 record in RRset and returns the index of the first one that covers the
		/// hashed Name. Covering means its owner sorts before Name.Domain and its next owner sorts
		/// after it, or its next owner equals Zone.Domain. If none qualifies, it returns the
		/// negative value FindAny gives once no record is left.
		/// </summary>
		internal static int FindCoveringNSEC3(TElDNSResourceRecordSet RRset, TElNSEC3Hash Name, TElNSEC3Hash Zone)
		{
			string NextDom = null;
			int result = RRset.FindAny(SBDNSSECTypes.TSBDNSResourceType.dnsNextSecure3, 0);
			try
			{
				while (((result >= 0)))
				{
					TElDNSNextSecure3Record NSEC = RRset[result] as SBDNSSECTypes.TElDNSNextSecure3Record;
					// Only records with hash algorithm 1 are considered. Name is validated against
					// each record's own salt and iteration count before comparing.
					if (NSEC.Algorithm == 1)
					{
						Name.Validate(NSEC.Salt, NSEC.Iterations);
						if (SBDNSSECUtils.__Global.CompareDomainNames(NSEC.Name, Name.Domain) < 0)
						{
							NextDom = NSEC3HashToDomainName(NSEC.NextOwnerName, Zone.Name, true);
							// The next owner field is a raw hash, so it is turned into a full
							// domain under the zone name before it is compared.
							if ((SBStrUtils.__Global.SameText(NextDom, Zone.Domain) || (SBDNSSECUtils.__Global.CompareDomainNames(Name.Domain, NextDom) < 0)))
							{
								return result;
							}
						}

					}

					result = RRset.FindAny(SBDNSSECTypes.TSBDNSResourceType.dnsNextSecure3, result + 1);

				}

				return result;

			}
			finally
			{
				SBUtils.__Global.ReleaseString(ref NextDom);
			}
		}


		/// <summary>
		/// Convenience overload that hashes Name with the zone's salt and iterations, searches, and
		/// frees the temporary hash object even if the search throws.
		/// </summary>
		internal static int FindCoveringNSEC3(TElDNSResourceRecordSet RRset, string Name, TElNSEC3Hash Zone)
		{
			TElNSEC3Hash NameNSEC3 = new TElNSEC3Hash(Name, Zone.Name, Zone.Salt, Zone.Iterations);
			try
			{
				return FindCoveringNSEC3(RRset, NameNSEC3, Zone);
			}
			finally
			{
				object Obj = NameNSEC3;
				SBUtils.__Global.FreeAndNil(ref Obj);
			}
		}


		/// <summary>
		/// Strips leftmost labels from Name, one per round, until an NSEC3 record matches the
		/// hashed candidate exactly or the zone name is reached. Each round also looks for a
		/// covering record, and NextCloserIndex keeps the latest hit. Returns true only when both a
		/// match and a covering record were found.
		/// </summary>
		internal static bool FindClosestEncloser(TElDNSResourceRecordSet RRset, TElNSEC3Hash Zone, string Name, out string ClosestEncloser, out int ClosestEncloserIndex, out int NextCloserIndex)
		{
			ClosestEncloserIndex = -1;
			NextCloserIndex = 0;
			bool result = false;
			int NameLen = SBDNSSECUtils.__Global.LabelCount(Name);
			bool Done = false;
			ClosestEncloser = Name;
			TElNSEC3Hash NameNSEC3 = new TElNSEC3Hash(Name, Zone.Name, Zone.Salt, Zone.Iterations);
			try
			{
				while (true)
				{
					// Looks for an NSEC3 record whose owner equals the candidate's hashed domain,
					// skipping any whose algorithm is not 1.
					ClosestEncloserIndex = RRset.Find(NameNSEC3.Domain, SBDNSSECTypes.TSBDNSResourceType.dnsNextSecure3, 0);
					while (true)
					{
						if (!(ClosestEncloserIndex >= 0) || ((RRset[ClosestEncloserIndex] as TElDNSNextSecure3Record).Algorithm == 1))
							break;

						ClosestEncloserIndex = RRset.Find(NameNSEC3.Domain, SBDNSSECTypes.TSBDNSResourceType.dnsNextSecure3, ClosestEncloserIndex + 1);
					}


					if (ClosestEncloserIndex < 0)
						Done = false;

					// The proof has to contain an NSEC3 RR where the owner name 'covers'
					// the "next closer" name.  Such an RR
					// proves that the next closer name does not exist.

					int CoveringIndex = FindCoveringNSEC3(RRset, NameNSEC3, Zone);
					if (CoveringIndex >= 0)
					{
						NextCloserIndex = CoveringIndex;
						Done = true;
					}

					// An exact match ends the search. If no covering record was found in this or
					// any earlier round, both indexes are set to -1 so the result is false.
					if (ClosestEncloserIndex >= 0)
					{
						if (!Done)
						{
							ClosestEncloserIndex = -1;
							NextCloserIndex = -1;
						}

						break;
					}

					// Reaching the zone apex without a match ends the walk with
					// ClosestEncloserIndex still negative.
					if (SBStrUtils.__Global.SameText(ClosestEncloser, Zone.Name))
						break;

					// For example, with Name "a.b.example.com" and no match, the next candidate is
					// the last 3 labels, "b.example.com". NameNSEC3.Name is then updated so the
					// next Find uses that candidate's hash.
					--NameLen;
					ClosestEncloser = SBDNSSECUtils.__Global.ExtractLabels(ClosestEncloser, NameLen);
					NameNSEC3.Name = ClosestEncloser;
				}

			}
			finally
			{
				// The result is computed in the finally block from the final index values, and the
				// hash object is freed on every exit path.
				result = ((ClosestEncloserIndex >= 0) && (NextCloserIndex >= 0));
				object Obj = NameNSEC3;
				SBUtils.__Global.FreeAndNil(ref Obj);
			}

			return result;
		}



	}

	[System.Runtime.InteropServices.ComVisible(true)]
	public class Unit : __Global
	{}

	[System.Runtime.InteropServices.ComVisible(true)]
	public partial class TElDNSQuestion : TSBDisposableBase
	{
		#region Fields

		/// <summary>
		/// FCode and FType describe the same query type in two forms. The setters below keep them
		/// in step, so set either one through its property rather than directly.
		/// </summary>
		internal ushort FCode = 0;
		internal System.String FName;
		internal TSBDNSResourceType FType = TSBDNSResourceType.dnsUnknownResource;

		#endregion

		#region Properties

		internal void SetResourceCode(ushort Value)
		{
			if (FCode != Value)
			{
				FCode = Value;
				FType = SBDNSSECUtils.__Global.ResourceCodeToType(Value);
			}
		}

		/// <summary>
		/// dnsUnknownResource has no code of its own, so it maps to 0 instead of going through
		/// ResourceTypeToCode.
		/// </summary>
		internal void SetResourceType(TSBDNSResourceType Value)
		{
			if (FType != Value)
			{
				FType = Value;
				if (Value == TSBDNSResourceType.dnsUnknownResource)
					FCode = 0;
				else
					FCode = SBDNSSECUtils.__Global.ResourceTypeToCode(Value);
			}
		}

		#endregion

		#region Methods

		/// <summary>
		/// A name with no ':' and no ".ip6." is taken as IPv4 reverse-lookup input; anything else
		/// goes to WriteIPv6Address.
		/// </summary>
		protected virtual void WriteAddress(System.IO.Stream Stream)
		{
			if (((FName.IndexOf(':') < 0) && (FName.IndexOf(".ip6.", System.StringComparison.OrdinalIgnoreCase) < 0)))
				WriteIPv4Address(Stream);
			else
				WriteIPv6Address(Stream);
		}

		/// <summary>
		/// Writes FName as length-prefixed labels ending in a zero byte; an empty name writes only
		/// the zero byte.
		/// </summary>
		protected virtual void WriteDomain(System.IO.Stream Stream)
		{
			if (((FName != null) ? FName.Length : 0) > 0)
			{
				System.String S = null;
				byte[] Buf = null;
				// A single-label name gets Local appended, so "host" is written as 4 "host" 5
				// "local" 0.
				if (((SBStrUtils.__Global.StringIndexOf(FName, '.') < 0) && (SBStrUtils.__Global.StringIndexOf(FName, __Global.Local) < 0)))
				{
					S = FName + __Global.Local;
					Buf = SBUtils.__Global.BytesOfString(S);
					SBUtils.__Global.ReleaseString(ref S);
				}
				else
					Buf = SBUtils.__Global.BytesOfString(FName);
				var Ofs = 0;
				var Cnt = (Buf != null) ? Buf.Length : 0;
				// Each pass copies the bytes up to the next dot, writes its length and then its
				// bytes, and moves past the dot. Because the loop stops once Ofs reaches Cnt, a
				// trailing dot adds no empty label.
				do
				{
					var A = Ofs;
					for (;;)
					{
						if (!((A < Cnt) && (Buf[A] != (byte) '.')))
							break;

						++A;
					}


					var B = (byte) (A - Ofs);
					Stream.WriteByte(B);
					Stream.Write(Buf, Ofs, B);
					Ofs = A + 1;
				} while (Ofs < Cnt);
				SBUtils.__Global.ReleaseArray(ref Buf);
			}
			var C = (byte) 0;
			Stream.WriteByte(C);
		}

		/// <summary>
		/// Fixed 13-byte label sequence written after the reversed address labels; the Write call
		/// relies on this exact length.
		/// </summary>
		private static readonly System.Byte[] InAddrArpaLabels = new System.Byte[] { 7, 73, 78, 45, 65, 68, 68, 82, 4, 65, 82, 80, 65
		};

		/// <summary>
		/// A name that already contains InAddrArpa is written as a plain domain. Otherwise its
		/// dot-separated parts are written in reverse order, followed by the fixed suffix labels
		/// and a terminator.
		/// </summary>
		protected virtual void WriteIPv4Address(System.IO.Stream Stream)
		{
			if (!(FName.IndexOf(__Global.InAddrArpa, System.StringComparison.OrdinalIgnoreCase) < 0))
			{
				WriteDomain(Stream);
			}
			else
			{
				if (((FName != null) ? FName.Length : 0) > 0)
				{
					var Buf = SBUtils.__Global.BytesOfString(FName);
					var I = ((Buf != null) ? Buf.Length : 0) - 1;
					int A;
					do
					{
						A = I;
						for (;;)
						{
							if (!((A >= 0) && (Buf[A] != (byte) '.')))
								break;

							--A;
						}


						var B = (byte) (I - A);
						Stream.WriteByte(B);
						Stream.Write(Buf, A + 1, B);
						I = A - 1;
					} while (A >= 0);
					SBUtils.__Global.ReleaseArray(ref Buf);
					Stream.Write(InAddrArpaLabels, 0, 13);
				}
				var C = (byte) 0;
				Stream.WriteByte(C);
			}
		}

		public TElDNSQuestion()
		{
			FCode = 0;
			FName = SBStrUtils.__Global.EmptyString;
			FType = TSBDNSResourceType.dnsUnknownResource;
		}

		public override void Destroy()
		{
			SBUtils.__Global.ReleaseString(ref FName);
			base.Destroy();
		}

		/// <summary>
		/// Copies all three fields together so code and type stay consistent; string sharing is
		/// harmless because .NET strings are immutable.
		/// </summary>
		public virtual void Assign(TElDNSQuestion Source)
		{
			FCode = Source.FCode;
			FName = Source.FName;
			FType = Source.FType;
		}

		/// <summary>
		/// Parses one question entry at Offset and advances Offset past it: a domain name, a
		/// big-endian type code, then a class. Only class 1 is accepted; any other throws. The
		/// bounds are checked before each part is read.
		/// </summary>
		public virtual void Read(byte[] Buffer, ref ushort Offset)
		{
			TElDNSQuestion x = this;
			SBDNSSECUtils.__Global.CheckBufferBounds(Buffer, Offset);
			FName = SBDNSSECUtils.__Global.ReadDomainName(Buffer, ref Offset);
			SBDNSSECUtils.__Global.CheckBufferBounds(Buffer, Offset);
			// Goes through the ResourceCode property so FType is derived from the code just read.
			x.ResourceCode = SBUtils.__Global.SwapUInt16(Buffer, Offset);
			Offset += (ushort)(2);
			SBDNSSECUtils.__Global.CheckBufferBounds(Buffer, Offset);
			var A = SBUtils.__Global.SwapUInt16(Buffer, Offset);
			if (A != 1 /* DNSClassIN */)
				throw new EElDNSSECError(42805 /*SB_CERT_E_UNKNOWN_QUESTION_CLASS*/ , "Unknown question class: {0} (0x{0:x4})", A);
			Offset += (ushort)(2);
		}

		/// <summary>
		/// Writes the inverse of Read: the name, then the type code and class 1, each as two
		/// big-endian bytes. Pointer-record questions use the reverse-address form of the name.
		/// </summary>
		public virtual void Write(System.IO.Stream Stream)
		{
			var Num = SBUtils.__Global.EmptyArray();
			if (FType == TSBDNSResourceType.dnsDomainNamePointer)
				WriteAddress(Stream);
			else
				WriteDomain(Stream);
			SBUtils.__Global.SwapUInt16(FCode, ref Num);
			Stream.Write(Num, 0, 2);
			SBUtils.__Global.SwapUInt16(1 /* DNSClassIN */, ref Num);
			Stream.Write(Num, 0, 2);
			SBUtils.__Global.ReleaseArray(ref Num);
		}

		#endregion

		#region Properties

		public System.String Name
		{
			get
			{
				return FName;
			}
			set
			{
				FName = value;
			}
		}

		public ushort ResourceCode
		{
			get
			{
				return FCode;
			}
			set
			{
				TElDNSQuestion x = this;
				x.SetResourceCode(value);
			}
		}

		public TSBDNSResourceType ResourceType
		{
			get
			{
				return FType;
			}
			set
			{
				TElDNSQuestion x = this;
				x.SetResourceType(value);
			}
		}

		#endregion
	}

	/// <summary>
	/// Owns its questions: Clear and Delete free them, Assign makes deep copies, and Add and Insert
	/// create the new entry themselves.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	public class TElDNSQuestionList : TSBDisposableBase
	{
		#region Fields

		internal System.Collections.ArrayList FList = null;

		#endregion

		#region Properties

		internal int GetCount()
		{
			return FList.Count;
		}

		internal TElDNSQuestion GetItem(int Index)
		{
			return FList[Index] as TElDNSQuestion;
		}

		#endregion

		#region Methods

		public TElDNSQuestionList()
		{
			FList = new System.Collections.ArrayList();
		}

		public override void Destroy()
		{
			TElDNSQuestionList x = this;
			x.Clear();
			object Obj = FList;
			SBUtils.__Global.FreeAndNil(ref Obj);
			FList = null;
			base.Destroy();
		}

		/// <summary>
		/// If the list cannot take the new question, it is freed before the exception is rethrown,
		/// so nothing is left unowned; Insert does the same when Index is out of range.
		/// </summary>
		public TElDNSQuestion Add()
		{
			TElDNSQuestion result = new TElDNSQuestion();
			try
			{
				FList.Add(result);
			}
			catch (System.Exception)
			{
				object Obj = result;
				SBUtils.__Global.FreeAndNil(ref Obj);
				throw;
			}
			return result;
		}

		/// <summary>
		/// Clears first, then adds a fresh copy of each source question, so the two lists never
		/// share question objects.
		/// </summary>
		public virtual void Assign(TElDNSQuestionList Source)
		{
			TElDNSQuestionList x = this;
			x.Clear();
			int tmpLoopCnt_0 = Source.Count - 1;
			for (int I = 0; I <= tmpLoopCnt_0; I++)
			{
				x.Add().Assign(Source[I]);
			}
		}

		/// <summary>
		/// Each slot is set to null before its question is freed, so the list holds no reference to
		/// a freed object.
		/// </summary>
		public void Clear()
		{
			if (FList.Count > 0)
			{
				int tmpLoopCnt_1 = FList.Count - 1;
				for (int I = tmpLoopCnt_1; I >= 0; I--)
				{
					if (FList[I] != null)
					{
						var Question = FList[I] as TElDNSQuestion;
						FList[I] = null;
						object Obj = Question;
						SBUtils.__Global.FreeAndNil(ref Obj);
					}
				}
				FList.Clear();
			}
		}

		public void Delete(int Index)
		{
			TElDNSQuestion X = FList[Index] as TElDNSQuestion;
			FList.RemoveAt(Index);
			object Obj = X;
			SBUtils.__Global.FreeAndNil(ref Obj);
		}

		public int IndexOf(TElDNSQuestion Question)
		{
			return FList.IndexOf(Question);
		}

		public TElDNSQuestion Insert(int Index)
		{
			TElDNSQuestion result = new TElDNSQuestion();
			try
			{
				FList.Insert(Index, result);
			}
			catch (System.Exception)
			{
				object Obj = result;
				SBUtils.__Global.FreeAndNil(ref Obj);
				throw;
			}
			return result;
		}

		/// <summary>
		/// Unlike Delete, this removes the question without freeing it, so the caller holds the
		/// only reference. It returns the old index, or -1 if the question is not in the list.
		/// </summary>
		public int Remove(TElDNSQuestion Question)
		{
			int result = FList.IndexOf(Question);
			if (result >= 0)
				FList.RemoveAt(result);
			return result;
		}

		public int Count
		{
			get
			{
				TElDNSQuestionList x = this;
				return x.GetCount();
			}
		}

		[System.Runtime.CompilerServices.IndexerName("Items")]
		public TElDNSQuestion this[int Index]
		{
			get
			{
				TElDNSQuestionList x = this;
				return x.GetItem(Index);
			}
		}

		#endregion

		#region Class MetaClass

		/// <summary>
		/// Class-reference singleton: Instance is a shared factory whose new creates an empty list,
		/// and ActualType names the type produced. Subclasses such as the cache's MetaClass
		/// override both members.
		/// </summary>
		public class MetaClass
		{
			#region Methods

			internal static readonly TElDNSQuestionList.MetaClass fInstance;

			public MetaClass()
			{}

			static MetaClass()
			{
				fInstance = new TElDNSQuestionList.MetaClass();
			}

			public virtual object @new()
			{
				return new TElDNSQuestionList();
			}

			#endregion

			#region Properties

			public static MetaClass Instance
			{
				get
				{
					return fInstance;
				}
			}

			public virtual System.Type ActualType
			{
				get
				{
					return typeof(TElDNSQuestionList);
				}
			}

			#endregion
		}

		public virtual MetaClass GetMetaClass()
		{
			return TElDNSQuestionList.MetaClass.fInstance;
		}

		#endregion
	}

	[System.Runtime.InteropServices.ComVisible(true)]
	public class TElDNSCache : TElDNSResourceRecordSet
	{
		#region Methods

		/// <summary>
		/// Stores copies: each record is recreated by its resource type and filled through Assign,
		/// so the cache does not hold the caller's record objects.
		/// </summary>
		public void Add(TElDNSResourceRecordSet Records)
		{
			int tmpLoopCnt_2 = Records.Count - 1;
			for (int I = 0; I <= tmpLoopCnt_2; I++)
			{
				TElDNSResourceRecord Resource = CreateResourceByType(Records[I].ResourceType);
				Resource.Assign(Records[I]);
				FList.Add(Resource);
				Resource = null;
			}
		}

		public TElDNSCache()
		{}

		public override TElDNSResourceRecordSet.MetaClass GetMetaClass()
		{
			return TElDNSCache.MetaClass.fInstance;
		}

		#endregion

		#region Class MetaClass

		public new class MetaClass : TElDNSResourceRecordSet.MetaClass
		{
			#region Methods

			internal static readonly TElDNSCache.MetaClass fInstance;

			public MetaClass()
			{}

			static MetaClass()
			{
				fInstance = new TElDNSCache.MetaClass();
			}

			public override object @new()
			{
				return new TElDNSCache();
			}

			#endregion

			#region Properties

			public new static MetaClass Instance
			{
				get
				{
					return fInstance;
				}
			}

			public override System.Type ActualType
			{
				get
				{
					return typeof(TElDNSCache);
				}
			}

			#endregion
		}

		#endregion
	}

	/// <summary>
	/// Holds the EDNS header values of a message; Enabled says whether they apply at all.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	public class TElDNSMessageExtensions : TSBDisposableBase
	{
		#region Fields

		protected internal bool FEnabled;
		protected internal ushort FFlags = 0;
		protected internal ushort FPayloadSize = 0;
		protected internal ushort FResponseCode = 0;
		protected internal byte FVersion = 0;

		#endregion

		#region Properties

		/// <summary>
		/// The DNSSEC OK flag is the top bit (0x8000) of Flags; the setter changes only that bit
		/// and leaves the rest alone.
		/// </summary>
		protected internal bool GetDNSSECOK()
		{
			return ((FFlags & 0x8000) != 0);
		}

		protected internal void SetDNSSECOK(bool Value)
		{
			if (Value)
				FFlags |= unchecked((ushort)0x8000);
			else
				FFlags &= unchecked((ushort)(~0x8000));
		}

		#endregion

		#region Methods

		public TElDNSMessageExtensions()
		{
			FEnabled = false;
			FFlags = 0;
			FPayloadSize = 0;
			FResponseCode = 0;
			FVersion = 0;
		}

		/// <summary>
		/// Copies every field, including Enabled, from another extensions object. Copying from an
		/// extensions record sets Enabled to true because the record's presence enables the
		/// extensions. Any other source type leaves this object unchanged.
		/// </summary>
		public virtual void Assign(System.Object Source)
		{
			if (Source is TElDNSMessageExtensions)
			{
				FEnabled = (Source as TElDNSMessageExtensions).FEnabled;
				FFlags = (Source as TElDNSMessageExtensions).FFlags;
				FPayloadSize = (Source as TElDNSMessageExtensions).FPayloadSize;
				FResponseCode = (Source as TElDNSMessageExtensions).FResponseCode;
				FVersion = (Source as TElDNSMessageExtensions).FVersion;
			}
			else
				if (Source is TElDNSExtensionsRecord)
			{
				FEnabled = true;
				FFlags = (Source as TElDNSExtensionsRecord).Flags;
				FPayloadSize = (Source as TElDNSExtensionsRecord).PayloadSize;
				FResponseCode = (Source as TElDNSExtensionsRecord).ResponseCode;
				FVersion = (Source as TElDNSExtensionsRecord).Version;
			}
		}

		/// <summary>
		/// Returns to the constructor's state: disabled with all values zero, which also clears the
		/// DNSSEC OK bit.
		/// </summary>
		public virtual void Clear()
		{
			FEnabled = false;
			FFlags = 0;
			FPayloadSize = 0;
			FResponseCode = 0;
			FVersion = 0;
		}

		#endregion

		#region Class MetaClass

		public class MetaClass
		{
			#region Methods

			internal static readonly TElDNSMessageExtensions.MetaClass fInstance;

			public MetaClass()
			{}

			static MetaClass()
			{
				fInstance = new TElDNSMessageExtensions.MetaClass();
			}

			public virtual object @new()
			{
				return new TElDNSMessageExtensions();
			}

			#endregion

			#region Properties

			public static MetaClass Instance
			{
				get
				{
					return fInstance;
				}
			}

			public virtual System.Type ActualType
			{
				get
				{
					return typeof(TElDNSMessageExtensions);
				}
			}

			#endregion
		}

		public virtual MetaClass GetMetaClass()
		{
			return TElDNSMessageExtensions.MetaClass.fInstance;
		}

		#endregion

		#region Properties

		public bool Enabled
		{
			get
			{
				return FEnabled;
			}
			set
			{
				FEnabled = value;
			}
		}

		public bool DNSSECOK
		{
			get
			{
				TElDNSMessageExtensions x = this;
				return x.GetDNSSECOK();
			}
			set
			{
				TElDNSMessageExtensions x = this;
				x.SetDNSSECOK(value);
			}
		}

		public ushort Flags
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

		public ushort PayloadSize
		{
			get
			{
				return FPayloadSize;
			}
			set
			{
				FPayloadSize = value;
			}
		}

		public ushort ResponseCode
		{
			get
			{
				return FResponseCode;
			}
			set
			{
				FResponseCode = value;
			}
		}

		public byte Version
		{
			get
			{
				return FVersion;
			}
			set
			{
				FVersion = value;
			}
		}

		#endregion
	}
}
