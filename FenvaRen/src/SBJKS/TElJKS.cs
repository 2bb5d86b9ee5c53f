/*
 * Holds the entries of a Java-style key store in memory and converts them to and from its binary
 * form. Each entry has an alias, a UTC creation time, an encrypted key and a certificate chain. A
 * non-empty encrypted key marks a private-key entry; an empty one marks a trusted-certificate
 * entry with a one-element chain. Every byte read or written passes through the *ViaSha helpers,
 * which feed the running SHA-1 state FSha. The order of those calls therefore fixes the checksum,
 * and FSha must be initialised first. Keys are protected by XOR with a password-seeded SHA-1
 * keystream and carry a trailing SHA-1 check value.
 */
using System;
using System.IO;
using System.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using SBX509;
using SBPKCS12;
using SBCustomCertStorage;
using SBRSA;
using SBECDSA;
using SBMath;
using SBDSA;
using SBMD;
using SBSHA;
using SBUtils;
using SBTypes;
using SBConstants;
using SBCRL;
using SBCryptoProv;
using SBASN1;
using SBASN1Tree;
using SBRandom;
using SBBlowfish;
using SBPEM;
using SBStrUtils;
using SBPublicKeyCrypto;
using SBPKCS7;
using SBPKCS10;
using SBCryptoProvUtils;
using SBOCSPCommon;
using SBCMS;
using SBOCSPClient;

namespace SBJKS
{
	[System.Runtime.InteropServices.ComVisible(true)]
	public partial class TElJKS : SBUtils.TSBDisposableBase
	{
		
		/// <summary>
		/// The Add and Del methods resize this array to match FEntries_Count after each change.
		/// </summary>
		private TJKSEntry[] FEntries;
		
		private int FEntries_Count;
		
		/// <summary>
		/// Running SHA-1 state shared by all *ViaSha calls. Its finalised digest is the key store
		/// checksum, so nothing else may hash into it between StartSha and finalisation.
		/// </summary>
		private SBSHA.TSHA1Context FSha;
		
		private bool FIgnoreBadStorageSignature;
		
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public bool GetIsPrivateKey( int Index ) {
			byte[] VTempVariable0;
			int VTempVariable1 = 0;
			// Rejects any Index of FEntries_Count or more; for example, with 3 entries, Index 3
			// gives 4 > 3 and throws.
			if ( Index + 1 > FEntries_Count)
				throw new EElJKSError("Index out of entries count!") ;
			VTempVariable0 = FEntries[Index].EncodedKey;
			// A null or zero-length EncodedKey means a trusted-certificate entry; one or more
			// bytes means a private key.
			VTempVariable1 = (VTempVariable0 != null) ? ((System.Array)(VTempVariable0)).Length : 0 ;
			if ( VTempVariable1 > 0)
				return true;
			else
				return false;
		}

		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public int GetChainCount( int Index ) {
			SBX509.TElX509Certificate[] VTempVariable2;
			int VTempVariable3 = 0;
			if ( Index + 1 > FEntries_Count)
				throw new EElJKSError("Index out of entries count!") ;
			VTempVariable2 = FEntries[Index].Certificate_Chain;
			// A null chain counts as 0 instead of throwing.
			VTempVariable3 = (VTempVariable2 != null) ? ((System.Array)(VTempVariable2)).Length : 0 ;
			return VTempVariable3;
		}

		/// <summary>
		/// Reads one certificate record: a 2-byte big-endian type-name length, the type name, a
		/// 4-byte big-endian DER length, then the DER bytes. All parts pass through FSha. Returns 0
		/// on success and 2 when any part comes up short. Returns 6 when the type name is not
		/// "X.509", in which case the DER bytes are left unread.
		/// </summary>
		private int LoadCertFromStream( System.IO.Stream Stream, ref SBX509.TElX509Certificate Cert ) {
			int result = 0;
			byte[] Header = null;
			string Cert_Type = "";
			byte[] Content = null;
			try 
			{
				Header = new byte[ 4] ;
				int Pos = 2;
				int Count = 0;
				object VTempVariable4 = null;
				VTempVariable4 = Header;
				Count = LoadFromStreamViaSha( Stream, ref VTempVariable4, 2);
				Header = (byte[])VTempVariable4;
				if ( Count != 2)
				{
					result = 2;
					return result;
				}
				Cert_Type = "";
				// Only the first 2 of Header's 4 bytes were filled, and only those are decoded;
				// for example, 00 05 gives 5, the length of "X.509".
				int Cert_Type_Length = (int)(__Global.BEData2Int(Header, 2));
				SBUtils.__Global.SetLength(ref Header, Pos + Cert_Type_Length);
				Content = new byte[ Cert_Type_Length] ;
				object VTempVariable5 = null;
				VTempVariable5 = Content;
				Count = LoadFromStreamViaSha( Stream, ref VTempVariable5, Cert_Type_Length);
				Content = (byte[])VTempVariable5;
				if ( Count != Cert_Type_Length)
				{
					result = 2;
					return result;
				}
				SBUtils.__Global.SBMove(Content, 0, Header, Pos, Count);
				Pos = Pos + Cert_Type_Length;
				Cert_Type = SBUtils.__Global.StringOfBytes(Content);
				SBUtils.__Global.SetLength(ref Header, Pos + 4);
				SBUtils.__Global.SetLength(ref Content, 4);
				object VTempVariable6 = null;
				VTempVariable6 = Content;
				Count = LoadFromStreamViaSha( Stream, ref VTempVariable6, 4);
				Content = (byte[])VTempVariable6;
				if ( Count != 4)
				{
					result = 2;
					return result;
				}
				SBUtils.__Global.SBMove(Content, 0, Header, Pos, Count);
				Pos = Pos + 4;
				// Decodes the 4-byte DER length; for example, 00 00 03 2A gives 810.
				Cert_Type_Length = (int)(__Global.BEData2Int(Content, 4));
				Count = Cert_Type_Length;
				if ( Cert_Type == "X.509")
				{
					SBUtils.__Global.SetLength(ref Header, Pos + Count);
					SBUtils.__Global.SetLength(ref Content, Count);
					object VTempVariable7 = null;
					VTempVariable7 = Content;
					// Cert_Type_Length is reused here to hold how many DER bytes were actually
					// read.
					Cert_Type_Length = LoadFromStreamViaSha( Stream, ref VTempVariable7, Count);
					Content = (byte[])VTempVariable7;
					SBUtils.__Global.SBMove(Content, 0, Header, Pos, Cert_Type_Length);
					Pos = Pos + Count;
					if ( Count != Cert_Type_Length)
					{
						result = 2;
						return result;
					}
					Cert.LoadFromBuffer(Content, 0, Cert_Type_Length);
				}
				else
					result = 6;
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref Header);
				SBUtils.__Global.ReleaseArray(ref Content);
				SBUtils.__Global.ReleaseString(ref Cert_Type);
			}
			return result;
		}

		/// <summary>
		/// Same record layout and 0/2/6 results as LoadCertFromStream, but read from Src_Buffer
		/// starting at BufferPos. BufferPos advances past each part read, so the caller's position
		/// ends just after the record on success.
		/// </summary>
		private int LoadCertFromBuffer( byte[] Src_Buffer, int BufferSize, ref int BufferPos, ref SBX509.TElX509Certificate Cert ) {
			int result = 0;
			byte[] Header = null;
			string Cert_Type = "";
			try 
			{
				Header = new byte[ 4] ;
				int Count = 0;
				object VTempVariable8 = null;
				VTempVariable8 = Header;
				Count = LoadFromBufferViaSha( Src_Buffer, BufferSize, ref BufferPos, ref VTempVariable8, 2);
				Header = (byte[])VTempVariable8;
				if ( Count != 2)
				{
					result = 2;
					return result;
				}
				Cert_Type = "";
				int Cert_Type_Length = (int)(__Global.BEData2Int(Header, 2));
				// Header is reused as scratch and resized to each part's length before it is
				// filled.
				SBUtils.__Global.SetLength(ref Header, Cert_Type_Length);
				object VTempVariable9 = null;
				VTempVariable9 = Header;
				Count = LoadFromBufferViaSha( Src_Buffer, BufferSize, ref BufferPos, ref VTempVariable9, Cert_Type_Length);
				Header = (byte[])VTempVariable9;
				if ( Count != Cert_Type_Length)
				{
					result = 2;
					return result;
				}
				Cert_Type = SBUtils.__Global.StringOfBytes(Header);
				SBUtils.__Global.SetLength(ref Header, 4);
				object VTempVariable10 = null;
				VTempVariable10 = Header;
				Count = LoadFromBufferViaSha( Src_Buffer, BufferSize, ref BufferPos, ref VTempVariable10, 4);
				Header = (byte[])VTempVariable10;
				if ( Count != 4)
				{
					result = 2;
					return result;
				}
				Cert_Type_Length = (int)(__Global.BEData2Int(Header, 4));
				Count = Cert_Type_Length;
				if ( Cert_Type == "X.509")
				{
					SBUtils.__Global.SetLength(ref Header, Count);
					object VTempVariable11 = null;
					VTempVariable11 = Header;
					Cert_Type_Length = LoadFromBufferViaSha( Src_Buffer, BufferSize, ref BufferPos, ref VTempVariable11, Count);
					Header = (byte[])VTempVariable11;
					if ( Count != Cert_Type_Length)
					{
						result = 2;
						return result;
					}
					Cert.LoadFromBuffer(Header, 0, Count);
				}
				else
					result = 6;
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref Header);
				SBUtils.__Global.ReleaseString(ref Cert_Type);
			}
			return result;
		}

		/// <summary>
		/// Writes the record LoadCertFromStream reads: type-name length 5, "X.509", the DER length
		/// and the DER bytes, each through FSha. Returns 0, or 3 when a write reports fewer bytes
		/// than requested.
		/// </summary>
		private int SaveCertToStream( System.IO.Stream Stream, SBX509.TElX509Certificate Cert ) {
			int result = 0;
			byte[] Header = null;
			string Cert_Type = "";
			byte[] Content = null;
			try 
			{
				result = 0;
				Header = new byte[ 4] ;
				Cert_Type = "X.509";
				__Global.Int2BEData((uint)((Cert_Type != null) ? Cert_Type.Length : 0), ref Header, 2);
				int Count = SaveToStreamViaSha(Stream, ref Header, 2);
				if ( Count != 2)
				{
					result = 3;
					return result;
				}
				Content = SBUtils.__Global.BytesOfString(Cert_Type);
				Count = SaveToStreamViaSha(Stream, ref Content, (Content != null) ? ((System.Array)(Content)).Length : 0);
				if ( Count != ((Cert_Type != null) ? Cert_Type.Length : 0))
				{
					result = 3;
					return result;
				}
				// Cert.SaveToBuffer receives a 32000-byte scratch buffer with Count passed by ref;
				// the Count it leaves becomes the DER length and the number of bytes written.
				SBUtils.__Global.SetLength(ref Header, 32000);
				Count = 32000;
				Cert.SaveToBuffer(ref Header, ref Count);
				SBUtils.__Global.SetLength(ref Content, 4);
				__Global.Int2BEData((uint)Count, ref Content, 4);
				ushort Written = (ushort)SaveToStreamViaSha(Stream, ref Content, 4);
				if ( Written != 4)
				{
					result = 3;
					return result;
				}
				Written = (ushort)SaveToStreamViaSha(Stream, ref Header, Count);
				if ( Written != Count)
				{
					result = 3;
					return result;
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref Header);
				SBUtils.__Global.ReleaseArray(ref Content);
				SBUtils.__Global.ReleaseString(ref Cert_Type);
			}
			return result;
		}

		/// <summary>
		/// Buffer form of SaveCertToStream, writing at BufferPos and advancing it. DstBuffer must
		/// already have 2 + 5 + 4 + DER-length bytes free from BufferPos, which is what CertSize
		/// counts. SaveToBuffer checks the total room before calling this.
		/// </summary>
		private int SaveCertToBuffer( SBX509.TElX509Certificate Cert, ref byte[] DstBuffer, int BufferSize, ref int BufferPos ) {
			int result = 0;
			byte[] Header = null;
			string Cert_Type = "";
			byte[] Content = null;
			try 
			{
				result = 0;
				Header = new byte[ 4] ;
				Cert_Type = "X.509";
				__Global.Int2BEData((uint)((Cert_Type != null) ? Cert_Type.Length : 0), ref Header, 2);
				int Count = SaveToBufferViaSha(Header, ref DstBuffer, ref BufferPos, 2);
				if ( Count != 2)
				{
					result = 3;
					return result;
				}
				Content = SBUtils.__Global.BytesOfString(Cert_Type);
				Count = SaveToBufferViaSha(Content, ref DstBuffer, ref BufferPos, (Content != null) ? ((System.Array)(Content)).Length : 0);
				if ( Count != ((Cert_Type != null) ? Cert_Type.Length : 0))
				{
					result = 3;
					return result;
				}
				SBUtils.__Global.SetLength(ref Header, 32000);
				Count = 32000;
				Cert.SaveToBuffer(ref Header, ref Count);
				SBUtils.__Global.SetLength(ref Content, 4);
				__Global.Int2BEData((uint)Count, ref Content, 4);
				ushort Written = (ushort)SaveToBufferViaSha(Content, ref DstBuffer, ref BufferPos, 4);
				if ( Written != 4)
				{
					result = 3;
					return result;
				}
				Written = (ushort)SaveToBufferViaSha(Header, ref DstBuffer, ref BufferPos, Count);
				if ( Written != Count)
				{
					result = 3;
					return result;
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref Header);
				SBUtils.__Global.ReleaseArray(ref Content);
				SBUtils.__Global.ReleaseString(ref Cert_Type);
			}
			return result;
		}

		/// <summary>
		/// Uses a single Stream.Read, then hands the bytes to LoadFromBufferViaSha with the count
		/// actually read as the buffer size. A short read therefore returns 0 and hashes nothing,
		/// and callers treat that as error 2. Buffer must already hold at least Count bytes.
		/// </summary>
		private int LoadFromStreamViaSha( System.IO.Stream Stream, ref object Buffer, int Count ) {
			int result = 0;
			byte[] Src_Buffer = null;
			try 
			{
				SBUtils.__Global.SetLength(ref Src_Buffer, Count);
				int cnt = Stream.Read(Src_Buffer, 0, Count);
				int BufferPos = 0;
				object VTempVariable12 = null;
				VTempVariable12 = Buffer;
				result = LoadFromBufferViaSha( Src_Buffer, cnt, ref BufferPos, ref VTempVariable12, Count) ;
				Buffer = (object)VTempVariable12;
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref Src_Buffer);
			}
			return result;
		}

		/// <summary>
		/// Hashes and copies Count bytes of Buffer into a temporary array, then writes it out. The
		/// bytes enter FSha even when the write fails, and the result is then 0.
		/// </summary>
		private int SaveToStreamViaSha( System.IO.Stream Stream, ref byte[] Buffer, int Count ) {
			int result = 0;
			byte[] dest_buffer = null;
			try 
			{
				SBUtils.__Global.SetLength(ref dest_buffer, Count);
				int BufferPos = 0;
				result = SaveToBufferViaSha(Buffer, ref dest_buffer, ref BufferPos, Count);
				try 
				{
					Stream.Write(dest_buffer, 0, Count);
				}
				catch ( System.Exception E )
				{
					// DefaultExceptionHandler decides the outcome: true rethrows, while false
					// turns the failure into a 0 result.
					if (SBUtils.__Global.DefaultExceptionHandler(E))
						throw;
					result = 0;
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref dest_buffer);
			}
			return result;
		}

		/// <summary>
		/// Copies Count bytes from Src_Buffer at BufferPos into Buffer, hashes them into FSha and
		/// advances BufferPos. If fewer than Count bytes remain before BufferSize, it returns 0 and
		/// leaves BufferPos and FSha untouched; for example, BufferPos 10, Count 4 and BufferSize
		/// 12 gives 14 &gt; 12, so 0.
		/// </summary>
		private int LoadFromBufferViaSha( byte[] Src_Buffer, int BufferSize, ref int BufferPos, ref object Buffer, int Count ) {
			int result = 0;
			byte[] src_buffer = null;
			if ( BufferPos + Count > BufferSize)
				return result;
			try 
			{
				SBUtils.__Global.SetLength(ref src_buffer, Count);
				SBUtils.__Global.SBMove(Src_Buffer, BufferPos, src_buffer, 0, Count);
				SBSHA.__Global.HashSHA1(ref FSha, src_buffer, (uint)Count);
				SBUtils.__Global.SBMove(src_buffer, 0, (byte[])Buffer, 0, Count);
				BufferPos = BufferPos + Count;
				result = Count;
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref src_buffer);
			}
			return result;
		}

		/// <summary>
		/// Hashes Count bytes of Buffer into FSha and copies them to DstBuffer at BufferPos,
		/// advancing BufferPos. There is no room check here; it returns Count unless a copy throws.
		/// </summary>
		private int SaveToBufferViaSha( byte[] Buffer, ref byte[] DstBuffer, ref int BufferPos, int Count ) {
			byte[] src_buffer = null;
			try 
			{
				SBUtils.__Global.SetLength(ref src_buffer, Count);
				SBUtils.__Global.SBMove(Buffer, 0, src_buffer, 0, Count);
				SBSHA.__Global.HashSHA1(ref FSha, src_buffer, (uint)Count);
				SBUtils.__Global.SBMove(src_buffer, 0, DstBuffer, BufferPos, Count);
				BufferPos = BufferPos + Count;
				return Count;
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref src_buffer);
			}
		}

		/// <summary>
		/// Data is laid out as a 20-byte salt, the ciphertext, then a 20-byte check digest. Each
		/// 20-byte keystream block is SHA-1(Pass, previous block), starting from the salt, and is
		/// XORed into the ciphertext. The result is accepted only if SHA-1(Pass, Key) equals the
		/// trailing digest; for example, 60-byte Data gives a 20-byte Key from one block.
		/// </summary>
		private bool Decryptkey( byte[] Data, byte[] Pass, ref byte[] Key ) {
			byte[] expected = null;
			byte[] verify = null;
			byte[] temp = null;
			try 
			{
				expected = new byte[ 20] ;
				verify = new byte[ 20] ;
				temp = new byte[ 20] ;
				// Data shorter than 40 bytes makes this size negative, and the array allocation
				// throws.
				Key = new byte[ ((Data != null) ? ((System.Array)(Data)).Length : 0) - 40] ;
				SBUtils.__Global.SBMove(Data, 0, expected, 0, 20);
				SBUtils.__Global.SBMove(Data, ((Data != null) ? ((System.Array)(Data)).Length : 0) - 20, verify, 0, 20);
				int counter = 0;
				while (counter < ((Key != null) ? ((System.Array)(Key)).Length : 0))
				{
					SBSHA.TSHA1Context sha = new SBSHA.TSHA1Context();
					SBSHA.__Global.InitializeSHA1(out sha);
					SBSHA.__Global.HashSHA1(ref sha, Pass, (uint)((Pass != null) ? ((System.Array)(Pass)).Length : 0));
					SBSHA.__Global.HashSHA1(ref sha, expected, (uint)((expected != null) ? ((System.Array)(expected)).Length : 0));
					SBTypes.TMessageDigest160 dg = SBSHA.__Global.FinalizeSHA1(ref sha);
					temp = SBUtils.__Global.DigestToByteArray160(dg);
					// expected is overwritten with the new block so that the next block chains
					// from it.
					SBUtils.__Global.SBMove(temp, 0, expected, 0, 20);
					int i = 0;
					while (i < ((expected != null) ? ((System.Array)(expected)).Length : 0) && counter < ((Key != null) ? ((System.Array)(Key)).Length : 0))
					{
						Key[counter] = (byte)((uint)expected[i] ^ (uint)Data[counter + 20]);
						counter ++;
						i ++;
					}
				}
				SBSHA.TSHA1Context sha0 = new SBSHA.TSHA1Context();
				SBSHA.__Global.InitializeSHA1(out sha0);
				SBSHA.__Global.HashSHA1(ref sha0, Pass, (uint)((Pass != null) ? ((System.Array)(Pass)).Length : 0));
				SBSHA.__Global.HashSHA1(ref sha0, Key, (uint)((Key != null) ? ((System.Array)(Key)).Length : 0));
				SBTypes.TMessageDigest160 dg0 = SBSHA.__Global.FinalizeSHA1(ref sha0);
				temp = SBUtils.__Global.DigestToByteArray160(dg0);
				return SBUtils.__Global.CompareMem(verify, temp);
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref expected);
				SBUtils.__Global.ReleaseArray(ref verify);
				SBUtils.__Global.ReleaseArray(ref temp);
			}
		}

		/// <summary>
		/// Produces Key.Length + 40 bytes: a fresh random salt, Key XORed with the chained
		/// keystream described at Decryptkey, and SHA-1(Pass, Key). For example, a 100-byte key
		/// needs 5 blocks and gives 140 bytes. Because the salt is random, the same key and
		/// password encrypt differently on each call. Returns true.
		/// </summary>
		private bool Encryptkey( byte[] Key, byte[] Pass, ref byte[] Encrypted ) {
			byte[] current = null;
			SBUtils.__Global.SetLength(ref Encrypted, ((Key != null) ? ((System.Array)(Key)).Length : 0) + 40);
			SBUtils.__Global.SetLength(ref current, 20);
			SBRandom.__Global.SBRndGenerate(ref current, 20);
			SBUtils.__Global.SBMove(current, 0, Encrypted, 0, 20);
			int counter = 0;
			while (counter < ((Key != null) ? ((System.Array)(Key)).Length : 0))
			{
				SBSHA.TSHA1Context sha = new SBSHA.TSHA1Context();
				SBSHA.__Global.InitializeSHA1(out sha);
				SBSHA.__Global.HashSHA1(ref sha, Pass, (uint)((Pass != null) ? ((System.Array)(Pass)).Length : 0));
				SBSHA.__Global.HashSHA1(ref sha, current, (uint)((current != null) ? ((System.Array)(current)).Length : 0));
				SBTypes.TMessageDigest160 dg = SBSHA.__Global.FinalizeSHA1(ref sha);
				byte[] b = SBUtils.__Global.DigestToByteArray160(dg);
				SBUtils.__Global.SBMove(b, 0, current, 0, 20);
				SBUtils.__Global.ReleaseArray(ref b);
				int i = 0;
				while (i < ((current != null) ? ((System.Array)(current)).Length : 0) && counter < ((Key != null) ? ((System.Array)(Key)).Length : 0))
				{
					Encrypted[counter + 20] = (byte)((uint)current[i] ^ (uint)Key[counter]);
					counter ++;
					i ++;
				}
			}
			SBSHA.TSHA1Context sha0 = new SBSHA.TSHA1Context();
			SBSHA.__Global.InitializeSHA1(out sha0);
			SBSHA.__Global.HashSHA1(ref sha0, Pass, (uint)((Pass != null) ? ((System.Array)(Pass)).Length : 0));
			SBSHA.__Global.HashSHA1(ref sha0, Key, (uint)((Key != null) ? ((System.Array)(Key)).Length : 0));
			SBTypes.TMessageDigest160 dg0 = SBSHA.__Global.FinalizeSHA1(ref sha0);
			byte[] b0 = SBUtils.__Global.DigestToByteArray160(dg0);
			SBUtils.__Global.SBMove(b0, 0, Encrypted, ((Encrypted != null) ? ((System.Array)(Encrypted)).Length : 0) - 20, 20);
			SBUtils.__Global.ReleaseArray(ref b0);
			bool result = true;
			SBUtils.__Global.ReleaseArray(ref current);
			return result;
		}

		public TElJKS( ) : base() {
			FEntries = new TJKSEntry[ 0] ;
			// With this default, a checksum mismatch on load is accepted unless the caller turns
			// it off.
			FIgnoreBadStorageSignature = true;
		}

		/// <summary>
		/// Frees every certificate in every chain, empties each chain and then FEntries, and only
		/// then runs the base Destroy. The 1-based loop counters stop one past the length, so
		/// together they cover indexes 0 to Length - 1.
		/// </summary>
		public override void Destroy() {
			int i = 0;
			int j = 0;
			if ( FEntries != null)
			{
				i = 1;
				int stop = (FEntries != null) ? ((System.Array)(FEntries)).Length : 0;
				if ( i <= stop)
				{
					stop++;
					do 
					{
						j = 1;
						int stop0 = (FEntries[i - 1].Certificate_Chain != null) ? ((System.Array)(FEntries[i - 1].Certificate_Chain)).Length : 0;
						if ( j <= stop0)
						{
							stop0++;
							do 
							{
								FEntries[i - 1].Certificate_Chain[j - 1].Free();
								j ++;
							} 
							while (j != stop0);
						}
						SBUtils.__Global.SetLength(ref FEntries[i - 1].Certificate_Chain, 0);
						i ++;
					} 
					while (i != stop);
				}
				SBUtils.__Global.SetLength(ref FEntries, 0);
			}
			base.Destroy();
		}

		/// <summary>
		/// The password is encoded as UTF-16 big-endian before use. A false result, for example
		/// from a wrong password, still leaves Key filled with the XOR output.
		/// </summary>
		public bool GetPrivateKey( int Index, string Pass, ref byte[] Key ) {
			bool result = false;
			if ( !GetIsPrivateKey(Index))
				throw new EElJKSError("Entry is not a private key!") ;
			byte[] UniBePass = __Global.StringToUniBe(Pass);
			result = Decryptkey(FEntries[Index].EncodedKey, UniBePass, ref Key);
			SBUtils.__Global.ReleaseArray(ref UniBePass);
			return result;
		}

		/// <summary>
		/// Accepts only entries that already hold a key, so a trusted-certificate entry cannot be
		/// turned into a key entry here. An empty Key still yields a 40-byte EncodedKey, and the
		/// entry keeps counting as a private key.
		/// </summary>
		public bool SetPrivateKey( int Index, string Pass, byte[] Key ) {
			bool result = false;
			if ( !GetIsPrivateKey(Index))
				throw new EElJKSError("Entry is not a private key!") ;
			byte[] UniBePass = __Global.StringToUniBe(Pass);
			result = Encryptkey(Key, UniBePass, ref FEntries[Index].EncodedKey);
			SBUtils.__Global.ReleaseArray(ref UniBePass);
			return result;
		}

		/// <summary>
		/// Appends an entry with an empty chain, an empty alias and the current UTC time. It
		/// returns the new count, which is the new index plus one.
		/// </summary>
		public int AddPrivateKey( string Pass, byte[] Key ) {
			int result = 0;
			byte[] UniBePass = __Global.StringToUniBe(Pass);
			FEntries_Count ++;
			SBUtils.__Global.SetLength(ref FEntries, FEntries_Count);
			FEntries[FEntries_Count - 1].Certificate_Chain = new SBX509.TElX509Certificate[ 0] ;
			FEntries[FEntries_Count - 1].EncodedKey = new byte[ ((Key != null) ? ((System.Array)(Key)).Length : 0) + 40] ;
			// With an empty Key, EncodedKey is emptied, so the new entry reads as a trusted
			// certificate and the key-only methods reject it.
			if (((Key != null) ? ((System.Array)(Key)).Length : 0) == 0)
				SBUtils.__Global.SetLength(ref FEntries[FEntries_Count - 1].EncodedKey, 0);
			else
				Encryptkey(Key, UniBePass, ref FEntries[FEntries_Count - 1].EncodedKey);
			FEntries[FEntries_Count - 1].Alias = "";
			FEntries[FEntries_Count - 1].CreationDate = System.DateTime.Now;
			FEntries[FEntries_Count - 1].CreationDate = FEntries[FEntries_Count - 1].CreationDate.ToUniversalTime();
			result = FEntries_Count;
			SBUtils.__Global.ReleaseArray(ref UniBePass);
			return result;
		}

		/// <summary>
		/// Returns the certificate object held in the chain itself; the entry owns it, and Destroy
		/// frees it.
		/// </summary>
		public SBX509.TElX509Certificate GetKeyCertificate( int Index, int Cert_Index ) {
			SBX509.TElX509Certificate result = null;
			if ( !GetIsPrivateKey(Index))
				throw new EElJKSError("Entry is not a private key!") ;
			if ( Cert_Index + 1 > GetChainCount(Index))
				throw new EElJKSError("Cert number out of index!") ;
			result = FEntries[Index].Certificate_Chain[Cert_Index];
			return result;
		}

		public int AddKeyCertificate( int Index, SBX509.TElX509Certificate Cert ) {
			int result = 0;
			if ( !GetIsPrivateKey(Index))
				throw new EElJKSError("Entry is not a private key!") ;
			SBUtils.__Global.SetLength(ref FEntries[Index].Certificate_Chain, ((FEntries[Index].Certificate_Chain != null) ? ((System.Array)(FEntries[Index].Certificate_Chain)).Length : 0) + 1);
			// A new certificate is appended and Cert is cloned into it, so the chain holds its own
			// object rather than the caller's Cert.
			FEntries[Index].Certificate_Chain[((FEntries[Index].Certificate_Chain != null) ? ((System.Array)(FEntries[Index].Certificate_Chain)).Length : 0) - 1] = new SBX509.TElX509Certificate((SBUtils.TSBComponentBase)(null));
			Cert.Clone(FEntries[Index].Certificate_Chain[((FEntries[Index].Certificate_Chain != null) ? ((System.Array)(FEntries[Index].Certificate_Chain)).Length : 0) - 1], true);
			result = (FEntries[Index].Certificate_Chain != null) ? ((System.Array)(FEntries[Index].Certificate_Chain)).Length : 0;
			return result;
		}

		public void DelKeyCertificate( int Index, int Cert_Index ) {
			if ( !GetIsPrivateKey(Index))
				throw new EElJKSError("Entry is not a private key!") ;
			if ( Cert_Index + 1 > GetChainCount(Index))
				throw new EElJKSError("Cert number out of index!") ;
			// Shifts the later certificates down one slot, then shrinks the array; for example, a
			// chain of 3 with Cert_Index 0 moves slots 1 and 2 to 0 and 1 and leaves length 2.
			int orgcount = GetChainCount(Index);
			int stop = orgcount - 1;
			int i = Cert_Index + 1;
			if ( i <= stop)
			{
				stop++;
				do 
				{
					FEntries[Index].Certificate_Chain[i - 1] = FEntries[Index].Certificate_Chain[i];
					i ++;
				} 
				while (i != stop);
			}
			SBUtils.__Global.SetLength(ref FEntries[Index].Certificate_Chain, orgcount - 1);
		}

		public SBX509.TElX509Certificate GetTrustedCertificate( int Index ) {
			SBX509.TElX509Certificate result = null;
			if ( GetIsPrivateKey(Index))
				throw new EElJKSError("Entry is not a trusted certificate!") ;
			// Applies only to non-key entries that have at least one certificate, and returns the
			// first.
			if ( GetChainCount(Index) == 0)
				throw new EElJKSError("Cert number out of index!") ;
			result = FEntries[Index].Certificate_Chain[0];
			return result;
		}

		public int AddTrustedCertificate( SBX509.TElX509Certificate Cert ) {
			int result = 0;
			FEntries_Count ++;
			SBUtils.__Global.SetLength(ref FEntries, FEntries_Count);
			// A one-certificate chain and an empty EncodedKey make GetIsPrivateKey report this
			// entry as a trusted certificate.
			FEntries[FEntries_Count - 1].Certificate_Chain = new SBX509.TElX509Certificate[ 1] ;
			FEntries[FEntries_Count - 1].EncodedKey = new byte[ 0] ;
			FEntries[FEntries_Count - 1].Certificate_Chain[0] = new SBX509.TElX509Certificate((SBUtils.TSBComponentBase)(null));
			Cert.Clone(FEntries[FEntries_Count - 1].Certificate_Chain[0], true);
			FEntries[FEntries_Count - 1].Alias = "";
			FEntries[FEntries_Count - 1].CreationDate = System.DateTime.Now;
			FEntries[FEntries_Count - 1].CreationDate = FEntries[FEntries_Count - 1].CreationDate.ToUniversalTime();
			result = FEntries_Count;
			return result;
		}

		public void DelTrustedCertificate( int Index ) {
			if ( GetIsPrivateKey(Index))
				throw new EElJKSError("Entry is not a trusted certificate!") ;
			// Frees the entry's certificate before the later entries shift down over it. For
			// example, with 4 entries and Index 1, entries 2 and 3 move to 1 and 2, and the count
			// drops to 3.
			FEntries[Index].Certificate_Chain[0].Free();
			int stop = FEntries_Count - 1;
			int i = Index + 1;
			if ( i <= stop)
			{
				stop++;
				do 
				{
					FEntries[i - 1] = FEntries[i];
					i ++;
				} 
				while (i != stop);
			}
			SBUtils.__Global.SetLength(ref FEntries, FEntries_Count - 1);
			FEntries_Count --;
		}

		public string GetAlias( int Index ) {
			string result = "";
			// Index is checked only by array indexing, which throws IndexOutOfRangeException
			// outside 0 to Length - 1.
			result = FEntries[Index].Alias;
			return result;
		}

		public void SetAlias( int Index, string Alias ) {
			FEntries[Index].Alias = Alias;
		}

		public int Entries_Count 
		{
			get 
			{
				int result = 0;
				result = FEntries_Count;
				return result;
			}
		}

		/// <summary>
		/// Exposed as an indexer named PrivateKeyCert_Count; it returns the chain length of any
		/// entry, trusted-certificate entries included.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("PrivateKeyCert_Count")]
		public int this[int index] 
		{
			get 
			{
				int result = 0;
				result = GetChainCount(index);
				return result;
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		public bool get_IsPrivateKey( int Index ) {
			bool result = false;
			result = GetIsPrivateKey(Index);
			return result;
		}

		/// <summary>
		/// When false, LoadFromBuffer returns E_JKS_CHECKSUM for a checksum mismatch instead of 0.
		/// </summary>
		public bool IgnoreBadStorageSignature 
		{
			get 
			{
				return FIgnoreBadStorageSignature;
			}
			set 
			{
				FIgnoreBadStorageSignature = value;
			}
		}
	}
}
