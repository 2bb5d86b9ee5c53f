/*
 * Produces PGP cleartext-signed output. Initialize writes a header constant and, unless a single
 * MD5 context is used with old packets, a line naming the hash algorithms. ProcessBlock then
 * canonicalizes the text line by line and feeds it to a pool of hash contexts. NFinalize signs
 * clones of those contexts with each usable key and writes the signatures out through an armoring
 * stream. FBuffer holds unfinished line data while text is processed and the serialized signatures
 * during finalization. CreateHashContexts and CalculateSignatures pick algorithms the same way, so
 * each signature finds its context.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections;
using SBUtils;
using System.IO;
using System.Diagnostics;
using SBConstants;
using SBX509;
using SBASN1Tree;
using SBASN1;
using SBRandom;
using SBPGPKeys;
using SBPGPUtils;
using SBSharedResource;
using SBStringList;
using SBPGPMD;
using SBHashFunction;
using SBPGPEntities;
using SBPGPConstants;
using SBPGPExceptions;

namespace SBPGPStreams
{
	#region External class TElPGPSigningStream

	/// <summary>
	/// PGP Stream used to sign data
	/// </summary>
	[ComVisible(true)]
	public class TElPGPSigningStream : TElPGPStream
	{
        #region External class MetaClass

        /// <summary>
        /// Meta class that reports TElPGPSigningStream as its type and creates new instances of it.
        /// </summary>
        public new class MetaClass : TElPGPStream.MetaClass
		{
			internal static readonly MetaClass fInstance = new MetaClass();
			
			/// <summary>
			/// The Static instance of the class type
			/// </summary>
			public static MetaClass Instance 
			{
				get
				{
					return fInstance;
				}
			}
			/// <summary>
			/// Defines the type of the class that was used for instantiation
			/// </summary>
			public override Type ActualType 
			{
				get
				{
					return typeof(TElPGPSigningStream);
				}
			}
			/// <summary>
			/// Creates an instance of the class that this meta class represents
			/// </summary>
			/// <returns>Instance of the class</returns>
			public object @new()
			{
				return new TElPGPSigningStream();
			}
		}
		#endregion


		/// <summary>
		/// Set by OnArmoringStreamFinish; NFinalize keeps pumping the armoring stream until this
		/// becomes true.
		/// </summary>
		private bool FArmoringFinished;
		
		/// <summary>
		/// True when the next byte of input starts a new line, so a leading '-' must be
		/// dash-escaped; it stays false while a line is split across blocks.
		/// </summary>
		private bool FLineBeginning;
		
		protected int FHashAlgorithm;
		protected SBPGPKeys.TElPGPKeyring FKeyring;
		protected TElPGPArmoringStream FArmoringStream;
		protected ArrayList FSigningKeys;
		protected TElPGPHashingPool FHashingPool;
		protected TSBPGPKeyPassphraseEvent FOnKeyPassphrase;

		/// <summary>
		/// Read callback for the armoring stream: hands over up to MaxSize bytes from the front of
		/// FBuffer and shifts the rest down. With 100 signature bytes and MaxSize 64, the first
		/// call writes 64 and leaves 36 with Last false; the second writes 36 and sets Last true.
		/// </summary>
		private void OnArmoringStreamRead(object Sender, object UserData, ref byte[] Buffer, int MaxSize, ref int Written, ref bool Last)
		{
			Written = (int)Math.Min((long)(MaxSize), (long)((FBuffer != null) ? ((Array)FBuffer).Length : 0));
			SBUtils.__Global.SBMove(FBuffer, 0, Buffer, 0, Written);
			SBUtils.__Global.SBMove(FBuffer, Written, FBuffer, 0, (FBuffer != null ? ((Array)FBuffer).Length : 0) - Written);
			SBUtils.__Global.SetLength(ref FBuffer, (FBuffer != null ? ((Array)FBuffer).Length : 0) - Written);
			Last = ((FBuffer != null) ? ((Array)FBuffer).Length : 0) == 0;
		}

		private void OnArmoringStreamWrite(object Sender, object UserData, byte[] Buffer, int Index, int Size)
		{
			WriteToOutput(Buffer, Index, Size);
		}

		private void OnArmoringStreamFinish(object Sender)
		{
			FArmoringFinished = true;
		}

		/// <summary>
		/// Requires Keyring to be assigned and throws if it is null or yields no signing key. Key
		/// extraction must come before CreateHashContexts, which adds one context per extracted
		/// key.
		/// </summary>
		protected override void Initialize()
		{
			string S = "";
			FHashingPool.Clear();
			if (FKeyring == null)
				throw new EElPGPSigningStreamException("Keyring property is not assigned");
			ExtractSigningKeys();
			if (FSigningKeys.Count == 0)
				throw new EElPGPSigningStreamException("No secret keys");
			byte[] Header = null;

			try
			{
				SBUtils.__Global.SetLength(ref FBuffer, 0);
				Header = SBUtils.__Global.BytesOfString(__Global.HEADER);
				CreateHashContexts();
				// The hash line is omitted only for one MD5 context with old packets. Otherwise
				// the header gets the hash-line constant, the algorithm names joined by ", " and
				// two CRLF pairs.
				if (!((FHashingPool.Count == 1) && FUseOldPackets && (SBPGPUtils.__Global.TranslateMDAlgorithmToPGP(FHashingPool[0].Algorithm) == (int)(TSBPGPHashAlgorithm.haMD5))))
				{
					byte[] Temp = Header;
					Header = SBUtils.__Global.SBConcatArrays(Temp, __Global.HASHLINE);
					SBUtils.__Global.ReleaseArray(ref Temp);
					byte[] Comma = SBUtils.__Global.BytesOfString(", ");
					byte[] S2 = SBUtils.__Global.BytesOfString(S);
					for (int i = 0, stop = FHashingPool.Count - 1; i <= stop; i++)
					{
						S = SBPGPUtils.__Global.HashAlg2Str(SBPGPUtils.__Global.TranslateMDAlgorithmToPGP(FHashingPool[i].Algorithm));
					    SBUtils.__Global.ReleaseArray(ref S2);
						S2 = SBUtils.__Global.BytesOfString(S);
						if (i > 0)
						{
							Temp = Header;
							Header = SBUtils.__Global.SBConcatArrays(Temp, Comma);
							SBUtils.__Global.ReleaseArray(ref Temp);
						}
						Temp = Header;
						Header = SBUtils.__Global.SBConcatArrays(Temp, S2);
						SBUtils.__Global.ReleaseArray(ref Temp);
					}
					SBUtils.__Global.ReleaseArray(ref Comma);
					SBUtils.__Global.ReleaseArray(ref S2);
					Temp = Header;
					Header = SBUtils.__Global.SBConcatArrays(Temp, SBConstants.__Global.CRLFCRLFByteArray);
					SBUtils.__Global.ReleaseArray(ref Temp);
				}
				WriteToOutput(Header, 0, (Header != null ? ((Array)Header).Length : 0));
				// The first text line counts as a line start, so a leading '-' in it is escaped.
				FLineBeginning = true;
			}
			finally
			{
				SBUtils.__Global.ReleaseString(ref S);
				SBUtils.__Global.ReleaseArray(ref Header);
			}
		}

		/// <summary>
		/// Appends the block to FBuffer, then emits every complete line with trailing spaces, tabs
		/// and CRs removed and CRLF appended, dash-escaping lines that start with '-'. Example: "-a
		/// \r\nb" gives "- -a\r\n" (hashing only "-a\r\n") and then "b", which is hashed without a
		/// line end.
		/// </summary>
		protected override void ProcessBlock(byte[] Buffer, int Index, int Size)
		{
			byte[] B = null;
		    if (Size == 0)
		    {
                return;
		    }
		    try
			{
				WriteToInternalBuffer(Buffer, Index, Size);

				int I = (FBuffer != null ? ((Array)FBuffer).Length : 0);
				int BufferAlloc = I + (I >> 5) + 16;

				SBUtils.__Global.SetLength(ref B, BufferAlloc);
				int J = 0;

				int K = 0;
				int S;
				int cnt;
				while (true)
				{
					S = K;
					
					while (K < I && (FBuffer[K] != 10))
						K++;
					if (K == I)
						break;
					K++;
					// SS starts just before the LF. The loops below move it back over CR, space
					// and tab, so SS < S means the line is empty or only whitespace.
					int SS = K - 2;
					
					while ((SS >= S) && (FBuffer[SS] == 13))
						SS--;
					
					while ((SS >= S) && ((FBuffer[SS] == 32) || (FBuffer[SS] == 9) || (FBuffer[SS] == 13)))
						SS--;
					
					
					// Room needed: SS - S + 1 text bytes, two bytes for a possible "- " prefix and
					// two for CRLF.
					cnt = 5 + SS - S;   
					if (BufferAlloc - J < cnt)
					{
						BufferAlloc = BufferAlloc + cnt;
						SBUtils.__Global.SetLength(ref B, BufferAlloc);
					}
					
					if (SS >= S)
					{
						if (FLineBeginning && (FBuffer[S] == '-'))
						{
							B[J] = TSBPGPConstants.HYPHEN;
							B[J + 1] = TSBPGPConstants.SPACE;
							J += 2;
						}
						SBUtils.__Global.SBMove(FBuffer, S, B, J, SS - S + 1);
					}
					
					
					B[J + SS - S + 1] = TSBPGPConstants.CR;
					B[J + SS - S + 2] = TSBPGPConstants.LF;
					// Hashing starts at J, which is after any "- " prefix, so the escape is
					// written to the output but never hashed.
					FHashingPool.Update(B, J, SS - S + 3);
					J += SS - S + 3;
					
					
					FLineBeginning = true;
				}
				
				// Handles the data after the last LF. Trailing whitespace is held back in FBuffer
				// because it only counts as trailing if a line end follows it.
				int T = I - 1;
				
				while ((T >= S) && ((FBuffer[T] == 9) || (FBuffer[T] == 32) || (FBuffer[T] == 13)))
					T--;
				
				cnt = 3 + T - S;   
				if (BufferAlloc - J < cnt)
				{
					BufferAlloc = BufferAlloc + cnt;
					SBUtils.__Global.SetLength(ref B, BufferAlloc);
				}
				
				if (T >= S)
				{
					if (FLineBeginning && (FBuffer[S] == '-'))
					{
						B[J] = TSBPGPConstants.HYPHEN;
						B[J + 1] = TSBPGPConstants.SPACE;
						J += 2;
					}
					SBUtils.__Global.SBMove(FBuffer, S, B, J, T - S + 1);
					FHashingPool.Update(B, J, T - S + 1);
					// The next block continues this line, so its first byte must not be
					// dash-escaped.
					FLineBeginning = false;
					J += T - S + 1;
				}
				
				// The held-back whitespace is moved to the front of FBuffer, and FBuffer is cut to
				// its length.
				if ((I - T - 1) > 0)
					SBUtils.__Global.SBMove(FBuffer, T + 1, FBuffer, 0, I - T - 1);
				SBUtils.__Global.SetLength(ref FBuffer, I - T - 1);
				
				WriteToOutput(B, 0, J);
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref B);
			}
		}

		/// <summary>
		/// Writes a CRLF that is not hashed and drops any held-back whitespace. It then builds the
		/// signatures into FBuffer and runs the armoring stream, which pulls them through
		/// OnArmoringStreamRead and writes through OnArmoringStreamWrite.
		/// </summary>
		protected override void NFinalize()
		{
			WriteToOutput(SBConstants.__Global.CRLFByteArray, 0, SBUtils.__Global.ConstLength(SBConstants.__Global.CRLFByteArray));
			SBUtils.__Global.SetLength(ref FBuffer, 0);
			CalculateSignatures();
			FArmoringStream.Boundary = "PGP SIGNATURE";
			FArmoringStream.FOnRead =  OnArmoringStreamRead;
			FArmoringStream.FOnWrite = OnArmoringStreamWrite;
			FArmoringStream.FOnFinish =  OnArmoringStreamFinish;
			FArmoringFinished = false;
			FArmoringStream.Process(null, null);
			while (!FArmoringFinished)
				FArmoringStream.DataAvailable();
			FHashingPool.Clear();
		}

		/// <summary>
		/// Frees the key copies owned by FSigningKeys; ExtractSigningKeys creates them.
		/// </summary>
		protected void DestroySigningKeys()
		{
			for (int i = 0, stop = FSigningKeys.Count - 1; i <= stop; i++)
				((TElPGPCustomSecretKey)FSigningKeys[i]).Free();
			FSigningKeys.Clear();
		}

		/// <summary>
		/// For each secret key in the keyring, takes the key GetSigningKey selects and stores a
		/// copy made with AssignTo, so later changes to the keyring do not affect the stored keys.
		/// </summary>
		protected void ExtractSigningKeys()
		{
			if (FKeyring == null)
				return;
			DestroySigningKeys();
			for (int i = 0, stop = FKeyring.SecretCount - 1; i <= stop; i++)
			{
				TElPGPCustomSecretKey K = GetSigningKey(FKeyring.get_SecretKeys(i));
				if (K != null)
				{
					TElPGPCustomSecretKey NK;
					if (K is TElPGPSecretKey)
						NK = new TElPGPSecretKey();
                    else if (K is TElPGPSecretSubkey)
                        NK = new TElPGPSecretSubkey();
                    else
                        throw new EElPGPInternalException("Internal exception {0}");
					K.AssignTo(NK);
					FSigningKeys.Add(NK);	
				}
			}
		}

		/// <summary>
		/// Picks the default when HashAlgorithm is haUnknown: MD5 with old packets, SHA-1
		/// otherwise. A DSA or DSS key whose own hash algorithm has a longer digest gets that
		/// algorithm instead. One context is added per key.
		/// </summary>
		protected void CreateHashContexts()
		{
			FHashingPool.Clear();
			int HashAlgorithm = FHashAlgorithm;
			if (HashAlgorithm == (int)(TSBPGPHashAlgorithm.haUnknown))
			{
				if (FUseOldPackets)
					HashAlgorithm = (int)(TSBPGPHashAlgorithm.haMD5);
				else
					HashAlgorithm = (int)(TSBPGPHashAlgorithm.haSHA1);
			}
			for (int i = 0, stop = FSigningKeys.Count - 1; i <= stop; i++)
			{
				TElPGPCustomSecretKey KK = ((FSigningKeys[i]) as TElPGPCustomSecretKey);
				if ((KK.PublicKeyAlgorithm == (int)(TSBPGPPublicKeyAlgorithm.paDSA)) || (KK.PublicKeyAlgorithm == (int)(TSBPGPPublicKeyAlgorithm.paDSS)))
				{
					if (SBUtils.__Global.GetDigestSizeBits(SBPGPUtils.__Global.TranslateMDAlgorithmFromPGP(HashAlgorithm)) < SBUtils.__Global.GetDigestSizeBits(SBPGPUtils.__Global.TranslateMDAlgorithmFromPGP(KK.KeyHashAlgorithm)))
						FHashingPool.Add(KK.KeyHashAlgorithm, true);
					else
						FHashingPool.Add(HashAlgorithm, true);
				}
				else
					FHashingPool.Add(HashAlgorithm, true);
			}
			FHashingPool.Reset();
		}

		/// <summary>
		/// A key is signed with only if CheckKeyPassphrase succeeds; keys that fail are skipped
		/// without a signature. All produced signatures are saved one after another into FBuffer
		/// for the armoring read callback.
		/// </summary>
		protected void CalculateSignatures()
		{
			SBUtils.__Global.SetLength(ref FBuffer, 0);
			MemoryStream S = new MemoryStream();
		    try
			{
				int HashAlgorithm = FHashAlgorithm;
				if (HashAlgorithm == (int)(TSBPGPHashAlgorithm.haUnknown))
				{
					if (FUseOldPackets)
						HashAlgorithm = (int)(TSBPGPHashAlgorithm.haMD5);
					else
						HashAlgorithm = (int)(TSBPGPHashAlgorithm.haSHA1);
				}

				for (int i = 0, stop = FSigningKeys.Count - 1; i <= stop; i++)
				{
					TElPGPCustomSecretKey SignatureKey = ((FSigningKeys[i]) as TElPGPCustomSecretKey);
					if (CheckKeyPassphrase(SignatureKey))
					{
						TElPGPSignature X = new TElPGPSignature();
						
						X.UseOldPackets = FUseOldPackets;
						X.Version = (int)(TSBPGPPacketVersion.pv3);
						if ((SignatureKey.PublicKeyAlgorithm == (int)(TSBPGPPublicKeyAlgorithm.paDSA)) || (SignatureKey.PublicKeyAlgorithm == (int)(TSBPGPPublicKeyAlgorithm.paDSS)))
						{
							if (SBUtils.__Global.GetDigestSizeBits(SBPGPUtils.__Global.TranslateMDAlgorithmFromPGP(HashAlgorithm)) < SBUtils.__Global.GetDigestSizeBits(SBPGPUtils.__Global.TranslateMDAlgorithmFromPGP(SignatureKey.KeyHashAlgorithm)))
								X.HashAlgorithm = (int)(SignatureKey.KeyHashAlgorithm);
							else
								X.HashAlgorithm = (int)(HashAlgorithm);
						}
						else
							X.HashAlgorithm = (int)(HashAlgorithm);
						// The algorithm choice above matches CreateHashContexts, so a missing
						// context means the two got out of step. The signature object is freed
						// before the throw.
						int index = FHashingPool.GetContextByAlgorithm(X.HashAlgorithm);
						if (index < 0)
						{
							object Freed = X;
							SBUtils.__Global.FreeAndNil(ref Freed);
							X = Freed as TElPGPSignature;
							throw new EElPGPNotImplementedException("Internal exception {0}");
						}
						// Works on a clone so that the pool's context stays unchanged for other
						// keys that use the same algorithm.
						TElHashFunction H = FHashingPool[index].Clone();
						X.CreationTime = SBPGPUtils.__Global.UTCTime();

						try
						{
							try
							{
							    SignatureKey.Sign(H, X, 0x00 /* binary document */);
							    X.SaveToStream(S);
							}
							finally
							{
							    object Freed = X;
							    SBUtils.__Global.FreeAndNil(ref Freed);
							    X = Freed as TElPGPSignature;
							}
						}
						catch (Exception E)
						{
							// DefaultExceptionHandler decides whether a signing failure is
							// rethrown; if not, that key yields no signature and the loop
							// continues.
							if (SBUtils.__Global.DefaultExceptionHandler(E))
								throw;
						}
					}
				}
				// The whole stream is copied into FBuffer, so an empty FBuffer means that no key
				// produced a signature.
				SBUtils.__Global.SetLength(ref FBuffer, (int)S.Length);
				S.Position = 0;
				S.Read(FBuffer, 0, (FBuffer != null ? ((Array)FBuffer).Length : 0));
			}
			finally
			{
				object Freed = S;
				SBUtils.__Global.FreeAndNil(ref Freed);
				S = Freed as MemoryStream;
			}
		}

		protected SBStringList.TElStringList GetHeaders()
		{
			// These are the headers of the armoring stream that wraps only the signature block.
			return FArmoringStream.Headers;
		}

		/// <summary>
		/// The default hash is SHA-1, so the haUnknown fallback applies only if HashAlgorithm is
		/// set to haUnknown explicitly.
		/// </summary>
		public TElPGPSigningStream()
		{
			FHashAlgorithm = (int)(TSBPGPHashAlgorithm.haSHA1);
			FHashingPool = new TElPGPHashingPool();
			FArmoringStream = new TElPGPArmoringStream();
			FSigningKeys = new ArrayList();
		}

		/// <summary>
		/// Frees the pool, the armoring stream and the owned key copies before the list that holds
		/// them.
		/// </summary>
		public override void Destroy()
		{
			object Freed = FHashingPool;
			SBUtils.__Global.FreeAndNil(ref Freed);
			FHashingPool = Freed as TElPGPHashingPool;
			Freed = FArmoringStream;
			SBUtils.__Global.FreeAndNil(ref Freed);
			FArmoringStream = Freed as TElPGPArmoringStream;
			DestroySigningKeys();
			Freed = FSigningKeys;
			SBUtils.__Global.FreeAndNil(ref Freed);
			FSigningKeys = Freed as ArrayList;
			base.Destroy();
		}

		/// <summary>
		/// Reads up to 65536 bytes per call. A zero-length read returns early in ProcessBlock.
		/// After the final block, the signature is written and OnFinish fires.
		/// </summary>
		public override void DataAvailable()
		{
			byte[] B = null;
		    
            bool FinalBlock = false;
		    try
			{
				SBUtils.__Global.SetLength(ref B, 65536);
				int o = ReadFromInput(ref B, 65536, ref FinalBlock);
				FLastChunk = false;
				ProcessBlock(B, 0, o);
				if (FinalBlock)
				{
					NFinalize();
					if (FOnFinish != null)
						FOnFinish(this);
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref B);
			}
		}

		#region Properties
		public int HashAlgorithm
		{
			get
			{
				return FHashAlgorithm;
			}
			set
			{
				FHashAlgorithm = value;
			}
		}
		public TElPGPKeyring Keyring
		{
			get
			{
				return FKeyring;
			}
			set
			{
				FKeyring = value;
			}
		}
		public SBStringList.TElStringList Headers
		{
			get
			{
				{
					return GetHeaders();
				}
			}
		}

		#endregion

		public event TSBPGPKeyPassphraseEvent OnKeyPassphrase
		{
			add
            {
                FOnKeyPassphrase += value;	
            }
			remove
            {
                FOnKeyPassphrase -= value;	
            }
		}

		public override TElPGPStream.MetaClass GetMetaClass()
		{
			return TElPGPSigningStream.MetaClass.fInstance;
		}

	    /// <summary>
	    /// Returns true at once if the current passphrase works. Otherwise it asks OnKeyPassphrase
	    /// again and again until the passphrase is valid or the handler sets Cancel. On cancel the
	    /// passphrase is cleared and false is returned. Without a handler the result is false.
	    /// </summary>
	    private bool CheckKeyPassphrase(TElPGPCustomSecretKey Key)
		{
			string S = null;
		    bool result;
            if (Key.PassphraseValid())
				result = true;
			else if (FOnKeyPassphrase != null)
			{
				bool ValidPassphrase;
				do
				{
					bool Cancel = false;
					FOnKeyPassphrase(this, Key, ref S, ref Cancel);
					Key.Passphrase = S;
					ValidPassphrase = (Cancel) || (Key.PassphraseValid());
				} while (!ValidPassphrase);
				result = Key.PassphraseValid();
				if (!result)
					Key.Passphrase = "";
			}
			else
				result = false;
		    return result;
		}

		/// <summary>
		/// Prefers the primary key when it is enabled and uses a signing algorithm; otherwise
		/// returns the first such enabled subkey, or null if there is none.
		/// </summary>
		private TElPGPCustomSecretKey GetSigningKey(TElPGPSecretKey Key)
		{
			TElPGPCustomSecretKey result;
		    if ((SBPGPUtils.__Global.IsPublicKeySigningAlgorithm(Key.PublicKeyAlgorithm)) && (Key.Enabled))
				result = Key;
			else
            {
                result = null;
                for (int i = 0, stop = Key.SubkeyCount - 1; i <= stop; i++)
                {
                    if ((SBPGPUtils.__Global.IsPublicKeySigningAlgorithm(Key[i].PublicKeyAlgorithm)) && (Key[i].Enabled))
                    {
                        result = Key[i];
                        break;
                    }
                }
            }
            return result;
		}

	}

	#endregion
}
