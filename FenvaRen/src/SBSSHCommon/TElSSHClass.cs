/*
 * Shared base for SSH endpoint components. It holds the negotiation preferences: per-algorithm
 * enable flags and priorities, which SortAlgorithmsByPriority turns into ordered index lists. It
 * also holds the per-direction symmetric ciphers, an optional extra stream-cipher layer keyed from
 * a seed and password, and the channel list. Descendants implement tunnel I/O through the abstract
 * members and raise events through the Do* methods, which forward to user-assigned delegates.
 * Outgoing transport bytes leave through DoSend and the OnSend handler; incoming bytes arrive
 * through DoReceive, which drains FInSpool before asking OnReceive. The constructor enables every
 * algorithm and applies the default priority template, and Destroy frees everything the instance
 * allocated.
 */
using System;
using System.Text;
using SBSSHKeyStorage;
using System.Collections;
using System.ComponentModel;

namespace SBSSHCommon
{
	/// <summary>
	/// Abstract: descendants supply the tunnel operations declared below and drive the protocol,
	/// while this class keeps the shared state and event plumbing. Most fields are protected
	/// internal so that descendants and helpers in the same assembly can read and write them
	/// directly.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	public abstract class TElSSHClass : SBUtils.TSBControlBase, IElSSHAuthHandlerContainer
	{
		/// <summary>
		/// Set to true by DoOpenConnection and to false by DoCloseConnection; exposed read-only
		/// through Active.
		/// </summary>
		protected internal bool FActive;
		/// <summary>
		/// Both cookies are fixed 16-byte buffers allocated with the instance.
		/// </summary>
		protected internal byte[] FClientCookie = new byte[16];
		protected internal byte[] FServerCookie = new byte[16];
		/// <summary>
		/// Enable flags indexed by algorithm number. The lengths 37, 3, 19, 24 and 37 fix the valid
		/// index ranges. The constructor, SortAlgorithmsByPriority and AdjustAlgorithmPriorities
		/// hard-code the last indexes (36, 2, 18, 23, 36), so a length change must be matched in
		/// those loops and in the priority order tables.
		/// </summary>
		protected internal bool[] FEncryptionAlgorithms = new bool[37];
		protected internal bool[] FCompressionAlgorithms = new bool[3];
		protected internal bool[] FMACAlgorithms = new bool[19];
		protected internal bool[] FKexAlgorithms = new bool[24];
		protected internal bool[] FPublicKeyAlgorithms = new bool[37];
		/// <summary>
		/// Priority values parallel to the flag arrays above, same lengths and indexes; they are
		/// set by AdjustAlgorithmPriorities or the public setters and are read when
		/// SortAlgorithmsByPriority builds its sort keys.
		/// </summary>
		protected internal int[] FEncryptionAlgorithmPriorities = new int[37];
		protected internal int[] FCompressionAlgorithmPriorities = new int[3];
		protected internal int[] FMACAlgorithmPriorities = new int[19];
		protected internal int[] FKexAlgorithmPriorities = new int[24];
		protected internal int[] FPublicKeyAlgorithmPriorities = new int[37];
		/// <summary>
		/// Event delegate fields; each is combined and removed through the matching event accessor
		/// and invoked only when non-null.
		/// </summary>
		protected internal TSSHSendEvent FOnSend;
		protected internal TSSHReceiveEvent FOnReceive;
		protected internal TSSHOpenConnectionEvent FOnOpenConnection;
		protected internal TSSHCloseConnectionEvent FOnCloseConnection;
		protected internal TSSHDataEvent FOnDataDebug;
		protected internal TSSHErrorEvent FOnError;
		protected internal TSSHKeyValidateEvent FOnKeyValidate;
		protected internal SBUtils.TNotifyEvent FOnAuthenticationSuccess;
		protected internal TSSHAuthenticationFailedEvent FOnAuthenticationFailed;
		protected internal TSSHAuthenticationKeyboardEvent FOnAuthenticationKeyboard;
		protected internal TSSHAuthenticationStartEvent FOnAuthenticationStart;
		protected internal TSSHAuthenticationAttemptEvent FOnAuthenticationAttempt;
		protected internal TSSHCertificateValidateEvent FOnCertificateValidate;
		protected internal TSSHBannerEvent FOnBanner;
		protected internal SBUtils.TNotifyEvent FOnCiphersNegotiated;
		protected internal TSSHKexInitReceivedEvent FOnKexInitReceived;
		protected internal string FSoftwareName;
		protected internal string FUserName;
		protected internal string FClientUserName;
		protected internal string FClientHostName;
		protected internal string FPassword;
		protected internal bool FRequestCompression;
		protected internal bool FUseCompression;
		protected internal int FCompressionLevel;
		/// <summary>
		/// These three buffers come from the SSH memory manager in the constructor and go back to
		/// it in Destroy, so they should not be reassigned to plain new arrays.
		/// </summary>
		protected internal byte[] FInBuffer;
		protected internal byte[] FOutBuffer;
		protected internal byte[] FRecvBuffer;
		protected internal int FInBufferIndex;
		protected internal int FInBufferNeeded;
		protected internal int FInBufferOffset;
		protected internal int FInBufferDeobfuscatedBytes;
		protected internal byte[] FInBufferHeader;
		protected internal int FPaddingSize;
		/// <summary>
		/// Bytes already received but not yet handed out. DoReceive serves from here first and only
		/// calls OnReceive once it is empty.
		/// </summary>
		protected internal byte[] FInSpool;
		protected internal TSSHReceiveState FReceiveState;
		protected internal byte[] FServerNewLine;
		/// <summary>
		/// Holds the last code passed to DoError, stored before the error event fires.
		/// </summary>
		protected internal int FLastError;
		/// <summary>
		/// Ordered algorithm index lists filled by SortAlgorithmsByPriority. They contain only
		/// enabled (and, where checked, provider-supported) algorithms and are zero-length when
		/// none qualify.
		/// </summary>
		protected internal int[] FSortedEncryptionAlgorithms;
		protected internal int[] FSortedRevEncryptionAlgorithms;
		protected internal int[] FSortedCompressionAlgorithms;
		protected internal int[] FSortedRevCompressionAlgorithms;
		protected internal int[] FSortedMacAlgorithms;
		protected internal int[] FSortedRevMacAlgorithms;
		protected internal int[] FSortedKexAlgorithms;
		protected internal int[] FSortedPublicKeyAlgorithms;
		protected internal TDHParams FDHParams;
		protected internal TECDHParams FECDHParams;
		protected internal TC25519Params FC25519Params;
		protected internal TC448Params FC448Params;
		protected internal THandshakeParams FHandshakeParams;
		protected internal short FVersions;
		protected internal short FVersion;
		protected internal short FEncryptionAlgorithmSC;
		protected internal short FEncryptionAlgorithmCS;
		protected internal short FCompressionAlgorithmSC;
		protected internal short FCompressionAlgorithmCS;
		protected internal short FMacAlgorithmSC;
		protected internal short FMacAlgorithmCS;
		protected internal short FKexAlgorithm;
		protected internal short FPublicKeyAlgorithm;
		protected internal TSSH1State FSSH2State;
		protected internal TSSH2Params FSSH2Params;
		protected internal int FSSH2ClientLastMessage;
		protected internal int FSSH2ServerLastMessage;
		protected internal uint FSSH2ClientSequenceNumber;
		protected internal uint FSSH2ServerSequenceNumber;
		protected internal int FSSH2LastUserauthMethod;
		/// <summary>
		/// Two sets of input/output cipher and key objects; DoCloseConnection and Destroy free
		/// whichever of the eight are non-null.
		/// </summary>
		protected internal SBSymmetricCrypto.TElSymmetricCrypto FInputCrypto;
		protected internal SBSymmetricCrypto.TElSymmetricKeyMaterial FInputKeyMaterial;
		protected internal SBSymmetricCrypto.TElSymmetricCrypto FOutputCrypto;
		protected internal SBSymmetricCrypto.TElSymmetricKeyMaterial FOutputKeyMaterial;
		protected internal SBSymmetricCrypto.TElSymmetricCrypto FInputCrypto1;
		protected internal SBSymmetricCrypto.TElSymmetricKeyMaterial FInputKeyMaterial1;
		protected internal SBSymmetricCrypto.TElSymmetricCrypto FOutputCrypto1;
		protected internal SBSymmetricCrypto.TElSymmetricKeyMaterial FOutputKeyMaterial1;
		protected internal SBZlib.TZlibContext FSSH2CompressionCtx;
		protected internal SBZlib.TZlibContext FSSH2DecompressionCtx;
		protected internal bool FSSH2AuthenticationPassed;
		protected internal int FSSH2LastKeyIndex;
		protected internal byte[] FSSH2UserauthAlgName;
		protected internal byte[] FSSH2UserauthKeyBlob;
		protected internal uint FSSH2EnabledAuthTypes;
		protected internal byte[] FSSH2UserauthServerAlgs;
		protected internal TElSSHTunnelList FTunnelList;
		protected internal int FLastTunnelIndex;
		protected internal int FLastKeyIndex;
		protected internal ArrayList FChannels;
		protected internal int FLastChannelIndex;
		protected internal SBSSHKeyStorage.TElSSHCustomKeyStorage FKeyStorage;
		protected internal int FAuthenticationTypes;
		protected internal uint FLastAuthMask;
		protected internal int FCurrentRSAAuth;
		protected internal bool FCloseIfNoActiveTunnels;
		protected internal SBSharedResource.TElSharedResource FSharedResource;
		protected internal bool FUseUTF8;
		protected internal SBSSHKeyStorage.TElSSHCustomKeyStorage FTrustedKeys;
		protected internal SBSSHKeyStorage.TElSSHKey FServerKey;
		protected internal ArrayList FAuthHandlers;
		protected internal SBCryptoProv.TElCustomCryptoProviderManager FCryptoProviderManager;
		/// <summary>
		/// Running byte counters: DoSend adds every sent size, and DoReceive adds only what
		/// OnReceive delivers, not bytes served from FInSpool.
		/// </summary>
		protected internal long FTotalBytesSent;
		protected internal long FTotalBytesReceived;
		protected internal bool FKexActive;
		protected internal System.Text.Encoding FCustomEncoding;
		/// <summary>
		/// Charset converters created and freed together by SetRemoteCharset; ToLocal turns remote
		/// text into "unicode" and FromLocal turns "unicode" into the remote charset.
		/// </summary>
		protected internal SBChSConv.TPlConverter FRemoteEncodingToLocal;
		protected internal SBChSConv.TPlConverter FRemoteEncodingFromLocal;
		protected internal string FRemoteCharset;
		protected internal bool FObfuscateHandshake;
		protected internal bool FObfuscatePackets;
		protected internal string FObfuscationPassword;
		protected internal byte[] FObfuscationSeed;
		protected internal SBSymmetricCrypto.TElSymmetricCrypto FObfuscationInputCrypto;
		protected internal SBSymmetricCrypto.TElSymmetricKeyMaterial FObfuscationInputKey;
		protected internal SBSymmetricCrypto.TElSymmetricCrypto FObfuscationOutputCrypto;
		protected internal SBSymmetricCrypto.TElSymmetricKeyMaterial FObfuscationOutputKey;
		/// <summary>
		/// Owned clone of the first certificate handed to SavePeerCertificate; freed on replacement
		/// and in Destroy.
		/// </summary>
		protected internal SBX509.TElX509Certificate FPeerCert;
		protected internal SBCustomCertStorage.TElCustomCertStorage FCertStorage;
		protected internal SBOCSPStorage.TElOCSPResponseStorage FOCSPStorage;

		/// <summary>
		/// Priority order tables, one per category. Each lists every index of its category exactly
		/// once. AdjustAlgorithmPriorities therefore gives every algorithm a distinct value, with
		/// the entry listed first getting the largest.
		/// </summary>
		private static readonly int[] CompressionPriorityOrder = new int[] { 0, 1, 2 };
		
		private static readonly int[] EncryptionPriorityOrder = new int[] { 5, 6, 7, 18, 17, 16, 31, 32, 33, 34, 2, 3, 4, 8, 9, 10, 1,
		21, 22, 23, 24, 25, 26, 20, 27, 28, 29, 30, 13, 0, 19, 35, 11, 12, 36, 15, 14 };
		
		private static readonly int[] KexPriorityOrder = new int[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16, 
		17, 18, 19, 20, 21, 22, 23 };
		
		private static readonly int[] MacPriorityOrder = new int[] { 0, 16, 15, 14, 9, 5, 6, 7, 13, 12, 11, 10, 17, 1, 8, 2, 3,
		18, 4 };
		
		private static readonly int[] PublicKeyPriorityOrder = new int[] { 1, 0, 18, 17, 16, 15, 14, 13, 12, 11, 19, 10, 8, 3, 2, 9, 20,
		7, 6, 5, 4, 21, 22, 23, 24, 25, 26, 27, 28, 29, 30, 31, 32, 33, 34, 35, 36 };
		
		/// <summary>
		/// Asks the assigned crypto provider manager whether an algorithm/mode pair is available,
		/// and falls back to the library-wide default manager when none is assigned.
		/// </summary>
		private bool IsAlgorithmSupported(int Alg, int Mode)
		{
			bool result = default;
			if (FCryptoProviderManager == null)
			{
				result = SBCryptoProvManager.__Global.DefaultCryptoProviderManager().IsAlgorithmSupported(Alg, Mode);
			}
			else
			{
				result = FCryptoProviderManager.IsAlgorithmSupported(Alg, Mode);
			}

			return result;
		}
		
		/// <summary>
		/// Tunnel operations that each descendant must implement; the channel helpers and tunnel
		/// objects call these with the remote channel number the peer assigned.
		/// </summary>
		protected internal abstract void CloseTunnel(TElSSHTunnelConnection Tunnel, bool FlushCachedData = false);

		protected internal abstract void ConnectTunnel(TElCustomSSHTunnel Tunnel, object Data = null, TElCustomSSHTunnelParams Params = null);

		protected internal abstract void CancelTunnel(TElCustomSSHTunnel Tunnel);

		protected internal abstract void SendTunnelData(uint RemoteChannel, byte[] Buffer, int Offset, int Size);

		protected internal abstract void SendTunnelSignal(uint RemoteChannel, byte[] Signal);

		protected internal abstract void SendTunnelEOF(uint RemoteChannel);

		protected internal byte[] GenerateObfuscationKey(byte[] Data)
		{
			byte[] result = default;
			// The hash object uses the instance's crypto provider manager, which may be null.
			SBHashFunction.TElHashFunction hf = new SBHashFunction.TElHashFunction((int)(28929), (SBCryptoProv.TElCPParameters)null, FCryptoProviderManager, (SBCryptoProv.TElCustomCryptoProvider)null);
			try
			{
				// Only bytes 0..31 enter the first hash. With an empty password these are exactly
				// the 16-byte seed followed by the 16-byte direction label.
				hf.Update(Data, 0, 32);
				result = hf.Finish();
				// k starts at 5999 and is bumped to 6000 before the loop, so the do-while runs for
				// i = 0..5999, giving 6000 re-hashes after the initial one.
				int k = 5999;

				int i = 0;
				if (i <= k)
				{
					k++;

					do
					{
						hf.Reset();
						hf.Update(result);
						result = hf.Finish();
						i++;
					}
					while (i != k);
				}
			}
			finally
			{
				// The hash object is freed even if hashing throws.
				object tempObject = hf;
				SBUtils.__Global.FreeAndNil(ref tempObject);
				hf = (SBHashFunction.TElHashFunction)tempObject;
			}

			byte[] result2 = default;
			// The final digest is truncated to its first 16 bytes, so the digest length must be at
			// least 16.
			SBUtils.__Global.SetLength(ref result2, 16);
			SBUtils.__Global.SBMove(result, 0, result2, 0, 16);
			return result2;
		}

		/// <summary>
		/// Builds the per-direction keys and stream ciphers for the extra packet layer. Both peers
		/// must hold the same seed and password. The seed is extended with the password and a
		/// direction label, each direction gets a key, and the keys are swapped between roles so
		/// that one side's output cipher matches the other's input cipher.
		/// </summary>
		protected internal void InitializeObfuscation(bool Server)
		{
			TElSSHClass dd = this;
			
			if (!Server)
			{
				SBUtils.__Global.SetLength(ref FObfuscationSeed, 16);
				SBRandom.__Global.SBRndGenerate(ref FObfuscationSeed, 16);
			}

			// Works on a copy so that appending the password and labels never changes the stored
			// seed.
			byte[] seed = SBUtils.__Global.CloneArray(FObfuscationSeed);

			string tempString = FObfuscationPassword;
			int tempInt;
			if (tempString != null)
				tempInt = tempString.Length;
			else
				tempInt = 0;
			if (tempInt > 0)
			{
				byte[] pwds = SBStrUtils.__Global.StrToUTF8(FObfuscationPassword);
				byte[] tempArray1 = seed;
				int tempInt1;
				if (tempArray1 != null)
					tempInt1 = (int) (tempArray1.LongLength);
				else
					tempInt1 = 0;
						int tempVar0 = tempInt1;
				int tempInt11 = tempVar0;
				byte[] tempArray2 = pwds;
				int tempInt2;
				if (tempArray2 != null)
					tempInt2 = (int) (tempArray2.LongLength);
				else
					tempInt2 = 0;
				SBUtils.__Global.SetLength(ref seed, tempInt11 + tempInt2);
				byte[] tempArray0 = pwds;
				int tempInt0 = 0;
				byte[] tempArray11 = seed;
				int tempInt12 = tempVar0;
				byte[] tempArray3 = pwds;
				int tempInt3;
				if (tempArray3 != null)
					tempInt3 = (int) (tempArray3.LongLength);
				else
					tempInt3 = 0;
				SBUtils.__Global.SBMove(tempArray0, tempInt0, tempArray11, tempInt12, tempInt3);
			}

			// Appends the first direction label. tempVar1 records the offset where the label
			// starts so that the second label can overwrite it in place.
			byte[] w = SBUtils.__Global.BytesOfString("client_to_server");
			byte[] tempArray4 = seed;
			int tempInt4;
			if (tempArray4 != null)
				tempInt4 = (int) (tempArray4.LongLength);
			else
				tempInt4 = 0;
						int tempVar1 = tempInt4;
			int tempInt13 = tempVar1;
			byte[] tempArray5 = w;
			int tempInt5;
			if (tempArray5 != null)
				tempInt5 = (int) (tempArray5.LongLength);
			else
				tempInt5 = 0;
			SBUtils.__Global.SetLength(ref seed, tempInt13 + tempInt5);
			byte[] tempArray01 = w;
			int tempInt01 = 0;
			byte[] tempArray14 = seed;
			int tempInt14 = tempVar1;
			byte[] tempArray6 = w;
			int tempInt6;
			if (tempArray6 != null)
				tempInt6 = (int) (tempArray6.LongLength);
			else
				tempInt6 = 0;
			SBUtils.__Global.SBMove(tempArray01, tempInt01, tempArray14, tempInt14, tempInt6);

			byte[] k1 = dd.GenerateObfuscationKey(seed);
			// Overwrites the label at the same offset without resizing; this works because both
			// labels are 16 bytes long, so the seed length and layout stay the same for the second
			// key.
			w = SBUtils.__Global.BytesOfString("server_to_client");
			byte[] tempArray02 = w;
			int tempInt02 = 0;
			byte[] tempArray15 = seed;
			int tempInt15 = tempVar1;
			byte[] tempArray7 = w;
			int tempInt7;
			if (tempArray7 != null)
				tempInt7 = (int) (tempArray7.LongLength);
			else
				tempInt7 = 0;
			SBUtils.__Global.SBMove(tempArray02, tempInt02, tempArray15, tempInt15, tempInt7);

			byte[] k2 = dd.GenerateObfuscationKey(seed);

			FObfuscationInputKey = new SBSymmetricCrypto.TElSymmetricKeyMaterial((SBCryptoProv.TElCustomCryptoProvider) null);
			FObfuscationOutputKey = new SBSymmetricCrypto.TElSymmetricKeyMaterial((SBCryptoProv.TElCustomCryptoProvider) null);

			// Server reads with the client_to_server key and writes with the server_to_client key;
			// the client does the reverse, so each direction uses one key on both ends.
			if (Server)
			{
				FObfuscationInputKey.Key = k1;
				FObfuscationOutputKey.Key = k2;
			}
			else
			{
				FObfuscationInputKey.Key = k2;
				FObfuscationOutputKey.Key = k1;
			}

			SBSymmetricCrypto.TElSymmetricCryptoFactory scf = new SBSymmetricCrypto.TElSymmetricCryptoFactory();
			try
			{
				scf.CryptoProviderManager = FCryptoProviderManager;
				// Both directions use the same algorithm constant and default mode, created
				// through a factory bound to the instance's provider manager; the factory itself
				// is freed in the finally block.
				FObfuscationInputCrypto = scf.CreateInstance((int) (28673), SBSymmetricCrypto.TSBSymmetricCryptoMode.cmDefault);
				FObfuscationOutputCrypto = scf.CreateInstance((int) (28673), SBSymmetricCrypto.TSBSymmetricCryptoMode.cmDefault);

				FObfuscationInputCrypto.KeyMaterial = FObfuscationInputKey;
				FObfuscationOutputCrypto.KeyMaterial = FObfuscationOutputKey;

				// Input side is set for decryption and output side for encryption; the ciphers
				// keep their state between calls, so bytes must pass through them in stream order.
				FObfuscationInputCrypto.InitializeDecryption();
				FObfuscationOutputCrypto.InitializeEncryption();
			}
			finally
			{
				object tempObject = scf;
				SBUtils.__Global.FreeAndNil(ref tempObject);
				scf = (SBSymmetricCrypto.TElSymmetricCryptoFactory)tempObject;
			}

			// Packet processing is switched on only after both ciphers are ready.
			FObfuscatePackets = true;
		}

		/// <summary>
		/// Decrypts Size bytes of Data starting at Index in place: the cipher writes into a
		/// temporary array, which is then copied back over the same range. The cipher keeps its
		/// state, so every incoming byte must pass exactly once and in arrival order.
		/// </summary>
		protected internal void DeobfuscateInput(byte[] Data, int Index, int Size)
		{
			byte[] o = null;
			SBUtils.__Global.SetLength(ref o, Size);
			int osz = Size;
			FObfuscationInputCrypto.DecryptUpdate(Data, Index, Size, ref o, 0, ref osz);
			SBUtils.__Global.SBMove(o, 0, Data, Index, Size);
		}

		/// <summary>
		/// In-place counterpart for outgoing bytes. As with input, each byte must be passed once
		/// and in send order, or the peer's cipher state falls out of step.
		/// </summary>
		protected internal void ObfuscateOutput(byte[] Data, int Index, int Size)
		{
			byte[] o = null;
			SBUtils.__Global.SetLength(ref o, Size);
			int osz = Size;
			FObfuscationOutputCrypto.EncryptUpdate(Data, Index, Size, ref o, 0, ref osz);
			SBUtils.__Global.SBMove(o, 0, Data, Index, Size);
		}

		/// <summary>
		/// Frees the two extra ciphers and their key material and turns packet processing off. Each
		/// key is freed only inside the check of its cipher, so a repeated call finds nulls and
		/// only clears the flag.
		/// </summary>
		protected internal void FinalizeObfuscation()
		{
			object tempObject;
			if (FObfuscationInputCrypto != null)
			{
				tempObject = FObfuscationInputCrypto;
				SBUtils.__Global.FreeAndNil(ref tempObject);
				FObfuscationInputCrypto = (SBSymmetricCrypto.TElSymmetricCrypto)tempObject;
				tempObject = FObfuscationInputKey;
				SBUtils.__Global.FreeAndNil(ref tempObject);
				FObfuscationInputKey = (SBSymmetricCrypto.TElSymmetricKeyMaterial)tempObject;
			}

			if (FObfuscationOutputCrypto != null)
			{
				tempObject = FObfuscationOutputCrypto;
				SBUtils.__Global.FreeAndNil(ref tempObject);
				FObfuscationOutputCrypto = (SBSymmetricCrypto.TElSymmetricCrypto)tempObject;
				tempObject = FObfuscationOutputKey;
				SBUtils.__Global.FreeAndNil(ref tempObject);
				FObfuscationOutputKey = (SBSymmetricCrypto.TElSymmetricKeyMaterial)tempObject;
			}

			FObfuscatePackets = false;
		}

		/// <summary>
		/// Replaces FPeerCert with a clone of the first certificate in CertStorage. An empty
		/// storage leaves FPeerCert null. CertStorage itself must not be null.
		/// </summary>
		protected internal void SavePeerCertificate(SBCustomCertStorage.TElCustomCertStorage CertStorage)
		{
			object tempObject;
			if (FPeerCert != null)
			{
				tempObject = FPeerCert;
				SBUtils.__Global.FreeAndNil(ref tempObject);
				FPeerCert = (SBX509.TElX509Certificate)tempObject;
			}
			
			if (CertStorage.Count > 0)
			{
				FPeerCert = new SBX509.TElX509Certificate(null);
				CertStorage[0].Clone(FPeerCert, true);
			}

		}

		/// <summary>
		/// Maps an SSH disconnect reason code to this library's error number. Codes 1..15 map to
		/// 100 plus the code, except 4, which maps to 110. Any other code also yields 110; for
		/// example reason 7 gives 107 and reason 99 gives 110.
		/// </summary>
		protected internal int TranslateDisconnectReasonCodeToErrorCode(int ReasonCode)
		{
			switch (ReasonCode)
			{
				case 1:
					return 101;
				case 2:
					return 102;
				case 3:
					return 103;
				case 4:
					return 110;
				case 5:
					return 105;
				case 6:
					return 106;
				case 7:
					return 107;
				case 8:
					return 108;
				case 9:
					return 109;
				case 10:
					return 110;
				case 11:
					return 111;
				case 12:
					return 112;
				case 13:
					return 113;
				case 14:
					return 114;
				case 15:
					return 115;
			}

			return 110;
		}

		/// <summary>
		/// Turns a string into wire bytes by passing the UTF-8 flag, custom encoding and
		/// remote-charset converter to the shared helper; DecodeString does the reverse with the
		/// opposite converter.
		/// </summary>
		protected internal byte[] EncodeString(string S)
		{
			return __Global.SSHEncodeString(S, FUseUTF8, FCustomEncoding, FRemoteEncodingFromLocal);
		}

		protected internal string DecodeString(byte[] Buf)
		{
			return __Global.SSHDecodeString(Buf, FUseUTF8, FCustomEncoding, FRemoteEncodingToLocal);
		}

		/// <summary>
		/// Rebuilds the FSorted* index lists from the current flags and priorities. For each
		/// category it collects an (index, priority) helper for every usable algorithm, sorts the
		/// helpers with TSSHCipherSortFuncClass and copies the indexes out. Call it after changing
		/// any flag, priority or the provider manager, since later lookups read only the sorted
		/// arrays.
		/// </summary>
		protected internal void SortAlgorithmsByPriority()
		{
			TElSSHClass ims = this;
			ArrayList plist = new ArrayList();
			try
			{
				int tempInt0 = 36;
				int tempInt1 = 0;
				if (tempInt1 <= tempInt0)
				{
					tempInt0++;

					do
					{
						// ims[...] is the EncryptionAlgorithms indexer, i.e. the enable flag. The
						// algorithm must also be supported in its specific cipher mode, taken from
						// the parallel conversion tables.
						if (ims[(short)tempInt1] && ims.IsAlgorithmSupported(SBSSHConstants.__Global.SSH2CipherConversionTable[tempInt1],
							SBSSHConstants.__Global.SSH2CipherModeConversionTable[tempInt1]))
						{
							plist.Add(new TElSSHCipherSortHelper(tempInt1, FEncryptionAlgorithmPriorities[tempInt1]));
						}

						tempInt1++;
					}
					while (tempInt1 != tempInt0);
				}

				// The final order comes entirely from TSSHCipherSortFuncClass comparing the stored
				// priorities.
				plist.Sort(new TSSHCipherSortFuncClass());

				// Both arrays are resized to the number of qualifying algorithms and may be
				// zero-length; the loop below is then skipped because the upper bound is -1.
				SBUtils.__Global.SetLength(ref FSortedEncryptionAlgorithms, plist.Count);
				SBUtils.__Global.SetLength(ref FSortedRevEncryptionAlgorithms, plist.Count);
				
				tempInt0 = plist.Count - 1;
				tempInt1 = 0;
				if (tempInt1 <= tempInt0)
				{
					tempInt0++;

					do
					{
						FSortedEncryptionAlgorithms[tempInt1] = (plist[tempInt1] as TElSSHCipherSortHelper).FIndex;
						FSortedRevEncryptionAlgorithms[tempInt1] = (plist[tempInt1] as TElSSHCipherSortHelper).FIndex;
						tempInt1++;
					}
					while (tempInt1 != tempInt0);
				}

				// The same list is cleared and reused for the next category, and is freed once in
				// the finally block.
				plist.Clear();
				
				tempInt0 = 18;
				tempInt1 = 0;
				if (tempInt1 <= tempInt0)
				{
					tempInt0++;

					do
					{
						// MACs are checked against the provider with mode 0 rather than a
						// per-algorithm mode.
						if (ims.get_MacAlgorithms((short)tempInt1) && ims.IsAlgorithmSupported(SBSSHConstants.__Global.SSH2MacConversionTable[tempInt1], 0))
						{
							plist.Add(new TElSSHCipherSortHelper(tempInt1, FMACAlgorithmPriorities[tempInt1]));
						}

						tempInt1++;
					}
					while (tempInt1 != tempInt0);
				}

				plist.Sort(new TSSHCipherSortFuncClass());

				SBUtils.__Global.SetLength(ref FSortedMacAlgorithms, plist.Count);
				SBUtils.__Global.SetLength(ref FSortedRevMacAlgorithms, plist.Count);
				
				tempInt0 = plist.Count - 1;
				tempInt1 = 0;
				if (tempInt1 <= tempInt0)
				{
					tempInt0++;

					do
					{
						FSortedMacAlgorithms[tempInt1] = (plist[tempInt1] as TElSSHCipherSortHelper).FIndex;
						FSortedRevMacAlgorithms[tempInt1] = (plist[tempInt1] as TElSSHCipherSortHelper).FIndex;
						tempInt1++;
					}
					while (tempInt1 != tempInt0);
				}

				plist.Clear();
				
				tempInt0 = 2;
				tempInt1 = 0;
				if (tempInt1 <= tempInt0)
				{
					tempInt0++;

					do
					{
						// Compression and key exchange entries are filtered only by their enable
						// flags, with no provider support check.
						if (ims.get_CompressionAlgorithms((short)tempInt1))
						{
							plist.Add(new TElSSHCipherSortHelper(tempInt1, FCompressionAlgorithmPriorities[tempInt1]));
						}

						tempInt1++;
					}
					while (tempInt1 != tempInt0);
				}

				plist.Sort(new TSSHCipherSortFuncClass());

				SBUtils.__Global.SetLength(ref FSortedCompressionAlgorithms, plist.Count);
				SBUtils.__Global.SetLength(ref FSortedRevCompressionAlgorithms, plist.Count);
				
				tempInt0 = plist.Count - 1;
				tempInt1 = 0;
				if (tempInt1 <= tempInt0)
				{
					tempInt0++;

					do
					{
						FSortedCompressionAlgorithms[tempInt1] = (plist[tempInt1] as TElSSHCipherSortHelper).FIndex;
						FSortedRevCompressionAlgorithms[tempInt1] = (plist[tempInt1] as TElSSHCipherSortHelper).FIndex;
						tempInt1++;
					}
					while (tempInt1 != tempInt0);
				}

				plist.Clear();
				
				tempInt0 = 23;
				tempInt1 = 0;
				if (tempInt1 <= tempInt0)
				{
					tempInt0++;

					do
					{
						if (ims.get_KexAlgorithms((short)tempInt1))
						{
							plist.Add(new TElSSHCipherSortHelper(tempInt1, FKexAlgorithmPriorities[tempInt1]));
						}

						tempInt1++;
					}
					while (tempInt1 != tempInt0);
				}

				plist.Sort(new TSSHCipherSortFuncClass());

				SBUtils.__Global.SetLength(ref FSortedKexAlgorithms, plist.Count);
				
				tempInt0 = plist.Count - 1;
				tempInt1 = 0;
				if (tempInt1 <= tempInt0)
				{
					tempInt0++;

					do
					{
						FSortedKexAlgorithms[tempInt1] = (plist[tempInt1] as TElSSHCipherSortHelper).FIndex;
						tempInt1++;
					}
					while (tempInt1 != tempInt0);
				}

				plist.Clear();
				
				tempInt0 = 36;
				tempInt1 = 0;
				if (tempInt1 <= tempInt0)
				{
					tempInt0++;

					do
					{
						// Public key algorithms are checked through their own conversion table
						// with mode 0.
						if (ims.get_PublicKeyAlgorithms((short)tempInt1) && ims.IsAlgorithmSupported(SBSSHConstants.__Global.SSH2PublicKeyConversionTable[tempInt1],
							0))
						{
							plist.Add(new TElSSHCipherSortHelper(tempInt1, FPublicKeyAlgorithmPriorities[tempInt1]));
						}

						tempInt1++;
					}
					while (tempInt1 != tempInt0);
				}

				plist.Sort(new TSSHCipherSortFuncClass());
				
				SBUtils.__Global.SetLength(ref FSortedPublicKeyAlgorithms, plist.Count);
				
				tempInt0 = plist.Count - 1;
				tempInt1 = 0;
				if (tempInt1 <= tempInt0)
				{
					tempInt0++;

					do
					{
						FSortedPublicKeyAlgorithms[tempInt1] = (plist[tempInt1] as TElSSHCipherSortHelper).FIndex;
						tempInt1++;
					}
					while (tempInt1 != tempInt0);
				}

				plist.Clear();
			}
			finally
			{
				object tempObject = plist;
				SBUtils.__Global.FreeAndNil(ref tempObject);
				plist = (ArrayList)tempObject;
			}
		}
		
		/// <summary>
		/// Creates a new, unkeyed cipher object for a negotiated encryption index, using the
		/// factory bound to the provider manager. Some index groups share one algorithm constant,
		/// and CBC versus CTR indexes share constants but differ in mode. The caller owns and must
		/// free the result.
		/// </summary>
		protected internal SBSymmetricCrypto.TElSymmetricCrypto SSH2GetSymmetricCrypto(int Algorithm)
		{
			SBSymmetricCrypto.TElSymmetricCryptoFactory scf = new SBSymmetricCrypto.TElSymmetricCryptoFactory();
			SBSymmetricCrypto.TElSymmetricCrypto tempResult;
			try
			{
				scf.CryptoProviderManager = FCryptoProviderManager;	

				try
				{
					switch (Algorithm)
					{
						case 0:
							tempResult = scf.CreateInstance((int)(28675), SBSymmetricCrypto.TSBSymmetricCryptoMode.cmCBC);
							break;
						case 1:
							tempResult = scf.CreateInstance((int)(28688), SBSymmetricCrypto.TSBSymmetricCryptoMode.cmCBC);
							break;
						case 2:
						case 3:
						case 4:
							tempResult = scf.CreateInstance((int)(28689), SBSymmetricCrypto.TSBSymmetricCryptoMode.cmCBC);
							break;
						case 5:
							tempResult = scf.CreateInstance((int)(28679), SBSymmetricCrypto.TSBSymmetricCryptoMode.cmCBC);
							break;
						case 6:
							tempResult = scf.CreateInstance((int)(28678), SBSymmetricCrypto.TSBSymmetricCryptoMode.cmCBC);
							break;
						case 7:
							tempResult = scf.CreateInstance((int)(28677), SBSymmetricCrypto.TSBSymmetricCryptoMode.cmCBC);
							break;
						case 8:
						case 9:
						case 10:
							tempResult = scf.CreateInstance((int)(28693), SBSymmetricCrypto.TSBSymmetricCryptoMode.cmCBC);
							break;
						case 11:
							tempResult = scf.CreateInstance((int)(28673), SBSymmetricCrypto.TSBSymmetricCryptoMode.cmDefault);
							break;
						case 12:
							tempResult = scf.CreateInstance((int)(28692), SBSymmetricCrypto.TSBSymmetricCryptoMode.cmCBC);
							break;
						case 13:
							tempResult = scf.CreateInstance((int)(28691), SBSymmetricCrypto.TSBSymmetricCryptoMode.cmCBC);
							break;
						case 15:
							tempResult = scf.CreateInstance((int)(28674), SBSymmetricCrypto.TSBSymmetricCryptoMode.cmCBC);
							break;
						case 16:
							tempResult = scf.CreateInstance((int)(28677), SBSymmetricCrypto.TSBSymmetricCryptoMode.cmCTR);
							break;
						case 17:
							tempResult = scf.CreateInstance((int)(28678), SBSymmetricCrypto.TSBSymmetricCryptoMode.cmCTR);
							break;
						case 18:
							tempResult = scf.CreateInstance((int)(28679), SBSymmetricCrypto.TSBSymmetricCryptoMode.cmCTR);
							break;
						case 19:
							tempResult = scf.CreateInstance((int)(28675), SBSymmetricCrypto.TSBSymmetricCryptoMode.cmCTR);
							break;
						case 20:
							tempResult = scf.CreateInstance((int)(28688), SBSymmetricCrypto.TSBSymmetricCryptoMode.cmCTR);
							break;
						case 21:
						case 22:
						case 23:
							tempResult = scf.CreateInstance((int)(28689), SBSymmetricCrypto.TSBSymmetricCryptoMode.cmCTR);
							break;
						case 24:
						case 25:
						case 26:
							tempResult = scf.CreateInstance((int)(28693), SBSymmetricCrypto.TSBSymmetricCryptoMode.cmCTR);
							break;
						case 27:
							tempResult = scf.CreateInstance((int)(28692), SBSymmetricCrypto.TSBSymmetricCryptoMode.cmCTR);
							break;
						case 28:
							tempResult = scf.CreateInstance((int)(28691), SBSymmetricCrypto.TSBSymmetricCryptoMode.cmCTR);
							break;
						case 29:
						case 30:
							// Indexes 29 and 30 build the RC4-type object directly and skip 1536
							// bytes of keystream before use.
							tempResult = new SBSymmetricCrypto.TElRC4SymmetricCrypto((int)(28673),
								SBSymmetricCrypto.TSBSymmetricCryptoMode.cmDefault, FCryptoProviderManager, null);
							(tempResult as SBSymmetricCrypto.TElRC4SymmetricCrypto).SkipKeystreamBytes = 1536;
							break;
						case 31:
						case 33:
							// GCM indexes use a 16-byte tag; 31/33 and 32/34 share one
							// construction each.
							tempResult = scf.CreateInstance((int)(28677), SBSymmetricCrypto.TSBSymmetricCryptoMode.cmGCM);
							tempResult.TagSize = 16;
							break;
						case 32:
						case 34:
							tempResult = scf.CreateInstance((int)(28679), SBSymmetricCrypto.TSBSymmetricCryptoMode.cmGCM);
							tempResult.TagSize = 16;
							break;
						case 35:
						case 36:
							// ChaCha20-Poly1305 is created from two algorithm constants in AEAD
							// mode with a 16-byte tag.
							tempResult = scf.CreateInstance((int)(28708), (int)(29462),
								SBSymmetricCrypto.TSBSymmetricCryptoMode.cmAEADChaCha20Poly1305);
							tempResult.TagSize = 16;
							break;
						// Index 14 and anything outside 0..36 have no case and return null, so
						// callers must check for null.
						default:
							tempResult = null;
							break;
					}

					if (tempResult != null)
					{
						// Padding is turned off for every cipher built here, so callers must pass
						// whole blocks for the block modes.
						tempResult.Padding = SBSymmetricCrypto.TSBSymmetricCipherPadding.cpNone;
					}
				}
				finally
				{
					object tempObject = scf;
					SBUtils.__Global.FreeAndNil(ref tempObject);
					scf = (SBSymmetricCrypto.TElSymmetricCryptoFactory)tempObject;
				}
			}
			catch (System.Exception E)
			{
				// Any failure, including while creating the factory, goes to the global handler;
				// if it asks for a rethrow the exception propagates, otherwise the method returns
				// null.
				if (SBUtils.__Global.DefaultExceptionHandler(E))
					throw;
				tempResult = null;
			}

			return tempResult;
		}

		/// <summary>
		/// Builds a standalone ChaCha20-Poly1305 AEAD object with a 16-byte tag and no padding,
		/// bound to the instance's provider manager; errors follow the same handler-or-null path as
		/// SSH2GetSymmetricCrypto.
		/// </summary>
		protected internal SBSymmetricCrypto.TElSymmetricCrypto SSH2GetChaCha20SymmetricCrypto()
		{
			SBSymmetricCrypto.TElSymmetricCryptoFactory scf = new SBSymmetricCrypto.TElSymmetricCryptoFactory();
			SBSymmetricCrypto.TElSymmetricCrypto tempResult;
			try
			{
				scf.CryptoProviderManager = FCryptoProviderManager;

				try
				{
					tempResult = scf.CreateInstance((int)(28708),
						SBSymmetricCrypto.TSBSymmetricCryptoMode.cmAEADChaCha20Poly1305);
					tempResult.TagSize = 16;

					if (tempResult != null)
					{
						tempResult.Padding = SBSymmetricCrypto.TSBSymmetricCipherPadding.cpNone;
					}
				}
				finally
				{
					object tempObject = scf;
					SBUtils.__Global.FreeAndNil(ref tempObject);
					scf = (SBSymmetricCrypto.TElSymmetricCryptoFactory)tempObject;
				}
			}
			catch (System.Exception E)
			{
				if (SBUtils.__Global.DefaultExceptionHandler(E))
					throw;
				tempResult = null;
			}

			return tempResult;
		}

		/// <summary>
		/// Maps a MAC algorithm index to the algorithm constant for its keyed hash. Several indexes
		/// share a constant, for example 8, 9 and 14. Unlisted indexes (4, 16, 17 and anything
		/// outside 0..18) return the 32767 value from the default branch.
		/// </summary>
		protected internal int SSH2GetHMACAlgorithmConstant(int Algorithm)
		{
			int tempResult;
			switch (Algorithm)
			{
				case 0:
				case 1:
					tempResult = (int) (29441);
					break;
				case 2:
				case 3:
					tempResult = (int) (29446);
					break;
				case 5:
				case 6:
				case 7:
					tempResult = (int) (29447);
					break;
				case 8:
				case 9:
					tempResult = (int) (29443);
					break;
				case 10:
					tempResult = (int) (29456);
					break;
				case 11:
					tempResult = (int) (29457);
					break;
				case 12:
					tempResult = (int) (29458);
					break;
				case 13:
					tempResult = (int) (29459);
					break;
				case 14:
					tempResult = (int) (29443);
					break;
				case 15:
					tempResult = (int) (29445);
					break;
				case 18:
					tempResult = (int) (29462);
					break;
				default:
					tempResult = (int) (32767);
					break;
			}

			return tempResult;
		}

		/// <summary>
		/// Switches remote text conversion. An empty or null value frees both converters and clears
		/// FRemoteCharset, so the UTF-8 flag and custom encoding decide encoding again. A non-empty
		/// value creates the converter pair if needed and points its remote side at the named
		/// charset.
		/// </summary>
		protected internal void SetRemoteCharset(string Value)
		{
			int tempInt;
			string tempString = Value;
			if (Value != null)
				tempInt = tempString.Length;
			else
				tempInt = 0;
			if (tempInt == 0)
			{
				// The converters are created and freed only as a pair, so checking one of them is
				// enough to free both.
				if (FRemoteEncodingToLocal != null)
				{
					object tempObject = FRemoteEncodingToLocal;
					SBUtils.__Global.FreeAndNil(ref tempObject);
					FRemoteEncodingToLocal = (SBChSConv.TPlConverter)tempObject;
					tempObject = FRemoteEncodingFromLocal;
					SBUtils.__Global.FreeAndNil(ref tempObject);
					FRemoteEncodingFromLocal = (SBChSConv.TPlConverter)tempObject;
				}

				FRemoteCharset = "";

			}
			else
			{
				// On first use the local side of each converter is fixed to "unicode"; later calls
				// change only the remote side.
				if (FRemoteEncodingToLocal == null)
				{
					FRemoteEncodingToLocal = new SBChSConv.TPlConverter();
					FRemoteEncodingFromLocal = new SBChSConv.TPlConverter();
					FRemoteEncodingToLocal.DstCharsetName = "unicode";
					FRemoteEncodingFromLocal.SrcCharsetName = "unicode";
				}

				FRemoteCharset = Value;

				FRemoteEncodingToLocal.SrcCharsetName = Value;
				FRemoteEncodingFromLocal.DstCharsetName = Value;

			}
		}

		protected internal TElSSHTunnelList GetTunnelList()
		{
			return FTunnelList;
		}

		/// <summary>
		/// Besides storing the list, gives it a back-reference to this instance; assigning null
		/// only clears the field.
		/// </summary>
		protected internal void SetTunnelList(TElSSHTunnelList Value)
		{
			FTunnelList = Value;
			if (FTunnelList != null)
			{
				FTunnelList.FSSHClass = this;
			}
		}

		protected internal SBSSHKeyStorage.TElSSHCustomKeyStorage GetKeyStorage()
		{
			return FKeyStorage;
		}

		protected internal void SetKeyStorage(SBSSHKeyStorage.TElSSHCustomKeyStorage Storage)
		{
			FKeyStorage = Storage;
		}

		protected internal SBCustomCertStorage.TElCustomCertStorage GetCertStorage()
		{
			return FCertStorage;
		}

		protected internal void SetCertStorage(SBCustomCertStorage.TElCustomCertStorage Storage)
		{
			FCertStorage = Storage;
		}

		protected internal SBOCSPStorage.TElOCSPResponseStorage GetOCSPStorage()
		{
			return FOCSPStorage;
		}

		protected internal void SetOCSPStorage(SBOCSPStorage.TElOCSPResponseStorage Storage)
		{
			FOCSPStorage = Storage;
		}

		/// <summary>
		/// Stores the reference only when it differs; the storage is not copied, so later changes
		/// by the caller are seen by DoKeyValidate.
		/// </summary>
		protected internal void SetTrustedKeys(SBSSHKeyStorage.TElSSHCustomKeyStorage Value)
		{
			if ((object)FTrustedKeys != (object)Value)
			{
				FTrustedKeys = Value;
			}
		}

		protected internal void SetCryptoProviderManager(SBCryptoProv.TElCustomCryptoProviderManager Value)
		{
			FCryptoProviderManager = Value;
		}

		/// <summary>
		/// True for algorithm indexes 17 through 21 and false for all others.
		/// </summary>
		protected internal bool ECDSACheckAlgorithm(int Alg)
		{
			bool result = !((Alg == 21 || Alg == 17) || Alg == 18 || Alg == 19) && Alg != 20 ? false : true;
			return result;
		}
		
		/// <summary>
		/// True for indexes 21 through 36; for example 22 and 30 are true, while 20 and 37 are
		/// false.
		/// </summary>
		protected internal bool IsNewX509Algorithm(int Alg)
		{
			bool result = (Alg != 21 && Alg != 22 && Alg != 23) && (Alg < 24 || Alg > 36) ? false : true;
			return result;
		}

		/// <summary>
		/// Adds indexes 2 and 3 to the IsNewX509Algorithm range, so it returns true for 2, 3 and
		/// 21..36.
		/// </summary>
		protected internal bool IsX509Algorithm(int Alg)
		{
			TElSSHClass thisObj = this;
			
			bool result = !thisObj.IsNewX509Algorithm((int) (Alg)) && Alg != 2 && Alg != 3 ? false : true;
			return result;
		}

		/// <summary>
		/// Serializes a certificate chain and OCSP responses into one blob. The layout is a 32-bit
		/// certificate count, the key's own certificate and each CertStorage certificate as SSH
		/// strings, then a 32-bit OCSP count and each response as a string. With 2 stored
		/// certificates and 1 response, the count is 3, three strings follow, then the count 1 and
		/// one string.
		/// </summary>
		protected internal byte[] SaveCertsAndOCSPs(SBSSHKeyStorage.TElSSHKey Key)
		{
			TElSSHClass ls = this;
			byte[] result = null;
			byte[] tempResult;
			// The count is one more than the storage size because the key's own certificate is
			// always written first; with no storage it is 1.
			if (ls.CertStorage != null)
			{
				tempResult = SBUtils.__Global.GetBytes32((uint) (ls.CertStorage.Count + 1));
			}
			else
			{
				tempResult = SBUtils.__Global.GetBytes32((uint)(1));
			}

			// Key.Certificate must be non-null, since its binary is written unconditionally.
			byte[] tempArray1 = SBSSHUtils.__Global.WriteString(Key.Certificate.CertificateBinary, false);
			tempResult = SBUtils.__Global.SBConcatArrays(tempResult, tempArray1);
			SBUtils.__Global.ReleaseArray(ref tempArray1);
			
			int tempInt0, tempInt1;
			if (ls.CertStorage != null)
			{
				tempInt0 = ls.CertStorage.Count - 1;
				tempInt1 = 0;
				if (tempInt1 <= tempInt0)
				{
					tempInt0++;

					do
					{
						tempArray1 = SBSSHUtils.__Global.WriteString(ls.CertStorage[tempInt1].CertificateBinary, false);
						tempResult = SBUtils.__Global.SBConcatArrays(tempResult, tempArray1);
						SBUtils.__Global.ReleaseArray(ref tempArray1);
						tempInt1++;
					}
					while (tempInt1 != tempInt0);
				}
			}

			if (ls.OCSPStorage != null)
			{
				tempArray1 = SBUtils.__Global.GetBytes32((uint) (ls.OCSPStorage.Count));
			}
			else
			{
				tempArray1 = SBUtils.__Global.GetBytes32((uint)(0));
			}

			tempResult = SBUtils.__Global.SBConcatArrays(tempResult, tempArray1);
			SBUtils.__Global.ReleaseArray(ref tempArray1);

			if (ls.OCSPStorage != null)
			{
				tempInt0 = ls.OCSPStorage.Count - 1;
				tempInt1 = 0;
				if (tempInt1 <= tempInt0)
				{
					tempInt0++;

					do
					{
						// The first Save runs against a zero-length buffer, and its size output
						// sizes the buffer for the second Save; the final SetLength trims the
						// buffer to the reported size.
						int tempInt2 = 0;
						SBUtils.__Global.SetLength(ref result, tempInt2);
						ls.OCSPStorage[tempInt1].Save(ref result, 0, ref tempInt2);
						SBUtils.__Global.SetLength(ref result, tempInt2);
						ls.OCSPStorage[tempInt1].Save(ref result, 0, ref tempInt2);
						SBUtils.__Global.SetLength(ref result, tempInt2);
						tempArray1 = SBSSHUtils.__Global.WriteString(result, false);
						tempResult = SBUtils.__Global.SBConcatArrays(tempResult, tempArray1);
						// The per-response scratch buffer is released each pass, so result is
						// reused from empty in the next iteration.
						SBUtils.__Global.ReleaseArrays(ref tempArray1, ref result);

						tempInt1++;
					}
					while (tempInt1 != tempInt0);
				}
			}

			return tempResult;
		}

		/// <summary>
		/// Converts a curve number 0..12 into algorithm index 24..36 by adding 24, which is the
		/// same range IsNewX509Algorithm accepts. Any other value throws EElSSHError.
		/// </summary>
		protected internal int SSHCurveIDToAlgID(int N)
		{
			switch (N)
			{
				case 0:
					return 24;
				case 1:
					return 25;
				case 2:
					return 26;
				case 3:
					return 27;
				case 4:
					return 28;
				case 5:
					return 29;
				case 6:
					return 30;
				case 7:
					return 31;
				case 8:
					return 32;
				case 9:
					return 33;
				case 10:
					return 34;
				case 11:
					return 35;
				case 12:
					return 36;
				default:
					throw new EElSSHError("Unsupported ECDSA curve");
			}
		}

		/// <summary>
		/// These accessors index the arrays directly without range checks, so an index outside
		/// 0..length-1 throws IndexOutOfRangeException. Changes take effect in negotiation only
		/// after SortAlgorithmsByPriority runs.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool GetEncryptionAlgorithms(short Index)
		{
			return FEncryptionAlgorithms[Index];
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool GetCompressionAlgorithms(short Index)
		{
			return FCompressionAlgorithms[Index];
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool GetMACAlgorithms(short Index)
		{
			return FMACAlgorithms[Index];
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void SetEncryptionAlgorithms(short Index, bool Value)
		{
			FEncryptionAlgorithms[Index] = Value;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void SetCompressionAlgorithms(short Index, bool Value)
		{
			FCompressionAlgorithms[Index] = Value;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void SetMACAlgorithms(short Index, bool Value)
		{
			FMACAlgorithms[Index] = Value;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool GetKexAlgorithms(short Index)
		{
			return FKexAlgorithms[Index];
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void SetKexAlgorithms(short Index, bool Value)
		{
			FKexAlgorithms[Index] = Value;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool GetPublicKeyAlgorithms(short Index)
		{
			return FPublicKeyAlgorithms[Index];
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void SetPublicKeyAlgorithms(short Index, bool Value)
		{
			FPublicKeyAlgorithms[Index] = Value;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public int GetEncryptionAlgorithmPriority(short Index)
		{
			return FEncryptionAlgorithmPriorities[Index];
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public int GetCompressionAlgorithmPriority(short Index)
		{
			return FCompressionAlgorithmPriorities[Index];
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public int GetMACAlgorithmPriority(short Index)
		{
			return FMACAlgorithmPriorities[Index];
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void SetEncryptionAlgorithmPriority(short Index, int Value)
		{
			FEncryptionAlgorithmPriorities[Index] = Value;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void SetCompressionAlgorithmPriority(short Index, int Value)
		{
			FCompressionAlgorithmPriorities[Index] = Value;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void SetMACAlgorithmPriority(short Index, int Value)
		{
			FMACAlgorithmPriorities[Index] = Value;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public int GetKexAlgorithmPriority(short Index)
		{
			return FKexAlgorithmPriorities[Index];
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void SetKexAlgorithmPriority(short Index, int Value)
		{
			FKexAlgorithmPriorities[Index] = Value;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public int GetPublicKeyAlgorithmPriority(short Index)
		{
			return FPublicKeyAlgorithmPriorities[Index];
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void SetPublicKeyAlgorithmPriority(short Index, int Value)
		{
			FPublicKeyAlgorithmPriorities[Index] = Value;
		}

		/// <summary>
		/// Returns the instance itself, giving users of the auth-handler container interface access
		/// to the component.
		/// </summary>
		public TElSSHClass GetControl()
		{
			return this;
		}

		/// <summary>
		/// Adds the handler only if it is not already present, so handler order is
		/// first-registration order and duplicates are ignored.
		/// </summary>
		public void AddAuthHandler(TElSSHAuthHandler Handler)
		{
			if (FAuthHandlers.IndexOf(Handler) == -1)
				FAuthHandlers.Add(Handler);
		}

		public void RemoveAuthHandler(TElSSHAuthHandler Handler)
		{
			FAuthHandlers.Remove(Handler);
		}

		/// <summary>
		/// Returns null for an index at or past the end, but a negative index still throws from
		/// ArrayList.
		/// </summary>
		public TElSSHAuthHandler GetAuthHandler(int index)
		{
			return index < FAuthHandlers.Count ? FAuthHandlers[index] as TElSSHAuthHandler : null;
		}

		/// <summary>
		/// No-op by default; descendants that support terminal sizes override it.
		/// </summary>
		protected internal virtual void SendTerminalResize(uint RemoteChannel, int Cols, int Rows, int Width, int Height)
		{
		}

		/// <summary>
		/// Empties FChannels except for locked connections. A locked connection stays in the list
		/// with FDirtyFlag set and is only detached from its tunnel. An unlocked one is removed
		/// from the list, detached and freed. The index advances only when an entry is kept,
		/// because RemoveAt shifts the next entry into the same slot.
		/// </summary>
		protected internal void ClearChannels()
		{
			int i = 0;
			while (true)
			{
				if (i >= FChannels.Count) break;
				TElSSHTunnelConnection conn = (FChannels[i] as TElSSHTunnelConnection);
				if (conn != null)
				{
					if (conn.FLockFlag == true)
					{
						conn.FDirtyFlag = true;
						if (conn.Tunnel != null)
						{
							conn.Tunnel.FConnections.Remove(conn);
						}
						
						i++;
					}
					else
					{
						FChannels.RemoveAt(i);
						if (conn.Tunnel != null)
						{
							conn.Tunnel.FConnections.Remove(conn);
						}

						object tempObject = conn;
						SBUtils.__Global.FreeAndNil(ref tempObject);
						conn = (TElSSHTunnelConnection)tempObject;
					}

				}
			}
		}

		/// <summary>
		/// Tears down the session: marks it inactive, clears channels, frees both cipher sets, then
		/// raises OnCloseConnection. Because FActive is cleared first, a handler that reads Active
		/// already sees false.
		/// </summary>
		protected internal virtual void DoCloseConnection()
		{
			TElSSHClass ims = this;
			
			FActive = false;
			ims.ClearChannels();
            
            object tempObject;
            
            if (FInputCrypto != null)
			{
				tempObject = FInputCrypto;
				SBUtils.__Global.FreeAndNil(ref tempObject);
				FInputCrypto = (SBSymmetricCrypto.TElSymmetricCrypto)tempObject;
			}
            
			if (FOutputCrypto != null)
			{
				tempObject = FOutputCrypto;
				SBUtils.__Global.FreeAndNil(ref tempObject);
				FOutputCrypto = (SBSymmetricCrypto.TElSymmetricCrypto)tempObject;
			}
           
			if (FInputKeyMaterial != null)
			{
				tempObject = FInputKeyMaterial;
				SBUtils.__Global.FreeAndNil(ref tempObject);
				FInputKeyMaterial = (SBSymmetricCrypto.TElSymmetricKeyMaterial)tempObject;
			}
			
			if (FOutputKeyMaterial != null)
			{
				tempObject = FOutputKeyMaterial;
				SBUtils.__Global.FreeAndNil(ref tempObject);
				FOutputKeyMaterial = (SBSymmetricCrypto.TElSymmetricKeyMaterial)tempObject;
			}

			if (FInputCrypto1 != null)
			{
				tempObject = FInputCrypto1;
				SBUtils.__Global.FreeAndNil(ref tempObject);
				FInputCrypto1 = (SBSymmetricCrypto.TElSymmetricCrypto)tempObject;
			}
            
			if (FOutputCrypto1 != null)
			{
				tempObject = FOutputCrypto1;
				SBUtils.__Global.FreeAndNil(ref tempObject);
				FOutputCrypto1 = (SBSymmetricCrypto.TElSymmetricCrypto)tempObject;
			}

			if (FInputKeyMaterial1 != null)
			{
				tempObject = FInputKeyMaterial1;
				SBUtils.__Global.FreeAndNil(ref tempObject);
				FInputKeyMaterial1 = (SBSymmetricCrypto.TElSymmetricKeyMaterial)tempObject;
			}

			if (FOutputKeyMaterial1 != null)
			{
				tempObject = FOutputKeyMaterial1;
				SBUtils.__Global.FreeAndNil(ref tempObject);
				FOutputKeyMaterial1 = (SBSymmetricCrypto.TElSymmetricKeyMaterial)tempObject;
			}

            if (FOnCloseConnection != null)
                FOnCloseConnection(this);
        }
         
		/// <summary>
		/// Active becomes true before OnOpenConnection fires, so the handler sees the open state.
		/// </summary>
		protected internal virtual void DoOpenConnection()
		{
			FActive = true;

			if (FOnOpenConnection != null)
				FOnOpenConnection(this);
		}

		protected internal void DoCiphersNegotiated()
		{
			if (FOnCiphersNegotiated != null)
				FOnCiphersNegotiated(this);
		}

		/// <summary>
		/// Hands exactly Size bytes to OnSend by copying them into a fresh array, so the handler
		/// never sees the larger buffer's tail. The send counter grows even with no handler, but
		/// not if the handler throws. The copy is released in the finally block either way.
		/// </summary>
		protected internal void DoSend(byte[] Buffer, int Size)
		{
			byte[] fullbuffer = null;
			try
			{
				SBUtils.__Global.SetLength(ref fullbuffer, Size);
				SBUtils.__Global.SBMove(Buffer, 0, fullbuffer, 0, Size);
				
				if (FOnSend != null)
				{
					FOnSend(this, fullbuffer);
				}
				
				FTotalBytesSent += Size;
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref fullbuffer);
			}
		}

		/// <summary>
		/// Fills Buffer with up to MaxSize bytes. Spooled bytes come first: with 10 spooled and
		/// MaxSize 4, 4 are copied, the remaining 6 are moved to the front and the spool shrinks to
		/// 6. Only an empty spool leads to OnReceive. With neither a spool nor a handler, Written
		/// stays 0.
		/// </summary>
		protected internal void DoReceive(ref byte[] Buffer, int MaxSize, out int Written)
		{
			Written = 0;

			if ((FInSpool != null ? FInSpool.Length : 0) > 0)
			{
				Written = (int)(SBUtils.__Global.Min((long)(FInSpool != null ? FInSpool.Length : 0), (long)MaxSize));
				SBUtils.__Global.SBMove(FInSpool, 0, Buffer, 0, Written);
				// The remaining spool is moved down to offset 0 before the array is shortened, so
				// SetLength keeps the unread tail rather than the bytes already returned.
				SBUtils.__Global.SBMove(FInSpool, Written, FInSpool, 0,
					(FInSpool != null ? FInSpool.Length : 0) - Written);
				SBUtils.__Global.SetLength(ref FInSpool, (FInSpool != null ? FInSpool.Length : 0) - Written);
			}
			else
			{
				if (FOnReceive != null)
				{
					// Only bytes obtained from the handler count toward TotalBytesReceived, and
					// only when Written is positive.
					FOnReceive(this, ref Buffer, MaxSize, out Written);
					if (Written > 0)
						FTotalBytesReceived += Written;
				}
			}
		}

		protected internal void DoDataDebug(byte[] Buffer)
		{
			if (FOnDataDebug != null)
				FOnDataDebug(this, Buffer);
		}

		/// <summary>
		/// The code is stored in FLastError before the event runs, so a handler can read it there
		/// as well.
		/// </summary>
		protected internal void DoError(int ErrorCode)
		{
			FLastError = ErrorCode;

			if (FOnError != null)
				FOnError(this, ErrorCode);
		}

		protected internal void DoAuthenticationFailed(int AuthType)
		{
			if (FOnAuthenticationFailed != null)
				FOnAuthenticationFailed(this, AuthType);
		}
		
		protected internal void DoAuthenticationStart(int AuthTypes)
		{
			if (FOnAuthenticationStart != null)
				FOnAuthenticationStart(this, AuthTypes);
		}

		protected internal void DoAuthenticationAttempt(int AuthType, object AuthParam)
		{
			if (FOnAuthenticationAttempt != null)
				FOnAuthenticationAttempt(this, AuthType, AuthParam);
		}

		/// <summary>
		/// Decides whether a server host key is accepted. Key is first copied into FServerKey. If
		/// TrustedKeys contains it, Validate becomes true and no event fires. Otherwise
		/// OnKeyValidate decides. With no handler and no trusted storage it throws; with trusted
		/// storage but no match and no handler, Validate is left false.
		/// </summary>
		protected internal void DoKeyValidate(SBSSHKeyStorage.TElSSHKey Key, ref bool Validate)
		{
			Key.Copy(ref FServerKey);
			if (FTrustedKeys != null)
			{
				// When trusted storage exists, the caller's incoming Validate value is overwritten
				// by the lookup result before the handler sees it.
				Validate = FTrustedKeys.IndexOf(Key) >= 0;
				if (Validate)
					return;
			}

			if (FOnKeyValidate != null)
				FOnKeyValidate(this, Key, ref Validate);
			else
			{
				if (FTrustedKeys == null)
					throw new EElSSHError("Key validation handler is not assigned. Please handle the OnKeyValidate event and implement proper key validation code there.");
			}
		}

		protected internal virtual void DoTunnelOpen(TElSSHTunnelConnection Connection)
		{

		}

		/// <summary>
		/// Forwards to the tunnel's own error routine; descendants may override.
		/// </summary>
		protected internal virtual void DoTunnelError(TElCustomSSHTunnel Tunnel, int Error, object Data)
		{
			Tunnel.DoError(Error, Data);
		}

		/// <summary>
		/// Certificates are accepted by default; a handler can set Validate to false to reject
		/// them.
		/// </summary>
		protected internal void DoCertificateValidate(SBCustomCertStorage.TElCustomCertStorage CertStorage, SBOCSPStorage.TElOCSPResponseStorage OCSPStorage, ref bool Validate)
		{
			Validate = true;
            if (FOnCertificateValidate != null)
				FOnCertificateValidate(this, CertStorage, OCSPStorage, ref Validate);
		}

		/// <summary>
		/// Takes its three transport buffers from the shared memory manager, creates the
		/// Diffie-Hellman big numbers and enables every algorithm at priority 0. It then applies
		/// the default priority template, so the zeros set in the loops are replaced at the end.
		/// </summary>
		public TElSSHClass(Component AOwner) : base()
		{
			FInBuffer = SBSSHCommon.__Global.SSHMemoryManager().GetArray(263168);
			FRecvBuffer = SBSSHCommon.__Global.SSHMemoryManager().GetArray(263168);
			FOutBuffer = SBSSHCommon.__Global.SSHMemoryManager().GetArray(132072);
			FInBufferIndex = 0;
			FSoftwareName = "SecureBlackbox 16.0.320.0";
			SBMath.__Global.LCreate(out FDHParams.P);
			SBMath.__Global.LCreate(out FDHParams.G);
			SBMath.__Global.LCreate(out FDHParams.X);
			SBMath.__Global.LCreate(out FDHParams.E);
			SBMath.__Global.LCreate(out FDHParams.Q);
			SBMath.__Global.LCreate(out FDHParams.K);

			// Enables all 37 encryption algorithms; the bound is the last index (36), and the
			// increment before the do-while makes it exclusive so index 36 is included.
			int tempInt0 = 36;
			int tempInt1 = 0;
			if (tempInt1 <= tempInt0)
			{
				tempInt0++;

				do
				{
					FEncryptionAlgorithms[tempInt1] = true;
					FEncryptionAlgorithmPriorities[tempInt1] = 0;
					tempInt1++;
				}
				while (tempInt1 != tempInt0);
			}

			tempInt0 = 2;
			tempInt1 = 0;
			if (tempInt1 <= tempInt0)
			{
				tempInt0++;

				do
				{
					FCompressionAlgorithms[tempInt1] = true;
					FCompressionAlgorithmPriorities[tempInt1] = 0;
					tempInt1++;
				}
				while (tempInt1 != tempInt0);
			}

			tempInt0 = 18;
			tempInt1 = 0;
			if (tempInt1 <= tempInt0)
			{
				tempInt0++;

				do
				{
					FMACAlgorithms[tempInt1] = true;
					FMACAlgorithmPriorities[tempInt1] = 0;
					tempInt1++;
				}
				while (tempInt1 != tempInt0);
			}

			tempInt0 = 36;
			tempInt1 = 0;
			if (tempInt1 <= tempInt0)
			{
				tempInt0++;

				do
				{
					FPublicKeyAlgorithms[tempInt1] = true;
					FPublicKeyAlgorithmPriorities[tempInt1] = 0;
					tempInt1++;
				}
				while (tempInt1 != tempInt0);
			}

			tempInt0 = 23;
			tempInt1 = 0;
			if (tempInt1 <= tempInt0)
			{
				tempInt0++;

				do
				{
					FKexAlgorithms[tempInt1] = true;
					FKexAlgorithmPriorities[tempInt1] = 0;
					tempInt1++;
				}
				while (tempInt1 != tempInt0);
			}

			// Compression is not in use at start; FCompressionLevel 6 is the level kept until
			// changed.
			FCompressionLevel = 6;
			FUseCompression = false;
			FTunnelList = null;
			FVersions = 3;
			FChannels = new ArrayList();
			FAuthHandlers = new ArrayList();
			FLastChannelIndex = 0;
			// The tunnel index starts at -1 while the channel index starts at 0.
			FLastTunnelIndex = -1;
			FCurrentRSAAuth = 0;
			FActive = false;
			FAuthenticationTypes = 4;
			FCloseIfNoActiveTunnels = true;
			FSharedResource = new SBSharedResource.TElSharedResource();
			SBUtils.__Global.SetLength(ref FClientHostName, 0);
			SBUtils.__Global.SetLength(ref FClientUserName, 0);
			SBUtils.__Global.SetLength(ref FPassword, 0);
			SBUtils.__Global.SetLength(ref FUserName, 0);

			FInputCrypto = null;
			FInputKeyMaterial = null;
			FOutputCrypto = null;
			FOutputKeyMaterial = null;

			FInputCrypto1 = null;
			FInputKeyMaterial1 = null;
			FOutputCrypto1 = null;
			FOutputKeyMaterial1 = null;

			FDisposed = false;
			FUseUTF8 = true;
			FCustomEncoding = null;
			FRemoteCharset = "";
			FRemoteEncodingToLocal = null;
			FRemoteEncodingFromLocal = null;
			FServerKey = new SBSSHKeyStorage.TElSSHKey();
			FTotalBytesSent = 0;
			FTotalBytesReceived = 0;
			FKexActive = false;
			FObfuscateHandshake = false;
			FObfuscatePackets = false;
			FObfuscationPassword = "";
			FObfuscationInputCrypto = null;
			FObfuscationInputKey = null;
			FObfuscationOutputCrypto = null;
			FObfuscationOutputKey = null;

			// Priorities come from the process-wide default template, so changing that global
			// affects instances created afterward.
			AdjustAlgorithmPriorities(SBSSHCommon.__Global.G_DefaultAlgorithmPriorityTemplate);
		}
		
		public TElSSHClass() : this(null)
		{
		}
		
        /// <summary>
        /// Frees everything the instance allocated, roughly in reverse of construction, and calls
        /// base.Destroy last. ClearChannels runs before FChannels is freed so that unlocked
        /// connections are freed and detached from their tunnels first.
        /// </summary>
        public override void Destroy()
		{
			TElSSHClass ims = this;
			
            object tempObject = FServerKey;
			SBUtils.__Global.FreeAndNil(ref tempObject);
			FServerKey = (SBSSHKeyStorage.TElSSHKey)tempObject;
            
			ims.ClearChannels();
            
            tempObject = FChannels;
			SBUtils.__Global.FreeAndNil(ref tempObject);
			FChannels = (ArrayList)tempObject;
            
            tempObject = FSharedResource;
			SBUtils.__Global.FreeAndNil(ref tempObject);
			FSharedResource = (SBSharedResource.TElSharedResource)tempObject;
           
			if (FInputCrypto != null)
			{
				tempObject = FInputCrypto;
				SBUtils.__Global.FreeAndNil(ref tempObject);
				FInputCrypto = (SBSymmetricCrypto.TElSymmetricCrypto)tempObject;
			}
           
			if (FInputKeyMaterial != null)
			{
				tempObject = FInputKeyMaterial;
				SBUtils.__Global.FreeAndNil(ref tempObject);
				FInputKeyMaterial = (SBSymmetricCrypto.TElSymmetricKeyMaterial)tempObject;
			}
           
			if (FOutputCrypto != null)
			{
				tempObject = FOutputCrypto;
				SBUtils.__Global.FreeAndNil(ref tempObject);
				FOutputCrypto = (SBSymmetricCrypto.TElSymmetricCrypto)tempObject;
			}
           
			if (FOutputKeyMaterial != null)
			{
				tempObject = FOutputKeyMaterial;
				SBUtils.__Global.FreeAndNil(ref tempObject);
				FOutputKeyMaterial = (SBSymmetricCrypto.TElSymmetricKeyMaterial)tempObject;
			}
            
			if (FInputCrypto1 != null)
			{
				tempObject = FInputCrypto1;
				SBUtils.__Global.FreeAndNil(ref tempObject);
				FInputCrypto1 = (SBSymmetricCrypto.TElSymmetricCrypto)tempObject;
			}
            
			if (FInputKeyMaterial1 != null)
			{
				tempObject = FInputKeyMaterial1;
				SBUtils.__Global.FreeAndNil(ref tempObject);
				FInputKeyMaterial1 = (SBSymmetricCrypto.TElSymmetricKeyMaterial)tempObject;
			}
           
			if (FOutputCrypto1 != null)
			{
				tempObject = FOutputCrypto1;
				SBUtils.__Global.FreeAndNil(ref tempObject);
				FOutputCrypto1 = (SBSymmetricCrypto.TElSymmetricCrypto)tempObject;
			}

            if (FOutputKeyMaterial1 != null)
			{
				tempObject = FOutputKeyMaterial1;
				SBUtils.__Global.FreeAndNil(ref tempObject);
				FOutputKeyMaterial1 = (SBSymmetricCrypto.TElSymmetricKeyMaterial)tempObject;
			}

			if (FObfuscationInputCrypto != null)
			{
				tempObject = FObfuscationInputCrypto;
				SBUtils.__Global.FreeAndNil(ref tempObject);
				FObfuscationInputCrypto = (SBSymmetricCrypto.TElSymmetricCrypto)tempObject;
			}

			if (FObfuscationInputKey != null)
			{
				tempObject = FObfuscationInputKey;
				SBUtils.__Global.FreeAndNil(ref tempObject);
				FObfuscationInputKey = (SBSymmetricCrypto.TElSymmetricKeyMaterial)tempObject;
			}
            
			if (FObfuscationOutputCrypto != null)
			{
				tempObject = FObfuscationOutputCrypto;
				SBUtils.__Global.FreeAndNil(ref tempObject);
				FObfuscationOutputCrypto = (SBSymmetricCrypto.TElSymmetricCrypto)tempObject;
			}
           
			if (FObfuscationOutputKey != null)
			{
				tempObject = FObfuscationOutputKey;
				SBUtils.__Global.FreeAndNil(ref tempObject);
				FObfuscationOutputKey = (SBSymmetricCrypto.TElSymmetricKeyMaterial)tempObject;
			}
            
			if (FPeerCert != null)
			{
				tempObject = FPeerCert;
				SBUtils.__Global.FreeAndNil(ref tempObject);
				FPeerCert = (SBX509.TElX509Certificate)tempObject;
			}
            
			if (FRemoteEncodingToLocal != null)
			{
				tempObject = FRemoteEncodingToLocal;
				SBUtils.__Global.FreeAndNil(ref tempObject);
				FRemoteEncodingToLocal = (SBChSConv.TPlConverter)tempObject;
				tempObject = FRemoteEncodingFromLocal;
				SBUtils.__Global.FreeAndNil(ref tempObject);
				FRemoteEncodingFromLocal = (SBChSConv.TPlConverter)tempObject;
			}

			tempObject = FAuthHandlers;
			SBUtils.__Global.FreeAndNil(ref tempObject);
			FAuthHandlers = (ArrayList)tempObject;
			// DH numbers created with LCreate in the constructor are released with LDestroy here,
			// and the pooled buffers go back to the memory manager rather than being dropped.
			SBMath.__Global.LDestroy(ref FDHParams.P);
			SBMath.__Global.LDestroy(ref FDHParams.G);
			SBMath.__Global.LDestroy(ref FDHParams.X);
			SBMath.__Global.LDestroy(ref FDHParams.E);
			SBMath.__Global.LDestroy(ref FDHParams.Q);
			SBMath.__Global.LDestroy(ref FDHParams.K);
			SBSSHCommon.__Global.SSHMemoryManager().ReleaseArray(ref FOutBuffer);
			SBSSHCommon.__Global.SSHMemoryManager().ReleaseArray(ref FInBuffer);
			SBSSHCommon.__Global.SSHMemoryManager().ReleaseArray(ref FRecvBuffer);
			SBUtils.__Global.ReleaseString(ref FSoftwareName);
			SBUtils.__Global.ReleaseString(ref FUserName);
			SBUtils.__Global.ReleaseString(ref FClientUserName);
			SBUtils.__Global.ReleaseString(ref FClientHostName);
			SBUtils.__Global.ReleaseString(ref FPassword);
			SBUtils.__Global.ReleaseArray(ref FInBufferHeader);
			SBUtils.__Global.ReleaseArray(ref FInSpool);
			SBUtils.__Global.ReleaseArray(ref FServerNewLine);

			SBUtils.__Global.ReleaseArray(ref FSortedEncryptionAlgorithms);
			SBUtils.__Global.ReleaseArray(ref FSortedRevEncryptionAlgorithms);
			SBUtils.__Global.ReleaseArray(ref FSortedCompressionAlgorithms);
			SBUtils.__Global.ReleaseArray(ref FSortedRevCompressionAlgorithms);
			SBUtils.__Global.ReleaseArray(ref FSortedMacAlgorithms);
			SBUtils.__Global.ReleaseArray(ref FSortedRevMacAlgorithms);
			SBUtils.__Global.ReleaseArray(ref FSortedKexAlgorithms);
			SBUtils.__Global.ReleaseArray(ref FSortedPublicKeyAlgorithms);
			
			SBUtils.__Global.ReleaseArray(ref FHandshakeParams.ClientVersionString);
			SBUtils.__Global.ReleaseArray(ref FHandshakeParams.ServerVersionString);
			SBUtils.__Global.ReleaseArray(ref FHandshakeParams.ClientKexInit);
			SBUtils.__Global.ReleaseArray(ref FHandshakeParams.ServerKexInit);
			SBUtils.__Global.ReleaseArray(ref FHandshakeParams.PubHostKey);
			SBUtils.__Global.ReleaseArray(ref FHandshakeParams.Min);
			SBUtils.__Global.ReleaseArray(ref FHandshakeParams.Max);
			SBUtils.__Global.ReleaseArray(ref FHandshakeParams.N);
			SBUtils.__Global.ReleaseArray(ref FHandshakeParams.P);
			SBUtils.__Global.ReleaseArray(ref FHandshakeParams.G);
			SBUtils.__Global.ReleaseArray(ref FHandshakeParams.E);
			SBUtils.__Global.ReleaseArray(ref FHandshakeParams.F);

            
			SBUtils.__Global.ReleaseArray(ref FSSH2Params.SessionID);
			SBUtils.__Global.ReleaseArray(ref FSSH2UserauthAlgName);
			SBUtils.__Global.ReleaseArray(ref FSSH2UserauthKeyBlob);
			SBUtils.__Global.ReleaseArray(ref FSSH2UserauthServerAlgs);
			base.Destroy();
        }

        /// <summary>
        /// Forced is ignored here; this version always performs the full DoCloseConnection
        /// teardown, and descendants may override.
        /// </summary>
        public virtual void Close(bool Forced = false)
		{
			DoCloseConnection();
		}

        /// <summary>
        /// No-op by default; descendants that support re-keying override it.
        /// </summary>
        public virtual void RenegotiateCiphers()
		{
		}

		/// <summary>
		/// Overwrites every priority value from a template. sapUniform sets all priorities to 0, so
		/// the sort comparer alone decides their order. sapDefault and sapDefinite walk each order
		/// table from its last entry to its first and give the entry at position p the value 10 +
		/// (last - p). Other template values change nothing. Run SortAlgorithmsByPriority
		/// afterwards for the values to take effect.
		/// </summary>
		public virtual void AdjustAlgorithmPriorities(TSSHStandardAlgorithmPriorityTemplate Priorities)
		{
			TElSSHClass ims = this;
			
			TSSHStandardAlgorithmPriorityTemplate priorityTemplate = Priorities;
			
			int tempInt0, tempInt1;
			
			switch (priorityTemplate)
			{
				case SBSSHCommon.TSSHStandardAlgorithmPriorityTemplate.sapUniform :
					tempInt0 = 2;
					tempInt1 = 0;
					if (tempInt1 <= tempInt0)
					{
						tempInt0++;

						do
						{
							ims.set_CompressionAlgorithmPriorities((short)tempInt1, 0);
							tempInt1++;
						}
						while (tempInt1 != tempInt0);
					}
					
					tempInt0 = 36;
					tempInt1 = 0;
					if (tempInt1 <= tempInt0)
					{
						tempInt0++;

						do
						{
							ims.set_EncryptionAlgorithmPriorities((short)tempInt1, 0);
							tempInt1++;
						}
						while (tempInt1 != tempInt0);
					}
					
					tempInt0 = 18;
					tempInt1 = 0;
					if (tempInt1 <= tempInt0)
					{
						tempInt0++;

						do
						{
							ims.set_MacAlgorithmPriorities((short)tempInt1, 0);
							tempInt1++;
						}
						while (tempInt1 != tempInt0);
					}
					
					tempInt0 = 36;
					tempInt1 = 0;
					if (tempInt1 <= tempInt0)
					{
						tempInt0++;

						do
						{
							ims.set_PublicKeyAlgorithmPriorities((short)tempInt1, 0);
							tempInt1++;
						}
						while (tempInt1 != tempInt0);
					}
					
					tempInt0 = 23;
					tempInt1 = 0;
					if (tempInt1 <= tempInt0)
					{
						tempInt0++;

						do
						{
							ims.set_KexAlgorithmPriorities((short)tempInt1, 0);
							tempInt1++;
						}
						while (tempInt1 != tempInt0);
					}
					break;
				case SBSSHCommon.TSSHStandardAlgorithmPriorityTemplate.sapDefault :
				case SBSSHCommon.TSSHStandardAlgorithmPriorityTemplate.sapDefinite :
					tempInt0 = 0;
					tempInt1 = 2;
					if (tempInt1 >= tempInt0)
					{
						tempInt0--;

						do
						{
							// Compression order 0, 1, 2 yields priorities 12, 11 and 10 for
							// indexes 0, 1 and 2.
							ims.set_CompressionAlgorithmPriorities((short)CompressionPriorityOrder[tempInt1], 10 + (2 - tempInt1));
							tempInt1--;
						}
						while (tempInt1 != tempInt0);
					}
					
					tempInt0 = 0;
					tempInt1 = 36;
					if (tempInt1 >= tempInt0)
					{
						tempInt0--;

						do
						{
							// EncryptionPriorityOrder[0] is 5, so index 5 gets 10 + 36 = 46, while
							// the last entry, 14, gets 10.
							ims.set_EncryptionAlgorithmPriorities((short)EncryptionPriorityOrder[tempInt1], 10 + (36 - tempInt1));
							tempInt1--;
						}
						while (tempInt1 != tempInt0);
					}
					
					tempInt0 = 0;
					tempInt1 = 18;
					if (tempInt1 >= tempInt0)
					{
						tempInt0--;

						do
						{
							// MacPriorityOrder puts 0 first (priority 28) and 4 last (priority
							// 10).
							ims.set_MacAlgorithmPriorities((short)MacPriorityOrder[tempInt1], 10 + (18 - tempInt1));
							tempInt1--;
						}
						while (tempInt1 != tempInt0);
					}
					
					tempInt0 = 0;
					tempInt1 = 36;
					if (tempInt1 >= tempInt0)
					{
						tempInt0--;

						do
						{
							// PublicKeyPriorityOrder puts 1 first, at 46, and 36 last, at 10.
							ims.set_PublicKeyAlgorithmPriorities((short)PublicKeyPriorityOrder[tempInt1], 10 + (36 - tempInt1));
							tempInt1--;
						}
						while (tempInt1 != tempInt0);
					}
					
					tempInt0 = 0;
					tempInt1 = 23;
					if (tempInt1 >= tempInt0)
					{
						tempInt0--;

						do
						{
							// The kex table is the identity order, so index i gets 10 + (23 - i):
							// index 0 gets 33 and index 23 gets 10.
							ims.set_KexAlgorithmPriorities((short)KexPriorityOrder[tempInt1], 10 + (23 - tempInt1));
							tempInt1--;
						}
						while (tempInt1 != tempInt0);
					}
					break;
			}
		}
		
		protected internal virtual string UserName
		{
			get { return FUserName;	}

			set { FUserName = value; }
		}

		protected internal virtual string Password
		{
			get { return FPassword;	}

			set { FPassword = value; }
		}

		/// <summary>
		/// Routes through SetTunnelList, so assigning a list also sets its back-reference to this
		/// instance.
		/// </summary>
		protected internal virtual TElSSHTunnelList TunnelList
		{
			get
			{
				TElSSHClass ims = this;
				
				return ims.GetTunnelList(); 
			}

			set
			{
				TElSSHClass ims = this;
				
				ims.SetTunnelList(value);
			}
		}

        protected internal virtual SBSSHKeyStorage.TElSSHCustomKeyStorage TrustedKeys
		{
			get { return FTrustedKeys; }

			set
			{
				TElSSHClass ims = this;
				
                ims.SetTrustedKeys(value);
            }
		}

		/// <summary>
		/// Holds the copy of the last key checked by DoKeyValidate; it is owned by this instance
		/// and freed in Destroy.
		/// </summary>
		protected internal virtual SBSSHKeyStorage.TElSSHKey ServerKey
		{
			get { return FServerKey; }
		}

		/// <summary>
		/// Event accessors combine and remove delegates on the backing fields; the Do* methods
		/// invoke those fields only when they are non-null.
		/// </summary>
		protected internal virtual event TSSHKeyValidateEvent OnKeyValidate
		{
			add { FOnKeyValidate = Delegate.Combine(FOnKeyValidate, value) as TSSHKeyValidateEvent; }

			remove { FOnKeyValidate = Delegate.Remove(FOnKeyValidate, value) as TSSHKeyValidateEvent; }
		}

		protected internal virtual event SBUtils.TNotifyEvent OnAuthenticationSuccess
		{
			add { FOnAuthenticationSuccess = Delegate.Combine(FOnAuthenticationSuccess, value) as SBUtils.TNotifyEvent; }

			remove { FOnAuthenticationSuccess = Delegate.Remove(FOnAuthenticationSuccess, value) as SBUtils.TNotifyEvent; }
		}

		protected internal virtual event TSSHAuthenticationFailedEvent OnAuthenticationFailed
		{
			add { FOnAuthenticationFailed = Delegate.Combine(FOnAuthenticationFailed, value) as TSSHAuthenticationFailedEvent; }

			remove { FOnAuthenticationFailed = Delegate.Remove(FOnAuthenticationFailed, value) as TSSHAuthenticationFailedEvent; }
		}

		protected internal virtual event TSSHAuthenticationKeyboardEvent OnAuthenticationKeyboard
		{
			add { FOnAuthenticationKeyboard = Delegate.Combine(FOnAuthenticationKeyboard, value) as TSSHAuthenticationKeyboardEvent; }

			remove { FOnAuthenticationKeyboard = Delegate.Remove(FOnAuthenticationKeyboard, value) as TSSHAuthenticationKeyboardEvent; }
		}

		protected internal virtual event TSSHAuthenticationStartEvent OnAuthenticationStart
		{
			add { FOnAuthenticationStart = Delegate.Combine(FOnAuthenticationStart, value) as TSSHAuthenticationStartEvent; }

			remove { FOnAuthenticationStart = Delegate.Remove(FOnAuthenticationStart, value) as TSSHAuthenticationStartEvent; }
		}

		protected internal virtual event TSSHAuthenticationAttemptEvent OnAuthenticationAttempt
		{
			add { FOnAuthenticationAttempt = Delegate.Combine(FOnAuthenticationAttempt, value) as TSSHAuthenticationAttemptEvent; }

			remove { FOnAuthenticationAttempt = Delegate.Remove(FOnAuthenticationAttempt, value) as TSSHAuthenticationAttemptEvent; }
		}

		protected internal virtual event TSSHBannerEvent OnBanner
		{
			add { FOnBanner = Delegate.Combine(FOnBanner, value) as TSSHBannerEvent; }

			remove { FOnBanner = Delegate.Remove(FOnBanner, value) as TSSHBannerEvent; }
		}

		public bool Active
		{
			get { return FActive; }
		}

		/// <summary>
		/// The indexer is exposed under the name EncryptionAlgorithms; the other categories use
		/// explicit get_/set_ methods because C# allows only one indexer per index signature.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("EncryptionAlgorithms")]
        		public bool this[short Index]
		{
			get
			{
				TElSSHClass ims = this;
				
				return ims.GetEncryptionAlgorithms(Index);
			}
			set
			{
				TElSSHClass ims = this;
				
				ims.SetEncryptionAlgorithms(Index, value);
			}
		}
		
		public bool get_CompressionAlgorithms(short Index)
		{
			TElSSHClass ims = this;
			
			return ims.GetCompressionAlgorithms(Index);
		}
		
		public void set_CompressionAlgorithms(short Index, bool value)
		{
			TElSSHClass ims = this;
			
			ims.SetCompressionAlgorithms(Index, value);
		}
		
		public bool get_MacAlgorithms(short Index)
		{
			TElSSHClass ims = this;
			
			return ims.GetMACAlgorithms(Index);
		}
		
		public void set_MacAlgorithms(short Index, bool value)
		{
			TElSSHClass ims = this;
			
			ims.SetMACAlgorithms(Index, value);
		}
		
		public bool get_KexAlgorithms(short Index)
		{
			TElSSHClass ims = this;
			
			return ims.GetKexAlgorithms(Index);
		}
		
		public void set_KexAlgorithms(short Index, bool value)
		{
			TElSSHClass ims = this;
			
			ims.SetKexAlgorithms(Index, value);
		}
		
		public bool get_PublicKeyAlgorithms(short Index)
		{
			TElSSHClass ims = this;
			
			return ims.GetPublicKeyAlgorithms(Index);
		}
		
		public void set_PublicKeyAlgorithms(short Index, bool value)
		{
			TElSSHClass ims = this;
			
			ims.SetPublicKeyAlgorithms(Index, value);
		}
		
		public int get_EncryptionAlgorithmPriorities(short Index)
		{
			TElSSHClass ims = this;

			return ims.GetEncryptionAlgorithmPriority(Index);
		}
		
		public void set_EncryptionAlgorithmPriorities(short Index, int value)
		{
			TElSSHClass ims = this;
			
			ims.SetEncryptionAlgorithmPriority(Index, value);
		}
		
		public int get_CompressionAlgorithmPriorities(short Index)
		{
			TElSSHClass ims = this;
			
			return ims.GetCompressionAlgorithmPriority(Index);
		}
		
		public void set_CompressionAlgorithmPriorities(short Index, int value)
		{
			TElSSHClass ims = this;

			ims.SetCompressionAlgorithmPriority(Index, value);
		}
		
		public int get_MacAlgorithmPriorities(short Index)
		{
			TElSSHClass ims = this;
			
			return ims.GetMACAlgorithmPriority(Index);
		}
		
		public void set_MacAlgorithmPriorities(short Index, int value)
		{
			TElSSHClass ims = this;
			
			ims.SetMACAlgorithmPriority(Index, value);
		}
		
		public int get_KexAlgorithmPriorities(short Index)
		{
			TElSSHClass ims = this;
			
			return ims.GetKexAlgorithmPriority(Index);
		}
		
		public void set_KexAlgorithmPriorities(short Index, int value)
		{
			TElSSHClass ims = this;

			ims.SetKexAlgorithmPriority(Index, value);
		}
		
		public int get_PublicKeyAlgorithmPriorities(short Index)
		{
			TElSSHClass ims = this;

			return ims.GetPublicKeyAlgorithmPriority(Index);
		}
		
		public void set_PublicKeyAlgorithmPriorities(short Index, int value)
		{
			TElSSHClass ims = this;
			
			ims.SetPublicKeyAlgorithmPriority(Index, value);
		}

		/// <summary>
		/// Negotiated results are read-only here; the fields are set by descendant negotiation
		/// code.
		/// </summary>
		public short EncryptionAlgorithmServerToClient
		{
			get { return FEncryptionAlgorithmSC; }
		}

		public short EncryptionAlgorithmClientToServer
		{
			get { return FEncryptionAlgorithmCS; }
		}

		public short CompressionAlgorithmServerToClient
		{
			get { return FCompressionAlgorithmSC; }
		}

		public short CompressionAlgorithmClientToServer
		{
			get { return FCompressionAlgorithmCS; }
		}

		public short MacAlgorithmServerToClient
		{
			get { return FMacAlgorithmSC; }
		}

		public short MacAlgorithmClientToServer
		{
			get { return FMacAlgorithmCS; }
		}
        
		public short KexAlgorithm
		{
			get { return FKexAlgorithm; }
		}

		public short PublicKeyAlgorithm
		{
			get { return FPublicKeyAlgorithm; }
		}

		public long TotalBytesSent
		{
			get { return FTotalBytesSent; }
		}

		public long TotalBytesReceived
		{
			get { return FTotalBytesReceived; }
		}

		public string SoftwareName
		{
			get { return FSoftwareName; }
			set { FSoftwareName = value; }
		}

		public SBSSHKeyStorage.TElSSHCustomKeyStorage KeyStorage
		{
			get
			{
				TElSSHClass ims = this;
				
				return ims.GetKeyStorage(); 
			}

			set
			{
				TElSSHClass ims = this;
				
				ims.SetKeyStorage(value);
			}
		}

		public SBCustomCertStorage.TElCustomCertStorage CertStorage
		{
			get
			{
				TElSSHClass ims = this;
				
				return ims.GetCertStorage();
			}

			set
			{
				TElSSHClass ims = this;
				
				ims.SetCertStorage(value);
			}
		}

		public SBOCSPStorage.TElOCSPResponseStorage OCSPStorage
		{
			get
			{
				TElSSHClass ims = this;
				
				return ims.GetOCSPStorage(); 
			}

			set
			{
				TElSSHClass ims = this;
				
				ims.SetOCSPStorage(value);
			}
		}

		/// <summary>
		/// ForceCompression stores FRequestCompression, which is kept separate from
		/// FUseCompression.
		/// </summary>
		public bool ForceCompression
		{
			get { return FRequestCompression; }

			set { FRequestCompression = value; }
		}

		public int CompressionLevel
		{
			get { return FCompressionLevel; }

			set { FCompressionLevel = value; }
		}
		
		public int AuthenticationTypes
		{
			get { return FAuthenticationTypes; }

			set { FAuthenticationTypes = value; }
		}

		public bool CloseIfNoActiveTunnels
		{
			get { return FCloseIfNoActiveTunnels; }

			set { FCloseIfNoActiveTunnels = value; }
		}

		public bool UseUTF8
		{
			get { return FUseUTF8; }

			set { FUseUTF8 = value; }
		}

		/// <summary>
		/// Changing the manager affects ciphers and hashes created afterward and the support checks
		/// in SortAlgorithmsByPriority; existing cipher objects keep whatever they were built with.
		/// </summary>
		public SBCryptoProv.TElCustomCryptoProviderManager CryptoProviderManager
		{
			get
			{
				return FCryptoProviderManager;
			}

			set
			{
				TElSSHClass ims = this;
				
				ims.SetCryptoProviderManager(value);
			}
		}

		public Encoding CustomEncoding
		{
			get { return FCustomEncoding; }

			set { FCustomEncoding = value; }
		}

		/// <summary>
		/// The setter goes through SetRemoteCharset, which creates or frees the converters rather
		/// than only storing the name.
		/// </summary>
		public string RemoteCharset
		{
			get { return FRemoteCharset; }

			set
			{
				TElSSHClass ims = this;
				
				ims.SetRemoteCharset(value);
			}
		}

		public bool ObfuscateHandshake
		{
			get { return FObfuscateHandshake; }

			set { FObfuscateHandshake = value; }
		}

		public string ObfuscationPassword
		{
			get { return FObfuscationPassword; }

			set { FObfuscationPassword = value; }
		}

		/// <summary>
		/// OnSend receives a trimmed copy of each outgoing block from DoSend; OnReceive is asked
		/// for data only when FInSpool is empty.
		/// </summary>
		public event TSSHSendEvent OnSend
		{
			add { FOnSend = Delegate.Combine(FOnSend, value) as TSSHSendEvent; }

			remove { FOnSend = Delegate.Remove(FOnSend, value) as TSSHSendEvent; }
		}

		public event TSSHReceiveEvent OnReceive
		{
			add { FOnReceive = Delegate.Combine(FOnReceive, value) as TSSHReceiveEvent; }

			remove { FOnReceive = Delegate.Remove(FOnReceive, value) as TSSHReceiveEvent; }
		}

		public event TSSHOpenConnectionEvent OnOpenConnection
		{
			add { FOnOpenConnection = Delegate.Combine(FOnOpenConnection, value) as TSSHOpenConnectionEvent; }

			remove { FOnOpenConnection = Delegate.Remove(FOnOpenConnection, value) as TSSHOpenConnectionEvent; }
		}
        
		public event TSSHCloseConnectionEvent OnCloseConnection
		{
			add { FOnCloseConnection = Delegate.Combine(FOnCloseConnection, value) as TSSHCloseConnectionEvent; }

			remove { FOnCloseConnection = Delegate.Remove(FOnCloseConnection, value) as TSSHCloseConnectionEvent; }
		}

		public event TSSHDataEvent OnDebugData
		{
			add { FOnDataDebug = Delegate.Combine(FOnDataDebug, value) as TSSHDataEvent; }

			remove { FOnDataDebug = Delegate.Remove(FOnDataDebug, value) as TSSHDataEvent; }
		}
        
		public event TSSHErrorEvent OnError
		{
			add { FOnError = Delegate.Combine(FOnError, value) as TSSHErrorEvent; }

			remove { FOnError = Delegate.Remove(FOnError, value) as TSSHErrorEvent; }
		}
		
		public event SBUtils.TNotifyEvent OnCiphersNegotiated
		{
			add { FOnCiphersNegotiated = Delegate.Combine(FOnCiphersNegotiated, value) as SBUtils.TNotifyEvent; }

			remove { FOnCiphersNegotiated = Delegate.Remove(FOnCiphersNegotiated, value) as SBUtils.TNotifyEvent; }
		}

		public event TSSHKexInitReceivedEvent OnKexInitReceived
		{
			add { FOnKexInitReceived = Delegate.Combine(FOnKexInitReceived, value) as TSSHKexInitReceivedEvent; }

			remove { FOnKexInitReceived = Delegate.Remove(FOnKexInitReceived, value) as TSSHKexInitReceivedEvent; }
		}

		public event TSSHCertificateValidateEvent OnCertificateValidate
		{
			add { FOnCertificateValidate = Delegate.Combine(FOnCertificateValidate, value) as TSSHCertificateValidateEvent; }

			remove { FOnCertificateValidate = Delegate.Remove(FOnCertificateValidate, value) as TSSHCertificateValidateEvent; }
		}
	}
}
