/*
 * Stores SRP credentials (username, salt, prime, generator, verifier) and a list that persists
 * them as text. A credential is either generated from a password or loaded from stored parts; when
 * generated, a built-in or caller-given group and a fresh random salt feed the verifier. Save and
 * Load(string) share one tab-separated record, and the store writes one record per CRLF line and
 * parses lines back. The store owns its credentials and frees them on Remove, Clear and Destroy.
 */
using System;
using System.IO;
using System.Collections;
using System.Runtime.InteropServices;
using SBConstants;
using SBUtils;
using SBEncoding;
using SBStrUtils;
using SBRandom;
using System.Runtime.CompilerServices;

namespace SBSRP
{
	[ComVisible(true)]
	public class TElSRPCredential: TSBDisposableBase
	{

		protected string FUsername;
		protected byte[] FPrime;
		protected byte[] FGenerator;
		protected byte[] FSalt;
		protected byte[] FVerifier;
		
		/// <summary>
		/// Draws a new 20-byte random salt on every call, so the same password yields a different
		/// verifier each time. FPrime and FGenerator must be set before this runs.
		/// </summary>
		protected void GenerateVerifier(string Username, string Password)
		{
			SBUtils.__Global.SetLength(ref FSalt, 20);
			SBRandom.__Global.SBRndGenerate((byte[])FSalt, 0, FSalt.Length);
			FVerifier = SBSRP.__Global.SrpGenerateVerifier(Username, Password, FPrime, FGenerator, FSalt);
		}
		
		public TElSRPCredential()
		{
			FUsername = "";
			FPrime = SBUtils.__Global.EmptyArray();
			FGenerator = SBUtils.__Global.EmptyArray();
			FSalt = SBUtils.__Global.EmptyArray();
			FVerifier = SBUtils.__Global.EmptyArray();
		}

		public override void Destroy()
		{
			SBUtils.__Global.ReleaseArray(ref FPrime);
			SBUtils.__Global.ReleaseArray(ref FGenerator);
			SBUtils.__Global.ReleaseArray(ref FSalt);
			SBUtils.__Global.ReleaseArray(ref FVerifier);
			base.Destroy();
		}
		
		/// <summary>
		/// The generator follows the prime size: 2 up to 2048 bits, 5 for 3072 to 6144, and 19 for
		/// 8192. A PrimeLen outside these cases leaves the prime and generator already held, and
		/// the verifier is built from those.
		/// </summary>
		public void Generate(string Username, string Password, TSBSRPCredentialPrimeLen PrimeLen)
		{
			switch (PrimeLen)
			{
				case TSBSRPCredentialPrimeLen.pl1024:
					FPrime = SBUtils.__Global.CloneArray(SBSRP.__Global.TSRPPrimes_1024, 0, SBSRP.__Global.TSRPPrimes_1024.Length);
					FGenerator = SBUtils.__Global.GetByteArrayFromByte(2);
					break;
				case TSBSRPCredentialPrimeLen.pl1536:
					FPrime = SBUtils.__Global.CloneArray(SBSRP.__Global.TSRPPrimes_1536, 0, SBSRP.__Global.TSRPPrimes_1536.Length);
					FGenerator = SBUtils.__Global.GetByteArrayFromByte(2);
					break;
				case TSBSRPCredentialPrimeLen.pl2048:
					FPrime = SBUtils.__Global.CloneArray(SBSRP.__Global.TSRPPrimes_2048, 0, SBSRP.__Global.TSRPPrimes_2048.Length);
					FGenerator = SBUtils.__Global.GetByteArrayFromByte(2);
					break;
				case TSBSRPCredentialPrimeLen.pl3072:
					FPrime = SBUtils.__Global.CloneArray(SBSRP.__Global.TSRPPrimes_3072, 0, SBSRP.__Global.TSRPPrimes_3072.Length);
					FGenerator = SBUtils.__Global.GetByteArrayFromByte(5);
					break;
				case TSBSRPCredentialPrimeLen.pl4096:
					FPrime = SBUtils.__Global.CloneArray(SBSRP.__Global.TSRPPrimes_4096, 0, SBSRP.__Global.TSRPPrimes_4096.Length);
					FGenerator = SBUtils.__Global.GetByteArrayFromByte(5);
					break;
				case TSBSRPCredentialPrimeLen.pl6144:
					FPrime = SBUtils.__Global.CloneArray(SBSRP.__Global.TSRPPrimes_6144, 0, SBSRP.__Global.TSRPPrimes_6144.Length);
					FGenerator = SBUtils.__Global.GetByteArrayFromByte(5);
					break;
				case TSBSRPCredentialPrimeLen.pl8192:
					FPrime = SBUtils.__Global.CloneArray(SBSRP.__Global.TSRPPrimes_8192, 0, SBSRP.__Global.TSRPPrimes_8192.Length);
					FGenerator = SBUtils.__Global.GetByteArrayFromByte(19);
					break;
			}
			FUsername = Username;
			GenerateVerifier(Username, Password);
		}

		/// <summary>
		/// Unlike Load, no minimum length is enforced on Prime here.
		/// </summary>
		public void Generate(string Username, string Password, byte[] Prime, byte[] Generator)
		{
			FUsername = Username;
			FPrime = SBUtils.__Global.CloneArray(Prime);
			FGenerator = SBUtils.__Global.CloneArray(Generator);
			GenerateVerifier(Username, Password);
		}
		
		/// <summary>
		/// Expects tab-separated username, salt, prime, generator and verifier, with the last four
		/// in Base64. Extra fields are ignored, and fewer than five throw before any decoding.
		/// </summary>
		public void Load(string Data)
		{
			string[] Fields = SBStrUtils.__Global.StringSplit(Data, '\x09');
			if (Fields.Length < 5)
				throw new ESecureBlackboxError("Invalid SRP verifier");
			
			FSalt = SBEncoding.__Global.Base64DecodeArray(Fields[1]);
			FPrime = SBEncoding.__Global.Base64DecodeArray(Fields[2]);
			FGenerator = SBEncoding.__Global.Base64DecodeArray(Fields[3]);
			FVerifier = SBEncoding.__Global.Base64DecodeArray(Fields[4]);

			// The minimums are 20 bytes of salt and 128 bytes (1024 bits) of prime and verifier.
			// The arrays are already replaced when this throws; only the username is kept from
			// before.
			if ((FSalt.Length < 20) || (FVerifier.Length < 128) || (FPrime.Length < 128))
				throw new ESecureBlackboxError("SRP verifier is too short");
			FUsername = Fields[0];
		}
		
		public void Load(string Username, byte[] Salt, byte[] Prime, byte[] Generator, byte[] Verifier)
		{
			FSalt = SBUtils.__Global.CloneArray(Salt);
			FPrime = SBUtils.__Global.CloneArray(Prime);
			FGenerator = SBUtils.__Global.CloneArray(Generator);
			FVerifier = SBUtils.__Global.CloneArray(Verifier);

			if ((FSalt.Length < 20) || (FVerifier.Length < 128) || (FPrime.Length < 128))
				throw new ESecureBlackboxError("SRP verifier is too short");
			FUsername = Username;
		}
		
		/// <summary>
		/// The field order matches Load(string), so the output loads back into a credential.
		/// </summary>
		public string Save()
		{
			string R = FUsername + '\x09' +
				SBEncoding.__Global.Base64EncodeArray(FSalt, false) + '\x09' +
				SBEncoding.__Global.Base64EncodeArray(FPrime, false) + '\x09' +
				SBEncoding.__Global.Base64EncodeArray(FGenerator, false) + '\x09' +
				SBEncoding.__Global.Base64EncodeArray(FVerifier, false);

			return R;
		}

		public string Username
		{
			get
			{
				return FUsername;
			}
		}

		public byte[] Prime
		{
			get
			{
				return FPrime;
			}
		}

		public byte[] Generator
		{
			get
			{
				return FGenerator;
			}
			set
			{
				FGenerator = value;
			}
		}

		public byte[] Salt
		{
			get
			{
				return FSalt;
			}
		}

		public byte[] Verifier
		{
			get
			{
				return FVerifier;
			}
		}

	}  // class TElSRPCredential

	[ComVisible(true)]
	public class TElSRPCredentialStore: TSBComponentBase
	{
		protected ArrayList FList;
		
		protected TElSRPCredential GetCredential(int Index)
		{
			return (FList[Index] as TElSRPCredential);
		}

		protected int GetCount()
		{
			return FList.Count;
		}
		
		public TElSRPCredentialStore()
		{
			FList = new ArrayList();
		}

		public override void Destroy()
		{
			Clear();
			object TempObject = FList; 
			SBUtils.__Global.FreeAndNil(ref TempObject); 
			FList = (ArrayList) TempObject;
			base.Destroy();
		}
		
		public int Add()
		{
			TElSRPCredential Cred = new TElSRPCredential();
			return FList.Add(Cred);
		}
		
		/// <summary>
		/// If generation throws and DefaultExceptionHandler returns false, the credential is freed,
		/// nothing is added and 0 is returned.
		/// </summary>
		public int Add(string Username, string Password, TSBSRPCredentialPrimeLen PrimeLen)
		{
			TElSRPCredential Cred = new TElSRPCredential();
			int result = 0;
			try
			{
				Cred.Generate(Username, Password, PrimeLen);
				result = FList.Add(Cred);
			}
			catch (Exception E)
			{
				if (SBUtils.__Global.DefaultExceptionHandler(E))
					throw;
				object TempObject = Cred; 
				SBUtils.__Global.FreeAndNil(ref TempObject); 
				Cred = (TElSRPCredential) TempObject;
			}
			return result;
		}
		
		/// <summary>
		/// The finally block removes the slot even if Free throws, so the indexes after it shift
		/// down by one.
		/// </summary>
		public void Remove(int Index)
		{
			try
			{
				(FList[Index] as TElSRPCredential).Free();
			}
			finally
			{
				FList.RemoveAt(Index);
			}
		}
		
		/// <summary>
		/// The list is emptied in finally even when a Free throws partway through.
		/// </summary>
		public void Clear()
		{
			try
			{
				int tmp_0 = FList.Count - 1;
				int i = 0;
				if (i <= tmp_0)
				{
					do 
					{
						(FList[i] as TElSRPCredential).Free();
						
							i++;
					} while (!(i == tmp_0 + 1));
				}
			}
			finally
			{
				FList.Clear();
			}
		}
		
		public void LoadFromStream(Stream Stream)
		{
			byte[] TempArray = null;
			
			// This check runs before Clear, so an oversized stream throws with the current
			// credentials still in place.
			if (Stream.Length > 65536)
				throw new ESecureBlackboxError("SRP database is too big");
			
			Clear();
			SBUtils.__Global.SetLength(ref TempArray, (int)Stream.Length);
			Stream.Read((byte[])TempArray, (int)0, (int)TempArray.Length);
			string ConfigText = SBStrUtils.__Global.UTF8ToStr(TempArray);
			SBUtils.__Global.ReleaseArray(ref TempArray);

			// Splitting on LF and dropping one trailing CR accepts both LF and CRLF lines, as
			// SaveToStream writes. Empty lines, including the one after the final CRLF, are
			// skipped.
			string[] SRPRecords = SBStrUtils.__Global.StringSplit(ConfigText, '\x0A');
			for (int i = 0; i <= SRPRecords.Length - 1; i++)
			{
				string TempStr;
				if (SBStrUtils.__Global.StringEndsWith(SRPRecords[i], "\x0D"))
					TempStr = SBStrUtils.__Global.StringSubstring(SRPRecords[i], 0, (SRPRecords[i]).Length - 1);
				else
					TempStr = SRPRecords[i];
				if (TempStr.Length > 0)
				{
					TElSRPCredential TmpCred = new TElSRPCredential();
					// A malformed record is freed and skipped unless DefaultExceptionHandler asks
					// for a rethrow, so later lines still load.
					try
					{
						TmpCred.Load(TempStr);
						FList.Add(TmpCred);
					}
					catch (Exception E)
					{
						if (SBUtils.__Global.DefaultExceptionHandler(E))
							throw;
						object TempObject = TmpCred; 
						SBUtils.__Global.FreeAndNil(ref TempObject); 
						TmpCred = (TElSRPCredential) TempObject;
					}
				}
			}
			SBUtils.__Global.ReleaseString(ref ConfigText);
		}

		/// <summary>
		/// Each record is written as UTF-8 followed by CRLF; an empty store writes nothing.
		/// </summary>
		public void SaveToStream(Stream Stream)
		{
			int tmp_0 = FList.Count - 1;
			int i = 0;
			if (i <= tmp_0)
			{
				do 
				{
					string TempStr = (FList[i] as TElSRPCredential).Save();
					byte[] TmpBuff = SBStrUtils.__Global.StrToUTF8(TempStr);
					Stream.Write((byte[])TmpBuff, 0, TmpBuff.Length);
					Stream.Write((byte[])SBConstants.__Global.CRLFByteArray, 0, ((byte[])SBConstants.__Global.CRLFByteArray).Length);
					SBUtils.__Global.ReleaseArray(ref TmpBuff);
					
						i++;
				} while (!(i == tmp_0 + 1));
			}
		}

		[IndexerName("Credentials")]
		public TElSRPCredential this[int Index]
		{
			get
			{
				return GetCredential(Index);
			}
		}

		public int Count
		{
			get
			{
				return GetCount();
			}
		}

	}  // class TElSRPCredentialStore

} // namespace SBSRP
